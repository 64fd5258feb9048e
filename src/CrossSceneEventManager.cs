/*
 * Keeps one component alive across scene loads to handle app lifecycle events. On pause and on
 * quit it schedules local notifications. On resume it cancels them and requests the current server
 * time to reseed ServerTime.
 */
using UnityEngine;

using System;
using Game;

public class CrossSceneEventManager : MonoBehaviour {
	
	static CrossSceneEventManager mInstance = null;
	
	public static bool isActive { get { return (mInstance != null); } }
	
	/// <summary>
	/// Lazily finds an existing instance. If there is none, it creates a new GameObject marked
	/// DontDestroyOnLoad.
	/// </summary>
	public static CrossSceneEventManager Instance
	{
		get
		{				
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(CrossSceneEventManager)) as CrossSceneEventManager;

				if (mInstance == null)
				{
					GameObject obj = new GameObject("__CrossSceneEventManager__");
					DontDestroyOnLoad(obj);
					mInstance = obj.AddComponent<CrossSceneEventManager>();
				}
			}

			return mInstance;
		}
	}
	
    public void Initialize()
    {
        Debug.Log("CrossSceneEventManager Initialize");
    }

	void Awake ()
	{
		// Any later copy, such as one placed in a reloaded scene, destroys itself so the first
		// instance stays the only one.
		if (mInstance == null)
		{
			mInstance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
			Destroy(gameObject);
	}

    void OnApplicationPause(bool pauseStatus)
    {
		if (pauseStatus) // While Pause 設置本地提示
		{
			LocalNotificationManager.SetCurrentNotificationList();
		}
		else // While UnPause 取消本地提示, 取得 Server 時間
		{
			LocalNotificationManager.CancelAllnotification();
			GameApp.Instance.MsgHandler.GetTimeNow(ServerTimeMessage);
		}
    }

	void OnApplicationQuit()
	{
		LocalNotificationManager.SetCurrentNotificationList(); // 加入結束時的本地提示
	}
	
	void ServerTimeMessage(WebMsg msg)
	{
		GetTimeNow time = msg as GetTimeNow;
		
		DateTimeOffset currentTime = time.m_Now;
		
		ServerTime.Initialize(currentTime);
		
		Debug.Log("Server Now : " + ServerTime.Now.ToString());
		Debug.Log("Client Now : " + ClientTime.Now.ToString());
	}
}
