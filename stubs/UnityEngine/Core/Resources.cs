// Stand-in of the Unity engine (UnityEngine.Resources): prefab descriptions, text files, animation clip lengths (.anim) and
// materials (.mat, a blank one) under <data folder>/Resources, and a blank placeholder, named after the path's last part,
// for art that is not there.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };

        static string Root { get { return Path.Combine(Engine.DataPath, "Resources"); } }

        internal static void ClearCache() { s_Cache.Clear(); }

        public static Object Load(string path) { return Load(path, null); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string key = path + "|" + (systemTypeInstance == null ? "" : systemTypeInstance.FullName);
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
            Object loaded = LoadFile(path, systemTypeInstance);
            if (loaded != null) s_Cache[key] = loaded;
            return loaded;
        }

        static Object LoadFile(string path, Type type)
        {
            string file = MatchCase(Path.Combine(Root, path), ".prefab");
            bool wantsText = type != null && typeof(TextAsset).IsAssignableFrom(type);
            if (!wantsText && File.Exists(file + ".prefab"))
            {
                GameObject prefab = ViewLoader.LoadPrefab(file + ".prefab");
                if (type == null || type.IsAssignableFrom(typeof(GameObject))) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            if ((type == null || type == typeof(AnimationClip)) && File.Exists(file + ".anim"))
                return AnimationClip.Load(Path.GetFileName(path), File.ReadAllText(file + ".anim"));
            if ((type == null || type == typeof(Material)) && File.Exists(file + ".mat"))
                return Placeholder(path, typeof(Material));
            if (type == null || wantsText || type == typeof(Object))
            {
                foreach (string ext in s_TextExtensions)
                    if (File.Exists(file + ext))
                        return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file + ext));
                if (wantsText) return null;
            }
            return Placeholder(path, type);
        }

        /// <summary>Unity finds a resource whatever the case of its name: the folder's file named so but for case.</summary>
        static string MatchCase(string file, string ext)
        {
            string dir = Path.GetDirectoryName(file);
            if (File.Exists(file + ext) || !Directory.Exists(dir)) return file;
            foreach (string found in Directory.GetFiles(dir, "*" + ext))
                if (string.Equals(found, file + ext, StringComparison.OrdinalIgnoreCase)) return found.Substring(0, found.Length - ext.Length);
            return file;
        }

        /// <summary>A blank stand-in for art that this build does not hold.</summary>
        static Object Placeholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == null || type == typeof(Object))
            {
                if (path.IndexOf("Texture", StringComparison.OrdinalIgnoreCase) >= 0) type = typeof(Texture2D);
                else if (path.StartsWith("Sound", StringComparison.OrdinalIgnoreCase)) type = typeof(AudioClip);
                else if (path.IndexOf("/animation/", StringComparison.OrdinalIgnoreCase) >= 0) type = typeof(AnimationClip);
                else type = typeof(GameObject);
            }
            if (type == typeof(GameObject)) return new GameObject(name, true);
            if (typeof(Component).IsAssignableFrom(type))
                return new GameObject(name, true).AddComponent(type);
            if (type.IsAbstract) type = type == typeof(Texture) ? typeof(Texture2D) : null;
            if (type == null) return null;
            Object o = (Object)Activator.CreateInstance(type, true);
            o.RawName = name;
            return o;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return list.ToArray();
            List<string> names = new List<string>();
            foreach (string file in Directory.GetFiles(dir))
            {
                string n = Path.GetFileNameWithoutExtension(file);
                if (!names.Contains(n)) names.Add(n);
            }
            names.Sort(StringComparer.Ordinal);
            foreach (string n in names)
            {
                Object o = Load(path + "/" + n, systemTypeInstance == typeof(Object) ? null : systemTypeInstance);
                if (o != null && systemTypeInstance.IsInstanceOfType(o)) list.Add(o);
            }
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }
}
