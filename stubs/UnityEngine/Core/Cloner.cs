// Stand-in of the Unity engine: Instantiate's deep copy. The tree and its components are copied; a component's public and
// [SerializeField] fields are copied as Unity serializes them, with references into the copied tree pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// The parent argument is not used in this stub, so the copy is not put under it; Unity's
        /// Instantiate overloads that take a parent attach the copy there.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null) return CloneAsset(original);
            if (go == null) go = comp.gameObject;

            Dictionary<object, Object> map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(go, map);
            copy.RawName = go.RawName + "(Clone)";
            foreach (KeyValuePair<object, Object> pair in map)
            {
                Component src = pair.Key as Component;
                if (src != null && !(src is Transform)) CopyFields(src, pair.Value, map);
            }
            if (place)
            {
                copy.transform.localPosition = position;
                copy.transform.localRotation = rotation;
            }
            MakeLive(copy);
            Engine.Activate(copy);
            return comp == null ? (Object)copy : map[comp];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, Object> map)
        {
            GameObject go = new GameObject(src.RawName, true);
            map[src] = go;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            Transform st = src.transform, t = go.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[st] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st)
            {
                if (child.m_Destroyed) continue;
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.m_Parent = t;
                t.m_Children.Add(cc.transform);
            }
            return go;
        }

        internal static void MakeLive(GameObject go)
        {
            go.m_IsAsset = false;
            Engine.Register(go);
            foreach (Transform child in go.transform) MakeLive(child.gameObject);
        }

        static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, Object>(ReferenceEqualityComparer.Instance));
            copy.RawName = original.RawName + "(Clone)";
            return copy;
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!Serializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        /// <summary>Unity's serializer leaves no serialized string, array, list or [Serializable] class field null.</summary>
        internal static void FillSerializedDefaults(object component)
        {
            foreach (FieldInfo f in SerializedFields(component.GetType()))
            {
                Type t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t) || f.GetValue(component) != null) continue;
                if (t == typeof(string)) f.SetValue(component, string.Empty);
                else if (t.IsArray) f.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(component, Activator.CreateInstance(t));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object src, object dst, Dictionary<object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
        }

        static object CopyValue(object value, Type type, Dictionary<object, Object> map)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || value is decimal) return value;
            Array array = value as Array;
            if (array != null)
            {
                Type et = vt.GetElementType();
                Array copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), et, map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(vt);
                Type et = vt.GetGenericArguments()[0];
                foreach (object e in list) copy.Add(CopyValue(e, et, map));
                return copy;
            }
            object clone = vt.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(vt);
            if (vt.IsValueType) return value;
            // For a class value, every instance field, private or not, is copied, and so are
            // deeper fields; Unity copies only the public and [SerializeField] fields of a
            // [Serializable] class.
            foreach (FieldInfo f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(clone, CopyValue(f.GetValue(value), f.FieldType, map));
            return clone;
        }
    }
}
