// Stand-in of the pelvoNo account platform's client state (pelvoNo): the signed-in pelvoNo account as LoginPage
// stores it after a pelvoNo login (user name, password, UID, key, bind state) and the OAuth redirect address the
// login page is opened with. The values are kept in memory only; nobody is signed in at start.

/// <summary>
/// The pelvoNo account of this device.
/// </summary>
public static class pelvoNo
{
    /// <summary>
    /// How the game account is tied to the pelvoNo account.
    /// </summary>
    public enum BindState
    {
        Independent,
        Linked,
        Binded,
    }

    public static string Username = string.Empty;
    public static string Password = string.Empty;
    public static string UID = string.Empty;
    public static string Key = string.Empty;
    public static BindState BindType = BindState.Independent;

    /// <summary>
    /// Where the pelvoNo login page sends its code; LoginPage appends it to its login address as redirect_uri. A host
    /// of its own: LoginPage hides the web view while it shows a page of this host.
    /// </summary>
    public static string Redirect_Uri
    {
        get { return "https://redirect.portal.example/"; }
    }
}
