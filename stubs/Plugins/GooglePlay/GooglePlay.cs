// Stand-in of the Google Play billing settings (GooglePlay): the licence public key of the app, chosen by the
// operator index. The stand-in holds no key, so PublicKey is empty and no purchase signature can be checked with it.

/// <summary>
/// The app's Google Play licence key, picked by KeyIndex. There is no key here.
/// </summary>
public static class GooglePlay
{
    /// <summary>
    /// Which operator's key PublicKey gives; UpdatePage sets it to (int)GameApp.Operator.
    /// </summary>
    public static int KeyIndex = 0;

    /// <summary>
    /// The licence public key: none in the stand-in, whatever KeyIndex is.
    /// </summary>
    public static string PublicKey
    {
        get { return string.Empty; }
    }
}
