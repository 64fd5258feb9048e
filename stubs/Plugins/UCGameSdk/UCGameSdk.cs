// Stand-in of the UC (9game) GameSDK wrapper (UCGameSdk): there is no device and no UC SDK, so the SDK is never
// initialised, nobody signs in, no payment is made and no callback ever comes to UCMediator.OnUCGameSdkCallback;
// getSid finds no session.

/// <summary>
/// The UC GameSDK's calls, as UCMediator makes them: the SDK is not available here.
/// </summary>
public static class UCGameSdk
{
    public static void setLogLevel(int logLevel)
    {
    }

    public static void setOrientation(int orientation)
    {
    }

    public static void setLoginUISwitch(int loginUISwitch)
    {
    }

    /// <summary>
    /// Initialises the SDK; its result would come as an "InitSDK" callback, which never comes here.
    /// </summary>
    public static void initSDK(bool debugMode, int logLevel, int cpId, int gameId, int serverId, string serverName, bool enablePayHistory, bool enableLogout)
    {
    }

    public static void login(bool enableGuest, string account)
    {
    }

    public static void logout()
    {
    }

    /// <summary>
    /// Starts a payment; nothing is paid here and no "Pay" callback comes.
    /// </summary>
    public static void pay(bool allowContinuousPay, float amount, int serverId, string roleId, string roleName, string grade, string customInfo, string notifyUrl)
    {
    }

    public static void uPointCharge()
    {
    }

    public static void submitExtendData(string dataType, string data)
    {
    }

    public static void createFloatButton()
    {
    }

    public static void showFloatButton(int x, int y, bool visible)
    {
    }

    public static void destroyFloatButton()
    {
    }

    public static void exitSDK()
    {
    }

    public static void enterUserCenter()
    {
    }

    /// <summary>
    /// The session ID of the signed-in user; nobody is signed in, so it is empty.
    /// </summary>
    public static string getSid()
    {
        return string.Empty;
    }
}
