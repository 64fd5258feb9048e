using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// Wraps one download with two callback lists: finished callbacks, which stay registered, and
    /// async methods, which run once and are then cleared.
    /// </summary>
    public class WWWUnit
    {
        public delegate void AsyncMethodDel(WWW wwwobj);
        public delegate void OnFinishedDel(WWW wwwobj);
        public WWW www;
        public WWWUnit(WWW wwwobj)
        {
            www = wwwobj;
        }
        
        private event OnFinishedDel m_OnFinished;
        private event AsyncMethodDel m_AsyncMethod;
        /// <summary>
        /// 执行载入完成回调
        /// </summary>
        public void OnFinished()
        {
            if (m_OnFinished != null)
            {
                m_OnFinished(www);
            }
        }
        /// <summary>
        /// 添加载入完成回调
        /// </summary>
        /// <param name="del"></param>
        public void AddFinishedDel(OnFinishedDel del)
        {
            m_OnFinished += del;
        }
        /// <summary>
        /// 清空回调
        /// </summary>
        public void ClearFinishedDel()
        {
            m_OnFinished = null;
        }
        /// <summary>
        /// 执行异步方法
        /// </summary>
        public void RunAsyncMethod()
        {
            if (m_AsyncMethod != null)
            {
                m_AsyncMethod(www);
            }
            // Clearing after the call makes each method run once, whether AsyncMethod or the
            // download coroutine triggers it.
            m_AsyncMethod = null;
        }
        /// <summary>
        /// 异步执行方法（立即执行或者等下载完成后再执行）
        /// </summary>
        /// <param name="del"></param>
        public void AsyncMethod(AsyncMethodDel del)
        {
            m_AsyncMethod += del;
            // Already downloaded: the coroutine's run has passed, so run now.
            if (www.isDone)
            {
                RunAsyncMethod();
            }
        }
    }
    private static AssetBundleManager _m_instance;
    public static AssetBundleManager Instance
    {
        get
        {
            return _m_instance;
        }
    }
    public static Dictionary<string, WWWUnit> WWWDictionary = new Dictionary<string, WWWUnit>();
    public static Dictionary<string, int> VersionTable = new Dictionary<string, int>();
    public static string ServerPath = string.Empty;

    public WWWUnit GetAssetBundle(string bundleName,string URL)
    {
        // The coroutine runs synchronously up to its first yield, so the entry is added before
        // StartCoroutine returns and the lookup below finds it.
        if (!WWWDictionary.ContainsKey(bundleName))
        {
            StartCoroutine(_DownLoadAssetBundle(bundleName, URL));
        }
        return WWWDictionary[bundleName];
    }
    IEnumerator _DownLoadAssetBundle(string bundleName,string URL)
    {
        int version;
        // Bundles without a version entry use version 1.
        if (!VersionTable.TryGetValue(bundleName, out version))
        {
            version = 1;
        }
        // Requests URL plus bundle name plus ".unity3d"; the version selects the cached copy.
        WWWDictionary.Add(bundleName, new WWWUnit(WWW.LoadFromCacheOrDownload(URL + bundleName + ".unity3d", version)));
        yield return WWWDictionary[bundleName].www;
        if (WWWDictionary[bundleName].www.error != null)
        {
            // On error no callbacks run; they are dropped along with the entry.
            OnDownLoadError(bundleName);
        }
        else
        {
            WWWDictionary[bundleName].OnFinished();
            WWWDictionary[bundleName].RunAsyncMethod();
        }
    }
    void Awake()
    {
        // Instance stays null until this component's Awake has run.
        _m_instance = this;
    }

    void OnDownLoadError(string bundleName)
    {
        WWWDictionary.Remove(bundleName);
    }
	void Start ()
    {
	
	}
	
}
