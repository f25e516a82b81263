// Stand-in for UnityEngine.SceneManagement: scenes are registered builders that the next frame loads or unloads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Loads and unloads are queued as requests, and ProcessPending runs them all together. A load
    /// runs the registered builder, and new objects made during it go into that scene. The
    /// DontDestroyOnLoad and Untitled scenes come into being the first time they are needed.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal class SceneData
    {
        internal string name;
        internal bool loaded;
    }

    public struct Scene
    {
        internal SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name { get { return data?.name; } }
        public bool isLoaded { get { return data != null && data.loaded; } }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.Objects)
            {
                if (go.sceneData == data && data != null && go.transform.parent == null && !go.destroyed)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return data == null ? 0 : data.GetHashCode(); }
    }

    public static class SceneManager
    {
        class Request
        {
            internal string name;
            internal SceneData unload;
            internal LoadSceneMode mode;
            internal AsyncOperation operation = new AsyncOperation();
        }

        static Dictionary<string, Action> builds = new Dictionary<string, Action>();
        static List<SceneData> loaded = new List<SceneData>();
        static List<Request> pending = new List<Request>();
        static SceneData active, building, dontDestroyOnLoad;

        /// <summary>Stand-in only: registers a scene whose builder makes its objects.</summary>
        public static void AddToBuild(string name, Action build)
        {
            builds[name] = build;
        }

        internal static SceneData DontDestroyOnLoadScene
        {
            get
            {
                if (dontDestroyOnLoad == null)
                {
                    dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", loaded = true };
                    loaded.Add(dontDestroyOnLoad);
                }
                return dontDestroyOnLoad;
            }
        }

        internal static SceneData SceneForNewObjects
        {
            get
            {
                if (building == null && active == null)
                {
                    active = new SceneData { name = "Untitled", loaded = true };
                    loaded.Add(active);
                }
                return building ?? active;
            }
        }

        /// <summary>
        /// Counts the DontDestroyOnLoad scene once it exists, unlike Unity, whose sceneCount leaves
        /// that scene out.
        /// </summary>
        public static int sceneCount { get { return loaded.Count; } }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(loaded[index]);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            active = scene.data;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Request same = pending.Find(r => r.name == sceneName && r.mode == mode);
            if (same != null)
            {
                return same.operation;
            }
            Request request = new Request { name = sceneName, mode = mode };
            pending.Add(request);
            return request.operation;
        }

        /// <summary>
        /// Queues even a name that matches no loaded scene, and the next frame then skips it
        /// without error, unlike Unity, which throws an ArgumentException for an invalid scene to
        /// unload.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Request request = new Request { unload = new SceneData { name = sceneName } };
            pending.Add(request);
            return request.operation;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            Request request = new Request { unload = scene.data };
            pending.Add(request);
            return request.operation;
        }

        /// <summary>Runs the loads and unloads asked for since the last frame, in order.</summary>
        internal static void ProcessPending()
        {
            List<Request> requests = new List<Request>(pending);
            pending.Clear();
            foreach (Request r in requests)
            {
                if (r.unload != null)
                {
                    Unload(loaded.Contains(r.unload) ? r.unload : loaded.Find(s => s.name == r.unload.name && s != dontDestroyOnLoad));
                }
                else if (!builds.TryGetValue(r.name, out Action build))
                {
                    Debug.LogError("Scene '" + r.name + "' couldn't be loaded because it has not been added to the build settings.");
                }
                else
                {
                    if (r.mode == LoadSceneMode.Single)
                    {
                        foreach (SceneData s in loaded.ToArray())
                        {
                            if (s != dontDestroyOnLoad)
                            {
                                Unload(s);
                            }
                        }
                    }
                    Build(r.name, build, r.mode == LoadSceneMode.Single);
                }
            }
        }

        static void Build(string name, Action build, bool makeActive)
        {
            SceneData scene = new SceneData { name = name, loaded = true };
            loaded.Add(scene);
            building = scene;
            int first = Engine.Objects.Count;
            Engine.DeferDepth++;
            try
            {
                build();
            }
            finally
            {
                Engine.DeferDepth--;
                building = null;
            }
            if (makeActive || active == null)
            {
                active = scene;
            }
            foreach (GameObject go in Engine.Objects.GetRange(first, Engine.Objects.Count - first))
            {
                if (go.transform.parent == null)
                {
                    Engine.Refresh(go);
                }
            }
        }

        static void Unload(SceneData scene)
        {
            if (scene == null || !scene.loaded)
            {
                return;
            }
            foreach (GameObject root in new Scene(scene).GetRootGameObjects())
            {
                Engine.DestroyNow(root);
            }
            scene.loaded = false;
            loaded.Remove(scene);
            if (active == scene)
            {
                active = loaded.Find(s => s != dontDestroyOnLoad);
            }
        }

        internal static void Reset()
        {
            builds.Clear();
            loaded.Clear();
            pending.Clear();
            active = building = dontDestroyOnLoad = null;
        }
    }
}
