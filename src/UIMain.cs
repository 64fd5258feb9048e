/*
 * Root UI controller. Start makes this object the static instance, creates the page manager on the
 * root panel and connects the network message handler's connecting and error dialogs to this
 * object; OnDestroy disconnects them and removes the loading box. Callers share the loading box by
 * name: it appears on the first request and is told to leave once every request has been removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Game;
using static WebAPI;

public class UIMain : MonoBehaviour
{

    public UIPanel rootPanel;

    private  UIPageManager upm;
    private static UIMain instance;

    private List<string> loadingBoxCallers;
    private UILoadingBox uiLoadingBox;
    public UIPageManager PageManager
    {
        get 
        {
            return upm;
        }
    }

    public static UIMain Instance
    {
        get
        {
            // Null until Start has run on a UIMain.
            return instance;
        }
    }

    // Use this for initialization
    void Start()
    {
        instance = this;
        upm = new GameObject("UIPageManager").AddComponent<UIPageManager>();
        upm.Initialize(null, rootPanel);

        if ( GameApp.Instance.MsgHandler != null )
        {
            GameApp.Instance.MsgHandler.ShowConnectingDialog = new ConnectionAction(ShowUILoadingBox);
            GameApp.Instance.MsgHandler.HideConnectingDialog = new ConnectionAction(RemoveUILoadingBox);
            GameApp.Instance.MsgHandler.ShowErrorDialog = ShowNetworkErrorDialog;
        }
    }

    void OnDestroy()
    {
        if (GameApp.Instance.MsgHandler != null)
        {
            GameApp.Instance.MsgHandler.ShowConnectingDialog = null;
            GameApp.Instance.MsgHandler.HideConnectingDialog = null;
            GameApp.Instance.MsgHandler.ShowErrorDialog = null;
        }

        if (loadingBoxCallers != null)
        {
            loadingBoxCallers.Clear();
            loadingBoxCallers = null;
        }

        if (uiLoadingBox != null)
        {
            Destroy(uiLoadingBox.gameObject);
            uiLoadingBox = null;
        }

        MRelease.ClearAllObjectPoint(this);
    }

    public void ShowUILoadingBox(string scriptCalled)
    {
        if (loadingBoxCallers == null)
        {
            loadingBoxCallers = new List<string>();
        }
        if (uiLoadingBox == null)
        {
            uiLoadingBox = UILoadingBox.Show(rootPanel.gameObject, new Vector3(0, 0, -500), 0.5f);
        }
        // Each call adds a name, even a repeated one, so a caller that shows the box twice must
        // remove it twice.
        loadingBoxCallers.Add(scriptCalled);
    }

    public void RemoveUILoadingBox(string scriptCalled)
    {
        if (loadingBoxCallers != null)
        {
            // Removes only the first matching name; an unknown name changes nothing.
            loadingBoxCallers.Remove(scriptCalled);
            if (loadingBoxCallers.Count == 0 && uiLoadingBox != null)
            {
                uiLoadingBox.LeaveFunction(null);
            }
        }
    }

    private UIMessageBox ShowNetworkErrorDialog(UIMessageBoxInfo info, params Action[] callbacks)
    {
        UIMessageBox msgbox = UIMessageBox.Show(info, rootPanel, callbacks);
        // Places the error box at the same z offset of -500 used for the loading box.
        msgbox.transform.localPosition = new Vector3(0, 0, -500);
        return msgbox;
    }

}
