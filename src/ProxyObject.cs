/*
 * Stands in for a GameObject held in an asset bundle: it asks AssetBundleManager for the bundle,
 * loads the named asset asynchronously and can instantiate it as a child. Calls made before the
 * asset is ready, as delegates or as SendMessage calls by name, are held and run once loading
 * finishes; after that they run at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProxyObject : MonoBehaviour {
    public delegate void AsyncMethodDel(GameObject obj);
    public string AssetPath = "http://203.0.113.123/assetbundles/";
    public string AssetBundleName = string.Empty;        
    public bool InstanceAtStart = true;
    public string AssetName = string.Empty;
    public UnityEngine.Object[] AssetBundleList;
    private GameObject _m_InstanceObj;
    /// <summary>
    /// A deferred SendMessage call: method name and argument.
    /// </summary>
    class message
    {
        string _methodName;
        object _value;
        public message(string methodName, object Value)
        {
            _methodName = methodName;
            _value = Value;
        }
        public string MethodName
        {
            get
            {
                return _methodName;
            }
        }
        public object Value
        {
            get
            {
                return _value;
            }
        }
    }
    Queue<message> _m_messageQueue = new Queue<message>();
    AssetBundleRequest m_AssetBundleRequest;
    /// <summary>
    /// Set once a download was requested, so repeated Asset calls do not request it again while it
    /// is pending.
    /// </summary>
    private bool m_Loading = false;

    private event AsyncMethodDel m_AsyncMethod;
    private void _RunAsyncMethod()
    {
        if (m_AsyncMethod != null)
        {
            m_AsyncMethod(gameObject);
        }
        m_AsyncMethod = null;
    }

    private void _RunAsyncMethodInQueue()
    {
        while (_m_messageQueue.Count > 0)
        {
            message msg = _m_messageQueue.Dequeue();
            gameObject.SendMessage(msg.MethodName, msg.Value);
        }
    }

    private string GetURL()
    {
        // With no server path, AssetPath alone is the base; otherwise server path, AssetPath and
        // bundle name are joined with no separator added, and AssetBundleManager then appends the
        // bundle name and extension.
        if (AssetBundleManager.ServerPath == string.Empty)
        {
            return AssetPath;
        }
        else
        {
            return AssetBundleManager.ServerPath + AssetPath + AssetBundleName;
        }
    }

    /// <summary>
    /// 此Object的方法在执行该方法时，如果此Object的Asset没有被下載完成，則會等到Asset下載完成后，再執行方法
    /// 反之，切此Object的Asset已下載完成的話，則會立即執行該方法
    /// </summary>
    /// <param name="del"></param>
    public void AsyncMethod(AsyncMethodDel del)
    {
        m_AsyncMethod += del;
        // Before the load request exists or while it runs, the delegate waits for OnLoadFinished.
        if (m_AssetBundleRequest != null)
        {
            if (m_AssetBundleRequest.isDone)
            {
                _RunAsyncMethod();
            }
        }

    }

    public void AsyncMethod(string methodName, object Value)
    {
        if (m_AssetBundleRequest != null)
        {
            if (m_AssetBundleRequest.isDone)
            {
                gameObject.SendMessage(methodName, Value);
            }
            else
            {
                _m_messageQueue.Enqueue(new message(methodName, Value));
            }
        }
        else
        {
            _m_messageQueue.Enqueue(new message(methodName, Value));
        }
    }

    /// <summary>
    /// Returns null until the asset is loaded, then the instantiated copy, which stays null when
    /// InstanceAtStart is off.
    /// </summary>
    public GameObject Asset()
    {
        if (m_AssetBundleRequest == null)
        {
            // A failed download drops its entry, so the next call starts it again.
            if (!m_Loading || !AssetBundleManager.WWWDictionary.ContainsKey(AssetBundleName))
            {
                m_Loading = true;
                AssetBundleManager.Instance.GetAssetBundle(AssetBundleName, GetURL()).AsyncMethod(LoadAsync);
            }

            return null;
        }
        else
        {
            if (m_AssetBundleRequest.isDone)
            {
                return _m_InstanceObj;
            }
            else
            {
                return null;
            }
        }
    }

    void LoadAsync(WWW wwwobj)
    {
        // An empty asset name means the asset has the bundle's name.
        if (AssetName == string.Empty)
        {
            AssetName = AssetBundleName;
        }
        m_AssetBundleRequest = wwwobj.assetBundle.LoadAsync(AssetName, typeof(GameObject));
        StartCoroutine(OnLoadFinished());
    }

    IEnumerator OnLoadFinished()
    {
        // Polls once per frame until the asynchronous load ends.
        while (!m_AssetBundleRequest.isDone)
        {
            yield return null;
        }
        if (InstanceAtStart)
        {
            _m_InstanceObj = (GameObject)Instantiate(m_AssetBundleRequest.asset);
            _m_InstanceObj.transform.parent = this.gameObject.transform;
        }
        
        // Delegates run before queued messages, and both run after instantiation.
        _RunAsyncMethod();
        _RunAsyncMethodInQueue();
    }

    void Start()
    {
        if (AssetBundleName == string.Empty)
        {
            // An empty bundle name defaults to this GameObject's name.
            AssetBundleName = name;
        }
        // Without InstanceAtStart nothing loads until Asset is called, and deferred calls wait
        // until then.
        if(InstanceAtStart)
        {
            Asset();
        }
    }

    void Update()
    {
        
    }

}
