// Stand-in for the Unity engine's player loop: the frame, Time, messages, Instantiate's copy and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static float timeField, deltaField, fixedTimeField;

        public static float time { get { return Engine.InFixedUpdate ? fixedTimeField : timeField; } }
        public static float deltaTime { get { return Engine.InFixedUpdate ? fixedDeltaTime : deltaField; } }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>Stand-in only: the host's part, which runs frames as the engine would.</summary>
    public static class PlayerLoop
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            // Every frame lasts exactly 1/60 second of unscaled time here, scaled by timeScale for
            // deltaTime, whereas Unity measures the real time each frame took.
            Time.deltaField = FrameTime * Time.timeScale;
            Time.timeField += Time.deltaField;
            Input.BeginFrame();
            Rewired.ReInput.BeginFrame();
            AudioSource.Advance(FrameTime);

            SceneManager.ProcessPending();
            Engine.CallStarts();
            // At most 50 fixed steps run per frame, and a backlog of more than one second is
            // dropped below; Unity instead bounds catch-up with Time.maximumDeltaTime.
            for (int steps = 0; Time.timeScale > 0 && Time.fixedTimeField + Time.fixedDeltaTime <= Time.timeField && steps < 50; steps++)
            {
                Time.fixedTimeField += Time.fixedDeltaTime;
                Engine.InFixedUpdate = true;
                try
                {
                    Engine.CallAll("FixedUpdate");
                }
                finally
                {
                    Engine.InFixedUpdate = false;
                }
            }
            if (Time.timeScale > 0 && Time.fixedTimeField < Time.timeField - 1)
            {
                Time.fixedTimeField = Time.timeField;
            }
            Engine.CallAll("Update");
            Coroutine.Resume(false);
            Engine.CallAll("LateUpdate");
            Camera.RenderAll();
            Engine.InEndOfFrame = true;
            Coroutine.Resume(true);
            Engine.InEndOfFrame = false;
            // Objects marked by Destroy survive LateUpdate, rendering and end-of-frame coroutines
            // here, while Unity removes them after the Update loop and before rendering.
            Engine.ProcessDestroys();
        }

        /// <summary>Runs frames for the given number of seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds / FrameTime - 0.001f);
            for (int i = 0; i < frames; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Destroys everything and sets time, input and scenes back.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Engine.Objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    Engine.DestroyNow(go);
                }
            }
            Engine.Objects.Clear();
            Engine.Behaviours.Clear();
            Engine.Parts.Clear();
            Engine.PendingDestroys.Clear();
            Engine.PrefabDepth = 0;
            Engine.DeferDepth = 0;
            Coroutine.All.Clear();
            SceneManager.Reset();
            Time.timeField = Time.deltaField = Time.fixedTimeField = 0;
            Time.unscaledTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Time.frameCount = 0;
            Input.Reset();
            Rewired.ReInput.Reset();
            Physics.Reset();
            Shader.Reset();
            PlayerPrefs.Reset();
            AudioListener.volume = 1;
            Screen.SetResolution(1366, 768, false);
            Application.QuitRequested = false;
        }
    }

    internal static class Engine
    {
        internal static List<GameObject> Objects = new List<GameObject>();
        internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static List<Component> Parts = new List<Component>();
        internal static List<KeyValuePair<Object, float>> PendingDestroys = new List<KeyValuePair<Object, float>>();
        internal static int PrefabDepth;
        internal static int DeferDepth;
        internal static bool InFixedUpdate;
        internal static bool InEndOfFrame;

        static Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Behaviours.Add(mb);
            }
            else if (!(c is Transform))
            {
                Parts.Add(c);
            }
        }

        internal static bool IsLive(GameObject go)
        {
            return !go.prefab && !go.destroyed && go.sceneData != null && go.sceneData.loaded;
        }

        /// <summary>Components of active objects in loaded scenes, in the order they were made.</summary>
        internal static IEnumerable<Component> FindAll(Type type)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (IsLive(go) && go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (type.IsInstanceOfType(c))
                        {
                            yield return c;
                        }
                    }
                }
            }
        }

        /// <summary>Live components of a type, for the engine's own parts (cameras, renderers, audio).</summary>
        internal static List<T> Live<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (Component c in Parts)
            {
                if (c is T t && !c.destroyed && IsLive(c.gameObject) && c.gameObject.activeInHierarchy)
                {
                    found.Add(t);
                }
            }
            return found;
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!messages.TryGetValue(type, out Dictionary<string, MethodInfo> table))
            {
                messages[type] = table = new Dictionary<string, MethodInfo>();
            }
            if (!table.TryGetValue(name, out MethodInfo found))
            {
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 2 && (found == null || m.GetParameters().Length > found.GetParameters().Length))
                        {
                            found = m;
                        }
                    }
                }
                table[name] = found;
            }
            return found;
        }

        /// <summary>Calls a message on one behaviour; returns false when it has no such method.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, object arg2 = null)
        {
            MethodInfo m = FindMessage(mb.GetType(), name);
            if (m == null)
            {
                return false;
            }
            try
            {
                int count = m.GetParameters().Length;
                object result = m.Invoke(mb, count == 0 ? null : count == 1 ? new[] { arg } : new[] { arg, arg2 });
                if (result is IEnumerator routine)
                {
                    // Any message that returns an IEnumerator is started as a coroutine here,
                    // Update and FixedUpdate included, whereas Unity accepts coroutine messages
                    // such as Start but not Update.
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static bool Send(GameObject go, string name, object arg)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    received |= Call(mb, name, arg);
                }
            }
            return received;
        }

        static bool Runnable(MonoBehaviour mb)
        {
            return mb.onEnabled && !mb.destroyed && IsLive(mb.gameObject);
        }

        internal static void CallStarts()
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (!mb.started && Runnable(mb))
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        internal static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.started && Runnable(mb))
                {
                    Call(mb, message);
                }
            }
        }

        /// <summary>Brings Awake, OnEnable and OnDisable in line with the active and enabled flags of a tree.</summary>
        internal static void Refresh(GameObject go)
        {
            if (DeferDepth > 0 || go.prefab)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    RefreshBehaviour(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (DeferDepth > 0 || go.prefab || mb.destroyed || go.dying)
            {
                return;
            }
            if (!mb.awoken && go.activeInHierarchy)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            bool enabled = mb.awoken && mb.enabled && go.activeInHierarchy && !mb.destroyed && !go.dying;
            if (enabled && !mb.onEnabled)
            {
                mb.onEnabled = true;
                Call(mb, "OnEnable");
            }
            else if (!enabled && mb.onEnabled)
            {
                mb.onEnabled = false;
                Call(mb, "OnDisable");
            }
            if (!go.activeInHierarchy)
            {
                Coroutine.StopAll(mb);
            }
        }

        internal static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            DeferDepth++;
            try
            {
                copy = CloneTree(source, null, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component c)
                    {
                        CopyFields(c, pair.Value, map, 0);
                    }
                }
                copy.name = source.name + "(Clone)";
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
            }
            finally
            {
                DeferDepth--;
            }
            Refresh(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.activeField = source.activeField;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null)
            {
                copy.transform.parentField = parent;
                parent.children.Add(copy.transform);
                copy.sceneData = parent.gameObject.sceneData;
            }
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component fresh = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(fresh);
                    map[c] = fresh;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        static readonly object Skip = new object();

        /// <summary>
        /// Copies what Unity serializes: for the game's types, public and [SerializeField] fields; for the
        /// engine's own types, every field not marked [NonSerialized].
        /// </summary>
        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
                    {
                        continue;
                    }
                    object value = CopyValue(f.GetValue(source), map, depth);
                    if (value != Skip)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            Type t = value.GetType();
            // Every value type is returned whole here, private fields included, while Unity copies
            // a custom struct only when it is marked [Serializable], and then only its serialized
            // fields.
            if (t.IsValueType || value is string)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object e = CopyValue(array.GetValue(i), map, depth);
                    copy.SetValue(e == Skip ? null : e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    object e = CopyValue(item, map, depth);
                    copy.Add(e == Skip ? null : e);
                }
                return copy;
            }
            bool ownType = t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
            if (ownType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && depth < 8)
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null) && !obj.destroyed)
            {
                PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        internal static void ProcessDestroys()
        {
            List<KeyValuePair<Object, float>> due = PendingDestroys.FindAll(p => p.Value <= Time.time);
            PendingDestroys.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> p in due)
            {
                DestroyNow(p.Key);
            }
            Objects.RemoveAll(o => o.destroyed);
            Behaviours.RemoveAll(b => b.destroyed);
            Parts.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.dying = true;
                    tree.Add(t.gameObject);
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.onEnabled)
                        {
                            mb.onEnabled = false;
                            Call(mb, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                    g.destroyed = true;
                }
                if (go.transform.parentField != null)
                {
                    go.transform.parentField.children.Remove(go.transform);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                }
                if (c is MonoBehaviour mb && mb.onEnabled)
                {
                    mb.onEnabled = false;
                    Call(mb, "OnDisable");
                }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                Coroutine.StopAll(mb);
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }
    }
}
