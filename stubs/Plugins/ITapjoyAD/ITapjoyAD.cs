// Stand-in of the Tapjoy offer-wall SDK wrapper (ITapjoyAD): there is no device and no Tapjoy, so nothing is set
// up and no offer wall opens; the request to show one is only logged.
using UnityEngine;

/// <summary>
/// Tapjoy's offer wall: not available here.
/// </summary>
public static class ITapjoyAD
{
    public static void Initialize()
    {
    }

    /// <summary>
    /// The user the offers are credited to.
    /// </summary>
    public static void SetUserID(string userID)
    {
    }

    /// <summary>
    /// Opens the offer wall; there is none here.
    /// </summary>
    public static void ShowOffers()
    {
        Debug.Log("ITapjoyAD.ShowOffers: the Tapjoy offer wall is not available");
    }
}
