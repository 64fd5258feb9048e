/*
 * Runs one battle scene as a Unity component. Awake builds the battle setup from cross-scene
 * tables or editor test settings, and ChangeState then moves through the loading, story (AVG),
 * fighting, tutorial and end phases by turning phase components on and off. Party members sit in
 * the four-slot _Players array: the slot at _iPlayerIndex holds the controlled character and slot
 * 3 holds the helper, and ChangePlayer swaps objects between slots under a three-second cooldown.
 * The preload methods append asset paths to lists supplied by the caller, and the Create methods
 * later instantiate enemies, scene objects and drop boxes from those assets through AssetModelObj.
 * Party, boss and drop state is saved as JSON on pause, focus loss and quit, and is read back by
 * LoadGame on the first ChangeState call when the battle is flagged as resumed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Game;

/// <summary>
/// Other components reach this controller through Instance, which looks it up by the "main_control"
/// tag. Awake must run before anything reads BattleData, the cameras or the HUD references, because
/// all of them are filled there.
/// </summary>
public class ABFMainController : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of the cooldown between character switches. CurrentCDTimeRatio,
    /// CanChangePlayer, UpdateGameButtonState and the HUD cooldown all measure against this one
    /// value, so changing it changes all four together.
    /// </summary>
    private const float _fChangePlayerCDMaxTime = 3.0f;
    // Common
    private int _iState;
    /// <summary>
    /// Phase components that sit on this same GameObject and are fetched in Awake. ChangeState
    /// switches between phases by setting their enabled flags. _pAvgState is public, and AVGMode
    /// reports its enabled flag.
    /// </summary>
    private ABFLoadingState _pLoadingState;
    public ABFAvgState _pAvgState;
    private ABFFightingState _pFightingState;
    private ABFTutorialState _pTutorialState;
    /// <summary>
    /// Editor test settings. Awake reads them to override the battle data, and edFullSP and edWin
    /// expose two of its switches.
    /// </summary>
    private ABFTestMode _pTestMode;
    // Player
    private BattleInputData _pBattleData;
    /// <summary>
    /// Level instance read from CrossSceneDataModel "BattleInstance". When it is null, every drop
    /// list comes back empty and IsPVPMode is false.
    /// </summary>
    private Game.Instance _pBattleInstance;
    // Scene
    private GameObject _pScene;
    /// <summary>
    /// Obstacle map used to find random spawn points and to run obstacle checks. Scene objects and
    /// drop boxes are added to it as obstacles when they are created.
    /// </summary>
    private PathFinder _pPathFinder;
    /// <summary>
    /// Playable area on the ground plane, with world x stored as Rect x and world z stored as Rect
    /// y. This 8-by-8 square around the origin stays in use until InitScene measures the scene's
    /// collider cubes.
    /// </summary>
    private Rect _rBoundary = new Rect(-4, -4, 8, 8);
    // Camera
    private Camera _pMainCamera;
    private Camera _pUIHUDCamera;
    // Objects
    private GameObject[] _Players = new GameObject[4];
    /// <summary>
    /// Asset names recorded through RecordLoadedAsset. This class only ever appends to the list.
    /// </summary>
    private List<string> _liLoadedAssets = new List<string>();
    /// <summary>
    /// Drop indexes already collected from mob drops, random-mob drops and chests. SaveGame saves
    /// all three lists and QuitFighting hands them to the next scene. AddDropIndex and
    /// AddRandomDropIndex reject duplicates; AddChestDrop does not.
    /// </summary>
    private List<int> _liDropIndex = new List<int>();
    private List<int> _liRandomDrop = new List<int>();
    private List<int> _liChestDrop = new List<int>();
    /// <summary>
    /// Pools of reusable common-enemy objects, keyed by monster ID. PreloadEnemy creates an empty
    /// list for each common enemy of the level. CreateZakoEnemy only spawns IDs that already have a
    /// list here.
    /// </summary>
    private Dictionary<int, List<GameObject>> _pEnemyPools = new Dictionary<int, List<GameObject>>();
    /// <summary>
    /// Saved boss states waiting to be applied. LoadGame fills this list. CreateEnemy and
    /// CreatePvpEnemy each remove the first entry whose ID matches a newly created boss.
    /// </summary>
    private List<LoadBossInfo> _liLoadedBoss = new List<LoadBossInfo>();
    //Joystick
    private bool _bJoystickConnected;
    //Mission
    private bool _bMissionClear;
    /// <summary>
    /// Mission result flags, set through the MissionClear and MissionFailed properties. Once
    /// MissionFailed is true, CanChangePlayer and ChangePlayer refuse every switch.
    /// </summary>
    private bool _bMissionFailed;
    /// <summary>
    /// Mission time restored from a PVP save. It stays -1 when no time was loaded, and is exposed
    /// as SaveTime.
    /// </summary>
    private int _SavedTime = -1;
    // Player Index
    private int _iPlayerIndex;
    // Load-Game 完了
    private bool _bLoadGameCompleted;
    /// <summary>
    /// Set to true when an enemy carrying random drops is created, or when random drops are
    /// restored from a save.
    /// </summary>
    public bool _bRandomMobPoped;
    // HUD
    private HUDPlayerState _pHUDPlayerState;
    private HUDGamepadButton _pHUDGamePad;
    private HUDJoystickSizeCtrl _pHUDJoysticCtrl;
    private HUDCombo _pHUDCombo;
    private HUDPlayerRewards _pHUDPlayerRewards;
    // Avatar
    private ABAssetModel _AssetModel;
    private int _iCardIndex;
    /// <summary>
    /// Stays false until ChangeState leaves the loading phase. UpdateGameButtonState does nothing
    /// while it is false.
    /// </summary>
    private bool bUpdate;
    /// <summary>
    /// Current round ID, used as the key into RoundTable for BGM, enemy groups and AVG. Awake
    /// replaces it in test mode, and LoadGame replaces it with the saved round.
    /// </summary>
    private int _iRound = 1001101;
    private bool m_IsAttackMissionTargets = false;
    /// <summary>
    /// Running money total for this battle. DropMoney caps it at the level's maximum, and
    /// QuitFighting hands it to the next scene.
    /// </summary>
    private int m_iDropMoney = 0;
    /// <summary>
    /// Seconds since the last accepted switch. It starts at 0, so even the first switch has to wait
    /// the full cooldown. Update stops adding to it once it passes the maximum.
    /// </summary>
    private float _fChangePlayerCDTimer;
    /// <summary>
    /// Last position of the main character that PathFinder reported as free of obstacles. Random
    /// enemy spawns are centred on it.
    /// </summary>
    private Vector3 PCNotObstaclePos;
    /// <summary>
    /// Called from every Update. It is a no-op until startUpdatePCNotObstaclePos installs the
    /// tracking version.
    /// </summary>
    private Action UpdatePCNotObstaclePos;
    /// <summary>
    /// Gate for ShowCombo. While it is false, hits are neither shown on the HUD nor passed to
    /// buffs.
    /// </summary>
    public bool isCountCombo=false;
    /// <summary>
    /// Paths of the controller-menu textures. They are kept in a field so the load callback can
    /// fetch the loaded assets by the same paths.
    /// </summary>
    private List<string> controlerList = null;
    private static ABFMainController _Instance;
    private static Dictionary<string,int> jx;
    private static Dictionary<string,int> jy;
    public float _fFriendDamageRate = 0.2f;
    public float _fEnemyAILockMainPCRate = 0.8f;
    /// <summary>
    /// Per-attribute test switches. Awake resets all 21 of them to false.
    /// </summary>
    public bool[] AttrCheats = new bool[21];
    /// <summary>
    /// Objects that count as mission targets. The create methods add an object here when it is
    /// created as a main target.
    /// </summary>
    private List<GameObject> m_pMissionTargets = new List<GameObject>();
    /// <summary>
    /// Cached value of visibleRadius; -1 means it has not been computed yet.
    /// </summary>
    private float _visibleRadius = -1f;

    /// <summary>
    /// Found on this GameObject in Awake and given the joystick HUD there. Start resets its value
    /// to 0 in PVP battles.
    /// </summary>
    public MusoAwakeCtrl _pMusoAwakeCtrl
    {
        get;
        private set;
    }
    public int SaveTime
    {
        get { return this._SavedTime; }
    }
    // Test
    public ABFTestMode TestMode { get { return this._pTestMode; } }

    // PVP
    public BattleInputData PvPEnemyData
    {
        get;
        private set;
    }
    public string PvPEnemyName { get; private set; }
    // PVP enemy
    public GameObject PvpEnemy
    {
        get;
        private set;
    }

    //Mission
    public System.Collections.Generic.List<GameObject> MissionTargets
    {
        // Returns the live list, not a copy, so callers can add to or remove from the targets
        // directly.
        get
        {
            return this.m_pMissionTargets;
        }
    }

    public bool IsAttackMissionTargets { get { return this.m_IsAttackMissionTargets; } }

	/// <summary>
	/// Calls process once for each non-null party slot from 0 to 2. The helper in slot 3 is left
	/// out.
	/// </summary>
	public void ProcessPlayer(System.Action<GameObject> process)
	{
	    for (int i = 0; i < 3; i++)
	    {
	        if (this._Players[i] == null)
	        {
	            continue;
            }
	        process(this._Players[i]);
	    }
	}

	/// <summary>
	/// Stores a character into a slot without any checks. Slots must be filled before MainPC, SndPC
	/// or TrdPC are read, because those properties dereference the array directly.
	/// </summary>
	public void SetPlayer(int index,GameObject player)
	{
       _Players[index]=player;
	}

    public GameObject MainPC
    {
        get { return this._Players[this._iPlayerIndex]; }
    }

    /// <summary>
    /// Returns false when there is no main character or it has no CharacterAttribute. Otherwise it
    /// returns true while HP is above 0.
    /// </summary>
    public bool IsMainPCAlive
    {
        get
        {
            if (this.MainPC != null)
            {
                CharacterAttribute pAttr = this.MainPC.GetComponent<CharacterAttribute>();
                if (pAttr != null)
                {
                    return pAttr.HP > 0;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Returns the party slot after the main one, wrapping within 0 to 2. With _iPlayerIndex at 2
    /// it returns slot 0. The helper slot is never returned.
    /// </summary>
    public GameObject SndPC
    {
        get
        {
            if (this._iPlayerIndex + 1 == 3)
            {
                return this._Players[0];
            }
            return this._Players[this._iPlayerIndex + 1];
        }
    }

    /// <summary>
    /// Returns the party slot before the main one, wrapping within 0 to 2. With _iPlayerIndex at 0
    /// it returns slot 2.
    /// </summary>
    public GameObject TrdPC
    {
        get
        {
            if (this._iPlayerIndex - 1 == -1)
            {
                return this._Players[2];
            }
            return this._Players[this._iPlayerIndex - 1];
        }
    }

    public HUDGamepadButton GamePadButton
    {
        get { return this._pHUDGamePad; }
    }

    /// <summary>
    /// Reads BattleData.Characters at _iPlayerIndex. ChangePlayer swaps the objects in _Players but
    /// leaves both this array and the index unchanged.
    /// </summary>
    public Card MainPCCard
    {
        get { return this._pBattleData.Characters[this._iPlayerIndex]; }
    }

    /// <summary>
    /// Uses the same wrap-around as SndPC, applied to BattleData.Characters.
    /// </summary>
    public Card SndPCCard
    {
        get
        {
            if (this._iPlayerIndex + 1 == 3)
            {
                return this._pBattleData.Characters[0];
            }
            return this._pBattleData.Characters[this._iPlayerIndex + 1];
        }
    }

    public Card TrdPCCard
    {
        get
        {
            if (this._iPlayerIndex - 1 == -1)
            {
                return this._pBattleData.Characters[2];
            }
            return this._pBattleData.Characters[this._iPlayerIndex - 1];
        }
    }

    public HUDPlayerRewards HUDPlayerReward
    {
        get { return this._pHUDPlayerRewards; }
    }

    /// <summary>
    /// The helper's slot. It is null when the battle has no helper, and the save, load and combo
    /// code checks for that.
    /// </summary>
    public GameObject FriendPC
    {
        get { return this._Players[3]; }
    }

    public PathFinder PathFinder
    {
        get { return this._pPathFinder; }
        set { this._pPathFinder = value; }
    }

    public GameObject Scene
    {
        get { return this._pScene; }
        set { this._pScene = value; }
    }

    /// <summary>
    /// Returned by value, so changing the returned Rect does not change the stored boundary.
    /// </summary>
    public Rect Boundary
    {
        get { return this._rBoundary; }
    }

    public BattleInputData BattleData
    {
        get { return this._pBattleData; }
    }

    /// <summary>
    /// Writes straight into the shared BattleInputData object, so every other holder of that object
    /// sees the new level.
    /// </summary>
    public void SetLevelID(int level_id)
    {
        this._pBattleData.LevelID = level_id;
    }

    public Game.Instance BattleInstance
    {
        get { return this._pBattleInstance; }
    }

    public int Round
    {
        get { return this._iRound; }
        set { this._iRound = value; }
    }

    public bool AVGMode
    {
        get { return this._pAvgState.enabled; }
    }

    public bool MissionClear
    {
        get { return this._bMissionClear; }
        set { this._bMissionClear = value; }
    }

    public bool MissionFailed
    {
        get { return this._bMissionFailed; }
        set { this._bMissionFailed = value; }
    }

    public int SceneDayTime { get; set; }
    public int SceneCondition { get; set; }
    public int SceneLocation { get; set; }

    public void RecordLoadedAsset(string asset_name)
    {
        this._liLoadedAssets.Add(asset_name);
    }

    public void RecordLoadedAsset(List<string> assets_list)
    {
        this._liLoadedAssets.AddRange(assets_list);
    }

    /// <summary>
    /// Requires both a battle instance and its PVP flag.
    /// </summary>
    public bool IsPVPMode
    {
        get { return this.BattleInstance != null && this.BattleInstance.m_PVP; }
    }

    /// <summary>
    /// True for two fixed level IDs and no others. Tutorial mode changes the phase path in
    /// ChangeState, blocks SaveGame, and makes ComputerDropBoxPosition pick markers in name order
    /// instead of at random.
    /// </summary>
    public bool IsTutorialMode
    {
        get { return this._pBattleData != null && (this._pBattleData.LevelID == 30011 || 30001 == this._pBattleData.LevelID); }
    }

    /// <summary>
    /// Needs a "BattleState" entry in the cross-scene int table. With that entry present, a value
    /// of 1 or the existence of the older "FG_SaveGame" key marks the battle as resumed. Without
    /// the entry the result is false, whatever the saves hold.
    /// </summary>
    public bool IsLoadGame
    {
        get
        {
            if (CrossSceneDataModel.Instance.intTable.ContainsKey("BattleState"))
            {
                return CrossSceneDataModel.Instance.intTable["BattleState"] == 1 || UserSaves.HasKey("FG_SaveGame");
            }
            return false;
        }
    }

    /// <summary>
    /// Becomes true on the first ChangeState call and then stays true. SaveGame refuses to write
    /// while it is false.
    /// </summary>
    public bool IsLoadGameCompleted
    {
        get { return this._bLoadGameCompleted; }
    }

    public int GameState
    {
        get { return this._iState; }
    }

    /// <summary>
    /// Values of GameState, as ChangeState numbers the phases.
    /// </summary>
    public static class State
    {
        /// <summary>
        /// Same value as the fighting state handled by case 2 of ChangeState.
        /// </summary>
        public const int GameProgress = 2;
    }

    public Camera MainCamera
    {
        get { return this._pMainCamera; }
    }

    public Camera UIHUDCamera
    {
        get { return this._pUIHUDCamera; }
    }

    public ABAssetModel AssetModelObj
    {
        get { return this._AssetModel; }
    }

    public int MissionTargetID
    {
        // Returns 0 when the fighting component is missing.
        get { return this._pFightingState != null ? this._pFightingState.MissionTargetID : 0; }
    }

    public bool edFullSP
    {
        get { return this._pTestMode.edFullSP; }
    }

    public bool edWin
    {
        get { return this._pTestMode.edWin; }
    }

    /// <summary>
    /// Cooldown progress from 0 to 1: the timer divided by the 3-second maximum, capped at 1. A
    /// timer of 1.5 gives 0.5, and a timer of 4.2 gives 1.
    /// </summary>
    public float CurrentCDTimeRatio
    {
        get { return this._fChangePlayerCDTimer / _fChangePlayerCDMaxTime > 1f ? 1f : this._fChangePlayerCDTimer / _fChangePlayerCDMaxTime; }
    }

    void Awake()
    {
        SimpleCypt.RefreshKey();
        for (int i = 0; i < 21; i++)
        {
            this.AttrCheats[i] = false;
        }

        // All phase components and the test-mode component must be on this GameObject. If one is
        // missing, the first access in ChangeState or in the test branch below fails with a null
        // reference.
        this._pLoadingState = this.gameObject.GetComponent<ABFLoadingState>();
        this._pAvgState = this.gameObject.GetComponent<ABFAvgState>();
        this._pFightingState = this.gameObject.GetComponent<ABFFightingState>();
        this._pTutorialState = this.gameObject.GetComponent<ABFTutorialState>();
        this._pTestMode = this.gameObject.GetComponent<ABFTestMode>();
        // The cameras and HUD pieces are found by tag and by exact object name. Renaming any of
        // those scene objects breaks these lookups.
        this._pMainCamera = GameObject.FindGameObjectWithTag("MainCamera").camera;
        this._pUIHUDCamera = GameObject.Find("HUDCamera").camera;
        this._pHUDPlayerState = GameObject.Find("HUD_PlayerStats").GetComponent<HUDPlayerState>();
        this._pHUDGamePad = GameObject.Find("HUD_GamePadButton").GetComponent<HUDGamepadButton>();
        this._pHUDJoysticCtrl = GameObject.Find("HUD_Joystick").GetComponent<HUDJoystickSizeCtrl>();
        this._pHUDCombo = GameObject.Find("HUD_ComboTip").GetComponent<HUDCombo>();
        this._pHUDPlayerRewards = GameObject.Find("HUD_Rewards").GetComponent<HUDPlayerRewards>();

        if (this._pHUDPlayerRewards != null)
        {
            // Gives the rewards HUD a back-reference to this controller.
            this._pHUDPlayerRewards.m_pMainController = this;
        }

        // BGM
        GameObject _pSoundManager = GameObject.Find("_CGameAudioManager");
        // When the older audio manager object is present, its mute settings are copied to
        // GameSoundManager before it is destroyed. This keeps the player's mute choices for music
        // and sound.
        if (_pSoundManager)
        {
            GameSoundManager.Instance._bMusicMuted = GameAudioManager.MusicMuted;
            GameSoundManager.Instance._bSoundMuted = GameAudioManager.SoundMuted;
            Destroy(_pSoundManager);
        }

        // Battle Data
        if (CrossSceneDataModel.Instance.objectTable.ContainsKey("BattleData"))
        {
            // Battle data from the previous scene is used as it is. The else branch builds a blank
            // setup with level 0, which the test branch below then fills in.
            this._pBattleData = (BattleInputData)CrossSceneDataModel.Instance.objectTable["BattleData"];
        }
        else
        {
            this._pBattleData = new BattleInputData();
            this._pBattleData.LevelID = 0;
            this._pBattleData.Characters = new Card[4];
            this._pBattleData.Equipments = new Card[4];
        }

        // From this point helperInfo is never null. ShowCombo reads its IsFriend flag without
        // checking.
        if (this._pBattleData.helperInfo == null)
        {
            this._pBattleData.helperInfo = new ContactInfo();
        }
        // Test
        if (this._pTestMode.UseEditorSetting || this._pBattleData.LevelID == 0)
        {
            // Editor overrides apply when UseEditorSetting is on or when no level was set (level
            // 0). Only card slots with a positive ID in the test settings are replaced; every
            // other slot keeps what the battle data had.
            this._pBattleData.LevelID = this._pTestMode.edLevelID;
            for (int i = 0; i != 4; i++)
            {
                if (this._pTestMode.edCharacterCard[i] > 0)
                {
                    this._pBattleData.Characters[i] = new Card();
                    this._pBattleData.Characters[i].Info = new CardInfo();
                    this._pBattleData.Characters[i].Level = this._pTestMode.edPCLv;
                    this._pBattleData.Characters[i].Info.ID = this._pTestMode.edCharacterCard[i];
                }
                if (this._pTestMode.edEquipCard[i] > 0)
                {
                    this._pBattleData.Equipments[i] = new Card();
                    this._pBattleData.Equipments[i].Info = new CardInfo();
                    this._pBattleData.Equipments[i].Info.ID = this._pTestMode.edEquipCard[i];
                }
            }
            // Builds the round ID as level times 100 plus the last two digits of the test round.
            // Level 12 with round 3 gives 1203, and round 103 also gives 1203.
            this._iRound = this._pTestMode.edLevelID * 100 + this._pTestMode.edRound % 100;

            this._pTestMode.TestMode = true;
        }
        else
        {
            this._pTestMode.TestMode = false;
        }

        // Loading starts here. ChangeState turns it off again when it leaves state 0.
        this._pLoadingState.enabled = true;
        this._pMusoAwakeCtrl = this.GetComponent<MusoAwakeCtrl>();
        this._pMusoAwakeCtrl.Init(this,_pHUDJoysticCtrl);
    }

    void Start()
    {
           // PVP Battle
        {
			// TryGetValue leaves temp null when the key is missing, so the cast yields a null
			// BattleInstance instead of throwing.
			object temp=null;
			CrossSceneDataModel.Instance.objectTable.TryGetValue("BattleInstance", out temp);
			this._pBattleInstance= (Game.Instance)temp;

            // PVP setup needs both a PVP instance and an "EnemyData" entry. Without them, the PVP
            // attack and intelligence factors are reset to 1.
            if (this.BattleInstance != null && this.BattleInstance.m_PVP && CrossSceneDataModel.Instance.objectTable.ContainsKey("EnemyData"))
            {
                this._pMusoAwakeCtrl.SetValue(0);
                this.PvPEnemyData = (BattleInputData)CrossSceneDataModel.Instance.objectTable["EnemyData"];

                if (this.BattleInstance.m_Gladiator != null)
                {
                    this.PvPEnemyName = this.BattleInstance.m_Gladiator.Name;
                }
            }
            else
            {
                this.TestMode.PvpATKFactor = 1.0F;
                this.TestMode.PvpINTFactor = 1.0F;
            }
        }
        // An asset model is created only when none exists yet. QuitFightingFinish sets it back to
        // null after unloading everything.
        if (this._AssetModel == null)
        {
            this._AssetModel = new ABAssetModel();
            this._AssetModel.WorkerCount = 5;
        }

        // Installs the no-op tracker, so Update always has a delegate to call.
        UpdatePCNotObstaclePos = new Action(assignPCNotObstaclePosOff);
    }

    /// <summary>
    /// Builds the card list the player entered the battle with: the PVP group, or the current group
    /// plus the helper card. It re-validates that list against the level instance's code every 30
    /// seconds. When validation returns false the loop ends, the cross-scene "cheat" flag is set to
    /// 1, and the coroutine finishes.
    /// </summary>
    private System.Collections.IEnumerator CheckCheat()
    {
		Game.PlayerData selfData = Game.GameApp.Instance.SelfData;
		Game.Instance instance=selfData.LevelInstance;

		List<Game.Card> cards;
		if(instance.m_PVP)
		{
			cards=new List<Game.Card>(selfData.PVPCardGroupData);
		}
		else
		{
			int currentGroupID = selfData.CurrentGroupID;
			cards=new List<Game.Card>(selfData.CardGroupDataList[currentGroupID]);
			cards.Add(instance.m_HelpCard);
		}

        while(RijndaelManagedEncryption.ValidateCards(Game.GameApp.Instance.SelfData.LevelInstance.m_Code, cards))
        {
            yield return new WaitForSeconds(30.0F);
        }

        CrossSceneDataModel.Instance.intTable["cheat"]=1;
    }

    private void assignPCNotObstaclePosOff()
    {
    }

    /// <summary>
    /// Moves PCNotObstaclePos to the main character's position whenever PathFinder reports that
    /// position as free. Random spawns therefore stay centred on the last free spot, even while the
    /// character stands inside an obstacle.
    /// </summary>
    private void assignPCNotObstaclePosOn()
    {
        if (!this.PathFinder.CheckObstacle(MainPC.transform.position))
        {
            PCNotObstaclePos = MainPC.transform.position;
        }
    }

    /// <summary>
    /// Seeds the tracked position and switches Update over to tracking. Call it only once
    /// PathFinder and MainPC are set, because the tracker reads both of them every frame.
    /// </summary>
    public void startUpdatePCNotObstaclePos(Vector3 startPos)
    {
        PCNotObstaclePos = startPos;
        UpdatePCNotObstaclePos =new Action(assignPCNotObstaclePosOn);
    }

	void Update() 
	{
        // The timer advances only until it passes the 3-second maximum. On the frame it crosses,
        // the buttons are refreshed once so the switch button becomes active without waiting for
        // another event.
        if(_fChangePlayerCDTimer <= _fChangePlayerCDMaxTime)
        {
            _fChangePlayerCDTimer += Time.deltaTime;
			if(_fChangePlayerCDTimer>_fChangePlayerCDMaxTime)
			{
				this.UpdateGameButtonState();
			}
        }
		UpdatePCNotObstaclePos();
	}

    void OnDestroy()
    {
        // Empties the pool and boss lists. The pooled GameObjects themselves are not destroyed by
        // this method.
        this._pEnemyPools.Clear();
        this._liLoadedBoss.Clear();
        MRelease.ClearAllObjectPoint(this);
    }

    void OnApplicationFocus(bool focus)
    {
        // Losing focus, pausing and quitting each write a save. SaveGame itself skips tutorial
        // levels and battles that have not yet passed loading.
        if (!focus)
        {
            SaveGame();
        }
    }

    void OnApplicationQuit()
    {
        SaveGame();

        // Logout is sent only when the app has finished its own initialisation.
        if (Game.GameApp.Instance.Initialized)
        {
            Game.GameApp.Instance.MsgHandler.Logout();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveGame();
        }
    }

    //Scene
    public void InitScene(GameObject scene)
    {
        // Measures the playable rectangle from four collider cubes under Scene_Default/Collider.
        // On each axis the smaller coordinate becomes the start and the difference becomes the
        // size, so the rectangle stays positive even if the cubes are swapped. For example, Top at
        // z 5 and Bottom at z -3 give y -3 and height 8. The four cube names must all exist.
        this._pScene = scene;
        Transform _pChildTransform = this._pScene.transform.FindChild("Scene_Default").FindChild("Collider");
        Transform _pMaxZTransform = _pChildTransform.FindChild("Cube Top");
        Transform _pMisZTransform = _pChildTransform.FindChild("Cube Bottom");
        Transform _pMisXTransform = _pChildTransform.FindChild("Cube Left");
        Transform _pMaxXTransform = _pChildTransform.FindChild("Cube Right");
        if (_pMaxZTransform.position.z > _pMisZTransform.position.z)
        {
			this._rBoundary.y  = _pMisZTransform.position.z;
			this._rBoundary.height 	= _pMaxZTransform.position.z - _pMisZTransform.position.z;
        }
        else
        {
			this._rBoundary.y 	= _pMaxZTransform.position.z;
			this._rBoundary.height = _pMisZTransform.position.z - _pMaxZTransform.position.z;
        }
        if (_pMisXTransform.position.x > _pMaxXTransform.position.x)
        {
			this._rBoundary.x 	= _pMaxXTransform.position.x;
			this._rBoundary.width = _pMisXTransform.position.x - _pMaxXTransform.position.x;
        }
        else
        {
			this._rBoundary.x 	= _pMisXTransform.position.x;
			this._rBoundary.width = _pMaxXTransform.position.x - _pMisXTransform.position.x;
		}
		// The scene is activated only after its boundary is known.
		this._pScene.SetActive(true);
    }

    /// <summary>
    /// Advances the battle one phase, based on the current _iState: 0 loading, 1 story (AVG), 2
    /// fighting, 3 fight ended, 4 tutorial, 5 art test. Each call moves at most one step.
    /// </summary>
    public void ChangeState()
    {
        // In art-test mode the state jumps straight to 5 before the switch, and case 5 then only
        // turns loading off.
        if (this._pTestMode.UseEditorSetting && this._pTestMode.edArtTest)
        {
            this._iState = 5;
        }
        // A saved game is restored once, on the first call, before any phase change. The restored
        // round ID therefore decides the BGM and the route taken below.
        if (this.IsLoadGame && !this._bLoadGameCompleted)
        {
            this.LoadGame();
            this._pFightingState._bLoadGame = true;
        }
        // Set on every call. From this point on, SaveGame is allowed to write.
        this._bLoadGameCompleted = true;

        // BGM
        RoundInfo round_info = null;
        // BGM follows the current round. A round ID that is not in RoundTable leaves round_info
        // null, and case 2 treats that as the end of the fight.
        if (CommonData.Instance.RoundTable.Data.ContainsKey(this._iRound))
        {
            round_info = CommonData.Instance.RoundTable.Data[this._iRound];
            GameSoundManager.Instance.PlayBGM(round_info.m_BGM, true);
        }

        switch (this._iState)
        {
            case 0:// Loading
                // A round with a known AVG entry starts with the tutorial on tutorial levels, or
                // with story on all others. A round without one goes straight to fighting.
                if (round_info != null && CommonData.Instance.AVGTable.Data.ContainsKey(round_info.m_AVG))
                {
                    if (this.IsTutorialMode)
                    {
                        this._iState = 4;
                        this._pLoadingState.enabled = false;
                        this._pTutorialState.enabled = true;
                        // The tutorial moves to its first step as soon as it is enabled.
                        this._pTutorialState.NextStep();
                    }
                    else
                    {
                        this._iState = 1;
                        this._pLoadingState.enabled = false;
                        this._pAvgState.enabled = true;
                    }
                }
                else
                {
                    this._iState = 2;
                    this._pLoadingState.enabled = false;
                    this._pFightingState.enabled = true;
                }
                // Setup shared by every route out of loading: set the camera limits, fill the HUD
                // bars from the main character, remove the loading page, and enable button updates
                // before the first refresh.
                this._pMainCamera.GetComponent<SmoothFollow>().SetUpLimitPos();
                if (this._pHUDPlayerState)
                {
                    CharacterAttribute Attr = this.MainPC.GetComponent<CharacterAttribute>();
                    this._pHUDPlayerState.MainPlayerHP(Attr.HP, Attr.MaxHP);
                    this._pHUDPlayerState.MainPlayerSP(Attr.SP, Attr.MaxSP);
                }
                GameObject.DestroyObject(GameObject.Find("LoadingPage"));
                this.bUpdate = true;
                this.UpdateGameButtonState();
                this._pMusoAwakeCtrl.Refresh();
                // Controller polling starts here, and card validation starts when the player has a
                // level instance. State 0 is left only once, so each coroutine is started once per
                // battle.
                StartCoroutine(this.CheckForControllers());

                if(Game.GameApp.Instance.SelfData.LevelInstance!=null)
                    StartCoroutine(this.CheckCheat());
                break;
            // When story ends, fighting begins.
            case 1:// AVG Start
                this._iState = 2;
                this._pAvgState.enabled = false;
                this._pFightingState.enabled = true;
                break;
            case 2:// Fighting Start
                // End of a round while fighting. A round with an AVG entry goes to the tutorial or
                // to story, a round without one restarts fighting, and a missing round_info ends
                // the battle.
                if (round_info != null)
                {
                    if (CommonData.Instance.AVGTable.Data.ContainsKey(round_info.m_AVG))
                    {
                        if (this.IsTutorialMode)
                        {
                            this._iState = 4;
                            this._pFightingState.enabled = false;
                            this._pTutorialState.enabled = true;
                        }
                        else
                        {
                            this._iState = 1;
                            this._pFightingState.enabled = false;
                            this._pAvgState.enabled = true;
                        }
                    }
                    else
                    {
                        this._pFightingState.Restart();
                    }
                }
                else
                {
                    // When the fighting component is not ready to quit, it is asked to prepare and
                    // the state stays 2. A later call tries again.
                    if (!this._pFightingState.CanQuitGame())
                    {
                        this._pFightingState.ReadyQuitFighting();
                        break;
                    }
                    else
                    {
                        // In state 3 the drop adders still accept entries, because they only
                        // require a state below 4.
                        this._iState = 3;
                        this.QuitFighting(true);
                    }
                }
                break;
            // Once the fight has ended, further calls do nothing.
            case 3:// Fighting End
                break;
            case 4:// Tutorial
                // The tutorial advances one step and hands control to fighting.
                this._pTutorialState.NextStep();
                this._iState = 2;
                this._pTutorialState.enabled = false;
                this._pFightingState.enabled = true;
                break;
            // Art-test state: loading is switched off and no phase component is turned on.
            case 5:
                this._pLoadingState.enabled = false;
                break;
        }
    }

    // Player
    public bool CanChangePlayer(int index)
    {
        // Decides whether the character in slot index may replace the main one. On success it also
        // restarts the cooldown, both here and on the HUD. Two calls in a row therefore return
        // true and then false, so ChangePlayer should follow a true result.
        if(!IsMainPCAlive||MissionFailed)
        {
            return false;
        }

        // Counts active player characters across all four slots. With two or more on the field,
        // the switch is refused.
        int iActivePCCount = 0;
        foreach (GameObject player in this._Players)
        {
            if (player != null && player.activeSelf)
            {
                CharacterAttribute pAttr = player.GetComponent<CharacterAttribute>();
                if (pAttr != null && pAttr.IsPC)
                {
                    iActivePCCount++;
                }
            }
        }

        CharController pChar = this.MainPC.GetComponent<CharController>();
        // The switch is also refused while the cooldown is running, or while the main character is
        // caught.
        if (iActivePCCount >= 2 || this._fChangePlayerCDTimer < _fChangePlayerCDMaxTime || pChar != null && pChar._bIsCaught)
        {
            return false;
        }

        // The target must be a different slot from the main one and must be inactive, meaning it
        // is off the field.
        if (index == this._iPlayerIndex || this._Players[index].activeSelf)
        {
            return false;
        }

        // From here on the switch button stays disabled until Update sees the timer pass 3 seconds
        // again.
        this._pHUDPlayerState.StartChangePlayerCDTimer(_fChangePlayerCDMaxTime);
        this._fChangePlayerCDTimer = 0;
        return true;
    }

    public bool ChangePlayer(bool muso, int index)
    {
        // Swaps the main slot's object with the object in slot index, and places the incoming
        // character where the outgoing one stood. When muso is true, the HUD SP update and the
        // switch-in buff are skipped. This method does not check the cooldown; CanChangePlayer
        // does.
        if (this.MissionFailed || !IsMainPCAlive)
        {
            return false;
        }

        // Position, rotation and facing are read before the swap, while MainPC is still the
        // outgoing character.
        Vector3 pos = this.MainPC.GetComponent<CharController>().transformAP.position;
        Vector3 ecluer = this.MainPC.transform.eulerAngles;
        Vector3 forward = this.MainPC.transform.forward;

        if (index == this._iPlayerIndex)
        {
            return false;
        }

        // After the swap the slot numbers are unchanged but hold different objects: _iPlayerIndex
        // now holds the incoming character and slot index holds the outgoing one. With main slot 0
        // and index 2, objects A, B, C become C, B, A.
        GameObject Temp_PC = this._Players[_iPlayerIndex];

        this._Players[_iPlayerIndex] = this._Players[index];
        this._Players[index] = Temp_PC;

        Temp_PC.GetComponent<CharController>().RemovePyroblast();
        // CameraCtrl is the outgoing character's attribute, now in slot index. Its SP is what the
        // HUD shows, and the same attribute is passed to the incoming character's HealthController
        // below.
        CharacterAttribute CameraCtrl = this._Players[index].GetComponent<CharacterAttribute>();
        if (!muso && !this.IsTutorialMode)
        {
            this._pHUDPlayerState.MainPlayerSP(CameraCtrl.SP, CameraCtrl.MaxSP);
        }
        // The incoming character takes the outgoing one's anchor position, rotation and last
        // animation position. It is then activated and becomes the camera's target.
        MainPC.transform.position = pos;
        MainPC.transform.eulerAngles = ecluer;
        MainPC.GetComponent<CharAnimation>()._LastPositionAP = pos;
        if (BeCoverManager.Instance) BeCoverManager.Instance.register(MainPC.GetComponent<BeCoverDisplay>());

        MainPC.SetActive(true);
        this._pMainCamera.GetComponent<SmoothFollow>().Target =MainPC.transform;

        CharController Ctrl = MainPC.GetComponent<CharController>();
        Ctrl.SetMoveDirection(forward);
        Ctrl.DoInStage();
        MainPC.GetComponent<HealthController>().UpdateAttribute(CameraCtrl);
        if (!muso)
        {
            // 換角時特效改變
            Influence pChangePCBuff = MainPC.GetComponent<Influence>();
            if (pChangePCBuff)
            {
                pChangePCBuff.OnChangePC();
            }
        }

        // The HUD, dodge cooldown, buttons and musou control are refreshed after the swap, so each
        // of them reads the new MainPC.
        if (this._pHUDPlayerState)
        {
            _pHUDPlayerState.ChangePlayer(index);
        }
        this.GamePadButton.StartDodgeCDTimer(0);
        this.UpdateGameButtonState();
        this._pMusoAwakeCtrl.ChangePC();
        return true;
    }

    public bool CanUseMusoSkill()
    {
        // Requires both slots 1 and 2 to be filled. It does not matter which slot is main or
        // whether those characters are alive.
        if ((this._Players[1] == null) || (this._Players[2] == null))
        {
            return false;
        }

        return true;
    }

    public bool CanUseSkill()
    {
        // Requires the main character's SP to be above 99. This is the same threshold
        // UpdateGameButtonState uses for the skill button.
        CharacterAttribute pAttr = this.MainPC.GetComponent<CharacterAttribute>();
        return pAttr.SP > 99 ? true : false;
    }

    public List<DropBoxInfo> GetDropBox(bool Loaded)
    {
        // Collects chest drops whose round matches the current round, or every chest drop when
        // Loaded is true. Each DropBoxInfo keeps its position in ChestDropList, and skipped null
        // or unknown entries still count toward that position.
        List<DropBoxInfo> _liDropInfo = new List<DropBoxInfo>();
        if (this._pBattleInstance == null)
        {
            return _liDropInfo;
        }
        for (int i = 0; i != this._pBattleInstance.ChestDropList.Count; i++)
        {
            if (this._pBattleInstance.ChestDropList[i] != null && (this._pBattleInstance.ChestDropList[i].m_RoundID == this._iRound || Loaded))
            {
                if (CommonData.Instance.CardInfoTable.Data.ContainsKey(this._pBattleInstance.ChestDropList[i].m_CardID))
                {
                    CardInfo card_info = CommonData.Instance.CardInfoTable.Data[this._pBattleInstance.ChestDropList[i].m_CardID];
                    _liDropInfo.Add(new DropBoxInfo(card_info, i));
                }
            }
        }
        return _liDropInfo;
    }

    public List<DropBoxInfo> GetAllDropBoxItems()
    {
        // Same result as GetDropBox with Loaded true. Result positions move past skipped entries,
        // while each entry's _iIndex keeps the original list position. The load code indexes this
        // result by position.
        List<DropBoxInfo> _liDropInfo = new List<DropBoxInfo>();
        if (this._pBattleInstance == null)
        {
            return _liDropInfo;
        }
        for (int i = 0; i != this._pBattleInstance.ChestDropList.Count; i++)
        {
            if (this._pBattleInstance.ChestDropList[i] != null && CommonData.Instance.CardInfoTable.Data.ContainsKey(this._pBattleInstance.ChestDropList[i].m_CardID))
            {
                CardInfo card_info = CommonData.Instance.CardInfoTable.Data[this._pBattleInstance.ChestDropList[i].m_CardID];
                _liDropInfo.Add(new DropBoxInfo(card_info, i));
            }
        }
        return _liDropInfo;
    }

    private List<CardInfo> GetDropCardInfo()
    {
        // Returns card info for each mob drop with a known card, or null when there is no battle
        // instance. Skipped entries move later positions down, and the restore code indexes this
        // list by the saved drop index.
        if (this._pBattleInstance == null)
        {
            return null;
        }
        List<CardInfo> _liCardInfo = new List<CardInfo>();
        for (int i = 0; i != this._pBattleInstance.MobDropList.Count; i++)
        {
            if (this._pBattleInstance.MobDropList[i] != null && CommonData.Instance.CardInfoTable.Data.ContainsKey(this._pBattleInstance.MobDropList[i].m_CardID))
            {
                CardInfo card_info = CommonData.Instance.CardInfoTable.Data[this._pBattleInstance.MobDropList[i].m_CardID];
                _liCardInfo.Add(card_info);
            }
        }
        return _liCardInfo;
    }

    private List<CardInfo> GetRandomDropCardInfo()
    {
        // Same as GetDropCardInfo, applied to the random-mob drop list.
        if (this._pBattleInstance == null)
        {
            return null;
        }
        List<CardInfo> _liCardInfo = new List<CardInfo>();
        for (int i = 0; i != this._pBattleInstance.RandomMobDropList.Count; i++)
        {
            if (this._pBattleInstance.RandomMobDropList[i] != null && CommonData.Instance.CardInfoTable.Data.ContainsKey(this._pBattleInstance.RandomMobDropList[i].m_CardID))
            {
                CardInfo card_info = CommonData.Instance.CardInfoTable.Data[this._pBattleInstance.RandomMobDropList[i].m_CardID];
                _liCardInfo.Add(card_info);
            }
        }
        return _liCardInfo;
    }

    // Button
    public void UpdateGameButtonState()
    {
        // Does nothing until ChangeState has left loading and the scene load has completed. After
        // that it sets every gamepad button from the current state. Update calls it once when the
        // switch cooldown ends, and ChangePlayer and ChangeState call it directly.
        if (this.bUpdate && this._pLoadingState != null && this._pLoadingState.IsLoadSceneCompleted)
        {
            CharacterAttribute pAttr = this.MainPC.GetComponent<CharacterAttribute>();
            //Skill Button
            this._pHUDGamePad.EnableSkillBtn(pAttr.SP > 99 || this._pMusoAwakeCtrl.enabled);
            //Muso Skill Button
            this._pHUDGamePad.EnableMusoBtn(this.CanUseMusoSkill());
            //Change Button
            bool bIsChangeCoolDown = this._fChangePlayerCDTimer >= _fChangePlayerCDMaxTime;
            // The switch button is enabled on both the gamepad HUD and the on-screen joystick once
            // the timer reaches 3 seconds.
            this._pHUDGamePad.EnableChange(bIsChangeCoolDown);
            this._pHUDJoysticCtrl.EnableChangeBtn(bIsChangeCoolDown);

            //Dodge Button
            CharController pChar = this.MainPC.GetComponent<CharController>();
            // The dodge button is updated only when the main character has a CharController.
            // Otherwise it keeps its last state.
            if (pChar != null)
            {
                this._pHUDGamePad.EnableDodgeBtn(!pChar.IsDodgeCD);
            }
        }
    }

    public void ShowCombo(int combo)
    {
        // Updates the combo HUD and notifies buffs on slot 0 and, when the helper is a friend, on
        // slot 3. Slot 0 is used here, not MainPC.
        if (!isCountCombo)
        {
            return;
        }
        int OldCombo = this._pHUDCombo.GetComboValue();
        this._pHUDCombo.ShowCombo(combo);
        // Milestone check on the HUD's value after the update. Values of 50, 100, 150 and so on
        // trigger On50Combo, and so would 0. OnCombo further below runs on every hit.
        if (this._pHUDCombo.GetComboValue() % 50 == 0)
        {
            if (this._Players.Length > 0 && this._Players[0] != null)
            {
                Influence pBuff = this._Players[0].GetComponent<Influence>();
                if (pBuff)
                {
                    pBuff.On50Combo();
                }
            }
            // The array has 4 slots, so this check comes down to whether the helper slot is
            // filled.
            if (this._Players.Length >= 3 && this._Players[3] != null)
            {
                if (this.BattleData.helperInfo.IsFriend)
                {
                    Influence pBuff = this._Players[3].GetComponent<Influence>();
                    if (pBuff)
                    {
                        pBuff.On50Combo();
                    }
                }
            }
        }
        if (this._Players.Length > 0 && this._Players[0] != null)
        {
            Influence pBuff = this._Players[0].GetComponent<Influence>();
            if (pBuff)
            {
                pBuff.OnCombo(this._pHUDCombo.GetComboValue());
            }
        }
        if (this._Players.Length >= 3 && this._Players[3] != null)
        {
            if (this.BattleData.helperInfo.IsFriend)
            {
                Influence pBuff = this._Players[3].GetComponent<Influence>();
                if (pBuff)
                {
                    pBuff.OnCombo(this._pHUDCombo.GetComboValue());
                }
            }
        }
    }

    public void HideCombo()
    {
            // The final combo count goes to the musou control before the HUD resets it.
            this._pMusoAwakeCtrl.Combo(this._pHUDCombo.GetComboValue());
        this._pHUDCombo.HideCombo();
    }

    // Prealod
    public void PreloadEnemy(List<string> preload_list)
    {
        // Appends the asset paths needed by the current level and round to preload_list. Each
        // common enemy of the level also gets an empty pool, and CreateZakoEnemy needs that pool
        // before it will spawn the ID. The level and _iRound are read with plain indexers, so both
        // must exist in their tables.
        for (int i = 0; i != CommonData.Instance.LevelTable.Data[this._pBattleData.LevelID].m_CommonEnemyList.Length; i++)
        {
            int MonsterID = CommonData.Instance.LevelTable.Data[this._pBattleData.LevelID].m_CommonEnemyList[i].m_ID;
            int iEntryID = CommonData.Instance.LevelTable.Data[this._pBattleData.LevelID].m_CommonEnemyList[i].m_AI;
            this._PreloadOneEnemy(preload_list, MonsterID, iEntryID, 0);
            if (!this._pEnemyPools.ContainsKey(MonsterID))
            {
                this._pEnemyPools.Add(MonsterID, new List<GameObject>());
            }
        }
        // Members of the round's enemy group add their own assets, plus a hand mark for bosses and
        // a destroy effect for scene objects.
        int _iEnemyGroupID = CommonData.Instance.RoundTable.Data[this._iRound].m_EnemyGroupID;
        if (CommonData.Instance.EnemyTable.Data.ContainsKey(_iEnemyGroupID))
        {
            List<EnemyInfo> ListEnemyInfo = CommonData.Instance.EnemyTable.Data[_iEnemyGroupID];
            foreach (EnemyInfo enemy_info in ListEnemyInfo)
            {
                this._PreloadOneEnemy(preload_list, enemy_info.m_MonsterID, enemy_info.m_AI, enemy_info.m_SceneObjType);

                if (enemy_info.m_Boss > 0)
                {
                    preload_list.Add("SFX/mark_hand");
                }
                if (enemy_info.m_SceneObjType > 0)
                {
                    preload_list.Add("SFX/ui_object_destroy");
                }
            }
        }
        // The round's BGM and the fixed UI and battle sounds are always appended. When several
        // rounds are preloaded into one list, these paths repeat.
        preload_list.Add(ABAssetModel.MergePath("Sound/bgm/", CommonData.Instance.RoundTable.Data[this._iRound].m_BGM));
        preload_list.Add("Sound/UI/UI_quest");
        preload_list.Add("Sound/SE/battle_cry");
    }

    /// <summary>
    /// Adds the assets for one monster or scene object, then recurses into every group its AI can
    /// summon, so a whole summon chain is preloaded in one pass. Paths are appended without
    /// checking for duplicates. An unknown monster ID adds nothing.
    /// </summary>
    public void _PreloadOneEnemy(List<string> preload_list, int mon_id, int ai_id, int type)
    {
        if (!CommonData.Instance.MonsterTable.Data.ContainsKey(mon_id))
        {
            return;
        }
        MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[mon_id];
        // Type 0 needs a model and its texture, and types 1 and 3 need a scene page. Type 2 wraps
        // objects already in the scene, so it adds no model.
        if (type == 0)//0 for monster, other for scene object
        {
            preload_list.Add(ABAssetModel.MergePath("Model/", mon_info.m_ModelName));
            if (CommonData.Instance.MonsterArtTable.Data.ContainsKey(mon_info.m_ModelName))
            {
                MonsterArt mon_art = CommonData.Instance.MonsterArtTable.Data[mon_info.m_ModelName];
                preload_list.Add(ABAssetModel.MergePath("Texture/Model/", mon_art.m_TextureName));
            }
        }
        else if (type == 1 || type == 3)
        {
            preload_list.Add(ABAssetModel.MergePath("ScenePageData/", mon_info.m_ModelName));
        }
        // Animation assets come from the monster's pose set, when it has one.
        if (mon_info.m_PoseID > 0)
        {
            List<string> pose_list = CommonData.Instance.PoseTable.GetPoseList(mon_info.m_PoseID);
            this.PreloadAnimation(preload_list, pose_list);
        }
        // Each AI state can add a buff effect. States with attribute 8, 9 or 10 add one colour set
        // of shield effects, plus shield sounds shared by all three.
        if (CommonData.Instance.AITable.Data.ContainsKey(ai_id))
        {
            AIEntry entry = CommonData.Instance.AITable.Data[ai_id];
            foreach (int AIStateId in entry.m_vAIStateID)
            {
                if (!CommonData.Instance.AIStateTable.Data.ContainsKey(AIStateId))
                {
                    continue;
                }
                if (CommonData.Instance.AIStateTable.Data[AIStateId].m_bEffect)
                {
                    preload_list.Add("SFX/buff03");
                }
                if (CommonData.Instance.AIStateTable.Data[AIStateId].m_iAttr == 8)
                {
                    preload_list.Add("SFX/sfx_k35_def_green");
                    preload_list.Add("SFX/sfx_k35_Grid_green");
                    preload_list.Add("SFX/sfx_k35_break_green");
                    preload_list.Add("Sound/SE/shield_2");
                    preload_list.Add("Sound/SE/shield_break");
                }
                else if (CommonData.Instance.AIStateTable.Data[AIStateId].m_iAttr == 9)
                {
                    preload_list.Add("SFX/sfx_k35_def_blue");
                    preload_list.Add("SFX/sfx_k35_Grid_blue");
                    preload_list.Add("SFX/sfx_k35_break_blue");
                    preload_list.Add("Sound/SE/shield_2");
                    preload_list.Add("Sound/SE/shield_break");
                }
                else if (CommonData.Instance.AIStateTable.Data[AIStateId].m_iAttr == 10)
                {
                    preload_list.Add("SFX/sfx_k35_def_gold");
                    preload_list.Add("SFX/sfx_k35_Grid_gold");
                    preload_list.Add("SFX/sfx_k35_break_gold");
                    preload_list.Add("Sound/SE/shield_2");
                    preload_list.Add("Sound/SE/shield_break");
                }

                // A summon state names an enemy group in m_iParam, and each member of that group
                // is preloaded by the same rules.
                if (!CommonData.Instance.AIStateTable.Data[AIStateId].IsSummon())
                {
                    continue;
                }

                int EntryID = CommonData.Instance.AIStateTable.Data[AIStateId].m_iParam;
                if (!CommonData.Instance.EnemyTable.Data.ContainsKey(EntryID))
                {
                    continue;
                }
                List<EnemyInfo> ListEnemyInfo = CommonData.Instance.EnemyTable.Data[EntryID];
                foreach (EnemyInfo enemy_info in ListEnemyInfo)
                {
                    this._PreloadOneEnemy(preload_list, enemy_info.m_MonsterID, enemy_info.m_AI, enemy_info.m_SceneObjType);
                }
            }
        }
    }

    public void PreloadOnLoadGame(List<string> preload_list)
    {
    }

    /// <summary>
    /// Adds the box effect for every card quality found in chest, mob and random-mob drops, each
    /// path once. Each chest drop also adds the box model (monster 2, the same ID CreateDropBox
    /// uses) and its animations, without a duplicate check.
    /// </summary>
    public void PreloadDropBox(List<string> preload_list)
    {
        if (this._pBattleInstance == null)
        {
            return;
        }
        foreach (Game.Instance.DropInfo d in this._pBattleInstance.ChestDropList)
        {
            if (d != null && CommonData.Instance.CardInfoTable.Data.ContainsKey(d.m_CardID))
            {
                CardInfo _pCard = CommonData.Instance.CardInfoTable.Data[d.m_CardID];
                int _iBoxModel = 2;
                switch (_pCard.Quality)
                {
                    case 0:
                        if (!preload_list.Contains("SFX/box_card_white"))
                        {
                            preload_list.Add("SFX/box_card_white");
                        }
                        break;
                    case 1:
                        if (!preload_list.Contains("SFX/box_card_green"))
                        {
                            preload_list.Add("SFX/box_card_green");
                        }
                        break;
                    case 2:
                        if (!preload_list.Contains("SFX/box_card_blue"))
                        {
                            preload_list.Add("SFX/box_card_blue");
                        }
                        break;
                    case 3:
                        if (!preload_list.Contains("SFX/box_card_purple"))
                        {
                            preload_list.Add("SFX/box_card_purple");
                        }
                        break;
                }
                if (CommonData.Instance.MonsterTable.Data.ContainsKey(_iBoxModel))
                {
                    MonsterInfo _pBoxInfo = CommonData.Instance.MonsterTable.Data[_iBoxModel];
                    preload_list.Add(ABAssetModel.MergePath("ScenePageData/", _pBoxInfo.m_ModelName));
                    preload_list.Add(ABAssetModel.MergePath("SFX/", "box_card_rander"));

                    List<string> pose_list = CommonData.Instance.PoseTable.GetPoseList(_pBoxInfo.m_PoseID);
                    this.PreloadAnimation(preload_list, pose_list);
                }
            }
        }
        foreach (Game.Instance.DropInfo c in this._pBattleInstance.MobDropList)
        {
            if (c != null && CommonData.Instance.CardInfoTable.Data.ContainsKey(c.m_CardID))
            {
                CardInfo _pCard2 = CommonData.Instance.CardInfoTable.Data[c.m_CardID];
                switch (_pCard2.Quality)
                {
                    case 0:
                        if (!preload_list.Contains("SFX/box_card_white"))
                        {
                            preload_list.Add("SFX/box_card_white");
                        }
                        break;
                    case 1:
                        if (!preload_list.Contains("SFX/box_card_green"))
                        {
                            preload_list.Add("SFX/box_card_green");
                        }
                        break;
                    case 2:
                        if (!preload_list.Contains("SFX/box_card_blue"))
                        {
                            preload_list.Add("SFX/box_card_blue");
                        }
                        break;
                    case 3:
                        if (!preload_list.Contains("SFX/box_card_purple"))
                        {
                            preload_list.Add("SFX/box_card_purple");
                        }
                        break;
                }
            }
        }
        foreach (Game.Instance.DropInfo c in this._pBattleInstance.RandomMobDropList)
        {
            if (c != null && CommonData.Instance.CardInfoTable.Data.ContainsKey(c.m_CardID))
            {
                CardInfo _pCard2 = CommonData.Instance.CardInfoTable.Data[c.m_CardID];
                switch (_pCard2.Quality)
                {
                    case 0:
                        if (!preload_list.Contains("SFX/box_card_white"))
                        {
                            preload_list.Add("SFX/box_card_white");
                        }
                        break;
                    case 1:
                        if (!preload_list.Contains("SFX/box_card_green"))
                        {
                            preload_list.Add("SFX/box_card_green");
                        }
                        break;
                    case 2:
                        if (!preload_list.Contains("SFX/box_card_blue"))
                        {
                            preload_list.Add("SFX/box_card_blue");
                        }
                        break;
                    case 3:
                        if (!preload_list.Contains("SFX/box_card_purple"))
                        {
                            preload_list.Add("SFX/box_card_purple");
                        }
                        break;
                }
            }
        }
        // The shared box effect for random drops is added only when there are at least two random
        // drops.
        if (this._pBattleInstance.RandomMobDropList.Count > 1)
        {
            preload_list.Add(ABAssetModel.MergePath("SFX/", "box_card_rander"));
        }
    }

    /// <summary>
    /// Walks each pose's BSC data and turns frame fields into asset paths according to the data
    /// type. Take SP1 is an animation. Hit, Cure and FlyItem use SP1 as an effect and SP3 as a
    /// sound effect. SFX uses SP1 to SP3 as effects. Sound uses SP1 to SP3 as voices and SP4 as a
    /// sound effect.
    /// </summary>
    public void PreloadAnimation(List<string> preload_list, List<string> pose_list)
    {
        foreach (string pose_id in pose_list)
        {
            // Unknown pose IDs are skipped, and logged unless they are blank.
            if ( !CommonData.Instance.BscData.mFullDataList.ContainsKey(pose_id))
            {
                if ( !string.IsNullOrEmpty(pose_id))
                {
                    Logger.Log("CharacterMaker BSC Not Found: " + pose_id);
                }
                continue;
            }
            BscFullData FullData = CommonData.Instance.BscData.mFullDataList[pose_id];
            foreach (BscData data in FullData.mDataList)
            {

                if (data.mDataType == BscDataType.Take)
                {
                    foreach (BscFrameData frame in data.mFrameDataList)
                    {
                        if (!string.IsNullOrEmpty(frame.SP1))
                        {
                            preload_list.Add(ABAssetModel.MergePath("Model/animation/", frame.SP1));
                        }
                    }
                }
                else if (data.mDataType == BscDataType.Hit)
                {
                    foreach (BscFrameData frame in data.mFrameDataList)
                    {
                        if (!string.IsNullOrEmpty(frame.SP1))
                        {
                            preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP1));
                        }
                        if (!string.IsNullOrEmpty(frame.SP3))
                        {
                            preload_list.Add(ABAssetModel.MergePath("Sound/SE/", frame.SP3));
                        }
                    }
                }
                else if (data.mDataType == BscDataType.SFX)
                {
                    foreach (BscFrameData frame in data.mFrameDataList)
                    {
                        if (!string.IsNullOrEmpty(frame.SP1))
                        {
                            preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP1));
                        }
                        if (!string.IsNullOrEmpty(frame.SP2))
                        {
                            preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP2));
                        }
                        if (!string.IsNullOrEmpty(frame.SP3))
                        {
                            preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP3));
                        }
                    }
                }
                else if (data.mDataType == BscDataType.Sound)
                {
                    foreach (BscFrameData frame in data.mFrameDataList)
                    {
                        if (!string.IsNullOrEmpty(frame.SP1))
                        {
                            preload_list.Add(ABAssetModel.MergePath("Sound/voice/", frame.SP1));
                        }
                        if (!string.IsNullOrEmpty(frame.SP2))
                        {
                            preload_list.Add(ABAssetModel.MergePath("Sound/voice/", frame.SP2));
                        }
                        if (!string.IsNullOrEmpty(frame.SP3))
                        {
                            preload_list.Add(ABAssetModel.MergePath("Sound/voice/", frame.SP3));
                        }
                        if (!string.IsNullOrEmpty(frame.SP4))
                        {
                            preload_list.Add(ABAssetModel.MergePath("Sound/SE/", frame.SP4));
                        }
                    }
                }
                else if (data.mDataType == BscDataType.Cure)
                {
                    foreach (BscFrameData frame in data.mFrameDataList)
                    {
                        if (!string.IsNullOrEmpty(frame.SP1))
                        {
                            preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP1));
                        }
                        if (!string.IsNullOrEmpty(frame.SP3))
                        {
                            preload_list.Add(ABAssetModel.MergePath("Sound/SE/", frame.SP3));
                        }
                    }
                }
                else if (data.mDataType == BscDataType.FlyItem)
                {
                    foreach (BscFrameData frame in data.mFrameDataList)
                    {
                        if (!string.IsNullOrEmpty(frame.SP1))
                        {
                            preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP1));
                        }
                        if (!string.IsNullOrEmpty(frame.SP3))
                        {
                            preload_list.Add(ABAssetModel.MergePath("Sound/SE/", frame.SP3));
                        }
                    }
                }
            }
        }
    }

    public void CreatePvpEnemy()
    {
        // Spawns only the first non-null card of the PVP enemy team; the loop breaks after it. The
        // enemy is placed at a random spot and then pulled 1.5 units toward the main character, so
        // a spot 6 units away ends up 4.5 away. It becomes a mission target and is exposed as
        // PvpEnemy.
        if (this.PvPEnemyData != null)
        {
			foreach(Card card in PvPEnemyData.Characters)
			{
                if (card != null)
                {
                    GameObject EnemyCard = UnityEngine.Object.Instantiate(AssetModelObj.GetAsset(card.Info.Appearance.ModelName)) as GameObject;
                    if(EnemyCard != null)
                    {
                        CharacterMaker pCharMake= EnemyCard.AddComponent<CharacterMaker>();
                        pCharMake.InitPvPEnemy(card);

                        EnemyCard.transform.position = this.ComputerMonsterRandomPosition();
                        EnemyCard.transform.position += (this.MainPC.transform.position - EnemyCard.transform.position).normalized * 1.5F;

                        if (PauseController.Instance.IsSlowAnimation)
                        {
                            PauseController.Instance.SlowAnimation(true, 0.3f, EnemyCard);
                        }
                        CharacterAttribute pAttr = EnemyCard.GetComponent<CharacterAttribute>();
                        if (pAttr != null)
                        {
                            // Applies a restored boss state when a saved boss has the same monster
                            // ID. Damage of MaxHP minus the saved HP brings HP down to the saved
                            // value: MaxHP 1000 with a saved 400 deals 600. The record is then
                            // removed, so it applies only once.
                            if (pAttr._bBoss == 2 && this._liLoadedBoss.Count > 0)
                            {
                                for(int i=0;i!= this._liLoadedBoss.Count;i++)
                                {
                                    if(pAttr._iMonserID == this._liLoadedBoss[i]._iID)
                                    {
                                        EnemyCard.SendMessage("OnApplyDamage", pAttr.MaxHP - this._liLoadedBoss[i]._iHP);
                                        NPCAI pNpcAI = EnemyCard.GetComponent<NPCAI>();
                                        if (pNpcAI)
                                        {
                                            pNpcAI.AITime = this._liLoadedBoss[i]._iAITime;
                                            pNpcAI.SetDoneShild(this._liLoadedBoss[i].doneShild);
                                            if (this._liLoadedBoss[i].shieldData != null)
                                            {
                                                AIState shieldState = pNpcAI.GetAIState(this._liLoadedBoss[i].shieldAiStateId);
                                                if (pNpcAI.IsShield(shieldState))
                                                {
                                                    // The saved shield is added back one frame later
                                                    // through AddShield.
                                                    this.StartCoroutine(this.AddShield(pNpcAI, EnemyCard.GetComponent<NPCController>(), shieldState, pAttr, this._liLoadedBoss[i].shieldData));
                                                }
                                            }
                                        }
                                        this._liLoadedBoss.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                            this.MissionTargets.Add(EnemyCard);
                        }
                    }
                    this.PvpEnemy = EnemyCard;
                    break;
                }
            }
        }
    }

	private void AddFixedDrop(CharacterAttribute pAttr, int iDropIndex)
    {
        if (pAttr == null)
        {
            return;
        }
		// A negative index means there is no fixed drop, and the attribute is left untouched.
		if(iDropIndex<0)return;

        pAttr._DropCardIndex = iDropIndex;
    }

    public void CreateEnemy(EnemyInfo enemy, bool main_target, float attr_rate, int count, int iDropIndex, List<int> iRandomDropIndex, List<GameObject> enemy_list = null)
    {
        // Creates count copies of one enemy entry, depending on its kind: 0 monsters, 1 new scene
        // objects, 2 existing tagged scene objects, 3 a single mission point. New objects go to
        // enemy_list when one is given, and to MissionTargets when main_target is set; mission
        // points go to neither. An unknown monster ID creates nothing.
        if (!CommonData.Instance.MonsterTable.Data.ContainsKey(enemy.m_MonsterID))
        {
            return;
        }
        if (enemy.m_SceneObjType == 0)// 0 for monster, other for scene object
        {
            MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[enemy.m_MonsterID];
            for (int i = 0; i != count; i++)
            {
                GameObject MonsterObj = UnityEngine.Object.Instantiate(this.AssetModelObj.GetAsset(mon_info.m_ModelName)) as GameObject;
                if (MonsterObj != null)
                {
                    CharacterMaker pCharMake = MonsterObj.AddComponent<CharacterMaker>();
                    pCharMake.InitMonster(mon_info.m_ID, enemy.m_AI, enemy.m_Boss, main_target, this.PathFinder, this._rBoundary, attr_rate, enemy.m_Name_UIContentID);
                    // Placement uses the entry's formation and the copy number i. The object is
                    // then turned by m_Face degrees around the Y axis.
                    MonsterObj.transform.position = this.ComputerMonsterPosition(enemy, i);
                    MonsterObj.transform.Rotate(0, enemy.m_Face, 0);
                    if (enemy_list != null)
                        enemy_list.Add(MonsterObj);

                    if (PauseController.Instance.IsSlowAnimation)
                    {
                        PauseController.Instance.SlowAnimation(true, 0.3f, MonsterObj);
                    }

                    // Same saved-boss restore as CreatePvpEnemy, matched on the entry's monster
                    // ID. Each record is used up by the first boss that matches it.
                    if (enemy.m_Boss == 2 && this._liLoadedBoss.Count > 0)
                    {
                        for (int j = 0; j != this._liLoadedBoss.Count; j++)
                        {
                            if (enemy.m_MonsterID == this._liLoadedBoss[j]._iID)
                            {
                                CharacterAttribute pAttr = MonsterObj.GetComponent<CharacterAttribute>();
                                NPCAI pNpcAI = MonsterObj.GetComponent<NPCAI>();
                                if (pAttr)
                                {
                                    MonsterObj.SendMessage("OnApplyDamage", pAttr.MaxHP - this._liLoadedBoss[j]._iHP);
                                }
                                if (pNpcAI)
                                {
                                    pNpcAI.AITime = this._liLoadedBoss[j]._iAITime;
                                    pNpcAI.SetDoneShild(this._liLoadedBoss[j].doneShild);
                                    if (this._liLoadedBoss[j].shieldData != null)
                                    {
                                        AIState shieldState = pNpcAI.GetAIState(this._liLoadedBoss[j].shieldAiStateId);
                                        if (pNpcAI.IsShield(shieldState))
                                        {
                                            this.StartCoroutine(this.AddShield(pNpcAI, MonsterObj.GetComponent<NPCController>(), shieldState, pAttr, this._liLoadedBoss[j].shieldData));
                                        }
                                    }
                                }
                                this._liLoadedBoss.RemoveAt(j);
                                break;
                            }
                        }
                    }

                    // The fixed drop index is applied first, then any random drop indexes. A
                    // monster with random drops gets an HP bar and a radar marker, and
                    // _bRandomMobPoped is set.
                    CharacterAttribute Attr = MonsterObj.GetComponent<CharacterAttribute>();
                    this.AddFixedDrop(Attr, iDropIndex);
					if(Attr!=null&&iRandomDropIndex!=null&&iRandomDropIndex.Count>0)
					{
						foreach(int drop in iRandomDropIndex)
						{
							Attr._liRandomDropIndex.Add(drop);
						}
                        CharacterMaker.AttachHPBarAndRader(MonsterObj, Attr, main_target, false, true);
                        this._bRandomMobPoped = true;
					}

                    if (main_target)
                    {
                        this.MissionTargets.Add(MonsterObj);
                    }
                }
                else
                {
                    Logger.LogError("Asset " + mon_info.m_ModelName + " does NOT exist!");
                }
            }
        }
        else if (enemy.m_SceneObjType == 1)// 0 for monster, other for scene object
        {
            // Kind 1 creates count new scene objects.
            MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[enemy.m_MonsterID];
            for (int i = 0; i != count; i++)
            {
                GameObject SceneObj = UnityEngine.Object.Instantiate(this.AssetModelObj.GetAsset(mon_info.m_ModelName)) as GameObject;
                if (SceneObj != null)
                {
                    CharacterMaker pCharMake = SceneObj.AddComponent<CharacterMaker>();
                    pCharMake.InitSceneObj(mon_info.m_ID, attr_rate, main_target, false, this.PathFinder);
                    SceneObj.transform.position = this.ComputerMonsterPosition(enemy, i);
                    SceneObj.transform.Rotate(0, enemy.m_Face, 0);
                    if (enemy_list != null)
                        enemy_list.Add(SceneObj);

                    // Scene objects get a box collider sized from SceneSpecialTable by model name,
                    // so that table must contain the name. Each object is also registered as a
                    // path obstacle.
                    BoxCollider pCollider = null;
                    if (SceneObj.collider == null)
                    {
                        pCollider = SceneObj.AddComponent<BoxCollider>();
                    }
                    else
                    {
                        pCollider = SceneObj.GetComponent<BoxCollider>();
                    }
                    if (pCollider != null)
                    {
                        SceneSpecial special = CommonData.Instance.SceneSpecialTable.Data[mon_info.m_ModelName];
                        pCollider.center = new Vector3(0.0F, special.m_fOffsetY, 0.0F);
                        pCollider.size = new Vector3(special.m_fColliderX, special.m_fColliderY, special.m_fColliderZ);
                    }
                    this.PathFinder.AddObstacle(SceneObj);
                    CharacterAttribute Attr = SceneObj.GetComponent<CharacterAttribute>();
                    this.AddFixedDrop(Attr, iDropIndex);
                    if (main_target)
                    {
                        this.MissionTargets.Add(SceneObj);
                    }
                }
                else
                {
                    Logger.LogError("Asset " + mon_info.m_ModelName + " does NOT exist!");
                }
            }
        }
        else if (enemy.m_SceneObjType == 2)
        {
            MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[enemy.m_MonsterID];
            // Kind 2 wraps every object tagged "sobj" whose name equals the model name. Both count
            // and position are ignored.
            GameObject[] SceneObjs = GameObject.FindGameObjectsWithTag("sobj");
            foreach (GameObject so in SceneObjs)
            {
                if (so.name != mon_info.m_ModelName)
                {
                    continue;
                }
                CharacterMaker pCharMake = so.AddComponent<CharacterMaker>();
                pCharMake.InitSceneObj(enemy.m_MonsterID, attr_rate, main_target, false, this.PathFinder);
                if (enemy_list != null)
                    enemy_list.Add(so);
                CharacterAttribute Attr = so.GetComponent<CharacterAttribute>();
                this.AddFixedDrop(Attr, iDropIndex);
                if (main_target)
                {
                    this.MissionTargets.Add(so);
                }
            }
        }
        else if (enemy.m_SceneObjType == 3)
        {
            //mission point
            MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[enemy.m_MonsterID];
            // Kind 3 creates one mission point at formation slot 0, regardless of count.
            GameObject pMPointObj = UnityEngine.Object.Instantiate(this.AssetModelObj.GetAsset(mon_info.m_ModelName)) as GameObject;
            if (pMPointObj != null)
            {
                CharacterMaker pMPointMake = pMPointObj.AddComponent<CharacterMaker>();
                pMPointMake.InitMissionPoint(mon_info.m_ID, this.PathFinder);
                pMPointObj.transform.position = this.ComputerMonsterPosition(enemy, 0);
                pMPointObj.transform.Rotate(0, enemy.m_Face, 0);
            }
            else
            {
                Logger.LogError("Asset " + mon_info.m_ModelName + " does NOT exist!");
            }
        }
    }

    public GameObject CreateZakoEnemy(Game.LevelInfo.CommonEnemy zako_info, float attr_rate, int main_target)
    {
        // Takes a common enemy from its pool. The first inactive object is reactivated and set up
        // again; otherwise a new one is created while the pool is below its share of 12. Returns
        // null when the ID has no pool or its share is used up. A main_target of -1 makes every
        // spawn a target; any other value makes only spawns of that monster ID targets.
        MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[zako_info.m_ID];
        MonsterArt mon_art = CommonData.Instance.MonsterArtTable.Data[mon_info.m_ModelName];
        GameObject EnemyObj = null;
        if (this._pEnemyPools.ContainsKey(zako_info.m_ID))
        {
            foreach (GameObject enemy in this._pEnemyPools[zako_info.m_ID])
            {
                if (enemy.activeSelf == false)
                {
                    EnemyObj = enemy;
                    EnemyObj.SetActive(true);
                    // A reused object gets a new CharacterMaker and is sent Start again so its
                    // setup reruns. It is then placed at a random spot outside the view.
                    CharacterMaker pCharMake = EnemyObj.AddComponent<CharacterMaker>();
                    if (main_target == -1)
                    {
                        pCharMake.ResetMonster(mon_info.m_ID, zako_info.m_AI, 0, true, attr_rate);
                    }
                    else
                    {
                        pCharMake.ResetMonster(mon_info.m_ID, zako_info.m_AI, 0, mon_info.m_ID == main_target, attr_rate);
                    }
                    EnemyObj.transform.position = this.ComputerMonsterRandomPosition();
                    EnemyObj.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
                    PoolUnit pUnit = EnemyObj.GetComponent<PoolUnit>();
                    // The pool timer is set to the monster's death time and stays disabled until
                    // it is needed.
                    pUnit._Time = mon_art.m_DeadTime;
                    pUnit.enabled = false;
                    return EnemyObj;
                }
            }
            const int MaxZakoNumInBattle = 12;
            // The share is integer division over all pools: 3 pools allow 4 objects each and 5
            // pools allow 2 each. With 13 or more pools the share is 0, so nothing new is created.
            if (this._pEnemyPools[zako_info.m_ID].Count < MaxZakoNumInBattle / this._pEnemyPools.Count)
            {
                if (main_target == -1)
                {
                    EnemyObj = this._CreatePoolEnemy(mon_info.m_ModelName, mon_info.m_ID, zako_info.m_AI, 0, true, attr_rate);
                }
                else
                {
                    EnemyObj = this._CreatePoolEnemy(mon_info.m_ModelName, mon_info.m_ID, zako_info.m_AI, 0, mon_info.m_ID == main_target, attr_rate);
                }

                PoolUnit pUnit = EnemyObj.AddComponent<PoolUnit>();
                pUnit._Time = mon_art.m_DeadTime;
                pUnit.enabled = false;
                this._pEnemyPools[zako_info.m_ID].Add(EnemyObj);
            }
        }
        else
        {
            Logger.Log("[Error] Create Unknow Zaco ID!");
        }
        return EnemyObj;
    }

    private GameObject _CreatePoolEnemy(string mode_name, int monster_id, int ai_id, int boss, bool main_target, float attr_rate)
    {
        // Instantiates a non-boss monster at a random position, passing 0 as the last argument of
        // InitMonster.
        GameObject EnemyPre = UnityEngine.Object.Instantiate(this.AssetModelObj.GetAsset(mode_name)) as GameObject;
        CharacterMaker pCharMake = EnemyPre.AddComponent<CharacterMaker>();
        pCharMake.InitMonster(monster_id, ai_id, boss, main_target, this.PathFinder, this._rBoundary, attr_rate, 0);
        EnemyPre.transform.position = this.ComputerMonsterRandomPosition();
        return EnemyPre;
    }


    public GameObject CreateDropBox(bool Loaded)
    {
        // Builds one drop box holding the current round's chest drops, or all chest drops when
        // Loaded is true. Returns null when there are none. The box is scene object 2, gets a
        // small collider, takes its position from a K3_drop marker, and becomes a path obstacle.
        List<DropBoxInfo> _liDropInfo = this.GetDropBox(Loaded);
        if (_liDropInfo.Count > 0)
        {
            GameObject _pDropBox = null;
            _pDropBox = UnityEngine.Object.Instantiate(this.AssetModelObj.GetAsset("SIT_destroy_box02")) as GameObject;

            CharacterMaker pCharMake = _pDropBox.AddComponent<CharacterMaker>();
            pCharMake.InitSceneObj(2, 1.0F, false, true, this.PathFinder);

            if (_pDropBox != null)
            {
                DropBox pDropBox = _pDropBox.AddComponent<DropBox>();
                pDropBox.Init((GameObject)this._pHUDPlayerRewards.gameObject);
                foreach (DropBoxInfo info in _liDropInfo)
                {
                    pDropBox.AddDropInfo(info);
                }
                BoxCollider pCollider = _pDropBox.AddComponent<BoxCollider>();
                pCollider.center = new Vector3(0.0F, 0.05F, 0.0F);
                pCollider.size = Vector3.one * 0.1F;
                _pDropBox.transform.position = ComputerDropBoxPosition();
                this.PathFinder.AddObstacle(_pDropBox);
            }
            return _pDropBox;
        }
        return null;
    }

    private GameObject CrateDropBoxByLoadGame(ArrayList aDropInfo)
    {
        // Builds the same box as CreateDropBox, but with contents supplied by the caller, which is
        // how the older save format restores them.
        GameObject _pDropBox = null;
        _pDropBox = UnityEngine.Object.Instantiate(this.AssetModelObj.GetAsset("SIT_destroy_box02")) as GameObject;
        CharacterMaker pCharMake = _pDropBox.AddComponent<CharacterMaker>();
        pCharMake.InitSceneObj(2, 1.0F, false, true, this.PathFinder);

        DropBox pDropBox = _pDropBox.AddComponent<DropBox>();
        pDropBox.Init((GameObject)this._pHUDPlayerRewards.gameObject);
        foreach (DropBoxInfo info in aDropInfo)
        {
            pDropBox.AddDropInfo(info);
        }
        BoxCollider pCollider = _pDropBox.AddComponent<BoxCollider>();
        pCollider.center = new Vector3(0.0F, 0.05F, 0.0F);
        pCollider.size = Vector3.one * 0.1F;
        _pDropBox.transform.position = ComputerDropBoxPosition();
        this.PathFinder.AddObstacle(_pDropBox);

        return _pDropBox;
    }

    // Play Drop
    public bool AddDropIndex(int index)
    {
        // Accepts an index only while the state is below 4 (not tutorial or art test) and only
        // once. A false result means the drop was not recorded.
        if (!_liDropIndex.Contains(index) && _iState < 4)
        {
            _liDropIndex.Add(index);
            return true;
        }
        return false;
    }

    public bool AddRandomDropIndex(int index)
    {
        // Same rules as AddDropIndex, applied to random-mob drops.
        if (!_liRandomDrop.Contains(index) && _iState < 4)
        {
            _liRandomDrop.Add(index);
            return true;
        }
        return false;
    }

    public void AddChestDrop(int iDropIndex)
    {
        // Chest drops are not checked for duplicates.
        if (_iState < 4)
        {
            _liChestDrop.Add(iDropIndex);
        }
    }

    // Summon Enemy
    public void SummonEnemy(int enemy_id)
    {
        // Creates every member of an enemy group at the level's strength. None of them is a
        // target, and none has fixed or random drops.
        if (!CommonData.Instance.EnemyTable.Data.ContainsKey(enemy_id))
        {
            return;
        }
        List<EnemyInfo> AllEnemys = CommonData.Instance.EnemyTable.Data[enemy_id];
        float fMonsterRate = CommonData.Instance.LevelTable.Data[this.BattleData.LevelID].m_Strength;
        foreach (EnemyInfo enemy in AllEnemys)
        {
            this.CreateEnemy(enemy, false, fMonsterRate, enemy.m_Num, -1, null, null);
        }
    }

    // Objects
    public Vector3 FindScenePosition(string pos_name)
    {
        // Returns the named marker under the scene's K3_mon, or Vector3.zero when the scene, the
        // parent or the marker is missing.
        if (!this._pScene)
        {
            return Vector3.zero;
        }
        Transform _pParentTransform = this._pScene.transform.FindChild("K3_mon");
        if (!_pParentTransform)
        {
            return Vector3.zero;
        }
        Transform _pChildTransform = _pParentTransform.FindChild(pos_name);
        if (!_pChildTransform)
        {
            return Vector3.zero;
        }
        return _pChildTransform.position;
    }

    public Vector3 ComputerMonsterPosition(EnemyInfo enemy_info, int count)
    {
        // Finds the spawn point for copy count of an entry. When a K3_mon marker named by
        // m_PlaceID exists, form type 0 scatters enemies in a ring around it and other types lay
        // them out in a grid. Without a marker, a random spot outside the view is used. The height
        // is fixed at 0.1.
        if (!this._pScene)
        {
            return Vector3.zero;
        }

        Vector3 deltaPos = Vector3.zero;
        Transform _pMonFormationTransform = this._pScene.transform.FindChild("K3_mon");
        Transform _pChildTransform = null;
        if (_pMonFormationTransform)
        {
            _pChildTransform = _pMonFormationTransform.FindChild(enemy_info.m_PlaceID.ToString());
        }
        if (_pChildTransform)
        {
            if (enemy_info.m_FormType == 0)
            {
                float min, max;
                // The ring radii are 0.3 and the first form parameter, with the smaller one first.
                // randomPos receives them squared, so 0.3 and 1.0 are passed as 0.09 and 1.0.
                if (0.3f < enemy_info.m_FormParameters[0])
                {
                    min = 0.3f;
                    max = enemy_info.m_FormParameters[0];
                }
                else
                {
                    max = 0.3f;
                    min = enemy_info.m_FormParameters[0];
                }
                deltaPos = this.PathFinder.randomPos(_pChildTransform.position, min * min, max * max);
                deltaPos.y = 0.1F;
            }
            else
            {
                deltaPos = _pChildTransform.position;
                // Grid with the first parameter as the column count and 0.2 spacing. With 3
                // columns, copy 4 lands one column right and one row back (x +0.2, z -0.2).
                deltaPos.x += count % (int)enemy_info.m_FormParameters[0] * 0.2f;
                deltaPos.z -= count / (int)enemy_info.m_FormParameters[0] * 0.2f;
                deltaPos.y = 0.1F;
            }
        }
        else
            deltaPos = this.ComputerMonsterRandomPosition();
        return deltaPos;
    }

    private float visibleRadius
    {
        get
        {
            // Ground distance from the main character to the point where the camera's bottom-left
            // view ray meets the horizontal plane at the character's height. The ray is scaled by
            // (character y minus origin y) divided by direction y to reach that plane. The value
            // is computed once and cached, so later camera moves do not change it.
            if (_visibleRadius == -1f)
            {
                Ray cameraButtomLeftToMainChrPosRay = _pMainCamera.ViewportPointToRay(new Vector3(0, 0, 0));
                float c = MainPC.transform.position.y - cameraButtomLeftToMainChrPosRay.origin.y;
                float ratio = c / cameraButtomLeftToMainChrPosRay.direction.y;
                Vector3 pointA = cameraButtomLeftToMainChrPosRay.origin + ratio * cameraButtomLeftToMainChrPosRay.direction;
                Vector3 cameraButtomLeftToMainChrPosVec = pointA - MainPC.transform.position;
                _visibleRadius = cameraButtomLeftToMainChrPosVec.magnitude;
            }
            return _visibleRadius;
        }
    }

    public UnityEngine.Vector3 ComputerMonsterRandomPosition()
    {
        // Picks a random point in a ring around PCNotObstaclePos, from the visible radius out to
        // 1.5 to 1.8 times it, so spawns fall just outside the view. With a radius of 4 the ring
        // runs from 4 to between 6 and 7.2, and randomPos receives 16 and a value from 36 to
        // 51.84.
        float mi1 = visibleRadius;
        float ma1 = visibleRadius * (1.5f + UnityEngine.Random.value * 0.3f);
        Vector3 v = this.PathFinder.randomPos(PCNotObstaclePos, mi1 * mi1, ma1 * ma1);
        v.y = 0.1F;
        return v;
    }

	public Vector3 ComputerTrapRandomPosition()
	{
		// Picks a point within one unit of the main character, flattened to height 0.1.
		Vector3 v=MainPC.transform.position + UnityEngine.Random.insideUnitSphere;v.y=0.1F;
	    return v;
    }

    public Vector3 ComputerDropBoxPosition()
    {
        // Uses a K3_drop marker if any remain. Tutorial levels take the child named with the
        // lowest number from 0 to 9; other levels take a random child. The chosen marker is
        // destroyed so it is not handed out again. When none remain, a random spot outside the
        // view is used.
        Transform _pParentTransform = this._pScene.transform.FindChild("K3_drop");
        if (_pParentTransform && _pParentTransform.childCount > 0)
        {
            Transform _pChildTransform = null;
            if (this.IsTutorialMode)
            {
                for (int i = 0; _pChildTransform == null && i <= 9; i++)
                {
                    _pChildTransform = _pParentTransform.FindChild(i.ToString());
                }
            }
            else
            {
                _pChildTransform = _pParentTransform.GetChild(UnityEngine.Random.Range(0, _pParentTransform.childCount));
            }
            if (_pChildTransform)
            {
                Vector3 vPosition = _pChildTransform.position;
                Destroy(_pChildTransform.gameObject);
                return vPosition;
            }
        }
        return this.ComputerMonsterRandomPosition();
    }

    public Vector3 ComputerSetPosition(string name)
    {
        // Returns the named K3_mon marker, or a random spot outside the view. Unlike
        // FindScenePosition, it reads _pScene without a null check.
        Transform _pParentTransform = this._pScene.transform.FindChild("K3_mon");
        Transform _pChildTransform = null;
        if ( _pParentTransform )
        {
            _pChildTransform = _pParentTransform.FindChild(name);
            if ( _pChildTransform )
            {
                return _pChildTransform.position;
            }
        }
        return ComputerMonsterRandomPosition();
    }

    // Mission

    public void QuitFighting(bool success)
    {
		// Writes the result, the three drop lists and the money total to the cross-scene tables
		// for the next scene. It then either pauses and shows the leave page, which finishes
		// through its callback, or finishes at once. The "BattleInstance" entry must exist,
		// because its chest list count is read here.
		object temp=null;
		CrossSceneDataModel.Instance.objectTable.TryGetValue("BattleInstance", out temp);
		Game.Instance dataInstance =(Game.Instance)temp;
		int iTotalDropNum = dataInstance.ChestDropList.Count;

        CrossSceneDataModel.Instance.intTable["BattleLeavelResult"] = success ? 1 : 0;
        CrossSceneDataModel.Instance.objectTable["BattleDrop"] = this._liDropIndex;
        CrossSceneDataModel.Instance.objectTable["RandomMobDrop"] = this._liRandomDrop;
        CrossSceneDataModel.Instance.objectTable["ChestDrop"] = this._liChestDrop;
		CrossSceneDataModel.Instance.intTable["DropMoney"] = m_iDropMoney;
		
		if(Game.GameApp.Instance.CheckFlag("LeaveBattlePage"))
		{
	        PauseController.Instance.PauseGame(true);
		    GameObject obj = GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("LeaveBattlePage").gameObject;
		    obj.GetComponent<LeaveBattlePageCtrl>().init(new Action(QuitFightingFinish));
		}else{QuitFightingFinish();}
    }

    void QuitFightingFinish()
    {
        // Unloads every asset, cancels pending loads, unpauses and loads the main page.
        // _AssetModel is null afterwards, so AssetModelObj must not be used after this point.
        this._AssetModel.UnloadAllAsset(false);
        this._AssetModel = null;
        ABAssetModel.CancelAll();

        PauseController.Instance.PauseGame(false);
	    Application.LoadLevel("MainPage");
    }

    public int DropMoney()
    {
        // Rolls money between the level's minimum and maximum, both included; Random.Range with
        // int bounds excludes the upper bound, hence the +1.
        int iDropMoney = UnityEngine.Random.Range(CommonData.Instance.LevelTable.Data[this.BattleData.LevelID].m_DropMoneyMin, CommonData.Instance.LevelTable.Data[this.BattleData.LevelID].m_DropMoneyMax + 1);
        this.m_iDropMoney += iDropMoney;
        // The running total is capped at the level maximum, but the value returned is the uncapped
        // roll. With a total of 95, a cap of 100 and a roll of 12, the total becomes 100 and 12 is
        // returned.
        if (this.m_iDropMoney > CommonData.Instance.LevelTable.Data[this.BattleData.LevelID].m_TotalDropMoneyMax)
        {
            this.m_iDropMoney = CommonData.Instance.LevelTable.Data[this.BattleData.LevelID].m_TotalDropMoneyMax;
        }
        return iDropMoney;
    }

    public void MakePvpDataList(ref List<string> _liPreload)
    {
        // Adds model, texture, animation and hand-mark paths for the first PVP enemy card whose ID
        // is in CardInfoTable, then stops. CreatePvpEnemy spawns the first non-null card. Nothing
        // is added outside PVP.
        if (this.BattleInstance != null && this.BattleInstance.m_PVP)
        {		
			foreach(Card card in PvPEnemyData.Characters)
			{
                if (card != null)
                {

                    if (!CommonData.Instance.CardInfoTable.Data.ContainsKey(card.InfoID))
                    {
                        UnityEngine.Debug.Log("Load PC Failed!! CardID = " + card.InfoID);
                        continue;
                    }

                    CardInfo CardInfo = card.Info;

				    List<string> poseList = CommonData.Instance.PoseTable.GetPoseList(CardInfo.Appearance.MotionID);

                    if (!_liPreload.Contains(ABAssetModel.MergePath("Model/", CardInfo.Appearance.ModelName)))
                    {
                        _liPreload.Add(ABAssetModel.MergePath("Model/", CardInfo.Appearance.ModelName));
                    }
                    if (CommonData.Instance.MonsterArtTable.Data.ContainsKey(CardInfo.Appearance.ModelName))
                    {
                        MonsterArt mon_art = CommonData.Instance.MonsterArtTable.Data[CardInfo.Appearance.ModelName];
                        _liPreload.Add(ABAssetModel.MergePath("Texture/Model/", mon_art.m_TextureName));
                    }
                    this.PreloadAnimation(_liPreload, poseList);

                    _liPreload.Add("SFX/mark_hand");
                    
                    break;
                }
            }
        }
    }

    public void MakeAllEnemyDataList(ref List<string> loadList)
    {
        // Preloads the current round and the ten rounds after it, then the battle instance's
        // random-mob group.
        for (int i = 0; i <= 10; ++i)
        {
            MakeRoundEnemyDataList(ref loadList, i);
        }

        if (this._pBattleInstance != null && CommonData.Instance.EnemyTable.Data.ContainsKey(this._pBattleInstance.m_randomMobID))
        {
            List<EnemyInfo> ListEnemyInfo = CommonData.Instance.EnemyTable.Data[this._pBattleInstance.m_randomMobID];
            foreach (EnemyInfo enemy_info in ListEnemyInfo)
            {
                this._PreloadOneEnemy(loadList, enemy_info.m_MonsterID, enemy_info.m_AI, enemy_info.m_SceneObjType);

                if (enemy_info.m_Boss > 0)
                {
                    loadList.Add("SFX/mark_hand");
                }
                if (enemy_info.m_SceneObjType > 0)
                {
                    loadList.Add("SFX/ui_object_destroy");
                }
            }
        }
    }

    public void MakeRoundEnemyDataList(ref List<string> loadList, int iNextRoundIndex)
    {
        // Preloads the round iNextRoundIndex steps after the current one. When the current round's
        // last two digits are 03 and the offset is 2, the ID is built for round 5 of the level. A
        // round missing from RoundTable adds nothing.
        int RoundTmp = this._iRound;
        int RoundID = RoundInfo.MakeID(BattleData.LevelID, this._iRound % 100 + iNextRoundIndex);
        if (CommonData.Instance.RoundTable.Data.ContainsKey(RoundID))
        {
            RoundInfo pInfoData = CommonData.Instance.RoundTable.Data[RoundID];
            // A first mission parameter of 1 needs the mission point asset.
            if (pInfoData.m_MissionParams[0] == 1)
            {
                loadList.Add("ScenePageData/MissionPoint");
            }
            // A known trap adds its model and sound, plus those of its linked pyroblast when the
            // ID is nonzero and known.
            if (CommonData.Instance.TrapTable.Data.ContainsKey(pInfoData.m_TrapID))
            {
                TrapEntry pTrapEntry = CommonData.Instance.TrapTable.Data[pInfoData.m_TrapID];
                loadList.Add(ABAssetModel.MergePath("SFX/", pTrapEntry._sModel));
                loadList.Add(ABAssetModel.MergePath("Sound/SE", pTrapEntry._sSound));
                if (pTrapEntry._iPyroblastID != 0 && CommonData.Instance.PyroblastTable.Data.ContainsKey(pTrapEntry._iPyroblastID))
                {
                    PyroblastEntry pPyroEntry = CommonData.Instance.PyroblastTable.Data[pTrapEntry._iPyroblastID];
                    loadList.Add(ABAssetModel.MergePath("SFX/", pPyroEntry.sSFX));
                    loadList.Add(ABAssetModel.MergePath("Sound/SE", pPyroEntry.sSound));
                }
            }

            // PreloadEnemy reads _iRound, so it is pointed at the target round for the call and
            // restored afterwards. The restore runs on both paths.
            this._iRound = RoundID;
            this.PreloadEnemy(loadList);
        }
        this._iRound = RoundTmp;
    }

    /// <summary>
    /// Polls the connected controllers every second for the life of the battle. Blank names from
    /// the input system are not counted as controllers.
    /// </summary>
    private IEnumerator CheckForControllers()
    {

        while (true)
        {
            string[] tmp = Input.GetJoystickNames();
            int count = 0;
            foreach (string s in tmp)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    count++;
                }
            }
            List<string> controllers = new List<string>();
            count = 0;
            foreach (string s in tmp)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    controllers.Add(s);
                    count++;
                }
            }
            // On the first connection it loads a button mapping and shows the controller menu
            // unless GameApp.IsControllerMenuShowed is set. It also hides the on-screen joystick
            // and sets the sleep timeout to -1, Unity's never-sleep value.
            if (!this._bJoystickConnected && controllers.Count > 0)
            {
                this._bJoystickConnected = true;
                Debug.Log("Connected");

                // A name containing the given controller string selects the special mapping; any
                // other name selects the default mapping.
                bool isNVShield = false;
                foreach (string s in controllers)
                {
                    if (s.IndexOf("NVIDIA Corporation NVIDIA Controller") >= 0)
                    {
                        isNVShield = true;
                        break;
                    }
                }
                if (isNVShield)
                {
                    GameInput.LoadNvidiaShield();
                }
                else
                {
                    GameInput.LoadDefault();
                }
                if (GameApp.IsControllerMenuShowed == false)
                {
                    this.ShowControllerMenu();

                }
                if (this._pHUDJoysticCtrl != null)
                {
                    this._pHUDJoysticCtrl.ShowJoyStick(false);
                }
                Screen.sleepTimeout = -1;
            }
            else if (this._bJoystickConnected && controllers.Count == 0)
            {
                // When every controller disconnects, the on-screen joystick comes back and the
                // sleep timeout returns to -2, Unity's system-setting value.
                this._bJoystickConnected = false;
                Debug.Log("Disconnected");

                if (this._pHUDJoysticCtrl != null)
                {
                    this._pHUDJoysticCtrl.ShowJoyStick(true);
                }
                Screen.sleepTimeout = -2;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }
    #region Avatar
    //ControllerMenu
    public void ShowControllerMenu()
    {
        // Loads the two controller images through the asset model. _ShowControllerMenu builds the
        // menu when loading completes.
        controlerList = new List<string>();
        controlerList.Add("Texture/UI/controler");
        controlerList.Add("Texture/UI/controler02");

        ABAssetModel.Listener Listener = new ABAssetModel.Listener();
        Listener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(this._ShowControllerMenu);
        AssetModelObj.InceptTask(controlerList, Listener);
    }

    private void _ShowControllerMenu(int index)
    {
        // Instantiates the menu under HUD_Screen_Front, fills both images from the loaded textures
        // and pauses the game. The game resumes through _OnContinueGame. Without HUD_Screen_Front
        // nothing is shown and the game is not paused.
        GameObject HUD_Screen_Front = GameObject.Find("HUD_Screen_Front");
        if (HUD_Screen_Front != null)
        {
            GameObject Prefab = UnityEngine.Object.Instantiate(Resources.Load("UILocal/SFX/controler_texture")) as GameObject;
            if (Prefab != null)
            {

                Prefab.transform.FindChild("Plane01").GetComponent<UITexture>().mainTexture = AssetModelObj.GetAsset(controlerList[0]) as Texture ;
                Prefab.transform.FindChild("Plane02").GetComponent<UITexture>().mainTexture = AssetModelObj.GetAsset(controlerList[1]) as Texture ;
                PauseController.Instance.PauseGame(true);
                Prefab.transform.parent = HUD_Screen_Front.transform;
                Prefab.transform.localPosition = new Vector3(6.0f, 57.0f, -90.0f);
                Prefab.transform.localScale = Vector3.one;
                if (Prefab.collider != null)
                {
                    BoxCollider CL = Prefab.collider as BoxCollider;
                    // The collider covers the whole screen plus 50 on each axis.
                    CL.size = new Vector3(Screen.width + 50.0f, Screen.height + 50.0f, 1.0f);
                }

                HUDControllerMenu ControllerMenu = Prefab.GetComponent<HUDControllerMenu>();
                if (ControllerMenu != null)
                    ControllerMenu.OnPlayGame = new HUDControllerMenu.FnOnPlayGame(this._OnContinueGame);

                this.IsShowingControllerMenu = true;
            }
        }
    }

    private void _OnContinueGame()
    {
        // Marks the menu as shown for the app, so later connections skip it, and unpauses the
        // game.
        this.IsShowingControllerMenu = false;
        GameApp.IsControllerMenuShowed = true;
        PauseController.Instance.PauseGame(false);
    }
    public bool IsShowingControllerMenu
    {
        get;
        private set;
    }
    #endregion

    public void ModifyMainPlayerState(int iDeltaHP, int iDeltaSP)
    {
        // Nothing changes when the HUD is missing, not even the attribute.
        if (this._pHUDPlayerState)
        {
            CharacterAttribute Attr = this.MainPC.GetComponent<CharacterAttribute>();
            // The += inside each call changes the attribute and passes the new value on: HP 50
            // with a delta of -10 is stored and shown as 40. No clamping is done.
            this._pHUDPlayerState.MainPlayerHP(Attr.HP+=iDeltaHP, Attr.MaxHP);
            this._pHUDPlayerState.MainPlayerSP(Attr.SP+=iDeltaSP, Attr.MaxSP);
        }
    }

    public bool IsZako(int iMonsterID)
    {
        // True when the ID is among the level's common enemies, which are the same IDs that get
        // pools.
        for (int i = 0; i < CommonData.Instance.LevelTable.Data[this._pBattleData.LevelID].m_CommonEnemyList.Length; i++)
        {
            if (iMonsterID == CommonData.Instance.LevelTable.Data[this._pBattleData.LevelID].m_CommonEnemyList[i].m_ID)
            {
                return true;
            }
        }
        return false;
    }

    public static void ClearSave()
    {
        // Removes both save formats.
        UserSaves.DeleteKey("FG_SaveGame");
        UserSaves.DeleteKey("FG_SaveGame_V2");
        UserSaves.Save();
    }

    public void SaveGame()
    {
        // Serialises the battle to JSON under "FG_SaveGame_V2". It is skipped on tutorial levels
        // and until ChangeState has run, so LoadGame reads an existing save before any new write
        // replaces it.
        if (this.IsTutorialMode || !this._bLoadGameCompleted)
        {
            return;
        }

        Dictionary<string, object> mapSaveData = new Dictionary<string, object>();
        mapSaveData.Add("FG_PC_ID", Game.GameApp.Instance.SelfData.AccountID);

        this._SavePCData(ref mapSaveData);
        this._SaveFriendData(ref mapSaveData);
        mapSaveData.Add("FG_Mission_Round", this._iRound);
        mapSaveData.Add("FG_Mission_KillTarget", this._pFightingState.KillTarget);

        // Mission time is saved only in PVP.
        if (this.BattleInstance != null && this.BattleInstance.m_PVP)
        {
            mapSaveData.Add("FG_Mission_Time", this._pFightingState.m_pHUDLevelInfo.GetCurrentTime());
        }

        this._SaveBossData(ref mapSaveData);
        this._SaveChestData(ref mapSaveData);
        this._SaveDropData("FG_DBox_", ref mapSaveData);
        this._SaveDropData("FG_Random_Drop_", ref mapSaveData);
        this._SaveDropData("FG_ChestDrop_", ref mapSaveData);

        // The nested dictionaries, lists and numbers are serialised together into one JSON string.
        string jsonString = MiniJSON.Json.Serialize(mapSaveData);
        UserSaves.SetString("FG_SaveGame_V2", jsonString);
        UserSaves.Save();
    }

    public void LoadGame()
    {
        // Restores the V2 save only when it exists.
        if (UserSaves.HasKey("FG_SaveGame_V2") == false)
        {
            return;
        }
        Dictionary<string, object> mapSaveData = MiniJSON.Json.Deserialize(UserSaves.GetString("FG_SaveGame_V2")) as Dictionary<string, object>;
        Debug.Log("FG_SaveGame_V2 = " + UserSaves.GetString("FG_SaveGame_V2"));

        // The current round and the saved round, each divided by RoundInfo.MAX_ID, must give the
        // same quotient; otherwise nothing is loaded.
        if (this._iRound / RoundInfo.MAX_ID != Convert.ToInt32(mapSaveData["FG_Mission_Round"]) / RoundInfo.MAX_ID)
        {
            return;
        }

        // Party order and main stats are restored first, then the helper, round, kill target and
        // PVP time. Bosses go to _liLoadedBoss for the create methods, and the drop lists are
        // refilled together with their HUD rewards.
        this._LoadPCData(ref mapSaveData);
        this._LoadFriendData(ref mapSaveData);

        this._iRound = Convert.ToInt32(mapSaveData["FG_Mission_Round"]);
        this._pFightingState.KillTarget = Convert.ToInt32(mapSaveData["FG_Mission_KillTarget"]);

        if (this.BattleInstance.m_PVP && mapSaveData.ContainsKey("FG_Mission_Time"))
        {
            // Saved time is restored only in PVP. Otherwise SaveTime stays -1.
            this._SavedTime = Convert.ToInt32(mapSaveData["FG_Mission_Time"]);
        }

        this._LoadBossData(ref mapSaveData);
        this._LoadChestData(ref mapSaveData);
        this._LoadDropData("FG_DBox_", ref mapSaveData);
        this._LoadDropData("FG_Random_Drop_", ref mapSaveData);
        this._LoadDropData("FG_ChestDrop_", ref mapSaveData);
    }
	
    private void _LoadOldData()
	{
        // Restores the older flat-key save when "FG_SaveGame" is nonzero, key by key, and then
        // deletes both formats and the count keys. Unlike LoadGame, it can change _iPlayerIndex,
        // and it rebuilds drop boxes from their saved contents.
        if (UserSaves.GetInt("FG_SaveGame", 0) == 0)
        {
            return;
        }

        // 1. Load main PC
        int iMainPCIndex = UserSaves.GetInt("FG_PC_Index", 0);
        // Changing the main slot index hides the old main character, shows the new one and makes
        // it the camera target.
        if (iMainPCIndex != this._iPlayerIndex)
        {
            this.MainPC.SetActive(false);
            this._iPlayerIndex = iMainPCIndex;
            this.MainPC.SetActive(true);

            this._pMainCamera.GetComponent<SmoothFollow>().Target = this.MainPC.transform;
        }

        CharacterAttribute Attr = this.MainPC.GetComponent<CharacterAttribute>();
        // HP is restored as damage: MaxHP minus the saved HP. A missing key counts as 0 HP.
        int iAddDamage = Attr.MaxHP - UserSaves.GetInt("FG_PC_HP", 0);
        this.MainPC.SendMessage("OnApplyDamage", iAddDamage);

        Attr.SP = UserSaves.GetInt("FG_PC_SP", Attr.MaxSP);

        this._pFightingState.KillCount = UserSaves.GetInt("FG_PC_Kill", 0);

        this._LoadTransformData(this.MainPC, "FG_PC");

        // 3. Load DropBox
        if (UserSaves.GetInt("FG_Drop_Count", 0) > 0)
        {
            int iCount = UserSaves.GetInt("FG_Drop_Count");
            List<CardInfo> dropcards = this.GetDropCardInfo();
            for (int i = 0; i != iCount; i++)
            {
                int iDropIndex = UserSaves.GetInt("FG_Drop_" + i, -1);
                if (iDropIndex != -1)
                {
                    this._liDropIndex.Add(iDropIndex);
                    // A HUD reward is shown only for indexes inside the card list, but the index
                    // is recorded either way.
                    if (iDropIndex < dropcards.Count)
                    {
                        this._pHUDPlayerRewards.AddNewReward(dropcards[iDropIndex].Quality, false, 1, 1);
                    }
                }
            }
            dropcards.Clear();
        }

        // 4. Load Random Mob Drop
        if (UserSaves.GetInt("FG_Random_Drop_Count", 0) > 0)
        {
            int iCount = UserSaves.GetInt("FG_Random_Drop_Count");
            List<CardInfo> dropcards = this.GetRandomDropCardInfo();
            for (int i = 0; i != iCount; i++)
            {
                int iDropIndex = UserSaves.GetInt("FG_Random_Drop_" + i, -1);
                if (iDropIndex != -1)
                {
                    this._liRandomDrop.Add(iDropIndex);
                    if (iDropIndex < dropcards.Count)
                    {
                        this._pHUDPlayerRewards.AddNewReward(dropcards[iDropIndex].Quality, false, 1, 1);
                    }
                }
            }
            dropcards.Clear();
            // Any stored count above 0 marks random mobs as already spawned.
            if (iCount > 0)
            {
                this._bRandomMobPoped = true;
            }
        }

        // 5. Load Box Index
        if (UserSaves.GetInt("FG_ChestDrop_Count", 0) > 0)
        {
            int iCount = UserSaves.GetInt("FG_ChestDrop_Count");
            List<DropBoxInfo> dropcards = this.GetAllDropBoxItems();
            for (int i = 0; i != iCount; i++)
            {
                int iDropIndex = UserSaves.GetInt("FG_ChestDrop_" + i, -1);
                if (iDropIndex != -1)
                {
                    this._liChestDrop.Add(iDropIndex);
                    // Chest rewards also need card info at that position.
                    if (iDropIndex < dropcards.Count && dropcards[iDropIndex]._pCardInfo != null)
                    {
                        this._pHUDPlayerRewards.AddNewReward(dropcards[iDropIndex]._pCardInfo.Quality, false, 1, 1);
                    }
                }
            }
            dropcards.Clear();
        }

        // 6. Load Friend PC
        this._iRound = UserSaves.GetInt("FG_Mission_Round", this._iRound);
        // The helper is restored only when the current battle has one.
        this._pFightingState.KillTarget = UserSaves.GetInt("FG_Mission_KillTarget", 0);
        if (this.FriendPC != null)
        {
            CharacterAttribute FriendAttr = this.FriendPC.GetComponent<CharacterAttribute>();
            iAddDamage = FriendAttr.MaxHP - UserSaves.GetInt("FG_Friend_HP", 0);
            this.FriendPC.SendMessage("OnApplyDamage", iAddDamage);
            this._LoadTransformData(this.FriendPC, "FG_Friend");
        }

        // 7. Load Drop Box
        if (UserSaves.GetInt("FG_DBox_Count", 0) > 0)
        {
            int iDropBoxCount = UserSaves.GetInt("FG_DBox_Count");
            for (int i = 0; i != iDropBoxCount; i++)
            {
                // Each saved box lists its cards by index and card ID. Unknown card IDs are
                // skipped, and a box with no known cards is not rebuilt.
                int iDropInfoCount = UserSaves.GetInt("FG_DBox_" + i + "_CardCount", 0);
                ArrayList aDropInfo = new ArrayList();
                for (int d = 0; d < iDropInfoCount; d++)
                {
                    int index = UserSaves.GetInt("FG_DBox_" + i + "_Index_" + d, -1);
                    int card_id = UserSaves.GetInt("FG_DBox_" + i + "_CardID_" + d, -1);
                    if (CommonData.Instance.CardInfoTable.Data.ContainsKey(card_id))
                    {
                        CardInfo pCardInfo = CommonData.Instance.CardInfoTable.Data[card_id];
                        aDropInfo.Add(new DropBoxInfo(pCardInfo, index));
                    }
                }
                if (aDropInfo.Count > 0)
                {
                    GameObject _pDropBox = this.CrateDropBoxByLoadGame(aDropInfo);
                    this._LoadTransformData(_pDropBox, "FG_DBox_" + i);
                }
            }
        }

        // 8. Boss
        if (UserSaves.GetInt("FG_Boss_Count", 0) > 0)
        {
            int iBossCount = UserSaves.GetInt("FG_Boss_Count");
            for (int i = 0; i != iBossCount; i++)
            {
                int iBossID = UserSaves.GetInt("FG_Boss_" + i + "_ID", -1);
                int iBossHP = UserSaves.GetInt("FG_Boss_" + i + "_HP", -1);
                int iBossAITime = UserSaves.GetInt("FG_Boss_" + i + "_AITime", 0);
                // Only bosses with a non-negative ID and HP are queued for CreateEnemy.
                if (iBossID > -1 && iBossHP > -1)
                {
                    this._liLoadedBoss.Add(new LoadBossInfo(iBossID, iBossHP, iBossAITime));
                }
            }
        }

        // 9. Clear Old Data
        UserSaves.DeleteKey("FG_SaveGame");
        // After restoring, every old key is removed so this data is not applied twice.
        UserSaves.DeleteKey("FG_SaveGame_V2");
        UserSaves.DeleteKey("FG_Boss_Count");
        UserSaves.DeleteKey("FG_DBox_Count");
        UserSaves.DeleteKey("FG_Drop_Count");
        UserSaves.DeleteKey("FG_Random_Drop_Count");
        UserSaves.DeleteKey("FG_ChestDrop_Count");
    }

    private void _SavePCData(ref Dictionary<string, object> mapSaveData)
    {
        CharacterAttribute Attr = this.MainPC.GetComponent<CharacterAttribute>();
        Dictionary<string, object> mapPCData = new Dictionary<string, object>();

        // Saves, for each slot, the character's attribute index, or the slot number when the slot
        // is empty. Indexs has Game.Common.MaxGeneralCardNum entries and reads _Players at those
        // positions.
        int[] Indexs = new int[Game.Common.MaxGeneralCardNum];
        for (int i = 0;  i < Indexs.Length; ++i)
        {
            Indexs[i] = this._Players[i] == null ? i : this._Players[i].GetComponent<CharacterAttribute>().index;
        }
        mapPCData.Add("FG_PC_Indexs", new List<int>(Indexs));
        // The main slot, HP, SP, musou value, kill count and transform are saved next to the
        // order.
        mapPCData.Add("FG_PC_Index", this._iPlayerIndex);
        mapPCData.Add("FG_PC_HP", Attr.HP);
        mapPCData.Add("FG_PC_SP", Attr.SP);
        mapPCData.Add("FG_PC_MusoAwakeValue", this._pMusoAwakeCtrl.GetValue());
        mapPCData.Add("FG_PC_Kill", this._pFightingState.KillCount);
        this._SaveTransformData(this.MainPC, "FG_PC", ref mapPCData);
        mapSaveData.Add("PC_Data", mapPCData);
	}

    private void _LoadPCData(ref Dictionary<string, object> mapSaveData)
    {
        // Restores party order and main stats from PC_Data. Without that key, nothing is restored
        // here.
        if (mapSaveData.ContainsKey("PC_Data"))
        {
            Dictionary<string, object> mapPCData = (Dictionary<string, object>)mapSaveData["PC_Data"];
            if (mapPCData.ContainsKey("FG_PC_Indexs"))
            {
                List<object> listIndex = (List<object>)mapPCData["FG_PC_Indexs"];
                int[] Indexs = new int[listIndex.Count];
                for (int i = 0; i < Indexs.Length; i++)
                {
                    Indexs[i] = Convert.ToInt32(listIndex[i]);
                }

                if (this._pHUDPlayerState)
                {
                    this._pHUDPlayerState.Setup(Indexs);
                }

                // The slots are copied first because the loop below overwrites _Players while it
                // still needs the old positions.
                GameObject[] _ExTemp = new GameObject[this._Players.Length];
                for (int i = 0; i < _ExTemp.Length; ++i)
                {
                    _ExTemp[i] = this._Players[i];
                }

                this.MainPC.SetActive(false);

                // Each saved value is treated as a slot in the order before reordering. Saved
                // values [2,0,1,3] put the old slot 2 first.
                for (int i = 0; i < Indexs.Length; ++i)
                {
                    this._Players[i] = _ExTemp[Indexs[i]];
                }
                this.MainPC.SetActive(true);
                this._pMainCamera.GetComponent<SmoothFollow>().Target = this.MainPC.transform;
            }
			
            CharacterAttribute Attr = this.MainPC.GetComponent<CharacterAttribute>();

            // HP is restored as damage of MaxHP minus the saved HP.
            int iAddDamage = Attr.MaxHP - Convert.ToInt32(mapPCData["FG_PC_HP"]);
            this.MainPC.SendMessage("OnApplyDamage", iAddDamage);

            // SP is clamped to 0 to MaxSP.
            Attr.SP = Mathf.Clamp(Convert.ToInt32(mapPCData["FG_PC_SP"]), 0, Attr.MaxSP);

            this._pFightingState.KillCount = Convert.ToInt32(mapPCData["FG_PC_Kill"]);

            this._LoadTransformData(this.MainPC, "FG_PC", ref mapPCData);

            if (mapPCData.ContainsKey("FG_PC_MusoAwakeValue"))
            {
                this._pMusoAwakeCtrl.SetValue(Convert.ToInt32(mapPCData["FG_PC_MusoAwakeValue"]));
            }
        }
    }

    private void _SaveFriendData(ref Dictionary<string, object> mapSaveData)
    {
        // Saves the helper's HP and transform, only when a helper exists.
        if (this.FriendPC != null)
        {
            Dictionary<string, object> mapFriendData = new Dictionary<string, object>();

            mapFriendData.Add("FG_Friend_HP", this.FriendPC.GetComponent<CharacterAttribute>().HP);
            this._SaveTransformData(this.FriendPC, "FG_Friend", ref mapFriendData);
            mapSaveData.Add("Friend_Data", mapFriendData);
        }
    }

    private void _LoadFriendData(ref Dictionary<string, object> mapSaveData)
    {
        // Restores only when a helper exists now and also in the save.
        if (this.FriendPC != null)
        {
            if (mapSaveData.ContainsKey("Friend_Data"))
            {
                Dictionary<string, object> mapFriendData = (Dictionary<string, object>)mapSaveData["Friend_Data"];

                CharacterAttribute Attr = this.FriendPC.GetComponent<CharacterAttribute>();
                int iAddDamage = Attr.MaxHP - Convert.ToInt32(mapFriendData["FG_Friend_HP"]);
                this.FriendPC.SendMessage("OnApplyDamage", iAddDamage);

                this._LoadTransformData(this.FriendPC, "FG_Friend", ref mapFriendData);
            }
        }
    }

    private void _SaveBossData(ref Dictionary<string, object> mapSaveData)
    {
        // Saves every living object tagged "enemy" with boss flag 2, under FG_Boss_0, FG_Boss_1
        // and so on with no gaps. _LoadBossData relies on this when it reads keys 0 to Count-1.
        GameObject[] Enemys = GameObject.FindGameObjectsWithTag("enemy");
        int iBossIndex = 0;
        Dictionary<string, object> mapBossData = new Dictionary<string, object>();
        foreach (GameObject L_Enemy in Enemys)
        {
            CharacterAttribute pAttr = L_Enemy.GetComponent<CharacterAttribute>();
            if (pAttr && pAttr._bBoss == 2 && pAttr.HP > 0)
            {
                this._SaveBossDetialData(pAttr, "FG_Boss_" + iBossIndex, ref mapBossData);
                iBossIndex++;
            }
        }
        mapSaveData.Add("FG_Boss_Data", mapBossData);
    }

    private void _SaveChestData(ref Dictionary<string, object> mapSaveData)
    {
        // Saves only the transform of the first DropBox found. Its contents are not saved; on load
        // they are rebuilt from the battle instance.
        DropBox[] Boxs = FindObjectsOfType(typeof(DropBox)) as DropBox[];
        Dictionary<string, object> mapChestData = new Dictionary<string, object>();
        if (Boxs.Length > 0)
        {
            this._SaveTransformData(Boxs[0].gameObject, "FG_DBox", ref mapChestData);
        }
        mapSaveData.Add("DropBoxData", mapChestData);
    }

    private void _LoadChestData(ref Dictionary<string, object> mapSaveData)
    {
        if (mapSaveData.ContainsKey("DropBoxData"))
        {
            Dictionary<string, object> mapChestData = (Dictionary<string, object>)mapSaveData["DropBoxData"];

            // A saved position means a box existed. It is rebuilt with every chest drop (Loaded
            // true) and moved to the saved transform.
            if (mapChestData.ContainsKey("FG_DBox_PosX"))
            {
                GameObject _pDropBox = this.CreateDropBox(true);
                if (_pDropBox != null)
                {
                    this._LoadTransformData(_pDropBox, "FG_DBox", ref mapChestData);
                }
            }
        }
    }

    private void _LoadBossData(ref Dictionary<string, object> mapSaveData)
    {
        if (mapSaveData.ContainsKey("FG_Boss_Data"))
        {
            Dictionary<string, object> mapBossData = (Dictionary<string, object>)mapSaveData["FG_Boss_Data"];
            // Reads keys FG_Boss_0 up to FG_Boss_(Count-1), matching the numbering used by
            // _SaveBossData.
            for (int i = 0; i < mapBossData.Count; i++)
            {
                this._LoadBossDetialData("FG_Boss_" + i, ref mapBossData);
            }
        }
    }

    private void _SaveBossDetialData(CharacterAttribute attr, string key, ref Dictionary<string, object> mapSaveData)
    {
        // ID and HP are always written. AITime and DoneShild need an NPCAI, and the shield keys
        // need a current shield.
        Dictionary<string, object> mapBossDetail = new Dictionary<string, object>();
        mapBossDetail.Add("ID", attr._iMonserID);
        mapBossDetail.Add("HP", attr.HP);

        NPCAI npc = attr.GetComponent<NPCAI>();
        if (npc != null)
        {
            mapBossDetail.Add("AITime", npc.AITime);
            mapBossDetail.Add("DoneShild", npc.GetDoneShild());
        }

        if (attr.shield != null)
        {
            mapBossDetail.Add("ShieldAiStateId", attr.shield.AiStateId);
            mapBossDetail.Add("ShieldData", attr.shield.GetShieldData());
        }

        mapSaveData.Add(key, mapBossDetail);
    }

    private void _LoadBossDetialData(string key, ref Dictionary<string, object> mapSaveData)
    {
        if (mapSaveData.ContainsKey(key))
        {
            Dictionary<string, object> mapBossDetail = (Dictionary<string, object>)mapSaveData[key];
            // Builds a LoadBossInfo for the create methods. The shield fields are filled only when
            // present, and entries with a negative ID or HP are dropped.
            int iBossID = Convert.ToInt32(mapBossDetail["ID"]);
            int iBossHP = Convert.ToInt32(mapBossDetail["HP"]);
            int iBossAITime = Convert.ToInt32(mapBossDetail["AITime"]);
            LoadBossInfo bossInfo = new LoadBossInfo(iBossID, iBossHP, iBossAITime);

            if (mapBossDetail.ContainsKey("DoneShild"))
            {
                bossInfo.doneShild = mapBossDetail["DoneShild"] as List<object>;
            }

            if (mapBossDetail.ContainsKey("ShieldAiStateId"))
            {
                bossInfo.shieldAiStateId = Convert.ToInt32(mapBossDetail["ShieldAiStateId"]);
            }

            if (mapBossDetail.ContainsKey("ShieldData"))
            {
                bossInfo.shieldData = mapBossDetail["ShieldData"] as Dictionary<string, object>;
            }


            if (iBossID > -1 && iBossHP > -1)
            {
                this._liLoadedBoss.Add(bossInfo);
            }
        }
    }

    private void _SaveDropData(string key, ref Dictionary<string, object> mapSaveData)
    {
        // Each list becomes a map from key plus position to drop index, for example FG_DBox_0 and
        // FG_DBox_1. An empty list still writes an empty map. Any key other than the three known
        // ones writes nothing.
        switch (key)
        {
            case "FG_Random_Drop_":
                Dictionary<string, object> mapRandomDrop = new Dictionary<string, object>();
                for (int i = 0; i != this._liRandomDrop.Count; i++)
                {
                    mapRandomDrop.Add(key + i, this._liRandomDrop[i]);
                }
                mapSaveData.Add(key, mapRandomDrop);
                break;
            case "FG_ChestDrop_":
                Dictionary<string, object> mapChestDrop = new Dictionary<string, object>();
                for (int i = 0; i != this._liChestDrop.Count; i++)
                {
                    mapChestDrop.Add(key + i, this._liChestDrop[i]);
                }
                mapSaveData.Add(key, mapChestDrop);
                break;
            case "FG_DBox_":
                Dictionary<string, object> mapDropBox = new Dictionary<string, object>();
                for (int i = 0; i != this._liDropIndex.Count; i++)
                {
                    mapDropBox.Add(key + i, this._liDropIndex[i]);
                }
                mapSaveData.Add(key, mapDropBox);
                break;
        }
    }

    private void _LoadDropData(string key, ref Dictionary<string, object> mapSaveData)
    {
        // Reads entries key+0 to key+(Count-1) back into the matching list and shows a HUD reward
        // for each index inside the card list. Entries of -1 are skipped.
        if (mapSaveData.ContainsKey(key))
        {
            switch (key)
            {
                case "FG_Random_Drop_":
                    List<CardInfo> randomcards = this.GetRandomDropCardInfo();
                    Dictionary<string, object> mapRandomDrop = (Dictionary<string, object>)mapSaveData[key];
                    for (int i = 0; i < mapRandomDrop.Count; i++)
                    {
                        int iRandom = Convert.ToInt32(mapRandomDrop[key + i]);
                        if (iRandom != -1)
                        {
                            this._liRandomDrop.Add(iRandom);
                            if (iRandom < randomcards.Count)
                            {
                                this._pHUDPlayerRewards.AddNewReward(randomcards[iRandom].Quality, false, 1, 1);
                            }
                        }
                    }

                    // A non-empty random-drop map marks random mobs as already spawned.
                    if (mapRandomDrop.Count > 0)
                    {
                        this._bRandomMobPoped = true;
                    }
                    break;
                case "FG_ChestDrop_":
                    List<DropBoxInfo> chestcards = this.GetAllDropBoxItems();
                    Dictionary<string, object> mapChestDrop = (Dictionary<string, object>)mapSaveData[key];
                    for (int i = 0; i < mapChestDrop.Count; i++)
                    {
                        int iChest = Convert.ToInt32(mapChestDrop[key + i]);
                        if (iChest != -1)
                        {
                            this._liChestDrop.Add(iChest);
                            if (iChest < chestcards.Count && chestcards[iChest]._pCardInfo != null)
                            {
                                this._pHUDPlayerRewards.AddNewReward(chestcards[iChest]._pCardInfo.Quality, false, 1, 1);
                            }
                        }
                    }
                    break;
                case "FG_DBox_":
                    List<CardInfo> dropcards = this.GetDropCardInfo();
                    Dictionary<string, object> mapDropBox = (Dictionary<string, object>)mapSaveData[key];
                    for (int i = 0; i < mapDropBox.Count; i++)
                    {
                        int iDBox = Convert.ToInt32(mapDropBox[key + i]);
                        if (iDBox != -1)
                        {
                            this._liDropIndex.Add(iDBox);
                            if (iDBox < dropcards.Count)
                            {
                                this._pHUDPlayerRewards.AddNewReward(dropcards[iDBox].Quality, false, 1, 1);
                            }
                        }
                    }
                    break;
            }

        }
    }

    private void _SaveTransformData(GameObject go, string key, ref Dictionary<string, object> mapSaveData)
    {
        // Stores the position and the forward vector as six numbers, under key_PosX through
        // key_FaceZ.
        mapSaveData.Add(key + "_PosX", go.transform.position.x);
        mapSaveData.Add(key + "_PosY", go.transform.position.y);
        mapSaveData.Add(key + "_PosZ", go.transform.position.z);
        mapSaveData.Add(key + "_FaceX", go.transform.forward.x);
        mapSaveData.Add(key + "_FaceY", go.transform.forward.y);
        mapSaveData.Add(key + "_FaceZ", go.transform.forward.z);
    }

    private void _LoadTransformData(GameObject go, string key, ref Dictionary<string, object> mapSaveData)
    {
        // Convert.ToSingle accepts whatever numeric type the JSON parser produced for each value.
        go.transform.position = new Vector3(
            Convert.ToSingle(mapSaveData[key + "_PosX"]),
            Convert.ToSingle(mapSaveData[key + "_PosY"]),
            Convert.ToSingle(mapSaveData[key + "_PosZ"]));

        go.transform.forward = new Vector3(
            Convert.ToSingle(mapSaveData[key + "_FaceX"]),
            Convert.ToSingle(mapSaveData[key + "_FaceY"]),
            Convert.ToSingle(mapSaveData[key + "_FaceZ"]));
    }

    private void _LoadTransformData(GameObject go, string key)
    {
        // Legacy version of the transform reader. Missing keys default to the origin at height
        // 0.1, with a zero forward vector.
        go.transform.position = new Vector3(
            UserSaves.GetFloat(key + "_PosX", 0.0F),
            UserSaves.GetFloat(key + "_PosY", 0.1F),
            UserSaves.GetFloat(key + "_PosZ", 0.0F));
        go.transform.forward = new Vector3(
            UserSaves.GetFloat(key + "_FaceX", 0.0F),
            UserSaves.GetFloat(key + "_FaceY", 0.0F),
            UserSaves.GetFloat(key + "_FaceZ", 0.0F));
    }

    public int GetNextPCIndex()
    {
		// Returns the next filled party slot after the main one, wrapping within 0 to 2. With main
		// slot 1 and slot 2 empty it returns 0. When only the main slot is filled it returns the
		// main slot. At least one of slots 0 to 2 must be filled, or the loop never ends.
		int curIndex= _iPlayerIndex;
		while(true)
		{
			if((curIndex=curIndex+1)>=3)
			{
				curIndex=0;
			}
			if(_Players[curIndex] != null)
			{
				break;
			}
		}
        return curIndex;
    }

    IEnumerator AddShield(NPCAI ai, NPCController ctrl, AIState state, CharacterAttribute attr, Dictionary<string, object> shieldData)
    {
        // Waits one frame, then adds the shield and writes its saved progress. The shield is
        // therefore applied after the frame in which the boss was created.
        yield return null;
        ai.AddShield(ctrl, state);
        attr.shield.SetShieldData(shieldData);
    }
    public void EnabledGamePad(bool enabled)
    {
        // Blocks or unblocks the HUD gamepad and the main character's controller together.
        this._pHUDGamePad.block = !enabled;
        MainPC.GetComponent<CharController>().block = !enabled;
    }

	public static ABFMainController Instance
	{
		get
		{
			// Looks the controller up by the "main_control" tag on first use and caches it.
			// Unity's null check is true for a destroyed object, so the next scene's controller is
			// looked up again.
			if(_Instance==null)
			{
				GameObject tag=GameObject.FindGameObjectWithTag("main_control");
				if(tag!=null)
				{
					_Instance = tag.GetComponent<ABFMainController>();
				}
			}
			return _Instance;
		}
	}
	
	// Drop Box
	public class DropBoxInfo
	{
		/// <summary>
		/// Card shown by a drop box, and its position in the source drop list; the position is -1
		/// when unset.
		/// </summary>
		public CardInfo _pCardInfo=null;
		public int _iIndex = -1;
		public DropBoxInfo(CardInfo card_info, int index)
		{
			this._pCardInfo = card_info;
			this._iIndex = index;
		}
		~DropBoxInfo()
		{
			this._pCardInfo = null;
		}
	}

	public class LoadBossInfo
	{
		/// <summary>
		/// Saved boss state waiting for the matching boss to be created. doneShild, shieldAiStateId
		/// and shieldData keep their defaults when the save did not contain them.
		/// </summary>
		public int _iID;
		public int _iHP;
		public int _iAITime;
		public List<object> doneShild;
		public int shieldAiStateId;
		public Dictionary<string, object> shieldData;
		public LoadBossInfo(int id, int hp, int ai_time)
		{
			this._iID = id;
			this._iHP = hp;
			this._iAITime = ai_time;
		}
	}
}
