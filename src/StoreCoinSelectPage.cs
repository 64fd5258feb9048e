/*
 * Shows a paged grid of gold-coin products and drives their purchase. When several payment kinds
 * exist, Show lets the player pick one first. The page then either opens the gateway order page or
 * downloads products, and the widgets are built when the first product result arrives. A product
 * click starts a purchase, and its result is verified with the server through one of two
 * callbacks. Success adds coins, shows a message and may hand over to the gift page through
 * m_type, m_goldCoin and m_prepaidEvent. Leaving plays the "leave" clip, then pops the page
 * through a name-based Invoke 0.25 s later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreCoinSelectPage : UIPageManager.UIPage, StoreGiftPageDisplay.iStoreGiftPage
{
    /// <summary>
    /// Copy of the serialized type, taken in OnConfirmBuyOK only when a prepaid event is available;
    /// until then it keeps its initial value Num.
    /// </summary>
    public StoreCoinSelectPage.Type m_type
    {
        get
        {
            return this._m_type;
        }
    }

    /// <summary>
    /// Coin count passed to OnConfirmBuyOK when a prepaid event is available, kept for the gift
    /// page interface.
    /// </summary>
    public int m_goldCoin
    {
        get
        {
            return this._m_goldCoin;
        }
    }

    /// <summary>
    /// Prepaid event looked up in OnConfirmBuyOK; it stays null unless such an event was available
    /// at that moment.
    /// </summary>
    public PrepaidEvent m_prepaidEvent
    {
        get
        {
            return this._m_prepaidEvent;
        }
    }

    public override string Name
    {
        get
        {
            return "StoreCoinSelectPage";
        }
    }

    public List<AppStore.Product> ProductList
    {
        get
        {
            return this.productList;
        }
        // Every assignment re-sorts the list in place by Num, so items appear in Num order
        // whatever order the store returned. The setter keeps the caller's list instance rather
        // than a copy.
        set
        {
            this.productList = value;
            Algorithms.SortList.Sort(this.productList, (AppStore.Product x) => x.Num);
        }
    }

    /// <summary>
    /// Polls the event timer created by SetupTimer, which exists only while a store event is
    /// available. If widgets and products exist when it elapses, the current page's data is
    /// refreshed, a new timer is made and the top label is re-evaluated. Otherwise the timer is
    /// dropped so polling stops, and the stater value is set for the store activity.
    /// </summary>
    private void Update()
    {
        if (this.checkEventTimer != null && this.checkEventTimer.Elapsed)
        {
            if (this.contents != null && this.productList != null && this.productList.Count > 0)
            {
                this.EnterPage(this.page);
                this.SetupTimer();
                this.SetupTopLabelInfo();
            }
            else
            {
                this.checkEventTimer = null;
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.StoreActivity);
            }
        }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // The panel may already exist when SetupUIWidgets built it earlier; it is only created
        // here if missing.
        if (this.panel == null)
        {
            this.panel = NGUITools.AddChild(p.PagePanel.gameObject);
            this.panel.name = "StoreCoinSelectPagePanel";
            this.panel.AddComponent<UIPanel>();
        }
        // Keeps the host page until the first UI build; _OnGetProductList and SetupGateway need
        // its panel, and both clear it afterward so widgets are built only once.
        this.tmp = p;
        if (AppStoreManager.Instance.PaymentSet.Count > 1)
        {
            List<string> list = CommonData.Instance.PaymentToString(AppStoreManager.Instance.PaymentSet);
            string title = CommonData.Instance.TranslatedString(5000670);
            // The row is the option count minus one, and the column is the page type (Combat 0,
            // Store 1). For example, two payment options on a Store page give optionsPos[1,1] =
            // (0, -80, -20). With more options than the three rows, row 0 is used.
            Vector3 loc = (list.Count <= this.optionsPos.GetLength(0)) ? this.optionsPos[list.Count - 1, (int)this.type] : this.optionsPos[0, (int)this.type];
            this.optionsPage = SortButtonPage.Show(this.PagePanel.gameObject, loc, title, 1, 1, list, -1, delegate(int index)
            {
                this.SetPayment(index);
                // The chooser closes itself after the choice, so SetPayment has already started
                // the download or gateway flow.
                this.optionsPage.LeaveFunction(null);
            });
            this.optionsPage.AddKeyBind(KeyCode.Escape);
        }
        else
        {
            // With a single payment kind there is nothing to choose. With an empty PaymentSet,
            // SetPayment only logs the out-of-range index and no UI is built.
            this.SetPayment(0);
        }
    }

    public override void Hide()
    {
        // DestroyImmediate removes the panel and its children, including any contents not already
        // destroyed, before CleanUp nulls the references.
        UnityEngine.Object.DestroyImmediate(this.panel);
        this.CleanUp();
    }

    public override UIPanel PagePanel
    {
        get
        {
            return this.panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    private void SetPayment(int index)
    {
        // Indexes outside PaymentSet are only logged; paymentKind keeps its previous value.
        if (index >= 0 && index < AppStoreManager.Instance.PaymentSet.Count)
        {
            this.paymentKind = AppStoreManager.Instance.PaymentSet[index];
            // AppStoreManager is a shared singleton, so the chosen kind is set on it here and
            // again at the start of each callback before its results are used.
            AppStoreManager.Instance.SetPaymentMethod(this.paymentKind);
            if (this.paymentKind == Game.PaymentKind.Gateway)
            {
                this.SetupGateway();
            }
            else
            {
                // The query callback is assigned before the download starts, so it is already in
                // place when the product result comes back.
                AppStoreManager.Instance.QueryCallback = new AppStoreCallBack.QueryHanlder(this._OnGetProductList);
                AppStoreManager.Instance.DownloadProducts();
            }
            Debug.Log("StorePage::SetPayment : Payment is " + this.paymentKind.ToString());
        }
        else
        {
            Debug.Log(string.Format("StorePage::SetPayment : Index({0}) out of range!!", index));
        }
    }

    private void _OnGetProductList(string error)
    {
        // Re-applies this page's payment kind on the shared manager before its product list is
        // read.
        AppStoreManager.Instance.SetPaymentMethod(this.paymentKind);
        // On error the page continues with an empty list rather than the manager's list. In both
        // cases the setter sorts it.
        this.ProductList = ((!string.IsNullOrEmpty(error)) ? new List<AppStore.Product>() : AppStoreManager.Instance.ProductList);
        // tmp is non-null only on the first result after Show. That first result builds the
        // widgets and shows page 0; later results only replace the list.
        if (this.tmp != null)
        {
            Debug.LogWarning("UStoreCoinSelectPage._OnGetProductList succeed " + base.gameObject.name);
            this.SetupUIWidgets(this.tmp.PagePanel.gameObject);
            this.EnterPage(0);
            this.tmp = null;
        }
        if (!string.IsNullOrEmpty(error))
        {
            string infomation = error;
            int num = 5000617;
            // Numeric errors are treated as string-table IDs and translated. Any other error text
            // is shown as it is.
            if (int.TryParse(error, out num))
            {
                infomation = CommonData.Instance.TranslatedString(num);
            }
            UIMessageBox uimessageBox = UIMessageBox.Show(this.PagePanel, CommonData.Instance.TranslatedString(5000031), infomation, CommonData.Instance.TranslatedString(5000014), delegate
            {
                // Confirming the error leaves the page with the leave animation.
                this.PlayAndLeave();
            });
            if (this.type == StoreCoinSelectPage.Type.Combat)
            {
                uimessageBox.transform.localPosition = this.CombatMesBoxPos;
            }
        }
        else
        {
            this.productGotTime = Time.time;
            // A successful but empty download still builds the widgets, then tells the player
            // there is nothing to buy.
            if (this.ProductList.Count == 0)
            {
                this.ShowEmptyProductListMessage();
            }
        }
    }

    private void ShowEmptyProductListMessage()
    {
        UIMessageBoxInfo msgInfo = new UIMessageBoxInfo
        {
            title = string.Empty,
            infomation = CommonData.Instance.TranslatedString(5000618),
            okString = CommonData.Instance.TranslatedString(5000014)
        };
        // Parented to contents, which exists here because _OnGetProductList builds the widgets
        // before calling this. Its only button leaves the page.
        UIMessageBox uimessageBox = UIMessageBox.Show(msgInfo, this.contents, new Action[]
        {
            new Action(this.PlayAndLeave)
        });
        if (this.type == StoreCoinSelectPage.Type.Combat)
        {
            uimessageBox.transform.localPosition = this.CombatMesBoxPos;
        }
    }

    public void OnBtnClicked(GameObject src)
    {
        // The clicked object is the item's button; its parent carries the StoreCoinSelectItem
        // holding the product set in MakeItem.
        this.currentSelect = src.transform.parent.GetComponent<StoreCoinSelectItem>().ProductInfo;
        Debug.Log(string.Format("Select Product {0}.!!!!", this.currentSelect.ID));
        this.currentStoreEvent = Game.GameApp.Instance.ActivityData.GetAvailableStoreEvent();
        // A once-only gold bonus event whose record already exists gets a confirmation first. The
        // purchase runs only from the first button's callback, and the second button does nothing
        // further.
        if (this.currentStoreEvent != null && this.currentStoreEvent.kind == StoreEvent.Kind.OnceGoldCoinBonus && this.currentStoreEvent.recordExists)
        {
            UIMessageBox uimessageBox = UIMessageBox.Show(this.PagePanel, 5000031, 5000619, 5000014, delegate
            {
                AppStoreManager.Instance.SetPaymentMethod(this.paymentKind);
                AppStoreManager.Instance.PurchaseCallback = new AppStoreCallBack.PurchaseHanlder(this.HandlePurchaseResult);
                AppStoreManager.Instance.PurchaseItem(this.currentSelect.ID);
            }, 5000023, null);
            if (this.type == StoreCoinSelectPage.Type.Combat)
            {
                uimessageBox.transform.localPosition = this.CombatMesBoxPos;
            }
        }
        else
        {
            AppStoreManager.Instance.SetPaymentMethod(this.paymentKind);
            // The purchase callback is set before PurchaseItem, the same as in the confirmation
            // branch, so the result is routed to HandlePurchaseResult.
            AppStoreManager.Instance.PurchaseCallback = new AppStoreCallBack.PurchaseHanlder(this.HandlePurchaseResult);
            AppStoreManager.Instance.PurchaseItem(this.currentSelect.ID);
        }
    }

    private void HandlePurchaseResult(Dictionary<string, string> mapParam, string error)
    {
        Debug.Log(string.Format("HandlePurchaseResult error : {0}", error));
        if (string.IsNullOrEmpty(error))
        {
            Debug.Log(string.Format("HandlePurchaseResult paymentKind : {0}", this.paymentKind.ToString()));
            // These two payment kinds use feedback verification. The order parameters are saved as
            // JSON under TempOrder, with a retry budget of 5 under TempOrderConnect, for
            // ReconnetVerifyFeedback to reuse when the server answers Wait.
            if (this.paymentKind == Game.PaymentKind.UC || this.paymentKind == Game.PaymentKind.Baidu)
            {
                Game.GameApp.Instance.MsgHandler.Listener.OnVerifyFeedback = new MsgListener.Callback(this._OnVerifyFeedback);
                Game.GameApp.Instance.MsgHandler.VerifyFeedback(mapParam);
                string text = MiniJSON.Json.Serialize(mapParam);
                UserSaves.SetString("TempOrder", text);
                UserSaves.SetInt("TempOrderConnect", 5);
                Debug.Log(string.Format("TempOrder : {0}", text));
            }
            else
            {
                // All other kinds are verified in one request, and the answer arrives in
                // _OnIAPVerify.
                Game.GameApp.Instance.MsgHandler.Listener.OnIAPVerify = new MsgListener.Callback(this._OnIAPVerify);
                Game.GameApp.Instance.MsgHandler.VerifyIAP(mapParam);
            }
        }
        else
        {
            string infomation = error;
            int num = 5000615;
            if (int.TryParse(error, out num))
            {
                infomation = CommonData.Instance.TranslatedString(num);
            }
            UIMessageBox uimessageBox = UIMessageBox.Show(this.PagePanel, CommonData.Instance.TranslatedString(5000031), infomation, CommonData.Instance.TranslatedString(5000014), delegate
            {
                // A failed purchase only refreshes user info after confirmation; the page stays
                // open because back is false.
                this.OnConfirmFail(false);
            });
            this.currentSelect = null;
            if (this.type == StoreCoinSelectPage.Type.Combat)
            {
                uimessageBox.transform.localPosition = this.CombatMesBoxPos;
            }
        }
    }

    private void _OnIAPVerify(WebMsg msg)
    {
        AppStoreManager.Instance.SetPaymentMethod(this.paymentKind);
        // The manager is told verification is finished whether it succeeded or not.
        AppStoreManager.Instance.OnPurchaseVerifyFinish();
        Game.VerifyIAPMsg verifyIAPMsg = msg as Game.VerifyIAPMsg;
        Debug.Log(string.Format("IAPVerify Result:{0}, ProductID:{1}, Number:{2}", verifyIAPMsg.m_Success.ToString(), verifyIAPMsg.m_ProductID, verifyIAPMsg.m_Number));
        UIMessageBoxInfo uimessageBoxInfo = new UIMessageBoxInfo();
        if (verifyIAPMsg.m_Success)
        {
            // The product is looked up again by the ID the server reports so its Price can be sent
            // to the two tracking calls.
            AppStore.Product product = this.ProductList.Find((AppStore.Product p) => p.ID == verifyIAPMsg.m_ProductID);
            ValuePotion.Instance.TrackPurchaseEvent("purchase_gold", (double)product.Price, "KRW");
            Partytrack.sendPayment("GoldCoin", verifyIAPMsg.m_Number, "TWD", product.Price);
            // This path adds the verified count to the local balance, whereas _OnVerifyFeedback
            // overwrites it with the server total.
            Game.GameApp.Instance.SelfData.GoldCoin += verifyIAPMsg.m_Number;
            uimessageBoxInfo.infomation = string.Format(MainUIGeneral.FormatString(5000614), verifyIAPMsg.m_Number);
            // Sets the once-only bonus record so the next click on this event asks for
            // confirmation.
            this.HandleStoreEventRecord();
        }
        else
        {
            uimessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000615);
        }
        this.currentSelect = null;
        uimessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
        uimessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
        // Store pages disable the bottom buttons while the result box is open; OnConfirmBuyOK
        // re-enables them 0.24 s after a success is confirmed.
        if (this.type == StoreCoinSelectPage.Type.Store)
        {
            Main.Instance.DisabelBottomButton(true);
        }
        UIMessageBox uimessageBox = UIMessageBox.Show(uimessageBoxInfo, this.PagePanel, new Action[]
        {
            delegate
            {
                if (verifyIAPMsg.m_Success)
                {
                    // m_BasicNum, not m_Number, goes to OnConfirmBuyOK, so the gift page sees that
                    // value; back is false, so the page stays open unless a gift page is pushed.
                    this.OnConfirmBuyOK(false, verifyIAPMsg.m_BasicNum);
                }
                else
                {
                    this.OnConfirmFail(false);
                }
            }
        });
        if (this.type == StoreCoinSelectPage.Type.Combat)
        {
            uimessageBox.transform.localPosition = this.CombatMesBoxPos;
        }
    }

    private void HandleStoreEventRecord()
    {
        if (this.currentStoreEvent != null && !this.currentStoreEvent.recordExists && this.currentStoreEvent.kind == StoreEvent.Kind.OnceGoldCoinBonus)
        {
            this.currentStoreEvent.recordExists = true;
        }
    }

    private void _OnVerifyFeedback(WebMsg _msg)
    {
        AppStoreManager.Instance.SetPaymentMethod(this.paymentKind);
        AppStoreManager.Instance.OnPurchaseVerifyFinish();
        Game.VerifyFeedbackMsg verifyFeedbackMsg = _msg as Game.VerifyFeedbackMsg;
        Debug.Log(string.Format("VerifyFeedback Result:{0}, ProductID:{1}, Number:{2}", verifyFeedbackMsg.m_Result.ToString(), verifyFeedbackMsg.m_ProductID, verifyFeedbackMsg.m_Number));
        UIMessageBoxInfo uimessageBoxInfo = new UIMessageBoxInfo();
        if (verifyFeedbackMsg.m_Result == Game.VerifyFeedbackMsg.Result.Succeed)
        {
            AppStore.Product product = this.ProductList.Find((AppStore.Product p) => p.ID == verifyFeedbackMsg.m_ProductID);
            // The balance is assigned from the server's total rather than incremented.
            Game.GameApp.Instance.SelfData.GoldCoin = verifyFeedbackMsg.m_GoldCoins;
            uimessageBoxInfo.infomation = string.Format(MainUIGeneral.FormatString(5000614), verifyFeedbackMsg.m_Number);
            // Each final result deletes the saved order and its retry counter, so no further
            // retries can read them.
            this._DeleteTempOrder();
            this.HandleStoreEventRecord();
        }
        else if (verifyFeedbackMsg.m_Result == Game.VerifyFeedbackMsg.Result.Failed)
        {
            uimessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000615);
            this._DeleteTempOrder();
        }
        else if (verifyFeedbackMsg.m_Result == Game.VerifyFeedbackMsg.Result.Already)
        {
            uimessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000615);
            this._DeleteTempOrder();
        }
        else if (verifyFeedbackMsg.m_Result == Game.VerifyFeedbackMsg.Result.Wait)
        {
            // The counter starts at 5 and ReconnetVerifyFeedback lowers it after each resend. Each
            // Wait while it is above 0 schedules another resend 2 s later, so there are at most
            // five resends, and a Wait at 0 counts as failure.
            if (0 < UserSaves.GetInt("TempOrderConnect", 0))
            {
                // Invoke calls by method name, so ReconnetVerifyFeedback must keep that exact
                // name.
                base.Invoke("ReconnetVerifyFeedback", 2f);
            }
            else
            {
                uimessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000615);
                this._DeleteTempOrder();
            }
        }
        else if (verifyFeedbackMsg.m_Result == Game.VerifyFeedbackMsg.Result.UnknowFault)
        {
            uimessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000615);
            this._DeleteTempOrder();
        }
        this.currentSelect = null;
        uimessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
        uimessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
        if (this.type == StoreCoinSelectPage.Type.Store)
        {
            Main.Instance.DisabelBottomButton(true);
        }
        UIMessageBox uimessageBox = UIMessageBox.Show(uimessageBoxInfo, this.PagePanel, new Action[]
        {
            delegate
            {
                if (verifyFeedbackMsg.m_Result == Game.VerifyFeedbackMsg.Result.Succeed)
                {
                    this.OnConfirmBuyOK(false, verifyFeedbackMsg.m_BasicNum);
                }
                else
                {
                    this.OnConfirmFail(false);
                }
            }
        });
        if (this.type == StoreCoinSelectPage.Type.Combat)
        {
            uimessageBox.transform.localPosition = this.CombatMesBoxPos;
        }
    }

    /// <summary>
    /// Rebuilds the saved order from TempOrder, turning each JSON value into a string (null becomes
    /// empty) because VerifyFeedback takes string values. It then re-registers _OnVerifyFeedback,
    /// resends the order and lowers the retry counter.
    /// </summary>
    public void ReconnetVerifyFeedback()
    {
        string @string = UserSaves.GetString("TempOrder", string.Empty);
        Dictionary<string, object> dictionary = MiniJSON.Json.Deserialize(@string) as Dictionary<string, object>;
        Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
        foreach (KeyValuePair<string, object> keyValuePair in dictionary)
        {
            dictionary2.Add(keyValuePair.Key, (keyValuePair.Value == null) ? string.Empty : keyValuePair.Value.ToString());
        }
        Game.GameApp.Instance.MsgHandler.Listener.OnVerifyFeedback = new MsgListener.Callback(this._OnVerifyFeedback);
        Game.GameApp.Instance.MsgHandler.VerifyFeedback(dictionary2);
        UserSaves.SetInt("TempOrderConnect", UserSaves.GetInt("TempOrderConnect", 0) - 1);
        Debug.Log(string.Format("ReconnetVerifyFeedback : {0}", @string));
    }

    /// <summary>
    /// Leave path that also destroys contents before popping. The gateway handler is detached first
    /// so a late gateway event cannot reach this page.
    /// </summary>
    public void OnLeaveCompleted()
    {
        if (this.paymentKind == Game.PaymentKind.Gateway)
        {
            Gateway.Instance.RemoveEventHandler(new Action<Gateway.Event, object>(this.GatewayHandler));
        }
        this.FakeHiding();
        this.manager.PopPage();
    }

    /// <summary>
    /// Combat leave path: after detaching the gateway handler, it instantiates the continue-game
    /// HUD from Resources and then pops this page.
    /// </summary>
    public void OnCombatLeaveCompleted()
    {
        if (this.paymentKind == Game.PaymentKind.Gateway)
        {
            Gateway.Instance.RemoveEventHandler(new Action<Gateway.Event, object>(this.GatewayHandler));
        }
        GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UILocal/HUD/HUD_ContinueGame")) as GameObject;
        gameObject.name = "HUD_ContinueGame";
        this.manager.PopPage();
    }

    /// <summary>
    /// Store leave path, reached through Invoke from OnBackClicked and PlayAndLeave; it only
    /// detaches the gateway handler and pops.
    /// </summary>
    public void OnLeaveCompleted2()
    {
        if (this.paymentKind == Game.PaymentKind.Gateway)
        {
            Gateway.Instance.RemoveEventHandler(new Action<Gateway.Event, object>(this.GatewayHandler));
        }
        this.manager.PopPage();
    }

    /// <summary>
    /// Runs 0.25 s after the "leave" clip starts. It destroys the contents, pushes the gift page
    /// and lifts the back-button block set in OnConfirmBuyOK.
    /// </summary>
    private void pushStoreGiftPageDisplay()
    {
        this.FakeHiding();
        this.manager.PushPage("StoreGiftPageDisplay");
        this.block = false;
    }

    private void enableBottomButton()
    {
        Main.Instance.DisabelBottomButton(false);
    }

    public void OnConfirmBuyOK(bool back, int goldCoin)
    {
        if (this.type == StoreCoinSelectPage.Type.Store)
        {
            Main instance = Main.Instance;
            instance.RefreshUserInfo();
            // The account-bind dialog is offered only to unbound users, only while the per-session
            // ask count is below its maximum, and only when no prepaid event is available; each
            // showing counts one ask.
            if (pelvoNo.BindType != pelvoNo.BindState.Binded && instance.AskToBindUserIDEnabled && instance.StoreAskAccountBind < instance.StoreMaxAskTime && Game.GameApp.Instance.ActivityData.GetAvailablePrepaidEvent() == null)
            {
                instance.ShowBindAccountDialog(null);
                instance.StoreAskAccountBind++;
            }
            else if (back)
            {
                this.OnBackClicked(true);
            }
        }
        if (this.type == StoreCoinSelectPage.Type.Store)
        {
            // Re-enables the bottom buttons disabled when the result box opened, after the same
            // kind of short delay used for the leave animation.
            base.Invoke("enableBottomButton", 0.24f);
        }
        this._m_prepaidEvent = Game.GameApp.Instance.ActivityData.GetAvailablePrepaidEvent();
        // Without a prepaid event the purchase flow ends here; the values below stay as they were.
        if (this._m_prepaidEvent == null)
        {
            return;
        }
        this._m_goldCoin = goldCoin;
        this._m_type = this.type;
        if (this.type == StoreCoinSelectPage.Type.Store)
        {
            // block stops OnBackClicked from starting a second leave during the 0.25 s before the
            // gift page is pushed.
            this.block = true;
            this.PlayAnimation("leave");
            base.Invoke("pushStoreGiftPageDisplay", 0.25f);
        }
        else if (this.type == StoreCoinSelectPage.Type.Combat)
        {
            // Combat pages push the gift page at once, without a leave animation, and keep their
            // contents.
            this.manager.PushPage("StoreGiftPageDisplay");
        }
    }

    public void OnConfirmFail(bool back)
    {
        if (this.type == StoreCoinSelectPage.Type.Store)
        {
            Main.Instance.RefreshUserInfo();
        }
        if (back)
        {
            this.OnBackClicked(true);
        }
    }

    public void OnBackClicked(bool left)
    {
        // While a gift-page handover is pending, back input is ignored.
        if (this.block)
        {
            return;
        }
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        this.PlayAnimation("leave");
        // The delay matches the start of the "leave" clip. Store pages use OnLeaveCompleted2, and
        // all other types use the combat path that spawns the continue-game HUD.
        base.Invoke((this.type != StoreCoinSelectPage.Type.Store) ? "OnCombatLeaveCompleted" : "OnLeaveCompleted2", 0.25f);
    }

    private void SetupUIWidgets(GameObject parent)
    {
        // The contents guard makes repeated calls no-ops until CleanPart clears contents.
        if (this.contents != null)
        {
            return;
        }
        if (this.panel == null)
        {
            this.panel = NGUITools.AddChild(parent);
            this.panel.name = "StoreCoinSelectPagePanel";
            this.panel.AddComponent<UIPanel>();
        }
        this.contents = NGUITools.AddChild(this.panel);
        this.contents.name = "StoreCoinSelectPagePanelContents";
        // Combat contents sit 200 units toward the camera on z, which keeps them in front of the
        // combat view.
        this.contents.transform.localPosition = ((this.type != StoreCoinSelectPage.Type.Combat) ? Vector3.zero : new Vector3(0f, 0f, -200f));
        // Order matters: PlayAnimation needs itemPanel from SetupItems and the clips from
        // SetupAnimations, and the arrows need contents to exist.
        this.SetupTimer();
        this.SetupAniTop();
        this.SetupItems();
        this.SetupArrow();
        this.SetupAnimations();
        this.PlayAnimation("enter");
    }

    private void PlayAnimation(string clipName)
    {
        // ExtractItems is called on the item panel before every clip.
        this.itemPanel.ExtractItems();
        // Without an Animation component (fewer than two clips configured) nothing plays, but the
        // callers' delayed Invokes still run.
        if (this.contents.animation != null)
        {
            this.contents.animation.Play(clipName);
        }
    }

    private void PlayAndLeave()
    {
        this.PlayAnimation("leave");
        base.Invoke((this.type != StoreCoinSelectPage.Type.Store) ? "OnCombatLeaveCompleted" : "OnLeaveCompleted2", 0.25f);
    }

    private void SetupAniTop()
    {
        // The top title's back button calls OnBackClicked directly.
        this.topTitle = UIGeneralTopTitle.ShowCustomTopTitle(this.contents, this.titlePrefab, CommonData.Instance.TranslatedString(5000616), CommonData.Instance.TranslatedString(5000011), new UIGeneralTopTitle.BtnCallBack(this.OnBackClicked), null, null);
        this.topTitle.gameObject.name = "Ani_Top";
        StoreEvent availableStoreEvent = Game.GameApp.Instance.ActivityData.GetAvailableStoreEvent();
        if (availableStoreEvent != null)
        {
            // With an active store event, the right label shows its start and end dates as
            // month/day through the localized format. Its position differs between Combat and
            // Store layouts.
            this.topTitle.rightSmallLabel.text = string.Format(MainUIGeneral.FormatString(5010005), availableStoreEvent.startTime.ToString("M/d"), availableStoreEvent.endTime.ToString("M/d"));
            this.topTitle.rightSmallLabel.pivot = UIWidget.Pivot.Right;
            this.topTitle.rightSmallLabel.transform.localPosition = ((this.type != StoreCoinSelectPage.Type.Combat) ? new Vector3(468f, 182f, -1f) : new Vector3(430f, 197f, -1f));
        }
    }

    private void SetupItems()
    {
        TouchScrollPanel.Properties properties = new TouchScrollPanel.Properties();
        properties.itemPrefab = (Resources.Load(this.itemPrefab) as GameObject);
        properties.pageDistance = 1024f;
        // Starts empty; EnterPage supplies the product array.
        properties.Data = new object[0];
        properties.layoutCallback = new TouchScrollPanel.LayoutPage(this.LayoutItems);
        properties.makeItemCallback = new TouchScrollPanel.MakeItem(this.MakeItem);
        // Six items per page; LayoutItems and UpdateArrows also assume six slots.
        properties.itemsPerPage = 6;
        properties.btnClickedCallback = new TouchScrollPanel.BtnClicked(this.OnBtnClicked);
        properties.scrollPageChanged = new TouchScrollPanel.PageChanged(this.OnPageChanged);
        this.itemPanel = TouchScrollPanel.CreatePanel(this.contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, properties);
    }

    private void LayoutItems(GameObject[] aniItems)
    {
        // Places six slots in two columns of three. i/3 picks the column: slots 0–2 at x = -210
        // and 3–5 at x = 210. i%3 picks the row: y = 120, 0 or -120, then shifted by -20. For
        // example, slot 0 lands at (-210, 100) and slot 5 at (210, -140).
        for (int i = 0; i < 6; i++)
        {
            Vector3 localPosition;
            localPosition = new Vector3();
            if (i / 3 == 0)
            {
                localPosition.x = -this.itemUnit.x;
            }
            else
            {
                localPosition.x = this.itemUnit.x;
            }
            if (i % 3 == 0)
            {
                localPosition.y = this.itemUnit.y;
            }
            else if (i % 3 == 2)
            {
                localPosition.y = -this.itemUnit.y;
            }
            localPosition.y += this.itemYShift;
            aniItems[i].transform.localPosition = localPosition;
        }
    }

    /// <summary>
    /// Item objects are reused across pages, so only the product is replaced each time. The button
    /// components are added once, detected by an existing UIButtonMessage.
    /// </summary>
    private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        StoreCoinSelectItem component = aniItem.GetComponent<StoreCoinSelectItem>();
        component.ProductInfo = (data as AppStore.Product);
        if (component.Button.GetComponent<UIButtonMessage>() == null)
        {
            // The click message goes to the item panel under the callbackAdapter name it supplies,
            // so each item needs no reference to this page.
            MainUIGeneral.AddUIButtonMessage(component.Button.gameObject, this.itemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(component.Button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(component.Button.gameObject);
        }
    }

    private void SetupArrow()
    {
        // The arrows start hidden; UpdateArrows shows them once paging runs.
        GameObject gameObject = NGUITools.AddChild(this.contents, Resources.Load(this.arrowPrefab) as GameObject);
        gameObject.name = "Ani_Arrow";
        this.leftArrow = gameObject.transform.FindChild("LButton").gameObject;
        if (this.type == StoreCoinSelectPage.Type.Store)
        {
            MainUIGeneral.AddCourseButton(this.leftArrow, "storecoinselectpage_switch", "prev");
        }
        // Clicks are sent by name to this object's EnterPreviousPage and EnterNextPage, so those
        // methods must stay public with these names.
        MainUIGeneral.AddUIButtonMessage(this.leftArrow, base.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(this.leftArrow, MainUIGeneral.SoundAgree);
        this.leftArrow.SetActive(false);
        this.rightArrow = gameObject.transform.FindChild("RButton").gameObject;
        if (this.type == StoreCoinSelectPage.Type.Store)
        {
            MainUIGeneral.AddCourseButton(this.rightArrow, "storecoinselectpage_switch", "next");
        }
        MainUIGeneral.AddUIButtonMessage(this.rightArrow, base.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(this.rightArrow, MainUIGeneral.SoundAgree);
        this.rightArrow.SetActive(false);
        gameObject.transform.localPosition = new Vector3(0f, this.itemYShift, -1f);
    }

    private void SetupAnimations()
    {
        // Clips are added only when at least two are configured: index 0 becomes "enter" and index
        // 1 becomes "leave". An existing Animation component is kept unchanged.
        if (this.contents.animation == null && this.coinSelectContentsAni.Length > 1)
        {
            this.contents.AddComponent<Animation>();
            this.contents.animation.AddClip(this.coinSelectContentsAni[0], "enter");
            this.contents.animation.AddClip(this.coinSelectContentsAni[1], "leave");
        }
    }

    public void EnterPreviousPage()
    {
        this.itemPanel.PrevPage();
        this.UpdateArrows();
    }

    public void EnterNextPage()
    {
        this.itemPanel.NextPage();
        this.UpdateArrows();
    }

    /// <summary>
    /// Hands the panel a fresh array copy of the current list and then sets the page. Update reuses
    /// this with the current page to refresh after a timer check.
    /// </summary>
    private void EnterPage(int to)
    {
        this.page = to;
        this.itemPanel.Data = this.productList.ToArray();
        this.itemPanel.Page = to;
    }

    /// <summary>
    /// Scroll callback keeps page in step with swipes so the arrows and later refreshes use the
    /// panel's page.
    /// </summary>
    private void OnPageChanged(TouchScrollPanel src)
    {
        this.page = this.itemPanel.Page;
        this.UpdateArrows();
    }

    private void UpdateArrows()
    {
        // Gives the last page index. For 7 products: 7/6 = 1, remainder 1, so index 1. For 12: 2 -
        // 1 = 1. For 6: 0. For 0: -1, which hides the right arrow on page 0.
        int num = this.ProductList.Count / 6 + ((this.ProductList.Count % 6 != 0) ? 0 : -1);
        if (this.page == 0)
        {
            this.leftArrow.SetActive(false);
        }
        else
        {
            this.leftArrow.SetActive(true);
        }
        if (this.page >= num)
        {
            this.rightArrow.SetActive(false);
        }
        else
        {
            this.rightArrow.SetActive(true);
        }
    }

    private void SetupTimer()
    {
        // A timer exists only while a store event is available, so Update polls only during an
        // event. Each call creates a new timer.
        this.currentStoreEvent = Game.GameApp.Instance.ActivityData.GetAvailableStoreEvent();
        this.checkEventTimer = ((this.currentStoreEvent != null) ? new GameTimer(10f) : null);
    }

    private void SetupTopLabelInfo()
    {
        StoreEvent availableStoreEvent = Game.GameApp.Instance.ActivityData.GetAvailableStoreEvent();
        if (availableStoreEvent != null)
        {
            // Same label layout as SetupAniTop, reapplied after each timer check in case the event
            // changed.
            this.topTitle.rightSmallLabel.text = string.Format(MainUIGeneral.FormatString(5010005), availableStoreEvent.startTime.ToString("M/d"), availableStoreEvent.endTime.ToString("M/d"));
            this.topTitle.rightSmallLabel.pivot = UIWidget.Pivot.Right;
            this.topTitle.rightSmallLabel.transform.localPosition = ((this.type != StoreCoinSelectPage.Type.Combat) ? new Vector3(468f, 182f, -1f) : new Vector3(430f, 197f, -1f));
        }
        else
        {
            // Once the event has ended, the date label is cleared and the stater value for store
            // activity is set, as in Update.
            this.topTitle.rightSmallLabel.text = string.Empty;
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.StoreActivity);
        }
    }

    /// <summary>
    /// Removing both keys ends any pending Wait retries, since ReconnetVerifyFeedback is only
    /// scheduled while TempOrderConnect is above 0.
    /// </summary>
    private void _DeleteTempOrder()
    {
        UserSaves.DeleteKey("TempOrder");
        UserSaves.DeleteKey("TempOrderConnect");
    }

    /// <summary>
    /// Removes only the contents and keeps the panel for Hide to destroy. Destroy takes effect at
    /// the end of the frame, while CleanPart nulls the references at once so SetupUIWidgets can
    /// rebuild.
    /// </summary>
    private void FakeHiding()
    {
        UnityEngine.Object.Destroy(this.contents);
        this.CleanPart();
    }

    private void CleanPart()
    {
        this.contents = null;
        this.leftArrow = null;
        this.rightArrow = null;
        this.itemPanel = null;
    }

    /// <summary>
    /// Full reset after Hide. It clears the product list, host page and selection, and disposes the
    /// event timer so Update stops polling.
    /// </summary>
    private void CleanUp()
    {
        this.CleanPart();
        this.productList = null;
        this.panel = null;
        this.page = 0;
        this.currentSelect = null;
        this.tmp = null;
        this.topTitle = null;
        if (this.checkEventTimer != null)
        {
            this.checkEventTimer.Dispose();
            this.checkEventTimer = null;
        }
    }

    /// <summary>
    /// Unity destroy callback that drops every reference and disposes the timer, as CleanUp does,
    /// and also clears the serialized prefab paths and clips.
    /// </summary>
    private void OnDestroy()
    {
        this.coinSelectContentsAni = null;
        this.itemPrefab = null;
        this.arrowPrefab = null;
        this.panel = null;
        this.contents = null;
        this.leftArrow = null;
        this.rightArrow = null;
        this.itemPanel = null;
        this.manager = null;
        this.tmp = null;
        this.productList = null;
        this.currentSelect = null;
        this.topTitle = null;
        if (this.checkEventTimer != null)
        {
            this.checkEventTimer.Dispose();
            this.checkEventTimer = null;
        }
    }

    private void SetupGateway()
    {
        // Relies on tmp set by Show. The widgets are built with no product list because the
        // gateway shows its own order page, and no page is entered.
        this.SetupUIWidgets(this.tmp.PagePanel.gameObject);
        this.tmp = null;
        // The handler stays registered until one of the leave methods removes it for the Gateway
        // kind.
        Gateway.Instance.AddEventHandler(new Action<Gateway.Event, object>(this.GatewayHandler));
        Gateway.Instance.OrderPage();
    }

    private void GatewayHandler(Gateway.Event e, object o)
    {
        Debug.Log(string.Format("StoreCoinSelectPage::GatewayHandler event={0}, o={1}", e, (o == null) ? "null" : o.ToString()));
        switch (e)
        {
            case Gateway.Event.PayOK:
            {
                Gateway.PaidInfo payment = o as Gateway.PaidInfo;
                // The paid amount is added locally. After confirmation, OnConfirmBuyOK runs with
                // back true, so the page leaves unless the bind dialog or the gift page takes
                // over.
                Game.GameApp.Instance.SelfData.GoldCoin += payment.goldCoin;
                if (this.type == StoreCoinSelectPage.Type.Store)
                {
                    Main.Instance.DisabelBottomButton(true);
                }
                UIMessageBox.Show(this.PagePanel, CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(5000614), payment.goldCoin), CommonData.Instance.TranslatedString(5000014), delegate
                {
                    this.OnConfirmBuyOK(true, payment.goldCoin);
                });
                break;
            }
            case Gateway.Event.PayCancel:
                // Cancelling on the gateway leaves the page the same way as the back button.
                this.OnBackClicked(true);
                break;
            case Gateway.Event.ConnectFailed:
                // A connection failure offers to reopen the order page or go back to login.
                UIMessageBox.Show(this.PagePanel, 5000031, 5000076, 5000024, delegate
                {
                    Gateway.Instance.OrderPage();
                }, 5000023, delegate
                {
                    Game.GameApp.Instance.BackToLogin();
                });
                break;
            default:
                // Any other gateway event is treated as a failed payment, and confirming it leaves
                // the page.
                UIMessageBox.Show(this.PagePanel, 5000031, 5000615, 5000014, delegate
                {
                    this.OnConfirmFail(true);
                });
                break;
        }
    }


    /// <summary>
    /// Stays Num until OnConfirmBuyOK copies type when a prepaid event is available.
    /// </summary>
    private StoreCoinSelectPage.Type _m_type = StoreCoinSelectPage.Type.Num;

    private int _m_goldCoin;

    private PrepaidEvent _m_prepaidEvent;

    [SerializeField]
    private AnimationClip[] coinSelectContentsAni;

    [SerializeField]
    private StoreCoinSelectPage.Type type = StoreCoinSelectPage.Type.Store;

    [SerializeField]
    private string titlePrefab = "UILocal/Prefabs/Top_Ani";

    [SerializeField]
    private string itemPrefab = "UILocal/Prefabs/StoreCoinSelectPageItem";

    [SerializeField]
    private string arrowPrefab = "UILocal/Prefabs/Ani_Arrow";

    private GameObject panel;

    /// <summary>
    /// Child of panel holding all widgets. FakeHiding can destroy it on its own while the panel
    /// stays.
    /// </summary>
    private GameObject contents;

    private GameObject leftArrow;

    private GameObject rightArrow;

    private TouchScrollPanel itemPanel;

    private UIPageManager manager;

    /// <summary>
    /// Host page from Show, used once as the parent for the first widget build and then cleared.
    /// </summary>
    private UIPageManager.UIPage tmp;

    private int page;

    private List<AppStore.Product> productList;

    private AppStore.Product currentSelect;

    private Game.PaymentKind paymentKind;

    /// <summary>
    /// Message boxes on Combat pages move here so they sit in front of the contents placed at z
    /// -200.
    /// </summary>
    private Vector3 CombatMesBoxPos = new Vector3(0f, 0f, -250f);

    private SortButtonPage optionsPage;

    private StoreEvent currentStoreEvent;

    /// <summary>
    /// Half-spacing of the item grid: columns at x = ±210 and rows at y = 120, 0 and -120.
    /// </summary>
    private Vector2 itemUnit = new Vector2(210f, 120f);

    private float itemYShift = -20f;

    private GameTimer checkEventTimer;

    private UIGeneralTopTitle topTitle;

    /// <summary>
    /// True only between a Store-page handover in OnConfirmBuyOK and pushStoreGiftPageDisplay.
    /// </summary>
    private bool block;

    private float productGotTime = -60f;

    /// <summary>
    /// Payment chooser positions indexed by [option count - 1, (int)type]; the first z is for
    /// Combat and the second for Store.
    /// </summary>
    private Vector3[,] optionsPos = new Vector3[,]
    {
        {
            new Vector3(0f, 0f, -250f),
            new Vector3(0f, 0f, -20f)
        },
        {
            new Vector3(0f, -80f, -250f),
            new Vector3(0f, -80f, -20f)
        },
        {
            new Vector3(0f, -35f, -250f),
            new Vector3(0f, -35f, -20f)
        }
    };

    public enum Type
    {
        Combat,
        Store,
        /// <summary>
        /// Serves as the unset value of _m_type.
        /// </summary>
        Num
    }
}
