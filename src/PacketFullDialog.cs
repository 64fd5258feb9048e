/*
 * Warns that the card album holds more cards than its capacity and offers three ways out: extend
 * storage, upgrade cards or sell them. Show instantiates the dialog in front of parent and hands
 * it the page manager. Each button advances the tutorial step for that button and records a page
 * name; 0.1 s later HoldDestroy removes the dialog and pushes that page.
 */
#region

using Game;
using UnityEngine;
using Resources = UnityEngine.Resources;

#endregion

public class PacketFullDialog : MonoBehaviour
{
    public UILabel title;
    public UILabel line1;
    public UILabel line2;
    public UILabel line3;
    public GameObject extendBtn;
    public GameObject upgradeBtn;
    public GameObject sellBtn;
    private UIPageManager manager;
    private StoreSimplePage.Type pageToShow = StoreSimplePage.Type.Box;
    private string pushPage = string.Empty;

    public StoreSimplePage.Type PageToShow
    {
        // pageToShow is not reassigned in this class, so this returns Box.
        get { return pageToShow; }
    }

    public static PacketFullDialog Show(GameObject parent, UIPageManager manager)
    {
        GameObject messageBox = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/PacketFullDialogPanel") as GameObject);
        // z -50 places the dialog in front of the parent's other widgets.
        messageBox.transform.localPosition = new Vector3(0, 0, -50f);
        messageBox.GetComponent<PacketFullDialog>().manager = manager;
        return messageBox.GetComponent<PacketFullDialog>();
    }

    private void Start()
    {
        SetupLabels();
        SetupButtons();
    }

    public void Extend()
    {
        // NextStep receives the CourseButton that SetupButtons added through AddCourseButton, so
        // SetupButtons has to run in Start before any click.
        CourseManager.Instance.NextStep(extendBtn.GetComponent<CourseButton>());
        pushPage = "StoreBoxExtendPage";
        Invoke("HoldDestroy", 0.1f);
    }

    public void Upgrade()
    {
        CourseManager.Instance.NextStep(upgradeBtn.GetComponent<CourseButton>());
        pushPage = "UIFeedCardPage";
        Invoke("HoldDestroy", 0.1f);
    }

    public void Sell()
    {
        CourseManager.Instance.NextStep(sellBtn.GetComponent<CourseButton>());

        pushPage = "UICardSale";
        Invoke("HoldDestroy", 0.1f);
    }

    private void SetupLabels()
    {
        title.text = CommonData.Instance.TranslatedString(5000032); // 道具欉滿
        // Shows how many cards exceed capacity: 105 cards with a capacity of 100 shows 5.
        line1.text = string.Format(
            MainUIGeneral.FormatString(5000033),
            GameApp.Instance.SelfData.CardAlbum.Count - GameApp.Instance.SelfData.CardCapacity);
        line2.text = MainUIGeneral.FormatString(5000034); // 可以自由購買欉子來收妝道具。
        line3.text = string.Empty;
    }

    private void SetupButtons()
    {
        MainUIGeneral.AddUIButtonMessage(extendBtn, gameObject, "Extend", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(extendBtn, "packetfulldialog", "extend");
        MainUIGeneral.AddUIButtonSoundPlayer(extendBtn, MainUIGeneral.SoundAgree);
        extendBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000035);

        MainUIGeneral.AddUIButtonMessage(upgradeBtn, gameObject, "Upgrade", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(upgradeBtn, "packetfulldialog", "upgrade");
        MainUIGeneral.AddUIButtonSoundPlayer(upgradeBtn, MainUIGeneral.SoundAgree);
        upgradeBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000142);

        MainUIGeneral.AddUIButtonMessage(sellBtn, gameObject, "Sell", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(sellBtn, "packetfulldialog", "sell");
        MainUIGeneral.AddUIButtonSoundPlayer(sellBtn, MainUIGeneral.SoundAgree);
        sellBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000145);
    }

    private void HoldDestroy()
    {
        Destroy(gameObject);
        // Destroy is deferred to the end of the frame in Unity, so OnDestroy has not yet nulled
        // manager when PushPage runs.
        manager.PushPage(pushPage);
    }

    private void OnDestroy()
    {
        title = line1 = line2 = line3 = null;
        extendBtn = upgradeBtn = sellBtn = null;
        manager = null;
    }    
}
