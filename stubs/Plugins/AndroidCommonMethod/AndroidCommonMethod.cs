// Stand-in of the game's Android bridge (AndroidCommonMethod): there is no device, so the market app cannot be
// opened; the call is only logged.
using UnityEngine;

/// <summary>
/// Calls into the Android side of the app: none here.
/// </summary>
public static class AndroidCommonMethod
{
    /// <summary>
    /// Opens the app's page in the market app; there is no market app here.
    /// </summary>
    public static void OpenMarket()
    {
        Debug.Log("AndroidCommonMethod.OpenMarket: no market app to open");
    }
}
