// Stand-in of the Android local notification scheduler (AndroidLocalPushNotification): there is no device, so
// nothing is scheduled or cancelled.
// It implements the game's LocalNotificationManager.LocalPushNotification, so it compiles with the game's code.

/// <summary>
/// Local notifications on Android, as LocalNotificationManager uses them: no notifications here.
/// </summary>
public class AndroidLocalPushNotification : LocalNotificationManager.LocalPushNotification
{
    public AndroidLocalPushNotification()
    {
    }

    public void Send(int key, string text, int second)
    {
    }

    public void Cancel(int key, string text)
    {
    }

    public void CancelAll()
    {
    }
}
