/*
 * Shows a page above another page that lists every common announcement, newest first, in one
 * label, and moves on to the next page when its OK button is pressed. Show builds a panel, a
 * contents object and a widget prefab under the caller's panel, and disables the bottom buttons
 * while the page is shown. How the page leaves depends on the caller. Over a SystemPage only the
 * contents are destroyed, and the panel is kept for the next Show to reuse; otherwise the page is
 * popped. In both cases the next page is OnlineAnnouncement when bulletins exist, and BattlePage
 * when there are none.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

///起動時アナウンス画面の実装
public class StartAnnouncementPage : UIPageManager.UIPage {
	public interface Caller {
		string Title{get;}
		string Contents{get;}
	}

	string title = string.Empty;
	string announcement = string.Empty;

	public AnimationClip[] contentsAni;//アニメーション

	UIPageManager.UIPage topPage;
	GameObject panel;
	GameObject contents;
	WidgetsCollector widgetCollector;
	UIPageManager manager;

	///ページの名前を返す
	override public string Name { get{return "StartAnnouncementPage";} } //基本的にクラス名

	///表示される時に呼ばれます
	override public void Show(UIPageManager.UIPage p)
	{
		// topPage is stored before the early return, so IsSystemPageCall reflects the latest
		// caller even when Show is called again.
		topPage = p;

		// Contents that still exist mean the page is already built; going on would add a second
		// widget prefab.
		if( contents != null )
			return;
			
		//再表示の対策
		if( panel == null ) {
			//パネルを追加する場合はAddChildでパネルを返して、そのあと名前を変える
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = "AnnouncementPagePanel";
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild(panel);
		contents.name = "AnnouncementPageContents";

        contents.transform.localPosition = Vector3.zero;

		title = CommonData.Instance.TranslatedString(5001202);

		List<AnnouncementInfo> announcements =
			CommonData.Instance.AnnouncementTable.GetTypeOfAnnouncements(AnnouncementKind.Common);

		// 開始日時が新しい順に並べる。
		announcements.Sort((a, b) => System.DateTimeOffset.Compare(b.StartTime, a.StartTime));

		// With no common announcements and a caller that is not a SystemPage, no UI is built and
		// the page leaves after 0.1 seconds; a SystemPage caller still gets the page, with empty
		// text.
		if( ! (p is SystemPage) && announcements.Count <= 0) {
			Invoke("OnLeaveCompleted", 0.1f);
			return;
		}

		StringBuilder sb = new StringBuilder();
		bool first = true;

		// Entries are separated by an empty line and "<br>" becomes a line break; entries "A<br>B"
		// and "C" give "A\nB\n\nC\n".
		foreach (AnnouncementInfo info in announcements) {
			if (first) {
				sb.AppendLine(info.m_Announcement.Replace("<br>", "\n"));
				first = false;
			}
			else {
				sb.AppendLine(string.Empty);
				sb.AppendLine(info.m_Announcement.Replace("<br>", "\n"));
			}
		}
		announcement = sb.ToString();

		// This must run after title and announcement are set, because the setup steps copy them
		// into the labels.
		SetupUIWidgets(p.PagePanel.gameObject);

		Main.Instance.DisabelBottomButton(true);
	}

	///消される前に呼ばれます。
	override public void Hide()
	{
		// DestroyImmediate removes the panel and its children in this frame, and CleanUp then
		// nulls every reference so the next Show rebuilds everything.
		GameObject.DestroyImmediate(panel);
		CleanUp();
		Main.Instance.DisabelBottomButton(false);
	}

	/// <summary>
	/// Usable only between Show and Hide, because panel is created in Show and nulled in Hide.
	/// </summary>
	override public UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

	///初期化時に呼ばれる
	override public void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	///ボタンのイベント登録する際に設定する関数
	public void OnBtnClicked(GameObject src) {
		GameAudioManager.PlaySound( MainUIGeneral.SoundCancel );

		CourseManager.Instance.NextStep( src.GetComponent<CourseButton>() );

		// Over a SystemPage the page is not popped and its panel survives; otherwise the page is
		// popped before the next page is pushed.
		if ( IsSystemPageCall()) {
			PlayAnimation("leave", "OnLeaveCompleted2");
		} else {
			//終了処理へ
			PlayAnimation("leave", "OnLeaveCompleted");
		}
	}

	
	
	///アニメーションの終了時に呼ばれる
	public void OnLeaveCompleted()
	{
		manager.PopPage();
        string nextPageName = Game.GameApp.Instance.ActivityData.Bulletins.Count != 0 ? "OnlineAnnouncement" : "BattlePage";
        manager.PushPage(nextPageName);
    }

    /// <summary>
    /// Leaves without popping: contents go but panel remains, so this page stays below the pushed
    /// page and a later Show reuses the panel.
    /// </summary>
    public void OnLeaveCompleted2() {
		FakeHiding();
        string nextPageName = Game.GameApp.Instance.ActivityData.Bulletins.Count != 0 ? "OnlineAnnouncement" : "BattlePage";
        manager.PushPage(nextPageName);
	}

	bool IsSystemPageCall() {
		return topPage is SystemPage;
	}

	/// <summary>
	/// These indexes must match the prefab's collector order: 0 is the OK button, 1 the back
	/// button, 2 the announcement label and 3 the title label.
	/// </summary>
	GameObject OKBtn { get { return widgetCollector.collects[0] as GameObject; }}
	GameObject BackBtn { get { return widgetCollector.collects[1] as GameObject; }}
	UILabel Title{ get { return (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>(); } }
	UILabel Announcements{ get { return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>(); } }
	void SetupUIWidgets(GameObject parent)
	{
		// SetupMain must run first, because it creates the prefab that fills widgetCollector,
		// which the other setup steps read.
		SetupMain();
		SetupAnnouncements();
		SetupAnimations();

		PlayAnimation("enter", null);
	}

	/// <summary>
	/// Sends the callback to this object at once through SendMessage; clipName does not change what
	/// happens.
	/// </summary>
	void PlayAnimation(string clipName, string callback)
	{
		if( callback != null ) 
			SendMessage(callback);
	}

	void SetupMain()
	{
		widgetCollector = NGUITools.AddChild(contents,
			Resources.Load("UILocal/Prefabs/AnnouncementPageContents") as GameObject
		).GetComponent<WidgetsCollector>();

		Title.text = title;
		SetupBtn(OKBtn, 5000014, "ok");
		NGUITools.SetActive(BackBtn, false);
	}

	void SetupAnnouncements()
	{
		Announcements.text = announcement;

		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);
		BoxCollider col = Announcements.collider as BoxCollider;

		// アナウンスの大きさに合わせて、ラベルの当たり判定を設定する。
		Vector2 size = bounds.size;
		// The collider keeps the label's height and vertical centre but is fixed at 32 wide from x
		// 0; bounds of size (400, 900) with centre (200, -450) give a collider of size (32, 900)
		// with centre (16, -450).
		size.x = 32.0f;
		Vector2 center = bounds.center;
		center.x = 16.0f;
		col.size = size;
		col.center = center;
	}

	//ボタンの設定
	void SetupBtn(GameObject button, string text, string courseNumber) {
		//ボタン自体の設定
		button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
		MainUIGeneral.AddCourseButton(button, "systempage", courseNumber);//チュートリアルの登録
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);//Viewに登録
	    MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}

	/// <summary>
	/// Translates the text ID, then hands off to the string overload.
	/// </summary>
	void SetupBtn(GameObject button, int textID, string courseNumber) {
		SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}
	
	void SetupAnimations()
	{
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, unlike Hide's DestroyImmediate; CleanPart nulls
	/// contents at once so the next Show does not take its early return.
	/// </summary>
	void FakeHiding() {
		Object.Destroy(contents);
		CleanPart();

		//BottomButtoCtrlの表示
		Main.Instance.DisabelBottomButton(false);
	}

	void CleanPart(){
		contents = null;
		widgetCollector = null;
	}

	void CleanUp(){
		CleanPart();
		panel = null;
	}

	void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}
}
