/*
 * Connects Unity to a Java SDK object for login, account binding, reporting and showing community
 * or news pages. Initialize must run first: it creates the Java object, enables its debug mode and
 * registers this GameObject's name with jcbRequestCallback for results. Each public action checks
 * that the plugin exists, and binding and reporting also need pelvoNo.UID. Results come back as
 * "flag|data" strings: flag 0 reports binding and flag 1 carries a login code to OnLoginSuccess.
 */
using UnityEngine;
using System;

public class PelvoNoMediator : CDaemon<PelvoNoMediator> {

    public struct SUserInfo
    {
        public string uid;
        public string relogin_key;
        public pelvoNo.BindState bindtype;
    };
    public delegate void OnLoginHandler(string code);
    /// <summary>
    /// Invoked from jcbRequestCallback with the login code.
    /// </summary>
    public OnLoginHandler OnLoginSuccess;

    public static bool _ShowFunc = false;

    private AndroidJavaObject m_Plugin;
    private string ClientID = null;
    private string RedirectURI = null;

    public bool IsPluginEnable
    {
        get
        {
            return _CheckPlugin();
        }
    }

    private void Log(string msg)
    {
        Debug.Log(msg);
    }

    private void Config()
    {
        EnableDebug();
        Log("Config()");
    }

    public void Initialize()
    {
        UnityEngine.Debug.Log("PelvoNoMediator: Initialize");

        m_Plugin = new AndroidJavaObject("com.InterServ.SDKMediator.PelvoNoMediator");
        if (m_Plugin == null)
        {
            UnityEngine.Debug.Log("m_Plugin is null");
            return;
        }

        // Config calls into m_Plugin, so it must come after the object is created.
        Config();

        // 注册回调函数
        Log(String.Format("Set unity callback {0} {1}", name, "jcbRequestCallback"));
        // Gives the Java side this GameObject's name and the method name to call back with
        // results.
        m_Plugin.Call("SetRequestCallback", name, "jcbRequestCallback");

        // 初始化sdk
        Log("call java init");
        m_Plugin.Call("Init");
    }

    /// <summary>
    /// 登陆
    /// </summary>
    public void DoLogin()
    {
        Log("PelvoNoMediator: Dologin , key = " + pelvoNo.Key);
        if (!_CheckPlugin())
            return;

        // Sends pelvoNo.Key to the SDK; logging in needs no UID.
        m_Plugin.Call("DoLogin", pelvoNo.Key);
    }

    /// <summary>
    /// 绑定
    /// </summary>
    public void DoBinding()
    {
        Log("PelvoNoMediator: DoBinding");
        if (!_CheckPlugin())
            return;

        // Binding and reporting need a non-empty pelvoNo.UID, so they do nothing before login.
        if (!_CheckUID())
            return;

        m_Plugin.Call("DoBinding", pelvoNo.UID);
    }

    /// <summary>
    /// 报告
    /// </summary>
    public void DoReport()
    {
        Log("PelvoNoMediator: DoReport");
        if (!_CheckPlugin())
            return;

        if (!_CheckUID())
            return;

        m_Plugin.Call("DoReport", pelvoNo.UID);
    }

    /// <summary>
    /// 打开社区
    /// </summary>
    public void DoShowAction()
    {
        Log("PelvoNoMediator: DoShowAction");
        if (!_CheckPlugin())
            return;

        m_Plugin.Call("DoShowAction");
    }

    /// <summary>
    /// 打开新闻
    /// </summary>
    public void DoShowNews()
    {
        Log("PelvoNoMediator: DoShowNews");
        if (!_CheckPlugin())
            return;

        m_Plugin.Call("DoShowNews");
    }

    private void EnableDebug()
    {
        Log("PelvoNoMediator: EnableDebug");
        m_Plugin.Call("EnableDebug");
    }

    private bool _CheckPlugin()
    {
        if (m_Plugin == null)
        {
            Log("m_Plugin is null");
            return false;
        }
        return true;
    }

    private bool _CheckUID()
    {
        // Treats null and an empty string the same way.
        if (pelvoNo.UID == null || pelvoNo.UID == string.Empty)
        {
            Log("uid is null");
            return false;
        }
        return true;
    }

    private void jcbRequestCallback(string msg) 
    {
       
        // Splits at the first '|' only, so the data part may contain '|' itself: "1|ab|c" gives
        // flag "1" and data "ab|c". A message with no '|' is logged and dropped.
        int indexPos = msg.IndexOf("|");
        if (indexPos == -1)
        {
            Log("pelvoNoMediator: failed to parse msg");
            return;
        }

        string flag = msg.Substring(0, indexPos);
        string data = msg.Substring(indexPos + 1);

        Log("msg = " + msg);
        // 绑定的回调 flag = 0
        if (flag == "0")
        {
            // Only the exact text "true" marks the account as bound. "false" only logs, and any
            // other value is ignored.
            if (data == "true")
            {
                Log("bind uid success");
                pelvoNo.BindType = pelvoNo.BindState.Binded;
            }
            else if(data == "false")
            {
                Log("bind uid failure");
            }
        }

        // 登陆成功的回调 flag = 1
        if (flag == "1")
        {
            Log("code = " + data);
            // Without a subscriber, the login code is dropped.
            if (OnLoginSuccess != null)
            {
                OnLoginSuccess.Invoke(data);
            }
        }
        
    }
}
