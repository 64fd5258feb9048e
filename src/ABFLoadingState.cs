/*
 * Drives the battle loading screen in two asset phases, then hands control back to the main
 * controller. Awake builds the loading page UI and hides the joystick. Start waits for cached
 * table data; resolves the level, scene, round and fog settings; fills two path lists; and starts
 * loading _liNonCatchReload. When that finishes, _onPreloadComplete loads _liPreload, with its
 * progress driving the slider. Three seconds after that load completes, CreateFightSceneItems
 * spawns the scene, characters and HUD and sets _bCompleted. Update then polls until procedural
 * materials are ready and the page has been clicked, which ends the state.
 */
using UnityEngine;
using System.Collections;
using Game;
using System.Collections.Generic;

public partial class ABFLoadingState : MonoBehaviour
{
	public ABFLoadingState ()
	{
	}

	/// <summary>
	/// Setting this to true calls FightingPrepareOK every time, so callers guard against setting it
	/// twice. CheckMaterialLoaded only sets it when it is still false.
	/// </summary>
	public bool BIsLoadingFinish
		{
		get
		{
						return _bIsLoadingFinish;
		}
		set
		{
			_bIsLoadingFinish = value;
			if (_bIsLoadingFinish)
			{
				FightingPrepareOK();
			}

		}
		}

	/// <summary>
	/// True only after CreateFightSceneItems has built the scene and characters.
	/// </summary>
	public bool IsLoadSceneCompleted { 
		get {
						return _bCompleted;
				}
	}

	/// <summary>
	/// Listener for the first load phase (_liNonCatchReload). The second phase uses a fresh
	/// listener built in _onPreloadComplete.
	/// </summary>
	ABAssetModel.Listener _pLoadingListener = new ABAssetModel.Listener();
    /// <summary>
    /// Placeholder scene name. Start always replaces it from the level table or the editor setting
    /// before anything is loaded.
    /// </summary>
    string _sSceneName = "k3_scene_001.prefab";
    /// <summary>
    /// Assets loaded before the progress-tracked phase: the scene, some sounds, and character
    /// models not already in _liPreload. They are unloaded with UnloadAsset at the end of
    /// CreateFightSceneItems.
    /// </summary>
    List<string> _liNonCatchReload = new List<string>(); 
    List<string> _liPreload = new List<string>();
    private ABFMainController _pMainController;
    private ABFTestMode _pTestMode;
    private GameObject _goJoystic;
    private JoystickUI _pJoystic;
    private bool _bNonCatchLoading = false;
    private bool _bCompleted = false;
	private UISlider loadingSlider;
	private UILabel continuLabel;
	/// <summary>
	/// Counts progress callbacks from the second phase. _onPreloadProgress divides it by the number
	/// of distinct non-empty preload paths.
	/// </summary>
	private int preloadCount;

    #region characters info list

    private bool _bIsLoadingFinish = false;

	/// <summary>
	/// Only becomes true from a click made after loading has finished (see OnLoadingPageClick).
	/// Update needs it before leaving the state.
	/// </summary>
	private bool _IsLoadingPageClick = false;

	GameSound loadingSound;

    /// <summary>
    /// modelNames and makers are filled in the same order in CreateFightSceneItems, so index i in
    /// one matches index i in the other in _ResetPCsTexture.
    /// </summary>
    private List<string> modelNames = null;
    private List<CharacterMaker> makers = null;

    #endregion

    private void Awake()
    {
        // Starts table loading only when it has not happened yet. Start later polls
        // CachedDataLoaded before using any cached data.
        if (!CommonData.Instance.ResourceDataLoaded)
        {
            CommonData.Instance.OnLoadTableFinish = _OnLoadTableFinish;
            CommonData.Instance.OnLoadTableError = _OnLoadTableError;
            CommonData.Instance.LoadDataFromResource();
            CommonData.Instance.LoadDataFromCache();
        }

        _goJoystic = GameObject.Find("HUD_Joystick");
        _pJoystic = _goJoystic.GetComponentInChildren<JoystickUI>();
        if (_pJoystic != null)
        {
            _pJoystic.gameObject.SetActive(false);
        }

		_pMainController = GetComponent<ABFMainController>();
		_pTestMode = GetComponent<ABFTestMode>();

		_pLoadingListener.onLoadError = _onPreloadError;
		_pLoadingListener.onLoadComplete = _onPreloadComplete;

		GameObject loadingpage = GameObject.Find("LoadingPage");
		KeyBindEmpty loadingPagekeybind = loadingpage.AddComponent<KeyBindEmpty>();
		loadingPagekeybind.Initialize(loadingpage, KeyCode.Escape);

		// WidgetsCollector slots are read by position: 1 is the slider, 2 the thumb pivot, 3 the
		// title, 4 the description, 5 the continue label. Reordering the collector breaks these
		// lookups.
		GameObject loadingslider = loadingpage.GetComponent<WidgetsCollector>().collects[1] as GameObject;
		GameObject pivottran = loadingpage.GetComponent<WidgetsCollector>().collects[2] as GameObject;

		UILabel title = (loadingpage.GetComponent<WidgetsCollector>().collects[3] as GameObject).GetComponent<UILabel>();
		UILabel description = (loadingpage.GetComponent<WidgetsCollector>().collects[4] as GameObject).GetComponent<UILabel>();
		continuLabel = (loadingpage.GetComponent<WidgetsCollector>().collects[5] as GameObject).GetComponent<UILabel>();

		loadingSlider = loadingslider.GetComponent<UISlider>();

		LevelInfo levelinfo = CommonData.Instance.LevelTable.Data[_pMainController.BattleData.LevelID];
		title.text = MainUIGeneral.FormatString(levelinfo.Name);
		description.text = MainUIGeneral.FormatString(levelinfo.m_DescriptionID);

		continuLabel.text = MainUIGeneral.FormatString(5002115);
		// Any existing TweenAlpha is destroyed and a new one added, so the label always gets this
		// 0.5 s ping-pong fade to alpha 0.3.
		TweenAlpha til = continuLabel.gameObject.GetComponent<TweenAlpha>();
		if(til != null)
		{
			Destroy(til);
		}
		til = continuLabel.gameObject.AddComponent<TweenAlpha>();
		til.style = UITweener.Style.PingPong;
		til.duration = 0.5f;
		til.to = 0.3f;
		til.Reset();
		til.Play(true);

		MainUIGeneral.AddUIButtonMessage(loadingpage, this.gameObject, "OnLoadingPageClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(loadingpage);
		
		// The continue label stays hidden until FightingPrepareOK shows it once loading has
		// finished.
		NGUITools.SetActive(continuLabel.gameObject, false);

		loadingSlider.sliderValue = 0f;

		UISliderThumbExtra thumb = pivottran.AddComponent<UISliderThumbExtra>();
		thumb.Initialize(loadingSlider, new Vector2(1.0f, 0.0f), default(Vector2));
	}

    private void OnDestroy()
    {
        _liPreload.Clear();
		MRelease.ClearAllObjectPoint(this);
    }

    private void _OnLoadTableFinish()
    {

    }
	
    private void _OnLoadTableError()
    {

    }
	
    private IEnumerator Start()
    {
        while (!CommonData.Instance.CachedDataLoaded)
        {
            yield return new WaitForSeconds(0.2f);
        }
        if ((bool)_goJoystic)
        {
            _goJoystic.SetActive(false);
        }

        // A player with no card groups gets new level-1 cards with the same InfoIDs in every
        // non-null character and equipment slot. If CreateCard fails, _CreateNewCard returns null
        // and that slot becomes empty.
        if (Game.GameApp.Instance.SelfData.CardGroupList.Count == 0)
        {
            for (int i = 0; i != _pMainController.BattleData.Characters.Length; ++i)
            {
                if (_pMainController.BattleData.Characters[i] != null)
                {
                    _pMainController.BattleData.Characters[i] = _CreateNewCard(_pMainController.BattleData.Characters[i].InfoID);
                }
            }

            for (int i = 0; i != _pMainController.BattleData.Equipments.Length; ++i)
            {
                if (_pMainController.BattleData.Equipments[i] != null)
                {
                    _pMainController.BattleData.Equipments[i] = _CreateNewCard(_pMainController.BattleData.Equipments[i].InfoID);
                }
            }
        }

        // An unknown LevelID falls back to the first level the dictionary enumerates. The loop
        // breaks after one entry, and SetLevelID stores that level's ID.
        if (!CommonData.Instance.LevelTable.Data.ContainsKey(_pMainController.BattleData.LevelID))
        {
            foreach (LevelInfo level_info in CommonData.Instance.LevelTable.Data.Values)
            {
                _pMainController.SetLevelID(level_info.m_ID);
                if (_pTestMode.UseEditorSetting)
                {
                    _sSceneName = string.IsNullOrEmpty(_pTestMode.edSceneFileName) ? level_info.m_SceneFile : _pTestMode.edSceneFileName;
                }
                else
                {
                    _sSceneName = level_info.m_SceneFile;
                }
                break;
            }
        }
        else
        {
            LevelInfo info = CommonData.Instance.LevelTable.Data[_pMainController.BattleData.LevelID];
            _sSceneName = _pTestMode.UseEditorSetting && !string.IsNullOrEmpty(_pTestMode.edSceneFileName) ? _pTestMode.edSceneFileName : info.m_SceneFile;
        }

        // With editor settings the round comes from edRound; otherwise the battle always starts at
        // round 1 of the level.
        if (_pTestMode.UseEditorSetting)
        {
            _pMainController.Round = RoundInfo.MakeID(_pMainController.BattleData.LevelID, _pTestMode.edRound);
        }
        else
        {
            _pMainController.Round = RoundInfo.MakeID(_pMainController.BattleData.LevelID, 1);
        }

        // The dark mask is switched off in art test mode, for daytime scenes, and for scenes with
        // no render entry. It stays on only for non-daytime scenes with a render entry.
        if (_pTestMode.UseEditorSetting && _pTestMode.edArtTest)
        {
            GameObject dark_mask = GameObject.Find("Dark Mask");
            if (dark_mask)
            {
                dark_mask.SetActive(false);
            }
        }
        else if (CommonData.Instance.ScenerenderTable.Data.ContainsKey(_sSceneName))
        {
            SceneRenderEntry renderSetting = CommonData.Instance.ScenerenderTable.Data[_sSceneName];
            _pMainController.SceneDayTime = renderSetting._iDayOrNight;
            _pMainController.SceneCondition = renderSetting._iCondition;
            _pMainController.SceneLocation = renderSetting._iLocation;
            // Fog is enabled for any _iFog above zero; 0 or a negative value turns it off.
            RenderSettings.fog = renderSetting._iFog > 0;
            RenderSettings.fogColor = renderSetting._cFogColor;
            RenderSettings.fogMode = (FogMode)renderSetting._iFogMode;
            RenderSettings.fogDensity = renderSetting._fFogDensity;
            RenderSettings.fogStartDistance = renderSetting._fFogStart;
            RenderSettings.fogEndDistance = renderSetting._fFogEnd;
            RenderSettings.ambientLight = renderSetting._cAmbientLight;
            if (renderSetting._iDayOrNight == (int)InfoDefine.DayAndNight.DayTime)
            {
                GameObject dark_mask = GameObject.Find("Dark Mask");
                if (dark_mask)
                {
                    dark_mask.SetActive(false);
                }
            }
        }
        else
        {
            GameObject dark_mask = GameObject.Find("Dark Mask");
            if (dark_mask)
            {
                dark_mask.SetActive(false);
            }
        }
        
        _liPreload.Clear();

#region pvp data
        // PvP data is added before any other preload path, so it heads the list.
        if (_pMainController.BattleInstance != null && _pMainController.BattleInstance.m_PVP)
        {
            _pMainController.MakePvpDataList(ref _liPreload);
        }
 #endregion
        // The scene prefab path is "Scene/" plus the file name. For example, a file named
        // "x.prefab" loads from "Scene/x.prefab" in the first phase.
        _liNonCatchReload.Add("Scene/" + _sSceneName);
        _liPreload.Add(@"SFX/block");
        _liPreload.Add(@"SFX/break_money");
        _liPreload.Add(@"Sound/SE/def02");
        _liPreload.Add(@"Sound/UI/UI_getcard");
        _liPreload.Add(@"Sound/UI/UI_ponpon");
        _liPreload.Add(@"Sound/UI/UI_Cash");
        _liNonCatchReload.Add(@"Sound/SE/surface_horse_01");
        _liNonCatchReload.Add(MainUIGeneral.SoundQuest);
		
        _liPreload.Add(@"Sound/bgm/bgm_lose");
        _liPreload.Add(@"Sound/bgm/bgm_win");
        _liPreload.Add(@"Sound/SE/battlewill_store");
        _liPreload.Add(@"Sound/SE/battlewill_in");
        _pMainController.PreloadDropBox(_liPreload);
        _pMainController.MakeAllEnemyDataList(ref _liPreload);

        // Must run after the level and characters are settled, since it reads
        // BattleData.Characters to add model, texture, SFX and animation paths.
        _PreloadPC();

        _bNonCatchLoading = true;
		preloadCount = 0;

		loadingSlider.sliderValue = 0f;

		yield return new WaitForSeconds(0.2f);

        // Starts the first phase. Its completion callback, _onPreloadComplete, starts the second
        // phase.
        _pMainController.AssetModelObj.InceptTask(_liNonCatchReload, _pLoadingListener);
    }


    // 删除不适合的内容。
    private void delHUD_AVG()
    {
        // 一个level一个AVG。
        LevelInfo levelInfo = CommonData.Instance.LevelTable.FindLevelInfo(_pMainController.BattleData.LevelID);
        bool allRoundIsZero = true;
        foreach (RoundInfo roundInfo in levelInfo.m_Rounds)
        {
            if (roundInfo.m_AVG != (int)RoundInfo.RoundHUDAVG.BLANK)
            {
                allRoundIsZero = false;
                break;
            }
        }
        if (allRoundIsZero)
        {
            GameObject.Destroy(_pMainController._pAvgState._pHUDAVG.gameObject);
        }
    }
	/// <summary>
	/// Returns false while any procedural material on a scene renderer is still processing.
	/// Otherwise it flips BIsLoadingFinish once, triggering FightingPrepareOK, and returns true. It
	/// relies on _pMainController.Scene, which is only set by InitScene in CreateFightSceneItems.
	/// </summary>
	private bool CheckMaterialLoaded()
	{
		Renderer[] rs = _pMainController.Scene.GetComponentsInChildren<Renderer>();
		foreach(Renderer _renderer in rs)
		{
			if(_renderer.sharedMaterials == null)
			{
				continue;
			}
			
			foreach(Material _material in _renderer.sharedMaterials)
			{
				ProceduralMaterial pm = _material as ProceduralMaterial;
				if(pm != null && pm.isProcessing)
				{
					return false;
				}
			}
			
		}
		
		if(!BIsLoadingFinish)
		{
			BIsLoadingFinish = true;
		}
		
		return true;
	}
    void Update()
    {
		// The conditions are ordered on purpose. _bCompleted guarantees the scene exists before
		// CheckMaterialLoaded runs. The click check comes last, so CheckMaterialLoaded can set
		// BIsLoadingFinish before any click is accepted.
		if(_bCompleted && Time.timeSinceLevelLoad > 3.0f && CheckMaterialLoaded() && _IsLoadingPageClick)
		{
            _ResetPCsTexture();
            _pJoystic.gameObject.SetActive(true);
            delHUD_AVG();
            if (BeCoverManager.Instance)
            {
                BeCoverManager.Instance.register(_pMainController.MainPC.GetComponent<BeCoverDisplay>());
                BeCoverManager.Instance.turnOn();
            }
            _pMainController.ChangeState();
			// Disabling the component stops Update, so this block, including _ResetPCsTexture
			// which nulls its lists, runs only once.
			enabled = false;
		}
		
    }

	private void OnLoadingPageClick(GameObject go)
	{
		// Clicks before loading has finished are ignored, so an early tap cannot end the state
		// once loading completes.
		if(!_bIsLoadingFinish)
		{
			return;
		}
		
		_IsLoadingPageClick = true;
	}
    private void _onPreloadError(int index, string error)
    {
        Debug.LogWarning(string.Format("Loading State Preload Error: {0}, {1}", _liPreload[index], error));
    }

    private void _onPreloadComplete(int index)
    {
        if (_bNonCatchLoading)
        {
            _bNonCatchLoading = false;
        }

		// Second phase: errors, progress and completion go to separate handlers. Completion leads
		// to CreateFightSceneItems.
		ABAssetModel.Listener pListener = new ABAssetModel.Listener();
		pListener.onLoadError = _onPreloadError;
		pListener.onLoadProgress = _onPreloadProgress;
		pListener.onLoadComplete = _onPreloadFightinObjsComplete;
		
		StartCoroutine (_pMainController.AssetModelObj.IEInceptTask (_liPreload, pListener));

		// Loops the horse sound during the second phase. CreateFightSceneItems stops it.
		loadingSound = GameSoundManager.Instance.PlayUISE("surface_horse_01", true);
    }
	
	private void _onPreloadProgress(int index, float progress)
	{
		preloadCount++;

		// Duplicate and empty paths are dropped from the divisor. For example, ["a","a","b",""]
		// gives a count of 2, so the first callback sets the slider to 1/2 = 0.5.
		HashSet<string> preloadMap = new HashSet<string>(_liPreload);
		preloadMap.Remove(string.Empty);

		float sprogress = (float)preloadCount / (float)(preloadMap.Count);

		loadingSlider.sliderValue = sprogress;
	}

    private void _onPreloadFightinObjsComplete(int index)
    {
        // Scene building is delayed by 3 seconds after the second phase completes.
        Invoke("CreateFightSceneItems", 3.0f);
    }
	    
	
    private void CreateFightSceneItems()
    {
		if(loadingSound != null)
		{
			loadingSound.Stop();
			loadingSound = null;
		}

        GameObject scene;
        // Art test mode instantiates the editor's prefab instead of the loaded scene asset. If a
        // level name is set, it loads that level additively, and the prefab is then deactivated
        // below.
        if (_pTestMode.UseEditorSetting && _pTestMode.edArtTest && _pTestMode.edArtBuildingScene != null)
        {
            scene = Instantiate(_pTestMode.edArtBuildingScene) as GameObject;
            if (_pTestMode.sSceneName != string.Empty)
            {
                Application.LoadLevelAdditive(_pTestMode.sSceneName);
            }
        }
        else
        {
            scene = Instantiate(_pMainController.AssetModelObj.GetAsset(_sSceneName)) as GameObject;
            scene.name = _sSceneName;
        }

        scene.tag = "scene";
        _pMainController.InitScene(scene);

        if (_pTestMode.UseEditorSetting && _pTestMode.edArtTest && _pTestMode.sSceneName != string.Empty)
        {
            scene.SetActive(false);
        }

        GameObject pathFinderObj = GameObject.FindGameObjectWithTag(@"PathFinder");
        if (pathFinderObj)
        {
            _pMainController.PathFinder = pathFinderObj.GetComponent<PathFinder>();
        }
        
        // Test or editor settings override the level and any character or equipment slot whose
        // card ID is above zero. This happens after preloading, using the editor card IDs.
        if (_pTestMode.UseEditorSetting || _pTestMode.TestMode)
        {
            _pMainController.BattleData.LevelID = _pTestMode.edLevelID;
            for (int i = 0; i != (int)PlayerControlMgr.Actors.ACTOR_COUNT; ++i)
            {
                if (_pTestMode.edCharacterCard[i] > 0)
                {
                    _pMainController.BattleData.Characters[i] = MainUIGeneral.GenerateDefaultCard(_pTestMode.edCharacterCard[i]);
                }
                if (_pTestMode.edEquipCard[i] > 0)
                {
                    _pMainController.BattleData.Equipments[i] = MainUIGeneral.GenerateDefaultCard(_pTestMode.edEquipCard[i]);
                }
            }
        }

        // The level's m_PCStartPos is converted to text and used as the name of a position in the
        // scene.
        string startPos = CommonData.Instance.LevelTable.Data[_pMainController.BattleData.LevelID].m_PCStartPos.ToString();

        Vector3 playerPos = _pMainController.FindScenePosition(startPos);

        // The height is kept at 0.1 or above; for example, (3, -2, 5) becomes (3, 0.1, 5).
        if (playerPos.y < 0.1f)
        {
            playerPos = new Vector3(playerPos.x, 0.1f, playerPos.z);
        }


        modelNames = new List<string>();
        makers = new List<CharacterMaker>();

        // Slots are walked from ACTOR_BACKUP_02 down to 0, and empty slots are skipped. Lower
        // slots get player control and the joystick. ACTOR_BACKUP_02 is set up as the friend,
        // using the friend damage rate.
        for (int i = (int)PlayerControlMgr.Actors.ACTOR_BACKUP_02; i != -1; --i)
        {
            if (_pMainController.BattleData.Characters[i] == null)
                continue;

            CardInfo pCardInfo = _pMainController.BattleData.Characters[i].Info;

            // When a card lacks appearance data, the card info from the player's CardAlbum, looked
            // up by card ID, is used and stored back on the battle card.
            if (pCardInfo.Appearance == null)
            {
                pCardInfo = Game.GameApp.Instance.SelfData.CardAlbum[_pMainController.BattleData.Characters[i].ID].Info;
                _pMainController.BattleData.Characters[i].Info = pCardInfo;
            }


			GameObject objModel = Instantiate(_pMainController.AssetModelObj.GetAsset(pCardInfo.Appearance.ModelName))as GameObject;
            objModel.name = pCardInfo.Appearance.ModelName;
            CharacterMaker maker = objModel.AddComponent<CharacterMaker>();

            if (i < (int)PlayerControlMgr.Actors.ACTOR_BACKUP_02)
            {
                maker.InitPC(_pMainController.BattleData, i, _pMainController.PathFinder, _pMainController.Boundary);
                objModel.GetComponent<CharController>().SetJoystic(_pJoystic);
            }
            else
            {
                maker.InitFriendPC(_pMainController.BattleData, i, _pMainController.PathFinder, _pMainController.Boundary, _pMainController._fFriendDamageRate);
            }

            modelNames.Add(pCardInfo.Appearance.ModelName);
            makers.Add(maker);

            objModel.transform.position = playerPos;
            _pMainController.SetPlayer(i, objModel);

            // This condition does not depend on i, so with a friend helper every spawned character
            // gets the buff effect.
            if (_pMainController.FriendPC && _pMainController.BattleData.helperInfo.IsFriend)
            {
                AddPatnerSFX(objModel);
            }

            // Only the main character stays active and is followed by the camera. ACTOR_BACKUP_02
            // stays active, moved 0.3 units along its forward direction. All other slots are
            // deactivated.
            if (i == (int)PlayerControlMgr.Actors.ACTOR_MAINPC)
            {
                objModel.SetActive(true);

                GameObject Cam = GameObject.FindGameObjectWithTag(@"MainCamera");
                CharAnimation charanimation = objModel.GetComponent<CharAnimation>();
                if(charanimation != null)
                {
                    Cam.GetComponent<SmoothFollow>().Target = charanimation.APControl;
                }
                else
                {
                    Cam.GetComponent<SmoothFollow>().Target = objModel.transform;
                }
            }
            else if (i == (int)PlayerControlMgr.Actors.ACTOR_BACKUP_02)
            {
                objModel.transform.position += objModel.transform.forward * 0.3f;
            }
            else
            {
                objModel.SetActive(false);
            }
        }

        _pMainController.startUpdatePCNotObstaclePos(playerPos);

        HUDPlayerState pc_state = null;
        GameObject PlayerStats = GameObject.Find("HUD_PlayerStats");
        if (PlayerStats)
        {
            pc_state = PlayerStats.GetComponent<HUDPlayerState>();
        }

        if (pc_state)
        {
            // HUD slots 1 and 2 are hidden, with the ENEMY_NPC camp passed, when their character
            // slots are empty.
            pc_state.ShowMainPlayer(true, ABAssetModel.MergePath ("Texture/HUDIcon/", _pMainController.BattleData.Characters[0].Info.Appearance.HUDHeadIcon), _pMainController.BattleData.Characters[0].Info.Camp);
			
            if (_pMainController.BattleData.Characters[1] != null)
            {
                pc_state.ShowPlayer1(true, ABAssetModel.MergePath ("Texture/HUDIcon/", _pMainController.BattleData.Characters[1].Info.Appearance.HUDHeadIcon), _pMainController.BattleData.Characters[1].Info.Camp);
            }
            else
            {
                pc_state.ShowPlayer1(false, string.Empty, (int)CharacterInfo.ECamp.ENEMY_NPC);
            }
			
            if (_pMainController.BattleData.Characters[2] != null)
            {
                pc_state.ShowPlayer2(true, ABAssetModel.MergePath ("Texture/HUDIcon/", _pMainController.BattleData.Characters[2].Info.Appearance.HUDHeadIcon), _pMainController.BattleData.Characters[2].Info.Camp);
            }
            else
            {
                pc_state.ShowPlayer2(false, string.Empty, (int)CharacterInfo.ECamp.ENEMY_NPC);
            }
        }
        if (_goJoystic)
        {
            _goJoystic.SetActive(true);
        }

        // The first-phase assets are released once the scene and models have been instantiated
        // from them.
        _pMainController.AssetModelObj.UnloadAsset(_liNonCatchReload, true);

        _bCompleted = true;

    }
	/// <summary>
	/// Runs once loading finishes. It hides the slider and shows the continue label, nulling both
	/// references so they are not touched again. It then plays the quest sound loaded in the first
	/// phase.
	/// </summary>
	private void FightingPrepareOK()
	{
		if(loadingSlider != null)
		{
			NGUITools.SetActive(loadingSlider.gameObject, false);
			loadingSlider = null;
		}
		
		if(continuLabel != null)
		{
			NGUITools.SetActive(continuLabel.gameObject, true);
			continuLabel = null;
		}
		
		GameSoundManager.Instance.PlayUISE(_pMainController.AssetModelObj.GetAsset(MainUIGeneral.SoundQuest) as AudioClip, false);

	}
    /// <summary>
    /// For each character with a known InfoID, adds the model to the first phase unless _liPreload
    /// already has it. Texture, SFX, HUD icon and animation paths go to the second phase. Unknown
    /// IDs are logged and skipped.
    /// </summary>
    private void _PreloadPC()
    {
        for (int i = 0; i != _pMainController.BattleData.Characters.Length; ++i)
        {
            if (_pMainController.BattleData.Characters[i] == null)
            {
                continue;
            }

            int id = _pMainController.BattleData.Characters[i].InfoID;
            if (!CommonData.Instance.CardInfoTable.Data.ContainsKey(id))
            {
                Debug.Log("Load PC Failed!! CardID = " + id.ToString());
                continue;
            }

            CardInfo info = CommonData.Instance.CardInfoTable.Data[id];
            List<string> poses = CommonData.Instance.PoseTable.GetPoseList(info.Appearance.MotionID);

            if (!_liPreload.Contains(ABAssetModel.MergePath ("Model/", info.Appearance.ModelName)))
            {
                _liNonCatchReload.Add(ABAssetModel.MergePath ("Model/", info.Appearance.ModelName));
            }
            if (CommonData.Instance.MonsterArtTable.Data.ContainsKey(info.Appearance.ModelName))
            {
                MonsterArt monster_art = CommonData.Instance.MonsterArtTable.Data[info.Appearance.ModelName];
                _liPreload.Add(ABAssetModel.MergePath ("Texture/Model/", monster_art.m_TextureName)); 
            }
            _liPreload.Add(ABAssetModel.MergePath ("SFX/", info.Appearance.WeaponSfx));
            _liPreload.Add(ABAssetModel.MergePath ("SFX/", info.Appearance.DragSfx));
            _liPreload.Add(ABAssetModel.MergePath ("SFX/", info.Appearance.SkillDragSfx));
            _liPreload.Add(ABAssetModel.MergePath ("Texture/HUDIcon/", info.Appearance.HUDHeadIcon));

            _pMainController.PreloadAnimation(_liPreload, poses);
        }

        // SFX/buff01 is preloaded here because AddPatnerSFX fetches it with GetAsset when a friend
        // helper is present.
        if (_pMainController != null && _pMainController.BattleData.helperInfo.IsFriend)
        {
            _liPreload.Add("SFX/buff01");
        }

        _liPreload.Add(@"Sound/SE/K3_supercombo");
        _liPreload.Add(@"SFX/sfx_skill_star");
        _liPreload.Add(@"Sound/SE/battlemind");
        _liPreload.Add(@"SFX/sfx_muso_awake");
        _liPreload.Add(@"SFX/sfx_energy_ball01");
        _liPreload.Add(@"SFX/sfx_energy_ball02");
        _liPreload.Add(@"SFX/sfx_energy_ball03");
    }

    /// <summary>
    /// Builds a level-1 card with a new GUID card ID, zero experience and the first two skill
    /// levels at 0. It registers the card in SelfData as its own one-card group. It returns null,
    /// registering nothing, if CreateCard fails.
    /// </summary>
    private Card _CreateNewCard(int card_id)
    {
        CreateCardInfo card_info = new CreateCardInfo();
        int experience = 0;
        bool valuable = false;
        bool newGot = false;
        card_info.CardID = System.Guid.NewGuid().ToString();
        card_info.InfoID = card_id;
        card_info.Level = 1;
        experience = 0;
        valuable = false;
        newGot = false;
        
        Card new_card = CommonData.Instance.CardInfoTable.CreateCard(card_info);
        if (new_card != null)
        {
            new_card.Exp = experience;
            new_card.SkillLevelList[0] = 0;
            new_card.SkillLevelList[1] = 0;
            new_card.Valuable = valuable;
            new_card.NewGot = newGot;

            List<string> group = new List<string>();
            group.Add(new_card.ID);
            Game.GameApp.Instance.SelfData.CardGroupList.Add(group);
            
            Game.GameApp.Instance.SelfData.AddCard(new_card);
        }

        return new_card;
    }

    private void AddPatnerSFX(GameObject pc)
    {
        if (pc == null)
        {
            return;
        }
        // If the buff prefab was not loaded, nothing is attached.
        GameObject sfx_prefab = _pMainController.AssetModelObj.GetAsset("SFX/buff01") as GameObject;
        if (sfx_prefab)
        {
            GameObject sfx_buff = Instantiate(sfx_prefab) as GameObject;
            AttachBonePosition attach = sfx_buff.GetComponent<AttachBonePosition>();
            if (attach)
            {
                attach.Target = pc;
                attach.Attach();
                attach.ResetRotation();
            }
            else
            {
                // Without AttachBonePosition, the effect is matched to the character's position
                // and facing, then parented to its CharAnimation APControl.
                sfx_buff.transform.position = pc.transform.position;
                sfx_buff.transform.forward = pc.transform.forward;
                sfx_buff.transform.parent = pc.GetComponent<CharAnimation>().APControl;
            }
            sfx_buff.AddComponent<PartnerBuffController>().Init(_pMainController);
        }
    }
    /// <summary>
    /// Walks the parallel lists and skips makers that are missing or destroyed. Both lists are
    /// nulled afterwards, so a second call would fail on modelNames.Count.
    /// </summary>
    private void _ResetPCsTexture()
    {
        for (int i = 0; i < modelNames.Count; i++ )
        {
            if(i < makers.Count && makers[i])
            {
                makers[i].ResetCharacterTexture(modelNames[i]);
            }
        }
        modelNames.Clear();
        makers.Clear();
        modelNames = null;
        makers = null;
    }
}
