/*
 * Wraps an Android login and payment SDK for the game. Initialize fills UCConfig and calls
 * UCGameSdk.initSDK. The SDK sends results back later as JSON strings to OnUCGameSdkCallback,
 * which dispatches on callbackType to the private On* handlers. InitType tracks setup: it goes
 * None, then Waiting, then Succeed, and returns to None on failure. A Login call made before
 * success sets m_bInitToLogin, so OnInitResult logs in once setup ends. Login results reach the
 * game through the OnUCLogin* delegates, and purchase and query results through the delegates held
 * in _CallBackSet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UCMediator : CDaemon<UCMediator>
{
    /// <summary>
    /// On success the handler receives the sid. On failure it receives the SDK message text in the
    /// same string parameter.
    /// </summary>
    public delegate void _OnUCLoginCaiiBack( string sSid );

    /// <summary>
    /// mode always returns "release". Because of this, debugMode below is false and every order
    /// dictionary carries "release".
    /// </summary>
    public string mode { get { return "release"; } }
    /// <summary>
    /// Set by Login when setup has not yet succeeded, and cleared by OnInitResult after it replays
    /// the login.
    /// </summary>
    bool m_bInitToLogin = false;
    /// <summary>
    /// Gates log output. It stays false until EnableDebug runs inside Initialize, so earlier log
    /// calls print nothing.
    /// </summary>
    bool m_bEnableDebug = false;			// sdk util debug

    private AndroidJavaObject jo = null;

    public enum eInitType
    {
        eInitType_None = 0,
        eInitType_Waiting,
        eInitType_Succeed,
    }
    /// <summary>
    /// The setter is private, and only Initialize and OnInitResult change the value.
    /// </summary>
    public eInitType InitType { get; private set; }

    public _OnUCLoginCaiiBack OnUCLoginSucceed { get; set; }
    public _OnUCLoginCaiiBack OnUCLoginFail { get; set; }

    Game.PaymentKind ThisPayment = Game.PaymentKind.UC;

    /// <summary>
    /// The delegate properties below read and write this object's fields, so handlers set on
    /// UCMediator end up stored here.
    /// </summary>
    AndroidCallBack _CallBackSet = new AndroidCallBack();

    public AndroidCallBack.AndPurchaseSucceed OnAndPurchaseSucceed
    {
        get { return _CallBackSet.OnAndPurchaseSucceed; }
        set { _CallBackSet.OnAndPurchaseSucceed = value; }
    }

    public AndroidCallBack.AndPurchaseFail OnAndPurchaseFail
    {
        get { return _CallBackSet.OnAndPurchaseFail; }
        set { _CallBackSet.OnAndPurchaseFail = value; }
    }


    public AndroidCallBack.AndQueryHanlder AndQueryCallback
    {
        get { return _CallBackSet.AndQueryCallback; }
        set { _CallBackSet.AndQueryCallback = value; }
    }

    public AndroidCallBack.AndQueryHanlder_Single AndQueryCallback_Single
    {
        get { return _CallBackSet.AndQueryCallback_Single; }
        set { _CallBackSet.AndQueryCallback_Single = value; }
    }

    public AndroidCallBack.AndQueryFail AndQueryFailCallback
    {
        get { return _CallBackSet.AndQueryFailCallback; }
        set { _CallBackSet.AndQueryFailCallback = value; }
    }



    /// <summary>
    /// Does nothing unless InitType is None. InitType stays Waiting until the init result arrives,
    /// so a second call before then does nothing.
    /// </summary>
    public void Initialize()
    {
        log("Initialize : InitType = " + InitType.ToString());
        // SDK初始化
        if (InitType == eInitType.eInitType_None)
        {
            // Waiting is set before any SDK call, so further Initialize or Login calls made while
            // the result is pending do not start setup again.
            InitType = eInitType.eInitType_Waiting;
            jo = new AndroidJavaObject("com.QualeZa.Mediator.UCMediator");
            if (jo == null)
            {
                Debug.Log("UCMediator : failed to find sdk plugin");
            }


            UCConfig.cpid = 35966;
            UCConfig.gameid = 535480;
            UCConfig.serverid = 2890;
            UCConfig.enablePayHistory = true;
            // With mode fixed to "release", this evaluates to false.
            UCConfig.debugMode = "development" == mode ? true : false;
            log("Mode = " + mode + " debugMode = " + UCConfig.debugMode);


            // EnableDebug calls into jo, so it must come after jo is created. It also turns on
            // log, so the log lines from here on print.
            EnableDebug();
            TestPlugin();

            jo.Call("Initialize", new object[] { name });


            // 设置initSDK前log输出
            log("SetLogLevel = " + UCConfig.logLevel);
            // Log level, orientation and login UI switch are set before initSDK, as the comments
            // require.
            UCGameSdk.setLogLevel(UCConfig.logLevel);

            // 设置initSDK前游戏横屏/竖屏
            log("SetOrientation = " + UCConfig.orientation);
            UCGameSdk.setOrientation(UCConfig.orientation);

            // 设置initSDK前Login界面支持游客登录开关
            // 默认支持游客登录
            log("SetLoginUISwitch = " + UCConfig.loginUISwitch);
            UCGameSdk.setLoginUISwitch(UCConfig.loginUISwitch);

            log("initSDK");
            // The outcome arrives later through OnUCGameSdkCallback with callbackType "InitSDK"
            // and is handled in OnInitResult.
            UCGameSdk.initSDK(
                      UCConfig.debugMode,
                      UCConfig.logLevel,
                      UCConfig.cpid,
                      UCConfig.gameid,
                      UCConfig.serverid,
                      UCConfig.servername,
                      UCConfig.enablePayHistory,
                      UCConfig.enableLogout
                    );
        }
    }

    void EnableDebug()
    {
        m_bEnableDebug = true;
        jo.Call("EnableDebug");
    }

    public void TestPlugin()
    {
        log("Call TestPlugin....");
        if (jo != null)
        {
            jo.Call("TestPlugin");
        }
    }

    public void Login()
    {
        log("Login Init = " + InitType.ToString());
        // The SDK login is called only after setup has succeeded. Otherwise the request is
        // remembered and replayed by OnInitResult.
        if (InitType == eInitType.eInitType_Succeed)
        {
            log("Login Call SDK");
            // 登陆
            UCGameSdk.login(false, string.Empty);
        }
        else
        {
            m_bInitToLogin = true;
            // 防止SDK 初始化失败
            if (InitType == eInitType.eInitType_None)
            {
                Initialize();
            }
        }
    }

    public void Logout()
    {
        log("Logout Call SDK");
        // 注销
        UCGameSdk.logout();
    }

    public void Purchase(AppStore.Product productInfo)
    {
        // Player data is read from Game.GameApp.Instance.SelfData, so a player must be loaded
        // before this call.
        Game.PlayerData data = Game.GameApp.Instance.SelfData;

        // (Android & iOS)
        string notifyUrl = string.Empty;

        log(string.Format("allowContinuousPay = {0}, amount = {1}, serverId = {2}, roleId = {3}, roleName = {4}, grade = {5}, customInfo = {6}, notifyUrl = {7}",
                          false,
                          productInfo.Price,
                          UCConfig.serverid,
                          data.AccountID,
                          data.Name,
                          data.Level.ToString(),
                          productInfo.ID,
                          notifyUrl));

        // Arguments follow the order of the log above: no continuous pay, price, server id,
        // account ID as role id, player name, level as text, product ID as custom info, and an
        // empty notify URL. The result comes back with callbackType "Pay".
        UCGameSdk.pay(
                      false,
                      productInfo.Price,
                      UCConfig.serverid,
                      data.AccountID,
                      data.Name,
                      data.Level.ToString(),
                      productInfo.ID,
                      notifyUrl);
    }

    public void uPointCharge()
    {
        UCGameSdk.uPointCharge();
    }

    public void SubmitExtendData(string dataType, string dataStr)
    {
        log("SubmitExtendData = " + dataStr);

        UCGameSdk.submitExtendData(dataType, dataStr);
    }

    /// <summary>
    /// Removes the float button, then exits the SDK. OnApplicationQuit calls this.
    /// </summary>
    public void Exit()
    {
        UCGameSdk.destroyFloatButton();
        UCGameSdk.exitSDK();
    }

    public void EnterUserCenter()
    {
        UCGameSdk.enterUserCenter();
    }

    public string GetSid()
    {
        // OnLoginResult also reads the sid directly when deciding how to report a login.
        string sid = UCGameSdk.getSid();
        log(string.Format("UC sid = {0}", sid));

        return sid;
    }

    ///<summary>
    ///从Json中取得字符串
    /// </summary>
    private string _jsGetString(JSONObject json, string sFieldName)
    {
        // A missing field yields an empty string rather than null. json itself must not be null,
        // since GetField is called on it.
        JSONObject jsonObject = json.GetField(sFieldName);
        if (jsonObject != null)
        {
            return jsonObject.str;
        }

        return string.Empty;

    }

    ///<summary>
    ///从Json中取得int类型的值
    /// </summary>
    private int _jsGetInt(JSONObject json, string sFieldName)
    {
        JSONObject jsonObject = json.GetField(sFieldName);
        if (jsonObject != null)
        {
            // A missing field yields 0. The cast truncates toward zero, so 3.9 becomes 3.
            return (int)jsonObject.n;
        }

        return 0;
    }

    ///<summary>
    ///从Json中取得float类型的值
    /// </summary>
    private float _jsGetFloat(JSONObject json, string sFieldName)
    {
        JSONObject jsonObject = json.GetField(sFieldName);
        if (jsonObject != null)
        {
            return (float)jsonObject.n;
        }

        return 0.0f;
    }



    // 回掉处理
    public void OnUCGameSdkCallback(string jsonstr)
    {
        // Every SDK result comes through here as one JSON string holding callbackType, code and
        // data.
        log("UCCallbackMessage - OnUCGameSdkCallback message: jsonstr=" + jsonstr);

        JSONObject jsonObject = new JSONObject(jsonstr);

        // 回调数据由CallbackType判定
        string callbackType = _jsGetString(jsonObject, "callbackType");

        // 调用错误状态码
        int code = _jsGetInt(jsonObject, "code");

        // Most handlers get the data field as text. Pay and GetUCVipInfo get the JSONObject so
        // they can read its fields, and IsUCVip gets its boolean.
        JSONObject dataField = jsonObject.GetField("data");

        // A callbackType not listed here is ignored after the log above.
        switch (callbackType)
        {
            case "InitSDK":

                OnInitResult(code, dataField.ToString());
                break;

            case "Login":

                OnLoginResult(code, dataField.ToString());
                break;

            case "Logout":

                OnLogout(code, dataField.ToString());
                break;

            case "FloatMenu":

                OnFloatMenu(code, dataField.ToString());
                break;

            case "UserCenter":

                OnUserCenter(code, dataField.ToString());
                break;

            case "EnterUI":

                OnEnterUI(code, dataField.ToString());
                break;

            case "Pay":

                OnPayCallback(code, dataField);
                break;

            case "UPointCharge":

                OnUPointCharge(code, dataField.ToString());
                break;
            case "IsUCVip":

                OnIsUCVipResult(code, dataField.b);
                break;

            case "GetUCVipInfo":

                OnGetUCVipInfoResult(code, dataField);
                break;
        }
    }

    private void OnInitResult(int code, string msg)
    {
        log(string.Format("UCCallbackMessage - OnInitResult: code={0}, msg={1}", code, msg));
        // On success, InitType must become Succeed before Login() is replayed. If it did not,
        // Login would only set the flag again and never reach the SDK.
        if (code == UCGameSdkStatusCode.SUCCESS)
        {
            log("init succeeded");

            // create our float button (only visual for current activity scene)
            UCGameSdk.createFloatButton();

            // tell our game all is ready to go (enable login buttons, etc)
            InitType = eInitType.eInitType_Succeed;

            log("init m_bInitToLogin = " + m_bInitToLogin);
            if (m_bInitToLogin == true)
            {
                Login();
                // The flag is cleared after the replay, so each early Login request logs in once.
                m_bInitToLogin = false;
            }
        }
        else
        {
            log(string.Format("Failed initing UC game sdk, code={0}, msg={1}", code, msg));
            // Resetting to None lets the next Login or Initialize call start setup again.
            InitType = eInitType.eInitType_None;
        }
    }

    private void OnLoginResult(int code, string msg)
    {
        log(string.Format("UCCallbackMessage - OnLoginResult: code={0}, msg={1}", code, msg));

        // The sid is read before checking the code because both the success path and the -600 path
        // need it.
        string sSid = UCGameSdk.getSid();
        log("login : sid=" + sSid);

        if (code == UCGameSdkStatusCode.SUCCESS)
        {
            // UCConfig.logined is set to true here and set back to false by OnLogout.
            UCConfig.logined = true;

            UCGameSdk.showFloatButton(100, 20, true);

            if (OnUCLoginSucceed != null)
                OnUCLoginSucceed(sSid);

        }
        else if (code == -600)
        {
            log(string.Format("login UI exit, back to game UI"));
            // -600 is logged as the user leaving the login UI. A failure is reported only when no
            // sid exists, so closing the UI while already logged in raises no callback.
            if (sSid == null || string.Empty == sSid)
            {
                if (OnUCLoginFail != null)
                    OnUCLoginFail(msg);
            }
        }
        else
        {
            log(string.Format("Failed login, code={0}, msg={1}", code, msg));
            if (OnUCLoginFail != null)
                OnUCLoginFail(msg);
        }
    }

    private void OnLogout(int code, string msg)
    {
        log(string.Format("UCCallbackMessage - OnLogout: code={0}, msg={1}", code, msg));

        if (code == UCGameSdkStatusCode.SUCCESS)
        {
            // Clears the flag that OnLoginResult set and removes the float button shown at login.
            UCConfig.logined = false;

            // Destory float button. Remove this if you don't want wanna recreate float button in game.
            UCGameSdk.destroyFloatButton();
        }
        else
        {
            log(string.Format("unknown error: code={0}, msg={1}", code, msg));
        }
    }

    private void OnFloatMenu(int code, string msg)
    {
        log(string.Format("UCCallbackMessage - OnFloatMenu: code={0}, msg={1}", code, msg));
        // The -700 and -701 menu codes are only logged; nothing else happens.
        if (code == -700)
        {
            log("user opened the SDK UI");
        }
        else if (code == -701)
        {
            log("user closed the SDK UI, backed to game UI");
        }
    }

    private void OnPayCallback(int code, JSONObject jsonOrder)
    {
        log(string.Format("UCCallbackMessage - OnPayCallback: code={0}", code));

        // On success the order fields are packed into a string dictionary and passed, with
        // ThisPayment, to OnAndPurchaseSucceed.
        if (code == UCGameSdkStatusCode.SUCCESS)
        {
            //订单支付成功
            string orderId = _jsGetString(jsonOrder, "orderId");
            int payWayId = _jsGetInt(jsonOrder, "payWayId");
            string payWayName = _jsGetString(jsonOrder, "payWayName");
            // 订单金额，这里要注意可能是字符串，也可能是数字
            JSONObject jsonOrderAmount = jsonOrder.GetField("orderAmount");
            // When orderAmount is absent the method returns, and no purchase callback is raised at
            // all.
            if (jsonOrderAmount == null)
            {
                log("Order amount json object is null");
                return;
            }
            float orderAmount = 0.0f;
            // The amount may arrive as a number or as a string, and any other JSON type leaves it
            // at 0. A failed TryParse also leaves 0. For example, the string "6.00" parses to 6.
            switch (jsonOrderAmount.type)
            {
                case JSONObject.Type.NUMBER:
                    orderAmount = (float)jsonOrderAmount.n;
                    break;
                case JSONObject.Type.STRING:
                    bool success = float.TryParse(jsonOrderAmount.str, out orderAmount);

                    if (!success)
                    {
                        log("Order amount is not a valid number");
                    }
                    break;
            }

            log(string.Format("UCCallbackMessage - received order info: code={0}, orderId={1}, orderAmount={2:0.00}, payWayId={3}, payWayName={4}",
                              code,
                              orderId,
                              orderAmount,
                              payWayId,
                              payWayName));

            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("store", "uc");
            dicData.Add("mode", mode);
            dicData.Add("orderId", orderId);
            // float.ToString uses the current culture and no fixed decimals, so 6 becomes "6" here
            // while the log shows "6.00".
            dicData.Add("orderAmount", orderAmount.ToString());
            dicData.Add("payWayId", payWayId.ToString());
            dicData.Add("payWayName", payWayName);

            if (OnAndPurchaseSucceed != null)
                OnAndPurchaseSucceed(ThisPayment, dicData);
        }
        else if (code == -500) // 支付取消
        {
            // A cancel (-500) and every other failure code both send OnAndPurchaseFail the same
            // string.
            if (OnAndPurchaseFail != null)
                OnAndPurchaseFail(ThisPayment, "5000615");
        }
        else
        {
            if (OnAndPurchaseFail != null)
                OnAndPurchaseFail(ThisPayment, "5000615");
        }
    }

    private void OnUserCenter(int code, string msg)
    {
        log(string.Format("UCCallbackMessage - OnUserCenter: code={0}, msg={1}", code, msg));
        // user closed user center
        if (code == UCGameSdkStatusCode.SUCCESS)
        {
            // Success here means the user closed the user center. The handler only logs.
            log("user closed the user center UI, backed to game UI");
        }
        else
        {
            log(string.Format("unknown error: code={0}, msg={1}", code, msg));
        }
    }

    private void OnUPointCharge(int code, string msg)
    {
        // The SDK reports the -10, -11 and -701 codes here; each is only logged.
        log(string.Format("UCCallbackMessage - OnUPointCharge: code={0}, msg={1}", code, msg));

        // error: not initialized
        if (code == -10)
        {
            log("not inited");
        }
        // error: not logined
        else if (code == -11)
        {
            log("not logined");
        }
        // user closed the UI
        else if (code == -701)
        {
            log("user closed the user center UI, backed to game UI");
        }
        else
        {
            log(string.Format("unknown error: code={0}, msg={1}", code, msg));
        }
    }

    private void OnEnterUI(int code, string msg)
    {
        log(string.Format("UCCallbackMessage - OnEnterUI: code={0}, msg={1}", code, msg));
    }

    private void OnIsUCVipResult(int code, bool isUCVip)
    {
        log(string.Format("UCCallbackMessage - OnIsUCVipResult: code={0}, isUCVip={1}", code, isUCVip));

        // A success takes no action beyond the log above. A failure only logs.
        if (code == UCGameSdkStatusCode.SUCCESS)
        {

        }
        else
        {
            //获取是否为UC VIP用户失败
            log(string.Format("failed get whether or not current user is a UC VIP member: code={0}", code));
        }
    }

    private void OnGetUCVipInfoResult(int code, JSONObject jsonUCVipInfo)
    {
        log(string.Format("UCCallbackMessage - OnGetUCVipInfoResult: code={0}, data={1}", code, jsonUCVipInfo.ToString()));

        if (code == UCGameSdkStatusCode.SUCCESS)
        {
            // UC会员信息
            int status = _jsGetInt(jsonUCVipInfo, "status");
            int grade = _jsGetInt(jsonUCVipInfo, "grade");
            string validFrom = _jsGetString(jsonUCVipInfo, "validFrom");
            string validTo = _jsGetString(jsonUCVipInfo, "validTo");

            log(string.Format("status={0}, grade={1}, validFrom={2}, validTo={3}", status, grade, validFrom, validTo));
        }
        else
        {
            log(string.Format("failed get current user's UC VIP member info: code={0}", code));
        }
    }

    void log(string msg)
    {
        // Output uses MonoBehaviour.print and appears only after EnableDebug has run.
        if (m_bEnableDebug)
        {
            MonoBehaviour.print("UCMediator : " + msg);
        }
    }


    public void QueryProduct(string prodcutID)
    {
        // The ID is only logged. Invoke finds FalseQuery by its string name after 2 seconds, so
        // renaming that method breaks this call without a compile error.
        Debug.Log("HamiMarket QueryProduct : prodcutID = " + prodcutID);
        Invoke("FalseQuery", 2);
    }

    public void QueryProduct(List<string> lstProductID)
    {
        foreach (string temp in lstProductID)
        {
            // Each ID yields one "id:-1:元" string, for example "gem01:-1:元", sent through
            // AndQueryCallback_Single.
            string result = string.Format("{0}:{1}:{2}", temp, "-1", "元");

            if (AndQueryCallback_Single != null)
                AndQueryCallback_Single(ThisPayment, result);
        }
    }

    void FalseQuery()
    {
        // Reports the query through AndQueryCallback with an empty result string.
        if (AndQueryCallback != null)
            AndQueryCallback(ThisPayment, string.Empty);
    }

    public void OnApplicationQuit()
    {
        // Calls Exit, which removes the float button and exits the SDK.
        Exit();
    }
}
