/*
 * Runs one fighting round: on enable it finds the round in the round table, shows the mission text
 * and starts an asset preload, and after _fMissionWait seconds it starts building spawn lists that
 * Update drains frame by frame. _iFightingFlow is the state every method checks: 0 while the
 * mission is explained, 1 while fighting, 2 once completed, 3 during the victory countdown and 4
 * after the player dies. Spawning takes from _listForceEnemy first, then _pEnemyQueue, then the
 * level's common enemies, and gives out card-drop indices from qDrop along the way. Kills, deaths
 * and drops update the HUD and save through ABFMainController. On completion it saves, raises
 * Round and changes state after a delay, and it also flags mission clear after the last round.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Game;
using static Game.Instance;

/// <summary>
/// Registers itself as the gamepad HUD's actor, so buttons 1 to 6 arrive here; it expects an
/// ABFMainController on the same GameObject.
/// </summary>
public class ABFFightingState : MonoBehaviour, IHUDControllerActor
{
	private ABFMainController	m_pMainController;
	private ABFTestMode			m_pTestMode;

	private HUDGamepadButton	m_pHudGamePad;
	private HUDMissionInfo		m_pHUDMession;
	public HUDLevelInfo			m_pHUDLevelInfo;

	private RoundTable			m_pRoundInfoTable;
	private RoundInfo			m_pRoundInfo;
	private TrapEntry			m_pTrapInfo;

	/// <summary>
	/// Holds CreateEnemyInfo entries for enemies that only spawn while the live enemy count is
	/// under the level cap and _listForceEnemy is empty.
	/// </summary>
	private System.Collections.Queue						_pEnemyQueue = new System.Collections.Queue();
	/// <summary>
	/// Entries are spawned from index 0. Mission targets and random-drop carriers are inserted at
	/// the front, and boss entries at the head spawn regardless of the cap.
	/// </summary>
	private System.Collections.Generic.List<CreateEnemyInfo>	_listForceEnemy = new List<CreateEnemyInfo>();

	private UnityEngine.GameObject _pMainCamera;

	/// <summary>
	/// When set, Restart counts total rounds from the start of the ten-round block, and
	/// _ExplainMission keeps _iKillTarget and loads scene-object enemies; it is cleared after one
	/// use.
	/// </summary>
	public bool		_bLoadGame;
	private int		_iFightingFlow;
	/// <summary>
	/// Stays zero until Restart counts it, so it is computed once per component.
	/// </summary>
	private int		_iTotalRound;
	private int		_iKillCount;
	/// <summary>
	/// Counts kills that match the mission target; reset to 0 on each new round unless a saved game
	/// is being loaded.
	/// </summary>
	private int		_iKillTarget;
	/// <summary>
	/// -1 means no sequence is running; any other value makes the button handlers return early.
	/// </summary>
	private int		_iMusoPlayer = -1;
	private float	_fTime;
	private float	_fPopEnemyTime = 0.08f;
	/// <summary>
	/// Time.time of the last progress message, so the progress text refreshes at most once a
	/// second.
	/// </summary>
	private float	_fDisplayMissionTime;
	/// <summary>
	/// Default 3 gives 2.5 seconds of mission text, memory release at 1.5 seconds and the state
	/// change at 3 seconds after completion.
	/// </summary>
	public float	_fMissionWait = 3;
	private float	_fTrapTimer;

	private string	_sBGM = string.Empty;

	/// <summary>
	/// Lets _StartMission and the preload callback meet in either order: whichever runs second
	/// calls StartPopMissionEnemy.
	/// </summary>
	private bool						_bLoadCompleted;
	private int							_iZakoIndex;
	private List<string>				_liPreload = new List<string>();
	private List<string>				_liNextRoundData = new List<string>();
	private ABAssetModel.Listener		_pLoadingListener = new ABAssetModel.Listener();
	private ABAssetModel.Listener		_pEnemyLoadListener = new ABAssetModel.Listener();
	/// <summary>
	/// Indices into BattleInstance.MobDropList for the current round, handed out in order as
	/// enemies are given a card to drop.
	/// </summary>
	private Queue						qDrop = new Queue();

	public int KillCount {
		get { return _iKillCount; }
		set { _iKillCount = value; }
	}
	public int KillTarget {
		get { return _iKillTarget; }
		set { _iKillTarget = value; }
	}
	/// <summary>
	/// Reads the target monster from the round's mission parameters, or 0 before any round is
	/// loaded.
	/// </summary>
	public int MissionTargetID {
		get { return m_pRoundInfo != null? m_pRoundInfo.m_MissionParams[1]: 0; }
	}

	//===========================	
	private void Awake()
	{
		m_pMainController	= GetComponent<ABFMainController>();
		m_pTestMode			= GetComponent<ABFTestMode>();
		m_pRoundInfoTable	= CommonData.Instance.RoundTable;
		// These lookups need HUD objects with exactly these names to exist when Awake runs;
		// otherwise GetComponent is called on null.
		m_pHUDMession		= GameObject.Find("HUD_MissionInfo").GetComponent<HUDMissionInfo>();
		m_pHUDLevelInfo		= GameObject.Find("HUD_LevelInfo").GetComponent<HUDLevelInfo>();
		_pMainCamera		= GameObject.FindGameObjectWithTag("MainCamera");

		_pLoadingListener.onLoadError	 = new ABAssetModel.Listener.FnErrorHandler(_onPreloadError);
		_pLoadingListener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(_onPreloadComplete);
		// The next-round listener's handlers are empty, so its callbacks have no effect.
		_pEnemyLoadListener.onLoadError	 = new ABAssetModel.Listener.FnErrorHandler(_onNextRoundPreloadError);
		_pEnemyLoadListener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(_onNextRoundPreloadComplete);

	}

	private void OnDestroy()
	{
		_pEnemyQueue.Clear();
		_listForceEnemy.Clear();
		_liPreload.Clear();
		// Cancels pending Invoke calls such as _StartMission or _ChangeState, so none of them fire
		// after teardown.
		this.CancelInvoke();

		MRelease.ClearAllObjectPoint(this);
	}
	
	private void OnEnable()
	{
		// Each enable starts the round flow again, so re-enabling the component after a state
		// change begins the round now stored in Round.
		Restart();
	}

	private GameObject fighting_start;
	/// <summary>
	/// Runs 1.5 seconds after the start banner appears; it destroys the banner, then unloads unused
	/// assets and forces a collection.
	/// </summary>
	private void delFighting_start()
	{
		GameObject.Destroy(fighting_start);
		fighting_start = null;

		Resources.UnloadUnusedAssets();
		System.GC.Collect(); 
	}
	public void Restart()
	{
		// The first call finds the gamepad HUD and shows the start banner. Later calls only
		// re-register this actor, so the banner appears only while the HUD is still unfound.
		if (m_pHudGamePad == null){
			GameObject obj = GameObject.Find("HUD_GamePadButton");
			if (obj) {
				m_pHudGamePad = obj.GetComponent<HUDGamepadButton>();
				m_pHudGamePad._HUDControllerActor = this;
			}

			if(m_pRoundInfoTable.Data.ContainsKey(m_pMainController.Round)){
				fighting_start = GameObject.Instantiate(Resources.Load("UILocal/SFX/fight_start")) as GameObject;
				if(fighting_start) {
					fighting_start.transform.parent = m_pMainController.UIHUDCamera.transform;
					fighting_start.transform.localScale = Vector3.one;
					fighting_start.transform.localPosition = new Vector3(0, 0, 250);
					this.Invoke("delFighting_start", 1.5f);
				}
			}
		}
		else {
			m_pHudGamePad._HUDControllerActor = this;
		}
		
		// Counts consecutive round IDs from the current Round until the table has a gap. For
		// example, Round 21 with rounds 21 to 25 in the table stops at 26, so the total is 5.
		if (_iTotalRound == 0) {
			int round = m_pMainController.Round;
			while (true) {
				if (!CommonData.Instance.RoundTable.Data.ContainsKey(round)){
					_iTotalRound = round-m_pMainController.Round;

					//round不為1數XX
					if (_bLoadGame) {
						int temp;
						// With a loaded game the count starts at the block's first round: Round 23
						// gives 23 - 3 + 1 = 21, so 26 - 21 = 5. If round 21 is not in the table,
						// the current round is used instead.
						temp = m_pMainController.Round - (m_pMainController.Round %10)+1;
						if (!CommonData.Instance.RoundTable.Data.ContainsKey(temp)) {
							//出現新的小關卡(90 to 91)
							temp = m_pMainController.Round;
						}

						_iTotalRound = round-temp;
					}

					break;
				}

				round += 1;
			}
		}


		m_pMainController.UpdateGameButtonState();
		_ExplainMission();
	}

	public void ReadyQuitFighting()
	{
		// Flow 3 makes Update wait for the HUD countdown to reach zero and then call _ChangeState;
		// it is also the only state in which CanQuitGame returns true.
		_iFightingFlow = 3;
		//顯示勝利奇蹟

		GameObject win = GameObject.Instantiate(Resources.Load("UILocal/SFX/fight_win")) as GameObject;
		if(win) {
			win.transform.parent = m_pMainController.UIHUDCamera.transform;
			win.transform.localScale = Vector3.one;
			win.transform.localPosition = new Vector3(0, 0, 250);
			GameObject.Destroy(win, 5);
		}

		// The countdown is 5 seconds when the app flag is set and 10 otherwise; the same number
		// goes into the HUD timer and the formatted message.
		var quitTime= GameApp.Instance.CheckFlag("QuitFighting_5s") ? 5 : 10;

		m_pHUDLevelInfo.SetTime(quitTime);
		m_pHUDLevelInfo.TimeCountDown(true);
		m_pHUDMession.ShowMission(string.Format(MainUIGeneral.FormatString(5003001), quitTime),
								  5, 0, true, false, true);

		GameSoundManager.Instance.PlayBGM("bgm_win", false);
		m_pMainController.SaveGame();
	}

	public bool CanQuitGame()
	{
		if (_iFightingFlow == 3)
			return true;

		return false;
	}

	private void _onPreloadError(int index, string error)
	{
		// index refers to the entry of _liPreload that failed to load.
		UnityEngine.Debug.LogWarning( string.Format("Loading State Preload Error: {0}, {1}", _liPreload[index], error));
	}

	private void _onPreloadComplete(int index)
	{
		// If _StartMission has already run (flow 1), spawning begins here, because _StartMission
		// skipped it while loading was unfinished.
		if (_iFightingFlow == 1) {
			StartPopMissionEnemy();
		}

		_bLoadCompleted = true;
	}


	private void _onNextRoundPreloadError(int index, string error)
	{
	}

	private void _onNextRoundPreloadComplete(int index)
	{
	}


	private void Update()
	{
		// Only flows 1 and 3 do work here; flows 0, 2 and 4 leave Update idle.
		if (_iFightingFlow == 1) {
			_PopEnemy();
			/// 紀錄時間
			if (_fDisplayMissionTime < Time.time &&
				_iFightingFlow != 4 ||
				m_pRoundInfo.m_LimitedTime > 0) {

				_fDisplayMissionTime = Time.time;
				_DisplayMissionProgress();
			}
			/// 時間到了,要成功了
			if (m_pRoundInfo.m_LimitedTime != 0 &&
				m_pHUDLevelInfo.GetCurrentTime() <= 0 ) {

				// A timed round that runs out succeeds when MissionParams[0] is 2; for every other
				// mission type the main character is sent OnKillOneself.
				if (m_pRoundInfo.m_MissionParams[0] == 2) {
					_MissionCompleted();
				}
				else {
					//如果是失敗就自殺
					m_pMainController.MainPC.SendMessage("OnKillOneself", SendMessageOptions.DontRequireReceiver);
				}
			}
			/// 生成陷阱
			if (m_pTrapInfo != null) {
				// Scaling by SlowSpeed slows trap spawning during slow motion. Subtracting the
				// period keeps the overshoot: a period of 4 and a timer of 4.03 leave 0.03.
				_fTrapTimer += Time.deltaTime * PauseController.Instance.SlowSpeed;
				if (_fTrapTimer > m_pTrapInfo._fPopTime) {
					_fTrapTimer -= m_pTrapInfo._fPopTime;
					var obj = GameObject.Instantiate(m_pMainController.AssetModelObj.GetAsset(m_pTrapInfo._sModel)) as GameObject;
					var trap = obj.AddComponent<TrapComponent>();

					trap.Init(m_pTrapInfo);
					obj.transform.position

						=  m_pMainController.ComputerTrapRandomPosition();
				}
			}
		}
		else if (_iFightingFlow == 3) {	//如果播放完時間
			if (m_pHUDLevelInfo.GetCurrentTime() <= 0) {
				_ChangeState();
			}
		}
	}
	//============================================

	//開始生怪
	private void StartPopMissionEnemy()
	{
		///重要招式怪
		int Mtarget = m_pRoundInfo.m_MissionParams[1];

		// 一般小怪
		int roundEnemyID = m_pRoundInfo.m_EnemyGroupID;
		// Builds the spawn lists from the round's enemy group. Entries with m_ForceAppearing 0 go
		// to _pEnemyQueue, 1 go to _listForceEnemy, and other values are skipped; each entry adds
		// m_Num copies.
		if (CommonData.Instance.EnemyTable.Data.ContainsKey(roundEnemyID)) {
			var queue = CommonData.Instance.EnemyTable.Data[roundEnemyID];
			// Level strength scales every enemy created for this round.
			float attr_rate = CommonData.Instance.LevelTable.Data[m_pMainController.BattleData.LevelID].m_Strength;

			// Refills qDrop with the MobDropList positions whose round matches. Rounds [11, 12,
			// 12] for Round 12 give qDrop {1, 2}.
			qDrop.Clear();
			//找出怪物身上屬於你的卡
			if (m_pMainController != null && m_pMainController.BattleInstance != null) {
				for (int i = 0; i < m_pMainController.BattleInstance.MobDropList.Count; ++i) {
					DropInfo d = m_pMainController.BattleInstance.MobDropList[i];
					
					if (d.m_RoundID == m_pMainController.Round) {
						qDrop.Enqueue(i);
					}		
				}
			}

			foreach(var item in queue) {
				if (item.m_ForceAppearing == 0) {
					for (int i = 0; i < item.m_Num; i++) {
						var create_info = new CreateEnemyInfo(item, attr_rate);
						//屬於你的卡就放上去
						if (item.m_Boss == 1 || item.m_MonsterID == Mtarget) {
							if (qDrop.Count > 0)
								create_info._iDropCardIndex = (int)qDrop.Dequeue();
						}
						_pEnemyQueue.Enqueue(create_info);
					}
				}
				else if (item.m_ForceAppearing == 1) {
					for (int i = 0; i < item.m_Num; i++) {
						var create_info = new CreateEnemyInfo(item, attr_rate);
						//屬於你的卡就放上去
						if (item.m_Boss == 1 || item.m_MonsterID == Mtarget) {
							if (qDrop.Count > 0)
								create_info._iDropCardIndex = (int)qDrop.Dequeue();
						}

						if (item.m_MonsterID == Mtarget) {
							//必須殺的怪排前面，強制出現的怪
							_listForceEnemy.Insert(0, create_info);
						}
						else {
							_listForceEnemy.Add(create_info);
						}
					}
				}
			}

			// Mission type 1 places a MissionPoint, using MissionParams[1] as the position key for
			// ComputerSetPosition.
			if (m_pRoundInfo.m_MissionParams[0] == 1) {
				//要打的點
				GameObject go = GameObject.Instantiate(m_pMainController.AssetModelObj.GetAsset("MissionPoint")) as GameObject;
				go.name = "MissionPoint";
				go.transform.position = 
					m_pMainController.ComputerSetPosition(m_pRoundInfo.m_MissionParams[1].ToString());
			}
		}		

		// Runs even when the round's enemy group is missing.
		LoadRandomModData();
	}

	private void LoadRandomModData()
	{
		//隨機掉落怪
		if (m_pMainController != null && m_pMainController.BattleInstance != null) {
			// Creates one enemy from the first entry of the random mob group and attaches every
			// RandomMobDropList index whose round is at or before the current one, unless the
			// random mob has already been spawned. It is queued first only if at least one index
			// was attached.
			if (CommonData.Instance.EnemyTable.Data.ContainsKey(m_pMainController.BattleInstance.m_randomMobID)) {
				float attr_rate = CommonData.Instance.LevelTable.
										Data[m_pMainController.BattleData.LevelID].m_Strength;

				var queue = CommonData.Instance.EnemyTable.Data[m_pMainController.BattleInstance.m_randomMobID];

				if (queue.Count > 0) {
					EnemyInfo item = queue[0];
					var create_info = new CreateEnemyInfo(item, attr_rate);
					//所有隨機掉落項目放上去
					for (int i = 0; i < m_pMainController.BattleInstance.RandomMobDropList.Count; ++i) {
						DropInfo d = m_pMainController.BattleInstance.RandomMobDropList[i];

						if (d.m_RoundID <= m_pMainController.Round && !m_pMainController._bRandomMobPoped) {
							create_info._liRandomDrop.Add(i);
						}		
					}

					if (create_info._liRandomDrop.Count > 0) {
						_listForceEnemy.Insert(0, create_info);
					}
				}
			}
		}
	}
	private void LoadSceneObjectEnemy()
	{
		int temp;
		// Uses the enemy group of the block's first round, e.g. Round 37 reads round 31, and
		// creates every entry with m_SceneObjType 2 at once, m_Num each, with no drop index.
		temp = m_pMainController.Round - (m_pMainController.Round %10)+1;
		RoundInfo round_info = m_pRoundInfoTable.Data[temp];
		// 一般小怪
		int roundEnemyID = round_info.m_EnemyGroupID;
		
		if (CommonData.Instance.EnemyTable.Data.ContainsKey(roundEnemyID)) {
			var queue = CommonData.Instance.EnemyTable.Data[roundEnemyID];
			float attr_rate = CommonData.Instance.LevelTable.
								Data[m_pMainController.BattleData.LevelID].m_Strength;

			int Mtarget = 0;
			// Before any round info exists, the target is 0.
			if(m_pRoundInfo != null)
				Mtarget = m_pRoundInfo.m_MissionParams[1];

			foreach(var item in queue) {
				if (item.m_SceneObjType == 2) {
					m_pMainController.CreateEnemy(item, item.m_MonsterID == Mtarget,
							attr_rate, item.m_Num, -1, null);
				}
			}
		}
	}

	private void _PopEnemy()
	{
		// Counts live objects tagged "enemy" every frame against the level's m_BornCondition cap.
		var enemyList = GameObject.FindGameObjectsWithTag("enemy");
		
		int maxEnemy = CommonData.Instance.LevelTable.Data[m_pMainController.BattleData.LevelID].m_BornCondition;
		bool warioEnemy = true;

		// While forced entries remain, the queue and the common-enemy fallback wait, even when the
		// forced head itself is held back by the cap.
		if (_listForceEnemy.Count > 0) {
			var item = _listForceEnemy[0];

			int Mtarget = m_pRoundInfo.m_MissionParams[1];

			//Boss或必須殺的怪?
			if (item._pEnemyInfo != null && item._pEnemyInfo.m_Boss > 0){
				if (item._iDropCardIndex == -1 && 
					item._pEnemyInfo.m_SceneObjType == 0 &&
					qDrop.Count > 0)
					item._iDropCardIndex = (int)qDrop.Dequeue();

				bool dropCard = item._pEnemyInfo.m_MonsterID == Mtarget;
				if (Mtarget == -1 && item._pEnemyInfo.m_SceneObjType == 0) {
					dropCard = true;
				}

				//要打頭的怪加入創怪道具
				m_pMainController.CreateEnemy(item._pEnemyInfo, dropCard,
					item._fAttrRate, 1, item._iDropCardIndex, item._liRandomDrop);
				_listForceEnemy.RemoveAt(0);
			}
			else if (enemyList.Length < maxEnemy) {
				if (item._iDropCardIndex == -1 && 
					item._pEnemyInfo.m_SceneObjType == 0 &&
					qDrop.Count > 0)
					item._iDropCardIndex = (int)qDrop.Dequeue();

				bool dropCard = item._pEnemyInfo.m_MonsterID == Mtarget;
				if (Mtarget == -1 && item._pEnemyInfo.m_SceneObjType == 0) {
					dropCard = true;
				}

				//要打頭的怪加入創怪道具
				m_pMainController.CreateEnemy(item._pEnemyInfo, dropCard,
					item._fAttrRate, 1, item._iDropCardIndex, item._liRandomDrop);
				_listForceEnemy.RemoveAt(0);
			}
		} 
		else if (enemyList.Length < maxEnemy) {
			int sidekickCount = 0;
			int Mtarget = m_pRoundInfo.m_MissionParams[1];

			// Releases at most one queued enemy per frame.
			if (_pEnemyQueue.Count > 0) {
				var item = (CreateEnemyInfo)_pEnemyQueue.Dequeue();

				if (item._iDropCardIndex == -1 && 
					item._pEnemyInfo.m_SceneObjType == 0 && qDrop.Count > 0)
					item._iDropCardIndex = (int)qDrop.Dequeue();

				bool dropCard = item._pEnemyInfo.m_MonsterID == Mtarget;
				if (Mtarget == -1 && item._pEnemyInfo.m_SceneObjType == 0) {
					dropCard = true;
				}

				m_pMainController.CreateEnemy(item._pEnemyInfo, dropCard,
					item._fAttrRate, 1, item._iDropCardIndex, item._liRandomDrop);		
			}
			else if (sidekickCount < 1 && 
					enemyList.Length + sidekickCount < maxEnemy && warioEnemy) {

				int level_id = m_pMainController.BattleData.LevelID;
				float attr_rate = CommonData.Instance.LevelTable.Data[level_id].m_Strength;

				for (int j = 0; j != CommonData.Instance.LevelTable.Data[level_id].m_CommonEnemyList.Length; ++j) {
					LevelInfo.CommonEnemy zako_info = CommonData.Instance.LevelTable.Data[level_id].m_CommonEnemyList[j];
					if (!CommonData.Instance.MonsterTable.Data.ContainsKey(zako_info.m_ID)){
						continue;
					}

					for (int i = 0; i != (1 - sidekickCount); ++i) {

						GameObject enemy =
							m_pMainController.CreateZakoEnemy(zako_info, attr_rate, Mtarget);

						//現在慢動作中,新創建出來的怪to被慢動作电腦狀態
						if (enemy && PauseController.Instance.IsSlowAnimation) {
							PauseController.Instance.SlowAnimation(true, 0.3f, (GameObject)enemy);
						}
					}
				}
			}
		}
	}


	//-------------------------------------------------------

	IEnumerator InstanceEnemy(LevelInfo.CommonEnemy zako_info, float attr_rate, int count)
	{
		int main_target = m_pRoundInfo.m_MissionParams[1];

		// Creates count common enemies, 0.2 seconds apart, each joining slow motion if it is
		// active.
		for (int i = 0; i != count ; ++i) {
			GameObject npc = m_pMainController.CreateZakoEnemy(zako_info, attr_rate, main_target);

			//現在慢動作中,新創建出來的怪to被慢動作电腦狀態
			if (PauseController.Instance.IsSlowAnimation) {
				PauseController.Instance.SlowAnimation(true, 0.3f, (GameObject)npc);
			}

			yield return new WaitForSeconds(0.2f);
		}
	}

	//-------------------------------------------------------
	private bool UsingMuso()
	{
		return _iMusoPlayer != -1;
	}
	/// <summary>
	/// Resumes animation, slows everything except the main character to 0.3 and starts its skill,
	/// marking step 1 of the sequence.
	/// </summary>
	private void MusoFlowMainPC()
	{
		PauseController.Instance.PauseAnimation(false);
		PauseController.Instance.SlowAnimationExcept(true, 0.3f, m_pMainController.MainPC);

		var mainPC = m_pMainController.MainPC.GetComponent<CharController>();
		mainPC.DoMusoSkill(false);
		_iMusoPlayer = 1;	//1P使用
	}

	private void MusoCallNext()
	{
		// Steps 1 and 2 both switch to the next character and trigger its skill 0.8 seconds later.
		if (_iMusoPlayer == 1) {
			m_pMainController.MainPC.SendMessage("_ShowTimeMusoInStageStart", SendMessageOptions.DontRequireReceiver);
			m_pMainController.ChangePlayer(true, m_pMainController.GetNextPCIndex());
			this.Invoke("UseMusoSkill", 0.8f);
		}
		else if (_iMusoPlayer == 2) {
			m_pMainController.MainPC.SendMessage("_ShowTimeMusoInStageStart", SendMessageOptions.DontRequireReceiver);
			m_pMainController.ChangePlayer(true, m_pMainController.GetNextPCIndex());
			this.Invoke("UseMusoSkill", 0.8f);
		}
	}

	private void MusoCallOutStage()
	{
		// Steps 1 to 3 advance: new values 2 and 3 send the third character out of the stage, and
		// 4 ends the sequence, restores speed and clears the state on all three characters.
		_iMusoPlayer += 1;

		if (_iMusoPlayer < 4) {
			var trdPC = m_pMainController.TrdPC.GetComponent<CharController>();
			trdPC.DoMusoOutStage();
		}
		else {
			_iMusoPlayer = -1;
			PauseController.Instance.SlowAnimation(false, 1);
			m_pMainController.MainPC.GetComponent<CharAnimation>().MusoState(false);
			m_pMainController.SndPC.GetComponent<CharAnimation>().MusoState(false);
			m_pMainController.TrdPC.GetComponent<CharAnimation>().MusoState(false);
		}
	}

	private void UseMusoSkill()
	{
		var mainPC = m_pMainController.MainPC.GetComponent<CharController>();
		mainPC.DoMusoSkill(true);
	}

   
	/// <summary>
	/// Called 0.5 seconds after the main attack, only when a friend character exists.
	/// </summary>
	private void _FriendDoAttack() {
		var friendPC = m_pMainController.FriendPC.GetComponent<NPCAI>();
		friendPC.DoAttack(false);
	}

	void IHUDControllerActor.OnHCButton1()
	{
		if (UsingMuso())
			return;

		var charCtrl = m_pMainController.MainPC.GetComponent<CharController>();
		charCtrl.DoAttack();

		if (m_pMainController.FriendPC) {
			this.Invoke("_FriendDoAttack", 0.5f);
		}
	}

	void IHUDControllerActor.OnHCButton2()
	{
		if (UsingMuso())
			return;

		var charCtrl = m_pMainController.MainPC.GetComponent<CharController>();
		charCtrl.DoDorge();
	}

	void IHUDControllerActor.OnHCButton3()
	{
		if (UsingMuso())
			return;

		var charCtrl = m_pMainController.MainPC.GetComponent<CharController>();
		charCtrl.DoSkill();
	}

	void IHUDControllerActor.OnHCButton4()
	{
		if (UsingMuso())
			return;

		var charCtrl = m_pMainController.MainPC.GetComponent<CharController>();
		// The awake controller runs only if the character accepts the awake.
		if (!charCtrl.DoMusoAwake()) {
			return;
		}

		m_pMainController._pMusoAwakeCtrl.MusoAwake();
	}

	void IHUDControllerActor.OnHCButton5()
	{
		SwitchPlayer(1);
	}

	void IHUDControllerActor.OnHCButton6()
	{
		SwitchPlayer(2);
	}

	/// <summary>
	/// Buttons 5 and 6 pass index 1 or 2. The switch happens only if the controller allows it and
	/// the current character leaves the stage.
	/// </summary>
	private void SwitchPlayer(int index)
	{
		if (UsingMuso())
			return;

		if (!m_pMainController.CanChangePlayer(index)) {
			return;
		}

		var charCtrl = m_pMainController.MainPC.GetComponent<CharController>();
		if (!charCtrl.DoOutStage()) {
			return;
		}

		m_pMainController.ChangePlayer(false, index);
	}

	private void CheckCheapInput()
	{
	}

	private void EnemyDead(int monster_id)
	{
		// Kills are clamped to 0 to 9999. The HUD updates for every death, but the mission only
		// counts deaths during flow 1.
		_iKillCount = Mathf.Clamp(_iKillCount + 1, 0, 9999);

		m_pHUDLevelInfo.Kill(_iKillCount);

		if (_iFightingFlow != 1)
			return;

		// For mission type 0, MissionParams[1] is the monster to kill (-1 means any) and
		// MissionParams[2] is the number needed: with 3 needed, the third matching death completes
		// the mission.
		if (m_pRoundInfo.m_MissionParams[0] == 0) {
			
			if (m_pRoundInfo.m_MissionParams[1] == monster_id ||
				m_pRoundInfo.m_MissionParams[1] == -1) {
				
				if (++_iKillTarget >= m_pRoundInfo.m_MissionParams[2]) {
					//目标怪全死了
					_MissionCompleted();
				}
				else if (_iKillTarget < m_pRoundInfo.m_MissionParams[2]) {
					_DisplayMissionProgress();
				}
			}
		}
	}

	private void DropCard(GameObject pObj)
	{
		if (pObj != null) {
			var attribute = pObj.GetComponent<CharacterAttribute>();
			//卡片掉落
			if (attribute != null && attribute._DropCardIndex > -1) {

				bool droped = false;

				if (m_pMainController != null) {
					// AddDropIndex reports whether this index counts as a new drop; the card
					// effect plays only then, and only for an index inside MobDropList.
					droped = m_pMainController.AddDropIndex(attribute._DropCardIndex);
				}

				if (droped && attribute._DropCardIndex < m_pMainController.BattleInstance.MobDropList.Count) {
					var di = m_pMainController.BattleInstance.MobDropList[attribute._DropCardIndex];
					_PopDropCardSFX(di, pObj.transform.position);
				}
			}
			
			if (attribute != null) {
				if (attribute._liRandomDropIndex.Count == 1) {
					bool droped = false;

					if (m_pMainController != null) {
						droped = m_pMainController.AddRandomDropIndex(attribute._liRandomDropIndex[0]);
					}

					if (droped && attribute._liRandomDropIndex[0] < m_pMainController.BattleInstance.RandomMobDropList.Count) {
						var di = m_pMainController.BattleInstance.RandomMobDropList[attribute._liRandomDropIndex[0]];
						_PopDropCardSFX(di, pObj.transform.position);
					}
				}
				else if (attribute._liRandomDropIndex.Count > 1) {
					var droped = true;
					//如果全部都沒有掉過才釋出，否則不出現
					foreach (var index in attribute._liRandomDropIndex) {
						// &= does not short-circuit, so every index is still registered after one
						// returns false, but the box appears only if all succeed.
						droped &= m_pMainController.AddRandomDropIndex(index);
					}

					if (droped) {
						// The box sits at the dead object's position, holds only entries with a
						// known card ID, and opens through OnDead straight away.
						DropBox box = new GameObject(){transform = {position = pObj.transform.position}}.AddComponent<DropBox>();
						if (box != null) {
							box.Init();
							foreach(var index in attribute._liRandomDropIndex) {
								if (index < m_pMainController.BattleInstance.RandomMobDropList.Count) {
									var di = m_pMainController.BattleInstance.RandomMobDropList[index];
									if (CommonData.Instance.CardInfoTable.Data.ContainsKey(di.m_CardID)) {
										CardInfo info = CommonData.Instance.CardInfoTable.Data[di.m_CardID];
										box.AddDropInfo(new ABFMainController.DropBoxInfo(info, index));
									}
								}
							}
							box.OnDead();
						}
					}
				}
			}
		}
	}

	//卡片掉落之表現
	private void _PopDropCardSFX(Game.Instance.DropInfo info, Vector3 pos)
	{
		if (info == null)
			return;

		if (CommonData.Instance.CardInfoTable.Data.ContainsKey(info.m_CardID)) {

			CardInfo card = CommonData.Instance.CardInfoTable.Data[info.m_CardID];
			GameObject sfx_go = null;
			// Qualities 0 to 3 pick the card effect; any other quality shows nothing and plays no
			// sound.
			if (card.Quality == 0) {
				sfx_go = GameObject.Instantiate(m_pMainController.AssetModelObj.GetAsset("box_card_white")) as GameObject;
			}
			else if (card.Quality == 1) {
				sfx_go = GameObject.Instantiate(m_pMainController.AssetModelObj.GetAsset("box_card_green")) as GameObject;
			}
			else if (card.Quality == 2) {
				sfx_go = GameObject.Instantiate(m_pMainController.AssetModelObj.GetAsset("box_card_blue")) as GameObject;
			}
			else if (card.Quality == 3) {
				sfx_go = GameObject.Instantiate(m_pMainController.AssetModelObj.GetAsset("box_card_purple")) as GameObject;
			}
			
			if (sfx_go != null) {
				sfx_go.transform.position = pos;
				RewardGain rwdGain= sfx_go.gameObject.GetComponent<RewardGain>();
				if (null == rwdGain)
					rwdGain = sfx_go.gameObject.AddComponent<RewardGain>();

				// The effect flies from the world to the HUD reward slot, and AddNewReward runs
				// when it arrives.
				if (m_pMainController) {
					// 攝影機指向
					rwdGain.uiHUDCamera = m_pMainController.UIHUDCamera;
					rwdGain.maiCamera = m_pMainController.MainCamera;
				}

				// 卡背
				rwdGain.quality = card.Quality;
				rwdGain.stars = card.Rank;
				if (m_pMainController.HUDPlayerReward != null) {
					// 目標位置
					HUDPlayerRewards hudRwd = m_pMainController.HUDPlayerReward.GetComponent<HUDPlayerRewards>();
					if (null != hudRwd) {
						rwdGain.moveTarget = hudRwd.TargetPosition;
						rwdGain.OnMoveFinishCallBack = new RewardGain.OnMoveFinish(hudRwd.AddNewReward);
					}
				}

				GameSoundManager.Instance.PlaySE("Sound/UI/UI_getcard",0f);
			}
		}
	}

	private void PlayerDead()
	{
		// Flow 4 stops spawning and timer checks. The game-over banner follows 1.5 seconds later
		// and the continue step 1.5 seconds after that.
		_iFightingFlow = 4;

		m_pMainController.MissionFailed = true;
		m_pMainController.SaveGame();
		this.Invoke("PlayGameOver", 1.5f);
	}

	private void SObjDead(GameObject pObj)
	{
		if (m_pMainController != null) {
			// The coin amount is shown at the main character's screen position, not at the
			// destroyed object.
			int add_money = m_pMainController.DropMoney();

			var anim = pObj.GetComponent<SObjAnimation>();
			if (anim != null) {
				anim.ShowDropMoney(m_pMainController, add_money,
					(Vector2)m_pMainController.MainCamera.WorldToScreenPoint(m_pMainController.MainPC.transform.position));
			}
		}
	}

	private void MobDropCard(CardInfo info)
	{
	}
	

	private void PlayGameOver()
	{
		GameObject lose = GameObject.Instantiate(Resources.Load("UILocal/SFX/fight_lose")) as GameObject;
		if(lose != null) {
			lose.name = "fight_lose";
			lose.transform.parent = m_pMainController.UIHUDCamera.transform;
			lose.transform.localScale = Vector3.one;
			lose.transform.localPosition = new Vector3(0, 185, 250);
		}

		GameSoundManager.Instance.StopBGM();
		this.Invoke("PopContinueDialog", 1.5f);
	}

	private void PopContinueDialog()
	{
		GameSoundManager.Instance.PlayBGM("bgm_lose", false);

		// Outside PvP the continue dialog opens. In PvP the same 5 or 10 second countdown runs and
		// the fight quits when it ends.
		if (m_pMainController.BattleInstance == null || !m_pMainController.BattleInstance.m_PVP) {
			GameObject cont = GameObject.Instantiate(Resources.Load("UILocal/HUD/HUD_ContinueGame")) as GameObject;
			cont.name = "HUD_ContinueGame";
		}
		else {
			var quitTime= GameApp.Instance.CheckFlag("QuitFighting_5s") ? 5 : 10;

			m_pHUDLevelInfo.SetTime(quitTime);
			m_pHUDLevelInfo.TimeCountDown(true);
			m_pHUDMession.ShowMission(string.Format(MainUIGeneral.FormatString(5003001), quitTime),
									  5, 0, true, false, true);
			this.Invoke("QuitFight", quitTime);
		}
	}

	private void QuitFight()
	{
		m_pMainController.QuitFighting(false);
	}

	private void Revive()
	{
		GameObject lose = GameObject.Find("fight_lose");
		if (lose)
			GameObject.Destroy(lose);

		// Returns to flow 1, resets a timed round to its full limit and replays the round's stored
		// music.
		_iFightingFlow = 1;

		m_pMainController.MissionFailed = false;

		if (m_pRoundInfo.m_LimitedTime > 0) {
			m_pHUDLevelInfo.SetTime(m_pRoundInfo.m_LimitedTime);
		}

		GameSoundManager.Instance.PlayBGM(_sBGM,true);

		var charCtrl = m_pMainController.MainPC.GetComponent<CharController>();
		charCtrl.DoRevive();

		if (m_pMainController.FriendPC) {
			var npcCtrl = m_pMainController.FriendPC.GetComponent<NPCController>();
			npcCtrl.DoRevive();
		}

		//復活後，自動存檔
		m_pMainController.SaveGame();
	}


	private void _ExplainMission()
	{
		// A Round missing from the table means the rounds are done: scene objects are created and
		// the victory countdown begins.
		_iFightingFlow = 0;

		if (!m_pRoundInfoTable.Data.ContainsKey(m_pMainController.Round)) {
			LoadSceneObjectEnemy();
			ReadyQuitFighting();
			return;
		}

		m_pRoundInfo = m_pRoundInfoTable.Data[m_pMainController.Round];
		if (CommonData.Instance.TrapTable.Data.ContainsKey(m_pRoundInfo.m_TrapID)) {
			m_pTrapInfo = CommonData.Instance.TrapTable.Data[m_pRoundInfo.m_TrapID];
		}
		else {
			m_pTrapInfo = null;
		}
		
		_sBGM = m_pRoundInfo.m_BGM;
		GameSoundManager.Instance.PlayBGM(_sBGM,true);

		// 關卡
		string val = CommonData.Instance.TranslatedString(m_pRoundInfo.m_DescriptionIDs[0]);

		// Shows the round description for half a second less than the wait before _StartMission.
		m_pHUDMession.ShowMission(val, _fMissionWait - 0.5f, 0, false, false, false);
		
		//「任務開始」音效
		GameSoundManager.Instance.PlayUISE("UI_quest",false);
		
		// 關卡
		int level = (m_pMainController.Round % 100);   //160 to 60
		m_pHUDLevelInfo.Mission(level, _iTotalRound, "{0}/{1}");

		// 殺敵數
		m_pHUDLevelInfo.Kill(_iKillCount);

		// PvP rounds restore a saved remaining time when SaveTime is above -1; untimed rounds get
		// -1.
		if (m_pRoundInfo.m_LimitedTime > 0) {
			if(m_pMainController.BattleInstance != null &&m_pMainController.BattleInstance.m_PVP) {
				m_pHUDLevelInfo.SetTime(m_pRoundInfo.m_LimitedTime);
				
				if(m_pMainController.SaveTime > -1){
					m_pHUDLevelInfo._iSeconds = m_pMainController.SaveTime;
				}
			}
			else {
				m_pHUDLevelInfo.SetTime(m_pRoundInfo.m_LimitedTime);
			}
		}
		else {
			m_pHUDLevelInfo.SetTime(-1);
		}

		_bLoadCompleted = false;
		_liPreload.Clear();
		// Preload completion comes back through _onPreloadComplete, which sets _bLoadCompleted.
		m_pMainController.AssetModelObj.InceptTask(_liPreload, _pLoadingListener);

		if (m_pMainController.BattleInstance != null &&m_pMainController.BattleInstance.m_PVP) {
			m_pMainController.CreatePvpEnemy();
		}

		if (!_bLoadGame) {
			_iKillTarget = 0;
		}
		else {
			_bLoadGame = false;
			// On load, scene-object enemies are recreated except on a block's first level: level
			// 23 gives 3 and loads them, level 21 gives 1 and does not.
			if (level % 10 > 1) {
				LoadSceneObjectEnemy();
			}
		}

		Invoke("_StartMission", _fMissionWait);
	}

	private void _StartMission()
	{
		// Flow 1 is set before the table check, so a missing round still leaves Update in the
		// fighting branch.
		_iFightingFlow = 1;

		if(!m_pRoundInfoTable.Data.ContainsKey(m_pMainController.Round)){
			Debug.LogError("Round Table Not Found: " + m_pMainController.Round);
			return;
		}

		// If the preload is still running, spawning is left to _onPreloadComplete.
		if (_bLoadCompleted) {
			StartPopMissionEnemy();
		}
		
		var enemyList = GameObject.FindGameObjectsWithTag("enemy");
		foreach (var enemy in enemyList) {
			var attr = enemy.GetComponent<CharacterAttribute>();

			//生命條
			if (m_pRoundInfo.m_MissionParams[1] == -1) {
				CharacterMaker.AttachHPBarAndRader(enemy, attr, true, false, true);
			}
			else {
				CharacterMaker.AttachHPBarAndRader(enemy, attr, attr._iMonserID == m_pRoundInfo.m_MissionParams[1], false, true);
			}

			//丟卡者設成正確的ID
			if (qDrop.Count > 0 && attr._iMonserID == m_pRoundInfo.m_MissionParams[1] && attr._DropCardIndex == -1)  {
				attr._DropCardIndex = (int)qDrop.Dequeue();
			}
		}

		if (m_pRoundInfo.m_LimitedTime > 0) {
			m_pHUDLevelInfo.TimeCountDown(true);
		}

		_fTime = 0;
		_fDisplayMissionTime = Time.time;
		_fTrapTimer = 0;
		
		// 討伐怪物
		string val = CommonData.Instance.TranslatedString(m_pRoundInfo.m_DescriptionIDs[1]);
		//副本- PVP模式
		if (m_pMainController.BattleInstance != null &&m_pMainController.BattleInstance.m_PVP) {
			val = val.Replace("<$t>", m_pMainController.PvPEnemyName);
		}
		
		m_pHUDMession.ShowMission(val, _fMissionWait - 0.5f, 0, false, false, false);
					
		//「任務開始」音效
		GameSoundManager.Instance.PlayUISE("UI_quest",false);

		//副本- PVP模式, 時間停止
		if (m_pMainController.BattleInstance != null &&m_pMainController.BattleInstance.m_PVP &&
			 m_pMainController.PvpEnemy != null) {

			m_pMainController.PvpEnemy.tag = "enemy";
			m_pMainController.PvpEnemy.GetComponent<NPCAI>().enabled = true;
		}
	}

	private void _MissionCompleted()
	{
		// Flow 2 stops Update from spawning and counting time, and the cleared lists stop any
		// further spawns.
		_iFightingFlow = 2;

		// 任務完成
		string val = CommonData.Instance.TranslatedString(
				4000001);

		m_pHUDMession.ShowMission(val, _fMissionWait - 0.5f, 0, false, false, true);
				
		//「任務完成」音效
		GameSoundManager.Instance.PlayUISE("battle_cry", false);

		_pEnemyQueue.Clear();
		_listForceEnemy.Clear();

		var enemyList = GameObject.FindGameObjectsWithTag("enemy");
		foreach (var enemy in enemyList) {
			CharacterMaker.RemoveRader(enemy);
			var attr = enemy.GetComponent<CharacterAttribute>();
			CharacterMaker.AttachHPBarAndRader(enemy, attr, false, false, true);
		}

		var sobjList = GameObject.FindGameObjectsWithTag("sobj");
		foreach (var sobj in sobjList) {
			var attr = sobj.GetComponent<CharacterAttribute>();
			if (attr != null && attr._iMonserID == m_pRoundInfo.m_MissionParams[1]) {
				CharacterMaker.RemoveRader(sobj);
				CharacterMaker.AttachHPBarAndRader(sobj, attr, false, false, true);
			}
		}

		
		bool isDropCard = false;
		var dropBox = m_pMainController.GetDropBox(false);
		// Checks whether the drop box has entries, then clears the returned collection.
		if( dropBox.Count > 0)
			isDropCard = true;
		dropBox.Clear();

		//最後一關就結束這個系統
		int level = (m_pMainController.Round % 100);
		// The last round of the block sets mission clear: with 5 rounds, level 4 gives 5 > 5,
		// false, and level 5 gives 6 > 5, true.
		if((level+1) > _iTotalRound){
			PauseController.Instance.MissionClearStart();
			m_pMainController.MissionClear = true;
			m_pMainController.MissionTargets.Clear();
		}

		//更新現在的進度
		m_pMainController.SaveGame();

		// With drops, the drop message comes first and _DisplayDropMessage does the same round
		// advance and state change afterwards.
		if (isDropCard) {
			Invoke("_DisplayDropMessage", _fMissionWait - 0.5f);
		}
		else {
			m_pMainController.Round += 1;

			Invoke("_ReleaseMemory", _fMissionWait * 0.5f);
			Invoke("_ChangeState", _fMissionWait);
		}
	}

	private void _DisplayDropMessage()
	{
		string val;

		val = CommonData.Instance.TranslatedString(
				4000002);

		m_pHUDMession.ShowMission(val, _fMissionWait - 0.5f, 0, false, false, false);

		//「得到卡片」音效
		GameSoundManager.Instance.PlayUISE("battle_cry", false);
		// Creates the drop box before Round is raised.
		m_pMainController.CreateDropBox(false);

		m_pMainController.Round += 1;

		Invoke("_ReleaseMemory", _fMissionWait * 0.5f);
		Invoke("_ChangeState", _fMissionWait);
	}
	

	private void _DisplayMissionProgress()
	{
		string timeStr = string.Empty;
		
		// Timed rounds put the remaining seconds in front of the progress text.
		if (m_pRoundInfo.m_LimitedTime > 0) {
			timeStr = MainUIGeneral.FormatString(800000002);
			
			timeStr = string.Format(timeStr,
				m_pHUDLevelInfo.Second.ToString());
		}

		string txt = CommonData.Instance.TranslatedString(
						m_pRoundInfo.m_DescriptionIDs[2]);

		//副本- PVP模式
		if (m_pMainController.BattleInstance != null &&m_pMainController.BattleInstance.m_PVP) {
			// The <$t> placeholder becomes the PvP opponent's name, or the current target kill
			// count otherwise.
			txt = txt.Replace("<$t>", m_pMainController.PvPEnemyName);
		}
		else {
			txt = txt.Replace("<$t>", _iKillTarget.ToString());
		}
		
		m_pHUDMession.ShowMission(timeStr + txt, 1.0f, 2, false, true, true);

		_fDisplayMissionTime = Time.time;
	}



	private void _ReleaseMemory()
	{
	}
	//--------------
	private void _ChangeState()
	{
		// Hands control back to the main controller, which moves to the next state.
		m_pMainController.ChangeState();
	}

	private void _OnDeadCallBack(GameObject obj)
	{		
	}

}
