/*
 * Assembles a freshly spawned game object into a battle participant: a player character, friend,
 * PvP enemy, monster, scene object, mission point or a story-mode (AVG) character. Each Init
 * method reads table rows from CommonData, applies a texture, and adds the needed components:
 * attributes, animation, controller, health, AI, cover display and HUD. It then calls _Completed,
 * which removes this maker, so each instance serves one Init call. Animation clips come from the
 * main controller's AssetModelObj, and each gets an "_event" clip on a second layer that carries
 * AnimationEvents built from BscFullData. m_pMainController is found lazily by the "main_control"
 * tag, and _iType must be set before the attribute setters, which copy it into _iCharType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterMaker : MonoBehaviour
{
    /// <summary>
    /// Kind code for the object being built; _SetCharacterAttribute and _SetMonsterAttribute copy
    /// it into CharacterAttribute._iCharType, so each Init sets it before calling them.
    /// </summary>
    private int _iType = 0; // 0:pc 1:fpc 2:monster 3:sobj
    private int _iMonsterID = 0;
    /// <summary>
    /// Found on first use through the "main_control" tag; it supplies AssetModelObj for textures
    /// and clips, and the PvP data, boundary and path finder used by InitPvPEnemy.
    /// </summary>
    private ABFMainController m_pMainController;

    public CharacterMaker() { }

    private void Awake() { }

    void OnDestroy()
    {
        // Runs whenever this component is destroyed, including the deferred Destroy issued by
        // _Completed at the end of every Init.
        MRelease.ClearAllObjectPoint(this);
    }

    private void _Completed()
    {
        // Destroys only this maker component, not the game object, so every component added by the
        // Init methods stays in place.
        Destroy(this);
    }

    /// <summary>
    /// Builds a player-controlled character from slot index of battle_data, with stats pooled over
    /// the whole party, animation, CharController, Influence, health, cover and hurt displays.
    /// </summary>
    public void InitPC(BattleInputData battle_data, int index, PathFinder pathfinder, Rect boundary)
    {
        if (m_pMainController == null)
        {
            GameObject main_object = GameObject.FindGameObjectWithTag("main_control");

            if (main_object)
            {
                m_pMainController = main_object.GetComponent<ABFMainController>();
            }
        }

        // On missing data the maker removes itself without adding any component, leaving a bare
        // object.
        if (battle_data == null || battle_data.Characters[index] == null)
        {
            Debug.Log("Create Character Fail!");
            _Completed();
            return;
        }

        // Set before _SetCharacterAttribute so the attribute records character type 0.
        _iType = 0;
        this.gameObject.tag = "player";
        Game.Card card = battle_data.Characters[index];
        // Each pose ID is a key into BscData.mFullDataList; IDs without an entry are skipped in
        // the loop below.
        List<string> pose_list = CommonData.Instance.PoseTable.GetPoseList(card.Info.Appearance.MotionID);

        // The texture is applied only when the model has a MonsterArt row; otherwise the meshes
        // keep whatever materials they came with.
        if (CommonData.Instance.MonsterArtTable.Data.ContainsKey(card.Info.Appearance.ModelName))
        {
            Game.MonsterArt monster_art = CommonData.Instance.MonsterArtTable.Data[card.Info.Appearance.ModelName];
            SetupTexture(monster_art.m_TextureName);
        }
        m_pMainController._pMusoAwakeCtrl.AddGhostTrail(this.gameObject);
        CharacterAttribute char_attr = this.gameObject.AddComponent<CharacterAttribute>();
        _SetCharacterAttribute(char_attr, battle_data, index);

        // The Animation component must already exist on the object, because _AddAnimationClip and
        // _AddAnimationEvent work on the legacy animation property.
        CharAnimation anim = this.gameObject.AddComponent<CharAnimation>();
        foreach (string ID in pose_list)
        {
            if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(ID))
            {
                continue;
            }

            BscFullData full_data = CommonData.Instance.BscData.mFullDataList[ID];

            // Events are added only when the clip was added, because they go into the "_event"
            // clip that _AddAnimationClip creates.
            if (_AddAnimationClip(full_data))
            {
                _AddAnimationEvent(full_data);
            }
        }
        // Called after all clips are registered, passing the IsPC flag from the computed
        // attributes.
        anim.Init(char_attr.IsPC, card.Info.Appearance.MotionID, boundary);
        anim.BindDragSFX(card.Info.Appearance.WeaponSfx, card.Info.Appearance.DragSfx, card.Info.Appearance.SkillDragSfx);
        anim._pPathFinder = pathfinder;
        anim.SetAtkSpeed(char_attr._fAtkSpeed);

        CharController char_ctrl = this.gameObject.AddComponent<CharController>();
        char_ctrl.Init(char_attr.IsPC);

        // MaxHP was set by _CalculateAttr inside _SetCharacterAttribute, so the character starts
        // at full health.
        char_attr.HP = char_attr.MaxHP;
        // Range is 100 to 600. With TotalSP 0 the factor is 1 and MaxSP is 100; with TotalSP 2000
        // the factor is 3000 / 1000 = 3 and MaxSP is 300; from 5000 up the clamp holds it at 600.
        char_attr.MaxSP = Mathf.Clamp((char_attr.TotalSP + 1000) / 1000, 1, 6) * 100;
        // Starts at 100, which is the lowest MaxSP the clamp above can give.
        char_attr.SP = 100;

        Influence infl = this.gameObject.AddComponent<Influence>();
        infl.Init(char_attr, battle_data, index);
 
        HealthController health_ctrl = this.gameObject.AddComponent<HealthController>();
        health_ctrl.Init();

        // The cover display is added only while a BeCoverManager instance exists. Here the type is
        // set to PERFRAME and register is not called, which differs from the other Init methods.
        if (BeCoverManager.Instance)
        {
            BeCoverDisplay coverDisplay = this.gameObject.AddComponent<BeCoverDisplay>();
            if (anim.APControl)
            {
                coverDisplay.APControl = anim.APControl;
            }
            else
            {
                Debug.LogWarning(this.gameObject.name + " APControl is NULL");
            }
            coverDisplay.type = BeCoverManager.TESTTYPE.PERFRAME;
            // Material index 0 is used for player-side objects; enemies built below use 1.
            coverDisplay.matIdx = 0;
        }

        BeHurtDisplay bhd = this.gameObject.AddComponent<BeHurtDisplay>();

        _Completed();
    }

    /// <summary>
    /// Builds the PvP opponent from one card, using PvPEnemyData, Boundary and PathFinder taken
    /// from the main controller. The result has NPC control and an AI that starts disabled.
    /// </summary>
    public void InitPvPEnemy(Game.Card card)
    {
        if (m_pMainController == null)
        {
            GameObject main_object = GameObject.FindGameObjectWithTag("main_control");

            if (main_object)
            {
                m_pMainController = main_object.GetComponent<ABFMainController>();
            }
        }

        // This dereferences m_pMainController, so the "main_control" object must exist before this
        // call.
        if (m_pMainController.PvPEnemyData == null)
        {
            Debug.Log("Create PvP Enemy Fail!");
            _Completed();
            return;
        }

        // Same type code as monsters; _SetPvpCharAttr also writes _iCharType 2 directly.
        _iType = 2;
        List<string> pose_list = CommonData.Instance.PoseTable.GetPoseList(card.Info.Appearance.MotionID);

        if (CommonData.Instance.MonsterArtTable.Data.ContainsKey(card.Info.Appearance.ModelName))
        {
            Game.MonsterArt monster_art = CommonData.Instance.MonsterArtTable.Data[card.Info.Appearance.ModelName];
            // Unlike InitPC, an empty texture name skips SetupTexture.
            if (!string.IsNullOrEmpty(monster_art.m_TextureName))
            {
                SetupTexture(monster_art.m_TextureName);
            }
        }

        CharacterAttribute char_attr = this.gameObject.AddComponent<CharacterAttribute>();
        _SetPvpCharAttr(char_attr, card);

        CharAnimation anim = this.gameObject.AddComponent<CharAnimation>();
        foreach (string ID in pose_list)
        {
            if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(ID))
            {
                continue;
            }

            BscFullData full_data = CommonData.Instance.BscData.mFullDataList[ID];

            if (_AddAnimationClip(full_data))
            {
                _AddAnimationEvent(full_data);
            }
        }
        // IsPC is passed as false directly, since the attribute here represents an opponent.
        anim.Init(false, card.Info.Appearance.MotionID, m_pMainController.Boundary);
        anim._pPathFinder = m_pMainController.PathFinder;
        anim.SetAtkSpeed(char_attr._fAtkSpeed);

        char_attr.HP = char_attr.MaxHP;
        // Overrides the move speed, so the NPCController below is initialised with a speed of 1.
        char_attr._fMoveSpeed = 1f;

        NPCController npc_ctrl = this.gameObject.AddComponent<NPCController>();
        // The speeds, scale and damage rate are passed as fixed values of 1 rather than read from
        // the card.
        npc_ctrl.Init(false, char_attr._fMoveSpeed, 1f, 1f, 1f);
        npc_ctrl._pPathFinder = m_pMainController.PathFinder;
        // Dodge and skill cooldowns are given in seconds, 2 and 5.
        npc_ctrl._fDodgeCDTime = 2f;
        npc_ctrl._fSkillCDTime = 5f;

        HealthController health_ctrl = this.gameObject.AddComponent<HealthController>();
        health_ctrl.Init();

        // main_target true gives a red radar and a double-size red bar. Because _SetPvpCharAttr
        // sets _bBoss 2 and a non-zero name ID, the boss mark and a name label are added, and the
        // label shows PvPEnemyName.
        AttachHPBarAndRader(this.gameObject, char_attr, true, false, true);

        NPCAI npc_ai = this.gameObject.AddComponent<NPCAI>();
        // The AI ID is a fixed table key and the second argument is false, as for monsters.
        npc_ai.Init(66010, false);
        npc_ai._pPathFinder = m_pMainController.PathFinder;
        // The AI component is added disabled, so its Update does not run until it is enabled.
        npc_ai.enabled = false;

        if (BeCoverManager.Instance)
        {
            BeCoverDisplay coverDisplay = this.gameObject.AddComponent<BeCoverDisplay>();
            if (anim.APControl)
            {
                coverDisplay.APControl = anim.APControl;
            }
            else
            {
                Debug.LogWarning(this.gameObject.name + " APControl is NULL");
            }
            // Index 1 matches the monster setup, and the display is registered with the manager.
            coverDisplay.matIdx = 1;
            BeCoverManager.Instance.register(coverDisplay);
        }

        _Completed();
    }

    /// <summary>
    /// Builds a story-mode player character with only animation and a CharController: no
    /// attributes, health, AI, HUD or cover display. _iType and the tag are left unchanged.
    /// </summary>
    public void InitAVGPC(Game.CardInfo cardinfo, Rect boundary)
    {
        if (m_pMainController == null)
        {
            GameObject main_object = GameObject.FindGameObjectWithTag("main_control");

            if (main_object)
            {
                m_pMainController = main_object.GetComponent<ABFMainController>();
            }
        }

        if (cardinfo == null)
        {
            Debug.Log("Create AVG PC Fail!");
            _Completed();
            return;
        }

        List<string> pose_list = CommonData.Instance.PoseTable.GetPoseList(cardinfo.Appearance.MotionID);

        if (CommonData.Instance.MonsterArtTable.Data.ContainsKey(cardinfo.Appearance.ModelName))
        {
            Game.MonsterArt monster_art = CommonData.Instance.MonsterArtTable.Data[cardinfo.Appearance.ModelName];
            SetupTexture(monster_art.m_TextureName);
        }

        CharAnimation anim = this.gameObject.AddComponent<CharAnimation>();
        foreach (string ID in pose_list)
        {
            if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(ID))
            {
                continue;
            }

            BscFullData full_data = CommonData.Instance.BscData.mFullDataList[ID];

            if (_AddAnimationClip(full_data))
            {
                _AddAnimationEvent(full_data);
            }
        }
        // IsPC is passed as true because there is no CharacterAttribute to read it from.
        anim.Init(true, cardinfo.Appearance.MotionID, boundary);
        anim.BindDragSFX(cardinfo.Appearance.WeaponSfx, cardinfo.Appearance.DragSfx, cardinfo.Appearance.SkillDragSfx);

        CharController char_ctrl = this.gameObject.AddComponent<CharController>();
        char_ctrl.Init(true);

        _Completed();
    }

    /// <summary>
    /// Builds an AI-driven ally from the party data. It gets the same pooled stats as InitPC, plus
    /// an NPCController and NPCAI in place of CharController.
    /// </summary>
    public void InitFriendPC(BattleInputData battle_data, int index, PathFinder pathfinder, Rect boundary, float damage_rate)
    {
        if (m_pMainController == null)
        {
            GameObject main_object = GameObject.FindGameObjectWithTag("main_control");

            if (main_object)
            {
                m_pMainController = main_object.GetComponent<ABFMainController>();
            }
        }

        // Only slot 3, the fourth party slot, may become a friend; any other index takes the
        // failure path.
        if (battle_data == null || battle_data.Characters[index] == null || index != 3)
        {
            Debug.Log("Create Character Fail!");
            _Completed();
            return;
        }

        // Set before _SetCharacterAttribute so the attribute records character type 1.
        _iType = 1;
        this.gameObject.tag = "player";
        Game.Card card = battle_data.Characters[index];
        List<string> pose_list = CommonData.Instance.PoseTable.GetPoseList(card.Info.Appearance.MotionID);

        if (CommonData.Instance.MonsterArtTable.Data.ContainsKey(card.Info.Appearance.ModelName))
        {
            Game.MonsterArt monster_art = CommonData.Instance.MonsterArtTable.Data[card.Info.Appearance.ModelName];
            SetupTexture(monster_art.m_TextureName);
        }

        CharacterAttribute char_attr = this.gameObject.AddComponent<CharacterAttribute>();
        _SetCharacterAttribute(char_attr, battle_data, index);
        // The name label is shown by default. It is suppressed only when the FriendPCNameConfig
        // preference exists and is not 1.
        if (!PlayerPrefs.HasKey("FriendPCNameConfig") || PlayerPrefs.GetInt("FriendPCNameConfig") == 1)
        {
            char_attr._Name_UIContentID = card.Info.m_ShortNameID;
        }

        CharAnimation anim = this.gameObject.AddComponent<CharAnimation>();
        foreach (string ID in pose_list)
        {
            if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(ID))
            {
                continue;
            }

            BscFullData full_data = CommonData.Instance.BscData.mFullDataList[ID];

            if (_AddAnimationClip(full_data))
            {
                _AddAnimationEvent(full_data);
            }
        }
        anim.Init(char_attr.IsPC, card.Info.Appearance.MotionID, boundary);
        anim.BindDragSFX(card.Info.Appearance.WeaponSfx, card.Info.Appearance.DragSfx, card.Info.Appearance.SkillDragSfx);
        anim._pPathFinder = pathfinder;
        anim.SetAtkSpeed(char_attr._fAtkSpeed);

        NPCController npc_ctrl = this.gameObject.AddComponent<NPCController>();
        // Emotion move speed is 15% of the move speed, so 4.0 gives 0.6. The body size is read
        // from the object's current y scale, and damage_rate is passed through.
        npc_ctrl.Init(true, char_attr._fMoveSpeed, char_attr._fMoveSpeed * 0.15f, this.gameObject.transform.localScale.y, damage_rate);
        npc_ctrl._pPathFinder = pathfinder;

        HealthController health_ctrl = this.gameObject.AddComponent<HealthController>();
        health_ctrl.Init();

        NPCAI npc_ai = this.gameObject.AddComponent<NPCAI>();
        // Fixed AI table key, with the second argument true, unlike monsters.
        npc_ai.Init(800001, true);
        npc_ai._pPathFinder = pathfinder;

        // With main_target false the HUD uses the friend branch: a green double-size bar and a
        // name label when _Name_UIContentID is non-zero.
        AttachHPBarAndRader(this.gameObject, char_attr, false, false, true);

        char_attr.HP = char_attr.MaxHP;
        // Uses a divisor of 100 instead of InitPC's 1000. TotalSP 200 gives a factor of 3 and
        // MaxSP 300; from 500 up it is capped at 600.
        char_attr.MaxSP = Mathf.Clamp((char_attr.TotalSP + 100) / 100, 1, 6) * 100;
        char_attr.SP = 100;

        if (BeCoverManager.Instance)
        {
            BeCoverDisplay coverDisplay = this.gameObject.AddComponent<BeCoverDisplay>();
            if (anim.APControl)
            {
                coverDisplay.APControl = anim.APControl;
            }
            else
            {
                Debug.LogWarning(this.gameObject.name + " APControl is NULL");
            }
            coverDisplay.matIdx = 0;
            BeCoverManager.Instance.register(coverDisplay);
        }

        _Completed();
    }

    /// <summary>
    /// Builds an enemy from its MonsterTable row. Stats are scaled by attr_rate, the body is scaled
    /// by m_BodySize, and it gets an NPCController, an NPCAI driven by ai_id and an HP bar whose
    /// look depends on main_target and boss.
    /// </summary>
    public void InitMonster(int monster_id, int ai_id, int boss, bool main_target, PathFinder pathfinder, Rect boundary, float attr_rate, int m_Name_UIContentID)
    {
        if (m_pMainController == null)
        {
            GameObject main_object = GameObject.FindGameObjectWithTag("main_control");

            if (main_object)
            {
                m_pMainController = main_object.GetComponent<ABFMainController>();
            }
        }

        _iMonsterID = monster_id;
        this.gameObject.tag = "enemy";
        // The MonsterInfo row chooses the art row through m_ModelName and the pose list through
        // m_PoseID.
        Game.MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[_iMonsterID];
        Game.MonsterArt monster_art = CommonData.Instance.MonsterArtTable.Data[mon_info.m_ModelName];
        List<string> pose_list = CommonData.Instance.PoseTable.GetPoseList(mon_info.m_PoseID);

        // Set before _SetMonsterAttribute so the attribute records type 2.
        _iType = 2;
        if (!string.IsNullOrEmpty(monster_art.m_TextureName))
        {
            SetupTexture(monster_art.m_TextureName);
        }

        CharacterAttribute char_attr = this.gameObject.AddComponent<CharacterAttribute>();
        // A name ID of 0 stops AttachHPBarAndRader from creating a name label. This happens only
        // when the NPCNameConfig preference exists and is not 1.
        if (PlayerPrefs.HasKey("NPCNameConfig") && PlayerPrefs.GetInt("NPCNameConfig") != 1)
        {
            m_Name_UIContentID = 0;
        }
        _SetMonsterAttribute(char_attr, mon_info, boss, attr_rate, m_Name_UIContentID);
        // Multiplies the current scale, so a prefab at scale 1 with m_BodySize 1.5 becomes 1.5.
        // Calling this twice on one object would compound the scale.
        this.gameObject.transform.localScale *= mon_info.m_BodySize;

        CharAnimation anim = this.gameObject.AddComponent<CharAnimation>();
        foreach (string ID in pose_list)
        {
            if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(ID))
            {
                continue;
            }

            BscFullData full_data = CommonData.Instance.BscData.mFullDataList[ID];

            if (_AddAnimationClip(full_data))
            {
                _AddAnimationEvent(full_data);
            }
        }
        anim.Init(char_attr.IsPC, mon_info.m_PoseID, boundary);
        // Sets how long the dead state lasts, taken from the art row.
        anim._fDeadTime = monster_art.m_DeadTime;
        anim._pPathFinder = pathfinder;
        anim.SetAtkSpeed(char_attr._fAtkSpeed);

        NPCController npc_ctrl = this.gameObject.AddComponent<NPCController>();
        // Replaces the raw multiplier stored by _SetMonsterAttribute with base × multiplier, for
        // example 3.0 × 1.2 = 3.6. The emotion speed is scaled by the same multiplier.
        char_attr._fMoveSpeed = monster_art.m_BaseMoveSpeed * mon_info.m_MoveSpeed;
        npc_ctrl.Init(false, char_attr._fMoveSpeed, monster_art.m_EmoMoveSpeed * mon_info.m_MoveSpeed, mon_info.m_BodySize, 1f);
        npc_ctrl._pPathFinder = pathfinder;

        HealthController health_ctrl = this.gameObject.AddComponent<HealthController>();
        health_ctrl.Init();

        // Links are made here because both components exist only from this point on.
        npc_ctrl._pCharacterAttribute = char_attr;
        npc_ctrl._pHealthController = health_ctrl;

        // main_target chooses the red radar and the double bar; a non-zero boss adds the mark.
        AttachHPBarAndRader(this.gameObject, char_attr, main_target, false, true);

        NPCAI npc_ai = this.gameObject.AddComponent<NPCAI>();
        npc_ai.Init(ai_id, false);
        npc_ai._pPathFinder = pathfinder;

        if (BeCoverManager.Instance)
        {
            BeCoverDisplay coverDisplay = this.gameObject.AddComponent<BeCoverDisplay>();
            if (anim.APControl)
            {
                coverDisplay.APControl = anim.APControl;
            }
            else
            {
                Debug.LogWarning(this.gameObject.name + " APControl is NULL");
            }
            coverDisplay.matIdx = 1;
            BeCoverManager.Instance.register(coverDisplay);
        }

        _Completed();
    }

    /// <summary>
    /// Re-initialises an object that InitMonster already built, reusing its components with
    /// GetComponent instead of adding new ones. Texture, scale, poses and the path finder are not
    /// applied again.
    /// </summary>
    public void ResetMonster(int monster_id, int ai_id, int boss, bool main_target, float attr_rate)
    {
        _iMonsterID = monster_id;
        this.gameObject.tag = "enemy";
        Game.MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[_iMonsterID];
        Game.MonsterArt monster_art = CommonData.Instance.MonsterArtTable.Data[mon_info.m_ModelName];

        _iType = 2;

        // Calls Reset on every component of the object that defines it, before new values are
        // written. DontRequireReceiver avoids an error when no component has one.
        this.gameObject.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);

        CharacterAttribute char_attr = this.gameObject.GetComponent<CharacterAttribute>();
        // Name ID 0 means no new name label is created for the reused object.
        _SetMonsterAttribute(char_attr, mon_info, boss, attr_rate, 0);

        CharAnimation anim = this.gameObject.GetComponent<CharAnimation>();
        anim.SetAtkSpeed(char_attr._fAtkSpeed);

        NPCController npc_ctrl = this.gameObject.GetComponent<NPCController>();
        char_attr._fMoveSpeed = monster_art.m_BaseMoveSpeed * mon_info.m_MoveSpeed;
        npc_ctrl.Init(false, char_attr._fMoveSpeed, monster_art.m_EmoMoveSpeed * mon_info.m_MoveSpeed, mon_info.m_BodySize, 1f);

        // When main_target is false and a mark exists from an earlier main-target setup, this call
        // clears the name ID and destroys both the name label and the mark.
        AttachHPBarAndRader(this.gameObject, char_attr, main_target, false, true);

        NPCAI npc_ai = this.gameObject.GetComponent<NPCAI>();
        npc_ai.Init(ai_id, false);
        if (BeCoverManager.Instance)
        {
            // Registers the existing cover display again with the manager.
            BeCoverManager.Instance.register(this.gameObject.GetComponent<BeCoverDisplay>());
        }
        _Completed();
    }

    /// <summary>
    /// Builds a destructible scene object: monster stats at rate 1, an SObjAnimation, health, and
    /// an optional HP bar and radar set by its SceneSpecial row.
    /// </summary>
    public void InitSceneObj(int monster_id, float attr_rate, bool main_target, bool is_drop_box, PathFinder pathfinder)
    {
        _iMonsterID = monster_id;
        // Set before _SetMonsterAttribute so the attribute records type 3.
        _iType = 3;
        this.gameObject.tag = "sobj";
        Game.MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[_iMonsterID];
        Game.MonsterArt monster_art = CommonData.Instance.MonsterArtTable.Data[mon_info.m_ModelName];
        // The SceneSpecial row uses the same model name key as the art row.
        Game.SceneSpecial special = CommonData.Instance.SceneSpecialTable.Data[mon_info.m_ModelName];
        List<string> pose_list = CommonData.Instance.PoseTable.GetPoseList(mon_info.m_PoseID);

        CharacterAttribute char_attr = this.gameObject.AddComponent<CharacterAttribute>();
        // Stats are built with boss 0, rate 1 and no name ID.
        _SetMonsterAttribute(char_attr, mon_info, 0, 1f, 0);
        this.gameObject.transform.localScale *= mon_info.m_BodySize;

        // A value of 0 in the special row turns off the hit effect and the hit sound for this
        // object.
        if (special.m_iHitSFX == 0)
        {
            char_attr._bPlayHitSFX = false;
        }
        if (special.m_iHitSound == 0)
        {
            char_attr._bPlayHitSound = false;
        }

        // An SObjAnimation that already exists is reused, and clips and events are added only when
        // it is created here, so repeat calls do not register them twice.
        SObjAnimation sanim = this.gameObject.GetComponent<SObjAnimation>();
        if (sanim == null)
        {
            sanim = this.gameObject.AddComponent<SObjAnimation>();

            foreach (string ID in pose_list)
            {
                if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(ID))
                {
                    continue;
                }

                BscFullData full_data = CommonData.Instance.BscData.mFullDataList[ID];

                if (_AddAnimationClip(full_data))
                {
                    _AddAnimationEvent(full_data);
                }
            }
        }

        sanim.Init(mon_info.m_PoseID);
        sanim.fDeadTime = monster_art.m_DeadTime;
        sanim._pPathFinder = pathfinder;

        // Only the first Renderer found in the children gets the SwitchEnable, which lists the
        // animation component.
        Renderer render = this.GetComponentInChildren<Renderer>();
        if (render != null)
        {
            SwitchEnable switchEnable = render.gameObject.AddComponent<SwitchEnable>();
            switchEnable.listComp.Add(sanim);
        }

        HealthController health_ctrl = this.gameObject.AddComponent<HealthController>();
        health_ctrl.Init();

        // The HP bar is shown only when the special row's m_iHPBar is positive; is_drop_box
        // selects the gem radar and the yellow bar.
        AttachHPBarAndRader(this.gameObject, char_attr, main_target, is_drop_box, special.m_iHPBar > 0);

        _Completed();
    }

    /// <summary>
    /// Builds a mission marker: an SObjAnimation with its clips and a blue radar. It adds no
    /// attributes, health or tag.
    /// </summary>
    public void InitMissionPoint(int monster_id, PathFinder pathfinder)
    {
        _iMonsterID = monster_id;
        _iType = 3;
        Game.MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[_iMonsterID];
        Game.MonsterArt monster_art = CommonData.Instance.MonsterArtTable.Data[mon_info.m_ModelName];
        List<string> pose_list = CommonData.Instance.PoseTable.GetPoseList(mon_info.m_PoseID);     

        SObjAnimation sanim = this.gameObject.AddComponent<SObjAnimation>();
        
        foreach (string ID in pose_list)
        {
            if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(ID))
            {
                continue;
            }

            BscFullData full_data = CommonData.Instance.BscData.mFullDataList[ID];

            if (_AddAnimationClip(full_data))
            {
                _AddAnimationEvent(full_data);
            }
        }

        sanim.Init(mon_info.m_PoseID);
        sanim.fDeadTime = monster_art.m_DeadTime;
        sanim._pPathFinder = pathfinder;
        
        // FindChild searches only direct children named "Plane"; the radar goes on the first
        // MeshRenderer under it.
        Transform planeTransform = this.gameObject.transform.FindChild("Plane");
        if (planeTransform != null)
        {
            MeshRenderer planeMesh = planeTransform.gameObject.GetComponentInChildren<MeshRenderer>();
            if (planeMesh)
            {
                HUDTargetRadar2 radar = planeMesh.gameObject.AddComponent<HUDTargetRadar2>();
                radar.RadarType = HUDTargetRadarSprite.RadarColor.Radar_BLUE;
            }
        }
        
        _Completed();
    }

    /// <summary>
    /// Loads the named texture from the main controller's asset object. It puts the texture on
    /// every material of every skinned mesh in the children that has no main texture yet, and
    /// resets that mesh's local scale to one.
    /// </summary>
    public void SetupTexture(string textureName)
    {
        Texture texture = m_pMainController.AssetModelObj.GetAsset(textureName) as Texture;
  
        if(texture){
            SkinnedMeshRenderer[] partMeshes = this.GetComponentsInChildren<SkinnedMeshRenderer>();
                        
            foreach (SkinnedMeshRenderer partMesh in partMeshes)
            {
                // Reading materials gives this renderer its own material instances, so the change
                // does not reach other objects that share the material asset.
                foreach (Material m in partMesh.materials)
                {
                    // Materials that already have a main texture keep it.
                    if (m.mainTexture == null)
                    {
                        m.mainTexture = texture;
                        partMesh.transform.localScale = Vector3.one;
                    }
                }
            }   
        }
    }

    /// <summary>
    /// Works only for models with a MonsterArt row, and through SetupTexture it only fills
    /// materials that still lack a main texture.
    /// </summary>
    public void ResetCharacterTexture(string modelName)
    {
        if (CommonData.Instance.MonsterArtTable.Data.ContainsKey(modelName))
        {
            Game.MonsterArt monster_art = CommonData.Instance.MonsterArtTable.Data[modelName];
            SetupTexture(monster_art.m_TextureName);
        }
    }

    /// <summary>
    /// Order matters here. ComputerPCAttribute resets and sums the raw card values, _CalculateAttr
    /// then writes MaxHP, TotalSP and the combat stats from the whole group, and only after that
    /// are the per-character fields copied from the card at index.
    /// </summary>
    private void _SetCharacterAttribute(CharacterAttribute pc_attr, BattleInputData battle_data, int index)
    {
        ComputerPCAttribute(pc_attr, battle_data);
        _CalculateAttr(pc_attr, CalculateAttr.Create(GetGroup(battle_data)), battle_data, index);
        Game.Card card = battle_data.Characters[index];

        pc_attr.index = index;
        pc_attr._sIcon = card.Info.Appearance.HeadIcon;
        pc_attr._sBody = card.Info.Appearance.BodyName;
        pc_attr._iLv = card.Level;
        pc_attr._iCharType = _iType;
        pc_attr._iCamp = card.Info.Camp;
        pc_attr._iWeaponType = card.Info.WeaponType;
        pc_attr._iAtkType = card.Info.m_AtkType;
        // The card stores attack speed as a percentage, so 120 becomes a multiplier of 1.2.
        pc_attr._fAtkSpeed = card.Info.m_AttackSpeed * 0.01f;

        // When a skill level-1 record exists, the first function of that skill becomes the
        // character's _pSkill.
        Game.SkillLvInfo zsp_slv = card.GetSkillLevelInfo(1);

        if (zsp_slv != null)
        {
            pc_attr._pSkill = zsp_slv.m_Function[0];
        }
    }

    /// <summary>
    /// Sets up a single PvP card with the same stat pipeline as a party member, then overrides
    /// identity fields so the opponent appears in the HUD as a boss enemy with a name.
    /// </summary>
    private void _SetPvpCharAttr(CharacterAttribute pc_attr, Game.Card card)
    {
        ComputerPCAttribute(pc_attr, m_pMainController.PvPEnemyData);
        // The card array holds only this card, and index 0 makes it the main character in
        // _CalculateAttr.
        _CalculateAttr(pc_attr, CalculateAttr.Create(new Game.Card[]{card}), m_pMainController.PvPEnemyData, 0);

        pc_attr._sIcon = card.Info.Appearance.HeadIcon;
        pc_attr._sBody = card.Info.Appearance.BodyName;
        pc_attr._iCamp = card.Info.Camp;
        pc_attr._iWeaponType = card.Info.WeaponType;
        pc_attr._iAtkType = card.Info.m_AtkType;
        pc_attr._fAtkSpeed = card.Info.m_AttackSpeed * 0.01f;

        Game.SkillLvInfo zsp_slv = card.GetSkillLevelInfo(1);

        if (zsp_slv != null)
        {
            pc_attr._pSkill = zsp_slv.m_Function[0];
        }
        
        pc_attr._iMonserID = 0;
        pc_attr._iLv = 1;
        pc_attr._iCharType = 2;
        // Any positive _bBoss makes AttachHPBarAndRader add the boss mark to a main target.
        pc_attr._bBoss = 2;
        pc_attr._bPvp = true;
        // Any non-zero name ID makes the HUD create a name label, whose text is then replaced with
        // PvPEnemyName because _bPvp is set.
        pc_attr._Name_UIContentID = 1;
    }

    /// <summary>
    /// Copies a MonsterTable row into the attribute. The five core stats are scaled by attr_rate
    /// and truncated: Health 1000 at rate 1.5 gives 1500, and Attack 100 at 0.33 gives 33.
    /// Resistances are copied unscaled.
    /// </summary>
    private void _SetMonsterAttribute(CharacterAttribute char_attr, Game.MonsterInfo mon_info, int boss, float attr_rate, int m_Name_UIContentID)
    {
        char_attr._iMonserID = mon_info.m_ID;
        char_attr._iLv = 1;
        // Relies on the caller having set _iType first.
        char_attr._iCharType = _iType;
        char_attr._iCamp = mon_info.m_Clamp;
        char_attr._iWeaponType = mon_info.m_WeaponType;
        char_attr._iAtkType = mon_info.m_AtkType;

        char_attr.MaxHP = (int)(mon_info.m_Health * attr_rate);
        // HP starts at full.
        char_attr.HP = char_attr.MaxHP;
        char_attr.Atk = (int)(mon_info.m_Attack * attr_rate);
        char_attr.MAtk = (int)(mon_info.m_MAttack * attr_rate);
        char_attr.Def = (int)(mon_info.m_Defance * attr_rate);
        char_attr.MDef = (int)(mon_info.m_MDefance * attr_rate);

        char_attr.HitBackResistace = mon_info.m_DefHitBack;
        char_attr.HitUpResistace = mon_info.m_DefAir;
        char_attr.EarthShockResistace = mon_info.m_DefEarthshock;
        char_attr.NoiseResistace = mon_info.m_DefNoise;
        char_attr.FireResistace = mon_info.m_DefFire;
        char_attr.SleepResistace = mon_info.m_DefSleep;

        // Monster attack speed is used as given, without the 0.01 factor applied to cards.
        char_attr._fAtkSpeed = mon_info.m_AttackSpeed;
        // InitMonster and ResetMonster overwrite this afterwards with base speed × multiplier.
        char_attr._fMoveSpeed = mon_info.m_MoveSpeed;
        char_attr._bBoss = boss;
        char_attr._sIcon = mon_info.m_PicName;
        char_attr._Name_UIContentID = m_Name_UIContentID;
    }

    //------------------------------------------------------------------------------------------

    private bool _AddAnimationClip(BscFullData fullData)//add animatin clip
    {
        // Registers the take clip named by fullData on the legacy Animation component, loading it
        // from assets if needed. It also creates the companion "<action>_event" clip; the return
        // value tells the caller whether events may be added.
        if (m_pMainController == null)
        {
            GameObject main_object = GameObject.FindGameObjectWithTag("main_control");

            if (main_object)
            {
                m_pMainController = main_object.GetComponent<ABFMainController>();
            }
        }

        // The first data entry must be the Take entry. Otherwise the error is logged and no clip
        // or events are added.
        if (fullData.mDataList[0].mDataType != BscDataType.Take)
        {
            Debug.LogError(string.Format("STake({0}). first attribute must be [take].", fullData.STakeName));
            return false;
        }

        if (string.IsNullOrEmpty(fullData.TakeName))
        {
            return false;
        }

        // A clip already registered under the take name is reused, so poses that share a take load
        // it only once.
        AnimationClip clip = animation.GetClip(fullData.TakeName);

        if (clip == null)
        {
            clip = m_pMainController.AssetModelObj.GetAsset(fullData.TakeName) as AnimationClip;

            // When the asset is missing, false is returned, so the caller adds no events for this
            // pose.
            if (clip == null)
            {
                return false;
            }
            animation.AddClip(clip, fullData.TakeName);
        }

        // The events live in a separate empty clip named after the action, and _AddAnimationEvent
        // looks it up by the same name.
        string replica = fullData.mActionName + "_event";
        animation.AddClip(new AnimationClip(), replica);
        // Layer 1 with weight 1 and Blend lets the event clip play on top of the take without
        // replacing its motion.
        animation[replica].layer = 1;
        animation[replica].weight = 1;
        animation[replica].blendMode = AnimationBlendMode.Blend;
        // The most recent successful call sets the component's default clip.
        animation.clip = clip;
        // A flat curve of value 1 from 0 to the take's length gives the empty clip the same length
        // as the take, so events placed within that time can fire.
        animation[replica].clip.SetCurve(string.Empty, typeof(CharAnimation), "animationDummyAttribute", AnimationCurve.Linear(0, 1, clip.length, 1));

        return true;
    }

    /// <summary>
    /// Turns every frame entry of a pose, except the Take entry, into an AnimationEvent on the
    /// pose's "_event" clip. Each event calls a method chosen by data type and, for some types, by
    /// IP1.
    /// </summary>
    private void _AddAnimationEvent(BscFullData fullData)
    {
        foreach (BscData data in fullData.mDataList)
        {
            if (data.mDataType == BscDataType.Take)
            {
                continue;
            }

            foreach (BscFrameData fData in data.mFrameDataList)
            {
                AnimationEvent ae = new AnimationEvent();

                // Frame is used directly as the event time.
                ae.time = fData.Frame;
                // The data type and the serialized frame data travel with the event, so the
                // receiving method gets both.
                ae.intParameter = (int)data.mDataType;
                ae.stringParameter = fData.Serialize();

                if (data.mDataType == BscDataType.Hit)//add hit event
                {
                    ae.functionName = "OnEventAttackPoint";
                }
                else if (data.mDataType == BscDataType.SFX)//add sfx event
                {
                    ae.functionName = "OnEventSFX";
                }
                else if (data.mDataType == BscDataType.Sound)//add sound event
                {
                    ae.functionName = "OnEventSound";
                }
                else if (data.mDataType == BscDataType.Hold)//add hold event
                {
                    // For Hold entries, IP1 values 1 to 13 each select a different receiver
                    // method.
                    if (fData.IP1 == 1)
                    {
                        ae.functionName = "OnEventAttackLockMove";
                    }
                    else if (fData.IP1 == 2)
                    {
                        ae.functionName = "OnEventAttackUnLockMove";
                    }
                    else if (fData.IP1 == 3)
                    {
                        ae.functionName = "OnEventAttackLockFace";
                    }
                    else if (fData.IP1 == 4)
                    {
                        ae.functionName = "OnEventAttackUnLockFace";
                    }
                    else if (fData.IP1 == 5)
                    {
                        ae.functionName = "OnEventAttackNext";
                    }
                    else if (fData.IP1 == 6)
                    {
                        ae.functionName = "OnEventAttackEnd";
                    }
                    else if (fData.IP1 == 7)
                    {
                        ae.functionName = "OnEventHitAirNext";
                    }
                    else if (fData.IP1 == 8)
                    {
                        ae.functionName = "OnEventHitAirEnd";
                    }
                    else if (fData.IP1 == 9)
                    {
                        ae.functionName = "OnEventAttackCharge";
                    }
                    else if (fData.IP1 == 10)
                    {
                        ae.functionName = "OnEventSwitchOut";
                    }
                    else if (fData.IP1 == 11)
                    {
                        ae.functionName = "OnEventCaughtCheckCollider";
                    }
                    else if (fData.IP1 == 12)
                    {
                        ae.functionName = "OnEventSetCameraTargetToPlayer";
                    }
                    else if (fData.IP1 == 13)
                    {
                        ae.functionName = "OnEventResetBonePosition";
                    }
                }
                else if (data.mDataType == BscDataType.Buff)
                {
                    // For Buff entries, IP1 1 starts invincibility, 2 ends it, and any other value
                    // maps to OnEventBuffEnd.
                    if (fData.IP1 == 1)
                    {
                        ae.functionName = "OnEventBuffInvincible";
                    }
                    else if (fData.IP1 == 2)
                    {
                        ae.functionName = "OnEventBuffUnInvincible";
                    }
                    else
                    {
                        ae.functionName = "OnEventBuffEnd";
                    }
                }
                else if (data.mDataType == BscDataType.Muso)
                {
                    if (fData.IP1 == 1)
                    {
                        ae.functionName = "OnEventMusoCallNext";
                    }
                    else if (fData.IP1 == 2)
                    {
                        ae.functionName = "OnEventMusoOutStage";
                    }
                }
                else if (data.mDataType == BscDataType.CameraShake)
                {
                    ae.functionName = "OnEventCameraShake";
                }
                else if (data.mDataType == BscDataType.Cure)
                {
                    ae.functionName = "OnEventCurePoint";
                }
                else if (data.mDataType == BscDataType.FlyItem)
                {
                    ae.functionName = "OnEventFlyItem";
                }
                else
                {
                    // Data types with no receiver are skipped without adding an event.
                    continue;
                }

                // The event goes onto the "_event" clip that _AddAnimationClip created for this
                // action, not onto the take itself.
                animation[fullData.mActionName + "_event"].clip.AddEvent(ae);
            }
        }
    }

    /// <summary>
    /// Resets the attribute and sums the raw HP, SP, attack and intelligence values of the four
    /// party cards and their matching equipment. Resistances come only from equipment.
    /// </summary>
    public static void ComputerPCAttribute(CharacterAttribute pc_attr, BattleInputData battle_data)
    {
        pc_attr.ResetAttribute();

        // PC0~3
        for (int i = 0; i != 4; ++i)
        {
            // Characters must hold at least four entries, because slots 0 to 3 are indexed
            // directly; null slots are skipped.
            if (battle_data.Characters[i] != null)
            {
                Game.Card card = battle_data.Characters[i];

                pc_attr.Card_HealthPoint += card.HealthPoint;
                pc_attr.Card_SKillPoint += card.SKillPoint;
                pc_attr.Card_AttackValue += card.AttackValue;
                pc_attr.Card_IntPoint += card.IntPoint;
            }

            // The equipment array may be shorter than four, so each slot is checked against its
            // Length first.
            if (i < battle_data.Equipments.Length && battle_data.Equipments[i] != null)
            {
                Game.Card equipment = battle_data.Equipments[i];

                pc_attr.Card_HealthPoint += equipment.HealthPoint;
                pc_attr.Card_SKillPoint += equipment.SKillPoint;
                pc_attr.Card_AttackValue += equipment.AttackValue;
                pc_attr.Card_IntPoint += equipment.IntPoint;
                pc_attr.HitBackResistace +=equipment.Info.m_DefHitBack;
                pc_attr.HitUpResistace +=equipment.Info.m_DefAir;
                pc_attr.HitFlyResistace += equipment.Info.m_DefFly;
                pc_attr.EarthShockResistace +=equipment.Info.m_DefEarthshock;
                pc_attr.NoiseResistace +=equipment.Info.m_DefNoise;
                pc_attr.FireResistace +=equipment.Info.m_DefFire;
                pc_attr.SleepResistace +=equipment.Info.m_DefSleep;
            }
        }
    }
    
    /// <summary>
    /// Returns the characters followed by the equipment, with null entries kept, so equipment i
    /// sits at position Characters.Length + i.
    /// </summary>
    public static Game.Card[] GetGroup(BattleInputData battleInputData)
    {
        List<Game.Card> cards = new List<Game.Card>();

        for (int i = 0; i < battleInputData.Characters.Length; i++)
        {
            cards.Add(battleInputData.Characters[i]);
        }

        for (int i = 0; i < battleInputData.Equipments.Length; i++)
        {
            cards.Add(battleInputData.Equipments[i]);
        }

        return cards.ToArray();
    }

    /// <summary>
    /// Combines CalculateAttr results for the whole group into final stats. HP and SP are team
    /// totals, while attack and defence mix the main character with the team. The main character is
    /// also counted inside all_attr.
    /// </summary>
    public static void _CalculateAttr(CharacterAttribute attr, CalculateAttr c_attr, BattleInputData battleData, int index)
    {
        CalculateAttr.Attr all_attr = new CalculateAttr.Attr();
        CalculateAttr.Attr main_char_attr = new CalculateAttr.Attr();

        // If index matches no slot, main_char_attr stays at its default value.
        for (int i = 0; i != battleData.Characters.Length; ++i)
        {
            if (i == index)
            {
                main_char_attr = c_attr.GetAttr(i);
                all_attr.Add(main_char_attr);
            }
            else
            {
                all_attr.Add(c_attr.GetAttr(i));
            }
        }
        for (int i = 0; i != battleData.Equipments.Length; ++i)
        {
            // The equipment offset of 4 matches GetGroup's layout when Characters has exactly four
            // entries.
            all_attr.Add(c_attr.GetAttr(i + 4));
        }

        attr.MaxHP = all_attr.HP;
        attr.TotalSP = all_attr.SP;

        // Main Atk 100 with team Atk 400 gives 100 + 200 = 300; the result is truncated to int.
        attr.Atk = (int)(1f * main_char_attr.Atk + 0.5f * all_attr.Atk);
        // Main Def 100 with team Def 300 gives 50 + 99 = 149.
        attr.Def = (int)(0.50f * main_char_attr.Def + 0.33f * all_attr.Def);
        attr.MAtk = (int)(1f * main_char_attr.MAtk + 0.5f * all_attr.MAtk);
        attr.MDef = (int)(0.50f * main_char_attr.MDef + 0.33f * all_attr.MDef);
    }

    /// <summary>
    /// Hangs the radar, HP bar, name label and marks on the first SkinnedMeshRenderer found in the
    /// children; without one nothing is attached. It can run again on the same object, for example
    /// from ResetMonster: existing radar, bar and SwitchEnable are reused, while marks and names
    /// are added or removed to match the new flags.
    /// </summary>
    public static void AttachHPBarAndRader(GameObject obj, CharacterAttribute char_attr, bool main_target, bool is_drop_box, bool show_hpbar)
    {
        if (obj == null) return;
        SkinnedMeshRenderer render = obj.GetComponentInChildren<SkinnedMeshRenderer>();

        if(render)
        {
            if (main_target) 	// main objective
            {
                // A radar is added only when none exists. Objects with an SObjAnimation get blue,
                // all others red.
                HUDTargetRadar2 radar = render.gameObject.GetComponent<HUDTargetRadar2>();
                if (radar == null)
                {
                    if (obj.GetComponent<SObjAnimation>() == null)
                    {
                        radar = render.gameObject.AddComponent<HUDTargetRadar2>();
                        radar.RadarType = HUDTargetRadarSprite.RadarColor.Radar_RED;
                    }
                    else
                    {
                        radar = render.gameObject.AddComponent<HUDTargetRadar2>();
                        radar.RadarType = HUDTargetRadarSprite.RadarColor.Radar_BLUE;
                    }
                }
            }
            else if (is_drop_box)	// 可掉落的宝箱
            {
                HUDTargetRadar2 radar = render.gameObject.GetComponent<HUDTargetRadar2>();

                if (radar == null)
                {
                    radar = render.gameObject.AddComponent<HUDTargetRadar2>();
                    radar.RadarType = HUDTargetRadarSprite.RadarColor.Radar_GEM;
                }
            }

            // The HP bar is reused if one is already present.
            if (show_hpbar)		// 显示HP数值
            {
                HUDHPBar hpBar = render.gameObject.GetComponent<HUDHPBar>();
                if (hpBar == null)
                {
                    hpBar = render.gameObject.AddComponent<HUDHPBar>();
                }

                // Enemies always get a red bar. A name label is created only once and only for a
                // non-zero name ID.
                if (char_attr.IsEnemy) // 一个红色HP的敌人
                {
                    if (char_attr._Name_UIContentID != 0 && hpBar.m_pName == null)
                    {
                        GameObject objName = GameObject.Instantiate(Resources.Load("UILocal/HUD/HUD_Name")) as GameObject;
                        UILabel uilblName = objName.GetComponent<UILabel>();
                        uilblName.text = CommonData.Instance.TranslatedString(char_attr._Name_UIContentID);
                        if (char_attr._bPvp)
                        {
                            GameObject main_object = GameObject.FindGameObjectWithTag("main_control");
                            ABFMainController ctrl = main_object.GetComponent<ABFMainController>();
                            uilblName.text = ctrl.PvPEnemyName;
                        }
                        hpBar.m_pName = objName;
                    }

                    if (main_target)
                    {
                        hpBar.SetBarColor(Color.red);
                        hpBar.SetBarScale(Vector2.one * 2);

                        // A boss main target gets the mark effect loaded from the main
                        // controller's assets.
                        if (char_attr._bBoss > 0)
                        {
                            GameObject main_object = GameObject.FindGameObjectWithTag("main_control");
                            ABFMainController ctrl = main_object.GetComponent<ABFMainController>();
                            GameObject objMask = GameObject.Instantiate(ctrl.AssetModelObj.GetAsset("SFX/mark_hand")) as GameObject;
                            if (objMask != null)
                            {
                                hpBar.m_pMark = objMask;
                            }
                        }
                    }
                    else
                    {
                        hpBar.SetBarColor(Color.red);
                        hpBar.SetBarScale(Vector2.one);
                        // An existing mark means the object was last set up as a main target, so
                        // the name ID is cleared and both the name label and the mark are
                        // destroyed.
                        if (hpBar.m_pMark != null)
                        {
                            char_attr._Name_UIContentID = 0;
                            
                            if (hpBar.m_pName)
                            {
                                hpBar.DestoryName();
                            }

                            hpBar.DestoryMark();
                        }
                    }
                }
                else if (char_attr.IsSceneObj)	// 一个黄色的可掉落宝箱
                {
                    // Drop boxes get a yellow bar, and other scene objects red.
                    if (is_drop_box)
                    {
                        hpBar.SetBarColor(Color.yellow);
                    }
                    else
                    {
                        hpBar.SetBarColor(Color.red);
                    }

                    // A main-target scene object gets the destroy-target mark and a double-size
                    // bar; otherwise any mark is removed and the bar is normal size.
                    if (main_target)
                    {
                        GameObject main_object = GameObject.FindGameObjectWithTag("main_control");
                        ABFMainController ctrl = main_object.GetComponent<ABFMainController>();
                        GameObject objMask = GameObject.Instantiate(ctrl.AssetModelObj.GetAsset("SFX/ui_object_destroy")) as GameObject;
                        if (objMask != null)
                        {
                            hpBar.m_pMark = objMask;
                        }
                        hpBar.SetBarScale(Vector2.one * 2);
                    }
                    else
                    {
                        if (hpBar.m_pMark != null)
                        {
                            hpBar.DestoryMark();
                        }
                        hpBar.SetBarScale(Vector2.one);
                    }
                }
                else if (char_attr.IsFriend)	// 一个绿色的友方HP
                {
                    // Friends always get a green double-size bar and, for a non-zero name ID, a
                    // name label created once.
                    hpBar.SetBarColor(Color.green);
                    hpBar.SetBarScale(Vector2.one * 2);

                    if (char_attr._Name_UIContentID != 0 && hpBar.m_pName == null)
                    {
                        GameObject main_object = GameObject.Instantiate(Resources.Load("UILocal/HUD/HUD_Name")) as GameObject;
                        UILabel uilblName = main_object.GetComponent<UILabel>();
                        uilblName.text = CommonData.Instance.TranslatedString(char_attr._Name_UIContentID);
                        hpBar.m_pName = main_object;
                    }
                }

                hpBar.ResigtarSelf();

                // The object's HealthController is added to the renderer's SwitchEnable list at
                // most once, so repeated calls do not duplicate it.
                SwitchEnable switchEnable = render.gameObject.GetComponent<SwitchEnable>();
                HealthController healthHealthController = obj.GetComponent<HealthController>();
                
                if (switchEnable == null)
                {
                    switchEnable = render.gameObject.AddComponent<SwitchEnable>();
                    switchEnable.listComp.Add(healthHealthController);
                }
                else
                {
                    if (!switchEnable.listComp.Contains(healthHealthController))
                    {
                        switchEnable.listComp.Add(healthHealthController);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds a new radar to the first skinned mesh on every call. Type 0 gives red, and any other
    /// value blue.
    /// </summary>
    public static void AddRader(GameObject obj, int type) // type 0:敌人 1:友军
    {
        if (obj == null) return;

        SkinnedMeshRenderer render = obj.GetComponentInChildren<SkinnedMeshRenderer>();

        if (render)
        {
            HUDTargetRadar2 radar = render.gameObject.AddComponent<HUDTargetRadar2>();

            if (type == 0)
            {
                radar.RadarType = HUDTargetRadarSprite.RadarColor.Radar_RED;
            }
            else
            {
                radar.RadarType = HUDTargetRadarSprite.RadarColor.Radar_BLUE;
            }
        }
    }

    /// <summary>
    /// Removes the radar found on the first skinned mesh; GetComponent returns only one, so one
    /// radar is removed per call.
    /// </summary>
    public static void RemoveRader(GameObject obj)
    {
        if (obj == null) return;

        SkinnedMeshRenderer render = obj.GetComponentInChildren<SkinnedMeshRenderer>();

        if (render)
        {
            HUDTargetRadar2 radar = render.gameObject.GetComponent<HUDTargetRadar2>();
            if (radar)
            {
                GameObject.Destroy(radar);
            }
        }
    }
}
