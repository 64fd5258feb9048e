// Stand-in of the Unity engine (UnityEngine.AssetBundle, AssetBundleRequest, Caching, ThreadPriority): a bundle's data is not read, loads give blank placeholders; nothing is cached.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    /// <summary>
    /// A downloaded bundle whose data is not read: no asset is known to be in it (Contains is false, there is no main
    /// asset, LoadAll finds nothing), so callers that check fall back to their other source. Load still gives, for any
    /// name, a blank placeholder of the type asked for, named after the name's last part (a GameObject asset with no
    /// components, a blank texture, clip…), the same object each time.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        [NonSerialized] Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        internal AssetBundle(string name)
        {
            this.name = name;
        }

        public Object mainAsset
        {
            get { return null; }
        }

        public bool Contains(string name)
        {
            return false;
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
            asset = Placeholder(name, type);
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
            return new Object[0];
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

    /// <summary>No cache: always ready, and no version is ever cached.</summary>
    public static class Caching
    {
        public static bool ready { get { return true; } }

        public static bool IsVersionCached(string url, int version)
        {
            return false;
        }
    }
}
