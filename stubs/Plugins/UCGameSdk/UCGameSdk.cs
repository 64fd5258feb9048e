// Stand-in of the UC (9game) GameSDK wrapper (UCGameSdk): there is no device and no UC SDK, so the SDK is never
// initialised, nobody signs in and no payment is made: the only callback to UCMediator.OnUCGameSdkCallback is a
// payment's, reporting it cancelled, unpaid; getSid finds no session.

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
    /// Starts a payment; nothing is paid here: the "Pay" callback comes at once with the cancel code (-500), to the
    /// object that holds UCMediator (CDaemon's "#Daemon").
    /// </summary>
    public static void pay(bool allowContinuousPay, float amount, int serverId, string roleId, string roleName, string grade, string customInfo, string notifyUrl)
    {
        UnityEngine.GameObject receiver = UnityEngine.GameObject.Find("#Daemon");
        if (receiver != null)
        {
            receiver.SendMessage("OnUCGameSdkCallback", "{\"callbackType\":\"Pay\",\"code\":-500,\"data\":{}}");
        }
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
