// Stand-in of the Partytrack analytics SDK (Partytrack): there is no device and no tracker, so nothing is sent.

/// <summary>
/// Install and payment tracking: nothing is tracked here.
/// </summary>
public static class Partytrack
{
    /// <summary>
    /// Starts tracking for the app.
    /// </summary>
    public static void start(int appID, string appKey)
    {
    }

    /// <summary>
    /// Reports a payment.
    /// </summary>
    public static void sendPayment(string itemName, int itemNum, string currency, float price)
    {
    }
}
