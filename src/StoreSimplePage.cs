/*
 * Presents a one-step store purchase chosen by the serialized pageToShow value: stamina recovery,
 * card box capacity, friend slots or vitality. Show builds a panel and a contents child, adds the
 * top title bar, plays the enter clip, then SetupMain opens a dialog whose text depends on the
 * player's current totals and gold coins. Confirming a purchase registers a response handler on
 * the shared message listener before sending the request, and that handler shows a result dialog
 * whose OK button pops the page. A shortage of coins leads to the coin selection page after the
 * leave clip, and Hide destroys everything so the next Show rebuilds it.
 */
using Game;
using System;
using UnityEngine;

public class StoreSimplePage : UIPageManager.UIPage
{
    public enum Type
    {
        Stamina,
        Box,
        Friend,
        Vitality,
    }

    /// <summary>
    /// Chooses which SetupMain_ branch runs; any value other than Stamina, Box or Friend ends up in
    /// the vitality branch.
    /// </summary>
    [SerializeField]
    private StoreSimplePage.Type pageToShow;
    [SerializeField]
    private string pageName = string.Empty;
    [SerializeField]
    private int titleStringID;
    /// <summary>
    /// Needs at least two clips: index 0 is registered as "enter" and index 1 as "leave" in
    /// SetupAnimations.
    /// </summary>
    [SerializeField]
    private AnimationClip[] storePageContentsAni;

    private UIPageManager manager;

    private PlayerData SelfData { get { return GameApp.Instance.SelfData; } }

    /// <summary>
    /// panel survives FakeHiding and is cleared only by Hide, while contents is rebuilt on each
    /// Show that follows FakeHiding or Hide.
    /// </summary>
    private GameObject panel;
    private GameObject contents;

    public override string Name { get { return pageName; } }

    // Interface-related
    // When the page is shown
    public override void Show(UIPageManager.UIPage p)
    {
        // The panel of the page passed in becomes the parent of this page's own panel.
        SetupUIWidgets(p.PagePanel.gameObject);
    }

    // Immediately hides the entire page
    public override void Hide()
    {
        // DestroyImmediate removes the panel and its contents child in the same frame; CleanUp
        // then nulls both fields so the next Show creates them again.
        DestroyImmediate(panel);
        CleanUp();
    }


    /// <summary>
    /// Throws until SetupUIWidgets has created the panel, so the dialogs that pass this.PagePanel
    /// can only open after Show.
    /// </summary>
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    //==========================================
    // 1. Start - Start page UI widgets
    //==========================================
    private void SetupUIWidgets(GameObject parent)
    {
        // A non-null contents means the page is already built, and returning keeps a second Show
        // from stacking duplicate widgets. After FakeHiding, contents is null but panel remains,
        // so only the contents part below runs.
        if (contents != null)
            return;

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "StoreSimplePagePanel";
            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "StoreSimplePageContents";
        contents.transform.localPosition = Vector3.zero;

        // Order matters: the title bar and the dialogs are built after contents exists, and
        // SetupAnimations must run before the enter clip is played.
        SetupAniTop();
        SetupMain();

        SetupAnimations();
        PlayAnimation("enter", null);
    }

    private void PlayAnimation(string clipName, string callback)
    {
        // Invoke looks the callback up by method name after 0.25 seconds, so the string must match
        // a method on this class exactly; a null or empty name only plays the clip.
        contents.animation.Play(clipName);
        if (!string.IsNullOrEmpty(callback))
            Invoke(callback, 0.25f);
    }

    private void SetupAniTop()
    {
        string title = CommonData.Instance.TranslatedString(titleStringID);
        string btnTitle = CommonData.Instance.TranslatedString(5000011);

        UIGeneralTopTitle top = UIGeneralTopTitle.ShowTopTitle(
            contents, title, btnTitle, OnBackClicked, null, null);

        top.gameObject.name = "Ani_Top";
    }

    private void SetupMain()
    {
        // Any Type not matched here, which is only Vitality, falls to the final branch.
        if (pageToShow == Type.Stamina)
        {
            SetupMain_Stamina();
        }
        else if (pageToShow == Type.Box)
        {
            SetupMain_Box();
        }
        else if (pageToShow == Type.Friend)
        {
            SetupMain_Friend();
        }
        else
        {
            SetupMain_Vitality();
        }
    }

    /// <summary>
    /// message is either a ready string or an int translation ID; anything else fails the (int)
    /// cast, and a null message throws at GetType. okID and cancelID are translation IDs for the
    /// two button labels.
    /// </summary>
    private void ShowAnsDialog(object message, int okID, Action ok,
        int cancelID, Action cancel, UIWidget.Pivot pivot)
    {
        UIMessageBox.Show(new UIMessageBoxInfo
        {
            title = CommonData.Instance.TranslatedString(5000031),
            infomation = (message.GetType() == typeof(string)) ? (string)message : CommonData.Instance.TranslatedString((int)message),
            infoPivot = pivot,
            okString = CommonData.Instance.TranslatedString(okID),
            cancelBtnstring = CommonData.Instance.TranslatedString(cancelID),
        }, this.PagePanel, ok, cancel);
    }

    /// <summary>
    /// Single-button variant of ShowAnsDialog with the same string-or-ID message rule and the
    /// default text pivot.
    /// </summary>
    private void ShowNotifyDialog(object message, int okID, Action ok)
    {
        UIMessageBox.Show(new UIMessageBoxInfo
        {
            title = CommonData.Instance.TranslatedString(5000031),
            infomation = (message.GetType() == typeof(string)) ? (string)message : CommonData.Instance.TranslatedString((int)message),
            okString = CommonData.Instance.TranslatedString(okID),
        }, this.PagePanel, ok);
    }

    private void SetupMain_Stamina()
    {
        var price = CommonData.Instance.StaminaPrice();
        var recovered = CommonData.Instance.StaminaRecovery();
        var staminaMax = CommonData.Instance.StaminaMax();
        // The recovery amount is the larger of the player's MaxStamina and the configured lower
        // bound: with MaxStamina 80 and a bound of 100 it is 100.
        var singleRecovered = GameApp.Instance.SelfData.MaxStamina;
        var singleRecoverLowerBound = CommonData.Instance.StaminaRecoveryLowerBound();
        singleRecovered = (singleRecovered > singleRecoverLowerBound) ? singleRecovered : singleRecoverLowerBound;

        // Capacity is checked before coins, so a player near the cap sees the capacity dialog even
        // when short of coins. Example: total 150, recovery 100 and cap 200 give 250 > 200, so no
        // purchase is offered.
        if (SelfData.StaminaTotal + singleRecovered > staminaMax)
        {
            ShowNotifyDialog(5000623, 5000014, OnLeaveCompleted2); // display MaxCapacity

        }
        else if (SelfData.GoldCoin < price)
        {
            ShowAnsDialog(5000624, 5000613, OnCoinPurchaseConfirmed, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
        }
        else
        {
            // Format placeholders: {0} is the price and {1} the amount recovered.
            string message = string.Format(MainUIGeneral.FormatString(5000621), price, singleRecovered);
            ShowAnsDialog(message, 5000014, OnConfirmToRecoverStamina, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
        }
    }

    /// <summary>
    /// Plays the leave clip, then switches to the coin page 0.25 seconds later through
    /// OnLeaveCompleted_Coin.
    /// </summary>
    private void OnCoinPurchaseConfirmed()
    {
        PlayAnimation("leave", "OnLeaveCompleted_Coin");
    }

    private void OnLeaveCompleted_Coin()
    {
        // Removes only contents and keeps panel, so when this page is shown again SetupUIWidgets
        // rebuilds contents inside the same panel.
        FakeHiding();

        manager.PushPage("StoreCoinSelectPage");
    }

    private void OnConfirmToRecoverStamina()
    {
        // The listener slot is shared by the three purchase flows; setting it before sending
        // routes the reply here rather than to a handler set by an earlier flow.
        GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = new MsgListener.Callback(OnRecoverStamina);
        GameApp.Instance.MsgHandler.PurchaseProduct(ProductType.RecoverStamina, GLib.GUtTime.TimeStamp);
    }

    private void OnRecoverStamina(WebMsg msg)
    {
        PurchaseProductMsg response = (PurchaseProductMsg)msg;
        // A nonzero ErrorCode gets the generic failure dialog; otherwise m_Result picks the
        // dialog, with Duplicated handled the same as Success.
        if (response.ErrorCode == 0)
        {
            if (response.m_Result == PurchaseProductResult.Success ||
                response.m_Result == PurchaseProductResult.Duplicated)
            {
                ValuePotion.Instance.TrackEvent("recover_stamina", (double)response.m_Price);
                Main.Instance.RefreshUserInfo();
                LocalNotificationManager.PushNotificationByType(
                    LocalNotificationManager.NotificationType.Statmina
                );
                ShowNotifyDialog(5000622, 5000014, OnLeaveCompleted2);
            }
            else if (response.m_Result == PurchaseProductResult.MaxCapacity)
            {
                ShowNotifyDialog(5000623, 5000014, OnLeaveCompleted2);
            }
            else if (response.m_Result == PurchaseProductResult.NotEnoughtCoin)
            {
                ShowAnsDialog(5000624, 5000613, OnCoinPurchaseConfirmed, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
            }
        }
        else
        {
            ShowNotifyDialog(5000615, 5000014, OnLeaveCompleted2);
        }
    }




    private void SetupMain_Box()
    {
        var price = CommonData.Instance.ExtendingCardCapacityPrice();
        var extended = CommonData.Instance.GetCardExtendingCapacity();
        // Projected capacity after one extension is compared with the maximum: 90 cards plus 5
        // against a maximum of 100 gives 95, so the purchase is offered. The check uses >, so
        // reaching the maximum exactly is allowed.
        var capacity = SelfData.CardCapacity + extended;

        if (capacity > CommonData.Instance.GetCardCapacityMax())
        {
            ShowNotifyDialog(5000631, 5000014, OnLeaveCompleted2); // display MaxCapacity

        }
        else if (SelfData.GoldCoin < price)
        {
            ShowAnsDialog(5000624, 5000613, OnCoinPurchaseConfirmed, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
        }
        else
        {
            // {0} is the extension amount, {1} the price and {2} the current capacity.
            string message = string.Format(MainUIGeneral.FormatString(5000632), extended, price, SelfData.CardCapacity);
            ShowAnsDialog(message, 5000014, OnExtendingBoxConfirmed, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
        }
    }

    private void OnExtendingBoxConfirmed()
    {
        GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = new MsgListener.Callback(OnExtendCardCapacity);
        GameApp.Instance.MsgHandler.PurchaseProduct(ProductType.ExtendCardCapacity, GLib.GUtTime.TimeStamp);
    }

    private void OnExtendCardCapacity(WebMsg msg)
    {
        PurchaseProductMsg response = (PurchaseProductMsg)msg;
        if (response.ErrorCode == 0)
        {
            if (response.m_Result == PurchaseProductResult.Success ||
                response.m_Result == PurchaseProductResult.Duplicated)
            {
                ValuePotion.Instance.TrackEvent("extend_card_capacity", (double)response.m_Price);
                Main.Instance.RefreshUserInfo();
                string message = string.Format(MainUIGeneral.FormatString(5000633), SelfData.CardCapacity);
                ShowNotifyDialog(message, 5000014, OnLeaveCompleted2);
            }
            else if (response.m_Result == PurchaseProductResult.MaxCapacity)
            {
                ShowNotifyDialog(5000631, 5000014, OnLeaveCompleted2);
            }
            else if (response.m_Result == PurchaseProductResult.NotEnoughtCoin)
            {
                ShowAnsDialog(5000624, 5000613, OnCoinPurchaseConfirmed, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
            }
        }
        else
        {
            ShowNotifyDialog(5000615, 5000014, OnLeaveCompleted2);
        }
    }




    private void SetupMain_Friend()
    {
        var price = CommonData.Instance.GetExtendingFriendNumPrice();
        var extended = CommonData.Instance.GetFriendExtendingNum();
        // Same projected-limit check as the box flow, applied to the friend limit plus the
        // extension amount.
        var maxNum = SelfData.MaxFriendNum + extended;

        if (maxNum > CommonData.Instance.GetFriendNumMax())
        {
            ShowNotifyDialog(5000641, 5000014, OnLeaveCompleted2); // display MaxCapacity

        }
        else if (SelfData.GoldCoin < price)
        {
            ShowAnsDialog(5000624, 5000613, OnCoinPurchaseConfirmed, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
        }
        else
        {
            string message = string.Format(MainUIGeneral.FormatString(5000642), extended, price, SelfData.MaxFriendNum);
            ShowAnsDialog(message, 5000014, OnConfirmToExtendFriendNum, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
        }
    }

    private void OnConfirmToExtendFriendNum()
    {
        GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = new MsgListener.Callback(OnExtendFriendNum);
        GameApp.Instance.MsgHandler.PurchaseProduct(ProductType.ExtendFriendNum, GLib.GUtTime.TimeStamp);
    }

    private void OnExtendFriendNum(WebMsg msg)
    {
        PurchaseProductMsg response = (PurchaseProductMsg)msg;
        if (response.ErrorCode == 0)
        {
            if (response.m_Result == PurchaseProductResult.Success ||
                response.m_Result == PurchaseProductResult.Duplicated)
            {
                ValuePotion.Instance.TrackEvent("extend_friend_capacity", (double)response.m_Price);
                Main.Instance.RefreshUserInfo();
                string message = string.Format(MainUIGeneral.FormatString(5000643), SelfData.MaxFriendNum);
                ShowNotifyDialog(message, 5000014, OnLeaveCompleted2);
            }
            else if (response.m_Result == PurchaseProductResult.MaxCapacity)
            {
                ShowNotifyDialog(5000641, 5000014, OnLeaveCompleted2);
            }
            else if (response.m_Result == PurchaseProductResult.NotEnoughtCoin)
            {
                ShowAnsDialog(5000624, 5000613, OnCoinPurchaseConfirmed, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
            }
        }
        else
        {
            ShowNotifyDialog(5000615, 5000014, OnLeaveCompleted2);
        }
    }

    private void SetupAnimations()
    {
        // The Animation component and its two clips are added only when contents has no Animation
        // yet; an existing one keeps its clips.
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(storePageContentsAni[0], "enter");
            contents.animation.AddClip(storePageContentsAni[1], "leave");
        }
    }

    private void FakeHiding()
    {
        // Destroy takes effect at the end of the frame, unlike the DestroyImmediate in Hide, while
        // the field is cleared at once so a later Show rebuilds contents.
        Destroy(contents);
        CleanPart();
    }

    private void CleanPart()
    {
        contents = null;
    }

    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    void OnDestroy()
    {
        storePageContentsAni = null;
        manager = null;
        panel = null;
        contents = null;
    }

    // Common callbacks
    private void OnBtnClicked(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
    }

    private void OnBackClicked(bool left)
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);

        // The pop is scheduled on its own, after the same 0.25 seconds the other leave paths wait.
        PlayAnimation("leave", null);
        Invoke("OnLeaveCompleted2", 0.25f);
    }

    private void OnLeaveCompleted()
    {
        PlayAnimation("leave", "OnLeaveCompleted2");
    }

    /// <summary>
    /// Pops this page off the manager; most dialog OK and cancel buttons route here.
    /// </summary>
    private void OnLeaveCompleted2()
    {
        manager.PopPage();
    }




    
    private void SetupMain_Vitality()
    {
        var vitality = GameApp.Instance.SelfData.Vitality;
        var maxVitality = GameApp.Instance.SelfData.MaxVitality;
		// RecoverVitality receives the coin-page and pop callbacks so its dialogs leave the same
		// way as the other flows, and its canRecover flag decides whether the price dialog is
		// offered.
		RecoverVitality recoverVitality = new RecoverVitality(this.PagePanel, OnCoinPurchaseConfirmed, OnLeaveCompleted2, null);
        // A full vitality bar is checked first, so it takes precedence over a lack of coins.
        if (vitality >= maxVitality)
        {
            recoverVitality.ShowVitalityIsFull();
        }
        else if (!recoverVitality.canRecover)
        {
            recoverVitality.ShowGoldCoinNotEnought();
        }
        else
        {
            // The confirm callback captures recoverVitality and calls Recover on it; dismissing
            // pops the page.
            recoverVitality.ShowRecoverPrice(() =>
                {
                    recoverVitality.Recover();
                }, OnLeaveCompleted2);
        }
    }
}
