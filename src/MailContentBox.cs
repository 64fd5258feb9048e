/*
 * A popup that shows one mail's text with Close and Get buttons. Show creates it from a prefab,
 * stores the two callbacks and calls SetMail, which fills the text, scrolls to the top and picks
 * which button is visible. Start wires both buttons to OnButtonClick, which passes this box to the
 * matching callback. A caller can call RefreshBtn after the attachment is collected.
 */
using UnityEngine;
using Game;

public class MailContentBox : MonoBehaviour
{
	[SerializeField]
	private UILabel labelContent	= null;

	[SerializeField]
	private UILabel	labelClose		= null;
	[SerializeField]
	private UILabel labelGet		= null;		
	[SerializeField]
	private UIImageButton btnClose	= null;
	[SerializeField]
	private UIImageButton btnGet	= null;

	[SerializeField]
	private UIScrollBar	scrollbar	= null;

	private Callback fnClose = null;
	private Callback fnGet	 = null;

	private Mail	mail = null;

	public Mail Mail	{ get { return mail; } set { mail = value; } }

	public delegate void Callback(MailContentBox mcb);
	/// <summary>
	/// SetMail runs inside Show, before Start, so the text and button states are set by the time
	/// this returns; click wiring is done later, in Start.
	/// </summary>
	public static MailContentBox	Show(GameObject parent, Vector3 localPos, Mail mail, Callback fnClose, Callback fnGet)
	{
		GameObject go			= NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/MailContentBox") as GameObject);
		MailContentBox mcb		= go.GetComponent<MailContentBox>();
		mcb.transform.localPosition = localPos;
		mcb.fnClose				= fnClose;
		mcb.fnGet				= fnGet;
		mcb.SetMail(mail);

		return mcb;
	}

	public void EnableCloseBtn(bool val) { btnClose.isEnabled = val; }
	public void EnableGetBtn(bool val) { btnGet.isEnabled = val; }
	
	#region Unity hook
	void Start()
	{
		SetupBtn();
		SetupLabel();
	}
	#endregion

	private void SetupLabel()
	{
		labelClose.text		= CommonData.Instance.TranslatedString(5000011);
		labelGet.text		= CommonData.Instance.TranslatedString(5000813);
	}
	private void SetupBtn()
	{
		MainUIGeneral.AddUIButtonMessage(btnClose.gameObject, this.gameObject, "OnButtonClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(btnClose.gameObject, "MailContentBox", "close");
        MainUIGeneral.AddDoubleClickPreventer(btnClose.gameObject);

		MainUIGeneral.AddUIButtonMessage(btnGet.gameObject, this.gameObject, "OnButtonClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(btnGet.gameObject, "MailContentBox", "got");
        MainUIGeneral.AddDoubleClickPreventer(btnGet.gameObject);
	}
	/// <summary>
	/// 設置根據郵件內容再更新描繪
	/// </summary>
	/// <param name="mail">Mail.</param>
	void SetMail(Mail mail)
	{
		this.mail						= mail;
		labelContent.text				= MainUIGeneral.FormatString(mail.Content);
		scrollbar.scrollValue			= 0;
		RefreshBtn();
	}
	/// <summary>
	/// For an attached mail, only Get shows until the attachment is collected, then only Close
	/// shows. A mail with no attachment shows only Close.
	/// </summary>
	public void RefreshBtn()
	{
		if (mail.IsAttached)
		{
			EnableCloseBtn(mail.AttachmentGot);
			EnableGetBtn(!mail.AttachmentGot);
			NGUITools.SetActive(btnClose.gameObject, mail.AttachmentGot);
			NGUITools.SetActive(btnGet.gameObject, !mail.AttachmentGot);
		}
		else
		{
			EnableCloseBtn(true);
			EnableGetBtn(false);
			
			NGUITools.SetActive(btnClose.gameObject, true);
			NGUITools.SetActive(btnGet.gameObject, false);
		}
	}

	/// <summary>
	/// The callback for whichever button was clicked is called with this box and must be set.
	/// </summary>
	void OnButtonClick(GameObject go)
	{
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		if (go == btnClose.gameObject)
		{
			fnClose(this);
		}
		else if (go == btnGet.gameObject)
		{
			fnGet(this);
		}
	}
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
