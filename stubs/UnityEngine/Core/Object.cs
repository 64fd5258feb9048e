// Stand-in of the Unity engine (UnityEngine.Object): names, destruction at the end of the frame, Instantiate's deep copy, finding live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = 1;

        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_DestroyQueued;
        [NonSerialized] int m_InstanceId = s_NextId++;
        [SerializeField] string m_Name = string.Empty;
        [NonSerialized] public HideFlags hideFlags;

        public string name
        {
            get
            {
                Component c = this as Component;
                return c != null && c.m_GameObject != null ? c.m_GameObject.RawName : m_Name;
            }
            set
            {
                Component c = this as Component;
                if (c != null && c.m_GameObject != null) c.m_GameObject.RawName = value;
                else m_Name = value;
            }
        }

        internal string RawName { get { return m_Name; } set { m_Name = value; } }

        public int GetInstanceID() { return m_InstanceId; }

        public override string ToString()
        {
            // In this stub, a component prints its own stored name, which is empty unless set,
            // rather than its game object's name. Unity prints the game object's name followed by
            // the type.
            return m_Name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null) return false;
            return CompareBaseObjects(this, o);
        }
        public override int GetHashCode() { return m_InstanceId; }

        static bool IsNullOrDestroyed(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool an = IsNullOrDestroyed(a), bn = IsNullOrDestroyed(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) { return CompareBaseObjects(a, b); }
        public static bool operator !=(Object a, Object b) { return !CompareBaseObjects(a, b); }
        public static implicit operator bool(Object o) { return !IsNullOrDestroyed(o); }

        // ---- destruction ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNullOrDestroyed(obj) || obj.m_DestroyQueued) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
                return;
            }
            if (t > 0f) { Engine.DestroyLater(obj, t); return; }
            obj.m_DestroyQueued = true;
            Engine.QueueDestroy(obj);
        }

        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNullOrDestroyed(obj)) return;
            // In this stub, allowDestroyingAssets is ignored, so assets are torn down as well.
            // Unity refuses to destroy an asset unless that flag is true.
            obj.DestroyNow();
        }

        /// <summary>Tears the object down now; GameObject and Component override to take their parts with them.</summary>
        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        // ---- finding ----

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
                foreach (Component c in go.m_Components)
                {
                    if (c.m_Destroyed || !type.IsInstanceOfType(c)) continue;
                    Behaviour b = c as Behaviour;
                    if (b != null && !b.enabled) continue;
                    found.Add(c);
                }
            }
            Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(typed);
            return typed;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }
    }
}
