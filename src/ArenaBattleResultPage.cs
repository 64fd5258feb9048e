/*
 * Shows the arena result after returning from battle. It loads the player's leader figure, then
 * reads and removes the battle outcome left in CrossSceneDataModel and builds the contents with
 * labels, a win or loss banner and an honor bar. When the event is available, the TweenSlider
 * coroutine fills the bar from the old score to the new one and pauses at each designation reached
 * until its popup is confirmed. A large tap area lets the player skip to the end. EndDisplay
 * finishes either path and enables the OK button, which leads to the arena page or the intro page.
 */
using System.Collections;
using UnityEngine;

public class ArenaBattleResultPage : UIPageManager.UIPage {
	public override string Name {
		get {
			return "ArenaBattleResultPage";
		}
	}
	
	public override UIPanel PagePanel {
		get {
			return panel.GetComponent<UIPanel>();
		}
	}
	
	public AnimationClip[] animationClip;
	
	private UIPageManager manager;
	private GameObject panel;
	private GameObject contents;
	private WidgetsCollector widgetsCollector;
	/// <summary>
	/// Set by the designation popup's OK; TweenSlider waits on it before starting the next segment.
	/// </summary>
	private bool click;
	/// <summary>
	/// Once true, PlayExpSound does nothing, so a late AfterCry cannot restart the sound after the
	/// display has ended.
	/// </summary>
	private bool soundEnd;
	/// <summary>
	/// Set 0.25 s after a designation popup is confirmed; AfterCry waits for it.
	/// </summary>
	private bool soundStart;
	private UISlider slider;
	/// <summary>
	/// Designation index at the new score, set in SetupBar and compared again when skipping.
	/// </summary>
	private int endIndex;
	/// <summary>
	/// Bar fill at the new score; the skip jumps straight to it.
	/// </summary>
	private float endValue;
	/// <summary>
	/// True when the score crossed at least one designation.
	/// </summary>
	private bool getDesignation;
	private GameObject screenBtn;
	/// <summary>
	/// Last index announced by ShowGetDesignation, so ShowEndDesignation does not repeat it.
	/// </summary>
	private int _endIndex;
	
	public override void Show(UIPageManager.UIPage topPage) {
		if (panel == null) {
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.name = "ArenaBattleResultPage";
			panel.AddComponent<UIPanel>();
		}
		
		// The bottom buttons stay disabled until _OnOkBtnClicked enables them again.
		Main.Instance.DisabelBottomButton(true);
		
		// When the load completes, the loaded object is handed to CreatContents and used as the
		// figure.
		new ABAssetModel().GetAsset("Texture/Figure/" + Game.GameApp.Instance.SelfData.PVPCardGroupData[0].Info.Appearance.BodyName, CreatContents);
	}
	
	public override void Hide() {
		DestroyImmediate(panel);
		panel = null;
		contents = null;
		widgetsCollector = null;
		slider = null;
	}
	
	public override void Initialize(UIPageManager manager) {
		this.manager = manager;
	}
	
	/// <summary>
	/// Goes to the intro page instead of the arena page when bulletins are dirty.
	/// </summary>
	private void _OnOkBtnClicked() {
		manager.PopPage();
		Main.Instance.DisabelBottomButton(false);
		if (!Game.GameApp.Instance.ActivityData.BulletinsDirty) {
			manager.PushPage("ArenaPage");
		} else {
			Main.Instance.IntroPage();
		}
	}
	
	private void OnOkBtnClicked() {
		PlayLeave("_OnOkBtnClicked");
	}
	
	/// <summary>
	/// Shared end for both the natural finish and the skip. It blocks further exp sounds, removes
	/// the tap area and enables OK.
	/// </summary>
	private void EndDisplay() {
		soundEnd = true;
		GameAudioManager.StopSound();
		Destroy(screenBtn);
		screenBtn = null;
		OpenBtn();
	}
	
	/// <summary>
	/// Stopping every coroutine ends TweenSlider and any AfterCry. The bar then jumps to its final
	/// fill, and a gained designation is announced unless its popup was already shown.
	/// </summary>
	private void OnScreenBtnClicked() {
		StopAllCoroutines();
		slider.sliderValue = endValue;
		
		if (getDesignation) {
			ShowEndDesignation();
		}
		
		EndDisplay();
	}
	
	private void SetupAniTop() {
		UIGeneralTopTitle topTitle = UIGeneralTopTitle.ShowTopTitle(contents,
			CommonData.Instance.TranslatedString(5001541),	//タイトル
			null,					//説明(黄色い帯画像がロードされていない場合の仮のボタンテキスト)
			null,	//左ボタン
			null,		//右ボタン
			null		//左ボタン機能が始めからあるのか早見表に反映させるのに使用
		);
		GameObject go = topTitle.gameObject;
		go.name = "Ani_Top";
	}
	
	/// <summary>
	/// When current honor equals the cap, the gain line is replaced by a capped message. collects 7
	/// shows current honor and collects 8 shows the cap.
	/// </summary>
	private void SetupLabel(int honorPoint) {
		int scoreNow = Game.GameApp.Instance.SelfData.HonorValue;
		int cap = CommonData.Instance.GameSettings.GetMaxHonorValue();
		if (scoreNow == cap) {
			(widgetsCollector.collects[0] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001550);
		} else {
			(widgetsCollector.collects[0] as GameObject).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001542), honorPoint);
		}
		//獲得名声値表示
		(widgetsCollector.collects[1] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001543);
		(widgetsCollector.collects[7] as GameObject).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001546), scoreNow);
		//獲得戦闘経験値表示
		(widgetsCollector.collects[2] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001544);
		(widgetsCollector.collects[8] as GameObject).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001547), cap);
		//ボタンのラベル
		(widgetsCollector.collects[5] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000014);
	}
	
	/// <summary>
	/// The keys are read and then removed, so the battle outcome is consumed by this one display.
	/// </summary>
	private void CreatContents(object obj) {
		contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ArenaBattleResultPageContents") as GameObject);
		widgetsCollector = contents.GetComponent<WidgetsCollector>();
		
		//必要なデータの取得
		int honorPoint = CrossSceneDataModel.Instance.intTable["HonorPoint"];
		int score = CrossSceneDataModel.Instance.intTable["Score"];
		int win = CrossSceneDataModel.Instance.intTable["Win"];
		int eventAvailable = CrossSceneDataModel.Instance.intTable["IsEventAvailable"];
		Game.GladiatorInfo gladiatorInfo = CrossSceneDataModel.Instance.objectTable["GladiatorInfo"] as Game.GladiatorInfo;
		CrossSceneDataModel.Instance.intTable.Remove("HonorPoint");
		CrossSceneDataModel.Instance.intTable.Remove("Score");
		CrossSceneDataModel.Instance.intTable.Remove("Win");
		CrossSceneDataModel.Instance.intTable.Remove("IsEventAvailable");
		CrossSceneDataModel.Instance.objectTable.Remove("GladiatorInfo");
		
		//立ち絵
		(widgetsCollector.collects[10] as GameObject).GetComponent<UITexture>().mainTexture = obj as Texture;
		
		//バナー
		(widgetsCollector.collects[11] as GameObject).SetActive((win == 0 ? false : true));
		(widgetsCollector.collects[12] as GameObject).SetActive((win == 0 ? true : false));
		
		SetupAniTop();
		SetupLabel(honorPoint);
		SetupBtn();
		
		// With no event, the bar widgets are hidden, the message is moved to y -55, and OK is
		// enabled at once because no bar runs.
		if (eventAvailable == 0) {
			UILabel label = (widgetsCollector.collects[3] as GameObject).GetComponent<UILabel>();
			Vector3 pos = label.transform.localPosition;
			pos.y = -45f + -10f;
			label.transform.localPosition = pos;
			label.text = MainUIGeneral.FormatString(5001548);
			
			(widgetsCollector.collects[6] as GameObject).SetActive(false);
			(widgetsCollector.collects[9] as GameObject).SetActive(false);
			OpenBtn();
		} else {
			(widgetsCollector.collects[3] as GameObject).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001545), score);
			click = false;
			soundEnd = false;
			soundStart = false;
			
			// The gladiator's score is the total after the battle, and score is the amount gained
			// from it.
			SetupBar(gladiatorInfo.Score, score, win == 0 ? false : true);
		}
		
		SetupAnimations();
		
		PlayEnter(win == 0 ? false : true);
	}
	
	/// <summary>
	/// Waits 2.7 s after a win or 0.6 s after a loss, then starts the exp sound. Each frame the
	/// fill grows by (1 minus its value at the segment's start) × deltaTime × 0.5, so a segment
	/// takes about 2 s; from 0.5 it moves 0.25 per second. Reaching 1 advances the index, shows
	/// that designation and waits for click, and the next segment starts from 0.
	/// </summary>
	private IEnumerator TweenSlider(UISlider slider, int startIndex, int endIndex, float startValue, float endValue, bool end, bool win) {
		float _startValue = startValue;
		float _endValue = endValue;
		
		slider.sliderValue = startValue;
		
		yield return new WaitForSeconds(win ? 2.7f : 0.6f);
		
		PlayExpSound();
		
		//経験値
		while (startIndex < endIndex) {
			startValue += (1f - _startValue) * Time.deltaTime * 0.5f;
			if (startValue >= 1f) {
				startValue = 0;
				_startValue = startValue;
				slider.sliderValue = 1f;
				startIndex++;
				ShowGetDesignation(startIndex);
				
				while (!click) {
					yield return null;
				}
				click = false;
			} else {
				slider.sliderValue = startValue;
			}
			yield return null;
		}
		
		// At the maximum the bar is simply set full. Otherwise the last segment grows toward
		// endValue at (endValue - segment start) × 0.5 per second and ends when startIndex moves
		// past endIndex. A start that already equals or exceeds endValue ends on the first frame.
		if (end) {//最大になった場合
			slider.sliderValue = endValue;
		} else {
			while (startIndex == endIndex) {
				startValue += (_endValue - _startValue) * Time.deltaTime * 0.5f;
				if (startValue >= endValue) {
					slider.sliderValue = endValue;
					startIndex++;
				} else {
					slider.sliderValue = startValue;
				}
				yield return null;
			}
		}
		
		EndDisplay();
	}
	
	/// <summary>
	/// GetDesignationIdx is called for the old score (score - scoreAdd) and then for the new score.
	/// The score it changes through ref is divided by its out value to give the fill, so 30 and 120
	/// give 0.25. An out value of 0 means a full bar, and at the new score it also sets end, which
	/// skips the final fill.
	/// </summary>
	private void SetupBar(int score, int scoreAdd, bool win) {
		slider = (widgetsCollector.collects[6] as GameObject).GetComponent<UISlider>();
		
		Arena arena = new Arena();
		int _score = score - scoreAdd;
		int startRemainder;
		int startIndex = arena.GetDesignationIdx(ref _score, out startRemainder);
		float startValue = startRemainder == 0 ? 1f : (float)_score / (float)startRemainder;
		
		_score = score;
		int endRemainder;
		endIndex = arena.GetDesignationIdx(ref _score, out endRemainder);
		bool end = endRemainder == 0;
		endValue = end ? 1f : (float)_score / (float)endRemainder;
		
		getDesignation = endIndex - startIndex > 0;
		
		StartCoroutine(TweenSlider(slider, startIndex, endIndex, startValue, endValue, end, win));
		
		// The tap area is created after the coroutine starts and is removed by EndDisplay.
		SetupScreenButton();
	}
	
	/// <summary>
	/// collects 4 is the OK button that SetupBtn left disabled.
	/// </summary>
	private void OpenBtn() {
		(widgetsCollector.collects[4] as GameObject).GetComponent<UIImageButton>().isEnabled = true;
	}
	
	private void SetupBtn() {
		GameObject go = widgetsCollector.collects[4] as GameObject;
		MainUIGeneral.AddUIButtonMessage(go, gameObject, "OnOkBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(go, "ArenaBattleResultPage", "OkBtn");
		MainUIGeneral.AddUIButtonSoundPlayer(go, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(go);
		
		//OKボタン有効化は経験値バー終了時なので
		go.GetComponent<UIImageButton>().isEnabled = false;
	}
	
	private void SetupAnimations() {
		contents.AddComponent<Animation>();
		contents.animation.AddClip(animationClip[0], "enter");
		contents.animation.AddClip(animationClip[1], "leave");
	}
	
	/// <summary>
	/// Adds an 1136 by 960 collider at z -5 on the contents; any tap inside it calls
	/// OnScreenBtnClicked.
	/// </summary>
	private void SetupScreenButton() {
		screenBtn = NGUITools.AddChild(contents);
		BoxCollider collider = NGUITools.AddWidgetCollider(screenBtn);
		collider.size = new Vector3(1136f, 960f, 1f);
		MainUIGeneral.AddUIButtonMessage(screenBtn, gameObject, "OnScreenBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(screenBtn, "ArenaInfoPage", "ScreenBtn");
		MainUIGeneral.AddDoubleClickPreventer(screenBtn);
		
		Vector3 pos = screenBtn.transform.localPosition;
		pos.z = -5f;
		screenBtn.transform.localPosition = pos;
	}
	
	private void InvokeCallback(string callback) {
		if (!string.IsNullOrEmpty(callback)) {
			Invoke(callback, 0.25f);
		}
	}
	
	/// <summary>
	/// A win plays the battle cry and a loss plays the ponpon sound.
	/// </summary>
	private void PlayEnter(bool win) {
		contents.animation.Play("enter");
		if (win) {
			PlayCrySound();
		} else {
			PlayPonpon();
		}
	}
	
	private void PlayLeave(string callback = "") {
		contents.animation.Play("leave");
		InvokeCallback(callback);
	}
	
	private void PlayCrySound() {
		GameAudioManager.PlayMultiSound("Sound/SE/battle_cry");
	}
	
	private void PlayPonpon() {//ポンポン
		GameAudioManager.PlayMultiSound("Sound/UI/UI_ponpon");
	}
	
	private void PlayExpSound() {
		if (!soundEnd) {
			GameAudioManager.PlaySound("Sound/UI/ui_exp", true);
		}
	}
	
	/// <summary>
	/// After 2.7 s, waits until the popup's OK has set soundStart, then resumes the exp sound and
	/// clears the flag for the next popup.
	/// </summary>
	private IEnumerator AfterCry() {
		yield return new WaitForSeconds(2.7f);
		while (!soundStart) {
			yield return null;
		}
		PlayExpSound();
		soundStart = false;
	}
	
	private void SoundStart() {
		soundStart = true;
	}
	
	/// <summary>
	/// Called by TweenSlider with the index just reached. Confirming the popup releases TweenSlider
	/// through click and, 0.25 s later, lets AfterCry resume the exp sound. In the meantime the
	/// running sound is replaced by the cry.
	/// </summary>
	private void ShowGetDesignation(int startIndex) {
		_endIndex = startIndex;
		GameObject lightEffect = Resources.Load("UILocal/SFX/super_light_point") as GameObject;
		NGUITools.AddChild(contents, lightEffect);
		UIMessageBoxInfo info = new UIMessageBoxInfo();
		info.title = CommonData.Instance.TranslatedString(5000031);
		info.infomation = string.Format(MainUIGeneral.FormatString(5001549), CommonData.Instance.TranslatedString(new Arena().GetDesignationUIContent(startIndex)));
		info.okString = CommonData.Instance.TranslatedString(5000014);
		UIMessageBox messageBox =  UIMessageBox.Show(info, PagePanel, delegate() {
			click = true;
			Invoke("SoundStart", 0.25f);
		});
		Vector3 pos = messageBox.transform.localPosition;
		pos.z = -249f;
		messageBox.transform.localPosition = pos;
		UILabel label = messageBox.infomationLabel.GetComponent<UILabel>();
		label.pivot = UIWidget.Pivot.Center;
		pos = label.transform.localPosition;
		pos.y = 30f;
		label.transform.localPosition = pos;
		
		GameAudioManager.StopSound();
		PlayCrySound();
		
		StopCoroutine("AfterCry");
		StartCoroutine(AfterCry());
	}
	
	/// <summary>
	/// Used only by the skip. This popup does not set click, since TweenSlider has already been
	/// stopped.
	/// </summary>
	private void ShowEndDesignation() {
		if (_endIndex == endIndex) {
			return;
		}
		
		GameObject lightEffect = Resources.Load("UILocal/SFX/super_light_point") as GameObject;
		NGUITools.AddChild(contents, lightEffect);
		UIMessageBoxInfo info = new UIMessageBoxInfo();
		info.title = CommonData.Instance.TranslatedString(5000031);
		info.infomation = string.Format(MainUIGeneral.FormatString(5001549), CommonData.Instance.TranslatedString(new Arena().GetDesignationUIContent(endIndex)));
		info.okString = CommonData.Instance.TranslatedString(5000014);
		UIMessageBox messageBox =  UIMessageBox.Show(info, PagePanel, delegate() {
		});
		Vector3 pos = messageBox.transform.localPosition;
		pos.z = -249f;
		messageBox.transform.localPosition = pos;
		UILabel label = messageBox.infomationLabel.GetComponent<UILabel>();
		label.pivot = UIWidget.Pivot.Center;
		pos = label.transform.localPosition;
		pos.y = 30f;
		label.transform.localPosition = pos;
		
		GameAudioManager.StopSound();
		PlayCrySound();
	}
}
