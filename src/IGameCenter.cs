/*
 * Static entry point for login and friend features. The first use of Instance creates a persistent
 * GameObject with an IGameCenterAndroid component. The Do* methods forward to that component's
 * virtual Init, InviteFriends and AuthenticateLocalPlayerWithFriends, which do nothing in this
 * base class. Player ID, name and login flag are static, so every instance shares them.
 */
using UnityEngine;

public class IGameCenter : MonoBehaviour
{
    protected static string m_sPlayerID;
    protected static string m_sPlayerName;
    protected static bool m_bLoginGameCenter = false;
    public static bool IsLoggedInGameCenter
    {
        get { return m_bLoginGameCenter; }
    }

    private static IGameCenter m_Instance = null;		// 靜態實體 
    private static GameObject m_ObjAttached = null;


    /// <summary>
    /// Reads as an empty string, never null, until a value has been stored; sPlayerName below
    /// behaves the same way.
    /// </summary>
    public static string sPlayerID
    {
        get { return m_sPlayerID != null ? m_sPlayerID : string.Empty; }
    }

    public static string sPlayerName
    {
        get { return m_sPlayerName != null ? m_sPlayerName : string.Empty; }
    }

    public static IGameCenter Instance
    { 
		get
        {
            if (m_Instance == null)
            {
                m_ObjAttached = new GameObject("GameCenter");
                DontDestroyOnLoad(m_ObjAttached);
                // The field is typed IGameCenter, so the concrete component decides what the Do*
                // calls actually do.
                m_Instance = m_ObjAttached.AddComponent<IGameCenterAndroid>(); // 使予對象 
            }
            return m_Instance;
        }
    }

    public static void DoInit()
    {
        if (Instance)
            Instance.Init();
    }

    public static void DoInviteFriends()
    {
        if (Instance)
            Instance.InviteFriends();
    }

    public static void DoAuthenticateLocalPlayerWithFriends()
    {
        if (Instance)
            Instance.AuthenticateLocalPlayerWithFriends();
    }

    public virtual void Init()
    {
    }

    public virtual void InviteFriends()
    {
    }

    public virtual void AuthenticateLocalPlayerWithFriends()
    {
    }
}
