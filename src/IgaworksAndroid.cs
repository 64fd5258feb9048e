/*
 * Drives the Android SDK classes named in Awake through Unity's JNI bridge. Instance returns an
 * existing component or creates a persistent one. Because AddComponent runs Awake at once, the
 * Java classes and the current activity are cached, and startApplication has been called, before
 * the getter returns. Application pause ends a session, resume starts one, and quit ends it.
 * Offer-wall calls are posted to the activity's UI thread with runOnUiThread, while the common
 * setters call Java directly from the calling thread.
 */
using UnityEngine;
using System;

public class IgaworksAndroid : MonoBehaviour, IIgaworks
{
    private static IgaworksAndroid mInstance = null;

    public static IgaworksAndroid Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = (IgaworksAndroid)FindObjectOfType(typeof(IgaworksAndroid));
                if (mInstance == null)
                {
                    GameObject go = new GameObject("Igaworks");
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<IgaworksAndroid>();
                }
            }
            return mInstance;
        }
    }

    private AndroidJavaClass clsIgawCommon;
    private AndroidJavaClass clsIgawAdpopcorn;
    AndroidJavaObject mContext;

    /// <summary>
    /// AndroidJavaProxy dispatches Java calls by method name, so OnClosedOfferWallPage must keep
    /// this exact name and empty parameter list to be reached.
    /// </summary>
    private class AdPOPcornListener : AndroidJavaProxy
    {
        private Action callback;

        public AdPOPcornListener(Action cb) : base("com.igaworks.adpopcorn.interfaces.IAdPOPcornEventListener")
        {
            callback = cb;
        }

        void OnClosedOfferWallPage()
        {
            // A null action is allowed and is simply ignored when the page closes.
            if (callback != null)
            {
                callback();
            }
        }
    }

    void Awake()
    {
        clsIgawCommon = new AndroidJavaClass("com.igaworks.IgawCommon");
        clsIgawAdpopcorn = new AndroidJavaClass("com.igaworks.adpopcorn.IgawAdpopcorn");
        using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            // The activity is fetched once here and reused as the context for every later call.
            mContext = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }

        startApplication();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            endSession();
        }
        else
        {
            startSession();
        }
    }

    void OnApplicationQuit()
    {
        endSession();
    }

    private void startApplication()
    {
        clsIgawCommon.CallStatic("startApplication", new object[] { mContext });
    }

    private void startSession()
    {
        clsIgawCommon.CallStatic("startSession", new object[] { mContext });
    }

    private void endSession()
    {
        clsIgawCommon.CallStatic("endSession");
    }

    public string popcornDeviceId()
    {
        // Asks the phone service first; the Wi-Fi MAC address is read only when that service
        // lookup returns null, and the empty string is returned when neither service object is
        // available.
        string deviceId = string.Empty;

        // Android ID
        AndroidJavaObject clsTelephonyManager = mContext.Call<AndroidJavaObject>("getSystemService", "phone");
        if (clsTelephonyManager != null)
        {
            deviceId = clsTelephonyManager.Call<string>("getDeviceId");
        }
        else
        {
            AndroidJavaObject clsWifiManager = mContext.Call<AndroidJavaObject>("getSystemService", "wifi");
            if (clsWifiManager != null)
            {
                AndroidJavaObject clsWifiInfo = clsWifiManager.Call<AndroidJavaObject>("getConnectionInfo");
                if (clsWifiInfo != null)
                {
                    deviceId = clsWifiInfo.Call<string>("getMacAddress");
                }
            }
        }

        return deviceId;
    }

    public void setAge(int age)
    {
        clsIgawCommon.CallStatic("setAge", age);
    }

    public void setGender(int gender)
    {
        clsIgawCommon.CallStatic("setGender", gender);
    }

    public void setUserId(string userId)
    {
        clsIgawCommon.CallStatic("setUserId", userId);
    }

    public void openOfferWall()
    {
        // The lambda runs later on the Android UI thread, so this method returns before the offer
        // wall opens.
        mContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                clsIgawAdpopcorn.CallStatic("openOfferWall", mContext);
                return;
            }));
    }

    public void setSensorLandscapeEnable(bool isEnable)
    {
        mContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                clsIgawAdpopcorn.CallStatic("setSensorLandscapeEnable", mContext, isEnable);
                return;
            }));
    }

    public void setEventListener(Action onClosedOfferWallPage)
    {
        mContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                // Each call registers a new proxy wrapping the given action.
                clsIgawAdpopcorn.CallStatic("setEventListener", mContext, new AdPOPcornListener(onClosedOfferWallPage));
                return;
            }));
    }
}
