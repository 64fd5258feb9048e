/*
 * A single-instance MonoBehaviour that runs a step-by-step training sequence over UI elements that
 * implement CourseComponent and register themselves by ID. Each step is a PlayerTrainingData
 * record looked up by name in TrainingData. The record decides which registered components are
 * enabled, which one gets a mark, and which AVG tip is shown. A NextStep call from the step's
 * active button moves to the record named by m_NextStep, and an empty m_NextStep ends training.
 * Progress is written to UserSaves after every step so ContinuPlayerTraining can resume it. A
 * separate mark queue, built by SetupMarkQueue, shows marks on buttons at once or as soon as they
 * register.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Game;
using System.Linq;

public class CourseManager : MonoBehaviour {
	/// <summary>
	/// Contract for UI elements that the training can gate: ID is the key used in ccMap and in step
	/// data, Enable toggles input, and Target is the object a mark is placed on.
	/// </summary>
	public interface CourseComponent {
		string ID{ get; }
		void Enable (bool enable);
		GameObject Target{ get; }

	}

	/// <summary>
	/// Set by the first Start; any later instance destroys only its own component and keeps the
	/// null-or-first reference.
	/// </summary>
	private static CourseManager _instance = null;

	/// <summary>
	/// Keyed by ID, so a later registration with the same ID replaces the earlier entry.
	/// </summary>
	private Dictionary<string, CourseManager.CourseComponent> ccMap = new Dictionary<string, CourseManager.CourseComponent>();
	private bool _trainingEnable = false;
	/// <summary>
	/// Set by ContinuPlayerTraining so the next PlayerTrainingNextStep shows the preloaded stepData
	/// instead of loading m_NextStep; that call clears it.
	/// </summary>
	private bool _trainingBack = false;
	private int step = 0;
	private PlayerTrainingData stepData;

	private GameObject trainingPanel = null;
	private TrainingAVGManager avgManager;
	private TrainingMarkManager markManager;

	private Dictionary<string, PlayerTrainingData> _TrainingData;

	private string testStartStep = "Step1_1";

	#region MarkStuff
	private GameObject markPanel = null;
	private TrainingMarkManager markQueueManager;
	private struct MarkSetting
	{
		public string buttonName;
		public TrainingMarkManager.MarkTpye type;
	}

	/// <summary>
	/// Mark requests for buttons not yet registered; RegisterComponent consumes the first entry
	/// whose name matches.
	/// </summary>
	private List<MarkSetting> m_MarkQueue = new List<MarkSetting>();
	#endregion

	private void Start() {
		if(_instance != null) {
			Destroy(this);
			return;
		} else {
			_instance = this;
		}
	}

	public static CourseManager Instance {
		get { return _instance; }
	}

	/// <summary>
	/// The map is updated before the mark check so that EnableCourseButtonMark can find this
	/// component's Target; a component created mid-step gets the current step's enable state and
	/// mark straight away.
	/// </summary>
	public void RegisterComponent(CourseManager.CourseComponent cc) {
		ccMap[cc.ID] = cc;

		if(TrainingEnable) {
			CourseButtonEnable(cc);
			CourseButtonMark(cc);
		}
		if(markQueueManager != null)
		{
			CheckMarkQueue(cc);
		}
	}

	/// <summary>
	/// Removal is by ID alone, so it also drops a newer component that replaced this one under the
	/// same ID.
	/// </summary>
	public void RemoveComponent(CourseManager.CourseComponent cc) {
		ccMap.Remove(cc.ID);
	}

	/// <summary>
	/// Only the step's ActiveventBtn advances training; a call from any component clears the queued
	/// mark once the queue manager exists.
	/// </summary>
	public void NextStep(CourseManager.CourseComponent caller) {
		if(TrainingEnable && caller.ID == stepData.ActiveventBtn) {
			PlayerTrainingNextStep();
		}
		if(markQueueManager != null)
		{
			ClearQueueMark();
		}
	}

	public Dictionary<string, PlayerTrainingData> TrainingData {
		get {
			if(_TrainingData == null) {
				// Chosen once on first access from the player init type; later changes to that
				// type have no effect unless the setter resets the cache.
				_TrainingData = GameApp.Instance.PlayerInitType == "PlayerInitialData" ? CommonData.Instance.PlayertrainingDataTable.Data : CommonData.Instance.PlayertrainingDataV2Table.Data;
			}
			return _TrainingData;
		}
		set {
			_TrainingData = value;
		}
	}

	private static string startStep = "EnterLevel_1";
	public static string StartStep {
	  get{
		  return startStep;
	    }
	}

	public static string TrainingBattleKey {
		get{ 
			return "TrainingBattleIndex";
		}
	}
	public static int TrainingBattleIndex {
		get{
			// A missing key reads as 0.
			return UserSaves.HasKey(TrainingBattleKey) ? UserSaves.GetInt(TrainingBattleKey) : 0;
		}
		set{
			UserSaves.SetInt(TrainingBattleKey, value);
		}
	}
	public static bool IsTraining {
		get { 
			return Instance!=null?Instance.TrainingEnable:false;
		}
	}
	public bool TrainingEnable {
		get { return _trainingEnable; }
	}

	/// <summary>
	/// True when index is below the number of level group IDs; with 3 IDs, indices 0 to 2 give true
	/// and 3 gives false.
	/// </summary>
	public bool CheckTrainingBattleIndex(int index)
	{
		if(CommonData.Instance == null || CommonData.Instance.GameSettings == null){
			return false;
		}
		List<int> idx = CommonData.Instance.GameSettings.GetTrainingLevelGroupID(GameApp.Instance.PlayerTrainingDataKey);
		if(idx.Count > index){
			return true;
		}
		return false;
	}

	public string StepRecord {
		get { return UserSaves.HasKey("TrainingStep") ? UserSaves.GetString("TrainingStep") : String.Empty;}
		// Writing an empty string deletes the key, and a missing key reads back as empty.
		set { if(value == String.Empty) UserSaves.DeleteKey("TrainingStep"); else UserSaves.SetString("TrainingStep", value);}
	}

	public int MainStepIndex {
		get { return UserSaves.HasKey("TrainingMainStep") ? UserSaves.GetInt("TrainingMainStep") : -1;}
		// -1 is the "unset" sentinel: writing it deletes the key, and a missing key reads as -1.
		set { if(value == -1) UserSaves.DeleteKey("TrainingMainStep"); else UserSaves.SetInt("TrainingMainStep", value);}
	}

	public int StepCardCount {
		get { return UserSaves.HasKey("TrainingStepCardNum") ? UserSaves.GetInt("TrainingStepCardNum") : -1;}
		set { if(value == -1) UserSaves.DeleteKey("TrainingStepCardNum"); else UserSaves.SetInt("TrainingStepCardNum", value);}
	}

	public void StartTestPlayerTraining() {
		// startStep is static, so the test start step also applies to every later
		// StartPlayerTraining in the same run.
		startStep = testStartStep;
		StartPlayerTraining();
	}

	/// <summary>
	/// The panel must exist before both managers are initialized on it; each call instantiates
	/// fresh manager prefabs, while the panel is reused if it already exists.
	/// </summary>
	public void StartPlayerTraining() {
		Main.Instance.CardSort = SortType.LV;
		SetupTrainingPanel();
		avgManager = ((GameObject)Instantiate(Resources.Load("UILocal/Prefabs/TrainingAVGManager"))).GetComponent<TrainingAVGManager>();
		avgManager.Initialize(trainingPanel);
		markManager = ((GameObject)Instantiate(Resources.Load("UILocal/Prefabs/TrainingMarkManager"))).GetComponent<TrainingMarkManager>();
		markManager.Initialize(trainingPanel, false);
		TrainingPrepare();
	}

	private void SetupTrainingPanel() {
		if(trainingPanel == null) {
			trainingPanel = NGUITools.AddChild(Main.Instance.rootPanel.gameObject);
			trainingPanel.name = "TrainingAVGPanel";
			Vector3 pos = Main.Instance.GetBottomPanelPostion();
			trainingPanel.transform.position = pos;
			pos = trainingPanel.transform.localPosition;
			// The panel is placed at the bottom panel's world position, then offset by -51 in
			// local z.
			pos.z -= 51;
			trainingPanel.transform.localPosition = pos;
			trainingPanel.AddComponent<UIPanel>();
		}
	}

	private void TrainingPrepare() {
		_trainingEnable = true;
		// Starts at -1 so the increment in PlayerTrainingNextStep makes the first step 0.
		step = -1;
		PlayerTrainingNextStep();
	}

	private void CourseButtonEnable(CourseManager.CourseComponent cc) {
		// A null EnableBtns disables every component.
		if(stepData.EnableBtns != null && stepData.EnableBtns.Contains(cc.ID)) {
			cc.Enable(true);
		} else {
			cc.Enable(false);
		}
	}

	private void CourseButtonMark(CourseManager.CourseComponent cc) {
		// Any registered component listed in m_MarkBtns triggers the mark, but the mark always
		// targets m_MarkBtns[0].
		if(stepData.m_MarkBtns.Contains(cc.ID)) {
			EnableCourseButtonMark();
		}
	}

	private void EnableCourseButtonMark() {
		// The target is null while that button is not registered.
		GameObject gameObj = ccMap.ContainsKey(stepData.m_MarkBtns[0]) ? ccMap[stepData.m_MarkBtns[0]].Target : null;
		markManager.DisplayTrainingMark(stepData.m_MarkType, gameObj);
	}

	private void PlayerTrainingNextStep() {
		step ++;
		// With no current step, the first step is startStep; otherwise it is m_NextStep, unless
		// _trainingBack says stepData is already loaded.
		if(stepData == null || stepData.m_NextStep != String.Empty) {
			if(!_trainingBack) {
				string nextStep = stepData != null ? stepData.m_NextStep : startStep;
				stepData = TrainingData[nextStep];
			} else {
				_trainingBack = false;
			}
			UpdateCCMapButtons();
			DisplayTrainingAVG();
			// If the mark button is not registered yet, the mark is shown later by
			// RegisterComponent.
			if(stepData.m_MarkType == TrainingMarkManager.MarkTpye.NonDisplay || ccMap.ContainsKey(stepData.m_MarkBtns[0])) {
				EnableCourseButtonMark();
			}
			RecordStepProcess(stepData.m_Step);
		} else {
			EndPlayerTraining();
			// Recording an empty name deletes StepRecord and sets StepCardCount to -1, which
			// deletes its key.
			RecordStepProcess(String.Empty);
		}
	}

	public void NextStepForAnimationFinish() {
		if(TrainingEnable) {
			PlayerTrainingNextStep();
		}
	}

	public void NextStepForSendMessage() {
		if(TrainingEnable) {
			PlayerTrainingNextStep();
		}
	}

	private void EndPlayerTraining() {
		EndPlayerTrainingWork();
		if(Main.Instance != null && Main.Instance.PageManager != null) {
			// After the page stack is popped to its first page, the intro page is opened.
			StartCoroutine(Main.Instance.PageManager.PopPagesTo(0, ()=> {
				Main.Instance.IntroPage();
			}));
		}
	}

	private void EndPlayerTrainingWork() {
		if(trainingPanel != null) {
			Destroy(trainingPanel);
		}
		trainingPanel = null;
		_trainingEnable = false;
		stepData = null;
		// Re-enables every registered component that the steps had turned off.
		EnableAllCurrentButton(true);
		Main.CardSortStatic = SortType.General;
	}

	private void EnableAllCurrentButton(bool enable) {
		foreach(CourseComponent cc in ccMap.Values) {
			cc.Enable(enable);
		}
	}

	private void UpdateCCMapButtons() {
		foreach (CourseManager.CourseComponent cc in ccMap.Values) {
			CourseButtonEnable(cc);
		}
	}

	private void DisplayTrainingAVG() {
		avgManager.DisplayTrainingAVG(stepData.m_AVGType, stepData.m_AVGTipID);
	}

	private void RecordStepProcess(string stepName) {
		StepRecord = stepName;
		List<string> mainSteps = CommonData.Instance.GameSettings.GetTrainingMainSteps(GameApp.Instance.PlayerTrainingDataKey);
		// MainStepIndex changes only when the step is a main step; the card album size is saved so
		// a later resume can tell whether cards were gained.
		if(mainSteps.Contains(stepName)) {
			MainStepIndex = mainSteps.IndexOf(stepName);
		}
		int cardCount = GameApp.Instance.SelfData.CardAlbum.Count;
		if(stepName == String.Empty) {
			cardCount = -1;
		}
		StepCardCount = cardCount;
	}

	/// <summary>
	/// With enterBack, the recorded step's m_BackStep is loaded. If the album size differs from the
	/// saved count, the next main step is loaded instead. For example, with main steps [A, B, C]
	/// and saved index 1, C is loaded; with saved index 2, training ends without any UI.
	/// </summary>
	public void ContinuPlayerTraining(bool enterBack) {
		int mainStepIndex = MainStepIndex;
		int stepCardCount = StepCardCount;
		if(enterBack) {
			stepData = TrainingData[TrainingData[StepRecord].m_BackStep];
			if(stepCardCount != GameApp.Instance.SelfData.CardAlbum.Count) {
				List<string> mainSteps = CommonData.Instance.GameSettings.GetTrainingMainSteps(GameApp.Instance.PlayerTrainingDataKey);
				mainStepIndex ++;
				if(mainSteps.Count <= (mainStepIndex)) {
					EndPlayerTrainingWork();
					return;
				} else {
					stepData = TrainingData[mainSteps[mainStepIndex]];
				}
			}
		} else {
			stepData = TrainingData[StepRecord];
		}
		// Tells PlayerTrainingNextStep to show the stepData chosen here instead of advancing past
		// it.
		_trainingBack = true;
		StartPlayerTraining();
	}

	// for mark queue
	public void SetupMarkQueue() {
		// Built only once. Queue-related calls in NextStep and RegisterComponent are skipped until
		// this has run.
		if(markPanel == null) {
			markPanel = NGUITools.AddChild(Main.Instance.rootPanel.gameObject);
			markPanel.name = "MarkPanel";
			Vector3 pos = Main.Instance.GetBottomPanelPostion();
			markPanel.transform.position = pos;
			pos = markPanel.transform.localPosition;
			pos.z -= 51;
			markPanel.transform.localPosition = pos;
			markPanel.AddComponent<UIPanel>();
			markQueueManager = ((GameObject)Instantiate(Resources.Load("UILocal/Prefabs/TrainingMarkManager"))).GetComponent<TrainingMarkManager>();
			markQueueManager.Initialize(markPanel, false);
		}
	}

	/// <summary>
	/// An empty name or NonDisplay type is ignored. A registered button is marked now; otherwise
	/// the request is queued. Marking now needs SetupMarkQueue to have run first.
	/// </summary>
	public void SetupMark(string buttonName, TrainingMarkManager.MarkTpye type)
	{
		if(string.IsNullOrEmpty(buttonName) || type == TrainingMarkManager.MarkTpye.NonDisplay)
		{
			return;
		}
		if(!CheckButtonMap(buttonName, type))
		{
			MarkSetting ms = new MarkSetting();
			ms.buttonName = buttonName;
			ms.type = type;
			m_MarkQueue.Add(ms);
		}
	}

	private bool CheckButtonMap(string buttonName, TrainingMarkManager.MarkTpye type)
	{
		bool foundIt = false;

		if(ccMap.ContainsKey(buttonName))
		{
			foundIt = true;
			GameObject target = ccMap[buttonName].Target;
			markQueueManager.DisplayTrainingMark(type, target);
		}

		return foundIt;
	}

	private bool CheckMarkQueue(CourseComponent button)
	{
		// Duplicate queue entries are allowed; each registration consumes only the first match.
		int markIndex = m_MarkQueue.FindIndex(x => x.buttonName == button.ID);
		bool foundIt = false;

		if( markIndex >= 0 )
		{
			markQueueManager.DisplayTrainingMark(m_MarkQueue[markIndex].type, button.Target);
			m_MarkQueue.RemoveAt(markIndex);
			foundIt = true;
		}

		return foundIt;
	}

	private void ClearQueueMark() {
		markQueueManager.ClearOldMark();
	}

	// destroy instance reference while destroying itself
	private void OnDestroy(){
		if(_instance == this){
			_instance = null;
		}
	}
}
