// Stand-in for the UnityEngine object model (Object, GameObject, Component, Transform, MonoBehaviour)
// and its player loop. Not the engine: no renderer, no editor; a host builds scenes and prefabs in code
// and calls Engine.Frame once for every 0.02 s of real time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// The min and max passed here are dropped in this stub, while Unity's RangeAttribute keeps
    /// them in its public min and max fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute { public readonly Type type; public RequireComponent(Type type) { this.type = type; } }

    public class Object
    {
        internal bool destroyed;
        private string objectName;
        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b) { return Alive(a) && Alive(b) ? ReferenceEquals(a, b) : Alive(a) == Alive(b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !Alive(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform t = Engine.ObjectOf(original).transform;
            return Engine.Clone(original, null, t.position, t.rotation, null);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            Transform t = Engine.ObjectOf(original).transform;
            // The copy goes at the parent's position plus the original's local position, and it
            // keeps the original's world rotation. The parent's rotation and scale play no part
            // here, whereas Unity applies both to the original's local pose.
            return Engine.Clone(original, parent, parent.position + t.localPosition, t.rotation, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, null, position, rotation, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Engine.Clone(original, parent, position, rotation, null);
        }
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) Engine.destroys.Add((obj, Time.time + t));
        }
        /// <summary>The active objects of this type, or the components of this type on active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<GameObject> active = Engine.live.Where(g => !g.destroyed && g.activeInHierarchy).ToList();
            return active.OfType<T>().Concat(active.SelectMany(g => g.components.OfType<T>())).ToArray();
        }
        /// <summary>
        /// Here any object or component marks the root of its hierarchy as persistent. Unity
        /// accepts only a root GameObject, or a component on one; for anything else it logs a
        /// warning and the object still unloads with its scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { Engine.ObjectOf(target).transform.root.gameObject.persistent = true; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool asset;
        internal bool persistent;
        internal bool activeFlag = true;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            asset = Engine.assetMode;
            AddRaw(typeof(Transform));
            if (!asset) Engine.live.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy { get { return activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            activeFlag = value;
            // Only Awake is sent, and only to components that never had it. No OnEnable or
            // OnDisable follows either change, while Unity sends them to the enabled behaviours
            // when the object turns active or inactive.
            if (value) Engine.AwakeTree(this);
        }

        internal Component AddRaw(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject_ = this;
            components.Add(c);
            return c;
        }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            Component c = AddRaw(type);
            Engine.AwakeTree(this);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            found.AddRange(g.components.OfType<T>());
            foreach (Transform child in g.transform.children) Collect(child.gameObject, includeInactive, found);
        }
    }

    public class Component : Object
    {
        internal GameObject gameObject_;
        internal bool awoken, started;
        public GameObject gameObject { get { return gameObject_; } }
        public Transform transform { get { return gameObject_.transform; } }
        public override string name { get { return gameObject_.name; } set { gameObject_.name = value; } }
        public string tag { get { return gameObject_.tag; } }
        public bool CompareTag(string t) { return gameObject_.CompareTag(t); }
        public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject_.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject_.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject_.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool isEnabled = true;
        /// <summary>
        /// Setting the flag only stores it. Unity sends OnEnable or OnDisable when it changes on an
        /// active object. Here the flag does no more than make Tick, Broadcast and SendToObject
        /// pass the behaviour by.
        /// </summary>
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
    }

    public class Transform : Component
    {
        [SerializeField] private Vector3 local;
        /// <summary>
        /// Only the world rotation is kept, and there is no localRotation, so a child does not turn
        /// when its parent turns; in Unity a child's rotation follows its parent's.
        /// </summary>
        [SerializeField] private Quaternion worldRotation = Quaternion.identity;
        [SerializeField] private Vector3 scale = Vector3.one;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>A child's position is its parent's position plus its local position; rotation and scale are its own.</summary>
        public Vector3 position
        {
            // Unity rotates and scales the local position by the parent before adding it, so a
            // rotated or scaled parent moves its children there but not here.
            get { return parentTransform ? parentTransform.position + local : local; }
            set { local = parentTransform ? value - parentTransform.position : value; }
        }
        public Vector3 localPosition { get { return local; } set { local = value; } }
        public Quaternion rotation { get { return worldRotation; } set { worldRotation = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public Transform root { get { return parentTransform ? parentTransform.root : this; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parentTransform) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent) newParent.children.Add(this);
            if (worldPositionStays) position = world;
        }
    }

    public class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class Coroutine { internal MonoBehaviour owner; internal IEnumerator routine; internal float resumeAt; }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) { Engine.timers.Add((this, methodName, Time.time + time)); }
        public void CancelInvoke(string methodName) { Engine.timers.RemoveAll(t => t.owner == (object)this && t.method == methodName); }
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            if (Engine.Step(c)) Engine.coroutines.Add(c);
            return c;
        }
        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>
    /// The player loop. Frame() runs one frame of 0.02 s of real time: queued callbacks, Start, timers,
    /// coroutines, FixedUpdate and a physics step, Update, destroys and a pending scene load.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> timers = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        internal static readonly Queue<Action> posted = new Queue<Action>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly MainScheduler scheduler = new MainScheduler();
        internal static bool assetMode, loading;
        internal static string pendingScene, activeScene = "";
        /// <summary>Exceptions thrown by the game's messages; each one is also logged, as the engine does.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static bool quitRequested;

        /// <summary>Registers the builder that creates a scene's objects when it loads.</summary>
        public static void AddScene(string name, Action build) { scenes[name] = build; }
        /// <summary>Registers an asset that Resources.Load returns for this path.</summary>
        public static void Resource(string path, Object asset) { resources[path] = asset; }
        /// <summary>Builds a prefab: the objects made in build are assets, outside any scene, and get no messages.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            bool was = assetMode;
            assetMode = true;
            try { GameObject g = new GameObject(name); build?.Invoke(g); return g; }
            finally { assetMode = was; }
        }

        public static void Frame() { Run(FrameBody); }

        /// <summary>Runs an action on the main thread's task scheduler, where task continuations come back.</summary>
        public static void Run(Action action)
        {
            if (TaskScheduler.Current == scheduler) { action(); return; }
            Task task = new Task(action);
            task.RunSynchronously(scheduler);
            if (task.Exception != null) ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
        }

        static void FrameBody()
        {
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            for (int n = posted.Count; n > 0; n--) Guard(posted.Dequeue());
            scheduler.RunQueued();
            StartPending();
            foreach (var t in timers.Where(t => t.at <= Time.time).OrderBy(t => t.at).ToList())
            {
                timers.Remove(t);
                if (t.owner) Send(t.owner, t.method);
            }
            // Coroutines resume here before FixedUpdate and Update, while Unity resumes those
            // waiting on yield null or WaitForSeconds after every Update of the frame.
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (c.resumeAt <= Time.time && !Step(c)) coroutines.Remove(c);
            }
            Tick("FixedUpdate");
            Physics.Step(Time.deltaTime);
            // No LateUpdate is sent, while Unity sends it to enabled behaviours after all Update
            // calls and coroutines.
            Tick("Update");
            Input.EndFrame();
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            live.RemoveAll(g => g.destroyed);
            if (pendingScene != null) LoadNow();
        }

        internal static bool Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) return false;
            }
            catch (Exception e) { Report(e); return false; }
            WaitForSeconds wait = c.routine.Current as WaitForSeconds;
            // Any yielded value other than WaitForSeconds resumes one frame later, 0.0001 s ahead.
            // That includes null, a Coroutine or a nested IEnumerator, while Unity waits for a
            // yielded Coroutine or IEnumerator to finish. With timeScale 0 the clock stops, so
            // even yield null never resumes here, though Unity still resumes it each frame.
            c.resumeAt = Time.time + (wait != null ? wait.seconds : 0.0001f);
            return true;
        }

        static void LoadNow()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject g in live.Where(g => g.transform.parent == null && !g.persistent).ToList()) DestroyNow(g);
            live.RemoveAll(g => g.destroyed);
            activeScene = name;
            loading = true;
            // A name with no registered builder throws KeyNotFoundException out of Frame, after
            // the old scene's objects are already destroyed. Unity instead logs an error and keeps
            // the current scene.
            try { scenes[name](); }
            finally { loading = false; }
            foreach (GameObject g in live.ToList()) AwakeTree(g);
            SceneManager.RaiseLoaded(new Scene(name));
        }

        internal static void Post(Action a) { posted.Enqueue(a); }
        internal static GameObject ObjectOf(Object o) { return o as GameObject ?? ((Component)o).gameObject; }

        internal static void AwakeTree(GameObject g)
        {
            if (loading || g.asset || !g.activeInHierarchy || g.destroyed) return;
            foreach (Component c in g.components.ToList())
            {
                if (c.awoken) continue;
                c.awoken = true;
                if (c is MonoBehaviour) Send(c, "Awake");
            }
            foreach (Transform child in g.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        static void StartPending()
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started).ToList())
            {
                b.started = true;
                Send(b, "Start");
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return live.Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(b => b.awoken && b.enabled && !b.destroyed);
        }

        /// <summary>Start comes first; a behaviour switched off or destroyed by an earlier one is skipped.</summary>
        static void Tick(string method)
        {
            StartPending();
            foreach (MonoBehaviour b in Behaviours().ToList())
                if (b.started && b.enabled && b.gameObject.activeInHierarchy && b) Send(b, method);
        }

        /// <summary>Sends a message by name to every enabled behaviour of the active objects, as Photon does.</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (MonoBehaviour b in Behaviours().ToList()) Send(b, method, args);
        }

        /// <summary>Sends a message to each behaviour of an object.</summary>
        public static void SendToObject(GameObject g, string method, params object[] args)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) if (b.awoken && b.enabled) Send(b, method, args);
        }

        /// <summary>Calls a method by name: of two private methods of one name in a class chain, the most derived.</summary>
        internal static void Send(Component target, string method, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), method, null);
            if (m != null) Invoke(target, m, args);
        }

        internal static MethodInfo Find(Type type, string method, Type attribute)
        {
            var key = (type, method + attribute);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && (attribute == null || m.IsDefined(attribute, true)));
            return methods[key] = found;
        }

        internal static void Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && target is MonoBehaviour b) b.StartCoroutine(routine);
            }
            catch (Exception e) { Report(e is TargetInvocationException ? e.InnerException : e); }
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        static void Report(Exception e)
        {
            exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                if (g.transform.parent) g.transform.parent.children.Remove(g.transform);
                foreach (Component c in g.components.ToList()) DestroyNow(c);
            }
            else
            {
                Component c = (Component)o;
                if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy");
                // A Transform stays in the component list and is only marked destroyed. Unity
                // refuses to destroy a Transform on its own and logs an error.
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        /// <summary>Deep clone: serialized fields copied, references inside the clone pointed at the clone; Awake runs after prepare.</summary>
        internal static T Clone<T>(T original, Transform parent, Vector3 position, Quaternion rotation, Action<GameObject> prepare) where T : Object
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = ObjectOf(original);
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList()) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            copy.transform.SetParent(parent, false);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            prepare?.Invoke(copy);
            AwakeTree(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(source.name) { layer = source.layer, tag = source.tag, activeFlag = source.activeFlag };
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (Component c in source.components.Skip(1)) map[c] = g.AddRaw(c.GetType());
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, map).transform.SetParent(g.transform, false);
            return g;
        }

        static readonly object Skip = new object();

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    object value = CopyValue(f.GetValue(source), map);
                    if (value != Skip) f.SetValue(target, value);
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is ValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type type = v.GetType();
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object e in list) copy.Add(CopyValue(e, map));
                return copy;
            }
            if ((type.Attributes & TypeAttributes.Serializable) == 0 || type.IsSubclassOf(typeof(Delegate))) return Skip;
            object clone = Activator.CreateInstance(type, true);
            CopyFields(v, clone, map);
            return clone;
        }

        /// <summary>Clears every stand-in's state: objects, timers, scenes loaded, prefs, rooms, accounts, database, listeners.</summary>
        public static void Reset()
        {
            foreach (GameObject g in live.ToList()) DestroyNow(g);
            live.Clear(); timers.Clear(); coroutines.Clear(); destroys.Clear(); posted.Clear(); exceptions.Clear();
            pendingScene = null; activeScene = ""; quitRequested = false;
            Time.time = 0; Time.timeScale = 1;
            Physics.Reset();
            SceneManager.Reset();
            PlayerPrefs.DeleteAll();
            PhotonNetwork.Reset();
            PlayFab.PlayFabClientAPI.Reset();
            Firebase.Database.FirebaseDatabase.Reset();
            com.ootii.Messages.MessageDispatcher.Reset();
        }

        sealed class MainScheduler : TaskScheduler
        {
            readonly Queue<Task> queue = new Queue<Task>();
            protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
            protected override bool TryExecuteTaskInline(Task task, bool previouslyQueued) { return TryExecuteTask(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }
            internal void RunQueued()
            {
                for (int n = queue.Count; n > 0; n--)
                {
                    Task t;
                    lock (queue) t = queue.Dequeue();
                    TryExecuteTask(t);
                    if (t.Exception != null) Report(t.Exception.InnerException);
                }
            }
        }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.resources.TryGetValue(path, out Object o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>Loads at the end of the frame, through the builder the host registered for the name.</summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
        internal static void RaiseLoaded(Scene scene) { Engine.Guard(() => sceneLoaded?.Invoke(scene, LoadSceneMode.Single)); }
        internal static void Reset() { sceneLoaded = null; }
    }
}
