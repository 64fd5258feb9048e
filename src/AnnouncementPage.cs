/*
 * Shows a title and a text block supplied by the page that opens it, inside a panel with a back
 * button. Show copies Title, Contents and Pivot from the caller when it implements Caller, then
 * builds the panel once and the contents each time. Building adds the top title, loads the
 * contents prefab, fills the text label and sizes its collider, then plays "enter". Back plays
 * "leave" and pops the page 0.25 seconds later through Invoke.
 */
using UnityEngine;
using Game;

public class AnnouncementPage : UIPageManager.UIPage {
	/// <summary>
	/// Implemented by the calling page to hand over the text, title and label pivot.
	/// </summary>
	public interface Caller {
		string Title { get; }
		string Contents { get; }
		UIWidget.Pivot Pivot { get; }
	}
	
	#region Animation
	public AnimationClip[]		contentsAni;
	#endregion
	
	#region UI allocations
	private UIWidget.Pivot		pivot;
	private GameObject			panel;
	private GameObject			contents;
	private WidgetsCollector	widgetCollector;
	#endregion
	
	private UIPageManager		manager;
	
	/// <summary>
	/// Serialized, so a scene or prefab can set a different page name and contents prefab path.
	/// </summary>
	[SerializeField] private string pageName = "AnnouncementPage";
	[SerializeField] private string contentPrefab = "UILocal/Prefabs/AnnouncementPageContentsV2";
	
	private string title		= string.Empty;
	private string announcement	= string.Empty;	
	
	public override string Name {
		get { return pageName; }
	}
	
	public override void Show(UIPageManager.UIPage p) {
		
		// A caller that does not implement Caller leaves the previous values in place, because
		// CleanUp does not reset them. They start out empty.
		if(p is Caller) {
			title 			= (p as Caller).Title;
			announcement 	= (p as Caller).Contents;
			pivot			= (p as Caller).Pivot;
		}
		
		SetupUIWidgets(p.PagePanel.gameObject);
	}
	
	public override void Hide() {
		Component.DestroyImmediate(panel);
		CleanUp();
	}
	
	public override UIPanel PagePanel {
		get { return panel.GetComponent<UIPanel>(); }
	}
	
	public override void Initialize(UIPageManager manager) {
		this.manager = manager;
	}

	public void OnBackClicked(bool left) {
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
		PlayAnimation(
			clipName: "leave",
			callback: "OnLeaveCompleted");
	}
	
	public void OnLeaveCompleted() {
		manager.PopPage();
	}
	
	/// <summary>
	/// The contents prefab's collector slots are 0 OK, 1 back, 2 text label, 3 title label and 4 an
	/// optional scroll bar.
	/// </summary>
	private GameObject	OKBtn {
		get { return widgetCollector.collects[0] as GameObject; }
	}
	
	private GameObject 	BackBtn {
		get { return widgetCollector.collects[1] as GameObject; }
	}

	private UILabel Title {
		get { return (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>(); }
	}

	private UILabel Announcements {
		get { return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>(); }
	}

	private UIScrollBar ScrollBar {
		get {
			GameObject go = widgetCollector.collects[4] as GameObject;
			// Slot 4 may hold no object, so this returns null instead of failing.
			return go != null ? go.GetComponent<UIScrollBar>() : null;
		}
	}
	
	private void SetupUIWidgets(GameObject parent) {
		
		if (contents != null) {
			return;
		}
		
		if (panel == null) {
			panel = NGUITools.AddChild(parent);
			panel.name = "AnnouncementPagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		// 內容物間的容器
		contents = NGUITools.AddChild(panel);
		contents.name = "AnnouncementPageContents";
		contents.transform.localPosition = Vector3.zero;

		SetupAniTop();
		// SetupMain must run before SetupAnnouncements, which reads labels from the collector it
		// creates.
		SetupMain();
		SetupAnnouncements();
		
		SetupAnimations();
		PlayAnimation("enter", null);
	}
	
	private void PlayAnimation(string clipName, string callback) {
		contents.animation.Play(clipName);
		if (callback != null) {
			Invoke(callback, 0.25f);
		}
	}
	
	private void SetupAniTop() {
		var top = UIGeneralTopTitle.ShowTopTitle(
			parent: contents,
			szTitle: title,
			szBackBtnText: CommonData.Instance.TranslatedString(5000011),
			onClickedBack: OnBackClicked);
		
		top.gameObject.name = "Ani_Top";
	}
	
	private void SetupMain() {
		widgetCollector = NGUITools.AddChild(contents, Resources.Load(contentPrefab) as GameObject).GetComponent<WidgetsCollector>();
	}

	private void SetupAnnouncements() {
		Announcements.pivot = pivot;
		
		Announcements.text = announcement;
		
		// The collector's bounds follow the text just set. The collider copies their height but
		// uses a fixed 32-unit-wide strip centred at x 16.
		Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);
		
		BoxCollider box = Announcements.collider as BoxCollider;
		
		Vector2 size = bound.size;
		size.x = 32.0f;
		
		Vector2 center = bound.center;
		center.x = 16.0f;
		
		box.size = size;
		box.center = center;
		
		UIScrollBar scroll = ScrollBar;
		if(scroll != null) {
			// Resets the scroll bar to its start so long text opens at the beginning.
			scroll.scrollValue = 0.0f;
		}
	}
	
	private void SetupBtn(GameObject button, string text, string courseNumber) {
		UILabel label = button.transform.FindChild("Label").GetComponent<UILabel>();
		
		label.text = text;

		MainUIGeneral.AddCourseButton(button, "systempage", courseNumber);
		// Clicks are sent by message name "OnBtnClicked" to this page's game object.
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	
	private void SetupBtn(GameObject button, int textID, string courseNumber) {
		SetupBtn(button,CommonData.Instance.TranslatedString(textID), courseNumber);
	}
	
	private void SetupAnimations() {
		if (contents.animation==null) {
			contents.AddComponent<Animation>();
			contents.animation.AddClip(contentsAni[0], "enter");
			contents.animation.AddClip(contentsAni[1], "leave");
		}
	}

	/// <summary>
	/// Destroys only the contents and keeps the panel, so SetupUIWidgets can rebuild under it.
	/// </summary>
	private void FakeHiding() {
		Component.Destroy(contents);
		CleanPart();
	}
	
	private void CleanPart() {
		contents = null;
		widgetCollector = null;
	}
	
	private void CleanUp() {
		CleanPart();
		panel = null;
	}
	
	private void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}
}
