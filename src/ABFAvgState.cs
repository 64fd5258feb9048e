/*
 * Plays a scripted dialogue sequence for the current round before play resumes, and routes HUD
 * gamepad buttons to the main character. When enabled, it looks up the round's dialogue entry,
 * resets its progress and starts an asset preload through a listener that Awake wired to its
 * callbacks. When the preload completes, it hides the input HUD, spawns the round's dialogue-only
 * enemies into _vTargets, pauses enemy AI and input, and shows the first message. Each attack or
 * skill press then advances one message, and a pause press schedules the remaining messages in
 * quick succession. After the last message, _AVGCompleted restores the HUD, AI, input and camera,
 * then hands control back through ChangeState.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

public class ABFAvgState : MonoBehaviour, IHUDControllerActor
{
    private ABFMainController m_pMainController;
    private SmoothFollow m_pCameraController;

    /// <summary>
    /// Dialogue entry for the current round, chosen in OnEnable; its message list and _iScript
    /// together drive every step of the sequence.
    /// </summary>
    AVGEntry m_pAVGInfo = null;

    public HUDAVG _pHUDAVG;
    HUDGamepadButton _pHudGamePad = null;

    /// <summary>
    /// Index of the message currently shown; it runs from 0 up to the message count, and reaching
    /// the count ends the sequence.
    /// </summary>
    int _iScript = 0;

    GameObject _pJoystic;
    GameObject _pGamePad;
    GameObject _pOption;

    /// <summary>
    /// Stays null until the preload completes, and Update uses it as the signal that input may
    /// advance the dialogue.
    /// </summary>
    GameObject _pAVGHero = null;
    /// <summary>
    /// Spawned dialogue characters grouped by monster ID; message fields use these IDs to choose
    /// the speaker, camera target and characters to delete.
    /// </summary>
    Dictionary<int, List<GameObject>> _vTargets = new Dictionary<int, List<GameObject>>();

    #region HUDControllerActor

    void IHUDControllerActor.OnHCButton1()
    {
		CharController charController_1 = m_pMainController.MainPC.GetComponent<CharController>();
		charController_1.DoAttack();
    }

    void IHUDControllerActor.OnHCButton2()
    {
		CharController charController_2 = m_pMainController.MainPC.GetComponent<CharController>();
		charController_2.DoDorge();
    }

    void IHUDControllerActor.OnHCButton3()
    {
		CharController charController_3 = m_pMainController.MainPC.GetComponent<CharController>();
		charController_3.DoSkill();
    }

    void IHUDControllerActor.OnHCButton4()
    {
        CharController charController_4 = m_pMainController.MainPC.GetComponent<CharController>();
        // Awakening is triggered on the controller only when the character accepts the action.
        if(!charController_4.DoMusoAwake())
        {
            return;
        }
        m_pMainController._pMusoAwakeCtrl.MusoAwake();
    }

    void IHUDControllerActor.OnHCButton5()
    {
		// Switching to slot 1 happens only if the controller allows it and the current character
		// successfully leaves the stage.
		if(m_pMainController.CanChangePlayer(1))
		{
	        CharController charController_5 = m_pMainController.MainPC.GetComponent<CharController>();
	        if (charController_5.DoOutStage())
	        {
	            m_pMainController.ChangePlayer(false, 1);
	        }
		}
    }

    void IHUDControllerActor.OnHCButton6()
    {
        if (m_pMainController.CanChangePlayer(2))
        {
            CharController charController_6 = m_pMainController.MainPC.GetComponent<CharController>();
            if (charController_6.DoOutStage())
            {
                m_pMainController.ChangePlayer(false, 2);
            }
        }
    }
    #endregion

    void Awake()
    {
		m_pMainController = GetComponent<ABFMainController>();

		GameObject camera_obj = GameObject.FindGameObjectWithTag("MainCamera");
		if(camera_obj) m_pCameraController = camera_obj.GetComponent<SmoothFollow>();

        GameObject hud_obj = GameObject.Find("HUD_AVG");
        if(hud_obj) _pHUDAVG = hud_obj.GetComponent<HUDAVG>();

		_pJoystic = GameObject.Find("HUD_Joystick");
		_pGamePad = GameObject.Find("HUD_GamePadButton");
		_pOption = GameObject.Find("HUD_LevelOption");

        // The callbacks are assigned once here, and every later OnEnable passes the same listener
        // to the load task.
        m_kLoadListener.onLoadError = _onPreloadError;
        m_kLoadListener.onLoadComplete = _onPreloadComplete;

    }

    void OnDestroy()
    {
        // Cancels any NextScript calls that SkipScript has scheduled but not yet run.
        CancelInvoke();
        MRelease.ClearAllObjectPoint(this);
    }

    List<string> _liPreload = new List<string>();
    ABAssetModel.Listener m_kLoadListener = new ABAssetModel.Listener();
    void _onPreloadError(int index, string error)
    {
        // The index refers to the position in _liPreload, so the warning names the asset that
        // failed.
        Debug.LogWarning(string.Format("Loading State Preload Error: {0}, {1}", _liPreload[index], error));
    }

    void _onPreloadComplete(int index)
    {
        _SetInputHUD(false);

        _pAVGHero = m_pMainController.MainPC;

        // The round table supplies the enemy group, and the level table supplies the strength that
        // is passed to every enemy spawned here.
        int iEnemyGroup = CommonData.Instance.RoundTable.Data[m_pMainController.Round].m_EnemyGroupID;
        if (CommonData.Instance.EnemyTable.Data.ContainsKey(iEnemyGroup))
        {
            List<Game.EnemyInfo> tInfos = CommonData.Instance.EnemyTable.Data[iEnemyGroup];
			float enemyStrenth = CommonData.Instance.LevelTable.Data[m_pMainController.BattleData.LevelID].m_Strength;
            foreach (Game.EnemyInfo tInfo in tInfos)
            {
                // Only entries with m_ForceAppearing equal to 2 are spawned for the dialogue.
                if (tInfo.m_ForceAppearing != 2)
                    continue;

                List<GameObject> liEnemy = new List<GameObject>();
                // CreateEnemy fills liEnemy with the spawned objects, up to m_Num of them for this
                // entry.
                m_pMainController.CreateEnemy(tInfo, false, enemyStrenth, tInfo.m_Num, -1, null, liEnemy);

                // Several entries can share a monster ID, so their objects are merged into one
                // list under that ID.
                if (_vTargets.ContainsKey(tInfo.m_MonsterID))
                {
                    _vTargets[tInfo.m_MonsterID].AddRange(liEnemy);
                }
                else
                {
                    _vTargets.Add(tInfo.m_MonsterID, liEnemy);
                }
            }
        }

        // _SetPauseGame always pauses input, even when it resumes the AI.
        _SetPauseGame(true);

        _ShowScript();


    }
	private Game.CardInfo GetHeroCardInfo()
	{
		// The player's card is the first card in the creation list at the index given by the
		// player's BornType.
		List<List<int>> creatCardsData = CommonData.Instance.GameSettings.GetCreatPlayerCards ();
		int cardID =  creatCardsData[Game.GameApp.Instance.SelfData.BornType][0];
		return CommonData.Instance.CardInfoTable.Data [cardID];
    }

    void OnEnable()
    {
        int iAVGID = CommonData.Instance.RoundTable.Data[m_pMainController.Round].m_AVG;

        m_pAVGInfo = CommonData.Instance.AVGTable.Data[iAVGID];

        _iScript = 0;
        _pAVGHero = null;

        // The gamepad's actor is pointed back at this component on every enable, so button presses
        // reach the OnHCButton handlers.
        if (_pHudGamePad == null)
        {
            GameObject obj = GameObject.Find("HUD_GamePadButton");
            if(obj)
            {
                _pHudGamePad = obj.GetComponent<HUDGamepadButton>();
                _pHudGamePad._HUDControllerActor = this;
            }
        }
        else
        {
            _pHudGamePad._HUDControllerActor = this;
        }

        _vTargets.Clear();

        _liPreload.Clear();

        { // player
			List<List<int>> creatCardsData = CommonData.Instance.GameSettings.GetCreatPlayerCards ();
			int cardID =  creatCardsData[Game.GameApp.Instance.SelfData.BornType][0];

			Game.CardInfo inf = CommonData.Instance.CardInfoTable.Data [cardID];

			List<string> liPose = CommonData.Instance.PoseTable.GetPoseList(inf.Appearance.MotionID);

            // Queues the player's model, effects, hit-mark effect and figure texture, then adds
            // the animations for the card's poses.
            _liPreload.Add(ABAssetModel.MergePath("Model/", inf.Appearance.ModelName));
			_liPreload.Add(ABAssetModel.MergePath("SFX/", inf.Appearance.WeaponSfx));
			_liPreload.Add(ABAssetModel.MergePath("SFX/", inf.Appearance.DragSfx));
			_liPreload.Add(ABAssetModel.MergePath("SFX/", inf.Appearance.SkillDragSfx));
			
            _liPreload.Add("SFX/AtkMark");

            _liPreload.Add(ABAssetModel.MergePath("Texture/Figure/", inf.Appearance.BodyName));
            
            m_pMainController.PreloadAnimation(_liPreload, liPose);
            
        }

        m_pMainController.PreloadEnemy(_liPreload);

        // The load task reports back through _onPreloadComplete or _onPreloadError.
        m_pMainController.RecordLoadedAsset(_liPreload);
        m_pMainController.AssetModelObj.InceptTask(_liPreload, m_kLoadListener);
     }

    void _ShowScript()
    {
        // Running past the last message ends the sequence instead of indexing out of range.
        if (_iScript >= m_pAVGInfo.m_liAVGMsgs.Count)
        {
            _AVGCompleted();
            return;
        }

        AVGEntry.AVGMsgInfo tInfo = m_pAVGInfo.m_liAVGMsgs[_iScript];

        // The speaker is chosen in this order: a spawned character by monster ID, a negative ID
        // for the training teacher icon, and any other value for the player's head icon. Only the
        // player's lines replace <$pc> with the player's name.
        if (_vTargets.ContainsKey(tInfo.m_iTalkCharacter))
        {
            // The speaker's icon comes from the first object spawned for that monster ID.
            string strIcon = _vTargets[tInfo.m_iTalkCharacter][0].GetComponent<CharacterAttribute>()._sIcon;
            string strMsg = CommonData.Instance.AVGTextTable.GetString(tInfo.m_iAVGMsgID);
            _pHUDAVG.ShowAVG(strIcon, strMsg);
        }
        else if(tInfo.m_iTalkCharacter < 0)
        {
            string iconname = CommonData.Instance.GameSettings.GetTrainingTeacherIconName(Game.GameApp.Instance.PlayerTrainingDataKey);
            string strMsg = CommonData.Instance.AVGTextTable.GetString(tInfo.m_iAVGMsgID);
            _pHUDAVG.ShowAVG(iconname, strMsg);
            
        }
        else
        {
			List<List<int>> creatCardsData = CommonData.Instance.GameSettings.GetCreatPlayerCards ();
			int cardID =  creatCardsData[Game.GameApp.Instance.SelfData.BornType][0];

			Game.CardInfo inf = CommonData.Instance.CardInfoTable.Data [cardID];
			
            string strIcon = inf.Appearance.HeadIcon;
            string strMsg = CommonData.Instance.AVGTextTable.GetString(tInfo.m_iAVGMsgID);
            strMsg = strMsg.Replace("<$pc>", Game.GameApp.Instance.SelfData.Name);
            _pHUDAVG.ShowAVG(strIcon, strMsg);
            
        }

        // Camera work 1 and 3 call FocusOn with true and false respectively, and 2 calls
        // DirectFocusOn. A look target of 0 means the hero, 1 to 3 means the treasure box, and any
        // other value is a monster ID in _vTargets; an unknown ID leaves the camera unchanged.
        if (tInfo.m_iCameraWork == 1)
        {
            int iTarget = m_pAVGInfo.m_liAVGMsgs[_iScript].m_iLookTarget;
            if (iTarget == 0)
            {
                m_pCameraController.FocusOn(_pAVGHero.transform, true);
            }
            else if (iTarget > 0 && iTarget < 4)
            {
                _CameraFindTreasureBox(tInfo.m_iCameraWork);
            }
            else if (_vTargets.ContainsKey(iTarget))
            {
                m_pCameraController.FocusOn(_vTargets[iTarget][0].transform, true);
            }
        }
        else if (tInfo.m_iCameraWork == 2)
        {
            int iTarget = m_pAVGInfo.m_liAVGMsgs[_iScript].m_iLookTarget;
            if (iTarget == 0)
            {
                m_pCameraController.DirectFocusOn(_pAVGHero.transform);
            }
            else if (iTarget > 0 && iTarget < 4)
            {
                _CameraFindTreasureBox(tInfo.m_iCameraWork);
            }
            else if (_vTargets.ContainsKey(iTarget))
            {
                m_pCameraController.DirectFocusOn(_vTargets[iTarget][0].transform);
            }
        }
        else if (tInfo.m_iCameraWork == 3)
        {
            int iTarget = m_pAVGInfo.m_liAVGMsgs[_iScript].m_iLookTarget;
            if (iTarget == 0)
            {
                m_pCameraController.FocusOn(_pAVGHero.transform, false);
            }
            else if (iTarget > 0 && iTarget < 4)
            {
                _CameraFindTreasureBox(tInfo.m_iCameraWork);
            }
            else if (_vTargets.ContainsKey(iTarget))
            {
                m_pCameraController.FocusOn(_vTargets[iTarget][0].transform, false);
            }
        }
    }

    void Update()
    {
        // Input is ignored until the preload has completed and the scene is set up.
        if (_pAVGHero == null)
            return;

        if (Input.GetButtonDown(GameInput.Attack) || Input.GetButtonDown(GameInput.MainSkill) || Input.GetButtonDown(GameInput.GroupSkill))
        {
            NextScript();
        }

        if (Input.GetButtonDown(GameInput.Pause))
        {
            SkipScript();
        }
    }

    void NextScript()
    {
        if (!this.enabled)
            return;

        AVGEntry.AVGMsgInfo tInfo = m_pAVGInfo.m_liAVGMsgs[_iScript];

        // A delete value of 1 removes every spawned character, a value above 1 removes that
        // monster ID only, and 0 removes nothing.
        if (tInfo.m_iDelTarget == 1)
        {
            // Objects are destroyed while the keys are enumerated, and the dictionary is cleared
            // afterwards, because changing it during the loop would throw.
            foreach (int monster_id in _vTargets.Keys)
            {
                _DeleteAVGCharacter(monster_id);
            }
            _vTargets.Clear();
        }
        else if (tInfo.m_iDelTarget > 1)
        {
            if (_DeleteAVGCharacter(tInfo.m_iDelTarget))
            {
                _vTargets.Remove(tInfo.m_iDelTarget);
            }
        }

        _iScript++;
        _ShowScript();
    }

    void SkipScript()
    {
        if (!this.enabled)
            return;

        // Schedules one NextScript for each remaining message, 0.2 seconds apart. For example,
        // with _iScript at 2 and five messages, calls run at 0, 0.2 and 0.4 seconds, and the third
        // one reaches index 5 and completes the sequence.
        for (int i = _iScript; i != m_pAVGInfo.m_liAVGMsgs.Count; ++i)
        {
            Invoke("NextScript", (i - _iScript) * .2f);
        }
    }

    void _AVGCompleted()
    {
        _pAVGHero = null;
        _iScript = 0;
        _vTargets.Clear();

        _SetInputHUD(true);

        // This resumes the enemy AI, but _SetPauseGame also pauses input, so input is released on
        // the next line.
        _SetPauseGame(false);

        _pHUDAVG.HideAVG();

        PauseController.Instance.PauseInput(false);

        m_pMainController.MainPC.SetActive(true);

        // The camera is pointed back at the main character, because the dialogue may have left it
        // on another target.
        m_pCameraController.Target = m_pMainController.MainPC.transform;
        m_pCameraController.DirectFocusOn(m_pMainController.MainPC.transform);

        m_pMainController.ChangeState();
    }

    void _SetInputHUD(bool active)
    {
        if (_pJoystic)
        {
            // Stop is called on the tagged joystick's JoystickUI before the joystick HUD is shown
            // or hidden.
            GameObject joystickObj = GameObject.FindGameObjectWithTag("joystick");
            if (joystickObj)
            {
                joystickObj.GetComponent<JoystickUI>().Stop();
            }

            _pJoystic.SetActive(active);
        }

        if (_pGamePad) _pGamePad.SetActive(active);
        if (_pOption) _pOption.SetActive(active);
    }

    void _SetPauseGame(bool pause)
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("enemy");
        foreach (GameObject obj in objs)
        {
            // Every object tagged enemy must carry an NPCAI component.
            obj.GetComponent<NPCAI>().SetPause(pause);
        }

        PauseController.Instance.PauseInput(true);
    }

    bool _DeleteAVGCharacter(int monster_id)
    {
        // Only the objects are destroyed; the caller removes the dictionary entry when the result
        // is true.
        if (_vTargets.ContainsKey(monster_id))
        {
            List<GameObject> liCharactor = _vTargets[monster_id];
            for (int i = 0; i != liCharactor.Count; ++i)
            {
                Destroy(liCharactor[i]);
            }

            return true;
        }
        return false;
    }

    void _CameraFindTreasureBox(int camera_work)
    {
        GameObject[] arrObj = GameObject.FindGameObjectsWithTag("sobj");

        GameObject box = null;

        foreach (GameObject obj in arrObj)
        {
            // The first tagged scene object whose name contains this text is used; if none
            // matches, the camera is not moved.
            if (obj.name.IndexOf("SIT_destroy_box") != -1)
            {
                box = obj;
                break;
            }
        }

        if (box)
        {
            if (camera_work == 1)
            {
                m_pCameraController.FocusOn(box.transform, true);
            }
            else if (camera_work == 2)
            {
                m_pCameraController.DirectFocusOn(box.transform);
            }
            else if (camera_work == 3)
            {
                m_pCameraController.FocusOn(box.transform, false);
            }
        }
    }

}
