/*
 * Shows the arena pre-battle screen. It refreshes the opponent when more than an hour of play time
 * has passed, loads the player's leader figure and the opponent's figure, then builds the contents
 * prefab with both figures, the opponent's stats and the player's arena card buttons. The Enter
 * button checks the arena group and then vitality, asks the server to enter the PVP level and, on
 * the reply, releases audio and assets and loads the fighting scene. Several steps are chained
 * through Invoke by method name (PopPage, _EnterStore, SendEnterPVPLevelMsg, EnterPVP), so those
 * methods must keep their names.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArenaBattlePage : UIPageManager.UIPage {
	/// <summary>
	/// Read from SelfData on every access rather than cached, so each use sees whatever opponent
	/// SelfData holds at that moment.
	/// </summary>
	private Game.GladiatorInfo gladiatorInfo {
		get {
			return Game.GameApp.Instance.SelfData.EnemyGladiator;
		}
	}
	
	public override string Name {
		get {
			return "ArenaBattlePage";
		}
	}
	
	public override UIPanel PagePanel {
		get {
			return panel.GetComponent<UIPanel>();
		}
	}
	
	/// <summary>
	/// Local z given to every message box passed through EditPos.
	/// </summary>
	private const float z = -349f;
	
	/// <summary>
	/// Needs at least three clips, because SetupAnimations reads index 0 as enter, 1 as leave and 2
	/// as loop.
	/// </summary>
	public AnimationClip[] animationClip;
	
	private UIPageManager manager;
	private GameObject panel;
	private GameObject contents;
	private WidgetsCollector widgetsCollector;
	/// <summary>
	/// Player's PVP card list. Index 0 is the leader card shown as the figure, and equipment starts
	/// at MaxGeneralCard. CheckArenaGroup checks this layout.
	/// </summary>
	private List<Game.Card> arenaGroup;
	private ABAssetModel assetModel;
	private List<string> assetNames;
	/// <summary>
	/// Filled by onLoadComplete in assetNames order (0 player, 1 opponent) and set to null by
	/// SetupItem once both textures are assigned.
	/// </summary>
	private Texture[] assstTexs;
	/// <summary>
	/// Created only when vitality is too low, and OnRecoverVitalityBtnClicked depends on it being
	/// set.
	/// </summary>
	private RecoverVitality recoverVitality;
	
	private readonly int MaxGeneralCard = Game.Common.MaxGeneralCardNum;
	private readonly int MaxEquipmentCardNum = Game.Common.MaxEquipmentCardNum;
	
	public override void Show(UIPageManager.UIPage topPage) {
		// The panel survives FakeHiding, so returning from a pushed page reuses it and only the
		// contents are rebuilt.
		if (panel == null) {
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.name = "ArenaBattlePage";
			panel.AddComponent<UIPanel>();
		}
		arenaGroup = Game.GameApp.Instance.SelfData.PVPCardGroupData;
		// Refetch when Time.time is more than 3600 seconds past the last fetch. For example, after
		// a fetch at 100, a Show at 3700 reuses the opponent and a Show at 3701 fetches again. The
		// reply is not inspected; the callback only stamps the time and continues.
		if (Time.time > Main.Instance.arena.gladiatorGotTime + 3600) {
			Game.GameApp.Instance.MsgHandler.GetRandomGladiator(
				delegate(WebMsg callBack) {
					Main.Instance.arena.gladiatorGotTime = Time.time;
					LoadAsset();
				}
			);
		} else {
			LoadAsset();
		}
	}
	
	/// <summary>
	/// Drops the references that belong to the contents, for use when only the contents are
	/// destroyed.
	/// </summary>
	private void CleanPart() {
		contents = null;
		widgetsCollector = null;
		recoverVitality = null;
	}
	
	private void CleanUp() {
		CleanPart();
		panel = null;
		arenaGroup = null;
	}
	
	public override void Hide() {
		// Destroying the panel also destroys the contents under it, so every reference is dropped.
		DestroyImmediate(panel);
		CleanUp();
	}
	
	/// <summary>
	/// Destroys only the contents before another page is pushed, keeping panel and arenaGroup for
	/// the next Show.
	/// </summary>
	private void FakeHiding() {
		Destroy(contents);
		CleanPart();
	}
	
	public override void Initialize(UIPageManager manager) {
		this.manager = manager;
	}
	
	/// <summary>
	/// The index argument is unused. Every requested name is read back from the model, then the
	/// model and the list are released and the UI is built.
	/// </summary>
	private void onLoadComplete(int index) {
		for (int i = 0; i < assetNames.Count; i++) {
			assstTexs[i] = assetModel.GetAsset(assetNames[i]) as Texture;
		}
		assetModel = null;
		assetNames = null;
		CreatContents();
	}
	
	/// <summary>
	/// Requests the player's leader figure first and the opponent's second. The texture array is
	/// sized before InceptTask so onLoadComplete has somewhere to put the results. arenaGroup[0]
	/// must be non-null here.
	/// </summary>
	private void LoadAsset() {
		assetModel = new ABAssetModel();
		assetNames = new List<string>();
		string texPath = "Texture/Figure/";
		
		//立ち絵
		assetNames.Add(texPath + arenaGroup[0].Info.Appearance.BodyName);
		assetNames.Add(texPath + gladiatorInfo.Card.Info.Appearance.BodyName);
		ABAssetModel.Listener listener = new ABAssetModel.Listener();
		listener.onLoadComplete = onLoadComplete;
		
		assstTexs = new Texture[assetNames.Count];
		assetModel.InceptTask(assetNames, listener);
	}
	
	/// <summary>
	/// Only the left button is handled: it plays the leave animation, and PopPage runs 0.25 s
	/// later.
	/// </summary>
	private void OnAniTopBtnClicked(bool left) {
		//左
		if (left) {
			GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
			PlayLeave("PopPage");
		}
	}
	
	/// <summary>
	/// Runs only after the server has confirmed entry. The level instance and BattleState 0 must be
	/// in CrossSceneDataModel before LoadLevel, because the table outlives the scene change.
	/// </summary>
	private void EnterPVP() {
		Main.Instance.arena.SetupBattleDate();
		
		//セーブデータ削除
		ABFMainController.ClearSave();
		
		//全アセットロード予約破棄
		ABAssetModel.CancelAll();
		
		//音の解放
		GameAudioManager.StopMusic();
		GameAudioManager.UnloadSoundAssets();
		GameAudioManager.UnloadMusicAssets();
		
		//立ち絵を解放
		CardButton.AssetModel.UnloadAllAsset(false);
		
		//戦闘画面のデータを渡す
		CrossSceneDataModel.Instance.objectTable["BattleInstance"] = Game.GameApp.Instance.SelfData.LevelInstance;
		CrossSceneDataModel.Instance.intTable["BattleState"] = 0;
		
		//戦闘画面へ移行
		Application.LoadLevel("FightingPage");
	}
	
	/// <summary>
	/// The reply message is not inspected; any reply moves on to the scene change.
	/// </summary>
	private void _EnterPVPLevel(WebMsg msg) {
		//リソースの更新
		Main.Instance.RefreshUserInfo();
		
		//0.5秒後EnterPVP
		Invoke("EnterPVP", 0.5f);
	}
	
	/// <summary>
	/// Called by name from EnterStore once the leave animation has started.
	/// </summary>
	private void _EnterStore() {
		FakeHiding();
		manager.PushPage("StoreCoinSelectPage");
	}
	
	private void EnterStore() {
		PlayLeave("_EnterStore");
	}
	
	private void EndRecover() {
		
	}
	
	/// <summary>
	/// Reached only from the not-enough-vitality dialog, so recoverVitality is already set.
	/// </summary>
	private void OnRecoverVitalityBtnClicked() {
		if (recoverVitality.canRecover) {
			recoverVitality.Recover();
		} else {
			recoverVitality.ShowGoldCoinNotEnought();
		}
	}
	
	/// <summary>
	/// Called by name 0.25 s after the loading box appears. The reply is handled by _EnterPVPLevel.
	/// </summary>
	private void SendEnterPVPLevelMsg() {
		Game.GameApp.Instance.MsgHandler.EnterPVPLevel(gladiatorInfo.EventID, 90011, gladiatorInfo.ID,
			new System.Action<WebMsg>(_EnterPVPLevel)
		);
	}
	
	/// <summary>
	/// The group layout is checked before vitality. An invalid group offers the group editor, and
	/// the cancel choice does nothing.
	/// </summary>
	private void OnEnterBtnClicked() {
		if (!CheckArenaGroup()) {
			EditPos(UIMessageBox.Show(PagePanel,
				string.Empty,						//タイトル
				CommonData.Instance.TranslatedString(5001535),				//任意文字列の説明
				CommonData.Instance.TranslatedString(5000334), EnterArenaGroupPage,		//Ok
				CommonData.Instance.TranslatedString(5000023), null));
			return;
		}
		
		int vitality = Game.GameApp.Instance.SelfData.Vitality;
		int cost = CommonData.Instance.GameSettings.GetVitalityCost();
		// Equal values are enough: 5 vitality against a cost of 5 enters.
		if (vitality >= cost) {
			//ローディング
			Main.Instance.ShowUILoadingBox("enterArena", 0);
			Invoke("SendEnterPVPLevelMsg", 0.25f);
		} else {
			//黄色帯が足りない場合
			recoverVitality = new RecoverVitality(PagePanel, EnterStore, EndRecover, EditPos);
			recoverVitality.ShowVitalityNotEnought(OnRecoverVitalityBtnClicked, null);
		}
	}
	
	/// <summary>
	/// After creation, the title and the left button label are moved to z -155.
	/// </summary>
	private void SetupAniTop() {
		UIGeneralTopTitle topTitle = UIGeneralTopTitle.ShowTopTitle(contents,
			CommonData.Instance.TranslatedString(5001501),	//タイトル
			CommonData.Instance.TranslatedString(5000011),					//説明(黄色い帯画像がロードされていない場合の仮のボタンテキスト)
			OnAniTopBtnClicked,	//左ボタン
			null,		//右ボタン
			null		//左ボタン機能が始めからあるのか早見表に反映させるのに使用
		);
		GameObject go = topTitle.gameObject;
		go.name = "Ani_Top";
		Vector3 localPos = topTitle.title.transform.localPosition;
		localPos.z = -155f;
		topTitle.title.transform.localPosition = localPos;
		localPos = topTitle.leftBtnLabel.transform.localPosition;
		localPos.z = -155f;
		topTitle.leftBtnLabel.transform.localPosition = localPos;
	}
	
	/// <summary>
	/// Widgets are read by fixed collects indices 1 to 7, so the contents prefab's WidgetsCollector
	/// order must match.
	/// </summary>
	private void SetupItem() {
		//立ち絵
		UITexture sprite = (widgetsCollector.collects[1] as GameObject).GetComponent<UITexture>();
		sprite.mainTexture = assstTexs[0];
		
		sprite = (widgetsCollector.collects[2] as GameObject).GetComponent<UITexture>();
		sprite.mainTexture = assstTexs[1];
		
		assstTexs = null;
		
		//レベル
		UILabel label = (widgetsCollector.collects[3] as GameObject).GetComponent<UILabel>();
		label.text = string.Format(MainUIGeneral.FormatString(5001531), gladiatorInfo.Level);
		
		//名前
		label = (widgetsCollector.collects[4] as GameObject).GetComponent<UILabel>();
		label.text = gladiatorInfo.Name;
		
		//称号
		label = (widgetsCollector.collects[5] as GameObject).GetComponent<UILabel>();
		Arena arena = new Arena();
		int score = gladiatorInfo.Score;
		int remainder;
		// Only the designation index is used here; the changed score and the remainder are
		// ignored.
		int idx = arena.GetDesignationIdx(ref score, out remainder);
		label.text = CommonData.Instance.TranslatedString(arena.GetDesignationUIContent(idx));
		
		//獲得戦闘経験値
		label = (widgetsCollector.collects[6] as GameObject).GetComponent<UILabel>();
		label.text = string.Format(MainUIGeneral.FormatString(5001532), gladiatorInfo.BattleCount);
		
		//獲得名声値
		label = (widgetsCollector.collects[7] as GameObject).GetComponent<UILabel>();
		label.text = string.Format(MainUIGeneral.FormatString(5001533), gladiatorInfo.Victory);
	}
	
	/// <summary>
	/// The leader card sits alone at a fixed spot. Equipment buttons form one row below it,
	/// starting at the same x and stepping 60 to the right, so the third is at x -425.8871 + 120 =
	/// -305.8871. Every button is half scale.
	/// </summary>
	private void SetupCardBtn() {
		GameObject parent = widgetsCollector.collects[0] as GameObject;
		GameObject _panel = NGUITools.AddChild(parent);
		_panel.name = "CardBtns";
		_panel.AddComponent<UIPanel>();
		
		GameObject prefab = Resources.Load("UILocal/Prefabs/CardButton") as GameObject;
		Vector3 pos;
		Vector3 scale = new Vector3(0.5f, 0.5f, 1f);
		
		GameObject go = NGUITools.AddChild(_panel, prefab);
		pos = new Vector3(-425.8871f, -113.0186f, -3f);
		go.transform.localPosition = pos;
		go.transform.localScale = scale;
		
		// One property object is set up once. For equipment only card is changed, so the
		// long-press handler and the other flags apply to every button.
		CardButton.Property property = new CardButton.Property();
		property.card = arenaGroup[0];
		property.enableState = CardEnable.Normal;
		property.isUsing = false;
		property.sortType = SortType.Rank;
		property.isLockShow = false;
		property.onLongPress = delegate(CardButton result) {
			FakeHiding();
		};
		go.GetComponent<CardButton>().ShowCardButton(property);
		
		//武器防具
		pos.y = -170.9443f;
		for (int i = 0; i < MaxEquipmentCardNum; i++) {
			
			go = NGUITools.AddChild(_panel, prefab);
			go.transform.localPosition = pos;
			go.transform.localScale = scale;
			pos.x += 60f;
			
			property.card = arenaGroup[MaxGeneralCard + i];
			go.GetComponent<CardButton>().ShowCardButton(property);
		}
	}
	
	/// <summary>
	/// collects 8 is the enter button, wired by name to OnEnterBtnClicked; collects 9 is its label.
	/// </summary>
	private void SetupBtn() {
		//入るBtn
		GameObject btn = widgetsCollector.collects[8] as GameObject;
		MainUIGeneral.AddUIButtonMessage(btn, gameObject, "OnEnterBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(btn, "ArenaBattlePage", "EnterBtn");
		MainUIGeneral.AddUIButtonSoundPlayer(btn, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(btn);
		//ラベル
		btn = widgetsCollector.collects[9] as GameObject;
		btn.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001534);
	}
	
	/// <summary>
	/// Runs only after the figure textures have loaded, because SetupItem uses assstTexs.
	/// SetupAnimations must come before PlayEnter, which needs the Animation component.
	/// </summary>
	private void CreatContents() {
		contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ArenaBattlePageContents") as GameObject);
		widgetsCollector = contents.GetComponent<WidgetsCollector>();
		
		SetupAniTop();
		SetupItem();
		SetupCardBtn();
		SetupBtn();
		
		SetupAnimations();
		
		PlayEnter();
	}
	
	/// <summary>
	/// Animation events in the clips call PlaySound on this object, passing their string argument.
	/// </summary>
	private void SetupAnimations() {
		contents.AddComponent<Animation>();
		contents.animation.AddClip(animationClip[0], "enter");
		contents.animation.AddClip(animationClip[1], "leave");
		contents.animation.AddClip(animationClip[2], "loop");
		AnimationEventMessage message = contents.AddComponent<AnimationEventMessage>();
		message.eventReveiver = gameObject;
		message.functionName = "PlaySound";
	}
	
	private void PopPage() {
		manager.PopPage();
	}
	
	/// <summary>
	/// A non-empty name is called on this component after 0.25 s; an empty name does nothing.
	/// </summary>
	private void InvokeCallback(string callback) {
		if (!string.IsNullOrEmpty(callback)) {
			Invoke(callback, 0.25f);
		}
	}
	
	private void PlayEnter(string callback = "") {
		contents.animation.Play("enter");
		InvokeCallback(callback);
	}
	
	private void PlayLeave(string callback = "") {
		contents.animation.Play("leave");
		InvokeCallback(callback);
	}
	
	/// <summary>
	/// Only the event string "sound" plays anything; any other string is ignored.
	/// </summary>
	private void PlaySound(string str) {
		if (str == "sound") {
			GameAudioManager.PlaySound(MainUIGeneral.SoundQuest);
		}
	}
	
	private void EditPos(UIMessageBox messageBox) {
		Vector3 pos = messageBox.transform.localPosition;
		pos.z = z;
		messageBox.transform.localPosition = pos;
	}
	
	/// <summary>
	/// Valid only when slot 0 holds a General, slots 1 and 2 are empty, and each equipment slot is
	/// empty or holds Equipment. Any card in slot 1 fails, and all-empty equipment slots pass.
	/// </summary>
	private bool CheckArenaGroup() {
		if (arenaGroup[0].Info.Type != global::Game.CardType.General) {return false;}
		if (arenaGroup[1] != null) {return false;}
		if (arenaGroup[2] != null) {return false;}
		
		for (int i = MaxGeneralCard; i < MaxGeneralCard + MaxEquipmentCardNum; i++) {
			if (arenaGroup[i] == null) {continue;}
			if (arenaGroup[i].Info.Type != global::Game.CardType.Equipment) {
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Chosen from the invalid-group dialog; the contents are dropped before the group page is
	/// pushed.
	/// </summary>
	private void EnterArenaGroupPage() {
		FakeHiding();
		manager.PushPage("ArenaGroupPage");
	}
}
