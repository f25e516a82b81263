/*
 * Registers two scene builders: the level editor and a custom level that starts with no saved
 * objects in it. The editor builder makes a camera, a ground block, a tool menu and one object per
 * tool type. It then hands parts to the tools and to the editor with Set, keyed by field name.
 * EditorView sits beside the LevelEditor and, after every frame, writes the editor's state as one
 * line of text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Parts;

/// <summary>
/// The level editor ("level-editor") and the level that plays what it saved ("custom-level").
/// </summary>
public static class EditorScenes
{
    /// <summary>The tools in LevelEditTool order.</summary>
    static readonly Type[] Tools = { typeof(WidgetPlacement), typeof(WidgetScale), typeof(WidgetSelection), typeof(WidgetRoadPlacement), typeof(WidgetObjectPlacement), typeof(WidgetRotate), typeof(WidgetTranslate) };

    /// <summary>
    /// ToolNames and IconPlaces must keep the length and order of Tools, since the builder indexes
    /// all three by the same i; for example, index 3 is the Road tool with its icon at (-100, 0).
    /// </summary>
    static readonly string[] ToolNames = { "Placement", "Scale", "Selection", "Road", "Object", "Rotate", "Translate" };

    /// <summary>Where each tool's icon sits on the tool menu, the way an arrow (or two) points.</summary>
    static readonly Vector2[] IconPlaces = { new Vector2(-71, 71), new Vector2(71, -71), new Vector2(0, 100), new Vector2(-100, 0), new Vector2(100, 0), new Vector2(-71, -71), new Vector2(0, -100) };

    public static void Register()
    {
        Scenes.Add("level-editor", () =>
        {
            LevelEditor editor = Add<LevelEditor>("LevelEditor");
            // The camera starts 20 up and 20 back from the editor, and the 45 degree pitch below
            // tilts it down toward the origin.
            LevelEditorCamera view = Add<LevelEditorCamera>("EditorCamera", editor.transform, new Vector3(0, 20, -20));
            view.transform.rotation = Quaternion.Euler(45, 0, 0);
            view.MoveSpeed = 3000;
            view.Sensitivity = 100;
            // EditorView reads this Rigidbody's velocity for the camera's "moving" part.
            view.gameObject.AddComponent<Rigidbody>();
            Camera camera = view.gameObject.AddComponent<Camera>();
            editor.EditorCamera = view;
            // The block is 1 unit thick and centred at y = -0.5, so its top lies at y = 0;
            // Placement gets its collider.
            GameObject ground = Block("Ground", editor.transform, new Vector3(0, -0.5f, 0), new Vector3(1024, 1, 1024));

            RectTransform menu = Rect("ToolMenu", editor.transform, false);
            Widget[] widgets = new Widget[Tools.Length];
            for (int i = 0; i < Tools.Length; i++)
            {
                widgets[i] = (Widget)Obj(ToolNames[i], editor.transform).AddComponent(Tools[i]);
                widgets[i].IconUI = Label(ToolNames[i], menu, ToolNames[i]).rectTransform;
                widgets[i].IconUI.anchoredPosition = IconPlaces[i];
            }
            // Indexes follow Tools order: 0 is Placement and 5 is Rotate, so reordering Tools
            // hands these fields to other tools.
            Set(widgets[0], "groundCollider", ground.GetComponent<Collider>());
            Set(widgets[0], "editorCamera", camera);
            Set(widgets[5], "gimbleXY", Obj("GimbleXY", widgets[5].transform));
            Set(widgets[5], "gimbleZY", Obj("GimbleZY", widgets[5].transform));
            foreach (Widget widget in widgets)
            {
                // Placement needs the prefab store and Rotate a selection: only Selection is on at the start.
                widget.gameObject.SetActive(widget is WidgetSelection);
            }

            // EditorView must share the LevelEditor's object, because it looks the editor up with
            // GetComponent.
            EditorView picture = editor.gameObject.AddComponent<EditorView>();
            picture.SelectionBox = Obj("SelectionBox", editor.transform);
            // The box starts hidden; EditorView reports it only while it is active.
            picture.SelectionBox.SetActive(false);
            picture.Picture = Label("View", editor.transform, "");
            Set(editor, "widgets", widgets);
            Set(editor, "toolMenuUI", menu);
            Set(editor, "selectionBox", picture.SelectionBox);
        });

        // LevelEditor.LoadLevel puts the saved objects into it.
        Scenes.Add("custom-level", () => Levels.Make<Level>("CustomLevel", Music.TrackName.RageKage));
    }
}

/// <summary>
/// Stands for the editor's picture on screen, in words: the active tool, the icon the arrows
/// pick, the ghost under the camera's aim, the placed objects, the selection box and the camera's
/// heading and speed.
/// </summary>
public class EditorView : MonoBehaviour
{
    public Text Picture;
    public GameObject SelectionBox;

    /// <summary>
    /// The ghost is read through reflection from WidgetPlacement's non-public currentObject field.
    /// </summary>
    static readonly FieldInfo Ghost = typeof(WidgetPlacement).GetField("currentObject", BindingFlags.Instance | BindingFlags.NonPublic);

    void LateUpdate()
    {
        List<string> seen = new List<string>();
        // Without the true argument, only active widgets are found, so this loop lists just the
        // tools that are on.
        foreach (Widget widget in GetComponentsInChildren<Widget>())
        {
            seen.Add("tool " + widget.name + (widget is WidgetPlacement ? " " + ((WidgetPlacement)widget).CurrentMode : ""));
            GameObject ghost = widget is WidgetPlacement ? Ghost.GetValue(widget) as GameObject : null;
            if (ghost != null)
            {
                seen.Add("ghost " + Describe(ghost.transform));
            }
        }
        // Passing true includes inactive widgets, so the icon of a tool that is off can still
        // count as picked.
        foreach (Widget widget in GetComponentsInChildren<Widget>(true))
        {
            // An icon counts as picked while it is visible and scaled above 1 in x.
            if (widget.IconUI.gameObject.activeInHierarchy && widget.IconUI.localScale.x > 1)
            {
                seen.Add("pick " + widget.name);
            }
        }
        foreach (EditorObject placed in FindObjectsOfType<EditorObject>())
        {
            // Placed objects matching the editor's SelectedObject get the "selected " prefix.
            seen.Add((placed.gameObject == GetComponent<LevelEditor>().SelectedObject ? "selected " : "") + Describe(placed.transform));
        }
        if (SelectionBox.activeSelf)
        {
            seen.Add("box at " + SelectionBox.transform.position + " size " + SelectionBox.transform.localScale);
        }
        Transform view = GetComponent<LevelEditor>().EditorCamera.transform;
        seen.Add("camera facing " + view.eulerAngles + " moving " + view.GetComponent<Rigidbody>().velocity);
        Picture.text = string.Join("; ", seen);
    }

    static string Describe(Transform t)
    {
        // "(Clone)" is stripped from instantiated names, and only the x scale is printed, with up
        // to two decimals, so 1.234 gives "1.23" and 2 gives "2".
        return t.name.Replace("(Clone)", "") + " at " + t.position + " turned " + t.eulerAngles + " size " + t.localScale.x.ToString("0.##");
    }
}
