/*
 * Wraps the game's server requests. Most request methods build a typed WebMsg, send it with
 * _SendMsg, and handle the reply in a private handler or an inline lambda. _SendMsg gives the
 * message a new GUID and stores its callback. _ProcessReceiveMsg then turns the raw WebService
 * result back into that message and sets its ErrorCode. On ErrorCode.OK, handlers first copy
 * server values into GameApp.Instance.SelfData, ActivityData or CommonData, and only then notify
 * anyone, so listeners and callbacks already see the updated state. On any other code, the message
 * goes to the caller when HandleErrorByCallback is set; otherwise HandleErrors shows a dialog and
 * the caller is not told.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Game;

/// <summary>
/// Owns one WebAPI and one MsgListener for its whole lifetime. Callers reach the live handler
/// through Instance, which reads GameApp.Instance.MsgHandler instead of a static field, so building
/// a second MessageHandler does not change what Instance returns.
/// </summary>
public class MessageHandler
{
    /// <summary>
    /// Hook that HandleErrors uses to show a dialog. It receives the filled UIMessageBoxInfo plus
    /// any number of button actions. HandleErrors passes the actions in the same order as it fills
    /// okString and then cancelBtnstring, and it ignores the UIMessageBox that is returned.
    /// </summary>
    public delegate UIMessageBox ErrorDialogDelegate(UIMessageBoxInfo info, params Action[] callbacks);

    private WebAPI _WebAPI;
    /// <summary>
    /// Shared event sink for handlers that take no per-call callback. Such handlers invoke one of
    /// its events with the processed message on success and, when HandleErrorByCallback is true,
    /// also on failure, so a subscriber must check ErrorCode before reading the response fields.
    /// </summary>
    private MsgListener _Listener = new MsgListener();
    private long _SerialCount;

    /// <summary>
    /// Replaces the field's initial MsgListener with a fresh one, then creates the WebAPI and
    /// initializes it with url. SendMsg and every retry go through _WebAPI, so this must complete
    /// before any request is made.
    /// </summary>
    public MessageHandler(string url)
    {
        _Listener = new MsgListener();
        _WebAPI = new WebAPI();
        _WebAPI.Initialize(url);
    }
    /// <summary>
    /// Resolves through the running GameApp on each read, so it yields whatever handler GameApp
    /// currently holds, not necessarily this object.
    /// </summary>
    public static MessageHandler Instance
    {
        get { return GameApp.Instance.MsgHandler; }
    }
    public MsgListener Listener
    {
        get { return _Listener; }
    }
    /// <summary>
    /// Pass-through to the wrapped WebAPI; the value is stored there, not on this class, so setting
    /// it here and setting it on the WebAPI are the same thing.
    /// </summary>
    public WebAPI.ConnectionAction ShowConnectingDialog
    {
        get { return _WebAPI.ShowConnectingDialog; }
        set { _WebAPI.ShowConnectingDialog = value; }
    }
    public WebAPI.ConnectionAction HideConnectingDialog
    {
        get { return _WebAPI.HideConnectingDialog; }
        set { _WebAPI.HideConnectingDialog = value; }
    }
    /// <summary>
    /// Read when each response is handled, not when the request is sent, so toggling it while a
    /// request is in flight changes how that reply is treated. When true, failed messages reach the
    /// listener event or callback with their ErrorCode set and no dialog appears. When false,
    /// HandleErrors runs instead and the caller receives nothing for that request.
    /// </summary>
    public bool HandleErrorByCallback;
    /// <summary>
    /// If this is left null, HandleErrors still builds the dialog info but shows nothing, so the
    /// error is dropped: no retry, no return to login, and no notification to the caller.
    /// </summary>
    private ErrorDialogDelegate _ShowErrorDialog;
    public ErrorDialogDelegate ShowErrorDialog
    {
        get { return _ShowErrorDialog; }
        set { _ShowErrorDialog = value; }
    }
    /// <summary>
    /// Forwarded to the wrapped WebAPI, which was first set up from the constructor's url; this
    /// class keeps no copy of its own.
    /// </summary>
    public string BaseURL
    {
        get { return _WebAPI.BaseURL; }
        set { _WebAPI.BaseURL = value; }
    }

    /// <summary>
    /// Sends whatever the message already carries through WebAPI.RequestWithUI. Unlike _SendMsg, it
    /// sets no GUID and does not store the callback on msg. The retry action in HandleErrors calls
    /// this directly, so a retried message keeps its first GUID and its first callback.
    /// </summary>
    public void SendMsg(WebMsg msg, Action<WebService.CWebServiceResult> callback, params object[] paramList)
    {
        _WebAPI.RequestWithUI(msg, callback, paramList);
    }
    /// <summary>
    /// Every request method except Logout goes through here. It stamps a new GUID, keeps the
    /// callback on the message so HandleErrors can resend it later, and passes msg as the single
    /// extra parameter. Handlers read the message back from rslt.userData[0], so msg must stay the
    /// first and only trailing argument.
    /// </summary>
    private void _SendMsg(WebMsg msg, Action<WebService.CWebServiceResult> callback)
    {
        msg.GUID = Guid.NewGuid().ToString();
        msg.Callback = callback;

        SendMsg(msg, msg.Callback, msg);
    }
    /// <summary>
    /// Converts a raw result into the typed message. On a transport error it only sets
    /// ErrorCode.Network and reads no body. Otherwise it fills the message from the payload and
    /// takes ErrorCode from the "errorcode" field. Callers downcast the returned WebMsg with as to
    /// their concrete type.
    /// </summary>
    private WebMsg _ProcessReceiveMsg(WebService.CWebServiceResult rslt)
    {
        // The message comes from the result's first user-data slot, which _SendMsg filled with the
        // request message.
        WebMsg receivedMsg = rslt.userData[0] as WebMsg;

        if (rslt.IsError)
        {
            // No payload is read on this path, so the response fields keep the values they had
            // when the request was sent. Handlers only trust those fields after checking for
            // ErrorCode.OK.
            receivedMsg.ErrorCode = ErrorCode.Network;
        }
        else
        {
            // The message type picks the decoder. UseJsonValue messages read the parsed jsonValue
            // through Read. All others are fed through a GUtJsSerializeRead over jsonObject via
            // their own Serialize. Both paths treat a missing "errorcode" as 0.
            if (receivedMsg.UseJsonValue)
            {
                receivedMsg.Read(rslt.jsonValue);
                int code = rslt.jsonValue.Get<int>("errorcode", 0);
                // The integer is cast with no range check, so a server code that has no named
                // ErrorCode member still flows through; HandleErrors then matches none of its
                // branches and shows nothing.
                receivedMsg.ErrorCode = (ErrorCode)code;
            }
            else
            {
                GLib.GUtJsSerializeRead jsSerializer = new GLib.GUtJsSerializeRead(rslt.jsonObject);
                receivedMsg.Serialize(jsSerializer);
                int code = 0;
                // code starts at 0, so if the reader finds no "errorcode" key the message ends up
                // with the enum value for 0.
                jsSerializer.Serialize("errorcode", ref code);
                receivedMsg.ErrorCode = (ErrorCode)code;
            }
        }

        Console.Write("...\n");

        return receivedMsg;
    }

    /// <summary>
    /// The Conditional attribute makes the compiler drop call sites unless UNITY_EDITOR is defined,
    /// so calls to this method vanish from player builds.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void TestErrorDialog()
    {
    }

    /// <summary>
    /// Shows one dialog per recognised failure kind. Logical, Unknown and Network offer a retry
    /// plus a return to login. Session and DataVersion only return to login. Version opens the app
    /// page and then returns to login. OK returns at once, and any other code falls through with no
    /// dialog.
    /// </summary>
    private void HandleErrors(WebMsg msg)
    {
        ErrorCode code = msg.ErrorCode;
        // Built before the OK check so both retry branches can share it. It resends this exact
        // message object through SendMsg, so the reply returns to the original handler and the
        // GUID is not renewed. For example, a GetStamina request that fails with Network, once
        // retried, comes back into _GetStamina with the same GetStaminaMsg.
        Action retryAction = delegate() { SendMsg(msg, msg.Callback, msg); };
        if (code == ErrorCode.OK)
        {
            return;
        }
        if (code == ErrorCode.Session)
        {
            // Each dialog gets a fresh UIMessageBoxInfo, so no text or pivot carries over from one
            // error to the next.
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            // The texts are looked up by numeric id in the translated string table at the moment
            // the dialog is built.
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = CommonData.Instance.TranslatedString(5000073);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            if (ShowErrorDialog != null)
            {
                // A single action is passed, so the dialog's only button leads back to login;
                // there is no way to retry a Session error from here.
                ShowErrorDialog.Invoke(info, GameApp.Instance.BackToLogin);
            }
        }
        else if (code == ErrorCode.Logical || code == ErrorCode.Unknown)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = CommonData.Instance.TranslatedString(5000075);
            info.okString = CommonData.Instance.TranslatedString(5000024);
            // A second label is filled here because two actions follow: retryAction first, then
            // BackToLogin.
            info.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);

            if (ShowErrorDialog != null)
            {
                // Both actions close over the failed message, so the retry resends it unchanged.
                ShowErrorDialog.Invoke(info, retryAction, GameApp.Instance.BackToLogin);
            }
        }
        else if (code == ErrorCode.Version)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            // The Version and DataVersion dialogs take their text from TranslatedLocalString, a
            // different lookup from the TranslatedString used by the other branches.
            info.title = CommonData.Instance.TranslatedLocalString(14);
            info.infomation = CommonData.Instance.TranslatedLocalString(15);
            info.okString = CommonData.Instance.TranslatedLocalString(16);

            if (ShowErrorDialog != null)
            {
                // Passes a combined action, so one button both opens the app page and returns to
                // login.
                ShowErrorDialog.Invoke(info, ShowAppPageAndBackToLogin);
            }
        }
        else if (code == ErrorCode.DataVersion)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedLocalString(14);
            info.infomation = CommonData.Instance.TranslatedLocalString(34);
            // DataVersion offers no retry, only the single action passed below.
            info.okString = CommonData.Instance.TranslatedLocalString(9);

            if (ShowErrorDialog != null)
            {
                ShowErrorDialog.Invoke(info, GameApp.Instance.BackToLogin);
            }
        }
        else if (code == ErrorCode.Network)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = CommonData.Instance.TranslatedString(5000076);
            // Only the Network dialog sets infoPivot; every other dialog keeps the
            // UIMessageBoxInfo default.
            info.infoPivot = UIWidget.Pivot.Left;
            info.okString = CommonData.Instance.TranslatedString(5000024);
            info.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);

            if (ShowErrorDialog != null)
            {
                ShowErrorDialog.Invoke(info, retryAction, GameApp.Instance.BackToLogin);
            }
        }
    }


    /// <summary>
    /// Runs its two steps in order: ShowAppPage first, then BackToLogin.
    /// </summary>
    private void ShowAppPageAndBackToLogin()
    {
        GameApp.Instance.ShowAppPage();
        GameApp.Instance.BackToLogin();
    }

    /// <summary>
    /// Bypasses _SendMsg and the WebAPI: it calls WebService.CWebService.Request directly with a
    /// fresh GUID, an empty body and a null callback. No reply is processed and HandleErrors never
    /// runs. Cookies are cleared as soon as the Request call returns.
    /// </summary>
    public void Logout()
    {
        WebService.CWebService.Request("login/logout", Guid.NewGuid().ToString(), string.Empty, null);
        CWebCommon.ClearCookies();
    }

    /// <summary>
    /// detail is forwarded unchanged. The reply arrives through _GetPlayerResponse and is announced
    /// on OnPlayerEnter.
    /// </summary>
    public void GetPlayer(int detail)
    {
        GetPlayerMsg msg = new GetPlayerMsg();
        msg.detail = detail;
        _SendMsg(msg, this._GetPlayerResponse);
    }
    /// <summary>
    /// Handles both an existing and a missing player record. OnPlayerEnter fires on success either
    /// way, so subscribers must check m_Exists to tell a loaded profile from a bare account.
    /// </summary>
    private void _GetPlayerResponse(WebService.CWebServiceResult rslt)
    {
        GetPlayerMsg msg = _ProcessReceiveMsg(rslt) as GetPlayerMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            if (msg.m_Exists == true)
            {
                // Full profile load: SerializeFromJson with SerializeType.Detail fills SelfData
                // from m_Data.
                GameApp.Instance.SelfData.SerializeFromJson(msg.m_Data, Data.SerializeType.Detail);
            }
            else
            {
                // No player exists yet, so only the account id is stored; the rest of SelfData is
                // left as it was.
                GameApp.Instance.SelfData.Account = msg.m_ID;
            }
            _Listener.OnPlayerEnter.Invoke(msg);
        }
        else
        {
            // The same OnPlayerEnter event carries failures when HandleErrorByCallback is set,
            // with ErrorCode distinguishing them.
            if (this.HandleErrorByCallback)
            {
                _Listener.OnPlayerEnter.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }


    /// <summary>
    /// The three arguments are copied onto the message as given. The outcome is reported on
    /// OnPlayerEnter through GetPlayer on success, or on OnCreatePlayerResult on failure.
    /// </summary>
    public void CreatePlayer(string name, int type, string initType)
    {
        CreatePlayerMsg msg = new CreatePlayerMsg();
        msg.m_Username = name;
        msg.m_Type = type;
        msg.m_InitType = initType;
        _SendMsg(msg, this._CreatePlayerResponse);
    }
    /// <summary>
    /// Success never fires OnCreatePlayerResult. It chains straight into GetPlayer(0), which loads
    /// SelfData and then fires OnPlayerEnter.
    /// </summary>
    private void _CreatePlayerResponse(WebService.CWebServiceResult rslt)
    {
        CreatePlayerMsg msg = _ProcessReceiveMsg(rslt) as CreatePlayerMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            GetPlayer(0);
        }
        else
        {
            // Failures always go to OnCreatePlayerResult, whatever HandleErrorByCallback says, so
            // HandleErrors never shows a dialog for this request.
            _Listener.OnCreatePlayerResult.Invoke(msg);
        }
    }

    public void GetStamina()
    {
        GetStaminaMsg msg = new GetStaminaMsg();
        _SendMsg(msg, this._GetStamina);
    }

    /// <summary>
    /// Leaves SelfData untouched on success; the stamina values reach subscribers only through the
    /// OnGetStamina event.
    /// </summary>
    private void _GetStamina(WebService.CWebServiceResult rslt)
    {
        GetStaminaMsg msg = _ProcessReceiveMsg(rslt) as GetStaminaMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnGetStamina.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnGetStamina.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Sends the given id and token and reports to the caller's callback. On success no local state
    /// changes; only the callback sees the reply.
    /// </summary>
    public void BindFbUser(string userId, string accessToken, Action<WebMsg> callback)
    {
        BindFbUserMsg msg = new BindFbUserMsg();
        msg.userId = userId;
        msg.accessToken = accessToken;
        _SendMsg(msg, rslt =>
        {
            BindFbUserMsg msg2 = _ProcessReceiveMsg(rslt) as BindFbUserMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Checks a name with the server; SelfData is never touched, and the outcome is carried on the
    /// message passed to the callback.
    /// </summary>
    public void ValidateName(string username, Action<WebMsg> callback)
    {
        ValidateNameMsg msg = new ValidateNameMsg();
        msg.m_Username = username;
        _SendMsg(msg, rslt =>
        {
            ValidateNameMsg msg2 = _ProcessReceiveMsg(rslt) as ValidateNameMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Merges the returned reikis into SelfData through AddReikis before the callback runs, so the
    /// callback already sees them.
    /// </summary>
    public void GetCardReiki(Action<WebMsg> callback)
    {
        GetCardReikiMsg msg = new GetCardReikiMsg();
        _SendMsg(msg, rslt =>
        {
            GetCardReikiMsg msg2 = _ProcessReceiveMsg(rslt) as GetCardReikiMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.AddReikis(msg2.m_CardReiki);
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// A reply with ErrorCode.OK can still refuse the request. Stamina and package time are updated
    /// only when m_Result is 0, yet the callback runs for every OK reply, so it must inspect
    /// m_Result itself.
    /// </summary>
    public void GetStaminaPackage(Action<WebMsg> callback)
    {
        GetStaminaPackageMsg msg = new GetStaminaPackageMsg();
        _SendMsg(msg, rslt =>
        {
            GetStaminaPackageMsg msg2 = _ProcessReceiveMsg(rslt) as GetStaminaPackageMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                if (msg2.m_Result == 0)
                {
                    GameApp.Instance.SelfData.StaminaPackageTime = msg2.m_PackageTime;
                    // SetStamina takes the value together with its timestamp, so both come from
                    // the same reply.
                    GameApp.Instance.SelfData.SetStamina(msg2.m_Stamina, msg2.m_StaminaTime);
                }

                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Passes the album's card list to SelfData.AddCards before calling back.
    /// </summary>
    public void GetCardAlbum(Action<WebMsg> callback)
    {
        GetCardAlbumMsg msg = new GetCardAlbumMsg();
        _SendMsg(msg, rslt =>
        {
            GetCardAlbumMsg msg2 = _ProcessReceiveMsg(rslt) as GetCardAlbumMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.AddCards(msg2.m_CardList);
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Replaces SelfData.AllCardGroupList wholesale with the server list instead of merging into
    /// it.
    /// </summary>
    public void GetCardGroup(Action<WebMsg> callback)
    {
        GetCardGroupMsg msg = new GetCardGroupMsg();
        _SendMsg(msg, rslt =>
        {
            GetCardGroupMsg msg2 = _ProcessReceiveMsg(rslt) as GetCardGroupMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.AllCardGroupList = msg2.m_CardGroupList;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Replaces SelfData.CardRecords with the returned records.
    /// </summary>
    public void GetCardRecords(Action<WebMsg> callback)
    {
        GetCardRecordsMsg msg = new GetCardRecordsMsg();
        _SendMsg(msg, rslt =>
        {
            GetCardRecordsMsg msg2 = _ProcessReceiveMsg(rslt) as GetCardRecordsMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.CardRecords = msg2.m_Records;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Returns true as soon as the request is handed to _SendMsg, without waiting for the reply;
    /// the real result arrives on OnFormCardGroup. This overload sends a flat card-id list for one
    /// group.
    /// </summary>
    public bool FormCardGroup(int groupID, List<string> cardIDs)
    {
        FormCardGroupMsg msg = new FormCardGroupMsg();
        msg.m_GroupID = groupID;
        msg.m_CardIDs = cardIDs;
        _SendMsg(msg, this._OnFormCardGroup);
        return true;
    }

    /// <summary>
    /// Same request, but carries per-key card lists in m_GroupData instead of m_CardIDs. It shares
    /// _OnFormCardGroup and returns true right away, like the other overload.
    /// </summary>
    public bool FormCardGroup(int groupID, Dictionary<int, List<string>> groupData)
    {
        FormCardGroupMsg msg = new FormCardGroupMsg();
        msg.m_GroupID = groupID;
        msg.m_GroupData = groupData;
        _SendMsg(msg, this._OnFormCardGroup);
        return true;
    }


    /// <summary>
    /// Makes no local change on success; group lists are only refreshed through GetCardGroup.
    /// </summary>
    private void _OnFormCardGroup(WebService.CWebServiceResult rslt)
    {
        FormCardGroupMsg msg = _ProcessReceiveMsg(rslt) as FormCardGroupMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnFormCardGroup.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnFormCardGroup.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    public void SellCard(List<string> cardIDs)
    {
        SellCardMsg msg = new SellCardMsg();
        msg.m_CardIDs = cardIDs;
        _SendMsg(msg, this._OnSellCard);
    }

    /// <summary>
    /// Applies a sale to local state in a fixed order: drop the sold cards, add the silver coin and
    /// spirit power from the reply, then drop those cards' reikis. The ids come from the message
    /// after the response has been read into it.
    /// </summary>
    private void _OnSellCard(WebService.CWebServiceResult rslt)
    {
        SellCardMsg msg = _ProcessReceiveMsg(rslt) as SellCardMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            GameApp.Instance.SelfData.RemoveCards(msg.m_CardIDs);
            // These are additions, so the reply's m_Coin and m_SpiritPower are amounts gained, not
            // new totals. For example, SilverCoin 1000 with m_Coin 200 becomes 1200.
            GameApp.Instance.SelfData.SilverCoin += msg.m_Coin;
            GameApp.Instance.SelfData.SpiritPower += msg.m_SpiritPower;
            GameApp.Instance.SelfData.RemoveCardReikis(msg.m_CardIDs);
            _Listener.OnSellCard.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnSellCard.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// useGoldCoin is sent as the text "GoldCoin" or "SilverCoin" in m_Type, not as a bool.
    /// </summary>
    public void FeedCard(string targetCardID, List<string> cardIDs, bool useGoldCoin)
    {
        FeedCardMsg msg = new FeedCardMsg();
        msg.m_TargetCardID = targetCardID;
        msg.m_FeedCardIDs = cardIDs;
        msg.m_Type = useGoldCoin ? "GoldCoin" : "SilverCoin";

        _SendMsg(msg, this._OnFeedCard);
    }

    /// <summary>
    /// Consumes the fed cards and stores the returned target card, then deducts both fees. Each fee
    /// is subtracted whichever currency was chosen, so the reply's other fee decides whether the
    /// second balance moves.
    /// </summary>
    private void _OnFeedCard(WebService.CWebServiceResult rslt)
    {
        FeedCardMsg msg = _ProcessReceiveMsg(rslt) as FeedCardMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            GameApp.Instance.SelfData.RemoveCards(msg.m_FeedCardIDs);
            GameApp.Instance.SelfData.AddCard(msg.m_TargetCard);
            // Fees are deductions from the local balance. For example, GoldCoin 300 with m_GoldFee
            // 0 stays 300, and SilverCoin 500 with m_SilverFee 120 becomes 380.
            GameApp.Instance.SelfData.SilverCoin -= msg.m_SilverFee;
            GameApp.Instance.SelfData.GoldCoin -= msg.m_GoldFee;
            GameApp.Instance.SelfData.RemoveCardReikis(msg.m_FeedCardIDs);
            _Listener.OnFeedCard.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnFeedCard.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Sends the card, its materials, the target rank info id and the currency flag; the reply is
    /// applied in _OnCardRankup.
    /// </summary>
    public void CardRankup(string targetCardID, List<string> cardIDs, int nextRankInfoID, bool useGoldCoin)
    {
        CardRankupMsg msg = new CardRankupMsg();
        msg.m_RankupCardID = targetCardID;
        msg.m_NextRankInfoID = nextRankInfoID;
        msg.m_MaterialIDs = cardIDs;
        msg.m_UseGoldCoin = useGoldCoin;
        _SendMsg(msg, this._OnCardRankup);
    }

    /// <summary>
    /// The ranked-up card is replaced with the server copy, fees are deducted, the reply's reikis
    /// are merged, and the materials' reikis are dropped, all before OnCardRankup fires.
    /// </summary>
    private void _OnCardRankup(WebService.CWebServiceResult rslt)
    {
        CardRankupMsg msg = _ProcessReceiveMsg(rslt) as CardRankupMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            GameApp.Instance.SelfData.RemoveCards(msg.m_MaterialIDs);
            //target card may have been removed because of material, so need remove it here
            GameApp.Instance.SelfData.RemoveCard(msg.m_RankupCard.ID);
            GameApp.Instance.SelfData.AddCard(msg.m_RankupCard);
            GameApp.Instance.SelfData.SilverCoin -= msg.m_SilverFee;
            GameApp.Instance.SelfData.GoldCoin -= msg.m_GoldFee;
            // New reikis are added before the materials' reikis are removed.
            GameApp.Instance.SelfData.AddReikis(msg.m_Reikies);
            GameApp.Instance.SelfData.RemoveCardReikis(msg.m_MaterialIDs);
            _Listener.OnCardRankup.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnCardRankup.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Sends the card ids whose new-card state should be cleared; no local data is changed and no
    /// listener event exists for the reply.
    /// </summary>
    public void RemoveNewCardState(List<string> cardsID)
    {
        RemoveNewCardState msg = new RemoveNewCardState();
        msg.m_CardIDs = cardsID;
        _SendMsg(msg, this._OnRemoveNewCardState);
    }

    /// <summary>
    /// On success nothing happens. On failure with HandleErrorByCallback set, the error is dropped
    /// with no notification. Only when that flag is false does HandleErrors show a dialog.
    /// </summary>
    private void _OnRemoveNewCardState(WebService.CWebServiceResult rslt)
    {
        RemoveNewCardState msg = _ProcessReceiveMsg(rslt) as RemoveNewCardState;

        if (msg.ErrorCode == ErrorCode.OK)
        {
        }
        else
        {
            if (!this.HandleErrorByCallback)
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// The enum is sent as its integer value; _OnBuyGacha compares it back against the same
    /// GachaType members.
    /// </summary>
    public void BuyGacha(GachaType type, int num)
    {
        BuyGachaMsg msg = new BuyGachaMsg();
        msg.m_GachaType = (int)type;
        msg.m_Num = num;
        _SendMsg(msg, this._OnBuyGacha);
    }

    /// <summary>
    /// Adds the drawn cards and their reikis, then charges the matching currency based on the gacha
    /// type in the message.
    /// </summary>
    private void _OnBuyGacha(WebService.CWebServiceResult rslt)
    {
        BuyGachaMsg msg = _ProcessReceiveMsg(rslt) as BuyGachaMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            GameApp.Instance.SelfData.AddCards(msg.m_CardList);
            GameApp.Instance.SelfData.AddReikis(msg.m_Reikis);
            // Friendship charges FriendshipValue, Normal and Activity charge GoldCoin, Honor
            // charges HonorValue. For example, a Friendship draw with m_Charge 200 lowers
            // FriendshipValue by 200.
            if (msg.m_GachaType == (int)GachaType.Friendship)
            {
                GameApp.Instance.SelfData.FriendshipValue -= msg.m_Charge;
            }
            else if (msg.m_GachaType == (int)GachaType.Normal || msg.m_GachaType == (int)GachaType.Activity)
            {
                GameApp.Instance.SelfData.GoldCoin -= msg.m_Charge;
            }
            else if (msg.m_GachaType == (int)GachaType.Honor)
            {
                GameApp.Instance.SelfData.HonorValue -= msg.m_Charge;
            }
            else
            {
                // Every other gacha type lands here: it pays in GoldCoin and also sets
                // NewbieGachaRecord, so the newbie draw counts as used locally without asking the
                // server again.
                GameApp.Instance.SelfData.GoldCoin -= msg.m_Charge;
                GameApp.Instance.SelfData.NewbieGachaRecord = true;
            }
            _Listener.OnBuyGacha.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnBuyGacha.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Copies the server's m_HasData flag into SelfData.NewbieGachaRecord; _OnBuyGacha can later
    /// set the same flag locally.
    /// </summary>
    public void GetNewbieGachaRecord(Action<WebMsg> callback)
    {
        NewbieGachaRecord msg = new NewbieGachaRecord();
        _SendMsg(msg, rslt =>
        {
            NewbieGachaRecord msg2 = _ProcessReceiveMsg(rslt) as NewbieGachaRecord;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.NewbieGachaRecord = msg2.m_HasData;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    public void SurpassCard(string targetCardID, string materialID)
    {
        SurpassCardMsg msg = new SurpassCardMsg();
        msg.m_TargetCardID = targetCardID;
        msg.m_MaterialID = materialID;
        _SendMsg(msg, this._OnSurpassCard);
    }

    /// <summary>
    /// Consumes a single material card: it is wrapped in a one-item list because RemoveCards and
    /// RemoveCardReikis take lists. Only the silver fee is deducted on this path.
    /// </summary>
    private void _OnSurpassCard(WebService.CWebServiceResult rslt)
    {
        SurpassCardMsg msg = _ProcessReceiveMsg(rslt) as SurpassCardMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            GameApp.Instance.SelfData.RemoveCards(new List<string> { msg.m_MaterialID });
            GameApp.Instance.SelfData.AddCard(msg.m_TargetCard);
            GameApp.Instance.SelfData.SilverCoin -= msg.m_SilverFee;
            GameApp.Instance.SelfData.RemoveCardReikis(new List<string> { msg.m_MaterialID });
            _Listener.OnSurpassCard.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnSurpassCard.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// cardIDs and valueable are parallel lists: entry i of valueable applies to entry i of
    /// cardIDs.
    /// </summary>
    public void LockCard(List<string> cardIDs, List<bool> valueable)
    {
        LockCardMsg msg = new LockCardMsg();
        msg.m_CardIDList = cardIDs;
        msg.m_CardValueList = valueable;
        _SendMsg(msg, this._OnLockCard);
    }

    /// <summary>
    /// Applies the lock flags by index. The value list must be at least as long as the id list. Ids
    /// that are not in CardAlbum are skipped silently. For example, ids [a, b] with values [true,
    /// false], where only b is held locally, leave a untouched and set b's Valuable to false.
    /// </summary>
    private void _OnLockCard(WebService.CWebServiceResult rslt)
    {
        LockCardMsg msg = _ProcessReceiveMsg(rslt) as LockCardMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            for (int i = 0; i < msg.m_CardIDList.Count; i++)
            {
                if (GameApp.Instance.SelfData.CardAlbum.ContainsKey(msg.m_CardIDList[i]))
                {
                    GameApp.Instance.SelfData.CardAlbum[msg.m_CardIDList[i]].Valuable = msg.m_CardValueList[i];
                }
            }
            _Listener.OnLockCard.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnLockCard.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Sends the card, the reiki slot index and the level increase; the reply is applied inside the
    /// lambda below.
    /// </summary>
    public void UpgradeReiki(string cardID, int index, int upLevel, Action<WebMsg> callback)
    {
        UpgradeReikiMsg msg = new UpgradeReikiMsg();
        msg.m_CardID = cardID;
        msg.m_Index = index;
        msg.m_Uplevel = upLevel;
         _SendMsg(msg, rslt =>
        {
            UpgradeReikiMsg msg2 = _ProcessReceiveMsg(rslt) as UpgradeReikiMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                // The single returned reiki is merged through AddReikis, and the player attributes
                // are refreshed with SerializeType.Attribute, which covers currency changes caused
                // by the upgrade.
                GameApp.Instance.SelfData.AddReikis(new List<Reiki>{ msg2.m_Reiki });
                GameApp.Instance.SelfData.SerializeFromJson(msg2.m_PlayerData, Data.SerializeType.Attribute);
                callback(msg);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg);
                }
                else
                {
                    HandleErrors(msg);
                }
            }
        });
    }

    /// <summary>
    /// Sends the card and slot index; on success gold is reduced by m_Gold and the loot timestamp
    /// is stored.
    /// </summary>
    public void LootReiki(string cardID, int index, Action<WebMsg> callback)
    {
        LootReikiMsg msg = new LootReikiMsg();
        msg.m_CardID = cardID;
        msg.m_Index = index;
        _SendMsg(msg, rslt =>
        {
            LootReikiMsg msg2 = _ProcessReceiveMsg(rslt) as LootReikiMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.GoldCoin -= msg2.m_Gold;
                GameApp.Instance.SelfData.ReikiLootTime = msg2.m_ReikiLootTime;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Sends the card, slot index and chooseNew flag; the reiki returned by the server is merged
    /// into SelfData.
    /// </summary>
    public void ReikiChoose(string cardID, int index, bool chooseNew, Action<WebMsg> callback)
    {
        ReikiChooseMsg msg = new ReikiChooseMsg();
        msg.m_CardID = cardID;
        msg.m_Index = index;
        msg.m_ChooseNew = chooseNew;
        _SendMsg(msg, rslt =>
        {
            ReikiChooseMsg msg2 = _ProcessReceiveMsg(rslt) as ReikiChooseMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.AddReikis(new List<Reiki> { msg2.m_Reiki });
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Records the local Unity time of the fetch, then merges each mail into the Inbox keyed by
    /// MailID. Mails that are held locally but absent from the reply are kept.
    /// </summary>
    public void GetPersonalInbox(Action<WebMsg> callback)
    {
        GetPersonalInboxMsg msg = new GetPersonalInboxMsg();
        _SendMsg(msg, rslt =>
        {
            GetPersonalInboxMsg msg2 = _ProcessReceiveMsg(rslt) as GetPersonalInboxMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                // UnityEngine.Time.time is seconds since the game started, not a server timestamp.
                GameApp.Instance.SelfData.MailLastGotTime = UnityEngine.Time.time;
                Dictionary<int, Mail> inbox = GameApp.Instance.SelfData.Inbox;
                foreach (Mail i in msg2.m_List)
                {
                    // Each mail's text is prepared before it is stored, so entries in the Inbox
                    // are display-ready.
                    i.UpdateText();
                    //when same mail is received, old one will be replaced
                    inbox[i.MailID] = i;
                }
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Stamps the server's read time onto the cached mail. If the mail is not in the Inbox, nothing
    /// changes locally but the callback still runs.
    /// </summary>
    public void ReadMail(int mailID, Action<WebMsg> callback)
    {
        ReadMailMsg msg = new ReadMailMsg();
        msg.m_MailID = mailID;
        _SendMsg(msg, rslt =>
        {
            ReadMailMsg msg2 = _ProcessReceiveMsg(rslt) as ReadMailMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                Mail mail = null;
                if (GameApp.Instance.SelfData.Inbox.TryGetValue(msg2.m_MailID, out mail))
                {
                    mail.m_ReadTime = msg2.m_Time;
                }
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Removes the mail from the local Inbox on success; Dictionary.Remove just returns false when
    /// the id is absent.
    /// </summary>
    public void DeleteMail(int mailID, Action<WebMsg> callback)
    {
        DeleteMailMsg msg = new DeleteMailMsg();
        msg.m_MailID = mailID;
        _SendMsg(msg, rslt =>
        {
            DeleteMailMsg msg2 = _ProcessReceiveMsg(rslt) as DeleteMailMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.Inbox.Remove(msg2.m_MailID);
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Claims a mail attachment. The amount credited comes from the locally cached mail, not from
    /// the reply, so the mail must already be in the Inbox for any currency to be added.
    /// </summary>
    public void GetAttachment(int mailID, Action<WebMsg> callback)
    {
        GetAttachmentMsg msg = new GetAttachmentMsg();
        msg.m_MailID = mailID;
        _SendMsg(msg, rslt =>
        {
            GetAttachmentMsg msg2 = _ProcessReceiveMsg(rslt) as GetAttachmentMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                Mail mail = null;
                PlayerData selfData = GameApp.Instance.SelfData;
                bool found = selfData.Inbox.TryGetValue(msg2.m_MailID, out mail);
                // Credits only when the server reports GotSuccess and the mail is held locally.
                // The attachment kind picks the field. For example, a GoldCoin attachment with
                // m_Amount 50 raises GoldCoin by 50.
                if (msg2.m_Result == AttachmentResult.GotSuccess && found)
                {
                    AttachmentKind type = (AttachmentKind)mail.m_Attachment.m_Type;
                    if (type == AttachmentKind.FriendshipValue)
                    {
                        selfData.FriendshipValue += mail.m_Attachment.m_Amount;
                    }
                    else if (type == AttachmentKind.GoldCoin)
                    {
                        selfData.GoldCoin += mail.m_Attachment.m_Amount;
                    }
                    else if (type == AttachmentKind.SilverCoin)
                    {
                        selfData.SilverCoin += mail.m_Attachment.m_Amount;
                    }
                    else if (type == AttachmentKind.Card && msg2.m_CardList != null)
                    {
                        selfData.AddCards(msg2.m_CardList);
                        selfData.AddReikis(msg2.m_CardReikis);
                    }
                    else if (type == AttachmentKind.HonorValue)
                    {
                        selfData.HonorValue += mail.m_Attachment.m_Amount;
                    }
                    else if (type == AttachmentKind.SpiritPower)
                    {
                        selfData.SpiritPower += mail.m_Attachment.m_Amount;
                    }
                }
                // Runs whenever the mail is found, even if m_Result was not GotSuccess, so the
                // mail is marked claimed and given the reply's read time in every such case.
                if (found)
                {
                    mail.AttachmentGot = true;
                    mail.m_ReadTime = msg2.m_ReadTime;
                }
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Sends a mail to the given receiver id and name; no local data changes on success.
    /// </summary>
    public void SendMail(int id, string name, string content, Action<WebMsg> callback)
    {
        SendMailMsg msg = new SendMailMsg();
        msg.m_ReceiverID = id;
        msg.m_ReceiverName = name;
        msg.m_Content = content;
        _SendMsg(msg, rslt =>
        {
            SendMailMsg msg2 = _ProcessReceiveMsg(rslt) as SendMailMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Stores the returned level as SelfData.LevelInstance; _OnEnterLevel writes the same field.
    /// </summary>
    public void GetInstance(Action<WebMsg> callback)
    {
        GetInstanceMsg msg = new GetInstanceMsg();
        _SendMsg(msg, rslt =>
        {
            GetInstanceMsg msg2 = _ProcessReceiveMsg(rslt) as GetInstanceMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.LevelInstance = msg2.m_Level;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Replaces SelfData.LevelRecords with the server's records.
    /// </summary>
    public void GetLevelRecord(Action<WebMsg> callback)
    {
        GetLevelRecordsMsg msg = new GetLevelRecordsMsg();
        _SendMsg(msg, rslt =>
        {
            GetLevelRecordsMsg msg2 = _ProcessReceiveMsg(rslt) as GetLevelRecordsMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.LevelRecords = msg2.m_Records;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Replaces SelfData.ActivityRecord with the server's records.
    /// </summary>
    public void GetActivityRecord(Action<WebMsg> callback)
    {
        GetActivityRecordsMsg msg = new GetActivityRecordsMsg();
        _SendMsg(msg, rslt =>
        {
            GetActivityRecordsMsg msg2 = _ProcessReceiveMsg(rslt) as GetActivityRecordsMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.ActivityRecord = msg2.m_Records;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Sends the level, the card group and the assistant, which goes out as m_HelperID; the result
    /// arrives on OnEnterLevel.
    /// </summary>
    public void EnterLevel(int levelID, int cardGroupID, string assistantID)
    {
        EnterLevelMsg msg = new EnterLevelMsg();
        msg.m_LevelID = levelID;
        msg.m_HelperID = assistantID;
        msg.m_CardGroupID = cardGroupID;
        _SendMsg(msg, this._OnEnterLevel);
    }

    /// <summary>
    /// On success, stores the stamina charged by the server with its update time, the running
    /// level, and the chosen card group, all before OnEnterLevel fires.
    /// </summary>
    private void _OnEnterLevel(WebService.CWebServiceResult rslt)
    {
        EnterLevelMsg msg = _ProcessReceiveMsg(rslt) as EnterLevelMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            GameApp.Instance.SelfData.SetStamina(msg.m_Stamina, msg.m_LastStaminaUpdateTime);
            GameApp.Instance.SelfData.LevelInstance = msg.m_Level;
            GameApp.Instance.SelfData.CurrentGroupID = msg.m_CardGroupID;
            _Listener.OnEnterLevel.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnEnterLevel.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    public void LeaveLevel(bool completed, List<List<int>> dropIndexList, int dropMoney, bool cheat)
    {
        LeaveLevelMsg msg = new LeaveLevelMsg();
        msg.m_Completed = completed;
        msg.m_DropIndexList = dropIndexList;
        msg.m_DropMoney = dropMoney;
        msg.m_Cheat = cheat;
        _SendMsg(msg, this._OnLeaveLevel);
    }

    /// <summary>
    /// Settles a finished level in a fixed order. Attributes come first from m_Attributes. Then the
    /// dropped cards, the level and activity records, and the reikis are added. The running level
    /// and the helper list are cleared at the end, after which OnLeaveLevel fires.
    /// </summary>
    private void _OnLeaveLevel(WebService.CWebServiceResult rslt)
    {
        LeaveLevelMsg msg = _ProcessReceiveMsg(rslt) as LeaveLevelMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            GameApp.Instance.SelfData.SerializeFromJson(msg.m_Attributes, Data.SerializeType.Attribute);
            GameApp.Instance.SelfData.AddCards(msg.m_CardList);
            GameApp.Instance.SelfData.SetLevelRecord(msg.m_LevelID, msg.m_Status);
            // LevelInstance is cleared and Helpers emptied here, so a later EnterLevel needs a
            // fresh GetHelperList.
            GameApp.Instance.SelfData.LevelInstance = null;
            GameApp.Instance.SelfData.Helpers.Clear();
            GameApp.Instance.SelfData.SetActivityRecord(msg.m_ActivityID, msg.m_LevelID, msg.m_PassTime);
            GameApp.Instance.SelfData.AddReikis(msg.m_Reikies);
            _Listener.OnLeaveLevel.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnLeaveLevel.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Sends the level, card group and helper; on success the attributes, cards and reikis are
    /// applied without touching LevelInstance or Helpers.
    /// </summary>
    public void QuickBattle(int levelID, int groupID, string helperID, Action<WebMsg> callBack)
    {
        QuickBattleMsg msg = new QuickBattleMsg();
        msg.m_LevelID = levelID;
        msg.m_CardGroupID = groupID;
        msg.m_helperID = helperID;
        _SendMsg(msg, rslt =>
        {
            QuickBattleMsg msg2 = _ProcessReceiveMsg(rslt) as QuickBattleMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.SerializeFromJson(msg2.m_Attributes, Data.SerializeType.Attribute);
                GameApp.Instance.SelfData.AddCards(msg2.m_CardList);
                GameApp.Instance.SelfData.AddReikis(msg2.m_Reikies);
                callBack(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callBack(msg2);
                }
                else
                {
                    HandleErrors(msg);
                }
            }
        });
    }

    /// <summary>
    /// Replaces Friends and Inviters only for the collections present in the reply; a missing
    /// collection leaves the local one as it was.
    /// </summary>
    public void GetContactList(Action<WebMsg> callback)
    {
        GetContactListMsg msg = new GetContactListMsg();
        _SendMsg(msg, rslt =>
        {
            GetContactListMsg msg2 = _ProcessReceiveMsg(rslt) as GetContactListMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                ContactCollection friend = msg2.ContactInfoListPack.FindCollection(ContactType.Friend);
                if (friend != null) GameApp.Instance.SelfData.Friends = friend;
                ContactCollection inviter = msg2.ContactInfoListPack.FindCollection(ContactType.Inviter);
                if (inviter != null) GameApp.Instance.SelfData.Inviters = inviter;

                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// The id goes out in Parameter with Type set to 0; the result arrives on OnSearchContactInfo.
    /// </summary>
    public void SearchContactInfo(string id)
    {
        GetContactInfoMsg msg = new GetContactInfoMsg();
        msg.Parameter = id;
        msg.Type = 0;
        _SendMsg(msg, this._OnSearchContactInfo);
    }

    private void _OnSearchContactInfo(WebService.CWebServiceResult rslt)
    {
        GetContactInfoMsg msg = _ProcessReceiveMsg(rslt) as GetContactInfoMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnSearchContactInfo.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnSearchContactInfo.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Sends only the invitee id. No local contact list changes on either outcome.
    /// </summary>
    public void InviteFriend(string who)
    {
        InviteFriendMsg msg = new InviteFriendMsg();
        msg.InviteeID = who;
        _SendMsg(msg, this._OnInviteFriend);
    }

    private void _OnInviteFriend(WebService.CWebServiceResult rslt)
    {
        InviteFriendMsg msg = _ProcessReceiveMsg(rslt) as InviteFriendMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnInviteFriend.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnInviteFriend.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    public void ReplyInvitation(string who, bool accept)
    {
        ReplyInvitationMsg msg = new ReplyInvitationMsg();
        msg.InviterID = who;
        msg.Accept = accept;
        _SendMsg(msg, this._OnReplayInvatation);
    }

    /// <summary>
    /// Local lists change only when the server's Result is OK. On acceptance the inviter moves from
    /// Inviters to Friends, if it is still held locally. On refusal it is just removed.
    /// OnReplyInvitation fires for every reply with ErrorCode.OK, whatever the Result.
    /// </summary>
    private void _OnReplayInvatation(WebService.CWebServiceResult rslt)
    {
        ReplyInvitationMsg msg = _ProcessReceiveMsg(rslt) as ReplyInvitationMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            if (msg.Result == ReplyInvitationResult.OK)
            {
                if (msg.Accept)
                {
                    // The ContactInfo is looked up before Remove, because it can no longer be
                    // found in Inviters afterwards.
                    ContactInfo friend = GameApp.Instance.SelfData.Inviters.Find(msg.InviterID);
                    if (friend != null)
                        GameApp.Instance.SelfData.Friends.Insert(friend);
                    GameApp.Instance.SelfData.Inviters.Remove(msg.InviterID);
                }
                else
                {
                    GameApp.Instance.SelfData.Inviters.Remove(msg.InviterID);
                }
            }
            _Listener.OnReplyInvitation.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnReplyInvitation.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    public void RemoveFriend(string who)
    {
        RemoveFriendMsg msg = new RemoveFriendMsg();
        msg.FriendID = who;
        _SendMsg(msg, this._OnRemoveFriend);
    }

    /// <summary>
    /// Removes the friend locally only when the reply's Success is true; the listener fires either
    /// way.
    /// </summary>
    private void _OnRemoveFriend(WebService.CWebServiceResult rslt)
    {
        RemoveFriendMsg msg = _ProcessReceiveMsg(rslt) as RemoveFriendMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            if (msg.Success)
                GameApp.Instance.SelfData.Friends.Remove(msg.FriendID);

            _Listener.OnRemoveFriend.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnRemoveFriend.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }
    
    public void GetHelperList()
    {
        GetHelperListMsg msg = new GetHelperListMsg();
        _SendMsg(msg, this._OnGetHelperList);
    }

    /// <summary>
    /// Rebuilds SelfData.Helpers as a new list: friends first, then strangers appended after them,
    /// so friend helpers always come before stranger helpers.
    /// </summary>
    private void _OnGetHelperList(WebService.CWebServiceResult rslt)
    {
        GetHelperListMsg msg = _ProcessReceiveMsg(rslt) as GetHelperListMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            GameApp.Instance.SelfData.Helpers = msg.ContactInfoListPack.FindCollection(ContactType.Friend).ToList();
            GameApp.Instance.SelfData.Helpers.AddRange(msg.ContactInfoListPack.FindCollection(ContactType.Stranger).ToList());

            _Listener.OnGetHelperList.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnGetHelperList.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Fetches server time for the caller; nothing local is updated.
    /// </summary>
    public void GetTimeNow(Action<WebMsg> callback)
    {
        GetTimeNow msg = new GetTimeNow();
        _SendMsg(msg, rslt =>
        {
            GetTimeNow msg2 = _ProcessReceiveMsg(rslt) as GetTimeNow;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    private void _OnGetTimeNonw(WebService.CWebServiceResult rslt)
    {
        GetTimeNow msg = _ProcessReceiveMsg(rslt) as GetTimeNow;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnGetTimeNow.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnGetTimeNow.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// type is sent as m_Platform; the result arrives on OnGetPromotionGift.
    /// </summary>
    public void GetPromotionGift(string type)
    {
        GetPromotionGiftMsg msg = new GetPromotionGiftMsg();
        msg.m_Platform = type;
        _SendMsg(msg, this._GetPromotionGift);
    }

    private void _GetPromotionGift(WebService.CWebServiceResult rslt)
    {
        GetPromotionGiftMsg msg = _ProcessReceiveMsg(rslt) as GetPromotionGiftMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnGetPromotionGift.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnGetPromotionGift.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Stores the gift list, period and gift flags from the reply. When m_NewGot is set, it also
    /// passes ResetMailGotTime a gift type derived from the index.
    /// </summary>
    public void GetOnlineGift(Action<WebMsg> callback)
    {
        GetOnlineGiftMsg msg = new GetOnlineGiftMsg();
        _SendMsg(msg, rslt =>
        {
            GetOnlineGiftMsg msg2 = _ProcessReceiveMsg(rslt) as GetOnlineGiftMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.ActivityData.OnlineGifts = msg2.m_GiftList;
                GameApp.Instance.ActivityData.OnlieGiftPeriod = msg2.m_Period;
                UnityEngine.Debug.Log("OnlieGiftPeriod = " + msg2.m_Period);
                GameApp.Instance.SelfData.OnlineGiftNewGot = msg2.m_NewGot;
                GameApp.Instance.SelfData.OnlineGiftTimeStamp = msg2.m_Timestamp;
                GameApp.Instance.SelfData.OnlineGiftIndex = msg2.m_Index;
                if (msg2.m_NewGot)
                {
                    int index = GameApp.Instance.SelfData.OnlineGiftIndex;
                    // The index is bounds-checked against the new list. For example, with 3 gifts
                    // an index of 2 yields a gift and giftType 1, while an index of 3 yields null
                    // and giftType 0.
                    OnlineGift onlineGift = index < GameApp.Instance.ActivityData.OnlineGifts.Count ? GameApp.Instance.ActivityData.OnlineGifts[index] : null;
                    int giftType = (onlineGift == null) ? 0 : 1;
                    GameApp.Instance.SelfData.ResetMailGotTime(giftType);
                }
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Merges the reward mails into the Inbox exactly as GetPersonalInbox does, but does not update
    /// MailLastGotTime.
    /// </summary>
    public void GetActivityReward(Action<WebMsg> callback)
    {
        GetActivityRewardMsg msg = new GetActivityRewardMsg();
        _SendMsg(msg, rslt =>
        {
            GetActivityRewardMsg msg2 = _ProcessReceiveMsg(rslt) as GetActivityRewardMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                Dictionary<int, Mail> inbox = GameApp.Instance.SelfData.Inbox;
                foreach (Mail i in msg2.m_List)
                {
                    i.UpdateText();
                    //when same mail is received, old one will be replaced
                    inbox[i.MailID] = i;
                }
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Copies all returned settings into SelfData and ActivityData before the callback; the FB feed
    /// content is also logged.
    /// </summary>
    public void GetSettings(Action<WebMsg> callback)
    {
        GetSettings msg = new GetSettings();
        _SendMsg(msg, rslt =>
        {
            GetSettings msg2 = _ProcessReceiveMsg(rslt) as GetSettings;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.Flags = msg2.m_Flags;
                GameApp.Instance.SelfData.NightNotificationStartTime = msg2.m_NightNotificationStartTime;
                GameApp.Instance.SelfData.NightNotificationEndTime = msg2.m_NightNotificationEndTime;
                GameApp.Instance.ActivityData.FBFeedContent = msg2.m_FBFeedContent;
                GameApp.Instance.SelfData.PVPTopRange = msg2.m_PVPTopRange;
                GameApp.Instance.SelfData.FeedCardSettings = msg2.m_FeedCard;
                UnityEngine.Debug.Log(GameApp.Instance.ActivityData.FBFeedContent);
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Requests the store product list; the result arrives only through OnGetAppStoreProducts.
    /// </summary>
    public void GetAppStoreProducts()
    {
        AppStoreProductsMsg msg = new AppStoreProductsMsg();
        _SendMsg(msg, this._OnGetAppStoreProducts);
    }

    private void _OnGetAppStoreProducts(WebService.CWebServiceResult rslt)
    {
        AppStoreProductsMsg msg = _ProcessReceiveMsg(rslt) as AppStoreProductsMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnGetAppStoreProducts.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnGetAppStoreProducts.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// The "store" entry picks which keys of data are read. Each branch indexes data directly, so a
    /// chosen store missing one of its keys throws KeyNotFoundException before anything is sent. A
    /// store value that matches no branch still sends the message with only the timestamp set.
    /// </summary>
    public void VerifyIAP(Dictionary<string, string> data)
    {
        VerifyIAPMsg msg = new VerifyIAPMsg();

        string store = "apple";
        data.TryGetValue("store", out store);
        if ("apple" == store)
        {
            msg.m_Data = data["code"];
        }
        else if ("googleplay" == store)
        {
            msg.SetupGooglePlay(data["purchase"], data["sign"]);
        }
        else if ("cht" == store)
        {
            msg.SetupCHT(data["trans_id"], data["productID"], data["authReceipt"], data["sandbox"]);
        }
        else if ("twm" == store)
        {
            msg.SetupTWM(data["trans_id"], data["productID"]);
        }
        else if ("tstore" == store)
        {
            msg.SetupTStore(data["txid"], data["pid"], data["appid"], data["sign"], data["mode"]);
        }

        // The timestamp is always sent as 0 from here.
        msg.m_TimeStamp = 0;
        _SendMsg(msg, this._OnIAPVeirfy);
    }

    /// <summary>
    /// With ErrorCode.OK, OnIAPVerify fires only when m_Success is true. An OK reply with m_Success
    /// false notifies no one and shows no dialog.
    /// </summary>
    private void _OnIAPVeirfy(WebService.CWebServiceResult rslt)
    {
        VerifyIAPMsg msg = _ProcessReceiveMsg(rslt) as VerifyIAPMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            if (msg.m_Success)
            {
                _Listener.OnIAPVerify.Invoke(msg);
            }
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnIAPVerify.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Like VerifyIAP, the "store" entry picks the keys to read, and the chosen store's keys must
    /// all be present. An unmatched store sends an empty message.
    /// </summary>
    public void VerifyFeedback(Dictionary<string, string> data)
    {
        VerifyFeedbackMsg msg = new VerifyFeedbackMsg();

        string store = "baidu";
        data.TryGetValue("store", out store);
        if ("baidu" == store)
        {
            msg.SetupBaidu(data["orderId"], data["amount"], data["mode"]);
        }
        else if ("uc" == store)
        {
            msg.SetupUC(data["orderId"], data["orderAmount"], data["payWayId"], data["payWayName"], data["mode"]);
        }
        _SendMsg(msg, this._OnVerifyFeedback);
    }

    private void _OnVerifyFeedback(WebService.CWebServiceResult rslt)
    {
        VerifyFeedbackMsg msg = _ProcessReceiveMsg(rslt) as VerifyFeedbackMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnVerifyFeedback.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnVerifyFeedback.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// The result arrives on OnPurchaseProduct and is applied in _OnPurchaseProduct.
    /// </summary>
    public void PurchaseProduct(ProductType type, long timestamp)
    {
        PurchaseProductMsg msg = new PurchaseProductMsg();
        msg.m_Type = type;
        msg.m_Timestamp = timestamp;
        _SendMsg(msg, this._OnPurchaseProduct);
    }

    private void _OnPurchaseProduct(WebService.CWebServiceResult rslt)
    {
        PurchaseProductMsg msg = _ProcessReceiveMsg(rslt) as PurchaseProductMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            // Duplicated is handled like OK, so a repeated purchase still syncs local state to the
            // server's values.
            if (msg.m_Result == PurchaseProductResult.OK || msg.m_Result == PurchaseProductResult.Duplicated)
            {
                // Assigned, not deducted: m_Coin is the new gold total from the server.
                GameApp.Instance.SelfData.GoldCoin = msg.m_Coin;
                if (msg.m_Type == ProductType.ExtendCardCapacity)
                {
                    // m_Param1 holds the new extension value and is converted with
                    // Convert.ToInt32; FriendNumExtension below is set the same way.
                    GameApp.Instance.SelfData.CardCapacityExtension = Convert.ToInt32(msg.m_Param1);
                }
                else if (msg.m_Type == ProductType.ExtendFriendNum)
                {
                    GameApp.Instance.SelfData.FriendNumExtension = Convert.ToInt32(msg.m_Param1);
                }
                else if (msg.m_Type == ProductType.RecoverStamina)
                {
                    // The two parameters swap roles here: m_Param2 is the stamina amount and
                    // m_Param1 is its timestamp.
                    GameApp.Instance.SelfData.SetStamina(Convert.ToInt32(msg.m_Param2), msg.m_Param1);
                }
                else if (msg.m_Type == ProductType.Revive)
                {
                }
                else if (msg.m_Type == ProductType.RecoverAllVitality)
                {
                    // Refills vitality locally to MaxVitality, stamped with the current
                    // ServerTime, instead of using a value from the reply.
                    GameApp.Instance.SelfData.SetVitality(GameApp.Instance.SelfData.MaxVitality, ServerTime.TimeStamp);
                }
            }
            _Listener.OnPurchaseProduct.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnPurchaseProduct.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Requests the purchasable money items; the result arrives on OnGetItemListPurchaseMoney.
    /// </summary>
    public void GetItemListPurchaseMoney()
    {
        GetItemListPurchaseMoneyMsg msg = new GetItemListPurchaseMoneyMsg();
        _SendMsg(msg, this._OnGetItemListPurchaseMoney);
    }

    private void _OnGetItemListPurchaseMoney(WebService.CWebServiceResult rslt)
    {
        GetItemListPurchaseMoneyMsg msg = _ProcessReceiveMsg(rslt) as GetItemListPurchaseMoneyMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnGetItemListPurchaseMoney.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnGetItemListPurchaseMoney.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Sends the product id; no local balance is changed here, and the reply goes only to
    /// OnPurchaseMoney.
    /// </summary>
    public void PurchaseMoney(string _sProductID)
    {
        PurchaseMoneyMsg msg = new PurchaseMoneyMsg();
        msg.m_sProductID = _sProductID;
        _SendMsg(msg, this._OnPurchaseMoney);
    }

    private void _OnPurchaseMoney(WebService.CWebServiceResult rslt)
    {
        PurchaseMoneyMsg msg = _ProcessReceiveMsg(rslt) as PurchaseMoneyMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnPurchaseMoney.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnPurchaseMoney.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Replaces ActivityData.StoreEvents with the server list.
    /// </summary>
    public void GetStoreEvents(Action<WebMsg> callback)
    {
        GetStoreEventsMsg msg = new GetStoreEventsMsg();
        _SendMsg(msg, rslt =>
        {
            GetStoreEventsMsg msg2 = _ProcessReceiveMsg(rslt) as GetStoreEventsMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.ActivityData.StoreEvents = msg2.m_Events;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Replaces ActivityData.PrepaidEvents with the server list.
    /// </summary>
    public void GetPrepaidEvents(Action<WebMsg> callback)
    {
        GetPrepaidEventsMsg msg = new GetPrepaidEventsMsg();
        _SendMsg(msg, rslt =>
        {
            GetPrepaidEventsMsg msg2 = _ProcessReceiveMsg(rslt) as GetPrepaidEventsMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.ActivityData.PrepaidEvents = msg2.m_Events;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Replaces SelfData.PrepaidEventRecords wholesale; GetPrepaidGift later updates single entries
    /// of it.
    /// </summary>
    public void GetPrepaidEventRecords(Action<WebMsg> callback)
    {
        GetPrepaidEventRecordMsg msg = new GetPrepaidEventRecordMsg();
        _SendMsg(msg, rslt =>
        {
            GetPrepaidEventRecordMsg msg2 = _ProcessReceiveMsg(rslt) as GetPrepaidEventRecordMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.PrepaidEventRecords = msg2.m_Records;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Takes no callback: the reply goes to _Listener.OnGetPrepaidGift even though it is handled in
    /// a lambda.
    /// </summary>
    public void GetPrepaidGift(string eventID, int giftIndex, int giftCount)
    {
        GetPrepaidGiftMsg msg = new GetPrepaidGiftMsg();
        msg.m_eventID = eventID;
        msg.m_giftIndex = giftIndex;
        msg.m_giftCount = giftCount;
        _SendMsg(msg, rslt =>
        {
            GetPrepaidGiftMsg msg2 = _ProcessReceiveMsg(rslt) as GetPrepaidGiftMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                // The record is stored, keyed by its event id, only when the reply carries a
                // non-empty eventID, so an empty record leaves the local map untouched.
                if (!string.IsNullOrEmpty(msg2.m_Record.eventID))
                {
                    GameApp.Instance.SelfData.PrepaidEventRecords[msg2.m_Record.eventID] = msg2.m_Record;
                }
                _Listener.OnGetPrepaidGift.Invoke(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    _Listener.OnGetPrepaidGift.Invoke(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Sends an empty request and passes the reply straight to the callback.
    /// </summary>
    public void GatewayFlush(Action<WebMsg> callback)
    {
        GatewayFlushMsg msg = new GatewayFlushMsg();
        _SendMsg(msg, rslt =>
        {
            GatewayFlushMsg msg2 = _ProcessReceiveMsg(rslt) as GatewayFlushMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Passes the purchases to ActivityData.UpdateActivityPurchase rather than replacing a field.
    /// </summary>
    public void GetActivityPurchases(Action<WebMsg> callback)
    {
        GetActivityPurchasesMsg msg = new GetActivityPurchasesMsg();
        _SendMsg(msg, rslt =>
        {
            GetActivityPurchasesMsg msg2 = _ProcessReceiveMsg(rslt) as GetActivityPurchasesMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.ActivityData.UpdateActivityPurchase(msg2.m_Purchases);
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Records the single purchase through the same update method, wrapped in a one-item list, and
    /// deducts m_Cost from SilverCoin.
    /// </summary>
    public void PurchaseActivity(int activityID, Action<WebMsg> callback)
    {
        PurchaseActivityMsg msg = new PurchaseActivityMsg();
        msg.m_ActivityID = activityID;
        _SendMsg(msg, rslt =>
        {
            PurchaseActivityMsg msg2 = _ProcessReceiveMsg(rslt) as PurchaseActivityMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.ActivityData.UpdateActivityPurchase(new List<ActivityPurchase> { msg2.m_Purchase });
                GameApp.Instance.SelfData.SilverCoin -= msg2.m_Cost;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Refreshes the activity table and rebuilds the running activities from scratch, then
    /// recomputes expiry, all before the callback.
    /// </summary>
    public void GetActivityEvents(Action<WebMsg> callback)
    {
        GetActivityEventsMsg msg = new GetActivityEventsMsg();
        _SendMsg(msg, rslt =>
        {
            GetActivityEventsMsg msg2 = _ProcessReceiveMsg(rslt) as GetActivityEventsMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                // Server infos overwrite or add table entries by m_ID first, so the lookups below
                // use the newest definitions.
                foreach (ActivityInfo info in msg2.m_ActivityInfoList)
                {
                    CommonData.Instance.ActivityTable.Data[info.m_ID] = info;
                }
                // Activities is emptied before the rebuild, so only ids in this reply survive.
                GameApp.Instance.ActivityData.Activities.Clear();
                // m_Times is indexed in step with m_ActivityIDs, so it must be at least as long.
                // Repeated ids are created once, and ids with no table entry are skipped.
                for (int i = 0; i < msg2.m_ActivityIDs.Count; i++)
                {
                    int id = msg2.m_ActivityIDs[i];
                    long time = msg2.m_Times[i];
                    if (!GameApp.Instance.ActivityData.Activities.ContainsKey(id))
                    {
                        ActivityInfo info = CommonData.Instance.ActivityTable.GetInfo(id);
                        if (info != null)
                        {
                            Game.Activity activity = new Game.Activity(info);
                            GameApp.Instance.ActivityData.Activities.Add(id, activity);
                        }
                    }
                }
                GameApp.Instance.ActivityData.UpdateExpiredTime();
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Sends the promo code; the result arrives on OnRedeemReward.
    /// </summary>
    public void GetPromoCodeReward(string _sPromoCode)
    {
        PromoCodeRedeemMsg msg = new PromoCodeRedeemMsg();
        msg.m_sPromoCode = _sPromoCode;
        _SendMsg(msg, this._OnGetPromoCodeReward);
    }

    private void _OnGetPromoCodeReward(WebService.CWebServiceResult rslt)
    {
        PromoCodeRedeemMsg msg = _ProcessReceiveMsg(rslt) as PromoCodeRedeemMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnRedeemReward.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnRedeemReward.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Sends the activity name; the result arrives on OnGetPromoCode.
    /// </summary>
    public void GetPromoCode(string _sActivity)
    {
        GetPromoCodeMsg msg = new GetPromoCodeMsg();
        msg.m_sActivity = _sActivity;
        _SendMsg(msg, this._OnGetPromoCode);
    }

    private void _OnGetPromoCode(WebService.CWebServiceResult rslt)
    {
        GetPromoCodeMsg msg = _ProcessReceiveMsg(rslt) as GetPromoCodeMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnGetPromoCode.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnGetPromoCode.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Sends the activity id; the result arrives on OnGetPromoReward.
    /// </summary>
    public void GetPromoReward(string _sActivityID)
    {
        GetPromoReward msg = new GetPromoReward();
        msg.m_sActivityID = _sActivityID;
        _SendMsg(msg, this._OnGetPromoReward);
    }

    private void _OnGetPromoReward(WebService.CWebServiceResult rslt)
    {
        GetPromoReward msg = _ProcessReceiveMsg(rslt) as GetPromoReward;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnGetPromoReward.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnGetPromoReward.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Overwrites ActivityData.OnlineEvent with the server's copy.
    /// </summary>
    public void GetOnlineEvent(Action<WebMsg> callback)
    {
        GetOnlineEventMsg msg = new GetOnlineEventMsg();
        _SendMsg(msg, rslt =>
        {
            GetOnlineEventMsg msg2 = _ProcessReceiveMsg(rslt) as GetOnlineEventMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.ActivityData.OnlineEvent = msg2.m_OnlineEvent;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Sends the day count; on success it stores the returned online event over the local one, as
    /// GetOnlineEvent does.
    /// </summary>
    public void GetOnlineReward(int dayCount, Action<WebMsg> callback)
    {
        GetOnlineRewardMsg msg = new GetOnlineRewardMsg();
        msg.m_DayCount = dayCount;
        _SendMsg(msg, rslt =>
        {
            GetOnlineRewardMsg msg2 = _ProcessReceiveMsg(rslt) as GetOnlineRewardMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.ActivityData.OnlineEvent = msg2.m_OnlineEvent;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Replaces ActivityData.Bulletins with the returned list.
    /// </summary>
    public void GetBulletins(string lang, string platform, Action<WebMsg> callback)
    {
        GetBulletinsMsg msg = new GetBulletinsMsg();
        msg.m_Language = lang;
        msg.m_Platform = platform;
        _SendMsg(msg, rslt =>
        {
            GetBulletinsMsg msg2 = _ProcessReceiveMsg(rslt) as GetBulletinsMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.ActivityData.Bulletins = msg2.m_Bulletins;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Convenience overload that fills language and platform from OnlineAnnouncement.
    /// </summary>
    public void GetBulletins(Action<WebMsg> callback)
    {
        GetBulletins(OnlineAnnouncement.Language, OnlineAnnouncement.Platform, callback);
    }

    private void _OnGetBulletins(WebService.CWebServiceResult rslt)
    {
        GetBulletinsMsg msg = _ProcessReceiveMsg(rslt) as GetBulletinsMsg;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnGetBulletins.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnGetBulletins.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Stores the server's EventEnable flag on GameApp before the callback.
    /// </summary>
    public void Event_ACupOfCoffee(Action<WebMsg> callback)
    {
        Event_ACupOfCoffee msg = new Event_ACupOfCoffee();
        _SendMsg(msg, rslt =>
        {
            Event_ACupOfCoffee msg2 = _ProcessReceiveMsg(rslt) as Event_ACupOfCoffee;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.Event_ACupOfCoffee = msg2.EventEnable;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Sends an empty claim request; the result arrives on OnReceive_ACupOfCoffee.
    /// </summary>
    public void Receive_ACupOfCoffee()
    {
        Receive_ACupOfCoffee msg = new Receive_ACupOfCoffee();
        _SendMsg(msg, this._OnReceive_ACupOfCoffee);
    }

    private void _OnReceive_ACupOfCoffee(WebService.CWebServiceResult rslt)
    {
        Receive_ACupOfCoffee msg = _ProcessReceiveMsg(rslt) as Receive_ACupOfCoffee;

        if (msg.ErrorCode == ErrorCode.OK)
        {
            _Listener.OnReceive_ACupOfCoffee.Invoke(msg);
        }
        else
        {
            if (this.HandleErrorByCallback)
            {
                _Listener.OnReceive_ACupOfCoffee.Invoke(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }
    }

    /// <summary>
    /// Fetches an opponent and stores it as SelfData.EnemyGladiator; LeavePVPLevel clears that
    /// field again.
    /// </summary>
    public void GetRandomGladiator(Action<WebMsg> callBack)
    {
        GetRandomGladiatorMsg msg = new GetRandomGladiatorMsg();
        _SendMsg(msg, rslt =>
        {
            GetRandomGladiatorMsg msg2 = _ProcessReceiveMsg(rslt) as GetRandomGladiatorMsg;

            if (msg.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.EnemyGladiator = msg2.Gladiator;
                callBack(msg);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callBack(msg);
                }
                else
                {
                    HandleErrors(msg);
                }
            }
        });
    }

    /// <summary>
    /// Sends event, level and gladiator; on success it stores the server's vitality with its
    /// timestamp and the running level instance.
    /// </summary>
    public void EnterPVPLevel(string eventID, int levelID, string gladiatorID, Action<WebMsg> callBack)
    {
        EnterPVPLevelMsg msg = new EnterPVPLevelMsg();
        msg.m_LevelID = levelID;
        msg.m_GladiatorID = gladiatorID;
        msg.m_EventID = eventID;

        _SendMsg(msg, rslt =>
        {
            EnterPVPLevelMsg msg2 = _ProcessReceiveMsg(rslt) as EnterPVPLevelMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.SetVitality(msg2.m_Vitality, msg2.m_LastVitalityUpdateTime);
                GameApp.Instance.SelfData.LevelInstance = msg2.m_Level;

                callBack(msg);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callBack(msg);
                }
                else
                {
                    HandleErrors(msg);
                }
            }
        });
    }

    /// <summary>
    /// Settles a PVP battle. Attributes are read first, then the level and helpers are cleared, the
    /// result is recorded, the reward record is stored by its event id, the enemy is cleared, and
    /// the mail time is reset with the reply's mail count.
    /// </summary>
    public void LeavePVPLevel(bool win, bool cheat, Action<WebMsg> callBack)
    {
        LeavePVPLevelMsg msg = new LeavePVPLevelMsg();
        msg.m_Win = win;
        msg.m_Cheat = cheat;

        _SendMsg(msg, rslt =>
        {
            LeavePVPLevelMsg msg2 = _ProcessReceiveMsg(rslt) as LeavePVPLevelMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.SerializeFromJson(msg2.m_Attributes, Data.SerializeType.Attribute);
                GameApp.Instance.SelfData.LevelInstance = null;
                GameApp.Instance.SelfData.Helpers.Clear();
                GameApp.Instance.SelfData.AddPVPBattleResult(msg2.m_EventID, msg2.m_Score, msg2.m_Win);
                GameApp.Instance.SelfData.PVPRewardRecords[msg2.m_RewardRecord.m_EventID] = msg2.m_RewardRecord;

                GameApp.Instance.SelfData.EnemyGladiator = null;
                GameApp.Instance.SelfData.ResetMailGotTime(msg2.m_MailCount);
                callBack(msg);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callBack(msg);
                }
                else
                {
                    HandleErrors(msg);
                }
            }
        });
    }

    /// <summary>
    /// Replaces ActivityData.PVPEvents with the server list.
    /// </summary>
    public void GetPVPEvents(Action<WebMsg> callback)
    {
        GetPVPEventMsg msg = new GetPVPEventMsg();
        _SendMsg(msg, rslt =>
        {
            GetPVPEventMsg msg2 = _ProcessReceiveMsg(rslt) as GetPVPEventMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.ActivityData.PVPEvents = msg2.m_Events;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Replaces both the PVP event records and the reward records in one step, so the two maps come
    /// from the same reply.
    /// </summary>
    public void GetPVPEventRecords(Action<WebMsg> callback)
    {
        GetPVPEventRecordMsg msg = new GetPVPEventRecordMsg();
        _SendMsg(msg, rslt =>
        {
            GetPVPEventRecordMsg msg2 = _ProcessReceiveMsg(rslt) as GetPVPEventRecordMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.PVPEventRecords = msg2.RecordInfos;
                GameApp.Instance.SelfData.PVPRewardRecords = msg2.RewardRecords;
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Stores the returned reward record by its event id, then corrects the mail count and updates
    /// the Mail stater value before the callback.
    /// </summary>
    public void GetPVPRankRewards(string eventID, int rewardIndex, Action<WebMsg> callback)
    {
        GetRankRewardMsg msg = new GetRankRewardMsg();
        msg.m_EventID = eventID;
        msg.m_RewardIndex = rewardIndex;

        _SendMsg(msg, rslt =>
        {
            GetRankRewardMsg msg2 = _ProcessReceiveMsg(rslt) as GetRankRewardMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.PVPRewardRecords[msg2.RewardRecord.m_EventID] = msg2.RewardRecord;
                //mail count will increase after pvp result is updated while client didn't know.
                //so need correct mail count here.
                GameApp.Instance.SelfData.ResetMailGotTime(1);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }

    /// <summary>
    /// Replaces the top-rank list and updates the player's own score and rank for the event named
    /// in PlayerInfo.
    /// </summary>
    public void GetTopRank(Action<WebMsg> callback)
    {
        GetTopRankMsg msg = new GetTopRankMsg();
        _SendMsg(msg, rslt =>
        {
            GetTopRankMsg msg2 = _ProcessReceiveMsg(rslt) as GetTopRankMsg;

            if (msg2.ErrorCode == ErrorCode.OK)
            {
                GameApp.Instance.SelfData.PVPTopRank = msg2.TopInfoList;
                GameApp.Instance.SelfData.UpdatePVPScoreRank(msg2.PlayerInfo.EventID, msg2.PlayerInfo.Score, msg2.PlayerInfo.Rank);
                callback(msg2);
            }
            else
            {
                if (this.HandleErrorByCallback)
                {
                    callback(msg2);
                }
                else
                {
                    HandleErrors(msg2);
                }
            }
        });
    }
}
