/*
 * Registers the device for server push messages on Android and reports the registration to a
 * backend. Register hands the Java registration object this GameObject's name and a callback
 * method name. When the Java side calls OnReceiveRegistrationID, the ID is stored and the Upload
 * coroutine posts it with device and app details. A single instance is kept: Instance finds or
 * creates one, and Awake destroys any later duplicate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RemoteNotification : MonoBehaviour
{
    public class Settings
    {
        public string Host { get; set; }
        public string SenderID { get; set; }
    }

    private const string SERVER_NOTIFICATION_REGISTRATION_CLASS_NAME = "com.QualeZa.UnityPlugin.ServerPushNotification.ISGCMRegistration";
    public static string ApplicationSenderID = "YOUR_GCM_SENDER_ID";
    public static string NotiServerHost = "http://backend-game.example/android/register.php";
    public static string AppID = "YOUR_APP_ID";

    private static RemoteNotification mInstance = null;

    private string m_Regid = string.Empty;

    /// <summary>
    /// False until some component has been assigned, and false again after that component is
    /// destroyed.
    /// </summary>
    public static bool isActive { get { return mInstance != null; } }

    public static RemoteNotification Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = (RemoteNotification)FindObjectOfType(typeof(RemoteNotification));

                if (mInstance == null)
                {
                    GameObject go = new GameObject("__RemoteNotification__");
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<RemoteNotification>();
                }
            }
            return mInstance;
        }
    }

    void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A second copy destroys its whole GameObject, not just this component.
            Destroy(gameObject);
        }
    }

    void OnEnable()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }

    /// <summary>
    /// Calls to Register are compiled away unless SERVER_REMOTE is defined where they are made.
    /// </summary>
    [System.Diagnostics.Conditional("SERVER_REMOTE")]
    public void Register()
    {
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject Registration = new AndroidJavaObject(SERVER_NOTIFICATION_REGISTRATION_CLASS_NAME);
			Registration.Set<string>("sUnityCallBackObjectName", gameObject.name);
			// The method name set here is OnReceiveRegistrationID below, so both must change
			// together.
			Registration.Set<string>("sFnOnFinishRegName", "OnReceiveRegistrationID");
			Debug.Log("Send Registration");
			Registration.Call("Registar", ApplicationSenderID);
		}
    }

    IEnumerator Upload()
    {
        WWWForm form = new WWWForm();
        form.AddField("task", "register");
        form.AddField("appid", AppID);
        form.AddField("appname", ServerInterface.BundleVersion());
        form.AddField("appversion", ServerInterface.Version());
        form.AddField("regid", m_Regid);
        form.AddField("deviceuid", SystemInfo.deviceUniqueIdentifier);
        form.AddField("devicename", SystemInfo.deviceName);
        form.AddField("deviceversion", SystemInfo.operatingSystem);
        form.AddField("language", ServerInterface.GetLanguage());
        form.AddField("pushalert", LocalNotificationManager.IsPushNotifyEnable ? "1" : "0");

        WWW web = new WWW(NotiServerHost, form);

        // The request is checked every two seconds rather than every frame, so completion is seen
        // up to two seconds late.
        while (!web.isDone)
        {
            yield return new WaitForSeconds(2);
        }

        string result = string.IsNullOrEmpty(web.error) ?
            "RemoteNotification Send Register Success : " + web.text : "RemoteNotification Send Register Error :" + web.error;
        Debug.Log(result);
    }

    void OnReceiveRegistrationID(string sRegistrationID)
    {
        Debug.Log("Receive Registration ID: " + sRegistrationID);
        m_Regid = sRegistrationID;
        // The coroutine is started by name, so renaming Upload also means changing this string.
        StartCoroutine("Upload");
    }
}
