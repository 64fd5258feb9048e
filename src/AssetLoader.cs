/*
 * Queues GUtAssetBundleLoader downloads and starts them from Update, keeping at most
 * ConcurrentWorker of them running as coroutines on this component. Loaders report back when they
 * finish, cancel or pause, freeing a slot; PauseAll and ResumeAll stop and restart the
 * dispatching.
 */
using UnityEngine;
using System.Collections.Generic;

using GLib;

public class AssetLoader : MonoBehaviour 
{
    private bool _Paused;
    public int ConcurrentWorker = 2;

    private List<GUtAssetBundleLoader> m_LoaderList = new List<GUtAssetBundleLoader>();
    private List<GUtAssetBundleLoader> m_WorkingList = new List<GUtAssetBundleLoader>();

    public bool Paused
    {
        get { return _Paused; }
        private set { _Paused = value; }
    }

    public void LoadWWW(GUtAssetBundleLoader loader)
    {
        // Zero or fewer workers means no limit: the loader starts at once and is never tracked.
        if (ConcurrentWorker <= 0) {
            StartCoroutine(loader.WaitFinish());
            return;
        }
        m_LoaderList.Add(loader);
    }

    public void Update()
    {
        if (m_LoaderList.Count == 0 || _Paused) {
            return;
        }
        // Free slots. Example: ConcurrentWorker 2, one loader working and three queued starts one;
        // if more are working than allowed, none start.
        int n = ConcurrentWorker;
        n -= m_WorkingList.Count;
        for (; n > 0; n--) {
            GUtAssetBundleLoader loader = m_LoaderList[0];
            m_LoaderList.RemoveAt(0);
            m_WorkingList.Add(loader);
            this.StartCoroutine(loader.WaitFinish());
            if (m_LoaderList.Count == 0) {
                break;
            }
        }
    }

    public void Cancel(GUtAssetBundleLoader loader)
    {
        m_WorkingList.Remove(loader);
        m_LoaderList.Remove(loader);
    }

    public void LoadFinished(GUtAssetBundleLoader loader)
    {
        m_WorkingList.Remove(loader);
    }

    public void CancelAll()
    {
        StopAllCoroutines();
        List<GUtAssetBundleLoader> tempLoaders = new List<GUtAssetBundleLoader>(m_WorkingList);
        // Iterates a copy, so the loop is unaffected if a loader's Cancel changes m_WorkingList.
        foreach (GUtAssetBundleLoader loader in tempLoaders) {
            loader.Cancel();
        }
        m_LoaderList.Clear();
    }

    public void Pause(GUtAssetBundleLoader loader)
    {
        // A paused loader goes back to the front of the queue, so it restarts next.
        m_WorkingList.Remove(loader);
        if (m_LoaderList.Count == 0) {
            m_LoaderList.Add(loader);
        }
        else {
            m_LoaderList.Insert(0, loader);
        }
    }

    public void PauseAll()
    {
        if (_Paused || m_WorkingList.Count == 0) {
            return;
        }
        // Stopping the coroutines halts the running loads; the flag then keeps Update from
        // starting queued ones.
        StopAllCoroutines();
        List<GUtAssetBundleLoader> tempLoaders = new List<GUtAssetBundleLoader>(m_WorkingList);
        foreach (GUtAssetBundleLoader loader in tempLoaders) {
            loader.Pause();
        }
        _Paused = true;
    }

    public void ResumeAll()
    {
        if (!_Paused) {
            return;
        }
        // Only clears the flag; paused loaders wait at the front of the queue and Update restarts
        // them on following frames.
        _Paused = false;
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        foreach (GUtAssetBundleLoader loader in m_LoaderList) {
            loader.Reset();
        }
        m_LoaderList.Clear();
        m_LoaderList = null;
        foreach (GUtAssetBundleLoader loader in m_WorkingList) {
            loader.Reset();
        }
        m_WorkingList.Clear();
        m_WorkingList = null;
    }
}
