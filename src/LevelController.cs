/*
 * LevelController switches which level scene is loaded additively, and LevelEditor builds, saves
 * and loads custom levels made of prefab instances. LoadLevel only records a request. Update first
 * unloads the current scene and waits for Level.OnLevelUnloaded to clear it, then loads the
 * request; Level.OnLevelLoaded then fills CurrentLevel, LevelRoot and CurrentWorld. LevelEditor
 * loads a prefab-store scene on Start and stays idle until PrefabStore reports its prefabs. Custom
 * levels round-trip through XML as SaveData, where each object's SnapToGrid flag chooses between
 * the road prefab list and the general one, and GetRendererBounds sizes the editor's selection box
 * and colliders.
 */
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelController : Singleton<LevelController>
{
    public GameObject LoadingScreen;
    public GameObject GroundPrefab;
    public GameObject SpawnsPrefab;
    public GameObject CameraPrefab;
    public GameObject LightingPrefab;
    /// <summary>
    /// Filled in Awake from World components on direct children only, in child order, and
    /// OnLevelLoaded searches them in that same order.
    /// </summary>
    public List<World> Worlds { get; set; }
    public GameObject LevelRoot { get; set; }
    public Level CurrentLevel { get; set; }
    public World CurrentWorld { get; set; }
    /// <summary>
    /// Set as soon as a load starts rather than when it finishes, and cleared only by
    /// OnLevelUnloaded.
    /// </summary>
    public string CurrentScene
    {
        get
        {
            return currentScene;
        }
    }


    void Awake()
    {
        Worlds = new List<World>();

        for (int i = 0; i < transform.childCount; i++)
        {
            World world = transform.GetChild(i).GetComponent<World>();

            if (world != null)
            {
                Worlds.Add(world);
            }
        }

        // These are static events, so they would keep calling this object after it is gone;
        // OnDestroy removes both handlers.
        Level.OnLevelLoaded += OnLevelLoaded;
        Level.OnLevelUnloaded += OnLevelUnloaded;
    }

    void Update()
    {
        // While a request is pending and a scene is still recorded, UnloadLevel is issued again
        // each frame. Once OnLevelUnloaded has cleared currentScene, the request is loaded
        // additively and moved into currentScene. Switching from A to B therefore needs A's unload
        // event before B starts loading.
        if(nextScene != null)
        {
            if(currentScene != null)
            {
                UnloadLevel();
            }
            else
            {
                SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Additive);
                // Recorded before loading finishes so OnLevelLoaded can match the name against
                // World.LevelNames.
                currentScene = nextScene;
                nextScene = null;
            }
        }
    }

    void OnDestroy()
    {
        Level.OnLevelLoaded -= OnLevelLoaded;
        Level.OnLevelUnloaded -= OnLevelUnloaded;
    }

    private void OnLevelLoaded(Level level)
    {
        if (LoadingScreen != null)
        {
            LoadingScreen.SetActive(false);
        }

        CurrentLevel = level;
        LevelRoot = level.gameObject;

        //Set the active scene
        SceneManager.SetActiveScene(CurrentLevel.gameObject.scene);

        //Find the world this level is in
        CurrentWorld = null;
        // CurrentWorld becomes the first world whose LevelNames contain the loaded scene name, or
        // stays null when none does; this overrides any world set by LoadLevel(int, int).
        for (int i = 0; i < Worlds.Count; i++)
        {
            if (Worlds[i].LevelNames.Contains(currentScene))
            {
                CurrentWorld = Worlds[i];
                break;
            }
        }
    }

    private void OnLevelUnloaded(Level level)
    {
        CurrentLevel = null;

        // Clearing currentScene here is what lets Update start a pending load.
        currentScene = null;

        // The loading screen stays up from this unload until the next OnLevelLoaded hides it.
        if (LoadingScreen != null)
        {
            LoadingScreen.SetActive(true);
        }
    }

    public void LoadLevel(string levelName, bool force = false)
    {
        // A request for the scene already recorded is ignored unless force is set; forcing it
        // makes Update unload and reload that same scene. A second request made before Update runs
        // replaces the first one.
        if (levelName != CurrentScene || force)
        {
            nextScene = levelName;
        }
    }

    public void LoadLevel(int worldIndex, int levelIndex, bool force = false)
    {
        // CurrentWorld is set here even when the name matches the current scene and nothing ends
        // up loading.
        CurrentWorld = Worlds[worldIndex];
        string levelName = CurrentWorld.LevelNames[levelIndex];
        LoadLevel(levelName, force);
    }

    public void ReloadLevel()
    {
        // Reuses the load path: because nextScene equals currentScene, Update unloads the scene
        // and loads it again. With no current scene, nextScene becomes null and nothing happens.
        nextScene = currentScene;
    }

    public void UnloadLevel()
    {
        if (currentScene != null)
        {
            // The controller's own scene is made active first, so the scene being unloaded is not
            // the active one.
            SceneManager.SetActiveScene(gameObject.scene);
            SceneManager.UnloadSceneAsync(currentScene);
        }
    }


    /// <summary>
    /// Returns the world-space union of the bounds of every renderer under root, root included, and
    /// falls back to a 1x1x1 box centred on root when there are none. Example: renderers spanning x
    /// 0..2 and x 3..5 give a box centred at x 2.5 that is 5 wide.
    /// </summary>
    public static Bounds GetRendererBounds(GameObject root)
    {
        Bounds bounds = new Bounds();
        bounds.center = root.transform.position;
        bounds.size = Vector3.one;

        Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
        if (renderers != null && renderers.Length > 0)
        {
            // The first renderer seeds the box so the default unit cube is not merged into the
            // result.
            bounds = renderers[0].bounds;
        }

        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }

        return bounds;
    }



    private string currentScene;
    private string nextScene;
}

public class LevelEditor : Singleton<LevelEditor>
{
    public LevelEditorCamera EditorCamera;

    /// <summary>
    /// CurrentWidget and ActivateWidget(LevelEditTool) index widgets by this enum's value, so the
    /// serialized widgets array must follow this order.
    /// </summary>
    public enum LevelEditTool
    {
        Placement,
        Scale,
        Selection,
        RoadPlacement,
        ObjectPlacement,
        Rotate,
        Translate,
    }

    /// <summary>
    /// XmlSerializer writes this with customlevel as the root element, and each Prefab entry is one
    /// placed object.
    /// </summary>
    [XmlRoot("customlevel")]
    public class SaveData
    {
        public Prefab[] Objects;

        public class Prefab
        {
            /// <summary>
            /// Chooses the prefab list on load: true means PrefabStore.RoadPrefabs and false means
            /// PrefabStore.Prefabs, and PrefabIndex indexes into that list.
            /// </summary>
            public bool SnapToGrid;
            public int PrefabIndex;
            /// <summary>
            /// Position and Rotation are world-space, and Scale is local.
            /// </summary>
            public Vector3 Position;
            public Vector3 Scale;
            public Quaternion Rotation;
        }
    }

    public LevelEditTool CurrentTool
    {
        get;
        private set;
    }

    public Widget CurrentWidget
    {
        get
        {
            return widgets[(int)CurrentTool];
        }
    }

    public GameObject SelectedObject
    {
        get;
        set;
    }

    /// <summary>
    /// Update refreshes this only while an object is selected, so it keeps its last value after
    /// deselection.
    /// </summary>
    public Bounds SelectedObjectBounds
    {
        get;
        private set;
    }

    /// <summary>
    /// Instantiates prefabList[index] as an active object. In edit mode the copy gets an
    /// EditorObject that stores its source list and index, which SaveLevel and ClearLevel rely on.
    /// It also gets a child box collider on the EditorSelection layer, sized to its renderer bounds
    /// for picking. SnapToGrid is true only when prefabList is the same array as
    /// PrefabStore.RoadPrefabs.
    /// </summary>
    public static GameObject CreateObject(GameObject[] prefabList, int index, bool editMode)
    {
        GameObject newObj = Instantiate(prefabList[index]);
        newObj.gameObject.SetActive(true);

        if (editMode)
        {
            EditorObject editorObject = newObj.AddComponent<EditorObject>();
            editorObject.SnapToGrid = prefabList == Singleton<PrefabStore>.Instance.RoadPrefabs;
            editorObject.ParentPrefabList = prefabList;
            editorObject.PrefabListIndex = index;

            Bounds bounds = LevelController.GetRendererBounds(newObj);

            GameObject collisionObj = new GameObject("select-collision");
            collisionObj.transform.SetParent(newObj.transform);
            collisionObj.transform.position = bounds.center;
            collisionObj.transform.localRotation = Quaternion.identity;
            collisionObj.layer = LayerMask.NameToLayer("EditorSelection");

            BoxCollider collider = collisionObj.AddComponent<BoxCollider>();
            collider.size = bounds.size;
        }

        return newObj;
    }

    /// <summary>
    /// Removes only objects that carry EditorObject, so objects created outside edit mode are left
    /// alone. Unity's Destroy takes effect at the end of the frame.
    /// </summary>
    public static void ClearLevel()
    {
        EditorObject[] existingObjects = FindObjectsOfType<EditorObject>();
        for (int i = 0; i < existingObjects.Length; i++)
        {
            Destroy(existingObjects[i].gameObject);
        }
    }

    /// <summary>
    /// Replaces the editor objects with the entries in the XML file at name. Each entry is resolved
    /// through the road or general prefab list according to its SnapToGrid flag, and its saved
    /// transform is then applied.
    /// </summary>
    public static void LoadLevel(string name, bool editMode)
    {
        ClearLevel();

        XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
        using System.IO.StreamReader file = new System.IO.StreamReader(name);
        SaveData saveData = (SaveData)serializer.Deserialize(file);

        for (int i = 0; i < saveData.Objects.Length; i++)
        {
            SaveData.Prefab prefabData = saveData.Objects[i];
            GameObject[] prefabList = prefabData.SnapToGrid ? Singleton<PrefabStore>.Instance.RoadPrefabs : Singleton<PrefabStore>.Instance.Prefabs;
            GameObject newObj = LevelEditor.CreateObject(prefabList, prefabData.PrefabIndex, editMode);

            newObj.transform.position = prefabData.Position;
            newObj.transform.localScale = prefabData.Scale;
            newObj.transform.rotation = prefabData.Rotation;
        }

        // Static, so it outlives this editor instance; OnPrefabsLoaded reloads it in edit mode
        // when a new editor starts.
        lastLevelLoaded = name;
    }

    /// <summary>
    /// Writes one Prefab entry per EditorObject in the scene and overwrites the file at name;
    /// objects without an EditorObject are not saved.
    /// </summary>
    public static void SaveLevel(string name)
    {
        //Save
        EditorObject[] objects = FindObjectsOfType<EditorObject>();
        SaveData saveData = new SaveData();
        saveData.Objects = new SaveData.Prefab[objects.Length];
        for (int i = 0; i < objects.Length; i++)
        {
            SaveData.Prefab prefabData = new SaveData.Prefab();
            prefabData.SnapToGrid = objects[i].SnapToGrid;
            prefabData.PrefabIndex = objects[i].PrefabListIndex;
            prefabData.Position = objects[i].transform.position;
            prefabData.Scale = objects[i].transform.localScale;
            prefabData.Rotation = objects[i].transform.rotation;

            saveData.Objects[i] = prefabData;
        }

        XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
        using System.IO.StreamWriter file = new System.IO.StreamWriter(name);
        serializer.Serialize(file, saveData);
    }

    /// <summary>
    /// Maps a tool to its widget; the private overload then shows only that widget and hides the
    /// rest.
    /// </summary>
    public void ActivateWidget(LevelEditTool tool)
    {
        ActivateWidget(widgets[(int)tool]);
    }


    /// <summary>
    /// The cursor stays locked while the editor exists. Update does nothing until PrefabsLoaded
    /// fires for the additively loaded store scene.
    /// </summary>
    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        PrefabStore.PrefabsLoaded += OnPrefabsLoaded;
        SceneManager.LoadSceneAsync("prefab-store", LoadSceneMode.Additive);
    }

    void OnDestroy()
    {
        Cursor.lockState = CursorLockMode.None;
        PrefabStore.PrefabsLoaded -= OnPrefabsLoaded;

        // The Editor joystick maps are turned off only if Update had turned them on.
        if (Singleton<Players>.Instance && mapsEnabled)
        {
            mapsEnabled = false;
            Player player = Singleton<Players>.Instance.PlayerList[0];
            player.PlayerInput.controllers.maps.SetMapsEnabled(false, ControllerType.Joystick, "Editor");
        }
    }

    void Update()
    {
        // Nothing below runs until the prefab store has loaded and Rewired is ready.
        if (prefabsLoaded == false || ReInput.isReady == false)
        {
            return;
        }

        if (Singleton<PrefabStore>.Instance == null)
        {
            return;
        }

        // Enables the Editor joystick maps once, for the first player only; mapsEnabled stops this
        // from repeating.
        if (Singleton<Players>.Instance && mapsEnabled == false)
        {
            mapsEnabled = true;
            Player player = Singleton<Players>.Instance.PlayerList[0];
            player.PlayerInput.controllers.maps.SetMapsEnabled(true, ControllerType.Joystick, "Editor");
        }

        // The selection box follows the selected object's current renderer bounds every frame, so
        // moving or scaling the object resizes the box.
        if (SelectedObject != null)
        {
            Bounds bounds = LevelController.GetRendererBounds(SelectedObject);

            selectionBox.SetActive(true);
            selectionBox.transform.position = bounds.center;
            selectionBox.transform.localScale = bounds.size;

            SelectedObjectBounds = bounds;
        }
        else
        {
            selectionBox.SetActive(false);
        }

        // T saves to Test.xml, and L loads Test.xml back in edit mode.
        if (Input.GetKeyDown(KeyCode.T))
        {
            SaveLevel("Test.xml");
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            LoadLevel("Test.xml", true);
        }

        // P saves the layout and plays it as a custom level, then unloads the editor's own scene.
        // The return skips the rest of this frame's input handling.
        if (Input.GetKeyDown(KeyCode.P))
        {
            SaveLevel("TestLevel.xml");
            Singleton<Game>.Instance.StartCustomLevel("TestLevel.xml");
            Singleton<Game>.Instance.PlayingFromLevelEditor = true;

            SceneManager.UnloadSceneAsync(gameObject.scene.name);

            return;
        }

        //Open tool menu
        for (int j = 0; j < Singleton<Players>.Instance.PlayerList.Length; j++)
        {
            // Every player's input is read, so any player can open and steer the tool menu.
            Rewired.Player player = Singleton<Players>.Instance.PlayerList[j].PlayerInput;

            // Pressing ToolMenu hides every widget, since none equals null, shows the menu and
            // stops camera control. Releasing it reverses this and activates the widget picked
            // while the menu was open.
            if (player.GetButtonDown("ToolMenu"))
            {
                ActivateWidget((Widget)null);
                toolMenuUI.gameObject.SetActive(true);
                EditorCamera.enabled = false;

                for (int k = 0; k < widgets.Length; k++)
                {
                    widgets[k].UpdateIconUI();
                }
            }

            if (player.GetButtonUp("ToolMenu"))
            {
                toolMenuUI.gameObject.SetActive(false);
                EditorCamera.enabled = true;
                ActivateWidget(selectedWidget);
            }

            if (toolMenuUI.gameObject.activeInHierarchy)
            {
                Vector2 stickAxis = Vector2.right * player.GetAxis("CameraYaw");
                stickAxis += Vector2.up * player.GetAxis("CameraPitch");
                stickAxis = stickAxis.normalized;

                // The stick direction is normalised to a point 100 units from the menu centre, so
                // full right gives (100, 0). A centred stick gives zero, which leaves the previous
                // pick unchanged.
                Vector2 targetPos = stickAxis * 100f;

                if (targetPos != Vector2.zero)
                {
                    // The cursor eases toward that point, closing 3 * deltaTime of the gap per
                    // frame (about 5% at 60 fps).
                    radialSelectPos = Vector2.Lerp(radialSelectPos, targetPos, Time.deltaTime * 3f);

                    float minDist = float.PositiveInfinity;
                    Widget nearestWidget = widgets[0];

                    // The active icon nearest the cursor by anchored position wins and is drawn at
                    // 1.5x scale, while all others are reset to normal size. Widgets without an
                    // IconUI are skipped.
                    for (int k = 0; k < widgets.Length; k++)
                    {
                        if (widgets[k].IconUI == null)
                        {
                            continue;
                        }

                        widgets[k].IconUI.localScale = Vector3.one;

                        float dist = Vector2.Distance(widgets[k].IconUI.anchoredPosition, radialSelectPos);
                        if (dist < minDist && widgets[k].IconUI.gameObject.activeInHierarchy)
                        {
                            minDist = dist;
                            nearestWidget = widgets[k];
                        }
                    }

                    nearestWidget.IconUI.localScale = Vector3.one * 1.5f;
                    selectedWidget = nearestWidget;
                }
            }
        }
    }


    /// <summary>
    /// Passing null deactivates every widget.
    /// </summary>
    void ActivateWidget(Widget w)
    {
        for (int i = 0; i < widgets.Length; i++)
        {
            widgets[i].gameObject.SetActive(widgets[i] == w);
        }
    }

    /// <summary>
    /// Runs when PrefabStore reports its prefabs. A layout loaded by an earlier editor is rebuilt
    /// here because prefab lookups need the store.
    /// </summary>
    void OnPrefabsLoaded()
    {
        prefabsLoaded = true;

        if(string.IsNullOrEmpty(lastLevelLoaded) == false)
        {
            LoadLevel(lastLevelLoaded, true);
        }
    }


    private static string lastLevelLoaded;

    [SerializeField]
    private Widget[] widgets;

    [SerializeField]
    private RectTransform toolMenuUI;

    [SerializeField]
    private GameObject selectionBox;

    private bool prefabsLoaded;

    private bool mapsEnabled;

    private Widget selectedWidget;
    private Vector2 radialSelectPos;
}
