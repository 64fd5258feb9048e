/*
 * Drives the dialogue script that opens a round. OnEnable reads the round's tutorial entry and
 * queues the player card's model, effects and speaker head icons for loading; on completion,
 * flagged enemies are spawned into _vTargets, enemies are paused and the first line is shown.
 * _ShowScript fills the dialogue box, marks and reveals one HUD element and moves the camera,
 * while NextScript deletes spawned characters and advances. _bScreenEvent decides what advances a
 * line: pad or key input in Update, or a press of the marked on-screen button through the
 * IHUDControllerActor handlers. After the last line _AVGCompleted restores the HUD and hands
 * control back to ABFMainController.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ABFTutorialState : MonoBehaviour, IHUDControllerActor
{
	public GameObject _HUD_HP;						// AVG 階段指示 - HP
	public GameObject _HUD_SP;						// AVG 階段指示 - SP
	public GameObject _HUD_PCHead;					// AVG 階段指示 - PC 頭像
	public GameObject _HUD_MemberHead1;			// AVG 階段指示 - 夥伴 1 頭像
	public GameObject _HUD_MemberHead2;			// AVG 階段指示 - 夥伴 2 頭像
	public GameObject _Btn_Joystick; 				// AVG 階段指示 - 搖桿按鈕
	public GameObject _Btn_MusoAwake; 			// AVG 階段指示 - 無雙覺醒按鈕
	public GameObject _Btn_NormalAttack; 			// AVG 階段指示 - 攻擊按鈕
	public GameObject _Btn_Dodge; 					// AVG 階段指示 - 閃避按鈕
	public GameObject _Btn_MainSkill; 				// AVG 階段指示 - 秘技按鈕
	public GameObject _Btn_LevelOption;			// AVG 階段指示 - 選項
	public GameObject _HUD_Mission;				// AVG 階段指示 - 任務
	public GameObject _HUD_Time;					// AVG 階段指示 - 時間
	public GameObject _HUD_Kill;					// AVG 階段指示 - 擊殺數

	/// <summary>
	/// While true, Update and SkipScript can advance the script and the gamepad handlers ignore
	/// presses; _ShowScript sets it false when the line marks a touchable button, so only that
	/// button's handler can advance. The handlers set it true again before calling NextScript,
	/// which returns early while it is false.
	/// </summary>
	private bool _bScreenEvent = true;					// TutorialState Screen Event
	/// <summary>
	/// Not a 2D position: _setScreegEvent writes x into AVG_Button's local z while screen events
	/// are on and y while they are off.
	/// </summary>
	private Vector2 _v2ScreenEventPos = new Vector2( -150.0f, 150.0f );

	private ABFMainController m_pMainController;
	private SmoothFollow m_pCameraController;
	private TutorialEntry m_pTutorialInfo;
	/// <summary>
	/// Starts at -1 so the first NextStep call runs case 0; OnEnable does not reset it.
	/// </summary>
	private int _iStep = -1;
	private HUDAVG _pHUDAVG;
	private HUDGamepadButton _pHudGamePad;
	/// <summary>
	/// Index of the current line in m_liTutorialInfos; reaching Count ends the script.
	/// </summary>
	private int _iScript;
	private GameObject _pGamePad;
	private GameObject _pOption;
	private GameObject _pAVGHero;
	private GameObject _pPlayerStats;
	private GameObject _pLevelInfo;
	private GameObject _pScreenEvent;
	/// <summary>
	/// Maps a monster ID to every object spawned for it, so a line can name that ID as speaker,
	/// camera target or deletion target.
	/// </summary>
	private Dictionary<int, List<GameObject> > _vTargets = new Dictionary<int, List<GameObject> >();
	/// <summary>
	/// Asset paths handed to the loader; the error callback's index points into this list.
	/// </summary>
	private List<string> _liPreload = new List<string>();
	private ABAssetModel.Listener _pLoadingListener = new ABAssetModel.Listener();

	private TrainingMarkManager _markManager = null;

	/// <summary>
	/// Reached through HUDGamepadButton once OnEnable registers this object. It acts only while a
	/// touch target is marked, and turning the flag back on first is what lets NextScript advance.
	/// </summary>
	void IHUDControllerActor.OnHCButton1()
	{
		if(_bScreenEvent == true)
			return;

		CharController pc = m_pMainController.MainPC.GetComponent< CharController >();
		pc.DoAttack();

		_setScreegEvent( true );
		NextScript();
	}

	void IHUDControllerActor.OnHCButton2()
	{
		if(_bScreenEvent == true)
			return;

		CharController pc = m_pMainController.MainPC.GetComponent< CharController >();
		pc.DoDorge();

		_setScreegEvent( true );
		NextScript();
	}

	void IHUDControllerActor.OnHCButton3()
	{
		if(_bScreenEvent == true)
			return;

		CharController pc = m_pMainController.MainPC.GetComponent< CharController >();
		pc.DoSkill();

		_setScreegEvent( true );
		NextScript();
	}

	/// <summary>
	/// If DoMusoAwake returns false nothing advances and the flag stays off, so the player must
	/// press again.
	/// </summary>
	void IHUDControllerActor.OnHCButton4()
	{
		if(_bScreenEvent == true)
			return;

		CharController pc = m_pMainController.MainPC.GetComponent< CharController >();
		if( !pc.DoMusoAwake() )
			return;
		m_pMainController._pMusoAwakeCtrl.MusoAwake();

		_setScreegEvent( true );
		NextScript();
	}

	/// <summary>
	/// The script advances whether or not CanChangePlayer and DoOutStage allow the swap.
	/// </summary>
	void IHUDControllerActor.OnHCButton5()
	{
		if(_bScreenEvent == true)
			return;

		if( m_pMainController.CanChangePlayer( 1 ) )
		{
			CharController pc = m_pMainController.MainPC.GetComponent< CharController >();
			if( pc.DoOutStage() )
				m_pMainController.ChangePlayer( false, 1 );
		}

		_setScreegEvent( true );
		NextScript();
	}

	/// <summary>
	/// Does nothing, so this button never advances the script.
	/// </summary>
	void IHUDControllerActor.OnHCButton6()
	{
		
	}

	/// <summary>
	/// Unity runs Awake before OnEnable, which needs m_pMainController. The mark manager and
	/// _pHUDAVG exist only if HUD_AVG is found, and _ShowScript uses both without checks.
	/// </summary>
	void Awake()
	{
		m_pMainController = GetComponent< ABFMainController >();
		var camera = GameObject.FindGameObjectWithTag( "MainCamera" );
		if( camera ) m_pCameraController = camera.GetComponent< SmoothFollow >();
		var goAVG = GameObject.Find( "HUD_AVG" );
		if( goAVG )
		{
			_pHUDAVG = goAVG.GetComponent< HUDAVG >();
			_markManager = (Instantiate( Resources.Load( "UILocal/Prefabs/TrainingMarkManager" ) ) as GameObject).GetComponent< TrainingMarkManager >();
			_markManager.Initialize( goAVG, true );
			_markManager.DefaultMarkPrefab = "UILocal/Prefabs/TrainingMarkV2";
			_markManager.DelayTime = 0.0f;
		}
		_pGamePad = GameObject.Find( "HUD_GamePadButton" );
		_pOption = GameObject.Find( "HUD_LevelOption" );
		_pPlayerStats = GameObject.Find( "HUD_PlayerStats" );
		_pLevelInfo = GameObject.Find( "HUD_LevelInfo" );
		_pLoadingListener.onLoadError = _onPreloadError;
		_pLoadingListener.onLoadComplete = _onPreloadComplete;
		_pScreenEvent = GameObject.Find( "AVG_Button" );
	}

	void OnDestroy()
	{
		// Cancels NextScript calls still queued by SkipScript.
		base.CancelInvoke();
		MRelease.ClearAllObjectPoint( this );
	}

	void _onPreloadError( int index, string error )
	{
		Debug.LogWarning( string.Format("Loading State Preload Error: {0}, {1}", _liPreload[index], error) );
	}

	/// <summary>
	/// Setting _pAVGHero here is what lets Update start reading input; the HUD is hidden before
	/// enemies spawn and the first line shows.
	/// </summary>
	void _onPreloadComplete( int index )
	{
		_SetInputHUD( false );
		_pAVGHero = m_pMainController.MainPC;
		var group = CommonData.Instance.RoundTable.Data[ m_pMainController.Round ].m_EnemyGroupID;
		if( CommonData.Instance.EnemyTable.Data.ContainsKey( group ) )
		{
			var infoList = CommonData.Instance.EnemyTable.Data[ group ];
			float str = CommonData.Instance.LevelTable.Data[ m_pMainController.BattleData.LevelID ].m_Strength;
			foreach( var info in infoList )
			{
				// Only enemy entries with m_ForceAppearing equal to 2 are spawned for the script.
				if( info.m_ForceAppearing != 2 ) continue;
				var list = new List< GameObject >();
				m_pMainController.CreateEnemy( info, false, str, info.m_Num, -1, null, list );
				// A monster ID listed in several entries gets one list holding all its objects, so
				// deleting that ID removes them all.
				if( _vTargets.ContainsKey( info.m_MonsterID ) ) _vTargets[ info.m_MonsterID ].AddRange( list );
				else _vTargets.Add( info.m_MonsterID, list );
			}
		}
		// Pauses the AI of every enemy-tagged object, including those just spawned, and locks
		// input before the first line appears.
		_SetPauseGame( true );
		_ShowScript();
	}
	
	void OnEnable()
	{
		var dramaID = CommonData.Instance.RoundTable.Data[ m_pMainController.Round ].m_AVG;
		m_pTutorialInfo = CommonData.Instance.TutorialTable.Data[ dramaID ];
		_iScript = 0;
		if( !_pHudGamePad )
		{
			GameObject go = GameObject.Find( "HUD_GamePadButton" );
			if( go )
			{
				_pHudGamePad = go.GetComponent< HUDGamepadButton >();
				_pHudGamePad._HUDControllerActor = this;
			}
		}
		else
		{
			_pHudGamePad._HUDControllerActor = this;
		}
		_vTargets.Clear();
		_liPreload.Clear();
		var sceneSetting = CommonData.Instance.GameSettings.GetCreatPlayerCards();
		// The player's card is the first in the born type's card set; _ShowScript repeats this
		// lookup for the speaker icon.
		var cardID = sceneSetting[ Game.GameApp.Instance.SelfData.BornType ][ 0 ];
		var card = CommonData.Instance.CardInfoTable.Data[ cardID ];
		var poseLines = CommonData.Instance.PoseTable.GetPoseList( card.Appearance.MotionID );
		_liPreload.Add( ABAssetModel.MergePath( "Model/", card.Appearance.ModelName ) );
		_liPreload.Add( ABAssetModel.MergePath( "SFX/", card.Appearance.WeaponSfx ) );
		_liPreload.Add( ABAssetModel.MergePath( "SFX/", card.Appearance.DragSfx ) );
		_liPreload.Add( ABAssetModel.MergePath( "SFX/", card.Appearance.SkillDragSfx ) );
		_liPreload.Add( "SFX/AtkMark" );
		// preload avg head icon
		foreach( var info in m_pTutorialInfo.m_liTutorialInfos )
		{
			// A negative talk character names a card by its absolute value, so -25 queues card
			// 25's head icon, which _ShowScript later shows for that speaker.
			if( 0 > info.m_iTalkCharacter )
			{
				var cInfo = CommonData.Instance.CardInfoTable.Data[ Mathf.Abs( info.m_iTalkCharacter ) ];
				if( cInfo != null && cInfo.Appearance != null )
					_liPreload.Add( ABAssetModel.MergePath( "Texture/Icon/", cInfo.Appearance.HeadIcon ) );
			}
		}
		// Animations and enemy assets are appended to the same list, which is recorded and then
		// handed to the loader with the listener wired in Awake.
		m_pMainController.PreloadAnimation( _liPreload, poseLines );
		m_pMainController.PreloadEnemy( _liPreload );
		m_pMainController.RecordLoadedAsset( _liPreload );
		m_pMainController.AssetModelObj.InceptTask( _liPreload, _pLoadingListener );
	}

	/// <summary>
	/// Each call advances one step from -1; case 0 leaves the HUD alone, later cases hide the
	/// option menu and reveal buttons, and any step past 3 only hides the option menu.
	/// </summary>
	public void NextStep()
	{
		++_iStep;
		switch( _iStep )
		{
		case 0:
			// 一開始不出現任何 HUD
			break;

		case 1:
			_SetOption( false );
			_Btn_NormalAttack.SetActive( true ); 
			_Btn_Dodge.SetActive( false ); 
			_Btn_MainSkill.SetActive( false ); 
			_Btn_MusoAwake.SetActive( false ); 
			// disable member head icon
			_HUD_MemberHead1.SetActive( false );
			_HUD_MemberHead2.SetActive( false );
			break;

		case 2:
			_SetOption( false );
			_Btn_NormalAttack.SetActive( true ); 
			_Btn_Dodge.SetActive( true ); 
			_Btn_MainSkill.SetActive( true ); 
			_Btn_MusoAwake.SetActive( false ); 
			break;

		case 3:
			_SetOption( false );
			// Only the awake button is forced off; the others keep their step 2 state.
			_Btn_MusoAwake.SetActive( false ); 
			break;

		default:
			_SetOption( false );
			break;
		}
	}

	/// <summary>
	/// Speaker IDs are tested in order: 0 is the player with no icon, 1 the player's card icon, a
	/// _vTargets key that monster's icon, a negative value card |id|, and any other value falls
	/// back to the player's card. Only the 0, 1 and fallback branches replace &lt;$pc&gt; with the
	/// player's name. Because 1 is tested first, a monster with ID 1 never speaks through
	/// _vTargets.
	/// </summary>
	private void _ShowScript()
	{
		// Past the last line the script ends instead of indexing out of range.
		if( _iScript >= m_pTutorialInfo.m_liTutorialInfos.Count )
		{
			_AVGCompleted();
			return;
		}
		var info = m_pTutorialInfo.m_liTutorialInfos[ _iScript ];
		int id = info.m_iTalkCharacter;

		// 玩家自己
		if( 0 == id )
		{
			string avg = CommonData.Instance.AVGTextTable.GetString( info.m_iAVGMsgID );
			avg = avg.Replace( "<$pc>", Game.GameApp.Instance.SelfData.Name );
			_pHUDAVG.BoardSide = ( HUDAVG.Side )info.m_iBoardSide;
			_pHUDAVG.ShowAVG( string.Empty, avg );
			var goTarget = _getArrowTarget( info.m_iArrowTargetID );
			// The old mark is cleared before a new one is drawn, and no mark appears when the
			// arrow ID maps to no HUD object. The HUD is then narrowed to the marked element, and
			// a touchable target turns screen events off so only its button advances the line.
			_markManager.ClearOldMark();

			if( null != goTarget && _markManager.IsEmptyMark )
			{
				_markManager.DisplayTrainingMark( ( TrainingMarkManager.MarkTpye )info.m_iArrowSide , goTarget );
			}
			_focusArrowTarget( info.m_iArrowTargetID );
			_setScreegEvent( !_isTouchTarget( info.m_iArrowTargetID ) );
		}
		// 隊長
		else if( 1 == id )
		{
			var sceneSetting = CommonData.Instance.GameSettings.GetCreatPlayerCards();
			var cardID = sceneSetting[ Game.GameApp.Instance.SelfData.BornType ][ 0 ];
			var icon = CommonData.Instance.CardInfoTable.Data[ cardID ].Appearance.HeadIcon;
			string avg = CommonData.Instance.AVGTextTable.GetString( info.m_iAVGMsgID );
			avg = avg.Replace( "<$pc>", Game.GameApp.Instance.SelfData.Name );
			_pHUDAVG.BoardSide = ( HUDAVG.Side )info.m_iBoardSide;
			_pHUDAVG.ShowAVG( ABAssetModel.MergePath( "Texture/Icon/", icon ), avg );
			var goTarget = _getArrowTarget( info.m_iArrowTargetID );
			_markManager.ClearOldMark();

			if( null != goTarget && _markManager.IsEmptyMark )
			{
				_markManager.DisplayTrainingMark( ( TrainingMarkManager.MarkTpye )info.m_iArrowSide , goTarget );
			}
			_focusArrowTarget( info.m_iArrowTargetID );
			_setScreegEvent( !_isTouchTarget( info.m_iArrowTargetID ) );
		}

		else if( _vTargets.ContainsKey( id ) )
		{
			// The icon comes from the first object spawned for that monster ID.
			string icon = _vTargets[ id ][ 0 ].GetComponent< CharacterAttribute >()._sIcon;
			string avg = CommonData.Instance.AVGTextTable.GetString( info.m_iAVGMsgID );
			_pHUDAVG.BoardSide = ( HUDAVG.Side )info.m_iBoardSide;
			_pHUDAVG.ShowAVG( ABAssetModel.MergePath( "Texture/Icon/", icon ), avg );
			var goTarget = _getArrowTarget( info.m_iArrowTargetID );
			_markManager.ClearOldMark();

			if( null != goTarget && _markManager.IsEmptyMark )
			{
				_markManager.DisplayTrainingMark( ( TrainingMarkManager.MarkTpye )info.m_iArrowSide , goTarget );
			}
			_focusArrowTarget( info.m_iArrowTargetID );
			_setScreegEvent( !_isTouchTarget( info.m_iArrowTargetID ) );
		}
		else if( 0 > id )
		{
			var icon = CommonData.Instance.CardInfoTable.Data[ Mathf.Abs( id ) ].Appearance.HeadIcon;
			string avg = CommonData.Instance.AVGTextTable.GetString( info.m_iAVGMsgID );
			_pHUDAVG.BoardSide = ( HUDAVG.Side )info.m_iBoardSide;
			_pHUDAVG.ShowAVG( ABAssetModel.MergePath( "Texture/Icon/", icon ), avg );
			var goTarget = _getArrowTarget( info.m_iArrowTargetID );
			_markManager.ClearOldMark();

			if( null != goTarget && _markManager.IsEmptyMark )
			{
				_markManager.DisplayTrainingMark( ( TrainingMarkManager.MarkTpye )info.m_iArrowSide , goTarget );
			}
			_focusArrowTarget( info.m_iArrowTargetID );
			_setScreegEvent( !_isTouchTarget( info.m_iArrowTargetID ) );
		}
		else
		{
			var sceneSetting = CommonData.Instance.GameSettings.GetCreatPlayerCards();
			var cardID = sceneSetting[ Game.GameApp.Instance.SelfData.BornType ][ 0 ];
			var icon = CommonData.Instance.CardInfoTable.Data[ cardID ].Appearance.HeadIcon;
			string avg = CommonData.Instance.AVGTextTable.GetString( info.m_iAVGMsgID );
			avg = avg.Replace( "<$pc>", Game.GameApp.Instance.SelfData.Name );
			_pHUDAVG.BoardSide = ( HUDAVG.Side )info.m_iBoardSide;
			_pHUDAVG.ShowAVG( ABAssetModel.MergePath( "Texture/Icon/", icon ), avg );
			var goTarget = _getArrowTarget( info.m_iArrowTargetID );
			_markManager.ClearOldMark();

			if( null != goTarget && _markManager.IsEmptyMark )
			{
				_markManager.DisplayTrainingMark( ( TrainingMarkManager.MarkTpye )info.m_iArrowSide , goTarget );
			}
			_focusArrowTarget( info.m_iArrowTargetID );
			_setScreegEvent( !_isTouchTarget( info.m_iArrowTargetID ) );
		}
		// Camera Work
		if( 1 == info.m_iCameraWork )
		{
			// Camera work 1 calls FocusOn with true, 2 calls DirectFocusOn and 3 calls FocusOn
			// with false. Look ID 0 is the hero, 1 to 3 the treasure box, and other IDs the first
			// spawned enemy with that ID; any other camera work value or unknown ID leaves the
			// camera as it is.
			int lookID = m_pTutorialInfo.m_liTutorialInfos[ _iScript ].m_iLookTarget;
			if( 0 == lookID )
			{// PC
				m_pCameraController.FocusOn( _pAVGHero.transform, true );
			}
			else if( 0 < lookID && 4 > lookID )
			{
				_CameraFindTreasureBox( info.m_iCameraWork );
			}
			else if( _vTargets.ContainsKey( lookID ) )
			{// Enemy
				m_pCameraController.FocusOn( _vTargets[ lookID ][ 0 ].transform, true );
			}
		}
		else if( 2 == info.m_iCameraWork )
		{
			int lookID = m_pTutorialInfo.m_liTutorialInfos[ _iScript ].m_iLookTarget;
			if( 0 == lookID )
			{// PC
				m_pCameraController.DirectFocusOn( _pAVGHero.transform );
			}
			else if( 0 < lookID && 4 > lookID )
			{
				_CameraFindTreasureBox( info.m_iCameraWork );
			}
			else if( _vTargets.ContainsKey( lookID ) )
			{// Enemy
				m_pCameraController.DirectFocusOn( _vTargets[ lookID ][ 0 ].transform );
			}
		}
		else if( 3 == info.m_iCameraWork )
		{
			int lookID = m_pTutorialInfo.m_liTutorialInfos[ _iScript ].m_iLookTarget;
			if( 0 == lookID )
			{// PC
				m_pCameraController.FocusOn( _pAVGHero.transform, false );
			}
			else if( 0 < lookID && 4 > lookID )
			{
				_CameraFindTreasureBox( info.m_iCameraWork );
			}
			else if( _vTargets.ContainsKey( lookID ) )
			{// Enemy
				m_pCameraController.FocusOn( _vTargets[ lookID ][ 0 ].transform, false );
			}
		}
	}

	/// <summary>
	/// Cleans up the current line before advancing: m_iDelTarget 1 destroys every spawned
	/// character, a value above 1 destroys that monster ID's objects, and 0 or less deletes
	/// nothing. It returns early when disabled or while a touch target waits.
	/// </summary>
	private void NextScript()
	{
		if(enabled == false)
			return;

		if(_bScreenEvent == false)
			return;

		var info = m_pTutorialInfo.m_liTutorialInfos[ _iScript ];
		if( 1 == info.m_iDelTarget )
		{
			// Keys are cleared only after the loop, since the dictionary cannot change while its
			// keys are enumerated.
			foreach( var id in _vTargets.Keys )
			{
				_DeleteAVGCharacter( id );
			}
			_vTargets.Clear();
		}
		else if( 1 < info.m_iDelTarget && _DeleteAVGCharacter( info.m_iDelTarget ) )
		{
			// The key is removed only when it existed and its objects were destroyed.
			_vTargets.Remove( info.m_iDelTarget );
		}
		++_iScript;
		_ShowScript();
	}

	private void Update()
	{
		// The script is not shown until preloading completes and sets the hero.
		if( null == _pAVGHero )
			return;
		// NextScript checks _bScreenEvent itself, so these buttons do nothing while a touch target
		// is marked.
		if( Input.GetButtonDown( GameInput.Attack ) ||
			Input.GetButtonDown( GameInput.MainSkill ) ||
			Input.GetButtonDown( GameInput.GroupSkill ) )
		{
			NextScript();
		}
		if( Input.GetButtonDown( GameInput.Pause ) )
		{
			SkipScript();
		}
	}

	/// <summary>
	/// Queues one NextScript per remaining line, 0.2 seconds apart: with _iScript 3 and 8 lines,
	/// five calls fire at 0, 0.2, 0.4, 0.6 and 0.8 seconds and the last ends the script. A queued
	/// call that reaches a line marking a touch target turns screen events off, so the later calls
	/// return without advancing.
	/// </summary>
	private void SkipScript()
	{
		if(enabled == false)
			return;
		
		if(_bScreenEvent == false)
			return;

		for( int i = _iScript; i != m_pTutorialInfo.m_liTutorialInfos.Count; ++i )
		{
			Invoke( "NextScript", ( i - _iScript ) * 0.2f );
		}
	}

	private void _AVGCompleted()
	{
		// Clearing _pAVGHero stops Update from reading script input, and _iScript and _vTargets
		// are reset for a later run.
		_pAVGHero = null;
		_iScript = 0;
		_vTargets.Clear();
		_SetInputHUD( true );
		_SetPauseGame( false );
		_pHUDAVG.BoardSide = HUDAVG.Side.Bottom;
		_pHUDAVG.HideAVG();
		// _SetPauseGame locks input whatever its argument, so input is released here, after that
		// call.
		PauseController.Instance.PauseInput( false );
		m_pMainController.MainPC.SetActive( true );
		m_pCameraController.Target = m_pMainController.MainPC.transform;
		m_pCameraController.DirectFocusOn( m_pMainController.MainPC.transform );
		// Hands control back to the main controller once the HUD and camera are restored.
		m_pMainController.ChangeState();
	}

	private void _SetInputHUD( bool active )
	{
		_SetHUDJoystic( active );
		_SetGamePad( active );
		_SetOption( active );
		_SetPlayerStats( active );
		_SetLevelInfo( active );
	}

	/// <summary>
	/// Stops the joystick UI when a joystick-tagged object exists, and toggles the awake button
	/// together with the joystick, so callers wanting another awake state set it afterwards.
	/// </summary>
	private void _SetHUDJoystic( bool active )
	{
		GameObject go = GameObject.FindGameObjectWithTag("joystick");		
		if( go )
		{
			JoystickUI ui = go.GetComponent< JoystickUI >();
			ui.Stop();
		}

		_Btn_Joystick.SetActive( active );		
		_Btn_MusoAwake.SetActive( active );		
	}

	/// <summary>
	/// Only the three buttons are toggled, and only when HUD_GamePadButton was found in Awake; the
	/// container itself keeps its state.
	/// </summary>
	private void _SetGamePad( bool active )
	{
		if( _pGamePad )
		{
			_Btn_NormalAttack.SetActive( active ); 
			_Btn_Dodge.SetActive( active ); 
			_Btn_MainSkill.SetActive( active ); 
		}
	}

	private void _SetOption( bool active )
	{
		if( _pOption )
		{
			_pOption.SetActive( active );
		}
	}

	private void _SetPlayerStats( bool active )
	{
		if( _pPlayerStats )
		{
			_pPlayerStats.SetActive( active );
		}
	}

	private void _SetLevelInfo( bool active )
	{
		if( _pLevelInfo )
		{
			_pLevelInfo.SetActive( active );
		}
	}

	/// <summary>
	/// Each enemy-tagged object must carry an NPCAI component.
	/// </summary>
	private void _SetPauseGame( bool pause )
	{
		var npcs = GameObject.FindGameObjectsWithTag( "enemy" );
		foreach( var go in npcs )
		{
			go.GetComponent< NPCAI >().SetPause( pause );
		}
		PauseController.Instance.PauseInput( true );
	}

	/// <summary>
	/// Destroys the objects but leaves the dictionary entry for the caller to remove or clear;
	/// returns false for an unknown ID.
	/// </summary>
	private bool _DeleteAVGCharacter( int monster_id )
	{
		if( _vTargets.ContainsKey( monster_id ) )
		{
			var list = _vTargets[ monster_id ];
			for( int i = 0; i != list.Count; ++i )
			{
				Destroy( list[ i ] );
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses the first sobj-tagged object whose name contains SIT_destroy_box; if none exists the
	/// camera is left alone.
	/// </summary>
	private void _CameraFindTreasureBox( int camera_work )
	{
		var treasureBoxs = GameObject.FindGameObjectsWithTag( "sobj" );
		GameObject goTreasureBox = null;
		foreach( var go in treasureBoxs )
		{
			if( -1 != go.name.IndexOf( "SIT_destroy_box" ) )
			{
				goTreasureBox = go;
				break;
			}
		}
		if( goTreasureBox )
		{
			if( 1 == camera_work )
			{
				m_pCameraController.FocusOn( goTreasureBox.transform, true );
			}
			else if( 2 == camera_work )
			{
				m_pCameraController.DirectFocusOn( goTreasureBox.transform );
			}
			else if( 3 == camera_work )
			{
				m_pCameraController.FocusOn( goTreasureBox.transform, false );
			}
		}
	}

	/// <summary>
	/// Arrow IDs 1 to 14 follow the order of the HUD fields declared above; 0 and any other value
	/// give null, so no mark is drawn.
	/// </summary>
	private GameObject _getArrowTarget( int _iIndex )
	{
		switch( _iIndex )
		{
		case 1:
			return _HUD_HP;
		case 2:
			return _HUD_SP;
		case 3:
			return _HUD_PCHead;
		case 4:
			return _HUD_MemberHead1;
		case 5:
			return _HUD_MemberHead2;
		case 6:
			return _Btn_Joystick;
		case 7:
			return _Btn_MusoAwake;
		case 8:
			return _Btn_NormalAttack;
		case 9:
			return _Btn_Dodge;
		case 10:
			return _Btn_MainSkill;
		case 11:
			return _Btn_LevelOption;
		case 12:
			return _HUD_Mission;
		case 13:
			return _HUD_Time;
		case 14:
			return _HUD_Kill;

		default:
			return null;
		}
	}

	/// <summary>
	/// Arrow IDs 4 and 7 to 11 wait for a button press instead of generic input.
	/// </summary>
	private bool _isTouchTarget( int _iIndex )
	{
		switch( _iIndex )
		{
		case 4:
			return true;
		case 7:
			return true;
		case 8:
			return true;
		case 9:
			return true;
		case 10:
			return true;
		case 11:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Shows the group holding the marked element and hides the others; 1 to 3 leave the HUD as it
	/// is, and an unknown ID hides all input HUD.
	/// </summary>
	private void _focusArrowTarget( int _iIndex )
	{
		switch( _iIndex )
		{
		case 1:
		case 2:
		case 3:
			break;
		case 4:
			_SetPlayerStats( true );
			_HUD_MemberHead1.SetActive( true );
			_HUD_MemberHead2.SetActive( false );
			_SetHUDJoystic( false );
			_SetGamePad( false );
			_SetOption( false );
			_SetLevelInfo( false );
			break;
		case 5:
			_SetPlayerStats( true );
			_SetHUDJoystic( false );
			_SetGamePad( false );
			_SetOption( false );
			_SetLevelInfo( false );
			break;
		case 6:
			// The joystick helper also turns the awake button on, so it is hidden again next.
			_SetHUDJoystic( true );
			_Btn_MusoAwake.SetActive( false );
			_SetGamePad( false );
			_SetOption( false );
			_SetPlayerStats( false );
			_SetLevelInfo( false );
			break;
		case 7:
			_SetHUDJoystic( false );
			_Btn_MusoAwake.SetActive( true );
			_SetGamePad( false );
			_SetOption( false );
			_SetPlayerStats( false );
			_SetLevelInfo( false );
			break;
		case 8:
			// All three buttons come on here, then every button other than attack is hidden.
			_SetGamePad( true );
			_Btn_NormalAttack.SetActive( true );
			_Btn_Dodge.SetActive( false );
			_Btn_MainSkill.SetActive( false );
			_SetHUDJoystic( false );
			_SetOption( false );
			_SetPlayerStats( false );
			_SetLevelInfo( false );
			break;
		case 9:
			_SetGamePad( true );
			_Btn_Dodge.SetActive( true );
			_Btn_NormalAttack.SetActive( false );
			_Btn_MainSkill.SetActive( false );
			_SetHUDJoystic( false );
			_SetOption( false );
			_SetPlayerStats( false );
			_SetLevelInfo( false );
			break;
		case 10:
			_SetGamePad( true );
			_Btn_MainSkill.SetActive( true );
			_Btn_NormalAttack.SetActive( false );
			_Btn_Dodge.SetActive( false );
			_SetHUDJoystic( false );
			_SetOption( false );
			_SetPlayerStats( false );
			_SetLevelInfo( false );
			break;
		case 11:
			_SetOption( true );
			_SetHUDJoystic( false );
			_SetGamePad( false );
			_SetPlayerStats( false );
			_SetLevelInfo( false );
			break;
		case 12:
		case 13:
		case 14:
			_SetLevelInfo( true );
			_SetHUDJoystic( false );
			_SetGamePad( false );
			_SetPlayerStats( false );
			_SetOption( false );
			break;
		default:
			_SetInputHUD( false );
			break;
		}
	}

	/// <summary>
	/// Stores the flag that gates advancing and moves AVG_Button's local z to match; Awake must
	/// have found AVG_Button.
	/// </summary>
	private void _setScreegEvent( bool _bEnable )
	{
		_bScreenEvent = _bEnable;

		Vector3 v3LocalPos = _pScreenEvent.transform.localPosition;
		v3LocalPos.z = ( _bScreenEvent ? _v2ScreenEventPos.x : _v2ScreenEventPos.y );
		_pScreenEvent.transform.localPosition = v3LocalPos;
	}
}
