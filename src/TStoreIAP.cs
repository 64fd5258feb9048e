/*
 * Bridges a Unity scene to the Android activity. A lazily created singleton that survives scene
 * loads looks up the current activity in Awake and forwards purchase, item-check and item-use
 * requests to it as Java method calls by name. Results come back through the public callback
 * methods, which relay them by SendMessage to a GameObject named "AppStore".
 */
using UnityEngine;

public class TStoreIAP : MonoBehaviour
{
	public string appID = "YOUR_TSTORE_APP_ID";
	public string bpIP = string.Empty;
	public int bpPort = 0;				// ex:8080

	private AndroidJavaObject activity;
	public string androidLog;

	private static GameObject _objInstance;
	private static TStoreIAP _instance = null;
	public static TStoreIAP Instance
	{
		get
		{
			// The first access creates a host GameObject and adds this component. Unity runs Awake
			// during AddComponent, so activity is set before the instance is returned, and
			// DontDestroyOnLoad keeps the host across scene loads.
			if(_instance == null)
			{
				_objInstance = new GameObject("TStoreIAP");
				_instance = _objInstance.AddComponent<TStoreIAP>();
				
				DontDestroyOnLoad(_objInstance);
			}
			
			return _instance;
		}
	}

	void Awake()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
	}

	void OnApplicationPause()
	{
		Debug.Log("OnApplicationPause()");
	}	
	
	void OnApplicationQuit()
	{
		Debug.Log("OnApplicationQuit()");
	}
	
	void OnApplicationFocus()
	{
		Debug.Log("OnApplicationFocus()");
	}

	// @brief Activity ÃÊ±âÈ­
	public void InitActivity()
	{
		activity.Call("initActivity", "TStoreAP", "InitActivity");
	}

	// @brief TStore ÃÊ±âÈ­
	private void Initialize()
	{
		activity.Call("initAPLib", appID, bpIP, bpPort);
	}

	// @brief Androoid Log
	private void AndroidLog(string newAndroidLog)
	{
		androidLog = newAndroidLog;
	}

	#region Native Util Function

	// @brief callback
	public void RequestFailed()
	{
		// GameObject.Find returns null when no active object has that name, so in that case the
		// callback is dropped silently.
		GameObject go = GameObject.Find("AppStore");
		if(go)
		{
			go.SendMessage("RequestFailed");
		}
	}

	// @brief callback
	public void PurchaseSuccessful(string productID)
	{
		GameObject go = GameObject.Find("AppStore");
		if(go)
		{
			go.SendMessage("PurchaseSuccessful", productID);
		}
	}

	// @brief TStore ±¸¸Å °áÁ¦
	public void PopPurchaseDlg(string productID)
	{
		activity.Call("popPurchaseDlgWrapper", productID);
	}

	// @brief TStore ¼Ò¸ðÇ° ±¸¸Å °¡ºÎ È®ÀÎ
	public void SendItemAuth(string productID)
	{
		activity.Call("sendItemAuthWrapper", productID);
	}

	// @brief TStore ¸ðµç ¼Ò¸ðÇ° ±¸¸Å °¡ºÎ È®ÀÎ
	public void SendItemWholeAuth()
	{
		activity.Call("sendItemWholeAuthWrapper");
	}

	// @brief TStore ¼Ò¸ðÇ° »ç¿ëÈ®ÀÎ
	public void SendItemUse(string productID)
	{
		activity.Call("sendItemUseWrapper", productID);
	}

	#endregion

}
