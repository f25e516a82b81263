// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour: the object model with Unity's null rules.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            // Unity writes the full type name with its namespace here, such as
            // UnityEngine.GameObject, while this stub writes only the short type name.
            return name + " (" + GetType().Name + ")";
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Instantiate(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Instantiate(original);
        }

        public static void Destroy(Object obj, float t = 0)
        {
            Engine.Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.SetScene(SceneManager.DontDestroyOnLoadScene);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in Engine.FindAll(type))
            {
                return c;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Component c in Engine.FindAll(typeof(T)))
            {
                found.Add((T)(Object)c);
            }
            return found.ToArray();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeField = true;
        [NonSerialized] internal bool prefab;
        [NonSerialized] internal bool dying;
        [NonSerialized] internal SceneData sceneData;
        [NonSerialized] Transform transformField;

        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            prefab = Engine.PrefabDepth > 0;
            if (!prefab)
            {
                sceneData = SceneManager.SceneForNewObjects;
                Engine.Objects.Add(this);
            }
            transformField = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transformField);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        /// <summary>Stand-in only: builds a prefab, a hierarchy in no scene that never gets messages.</summary>
        public static GameObject MakePrefab(string name, Action<GameObject> build)
        {
            Engine.PrefabDepth++;
            try
            {
                GameObject root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally
            {
                Engine.PrefabDepth--;
            }
        }

        /// <summary>The first active object so named in a loaded scene.</summary>
        public static GameObject Find(string name)
        {
            // Unity also accepts a hierarchy path of names joined by slashes. This stub only
            // compares the whole string with each object's own name.
            return Engine.Objects.Find(go => go.name == name && Engine.IsLive(go) && go.activeInHierarchy);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return transformField; } }
        public bool activeSelf { get { return activeField; } }

        public bool activeInHierarchy
        {
            get { return activeField && !destroyed && (transformField.parent == null || transformField.parent.gameObject.activeInHierarchy); }
        }

        internal bool isPrefab { get { return prefab; } }

        public Scene scene { get { return new Scene(sceneData); } }

        internal void SetScene(SceneData data)
        {
            sceneData = data;
            foreach (Transform child in transformField.children)
            {
                child.gameObject.SetScene(data);
            }
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (!prefab)
            {
                Engine.Register(c);
            }
        }

        public void SetActive(bool value)
        {
            if (activeField != value)
            {
                activeField = value;
                Engine.Refresh(this);
            }
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                Engine.RefreshBehaviour(mb);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Transform t in GetComponentsInChildren<Transform>())
            {
                received |= Engine.Send(t.gameObject, methodName, parameter);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            go.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            go.BroadcastMessage(methodName, parameter, options);
        }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField != value)
                {
                    enabledField = value;
                    if (this is MonoBehaviour mb)
                    {
                        Engine.RefreshBehaviour(mb);
                    }
                }
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool onEnabled;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy || gameObject.isPrefab)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine. It resumes after Update (yield null, WaitForSeconds in scaled time), at the end of
    /// the frame (WaitForEndOfFrame) or when a nested routine is done, and ends with its object.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal static List<Coroutine> All = new List<Coroutine>();

        internal bool done;
        MonoBehaviour owner;
        IEnumerator routine;
        Coroutine waitFor;
        bool endOfFrame;
        int resumeFrame;
        float resumeAt;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            All.Add(co);
            co.Step();
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in All)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.done = true;
                }
            }
        }

        void Step()
        {
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                done = true;
            }
            if (done)
            {
                return;
            }
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                done = true;
                return;
            }
            object current = routine.Current;
            waitFor = null;
            endOfFrame = current is WaitForEndOfFrame;
            resumeFrame = Time.frameCount + (endOfFrame && !Engine.InEndOfFrame ? 0 : 1);
            resumeAt = current is WaitForSeconds w ? Time.time + w.seconds : 0;
            if (current is IEnumerator nested)
            {
                waitFor = Start(owner, nested);
            }
            else if (current is Coroutine co)
            {
                waitFor = co;
            }
        }

        /// <summary>Resumes every routine that is due in this phase of the frame.</summary>
        internal static void Resume(bool atEndOfFrame)
        {
            foreach (Coroutine co in All.ToArray())
            {
                bool due = co.waitFor != null
                    ? co.waitFor.done
                    : co.endOfFrame == atEndOfFrame && Time.frameCount >= co.resumeFrame && Time.time >= co.resumeAt;
                if (!co.done && due)
                {
                    co.Step();
                }
            }
            All.RemoveAll(c => c.done);
        }
    }
}
