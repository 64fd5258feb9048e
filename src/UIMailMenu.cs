/*
 * Shows the mail menu as a page. Show builds a panel under the top page, instantiates the
 * MailMenuPage prefab in it, then finds the read and write buttons and the title and gives them
 * translated text, outlines and click handlers. A click advances the CourseManager step, destroys
 * the prefab instance while keeping the panel, and pushes the mail list or send-mail page. The
 * next Show sees the destroyed contents as null and builds them again. Hide destroys the panel and
 * clears both references. Because IsWriteMailFNOpen is false, the write button is hidden and the
 * read button is moved between the two positions.
 */
using Game;
using UnityEngine;

public class UIMailMenu : UIPageManager.UIPage 
{	
    #region properties
    int _currentGroup;
    public int CurrentGroup {
        get { return this._currentGroup; }
        set {
            this._currentGroup = value;
        }
    }
    public override string Name { get { return "UIMailMenu"; } }
    public override UIPanel PagePanel { get { return this.mailMenuPanel.GetComponent<UIPanel>(); } }

    #endregion
	
    #region attribute do not paly with it
	UIPageManager mainPageManager;
    GameObject mailMenuPanel;
    GameObject contents;

    #region UIObject
    GameObject _readMailBtn;
    GameObject _writeMailBtn;
    GameObject _titleObj;

    #endregion

    #region Label 
    UILabel _reabBtnLabel;
    UILabel _writeBtnLabel;
    UILabel _titleLabel;
    #endregion

    #region Content 
    string pushPage = string.Empty;
    /// <summary>
    /// These initializers run when the component is created, so CommonData.Instance must exist by
    /// then. Each string is fetched once and reused on every Show.
    /// </summary>
    string titleStr = CommonData.Instance.TranslatedString(5000801);
    string readBtnStr = CommonData.Instance.TranslatedString(5000802);
    string writeBtnStr = CommonData.Instance.TranslatedString(5000803);

    #endregion

    #region courseButton controller
    string catagory = "MailMenu";
    /// <summary>
    /// SetupButtonMessage indexes this array, using 0 for the read button and 1 for the write
    /// button.
    /// </summary>
    string[] names = { "Read", "Write" };

    #endregion

    #endregion
	
	void Start()
	{
	}

	//Call every time
    public override void Show(UIPageManager.UIPage topPage)
    {
        // SetupUIObject runs on every Show, after SetUIWeiget has made sure contents exist.
        this.SetUIWeiget(topPage.PagePanel.gameObject);
        this.SetupUIObject();
    }

    public override void Hide()
    {
        if (this.mailMenuPanel != null)
        {
            // DestroyImmediate also removes contents, which is a child of the panel. CleanUp then
            // nulls both references so the next Show rebuilds from scratch.
            GameObject.DestroyImmediate(this.mailMenuPanel);
        }
        this.CleanUp();
    }
	
	public override void Initialize ( UIPageManager manager ) 
	{
		this.mainPageManager = manager;
	}

    #region show ui weigets
    private void SetUIWeiget(GameObject parent)
    {
        // After FakeHiding, contents is a destroyed object, and Unity's equality makes it compare
        // equal to null. The prefab is then created again, while the surviving panel is reused.
        if (this.contents != null)
        {
            return;
        }

        if (this.mailMenuPanel == null)
        {
            this.mailMenuPanel = NGUITools.AddChild(parent);
            this.mailMenuPanel.name = "MailMenuPanel";
            this.mailMenuPanel.AddComponent<UIPanel>();
        }
        GameObject mailMenuPrefab = Resources.Load("UILocal/Prefabs/MailMenuPage") as GameObject;
        this.contents = NGUITools.AddChild(mailMenuPanel, mailMenuPrefab);
    }

    private void CleanUp()
    {
        this.mailMenuPanel = null;
        this.contents = null;
    }
    #endregion



    #region menu functions
    private void OnEnterReciveMail()
    {
        string jumpPage = "MailListPage";
        this.FakeHiding();
        this.mainPageManager.PushPage(jumpPage);
    }

    private void OnEnterWriteMail()
    {
        string jumpPage = "UISendMailPage";
        this.FakeHiding();

        this.mainPageManager.PushPage(jumpPage);
    }

    bool IsWriteMailFNOpen
    {
        // Always false, so SetupUIObject always hides the write button and recentres the read
        // button.
        get { return false; }
    }
    #endregion

    #region setupUI

    private void SetupUIObject()
    {
        // The prefab must contain these three child paths, because the result of each Find is used
        // directly.
        this._readMailBtn = contents.transform.Find("Content/Btn_Read").gameObject;
        this._writeMailBtn = contents.transform.Find("Content/Btn_Write").gameObject;
        this._titleObj = contents.transform.Find("Title").gameObject;
        this.SetupUILabelObject();
        this.SetupButtonMessage();
        this.ShowStringContent();
        this.InitialLabelColor();
        this.AddLabelEffect();

        if (!IsWriteMailFNOpen)
        {
            // The read button moves to the midpoint of the two buttons' heights. For example, y
            // values of 60 and -60 place it at 0. The write button is then deactivated.
            UnityEngine.Vector3 readPos = this._readMailBtn.transform.localPosition;
            readPos.y = (this._readMailBtn.transform.localPosition.y + _writeMailBtn.transform.localPosition.y) / 2;
            this._readMailBtn.transform.localPosition = readPos;
            NGUITools.SetActive(_writeMailBtn,false);
        }
    }

    private void SetupUILabelObject()
    {
        if (this._readMailBtn != null)
        {
            this._reabBtnLabel = this._readMailBtn.GetComponentInChildren<UILabel>();
        }
        if (this._writeMailBtn != null)
        {
            this._writeBtnLabel = this._writeMailBtn.GetComponentInChildren<UILabel>();
        }
        if (this._titleObj != null)
        {
            this._titleLabel = this._titleObj.GetComponentInChildren<UILabel>();
        }
    }

    //token the corresponse value from common data and mailling it's text property
    private void ShowStringContent()
    {
        if(this._reabBtnLabel!=null)
        {
            this._reabBtnLabel.text = this.readBtnStr;
        }
        if(this._writeBtnLabel!= null)
        {
            this._writeBtnLabel.text = this.writeBtnStr;
        }
        if(this._titleLabel!=null)
        {
            this._titleLabel.text = this.titleStr;
        }
    }

    private void SetupButtonMessage()
    {
        if(this._readMailBtn!=null)
        {
            // Clicks are sent by method name to this page's own object, where OnReadMailBtnClick
            // and OnWriteMailBtnClick receive them. The course-button names come from the names
            // array.
            MainUIGeneral.AddUIButtonMessage(this._readMailBtn, base.gameObject, "OnReadMailBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(this._readMailBtn, this.catagory, this.names[0]);
            MainUIGeneral.AddUIButtonSoundPlayer(this._readMailBtn, MainUIGeneral.SoundAgree);

        }
        if(this._writeMailBtn!=null)
        {
            MainUIGeneral.AddUIButtonMessage(this._writeMailBtn, base.gameObject, "OnWriteMailBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(this._writeMailBtn, this.catagory, this.names[1]);
            MainUIGeneral.AddUIButtonSoundPlayer(this._writeMailBtn, MainUIGeneral.SoundAgree);
        }
    }

    private void InitialLabelColor()
    {
    }

    //during we have no shader we just use UIOutline for have a effect
    private void AddLabelEffect()
    {
        if (this._reabBtnLabel != null)
        {
            MainUIGeneral.AddNomalContentOutline(this._reabBtnLabel.gameObject);
        }
        if(this._writeBtnLabel!=null)
        {
            MainUIGeneral.AddNomalContentOutline(this._writeBtnLabel.gameObject);
        }
        if(this._titleLabel!=null)
        {
            MainUIGeneral.AddNomalContentOutline(this._titleLabel.gameObject);
        }
    }
    #endregion

    #region fake Hiding for page left and enter 
    private void FakeHiding()
    {
        // Destroy is deferred to the end of the frame and removes only contents. The field keeps
        // the destroyed reference, which SetUIWeiget later treats as null.
        GameObject.Destroy(this.contents);
    }

    #endregion

    #region message functions
    private void OnReadMailBtnClick(GameObject go)
    {
        // CourseManager.Instance must exist here. The step advances before the page is pushed.
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        this.OnEnterReciveMail();
    }

    private void OnWriteMailBtnClick(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        this.OnEnterWriteMail();
    }
    #endregion

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
