using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads one file through WWW from WorkingDirectory and reports the end to the callback given
/// to Load, as (loader, error); error is null or empty on success. Subclasses say how the file's URL
/// is made, how the download is started and what is kept of it.
/// </summary>
public abstract class GUtFileLoaderBase
{
    protected string m_WorkingDirectory = string.Empty;
    protected string m_FileName = string.Empty;
    protected object m_UserData;
    protected Action<GUtFileLoaderBase, string> m_OnFinish;
    /// <summary>
    /// True from Load until the download ends, is cancelled or the loader is reset.
    /// </summary>
    protected bool m_Loading;
    /// <summary>
    /// The download in progress; null when none is.
    /// </summary>
    protected WWW m_WWW;

    /// <summary>
    /// The base URL the file name is appended to; it ends with '/'.
    /// </summary>
    public string WorkingDirectory
    {
        get { return m_WorkingDirectory; }
        set { m_WorkingDirectory = value == null ? string.Empty : value; }
    }

    /// <summary>
    /// Any data of the caller's, kept for the callback.
    /// </summary>
    public object UserData
    {
        get { return m_UserData; }
        set { m_UserData = value; }
    }

    /// <summary>
    /// Starts loading fileName; onFinish is called once when it ends (not when it is cancelled).
    /// async true queues the download behind the others; false starts it at once.
    /// </summary>
    public void Load(string fileName, Action<GUtFileLoaderBase, string> onFinish, bool async)
    {
        Reset();
        m_FileName = fileName == null ? string.Empty : fileName;
        m_OnFinish = onFinish;
        m_Loading = true;
        _StartLoading(async);
    }

    /// <summary>
    /// The coroutine that downloads the file and then calls the callback.
    /// </summary>
    public IEnumerator WaitFinish()
    {
        if (!m_Loading)
        {
            yield break;
        }
        WWW www = _CreateWWW();
        m_WWW = www;
        yield return www;
        // Cancel, Pause or Reset dropped this download meanwhile.
        if (m_WWW != www)
        {
            www.Dispose();
            yield break;
        }
        m_WWW = null;
        m_Loading = false;
        string error = www.error;
        _OnDownloaded(www, error);
        www.Dispose();
        _OnLoadFinished();
        Action<GUtFileLoaderBase, string> onFinish = m_OnFinish;
        m_OnFinish = null;
        if (onFinish != null)
        {
            onFinish(this, error);
        }
    }

    /// <summary>
    /// Stops the download; the callback is not called.
    /// </summary>
    public virtual void Cancel()
    {
        m_Loading = false;
        m_OnFinish = null;
        _DropWWW();
    }

    /// <summary>
    /// Drops the download in progress; it starts again from the beginning when resumed.
    /// </summary>
    public virtual void Pause()
    {
        _DropWWW();
    }

    /// <summary>
    /// Forgets the download, its callback and its result.
    /// </summary>
    public virtual void Reset()
    {
        m_Loading = false;
        m_OnFinish = null;
        _DropWWW();
    }

    private void _DropWWW()
    {
        if (m_WWW != null)
        {
            WWW www = m_WWW;
            m_WWW = null;
            www.Dispose();
        }
    }

    /// <summary>
    /// Has WaitFinish run (now or queued).
    /// </summary>
    protected abstract void _StartLoading(bool async);

    /// <summary>
    /// The request for the file.
    /// </summary>
    protected abstract WWW _CreateWWW();

    /// <summary>
    /// Keeps what is needed of the finished download, before it is disposed.
    /// </summary>
    protected abstract void _OnDownloaded(WWW www, string error);

    /// <summary>
    /// Called when the download has ended, before the callback.
    /// </summary>
    protected virtual void _OnLoadFinished()
    {
    }
}
