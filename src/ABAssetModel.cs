/*
 * Loads game assets by file name, either from versioned asset bundles through GUtAssetBundleLoader
 * or from Resources, and caches the loaded objects per instance, keyed by file name. Static maps
 * set by Initialize say which bundle holds an asset and which version to request, and every
 * instance shares them. Batch requests report through a Listener per item index and count
 * completions with a Counter. While a bundle is loading, further requests for assets in it wait in
 * m_WorkingData and are served by that same load's callback. The synchronous GetAsset only serves
 * cached or Resources assets.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using GLib;

public class ABAssetModel
{
    /// <summary>
    /// Per-instance override; zero or less makes WorkerCount fall back to the static default.
    /// </summary>
    private int _UserWorkerCount;
    private static string _defaultBaseURL = "file:///Users/devuser/Documents/game/Client/Temp/";
    /// <summary>
    /// Maps an asset file name without directory to its bundle name; static, so shared by all
    /// instances and replaced as a whole by Initialize.
    /// </summary>
    private static Dictionary<string, string> _AssetToBundleMap = new Dictionary<string, string>();
    private static bool _Initialized = false;
    /// <summary>
    /// Bundle name to the version given to each loader; every bundle reachable from the asset map
    /// needs an entry, since lookups use the indexer, which throws on a missing key.
    /// </summary>
    private static Dictionary<string, int> _VersionMap = new Dictionary<string, int>();
    /// <summary>
    /// Keyed by file name only, so two paths ending in the same file name share one entry.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> _CachedAssetMap = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// Bundle name to requests waiting on a load already in flight; a key exists only between
    /// starting a bundle load and its callback, and the request that started the load is not in the
    /// list but travels in the loader's UserData.
    /// </summary>
    private Dictionary<string, List<Meta>> m_WorkingData = new Dictionary<string, List<Meta>>();
    private static int _DefaultWorkerCount = 2;

    public static string DefaultBaseURL
    {
        get { return _defaultBaseURL; }
        set { _defaultBaseURL = value; }
    }

    public static Dictionary<string, string> AssetToBundleMap
    {
        get { return _AssetToBundleMap; }
        private set { _AssetToBundleMap = value; }
    }

    public static bool Initialized
    {
        get { return _Initialized; }
        private set { _Initialized = value; }
    }

    public static Dictionary<string, int> VersionMap
    {
        get { return _VersionMap; }
        private set { _VersionMap = value; }
    }

    public Dictionary<string, UnityEngine.Object> CachedAssetMap
    {
        get { return _CachedAssetMap; }
        private set { _CachedAssetMap = value; }
    }

    public static int DefaultWorkerCount
    {
        get { return _DefaultWorkerCount; }
        set { _DefaultWorkerCount = value; }
    }

    public int WorkerCount
    {
        // Example: with the default at 2, setting 0 yields 2 and setting 4 yields 4.
        get { return _UserWorkerCount > 0 ? _UserWorkerCount : _DefaultWorkerCount; }
        set { _UserWorkerCount = value; }
    }

    /// <summary>
    /// Stores both dictionaries by reference, so later changes to the caller's dictionaries show
    /// through; call before any load, because lookups read these maps directly.
    /// </summary>
    public static void Initialize(Dictionary<string, string> assetToBundleMap, Dictionary<string, int> versionMap)
    {
        AssetToBundleMap = assetToBundleMap;
        VersionMap = versionMap;
        Initialized = true;
    }

    /// <summary>
    /// Loads the bundle behind each listed asset and then unloads it, so nothing is added to
    /// CachedAssetMap; each entry starts its own load, even when entries share a bundle.
    /// </summary>
    public void StartCaching(List<string> assetList, Listener listener)
    {
        // A null listener becomes one with no-op handlers, so the callbacks below need no checks.
        if (listener == null) {
            listener = new Listener();
        }

        string assetName;
        string bundleName;
        // One count per list entry, unmapped ones included; with an empty list onLoadComplete is
        // never reached.
        Counter counter = new Counter(assetList.Count);

        for (int i = 0; i < assetList.Count; i++) {
            assetName = Path.GetFileName(assetList[i]);
            if (_LookupBundleName(assetName, out bundleName)) {
                GUtAssetBundleLoader bundleLoader;
                bundleLoader = new GUtAssetBundleLoader();
                bundleLoader.WorkingDirectory = DefaultBaseURL;
                bundleLoader.Version = VersionMap[bundleName];
                // The asset name and counter ride in UserData, and the callback reads them from
                // there.
                bundleLoader.UserData = new object[] { assetName, counter };
                bundleLoader.WorkerCount = WorkerCount;
                bundleLoader.ThreadPriority = ThreadPriority.High;
                bundleLoader.Load(bundleName, delegate(GUtFileLoaderBase fileLoader, string error) {
                    GUtAssetBundleLoader ldr = fileLoader as GUtAssetBundleLoader;
                    object[] vars = ldr.UserData as object[];
                    string aName = vars[0] as string;
                    Counter cnt = vars[1] as Counter;
                    int index = assetList.IndexOf(aName);
                    if (!string.IsNullOrEmpty(error)) {
                        listener.onLoadError(index, error);
                    }
                    else if (ldr.AssetBundle != null) {
                        // Unload(true) also destroys every object loaded from the bundle, so
                        // nothing from it is kept here.
                        ldr.AssetBundle.Unload(true);
                    }
                    // Progress and the counter advance on failure too, so the batch still
                    // completes when some bundles fail.
                    listener.onLoadProgress(index, 1f);
                    if (cnt.AddCount()) {
                        listener.onLoadComplete(cnt.total);
                    }
                }, true);
            }
            else {
                // Assets with no bundle count as done at once without being loaded.
                listener.onLoadProgress(i, 1f);
                if (counter.AddCount()) {
                    listener.onLoadComplete(counter.total);
                }
            }
        }
    }

    /// <summary>
    /// Normalizes the request list in place: null, or nothing left after removing duplicates and
    /// empty strings, reports completion with zero and returns false. The list is rebuilt from a
    /// HashSet, so positions may differ from the caller's and listener indices refer to the rebuilt
    /// list. Example: ["a", "", "a", "b"] becomes two entries. The listener must be non-null here.
    /// </summary>
    private bool _IEInceptTask(ref List<string> fileList, Listener listener)
    {
        if (fileList == null) {
            listener.onLoadComplete(0);
            return false;
        }

        HashSet<string> hs = new HashSet<string>(fileList);
        hs.Remove(string.Empty);
        fileList = hs.ToList<string>();
        if (fileList.Count == 0) {
            listener.onLoadComplete(0);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Yields one frame before each entry, so n entries are spread over n frames; cached names
    /// count as done at once and the rest go through _LoadAssetOf.
    /// </summary>
    public IEnumerator IEInceptTask(List<string> fileList, Listener listener)
    {
        if (_IEInceptTask(ref fileList, listener))
        {
            Counter counter = new Counter(fileList.Count);
            for (int i = 0; i < fileList.Count; i++)
            {
                yield return null;
                string assetName = Path.GetFileName(fileList[i]);
                if (_CachedAssetMap.ContainsKey(assetName))
                {
                    listener.onLoadProgress(i, 1f);
                    if (counter.AddCount())
                    {
                        listener.onLoadComplete(counter.total);
                    }
                }
                else
                {
                    _LoadAssetOf(fileList, i, listener, counter);
                }
            }
        }
    }

    /// <summary>
    /// Same normalizing and dispatch as IEInceptTask but within this call; completion may still
    /// arrive later from bundle loader callbacks.
    /// </summary>
    public void InceptTask(List<string> fileList, Listener listener)
    {
        if (fileList == null) {
            listener.onLoadComplete(0);
            return;
        }

        HashSet<string> hs = new HashSet<string>(fileList);
        hs.Remove(string.Empty);
        fileList = hs.ToList<string>();
        if (fileList.Count == 0) {
            listener.onLoadComplete(0);
            return;
        }

        Counter counter = new Counter(fileList.Count);
        string assetName;
        for (int i = 0; i < fileList.Count; i++) {
            assetName = Path.GetFileName(fileList[i]);
            if (_CachedAssetMap.ContainsKey(assetName)) {
                listener.onLoadProgress(i, 1f);
                if (counter.AddCount()) {
                    listener.onLoadComplete(counter.total);
                }
            }
            else {
                _LoadAssetOf(fileList, i, listener, counter);
            }
        }
    }

    /// <summary>
    /// Resolves one list entry. A bundle asset either starts a load for its bundle or joins the
    /// waiting list of a load already running; anything else is loaded from Resources by its full
    /// entry path. Each path ends in one progress report and one AddCount for this request.
    /// </summary>
    private void _LoadAssetOf(List<string> fileList, int index, Listener listener, Counter counter)
    {
        string assetName = Path.GetFileName(fileList[index]);
        string bundleName;
        if (_LookupBundleName(assetName, out bundleName))
        {
            // No key means no load in flight: this request starts one and is the request carried
            // in UserData; the empty list collects later requests for the same bundle.
            if (!m_WorkingData.ContainsKey(bundleName))
            {
                m_WorkingData[bundleName] = new List<Meta>();

                GUtAssetBundleLoader bundleLoader;
                bundleLoader = new GUtAssetBundleLoader();
                bundleLoader.WorkingDirectory = DefaultBaseURL;
                bundleLoader.Version = VersionMap[bundleName];
                bundleLoader.WorkerCount = WorkerCount;
                bundleLoader.UserData = new object[] { assetName, counter };
                bundleLoader.Load(bundleName, delegate(GUtFileLoaderBase fileLoader, string error) {
                    GUtAssetBundleLoader ldr = (GUtAssetBundleLoader)fileLoader;
                    object[] vars = ldr.UserData as object[];
                    string aName = vars[0] as string;
                    Counter cnt = vars[1] as Counter;
                    int loadIndex = fileList.IndexOf(aName);
                    if (!string.IsNullOrEmpty(error))
                    {
                        listener.onLoadError(loadIndex, error);
                        // Waiting requests get the same error through their own listener and
                        // index.
                        foreach (Meta loadData in m_WorkingData[ldr.BundleName])
                        {
                            loadData.listener.onLoadError(loadData.index, error);
                        }
                    }
                    else
                    {
                        // An asset named exactly like its bundle is taken as the bundle's main
                        // asset; any other name is loaded from the bundle by name.
                        UnityEngine.Object obj = (aName == ldr.BundleName) ? ldr.AssetBundle.mainAsset : ldr.AssetBundle.Load(aName);
                        _CachedAssetMap[aName] = obj;
                        foreach (Meta loadData in m_WorkingData[ldr.BundleName])
                        {
                            // Waiting requests are served from the same loaded bundle, so one
                            // download fills the cache for all of them.
                            _CachedAssetMap[loadData.assetName] = (loadData.assetName == ldr.BundleName) ? ldr.AssetBundle.mainAsset : ldr.AssetBundle.Load(loadData.assetName);
                        }
                        // Unload(false) releases the bundle but keeps the objects just cached.
                        ldr.AssetBundle.Unload(false);
                    }
                    listener.onLoadProgress(loadIndex, 1f);
                    foreach (Meta loadData in m_WorkingData[ldr.BundleName])
                    {
                        loadData.listener.onLoadProgress(loadData.index, 1f);
                    }
                    // Each request advances its own counter once. Example: batch [a, b], both in
                    // bundle X, shares Counter(2); a starts the load and b waits; here a's
                    // AddCount gives 1, then b's gives 2 and fires onLoadComplete(2).
                    if (cnt.AddCount())
                    {
                        listener.onLoadComplete(cnt.total);
                    }
                    foreach (Meta loadData in m_WorkingData[ldr.BundleName])
                    {
                        if (loadData.counter.AddCount())
                        {
                            loadData.listener.onLoadComplete(loadData.counter.total);
                        }
                    }
                    m_WorkingData[ldr.BundleName].Clear();
                    // Dropping the key lets a later request for this bundle start a new load
                    // instead of waiting on one that has ended.
                    m_WorkingData.Remove(ldr.BundleName);
                }, true);
            }
            else
            {
                // Bundle already loading: record this request so the running load's callback
                // reports and counts it.
                Meta loadData = new Meta();
                loadData.counter = counter;
                loadData.index = index;
                loadData.listener = listener;
                loadData.assetName = assetName;
                m_WorkingData[bundleName].Add(loadData);
            }
        }
        else
        {
            UnityEngine.Object obj = Resources.Load(fileList[index]);
            if (obj != null) {
                // Loaded by full path but cached under the bare file name.
                _CachedAssetMap.Add(assetName, obj);
            }
            else {
                // A failed Resources load still reports progress and is counted below.
                listener.onLoadError(index, "asset can not load from resource.");
            }
            listener.onLoadProgress(index, 1f);
            if (counter.AddCount()) {
                listener.onLoadComplete(counter.total);
            }
        }
    }

    /// <summary>
    /// Tries the cache first, then Resources for assets outside every bundle; a bundle asset not
    /// yet cached gives null with an error log, since bundles load here only asynchronously.
    /// </summary>
    public UnityEngine.Object GetAsset(string file)
    {
        string assetName = Path.GetFileName(file);
        if (string.IsNullOrEmpty(assetName)) {
            return null;
        }
        if (_CachedAssetMap.ContainsKey(assetName))
        {
            return _CachedAssetMap[assetName];
        }

        if (_AssetToBundleMap.ContainsKey(assetName))
        {
            Debug.LogError("Asset in AssetBundles can only be used in asynchronized loading: " + file);
            return null;
        }
        UnityEngine.Object obj = Resources.Load(file);
        if (obj != null) {
            _CachedAssetMap.Add(assetName, obj);
        }
        return obj;
    }

    /// <summary>
    /// The result goes to oal; it is not cached and the cache is not read. Resources assets reach
    /// oal before this returns, bundle assets from the loader callback, with null on error. A null
    /// callback makes the call do nothing.
    /// </summary>
    public void GetAsset(string fileName, Action<UnityEngine.Object> oal)
    {
        if (oal == null)
            return;

        string assetName = Path.GetFileName(fileName);
        string bundleName;
        if (_LookupBundleName(assetName, out bundleName)) {
            GUtAssetBundleLoader bundleLoader;
            bundleLoader = new GUtAssetBundleLoader();
            bundleLoader.WorkingDirectory = DefaultBaseURL;
            bundleLoader.Version = VersionMap[bundleName];
            bundleLoader.UserData = assetName;
            bundleLoader.WorkerCount = WorkerCount;
            bundleLoader.Load(bundleName, delegate(GUtFileLoaderBase fileLoader, string error) {
                GUtAssetBundleLoader ldr = fileLoader as GUtAssetBundleLoader;
                string aName = ldr.UserData as string;
                if (!string.IsNullOrEmpty(error)) {
                    oal(null);
                }
                else {
                    UnityEngine.Object obj = (aName == ldr.BundleName) ? ldr.AssetBundle.mainAsset : ldr.AssetBundle.Load(aName);
                    oal(obj);
                    // The bundle is unloaded only after oal returns, keeping the object handed
                    // out.
                    ldr.AssetBundle.Unload(false);
                }
            }, true);
        }
        else {
            oal(Resources.Load(fileName));
        }
    }

    /// <summary>
    /// Like the callback GetAsset, but hands oal every object in the bundle, or every Resources
    /// object under the path.
    /// </summary>
    public void GetAllAssets(string fileName, Action<UnityEngine.Object[]> oal)
    {
        if (oal == null)
            return;

        string assetName = Path.GetFileName(fileName);
        string bundleName;
        if (_LookupBundleName(assetName, out bundleName)) {
            GUtAssetBundleLoader bundleLoader;
            bundleLoader = new GUtAssetBundleLoader();
            bundleLoader.WorkingDirectory = DefaultBaseURL;
            bundleLoader.Version = VersionMap[bundleName];
            bundleLoader.UserData = assetName;
            bundleLoader.WorkerCount = WorkerCount;
            bundleLoader.Load(bundleName, delegate(GUtFileLoaderBase fileLoader, string error) {
                GUtAssetBundleLoader ldr = fileLoader as GUtAssetBundleLoader;
                string aName = ldr.UserData as string;
                if (!string.IsNullOrEmpty(error)) {
                    oal(null);
                }
                else {
                    oal(ldr.AssetBundle.LoadAll());
                    ldr.AssetBundle.Unload(false);
                }
            }, true);
        }
        else {
            oal(Resources.LoadAll(fileName));
        }
    }

    /// <summary>
    /// TryGetValue leaves bundleName null for an unknown asset, so this is true only for a known
    /// asset mapped to a non-empty bundle name.
    /// </summary>
    private bool _LookupBundleName(string assetName, out string bundleName)
    {
        if (!string.IsNullOrEmpty(assetName)) {
            _AssetToBundleMap.TryGetValue(assetName, out bundleName);
        }
        else {
            bundleName = string.Empty;
        }

        return !string.IsNullOrEmpty(bundleName);
    }

    /// <summary>
    /// Returns the last non-empty segment split on either slash. Example: "ui/icons/" gives
    /// "icons", "a\b" gives "b", a path without separators comes back whole, and "/" gives an empty
    /// string.
    /// </summary>
    private string GetLastFolderName(string path)
    {
        char[] pathSplitor = new char[] { '/', '\\' };
        int index = path.LastIndexOfAny(pathSplitor);
        string name = string.Empty;
        if (index == -1)
        {
            name = path;
        }
        else
        {
            string[] splitPath = path.Split(pathSplitor);
            for (int i = splitPath.Length - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(splitPath[i]))
                {
                    name = splitPath[i];
                    break;
                }
            }
        }
        return name;
    }

    private bool _RemoveEmptyString(string s)
    {
        return string.IsNullOrEmpty(s);
    }

    public void StopAssetLoading()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Destroys the loader helper object and clears its static reference before cancelling all
    /// loaders.
    /// </summary>
    public static void CancelAll()
    {
        GameObject.Destroy(GUtAssetBundleLoader.AssistObject);
        GUtAssetBundleLoader.AssistObject = null;
        GUtAssetBundleLoader.CancelAll();
    }

    public static void PauseAll()
    {
        GUtAssetBundleLoader.PauseAll();
    }

    public static void ResumeAll()
    {
        GUtAssetBundleLoader.ResumeAll();
    }

    /// <summary>
    /// Drops only this model's references; with unloadAsset set, Resources.UnloadUnusedAssets then
    /// frees objects nothing else references.
    /// </summary>
    public void UnloadAsset(List<string> files, bool unloadAsset = false)
    {
        foreach (string path in files)
        {
            string aName = Path.GetFileName(path);
            if (_CachedAssetMap.ContainsKey(aName))
            {
                _CachedAssetMap.Remove(aName);
            }
        }

        if (unloadAsset)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    public void UnloadAllAsset(bool unloadAsset = false)
    {
        // Keys are copied first because removing from a Dictionary while enumerating it throws.
        List<string> keys = new List<string>(_CachedAssetMap.Keys);
        foreach (string aName in keys)
        {
            _CachedAssetMap.Remove(aName);
        }
        if (unloadAsset)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    public void ReleaseAssetMap()
    {
        List<string> keys = new List<string>(_CachedAssetMap.Keys);
        foreach (string aName in keys)
        {
            _CachedAssetMap.Remove(aName);
        }
    }

    /// <summary>
    /// Plain concatenation with no separator added, so path must end with one; a null or empty
    /// filename gives an empty string.
    /// </summary>
    public static string MergePath(string path, string filename)
    {
        if (string.IsNullOrEmpty(filename))
            return string.Empty;

        return path + filename;
    }

    /// <summary>
    /// Callbacks for one batch, keyed by item index; the complete handler receives the batch total
    /// despite its parameter name.
    /// </summary>
    public class Listener
    {
        public delegate void FnErrorHandler(int index, string error);
        public delegate void FnProgressHandler(int index, float progress);
        public delegate void FnCompleteHandler(int index);

        public FnErrorHandler onLoadError;
        public FnProgressHandler onLoadProgress;
        public FnCompleteHandler onLoadComplete;

        /// <summary>
        /// Defaults are no-ops, so callers set only the handlers they need.
        /// </summary>
        public Listener()
        {
            onLoadError = _DummyErHandler;
            onLoadProgress = _DummyPgHandler;
            onLoadComplete = _DummyCpHandler;
        }

        private void _DummyCpHandler(int index)
        {
        }

        private void _DummyPgHandler(int index, float progress)
        {
        }

        private void _DummyErHandler(int index, string error)
        {
        }
    }

    internal class Counter
    {
        public int total;
        public int current;

        public Counter(int n)
        {
            total = n;
            current = 0;
        }

        public bool AddCount()
        {
            // Pre-increment, so it is true from the call that reaches total onward. Example: total
            // 3 gives false, false, true; total 0 gives true on the first call.
            return ++current >= total;
        }
    }

    /// <summary>
    /// A request waiting on an in-flight bundle load: where to report (listener and index), which
    /// counter to advance and which asset to take from the bundle.
    /// </summary>
    private class Meta
    {
        public Listener listener;
        public int index;
        public Counter counter;
        public string assetName;
    }
} //ABAssetModel
