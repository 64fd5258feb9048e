/*
 * Shows one mail as a page on the stack. Show builds a panel under the previous page's panel,
 * fills a contents object with a sender title and a MailContentBox for Main.Instance.CurrentMail,
 * and plays the enter clip. The box calls Close, which plays the leave clip and pops the page a
 * quarter second later. It also calls GetMail, which requests the attachment. Hide destroys the
 * panel and clears both references, so the next Show rebuilds everything.
 */
using UnityEngine;

public class MailContentPage : UIPageManager.UIPage
{
	/// <summary>
	/// Clip 0 is registered as "enter" and clip 1 as "leave", so at least two clips must be
	/// assigned.
	/// </summary>
	public AnimationClip[] contentsAni;
	private UIPageManager manager;
	private GameObject panel;
	private GameObject contents;
    public Vector3 contentPosition = new Vector3(-15, 0, 0);
	
	public override string Name
	{
		get
		{
			return "MailContentPage";
		}
	}
	
	public override void Show(UIPageManager.UIPage p) 
	{
		// A non-null contents means the page is already built, so a repeated Show does nothing
		// until Hide clears it.
		if (contents != null)
			return;

        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "MailContentPanel";
            panel.AddComponent<UIPanel>();
        }
		
		contents = NGUITools.AddChild(panel);
		contents.name = "MailContentPageContents";
		contents.transform.localPosition = new Vector3();
		
		SetupUIWidgets(contents);
	}
	
	public override void Hide() 
	{
		// DestroyImmediate removes the panel and its contents child at once, and clearing the
		// fields afterwards lets Show create a fresh panel.
		UnityEngine.Object.DestroyImmediate(panel);
		CleanUp();
	}
	
    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	private void PlayAnimation(string clipName)
	{
		contents.animation.Play(clipName);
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
		UnityEngine.Object.Destroy(contents);
		CleanPart();
	}
	
	private Game.Mail Mail
	{
		get
		{
			// MailListPage stores the clicked mail here before it pushes this page.
			return Main.Instance.CurrentMail;
		}
	}	
	
	private void SetupUIWidgets(GameObject parent)
	{
		SetupAniTop();
		SetupContent();
		SetupAnimations();
		
		PlayAnimation("enter");
	}

	private void SetupAniTop()
	{
		string topTitle = string.Format(MainUIGeneral.FormatString(5000811), Mail.Sender);
		var topObj = UIGeneralTopTitle.ShowTopTitle(contents, topTitle, null, null, null, null);
		topObj.gameObject.name = "Ani_Top";
	}
	
	private void SetupContent()
	{
		var contentObj = MailContentBox.Show(contents, contentPosition, Mail, Close, GetMail);
		
		contentObj.gameObject.name = "MailContentBox";
	}

	private void SetupAnimations()
	{
		if(contents.animation == null)
		{
			contents.AddComponent<Animation>();
			contents.animation.AddClip(this.contentsAni[0], "enter");
			contents.animation.AddClip(this.contentsAni[1], "leave");
		}
	}

	private void PlayLeave()
	{
		PlayAnimation("leave");
		// While OnLeaveCompleted is pending, IsInvoking reports true, and Close uses that to
		// ignore repeated presses.
		Invoke("OnLeaveCompleted", 0.25f);
	}
	
	private void OnLeaveCompleted()
	{
		manager.PopPage();
	}
	
	private void Close(MailContentBox mcb)
	{
		if (IsInvoking("OnLeaveCompleted"))
			return;
		PlayLeave();
		
	}
	
	private void GetMail(MailContentBox mcb)
	{
		// The get button stays disabled until the server reply arrives; the reply then runs
		// RefreshBtn and the user info refresh.
		mcb.EnableGetBtn(false);
		
		Game.GameApp.Instance.MsgHandler.GetAttachment(mcb.Mail.m_MailID, delegate(WebMsg msg) {
			mcb.RefreshBtn();
			Main.Instance.RefreshUserInfo();
		});
	}
	
}
