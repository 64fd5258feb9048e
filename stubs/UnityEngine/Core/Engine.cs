// Stand-in of the Unity engine: UnityEngine.Engine is the stand-in's own entry for the host (the player loop Unity runs).
// The host sets the data folder and calls Step once a frame; time only moves through Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; }
        class Ticker { public Component owner; public Action<float> tick; }
        class Delayed { public Object target; public float time; }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Ticker> s_Tickers = new List<Ticker>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<Delayed> s_Delayed = new List<Delayed>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static string s_PendingLevel;
        static bool s_PendingAdditive;
        static AsyncOperation s_PendingOperation;

        internal static bool BuildingAsset;

        /// <summary>The folder that holds Resources/ and Scenes/; the build output by default.</summary>
        public static string DataPath = AppContext.BaseDirectory;

        public static int FrameCount { get; private set; }

        /// <summary>Runs one frame of the player loop, advancing the engine's time by deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            FrameCount++;
            RunStarts();
            CallAll("FixedUpdate");
            CallAll("Update");
            RunInvokes();
            RunCoroutines(false);
            RunTickers(Time.deltaTime);
            CallAll("LateUpdate");
            CallAll("OnGUI");
            RunCoroutines(true);
            RunDelayedDestroys();
            ProcessDestroyQueue();
            Input.NextFrame();
            if (s_PendingLevel != null) DoLoadLevel();
        }

        /// <summary>The host's finger fingerId at a screen position: down (Began), moved (Moved) or lifted (Ended), as Input reports it from the next frame.</summary>
        public static void Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            Input.SetTouch(fingerId, position, phase);
        }

        /// <summary>Drops every object and forgets all state, as when the player's process ends: no OnDisable or OnDestroy runs.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear();
            Input.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Tickers.Clear();
            s_DestroyQueue.Clear();
            s_Delayed.Clear();
            s_PendingLevel = null;
            Resources.ClearCache();
            Application.Reset();
            Time.Reset();
            FrameCount = 0;
        }

        // ---- registry ----

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static GameObject[] LiveObjects()
        {
            List<GameObject> list = new List<GameObject>(s_Objects.Count);
            foreach (GameObject go in s_Objects)
                if (!go.m_Destroyed) list.Add(go);
            return list.ToArray();
        }

        internal static T[] Cast<T>(Component[] components) where T : Component
        {
            T[] result = new T[components.Length];
            for (int i = 0; i < components.Length; i++) result[i] = (T)components[i];
            return result;
        }

        internal static Type FindType(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found)) return found;
            LoadReferencedAssemblies();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null || !typeof(Object).IsAssignableFrom(t)) continue;
                    if (t.FullName == name) { found = t; break; }
                    if (t.Name == name && found == null) found = t;
                }
                if (found != null && found.FullName == name) break;
            }
            if (found != null) s_Types[name] = found;
            return found;
        }

        /// <summary>Loads every assembly the loaded ones reference, as Unity loads all of a player's scripts at start.</summary>
        static void LoadReferencedAssemblies()
        {
            Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            HashSet<string> seen = new HashSet<string>();
            foreach (Assembly asm in queue) seen.Add(asm.GetName().Name);
            while (queue.Count > 0)
            {
                foreach (AssemblyName reference in queue.Dequeue().GetReferencedAssemblies())
                {
                    if (!seen.Add(reference.Name)) continue;
                    try { queue.Enqueue(Assembly.Load(reference)); }
                    catch (Exception) { }
                }
            }
        }

        // ---- life cycle ----

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            s_Behaviours.Add(mb);
            if (!c.gameObject.activeInHierarchy) return;
            Awake(mb);
            if (mb.RawEnabled && !mb.m_Destroyed) OnEnable(mb);
        }

        /// <summary>Brings a tree made in one piece (a scene or an Instantiate) to life: Awake and OnEnable, as Unity does.</summary>
        internal static void Activate(GameObject root)
        {
            List<MonoBehaviour> added = new List<MonoBehaviour>();
            foreach (Component c in root.GetComponentsInChildren(typeof(MonoBehaviour), true))
            {
                s_Behaviours.Add((MonoBehaviour)c);
                added.Add((MonoBehaviour)c);
            }
            foreach (MonoBehaviour mb in added)
            {
                if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) continue;
                if (!mb.m_Awoken) Awake(mb);
                if (mb.RawEnabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) OnEnable(mb);
            }
        }

        internal static void HierarchyActivationChanged(GameObject go, bool wasActive)
        {
            if (!go.IsLive) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            CollectBehaviours(go, list);
            foreach (MonoBehaviour mb in list)
            {
                if (mb.m_Destroyed) continue;
                if (now)
                {
                    if (!mb.gameObject.activeInHierarchy) continue;
                    if (!mb.m_Awoken) Awake(mb);
                    if (mb.RawEnabled && !mb.m_OnEnableCalled && !mb.m_Destroyed) OnEnable(mb);
                }
                else
                {
                    StopCoroutines(mb, null, null);
                    if (mb.m_OnEnableCalled) OnDisable(mb);
                }
            }
        }

        static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.m_ActiveSelf) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) list.Add(mb);
            }
            foreach (Transform child in go.transform) CollectBehaviours(child.gameObject, list);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_Destroyed || mb.gameObject == null || !mb.gameObject.IsLive) return;
            if (!mb.gameObject.activeInHierarchy) return;
            if (mb.RawEnabled)
            {
                if (!mb.m_Awoken) Awake(mb);
                if (!mb.m_OnEnableCalled) OnEnable(mb);
            }
            else if (mb.m_OnEnableCalled) OnDisable(mb);
        }

        static void Awake(MonoBehaviour mb) { mb.m_Awoken = true; CallLifecycle(mb, "Awake"); }
        static void OnEnable(MonoBehaviour mb) { mb.m_OnEnableCalled = true; CallLifecycle(mb, "OnEnable"); }
        static void OnDisable(MonoBehaviour mb) { mb.m_OnEnableCalled = false; CallLifecycle(mb, "OnDisable"); }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.RawEnabled && mb.gameObject.activeInHierarchy;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started || !mb.m_Awoken || !Runs(mb)) continue;
                mb.m_Started = true;
                CallLifecycle(mb, "Start");
            }
        }

        static void CallAll(string method)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || !Runs(mb)) continue;
                CallLifecycle(mb, method);
            }
        }

        static void CallLifecycle(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, 0);
            if (m == null) return;
            object result = Call(mb, m, null);
            IEnumerator routine = result as IEnumerator;
            if (routine != null) StartCoroutine(mb, routine, method);
        }

        // ---- reflection ----

        static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Methods.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_Methods[type] = byName;
            }
            MethodInfo[] found;
            if (!byName.TryGetValue(name, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                }
                found = list.ToArray();
                byName[name] = found;
            }
            return found;
        }

        static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            foreach (MethodInfo m in Methods(type, name))
                if (m.GetParameters().Length == parameters) return m;
            return null;
        }

        static MethodInfo PickOverload(Type type, string name, object value)
        {
            MethodInfo none = null, any = null;
            foreach (MethodInfo m in Methods(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; continue; }
                if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))
                    return m;
                if (any == null) any = m;
            }
            return none ?? any;
        }

        static object Call(object target, MethodInfo m, object value)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new object[] { Convert(value, ps[0].ParameterType) };
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type);
        }

        /// <summary>SendMessage's delivery to every MonoBehaviour of one object; true if any had the method.</summary>
        internal static bool Deliver(GameObject go, string method, object value)
        {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = PickOverload(mb.GetType(), method, value);
                if (m == null) continue;
                any = true;
                IEnumerator routine = Call(mb, m, value) as IEnumerator;
                if (routine != null) StartCoroutine(mb, routine, method);
            }
            return any;
        }

        internal static object CallByName(MonoBehaviour mb, string method, object value)
        {
            MethodInfo m = PickOverload(mb.GetType(), method, value);
            if (m == null)
            {
                Debug.LogError("Trying to call method " + mb.GetType().Name + "." + method + " which does not exist.");
                return null;
            }
            return Call(mb, m, value);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.gameObject.RawName + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Routine = routine;
            c.m_MethodName = methodName;
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.m_Done) { c.m_Done = true; return; }
            object y = c.m_Routine.Current;
            c.m_Waiting = y;
            c.m_ResumeFrame = FrameCount + 1;
            WaitForSeconds wait = y as WaitForSeconds;
            if (wait != null) c.m_ResumeAt = Time.time + wait.m_Seconds;
            IEnumerator nested = y as IEnumerator;
            if (nested != null) c.m_Waiting = StartCoroutine(c.m_Owner, nested, null);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object y = c.m_Waiting;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.m_ResumeAt;
            Coroutine nested = y as Coroutine;
            if (nested != null) return nested.m_Done;
            AsyncOperation op = y as AsyncOperation;
            if (op != null) return op.isDone;
            WWW www = y as WWW;
            if (www != null) return www.isDone;
            return FrameCount >= c.m_ResumeFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
            s_Coroutines.RemoveAll(delegate(Coroutine c) { return c.m_Done; });
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (c.m_Owner != (object)owner) continue;
                if (methodName != null && c.m_MethodName != methodName) continue;
                if (routine != null && c.m_Routine != routine) continue;
                c.m_Done = true;
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            InvokeEntry e = new InvokeEntry();
            e.owner = owner;
            e.method = method;
            e.time = Time.time + time;
            e.repeat = repeat;
            s_Invokes.Add(e);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(delegate(InvokeEntry e) { return e.owner == (object)owner && (method == null || e.method == method); });
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (e.owner == (object)owner && (method == null || e.method == method)) return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (Time.time < e.time || !e.owner.gameObject.activeInHierarchy) continue;
                if (e.repeat > 0f) e.time += e.repeat;
                else s_Invokes.Remove(e);
                CallByName(e.owner, e.method, null);
            }
        }

        // ---- tickers (engine components that run over time, such as Animation) ----

        internal static void AddTicker(Component owner, Action<float> tick)
        {
            Ticker t = new Ticker();
            t.owner = owner;
            t.tick = tick;
            s_Tickers.Add(t);
        }

        static void RunTickers(float deltaTime)
        {
            foreach (Ticker t in s_Tickers.ToArray())
            {
                if (t.owner.m_Destroyed) { s_Tickers.Remove(t); continue; }
                GameObject go = t.owner.gameObject;
                if (go == null || go.m_IsAsset || !go.activeInHierarchy) continue;
                Behaviour b = t.owner as Behaviour;
                if (b != null && !b.RawEnabled) continue;
                try { t.tick(deltaTime); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj) { s_DestroyQueue.Add(obj); }

        internal static void DestroyLater(Object obj, float t)
        {
            Delayed d = new Delayed();
            d.target = obj;
            d.time = Time.time + t;
            s_Delayed.Add(d);
        }

        static void RunDelayedDestroys()
        {
            foreach (Delayed d in s_Delayed.ToArray())
            {
                if (Time.time < d.time) continue;
                s_Delayed.Remove(d);
                Object.Destroy(d.target);
            }
        }

        static void ProcessDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch)
                    if (!o.m_Destroyed) o.DestroyNow();
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            Transform parent = go.transform.parent;
            TearDown(go);
            if (parent != null) parent.m_Children.Remove(go.transform);
        }

        static void TearDown(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Transform child in go.transform) TearDown(child.gameObject);
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed) EndBehaviour(mb);
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            StopCoroutines(mb, null, null);
            CancelInvoke(mb, null);
            if (mb.m_OnEnableCalled) OnDisable(mb);
            if (mb.m_Awoken) CallLifecycle(mb, "OnDestroy");
            s_Behaviours.Remove(mb);
        }

        internal static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) EndBehaviour(mb);
            c.m_Destroyed = true;
            if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
        }

        // ---- levels ----

        internal static AsyncOperation RequestLevel(string name, bool additive)
        {
            s_PendingLevel = name;
            s_PendingAdditive = additive;
            s_PendingOperation = new AsyncOperation();
            return s_PendingOperation;
        }

        internal static bool LoadingLevel { get { return s_PendingLevel != null; } }

        static void DoLoadLevel()
        {
            string name = s_PendingLevel;
            AsyncOperation op = s_PendingOperation;
            s_PendingLevel = null;
            if (!s_PendingAdditive)
            {
                foreach (GameObject go in LiveObjects())
                    if (go.transform.parent == null && !go.m_DontDestroy && !go.m_Destroyed) go.DestroyNow();
                Application.SetLoadedLevel(name);
                Time.LevelLoaded();
            }
            ViewLoader.LoadScene(name);
            op.SetDone();
        }
    }
}
