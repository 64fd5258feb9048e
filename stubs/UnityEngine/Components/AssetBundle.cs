// Stand-in of the Unity engine (UnityEngine.AssetBundle, AssetBundleRequest, Caching, ThreadPriority): a bundle's data is
// the text list of the asset paths it holds, its assets are blank placeholders; Caching keeps downloaded bundles and their
// versions under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    /// <summary>
    /// A downloaded bundle. Its data is text, one asset path a line ("Texture/Figure/k02_p70"; '#' starts a comment
    /// line): an asset is named by the path's last part, the first is the main asset. Load gives, for any
    /// name, a blank placeholder of the type asked for (or that the listed path names), named after the name's last
    /// part (a GameObject asset with no components, a blank texture, clip…), the same object each time.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        [NonSerialized] Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
        [NonSerialized] List<string> m_Paths = new List<string>();

        internal AssetBundle(string name, byte[] data)
        {
            this.name = name;
            foreach (string line in Encoding.UTF8.GetString(data).Split('\n'))
            {
                string path = line.Trim();
                if (path.Length == 0 || path[0] == '#') continue;
                m_Paths.Add(path);
            }
        }

        public Object mainAsset
        {
            get { return m_Paths.Count > 0 ? Load(Path.GetFileName(m_Paths[0])) : null; }
        }

        public bool Contains(string name)
        {
            return ListedPath(name) != null;
        }

        /// <summary>The listed path whose last part is name; null when none is.</summary>
        string ListedPath(string name)
        {
            foreach (string path in m_Paths)
                if (Path.GetFileName(path) == name) return path;
            return null;
        }

        public Object Load(string name)
        {
            return Load(name, typeof(Object));
        }

        public Object Load(string name, Type type)
        {
            string key = name + "|" + type.FullName;
            Object asset;
            if (m_Loaded.TryGetValue(key, out asset) && asset) return asset;
            asset = Placeholder(ListedPath(name) ?? name, type);
            if (asset != null) m_Loaded[key] = asset;
            return asset;
        }

        /// <summary>Done at once.</summary>
        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest(Load(name, type));
        }

        public Object[] LoadAll()
        {
            Object[] assets = new Object[m_Paths.Count];
            for (int i = 0; i < assets.Length; i++) assets[i] = Load(Path.GetFileName(m_Paths[i]));
            return assets;
        }

        /// <summary>With true, also destroys the assets loaded from the bundle.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in m_Loaded.Values) DestroyImmediate(asset, true);
            m_Loaded.Clear();
        }

        static Object Placeholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(Object))
            {
                if (path.IndexOf("Texture", StringComparison.OrdinalIgnoreCase) >= 0) type = typeof(Texture2D);
                else if (path.StartsWith("Sound", StringComparison.OrdinalIgnoreCase)) type = typeof(AudioClip);
                else type = typeof(GameObject);
            }
            if (type == typeof(GameObject)) return new GameObject(name, true);
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name, true).AddComponent(type);
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }

    /// <summary>Done as soon as it is made.</summary>
    public sealed class AssetBundleRequest : AsyncOperation
    {
        readonly Object m_Asset;

        internal AssetBundleRequest(Object asset)
        {
            m_Asset = asset;
            SetDone();
        }

        public Object asset { get { return m_Asset; } }
    }

    /// <summary>
    /// The bundle cache under persistentDataPath: UnityCache/&lt;name&gt;/&lt;version&gt; holds a bundle's data, the name being
    /// the last part of its URL (the query left out), as the cache knows a bundle by its file name.
    /// </summary>
    public static class Caching
    {
        /// <summary>The cache folder can be used.</summary>
        public static bool ready
        {
            get { return Directory.Exists(Application.persistentDataPath); }
        }

        public static bool IsVersionCached(string url, int version)
        {
            return File.Exists(FilePath(url, version));
        }

        /// <summary>Where that version of the bundle is kept.</summary>
        internal static string FilePath(string url, int version)
        {
            string name = url;
            int query = name.IndexOfAny(new char[] { '?', '#' });
            if (query >= 0) name = name.Substring(0, query);
            name = name.Substring(name.LastIndexOf('/') + 1);
            return Path.Combine(Application.persistentDataPath, "UnityCache", name, version.ToString());
        }

        /// <summary>Keeps a downloaded bundle's data as that version, in place of the versions kept before.</summary>
        internal static void Store(string url, int version, byte[] data)
        {
            string file = FilePath(url, version);
            string folder = Path.GetDirectoryName(file);
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(file, data);
        }
    }
}
