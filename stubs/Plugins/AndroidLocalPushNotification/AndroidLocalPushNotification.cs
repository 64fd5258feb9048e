// Stand-in of the Android local notification scheduler (AndroidLocalPushNotification): there is no device, so
// nothing is scheduled or cancelled; each call is logged with what it was given.
// It implements the game's LocalNotificationManager.LocalPushNotification, so it compiles with the game's code.
using UnityEngine;

/// <summary>
/// Local notifications on Android, as LocalNotificationManager uses them: each one is logged, none is shown.
/// </summary>
public class AndroidLocalPushNotification : LocalNotificationManager.LocalPushNotification
{
    public AndroidLocalPushNotification()
    {
    }

    public void Send(int key, string text, int second)
    {
        Debug.Log("AndroidLocalPushNotification: schedule " + key + " in " + second + " s: " + text);
    }

    public void Cancel(int key, string text)
    {
        Debug.Log("AndroidLocalPushNotification: cancel " + key + ": " + text);
    }

    public void CancelAll()
    {
        Debug.Log("AndroidLocalPushNotification: cancel all");
    }
}
