using UnityEngine;

/// <summary>
/// Downloads the asset bundle WorkingDirectory + BundleName + ".unity3d" through WWW (from the cache
/// when it holds that Version). The downloads run as coroutines of the AssetLoader component on
/// AssistObject (made on first use, kept across scenes), at most WorkerCount at a time. The result
/// is AssetBundle, which gives an asset the bundle does not hold from Resources instead (see
/// GUtAssetBundle).
/// </summary>
public class GUtAssetBundleLoader : GUtFileLoaderBase
{
    private static GameObject s_AssistObject;
    private static AssetLoader s_AssetLoader;
    private static GameObject s_AssetLoaderOwner;

    private int m_Version;
    private int m_WorkerCount;
    private ThreadPriority m_ThreadPriority;
    private GUtAssetBundle m_AssetBundle;

    public GUtAssetBundleLoader()
    {
    }

    /// <summary>
    /// The object whose AssetLoader runs the downloads. ABAssetModel destroys it and sets null to
    /// cancel everything; the next Load makes a new one.
    /// </summary>
    public static GameObject AssistObject
    {
        get { return s_AssistObject; }
        set { s_AssistObject = value; }
    }

    /// <summary>
    /// The bundle's name as given to Load: the Resources path of its asset, or of the folder holding
    /// its assets (e.g. "Table/CardData" or "Table").
    /// </summary>
    public string BundleName
    {
        get { return m_FileName; }
    }

    /// <summary>
    /// The bundle's version from the version table; a cached copy of another version is not used.
    /// </summary>
    public int Version
    {
        get { return m_Version; }
        set { m_Version = value; }
    }

    /// <summary>
    /// How many downloads may run at once (applies to all loaders); 0 keeps the current number.
    /// </summary>
    public int WorkerCount
    {
        get { return m_WorkerCount; }
        set { m_WorkerCount = value; }
    }

    /// <summary>
    /// Kept for the download; downloads here have no thread to give a priority to.
    /// </summary>
    public ThreadPriority ThreadPriority
    {
        get { return m_ThreadPriority; }
        set { m_ThreadPriority = value; }
    }

    /// <summary>
    /// The loaded bundle; null before the download has ended well.
    /// </summary>
    public GUtAssetBundle AssetBundle
    {
        get { return m_AssetBundle; }
    }

    public static void CancelAll()
    {
        if (s_AssetLoader != null)
        {
            s_AssetLoader.CancelAll();
        }
        s_AssetLoader = null;
        s_AssetLoaderOwner = null;
    }

    public static void PauseAll()
    {
        if (s_AssetLoader != null)
        {
            s_AssetLoader.PauseAll();
        }
    }

    public static void ResumeAll()
    {
        if (s_AssetLoader != null)
        {
            s_AssetLoader.ResumeAll();
        }
    }

    /// <summary>
    /// The AssetLoader on AssistObject, making either when missing.
    /// </summary>
    private static AssetLoader _GetAssetLoader()
    {
        if (s_AssistObject == null)
        {
            s_AssistObject = new GameObject("GUtAssetBundleLoader");
            Object.DontDestroyOnLoad(s_AssistObject);
        }
        if (s_AssetLoader == null || !object.ReferenceEquals(s_AssetLoaderOwner, s_AssistObject))
        {
            s_AssetLoader = s_AssistObject.GetComponent<AssetLoader>();
            if (s_AssetLoader == null)
            {
                s_AssetLoader = s_AssistObject.AddComponent<AssetLoader>();
            }
            s_AssetLoaderOwner = s_AssistObject;
        }
        return s_AssetLoader;
    }

    protected override void _StartLoading(bool async)
    {
        AssetLoader assetLoader = _GetAssetLoader();
        if (m_WorkerCount > 0)
        {
            assetLoader.ConcurrentWorker = m_WorkerCount;
        }
        if (async)
        {
            assetLoader.LoadWWW(this);
        }
        else
        {
            assetLoader.StartCoroutine(WaitFinish());
        }
    }

    protected override WWW _CreateWWW()
    {
        return WWW.LoadFromCacheOrDownload(m_WorkingDirectory + m_FileName + ".unity3d", m_Version);
    }

    protected override void _OnDownloaded(WWW www, string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            m_AssetBundle = new GUtAssetBundle(m_FileName, www.assetBundle);
        }
    }

    protected override void _OnLoadFinished()
    {
        if (s_AssetLoader != null)
        {
            s_AssetLoader.LoadFinished(this);
        }
    }

    public override void Cancel()
    {
        base.Cancel();
        if (s_AssetLoader != null)
        {
            s_AssetLoader.Cancel(this);
        }
    }

    /// <summary>
    /// Drops the download and puts the loader back at the head of the queue.
    /// </summary>
    public override void Pause()
    {
        base.Pause();
        if (m_Loading && s_AssetLoader != null)
        {
            s_AssetLoader.Pause(this);
        }
    }

    public override void Reset()
    {
        base.Reset();
        m_AssetBundle = null;
    }
}
