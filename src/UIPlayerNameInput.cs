/*
 * Name-entry page built by UIPageManager. Show adds a panel under the calling page's panel,
 * instantiates the name-input prefab and routes its OK and reset buttons to OnBtnClicked. OK sends
 * the typed name to the message handler for validation. On success the name is stored in
 * UpdatePage.Instance.PlayerName, and 0.25 s later the contents are destroyed and UICampSelectPage
 * is pushed. Each recognised error opens a message box instead. Widgets are read by fixed index
 * from the prefab's WidgetsCollector, so the prefab's order must match the accessor properties.
 */
using UnityEngine;
using Game;

public class UIPlayerNameInput : UIPageManager.UIPage
{
    public AnimationClip[] PageContentsAni;
    private UIPageManager manager = null;
    private GameObject panel = null;
    private GameObject contents = null;
    private WidgetsCollector widgets = null;

    public override string Name
    {
        get { return "PlayerNameInput"; }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // Non-null contents means the page is already built, so a second copy of the prefab is not
        // added.
        if (contents != null)
        {
            return;
        }

        // FakeHiding clears only contents, so a later Show reuses this panel and adds fresh
        // contents to it.
        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.AddComponent<UIPanel>();
            panel.name = "NameInputPanel";
        }
		
		contents = NGUITools.AddChild(panel);
		contents.name = "NameInputContents";
		
		SetupUIWidgets();
        PlayAnimation("enter");
    }

    public override void Hide()
    {
        // The contents are a child of the panel and go with it, which is why both references are
        // cleared afterwards.
        DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public void OnBtnClicked(GameObject src)
    {
        if (src == OKButton)
        {
            ConfirmName();
        }
        else if (src == ResetButton)
        {
            NameInput.text = string.Empty;
        }
    }

    private void ConfirmName()
    {
        // The reply arrives as a generic message and is cast. m_Error1 selects the case. For the
        // character and length errors, m_Error2 is the text formatted into the message. An
        // unrecognised error string shows nothing and leaves the page as it is.
        GameApp.Instance.MsgHandler.ValidateName(NameInput.text, (msg)=>{
			ValidateNameMsg validateNameMsg = (ValidateNameMsg)msg;
			if (validateNameMsg.m_Result)
			{
				ConfirmNameFinish();
			}
			else if ( validateNameMsg.m_Error1=="player exist" )
			{
				UIMessageBox.Show(this.PagePanel,
				                  5001021,
				                  5001022,
				                  5000014, null);
			}
			else if ( validateNameMsg.m_Error1=="invalid characters" )
			{
				string invalidName = validateNameMsg.m_Error2;
			    string msg1 = string.Format(MainUIGeneral.FormatString(5001012), invalidName);
				UIMessageBox.Show(this.PagePanel,
				                  MainUIGeneral.FormatString(5001011),
				                  msg1,
				                  MainUIGeneral.FormatString(5000014), null);
			}
			else if ( validateNameMsg.m_Error1=="invalid length" )
			{
				string invalidName = validateNameMsg.m_Error2;
				string msg1 = string.Format(MainUIGeneral.FormatString(5001032), invalidName);
				UIMessageBox.Show(this.PagePanel,
				                  MainUIGeneral.FormatString(5001031),
				                  msg1,
				                  MainUIGeneral.FormatString(5000014), null);
			}
        });
    }

    private void ConfirmNameFinish()
    {
        UpdatePage.Instance.PlayerName = NameInput.text;
        PlayLeave();
    }

    private void PlayLeave()
    {
        PlayAnimation("leave");
        // Invoke finds OnLeaveCompleted by its string name, so renaming that method stops the move
        // to the next page without any error.
        Invoke("OnLeaveCompleted", 0.25f);
    }

    private void PlayAnimation(string clipName)
    {
    }

    public void OnLeaveCompleted()
    {
        FakeHiding();
        manager.PushPage("UICampSelectPage");
    }

    /// <summary>
    /// Index 0 is the OK button. The properties below read index 1 reset button, 2 input field, 3
    /// rule label and 4 top label.
    /// </summary>
    private GameObject OKButton
    {
        get { return widgets.collects[0] as GameObject; }
    }

    private GameObject ResetButton
    {
        get { return widgets.collects[1] as GameObject; }
    }

    private UIInput NameInput
    {
        get { return (widgets.collects[2] as GameObject).GetComponent<UIInput>(); }
    }

    private UILabel NameRule
    {
        get { return (widgets.collects[3] as GameObject).GetComponent<UILabel>(); }
    }
	
	private UILabel TopLabel
	{
		get { return (widgets.collects[4] as GameObject).GetComponent<UILabel>(); }
	}
    private void Start()
    {
    }
	private void SetupUIWidgets()
    {
        GameObject newWidget = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/NameInputContent") as GameObject);
        // widgets must be set before any index-based accessor is used; every button and label
        // setup below depends on it.
        widgets = newWidget.GetComponent<WidgetsCollector>();

        SetupButton(OKButton, MainUIGeneral.FormatString(5000014));
        SetupButton(ResetButton, MainUIGeneral.FormatString(5000025));
        NameInput.defaultText = string.Empty;
        // The field is prefilled from UpdatePage.Instance.PlayerName, so reopening the page shows
        // whatever name is held there.
        NameInput.text = UpdatePage.Instance.PlayerName;
        NameRule.text = MainUIGeneral.FormatString(5001003);
		
		TopLabel.text = MainUIGeneral.FormatString(5001006);
    }

    private void SetupButton(GameObject button, string text)
    {
        button.GetComponentInChildren<UILabel>().text = text;
        // Clicks arrive by message at OnBtnClicked on this page's GameObject, which tells the
        // buttons apart by reference.
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button); 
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

    private void FakeHiding()
    {
        Destroy(contents);
        CleanPart();
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
