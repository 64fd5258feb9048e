/*
 * Plays and tracks a character's clips on the legacy Animation component: normal attack combos,
 * skills, super ("muso") moves, dodges, stage entry and exit, emotes, hit reactions, holds by
 * another character, death and revival. State lives in a set of flags plus _sAction, the clip that
 * counts as the current action. Requests arrive as Did* and On* methods and as clip events
 * (OnEvent*), and results go back to sibling components through SendMessage. Each frame, Update
 * runs delayed callbacks, ends finished attacks, hits and emotes, then falls back to move,
 * dead-wait or wait. LateUpdate uses the PathFinder to pull the character back when root motion
 * would enter an obstacle. Init must fill the clip names before any clip is played.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class CharAnimation : AnimationHandler, ICharAnimation
{

    /// <summary>
    /// When true, OnHurtWithEvent ignores every hurt state below the caught range, and
    /// DidAttackSkill does not switch on combo counting.
    /// </summary>
    public bool _bMusoAwake = false;

    /// <summary>
    /// One of the three flags OR'ed into Invincible, so while it is set no hurt can catch this
    /// character through CanCatch.
    /// </summary>
    public bool _bMusoAwakeCameraMovement = false;
	
    /// <summary>
    /// The order of the values matters. IsCaught, DidDorge, OnHurtWithEvent and OnEventHitAirNext
    /// test &gt;= HIT_CAUGHT_SPEAR_SKILL04 and &lt; HIT_MAX, so the caught states must stay
    /// together between HIT_AIR_STAND_UP and HIT_MAX. DidAttackSkill refuses anything &gt;
    /// HIT_BACK. With NONE = 0, HIT_BACK is 1, the first caught state is 9 and HIT_MAX is 14. The
    /// later aliases reuse earlier values and do not move HIT_MAX.
    /// </summary>
    public enum HitAnimeState{
        NONE = 0,
        HIT_BACK,
        HIT_EARTHSHOCK,
        HIT_NOIZE,
        HIT_AIR_UP,
        HIT_AIR_STAY,
        HIT_AIR_DOWN,
        HIT_AIR_DOWN_WAIT,
        HIT_AIR_STAND_UP,
        HIT_CAUGHT_SPEAR_SKILL04,
        HIT_CAUGHT_PUNCH_ATTACK05,
        HIT_CAUGHT_PUNCH_SKILL03,
        HIT_CAUGHT_PUNCH_SKILL04,
        HIT_CAUGHT_HEAVY_ATTACK05,
        HIT_MAX,
        // Names of the ranges the controllers test: airborne, stunned, knocked down.
        AIR_RISE = HIT_AIR_UP,
        AIR_START_HIT = HIT_AIR_STAY,
        HIT_AIRCOMBO_1 = HIT_AIR_UP,
        HITFLY = HIT_AIR_STAY,
        BELL_START = HIT_EARTHSHOCK,
        BELL_TOFLY = HIT_NOIZE,
        DOWN_LOOP = HIT_AIR_DOWN,
        STANBACK = HIT_AIR_STAND_UP,
    };

    /// <summary>
    /// Set by Init. It picks CharController or NPCController in Start and Reset and the sound type
    /// in Init, and it gates the speed resets, the camera zoom and the combo UI.
    /// </summary>
    private bool			    _bPC = false;
	/// <summary>
	/// The probe distance used by the collision checks. Start and Reset replace it with the
	/// CharacterController radius times local x scale, plus 0.01. For example, radius 0.3 at scale
	/// 2 gives 0.61, and CheckCollider then probes 1.22 ahead of the anchor.
	/// </summary>
	private float				_fCharRadius = 0.05f;
	/// <summary>
	/// Upper bound for _iAtkSeqNow in DidAttack; _PlayAttack knows combo steps 1 to 5.
	/// </summary>
	private int					_iAtkSeqMax = 5;
	private float				_fAtkSpeed = 1.0f;
	/// <summary>
	/// Multiplied in place by UpdateAtkSpeedBuff, so buffs stack. Applying 1.5 and later 1/1.5
	/// returns it to 1.0.
	/// </summary>
	private float				_fAtkSpeedBuff = 1.0f;

    /// <summary>
    /// The third factor in every attack and skill speed product here, next to _fAtkSpeed and
    /// _fAtkSpeedBuff.
    /// </summary>
    public float                _fmusoAwakeSpeedBuff = 1.0f;

	/// <summary>
	/// Seconds before OnDead destroys a dead enemy or scene object that has no PoolUnit.
	/// </summary>
	public float				_fDeadTime = 2.0f;
	/// <summary>
	/// Minimum time a HIT_BACK reaction lasts; UpdateHit keeps the hit active until _fHitTime has
	/// run down, even if the clip ends sooner.
	/// </summary>
	private float				_fHitMaxTime = 0.3f;

    /// <summary>
    /// When false, _ShowTimeStart returns at once, so skills play without slow motion, zoom or
    /// flash.
    /// </summary>
    public bool                 _bCanStartShowTime = true;

    public float                animationDummyAttribute;
    /// <summary>
    /// Kept from Init so the event-clip lookups in PlayAnimationEvent and _ChangeAnimationSpeed use
    /// the same motion as the main clips.
    /// </summary>
    private int                 _iMotionID;

	/// <summary>
	/// The clip names below are filled from the motion id by Init. A motion may lack some clips,
	/// which is why in, out, move, dodge, emo, dead_revive and the attack-5 caught clip are tested
	/// with IsNullOrEmpty before use.
	/// </summary>
	private string				anim_wait = string.Empty;
	private string anim_move = string.Empty;
	private string anim_in = string.Empty;
	private string anim_out = string.Empty;
	private string anim_dead = string.Empty;
	private string anim_dead_wait = string.Empty;
	private string anim_dead_revive = string.Empty;
	private string anim_hit = string.Empty;
	private string anim_hit_air_01 = string.Empty;
	private string anim_hit_air_02 = string.Empty;
	private string anim_hit_air_03 = string.Empty;
	private string anim_hit_air_04 = string.Empty;
	private string anim_hit_air_05 = string.Empty;
	private string anim_hit_03 = string.Empty;
	private string anim_hit_04 = string.Empty;
	private string anim_ride_wait = string.Empty;
	private string anim_ride_move = string.Empty;
	private string anim_ride_dead = string.Empty;
	private string anim_ride_dead_wait = string.Empty;
	private string anim_ride_atk = string.Empty;
	private string anim_dodge = string.Empty;
	private string anim_atk_01 = string.Empty;
	private string anim_atk_02 = string.Empty;
	private string anim_atk_03 = string.Empty;
	private string anim_atk_04 = string.Empty;
	private string anim_atk_05 = string.Empty;
	private string anim_atk_05_caught = string.Empty;
	private string anim_skill = string.Empty;
	private string anim_skill_caught = string.Empty;
	private string anim_muso = string.Empty;
	private string anim_muso_caught = string.Empty;
	private string anim_emo = string.Empty;
	private string anim_hit_spear_skill04 = string.Empty;
	private string anim_hit_punch_attack05 = string.Empty;
	private string anim_hit_punch_skill03 = string.Empty;
	private string anim_hit_punch_skill04 = string.Empty;
	private string anim_hit_heavy_attack05 = string.Empty;

	/// <summary>
	/// Drag effects are created once. A non-null field makes BindDragSFX skip re-creation on later
	/// calls.
	/// </summary>
	private GameObject		    _pDragAtk = null;
	private GameObject		    _pDragAtk2 = null;
	/// <summary>
	/// Assigned in Start and Reset. It supplies the movement speed for the idle fallback and the
	/// skillIndex that picks which skill clip to play.
	/// </summary>
	private ICharController	_pCharController = null;
	private bool			    _bDead = false;
	/// <summary>
	/// True while a normal combo step plays, and also during the revive clip, so UpdateAttack ends
	/// both by normalizedTime.
	/// </summary>
	private bool			    _bAtk = false;
	/// <summary>
	/// True during skills and muso moves; with _bAtk it makes UpdateAttack, GetAtkPoseName and
	/// GetAnimaitonSpeed treat _sAction as an attack.
	/// </summary>
	private bool			    _bAtkSkill = false;
	private bool			    _bAtkLast = false;
	private bool			    _bMusoSkill = false;
	/// <summary>
	/// Set from outside through MusoState; it only feeds Invincible.
	/// </summary>
	private bool			    _bMusoState = false;
	private bool			    _bEmo = false;
	/// <summary>
	/// Combo steps requested so far; DidAttack raises it and OnEventAttackNext compares the playing
	/// step against it.
	/// </summary>
	private int				    _iAtkSeqNow = 0;
	/// <summary>
	/// Combo step currently playing; 0 means no combo.
	/// </summary>
	private int				    _iAtkSeq = 0;
	/// <summary>
	/// Clip that counts as the current action. IsDoAction, UpdateAttack, UpdateHit and the buff
	/// events read it. Update clears it when nothing is playing.
	/// </summary>
	private string			    _sAction = string.Empty;
	/// <summary>
	/// Set when DidOutStage is asked while the character is busy; Update calls DidOutStage again
	/// once IsDoAction is false.
	/// </summary>
	private bool			    _bOutStage = false;
	/// <summary>
	/// Copied from a clip event's IP2. Only the value 1 makes _TGPCollideCheck probe the characters
	/// held under T_GP.
	/// </summary>
	private int				    _iCaughtCheckCollider = 0;
	private bool			    _bHit = false;
	private float			    _fHitTime = 0.0f;
	/// <summary>
	/// Numeric code stored per hurt case (1, 5, 4, 2, 3, 8 to 12); here it is only written and
	/// reset to 0.
	/// </summary>
	private int				    _iHitState = 0;
	private HitAnimeState	    _iHitAnime = HitAnimeState.NONE;

	/// <summary>
	/// Extra passes of the air-stay clip. AIRCOMBO sets 2, HITFLY and fly-death set 1.
	/// OnEventHitAirNext counts down at the end of each stay and lands when the count reaches 0.
	/// </summary>
	private int				    _iHitRollCount = 0;
	/// <summary>
	/// Length of the speed-up phase that _HitFeedBackEnd schedules after the hit pause.
	/// </summary>
	private float			    _fHitFeedBackTime = 0.0f;
	/// <summary>
	/// One-shot timers run by Update. Clear() in _ResetSpeed, OnEventNormalHit and DidAttackSkill
	/// cancels any pending speed change.
	/// </summary>
	private List<CDelayFunction> m_listDelayFuntion = new List<CDelayFunction>();
    bool                        _bBuffInvincible = false;
    /// <summary>
    /// Returns true while the action clip plays or any hit stage is set; when it is false, Update
    /// returns the character to move, dead-wait or wait.
    /// </summary>
    public bool IsDoAction() {
        if(this.animation.IsPlaying(_sAction) || _iHitAnime != HitAnimeState.NONE) return true;
        return false;
	}

	/// <summary>
	/// True during the entry or exit clip; attacks, skills, muso and deferred exits all check it.
	/// </summary>
	public bool IsInOutStage() {
		if(!string.IsNullOrEmpty(anim_in) && this.animation.IsPlaying(anim_in)) return true;
		if(!string.IsNullOrEmpty(anim_out) && this.animation.IsPlaying(anim_out)) return true;
		return false;
	}

	/// <summary>
	/// A character with a parent transform, for instance one already attached under another
	/// character's T_GP, cannot be caught again.
	/// </summary>
	public bool CanCatch() {
		if(Invincible || (this.gameObject.transform.parent != null)) return false;
		return true;
	}

    /// <summary>
    /// Attack 5 counts as a catch move only when the motion has a caught variant; the caught clips
    /// themselves always count.
    /// </summary>
    public bool IsUsingCatchSkill() {
        if(string.IsNullOrEmpty(_sAction)) return false;
        if(_sAction == anim_atk_05 && !string.IsNullOrEmpty(anim_atk_05_caught)) return true;
        if(_sAction == anim_atk_05_caught || _sAction == anim_skill_caught || _sAction == anim_skill_caught_2 || _sAction == anim_skill_caught_3) return true;
        return false;
	}

	/// <summary>
	/// Uses the contiguous caught range of HitAnimeState.
	/// </summary>
	public bool IsCaught() {
		if(_iHitAnime >= HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04 && _iHitAnime < HitAnimeState.HIT_MAX) return true;
		return false;
	}

	/// <summary>
	/// For example, base 1.2, buff 1.5 and awake buff 1.0 give 1.8.
	/// </summary>
	public float RealAttackSpeed {
		get { return _fAtkSpeed * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff; }
	}

	public bool IsDodge() {
		if(!string.IsNullOrEmpty(anim_dodge) && this.animation.IsPlaying(anim_dodge)) return true;
		return false;
	}

	public bool EmoState {
		get { return _bEmo; }
	}

	public bool AtkState {
		get { return _bAtk; }
	}

	/// <summary>
	/// True when any one of the three flags is set.
	/// </summary>
	public bool Invincible {
        get { return _bBuffInvincible || _bMusoState || _bMusoAwakeCameraMovement; }
	}

	public bool Dead {
		get { return _bDead; }
	}

	public void SetAtkSpeed(float atk_speed) {
		_fAtkSpeed = atk_speed;
	}

	public void UpdateAtkSpeedBuff(float atk_speed) {
		_fAtkSpeedBuff *= atk_speed;
	}

	/// <summary>
	/// Scales the move clip speed in place, so calls compound. _ChangeAnimationSpeed does not touch
	/// the move clip, so speed resets leave this scaling alone.
	/// </summary>
	public void UpdateMoveSpeedBuff(float move_speed) {
		if(!string.IsNullOrEmpty(anim_move)) this.animation[anim_move].speed *= move_speed;
	}

    #region ICharAnimation Member

    HitAnimeState ICharAnimation.GetHitAnimeState()
    {
        return _iHitAnime;
    }

    bool ICharAnimation.IsAttackSkill()
    {
        return _bAtkSkill;
    }

    bool ICharAnimation.IsMusoSkill()
    {
        return _bMusoSkill;
    }

    #endregion

    /// <summary>
    /// Returns the current clip only for attacks and skills; every other action gives an empty
    /// string.
    /// </summary>
    public string GetAtkPoseName() {
		if(_bAtk || _bAtkSkill) return _sAction;
		else return string.Empty;
	}

    private UnityEngine.Transform _tAPControl;
    public UnityEngine.Vector3 _LastPositionAP;
	/// <summary>
	/// Found once by name among this object and its children, then cached. Unity's overloaded bool
	/// check makes a destroyed cached transform trigger a new search. If nothing is named APControl
	/// the result is null, and the callers read its position directly.
	/// </summary>
	public UnityEngine.Transform APControl
	{
		get{ 
			if(!_tAPControl)
			{
				Transform[] transforms = this.gameObject.GetComponentsInChildren<Transform >();
				foreach(Transform tran in transforms)
				{
					if(tran.name == "APControl")
					{
						_tAPControl = tran;
						break;
					}
				}
			}
			return _tAPControl;
		}
	}
    private UnityEngine.Transform _pTGP;
    UnityEngine.Vector3 _LastPositionTGP;
	/// <summary>
	/// Same lazy lookup for the holder that caught characters are attached to; the == null test
	/// also uses Unity's overload.
	/// </summary>
	private UnityEngine.Transform transformTGP
	{
		get{ 
			if(_pTGP == null)
			{
				Transform[] transforms = this.gameObject.GetComponentsInChildren<Transform >();
				foreach(Transform tran in transforms)
				{
					if(tran.name == "T_GP")
					{
						_pTGP = tran;
						break;
					}
				}
			}
			return _pTGP;
		}
	}
	protected override UnityEngine.Vector3 GetCurrentPos()
	{
		return APControl.position;
	}
	protected override UnityEngine.Transform GetAPControl()
	{
		return APControl;
	}

	public override bool IsPC()
	{
		return _bPC;
	}

	/// <summary>
	/// Speed of the current attack or skill clip, or 1. Effects and projectiles created by
	/// OnEventFlyItem use it so they keep pace with the action.
	/// </summary>
	protected override float GetAnimaitonSpeed()
	{
		if(_bAtk || _bAtkSkill) return this.animation[_sAction].speed;
		return 1.0f;
	}

	public bool IsUsingAttackSkill()
	{
		return _bAtkSkill;
	}

	/// <summary>
	/// Zero when there is no controller, so Update chooses dead-wait or wait instead of move.
	/// </summary>
	private float _GetCurrentSpeed()
	{
		if(_pCharController != null) return _pCharController.GetMoveSpeed();
		return 0.0f;
	}

    public PathFinder _pPathFinder = null;
	/// <summary>
	/// CancelInvoke stops any pending show-time end from running on a destroyed object.
	/// </summary>
	void OnDestroy()
	{
        _pPathFinder = null;
		CancelInvoke();
		MRelease.ClearAllObjectPoint(this);
	}
    /// <summary>
    /// Playable area on the XZ plane for ProcessArtMove. The default covers x and z from -4 to 4;
    /// Init replaces it.
    /// </summary>
    private UnityEngine.Rect _rBoundary = new UnityEngine.Rect(-4, -4, 8, 8);

	/// <summary>
	/// AlwaysAnimate keeps clips and their events running off screen. Hits, attacks and stage exits
	/// only end through events and normalizedTime, so they would stall otherwise.
	/// </summary>
	void Start()
	{
		this.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		// Start reads _bPC, so the controller it picks depends on whether Init has already set it.
		if(_bPC)
			_pCharController = this.GetComponent<CharController>();
		else
			_pCharController = this.GetComponent<NPCController>();
		CharacterController character_controller = this.gameObject.GetComponent<CharacterController>();
		if(character_controller)
            _fCharRadius = (character_controller.radius * this.transform.localScale.x) + 0.01f;
	}

	public void Init(bool ispc, int motion_id, Rect boundary)
	{
		_bPC = ispc;
		_iMotionID = motion_id;
		// Seeds the last anchor position so the first CheckCollider delta is measured from the
		// spawn point.
		_LastPositionAP = this.transform.position; 
        _rBoundary = boundary;
        if (_bPC)
        {
            InitSound((int)GameSoundManager.SFXType.CHARACTER_SELF);
        }
        else
        {
            InitSound((int)GameSoundManager.SFXType.CHARACTER_ENEMY);
        }
		// Each clip name is looked up from its tag and this motion id; the resulting strings index
		// this.animation.
		anim_wait = GetAnimationName((int)AnimationState.ETAG.WAIT, motion_id);
		anim_move = GetAnimationName((int)AnimationState.ETAG.MOVE, motion_id);
		anim_in = GetAnimationName((int)AnimationState.ETAG.FADE_IN, motion_id);
		anim_out = GetAnimationName((int)AnimationState.ETAG.FADE_OUT, motion_id);
		anim_dead = GetAnimationName((int)AnimationState.ETAG.DEAD, motion_id);
		anim_dead_wait = GetAnimationName((int)AnimationState.ETAG.DEAD_WAIT, motion_id);
		anim_dead_revive = GetAnimationName((int)AnimationState.ETAG.DEAD_REVIVE, motion_id);
		anim_hit = GetAnimationName((int)AnimationState.ETAG.HIT, motion_id);
		anim_hit_air_01 = GetAnimationName((int)AnimationState.ETAG.HIT_UNKNOW_01, motion_id);
		anim_hit_air_02 = GetAnimationName((int)AnimationState.ETAG.HIT_UNKNOW_02, motion_id);
		anim_hit_air_03 = GetAnimationName((int)AnimationState.ETAG.HIT_UNKNOW_03, motion_id);
		anim_hit_air_04 = GetAnimationName((int)AnimationState.ETAG.HIT_UNKNOW_04, motion_id);
		anim_hit_air_05 = GetAnimationName((int)AnimationState.ETAG.HIT_UNKNOW_05, motion_id);
		anim_hit_03 = GetAnimationName((int)AnimationState.ETAG.HIT_03, motion_id);
		anim_hit_04 = GetAnimationName((int)AnimationState.ETAG.HIT_04, motion_id);
		anim_dodge = GetAnimationName((int)AnimationState.ETAG.DODGE, motion_id);
		anim_ride_wait = GetAnimationName((int)AnimationState.ETAG.RIDE_WAIT, motion_id);
		anim_ride_move = GetAnimationName((int)AnimationState.ETAG.RIDE_MOVE, motion_id);
		anim_ride_dead = GetAnimationName((int)AnimationState.ETAG.RIDE_DEAD, motion_id);
		anim_ride_dead_wait = GetAnimationName((int)AnimationState.ETAG.RIDE_DEAD_WAIT, motion_id);
		anim_ride_atk = GetAnimationName((int)AnimationState.ETAG.RIDE_ATTACK, motion_id);
		anim_atk_01 = GetAnimationName((int)AnimationState.ETAG.ATTACK_01, motion_id);
		anim_atk_02 = GetAnimationName((int)AnimationState.ETAG.ATTACK_02, motion_id);
		anim_atk_03 = GetAnimationName((int)AnimationState.ETAG.ATTACK_03, motion_id);
		anim_atk_04 = GetAnimationName((int)AnimationState.ETAG.ATTACK_04, motion_id);
		anim_atk_05 = GetAnimationName((int)AnimationState.ETAG.ATTACK_05, motion_id);
		anim_atk_05_caught = GetAnimationName((int)AnimationState.ETAG.ATTACK_05_CAUGHT, motion_id);
		anim_skill = GetAnimationName((int)AnimationState.ETAG.SKILL, motion_id);
		anim_skill_caught = GetAnimationName((int)AnimationState.ETAG.SKILL_CAUGHT, motion_id);
		anim_muso = GetAnimationName((int)AnimationState.ETAG.MUSO, motion_id);
		anim_muso_caught = GetAnimationName((int)AnimationState.ETAG.MUSO_CAUGHT, motion_id);
		anim_emo = GetAnimationName((int)AnimationState.ETAG.EMO, motion_id);
		anim_hit_spear_skill04 = GetAnimationName((int)AnimationState.ETAG.HIT_CAUGHT_SPEAR_SKILL04, motion_id);
		anim_hit_punch_attack05 = GetAnimationName((int)AnimationState.ETAG.HIT_CAUGHT_PUNCH_ATTACK05, motion_id);
		anim_hit_punch_skill03 = GetAnimationName((int)AnimationState.ETAG.HIT_CAUGHT_PUNCH_SKILL03, motion_id);
		anim_hit_punch_skill04 = GetAnimationName((int)AnimationState.ETAG.HIT_CAUGHT_PUNCH_SKILL04, motion_id);
		anim_hit_heavy_attack05 = GetAnimationName((int)AnimationState.ETAG.HIT_CAUGHT_HEAVY_ATTACK05, motion_id);
        anim_skill_2 = GetAnimationName((int)AnimationState.ETAG.SKILL_2, motion_id);
        anim_skill_caught_2 = GetAnimationName((int)AnimationState.ETAG.SKILL_CAUGHT_2, motion_id);
        anim_skill_3 = GetAnimationName((int)AnimationState.ETAG.SKILL_3, motion_id);
        anim_skill_caught_3 = GetAnimationName((int)AnimationState.ETAG.SKILL_CAUGHT_3, motion_id);

		this.animation.Play(anim_wait);
	}

	/// <summary>
	/// Repeats Start's setup, clears death and hit state, then OnEventAttackEnd stops every clip
	/// and clears the action flags.
	/// </summary>
	void Reset()
	{
		this.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		if(_bPC)
			_pCharController = this.GetComponent<CharController>();
		else
			_pCharController = this.GetComponent<NPCController>();
		CharacterController character_controller = this.gameObject.GetComponent<CharacterController>();
		if(character_controller)
            _fCharRadius = (character_controller.radius * this.transform.localScale.x) + 0.01f;
		_bDead = false;
		_iHitState = 0;
		_iHitAnime = HitAnimeState.NONE;
		_bHit = false;
		OnEventAttackEnd();
	}

	/// <summary>
	/// Each drag effect is attached to this object's bones through AttachBonePosition when the
	/// prefab carries one; an empty name skips that slot.
	/// </summary>
	public void BindDragSFX(string weapon_sfx, string drag_sfx, string drag_sfx_2)
	{
		if(_pDragAtk == null && !string.IsNullOrEmpty(drag_sfx))
		{
			_pDragAtk = CreateMySFX(drag_sfx);
			if(_pDragAtk != null)
			{
				AttachBonePosition attach = _pDragAtk.GetComponent<AttachBonePosition>();
				if(attach)
				{
					attach.Target = this.gameObject;
					attach.Attach();
				}
			}
		}

		if(_pDragAtk2 == null && !string.IsNullOrEmpty(drag_sfx_2))
		{
			_pDragAtk2 = CreateMySFX(drag_sfx_2);
			if(_pDragAtk2 != null)
			{
				AttachBonePosition attach = _pDragAtk2.GetComponent<AttachBonePosition>();
				if(attach)
				{
					attach.Target = this.gameObject;
					attach.Attach();
				}
			}
		}
	}

	/// <summary>
	/// Order matters. Delayed callbacks run first, then attack, hit and emote endings, and only
	/// then the idle fallback, so a finished action is cleared before the idle check in the same
	/// frame.
	/// </summary>
	void Update()
	{
        // Each entry is removed before its callback runs. A callback that adds an entry, as
        // _HitFeedBackEnd does, appends it and the loop reaches it in the same frame. A callback
        // that clears the list ends the loop. Entries with no callback are never removed except by
        // Clear.
        for (int i = 0; i < m_listDelayFuntion.Count; i++)
        {
            CDelayFunction delayFunc = m_listDelayFuntion[i];
            delayFunc.fTime += Time.deltaTime;
            if (delayFunc.fTime >= delayFunc.fActiveTime && delayFunc.OnHitFeedBack != null)
            {
                m_listDelayFuntion.RemoveAt(i);
                i--;
                delayFunc.OnHitFeedBack();
            }
        }
		UpdateAttack();
		UpdateHit();
		UpdateEmo();
		// A pending exit takes priority over returning to idle.
		if(!IsDoAction())
		{
			if(_bOutStage)
			{
				_bOutStage = false;
				DidOutStage();
			}
			else
			{
				_sAction = string.Empty;
				
				// Above 0.1 the move clip plays; otherwise a dead character shows dead-wait and a
				// living one shows wait.
				if(_GetCurrentSpeed() > 0.1f)
				{
					if(!string.IsNullOrEmpty(anim_move) && !this.animation.IsPlaying(anim_move)) this.animation.CrossFade(anim_move);
				}
				else if(_bDead && !this.animation.IsPlaying(anim_dead_wait)) this.animation.CrossFade(anim_dead_wait);
				else if(!this.animation.IsPlaying(anim_wait)) this.animation.CrossFade(anim_wait);
			}
		}
	}

	/// <summary>
	/// Attack, skill and dodge clips use ClampForever, which keeps them playing on their last
	/// frame. normalizedTime &gt; 1 is therefore the only end signal, and without this check the
	/// action would never finish.
	/// </summary>
	private void UpdateAttack()
	{
		if(_bAtk || _bAtkSkill)
		{
			if(this.animation[_sAction].normalizedTime > 1.0f) OnEventAttackEnd();
		}
		else if(IsDodge())
		{
			if(this.animation[anim_dodge].normalizedTime > 1.0f) OnEventAttackEnd();
		}
	}

	/// <summary>
	/// A ground hit ends only when its clip has stopped and _fHitTime is spent. For example, a 0.2
	/// s hit clip under HIT_BACK's 0.3 s timer ends after about 0.3 s. Air and caught stages are
	/// not cleared here; clip events advance them.
	/// </summary>
	private void UpdateHit()
	{
		if(_bHit)
		{
			if(this.animation.IsPlaying(_sAction) || _fHitTime > 0.0f)
			{
				_fHitTime -= Time.deltaTime;
			}
			else if(_iHitAnime == HitAnimeState.HIT_BACK
			        || _iHitAnime == HitAnimeState.HIT_EARTHSHOCK
			        || _iHitAnime == HitAnimeState.HIT_NOIZE
			        || _iHitAnime == HitAnimeState.HIT_AIR_STAND_UP)
			{
				// Movement and facing are released only if no attack has started in the meantime.
				if(!_bAtk && !_bAtkSkill)
				{
					this.SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
					this.SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
					this.SendMessage("HideDragAll", SendMessageOptions.DontRequireReceiver);
				}
				_iHitState = 0;
				_iHitAnime = HitAnimeState.NONE;
				_bHit = false;
			}
		}
	}

	/// <summary>
	/// The emote clip plays once; when it stops, the emote flag clears and the receivers are told.
	/// </summary>
	private void UpdateEmo()
	{
		if(_bEmo && !this.animation.IsPlaying(anim_emo))
		{
			this.SendMessage("UnFreeEmo", SendMessageOptions.DontRequireReceiver);
			_bEmo = false;
		}
	}

	/// <summary>
	/// Runs after the animation has been sampled, so the anchor positions reflect this frame's
	/// pose.
	/// </summary>
	void LateUpdate()
	{
		CheckCollider();
	}

	/// <summary>
	/// This moves the root object to where the animation has taken the APControl anchor, then puts
	/// the anchor back on the root. If the new spot is outside _rBoundary, only the anchor is put
	/// back on the root, so the root does not move.
	/// </summary>
	void ProcessArtMove()
	{
		UnityEngine.Transform apControl = APControl;
		UnityEngine.Vector3 dir = apControl.position - this.gameObject.transform.position;
		float moveDist = dir.magnitude;
		// newPos works out to the anchor's position. A zero dir normalizes to zero, so the root
		// stays where it is.
		UnityEngine.Vector3 newPos = this.gameObject.transform.position + dir.normalized * moveDist;
		Vector2 charPos = new Vector2 (newPos.x, newPos.z);
		if(_rBoundary.Contains(charPos))
		{
			this.gameObject.transform.position = newPos;
			apControl.position = this.gameObject.transform.position;
		}
		else
		{
			apControl.position = this.gameObject.transform.position;
		}
	}

	/// <summary>
	/// Probes only during actions that move the anchor: attacks, skills, emotes, dodges and the
	/// entry clip. One probe sits at the anchor and one lies two radii ahead along this frame's
	/// horizontal travel. The if-condition is true exactly when the ahead probe is blocked. For
	/// example, if the anchor moved (0.05, 0, 0.1) this frame into a blocked spot, the root shifts
	/// by (-0.05, 0, -0.1).
	/// </summary>
	void CheckCollider ()
	{
		if(_pPathFinder == null) return;
		if(_bAtk || _bAtkSkill || EmoState || this.animation.IsPlaying(anim_dodge) || this.animation.IsPlaying(anim_in))
		{
			UnityEngine.Transform APC = APControl;
			UnityEngine.Vector3 deltaPos = APC.position - _LastPositionAP;
			deltaPos.y = 0.0f;
			bool block1 = _pPathFinder.CheckObstacle(APC.position);
			bool block2 = _pPathFinder.CheckObstacle(APC.position + deltaPos.normalized * _fCharRadius * 2.0f);
			if( block1 && block2 || block2)
			{
				UnityEngine.Vector3 upos = APC.position - _LastPositionAP;
				upos.y = 0;
				transform.position -= upos;
			}
		}
		// Updated every frame, even when not probing, so the next delta always covers a single
		// frame.
		_LastPositionAP = APControl.position;

		_TGPCollideCheck();

	}

    /// <summary>
    /// While mode 1 is active, each held child that has a CharAnimation is probed like the
    /// character itself, and the T_GP holder is shifted back horizontally when either probe is
    /// blocked. Each child's anchor then becomes the reference for the next comparison. Outside
    /// mode 1 the holder's own position is tracked instead.
    /// </summary>
    void _TGPCollideCheck()
    {
        if (_iCaughtCheckCollider == 1)
        {
            for (int i = 0; i < transformTGP.childCount; i++)
            {
                Transform child = (Transform)transformTGP.GetChild(i);
                CharAnimation anim = child.GetComponent<CharAnimation>();
                if (anim != null)
                {
                    UnityEngine.Transform APC = anim.APControl;
                    Vector3 deltaPos = APC.position - _LastPositionTGP;
                    bool block1 = _pPathFinder.CheckObstacle(APC.position);
                    bool block2 = _pPathFinder.CheckObstacle(APC.position + deltaPos.normalized * _fCharRadius * 2.0f);
                    if (block1 || block2)
                    {
                        Vector3 upos = new Vector3(APC.position.x - _LastPositionTGP.x, 0.0f, APC.position.z - _LastPositionTGP.z);
                        transformTGP.position -= upos;
                    }
                    _LastPositionTGP = APC.position;
                }
            }
        }
        else
        {
            _LastPositionTGP = transformTGP.position;
        }
    }

	/// <summary>
	/// Forwards the clip's attack-point event, data included, to the OnAttack receivers.
	/// </summary>
	void OnEventAttackPoint(AnimationEvent evt)
	{
		this.SendMessage("OnAttack", evt, SendMessageOptions.DontRequireReceiver);
	}

	void OnEventAttackLockMove()
	{
		this.SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);
	}

	void OnEventAttackUnLockMove()
	{
		this.SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
	}

	void OnEventAttackLockFace()
	{
		this.SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);
	}

	void OnEventAttackUnLockFace()
	{
		this.SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Clip event near the end of a combo step. Example: two presses during step 1 give _iAtkSeqNow
	/// 2. The event raises _iAtkSeq to 2 and plays step 2. At step 2's event _iAtkSeq becomes 3,
	/// which exceeds 2, so the counters reset and UpdateAttack ends the clip. ProcessArtMove first
	/// bakes the root motion so the next clip starts from the new spot.
	/// </summary>
	void OnEventAttackNext()
	{
		_iAtkSeq++;
		if(_iAtkSeq <= _iAtkSeqNow)
		{
			ProcessArtMove();
			_PlayAttack(_iAtkSeq);
		}
		else
		{
			_ResetNormalAttack();
		}
	}

	/// <summary>
	/// Common exit for every action. It releases held characters, bakes root motion, stops all
	/// clips and snaps to wait with no fade, clears attack, skill, muso, emote and invincibility
	/// flags, and resets the combo. It then tells receivers to free movement, facing and emote.
	/// </summary>
	void OnEventAttackEnd()
	{
		// Without this, caught characters would stay parented and keep following this character
		// after the move.
		transformTGP.DetachChildren();
		ProcessArtMove();
		this.animation.Stop ();
		this.animation.CrossFade (anim_wait, 0.0f);
		_sAction = string.Empty;
		_bEmo = false;
		_bAtk = false;
        // The combo UI is closed only when a player skill ends while counting is on.
        if (_bAtkSkill && _bPC && ABFMainController.Instance.isCountCombo)
        {
            ABFMainController.Instance.HideCombo();
            ABFMainController.Instance.isCountCombo = false;
        }
		_bAtkSkill = false;
		_bMusoSkill = false;
		_bBuffInvincible = false;

        _bIsShowTime = false;
        _iCaughtCheckCollider = 0;
        _ResetNormalAttack();

        // The SlowAnimation message is skipped while PauseController reports slow animation.
        if (!PauseController.Instance.IsSlowAnimation)
            this.SendMessage("SlowAnimation", 1.0, SendMessageOptions.DontRequireReceiver);
		this.SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
		this.SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
		this.SendMessage("UnFreeEmo", SendMessageOptions.DontRequireReceiver);
		this.SendMessage("AttackEnd", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Clip event that advances the air chain: UP, STAY (repeated while the roll count stays above
	/// 0), DOWN, DOWN_WAIT, STAND_UP; UpdateHit then clears STAND_UP. With AIRCOMBO's count of 2
	/// the stay clip plays twice; with HITFLY's count of 1 it plays once. Caught states also end
	/// here into DOWN_WAIT.
	/// </summary>
	void OnEventHitAirNext()
	{
		if(_iHitAnime == HitAnimeState.HIT_AIR_UP)
		{
			_iHitAnime = HitAnimeState.HIT_AIR_STAY;
			this.animation.Play(anim_hit_air_02, PlayMode.StopAll);
			PlayAnimationEvent((int)AnimationState.ETAG.HIT_UNKNOW_02);
			_sAction = anim_hit_air_02;
			_bHit = true;
		}
		else if(_iHitAnime == HitAnimeState.HIT_AIR_STAY)
		{
			// Pre-decrement: a count of 1 lands on this event; a count of 2 replays the stay clip
			// once more.
			if(--_iHitRollCount == 0)
			{
				_iHitAnime = HitAnimeState.HIT_AIR_DOWN;
				this.animation.Play(anim_hit_air_03,PlayMode.StopAll);
				PlayAnimationEvent((int)AnimationState.ETAG.HIT_UNKNOW_03);
				_sAction = anim_hit_air_03;
				this.SendMessage("OnHitReact",1, SendMessageOptions.DontRequireReceiver);
				_bHit = true;
			}
			else
			{
				this.animation.Stop();
				this.animation.Play(anim_hit_air_02, PlayMode.StopAll);
				PlayAnimationEvent((int)AnimationState.ETAG.HIT_UNKNOW_02);
				_sAction = anim_hit_air_02;
				_bHit = true;
			}
		}
		else if(_iHitAnime == HitAnimeState.HIT_AIR_DOWN || _iHitAnime >= HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04)
		{
			// A dead non-player that lands is pooled after 0.5 s when it is an enemy or scene
			// object, or else destroyed after 0.5 s; a dead player stays down.
			if(!_bDead)
			{
				ProcessArtMove();
				if(_iHitAnime >= HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04)
					this.SendMessage("OnHitReact",0, SendMessageOptions.DontRequireReceiver);
				_iHitAnime = HitAnimeState.HIT_AIR_DOWN_WAIT;
				this.animation.Play(anim_hit_air_04, PlayMode.StopAll);
				PlayAnimationEvent((int)AnimationState.ETAG.HIT_UNKNOW_04);
				_sAction = anim_hit_air_04;
				_bHit = true;
			}
			else if(!IsPC())
			{
				CharacterAttribute attribute = this.GetComponent<CharacterAttribute>();
				if(attribute.IsEnemy || attribute.IsSceneObj)
				{
                    PoolUnit pool_unit = this.GetComponent<PoolUnit>();
					if(pool_unit)
                    {
                        pool_unit._Time = 0.5f;
                        pool_unit.enabled = true;
                    }
                    else
					    Destroy (this.gameObject, 0.5f);
				}
			}
		}
		else if(_iHitAnime == HitAnimeState.HIT_AIR_DOWN_WAIT)
		{
			_iHitAnime = HitAnimeState.HIT_AIR_STAND_UP;
			// Once makes the clip stop at its end, which is what UpdateHit waits for before
			// clearing the hit.
			this.animation[anim_hit_air_05].wrapMode = WrapMode.Once;
			this.animation.Play(anim_hit_air_05, PlayMode.StopAll);
			PlayAnimationEvent((int)AnimationState.ETAG.HIT_UNKNOW_05);
			_sAction = anim_hit_air_05;
			_bHit = true;
		}
	}

	/// <summary>
	/// Bakes root motion and frees the character at the end of an air clip; a dead character is not
	/// put back to wait.
	/// </summary>
	void OnEventHitAirEnd()
	{
		ProcessArtMove();
		this.SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
		this.SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
		if(!_bDead)
		{
			this.animation.Play(anim_wait);
		}
	}

	void OnEventAttackCharge()
	{
		this.SendMessage("Charge", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Ends an exit: drops the invincibility buff, notifies receivers, deactivates the object and
	/// removes it from BeCoverManager when one exists.
	/// </summary>
	void OnEventSwitchOut()
	{
		_bBuffInvincible = false;
		this.SendMessage("SwitchOut", SendMessageOptions.DontRequireReceiver);
		this.gameObject.SetActive(false);
        if (BeCoverManager.Instance)
        {
            BeCoverManager.Instance.unRegister(this.GetComponent<BeCoverDisplay>());
        }
	}

	/// <summary>
	/// The clip's string parameter is parsed as frame data; IP2 sets the mode for _TGPCollideCheck.
	/// </summary>
	void OnEventCaughtCheckCollider(AnimationEvent evt)
	{
		BscFrameData data = new BscFrameData();
		data.Deserialize(evt.stringParameter);
		_iCaughtCheckCollider = data.IP2;
	}

	/// <summary>
	/// Points the main camera's SmoothFollow at the main player's anchor, whichever character fires
	/// the event.
	/// </summary>
	void OnEventSetCameraTargetToPlayer(AnimationEvent evt)
	{
		GameObject go = GameObject.FindGameObjectWithTag("main_control");
		if(go != null)
		{
			ABFMainController ctrl = go.GetComponent<ABFMainController>();
			SmoothFollow smoothFollow = Camera.main.GetComponent<SmoothFollow>();
			CharAnimation anim = ctrl.MainPC.GetComponent<CharAnimation>();
			if(anim != null)
			{
				smoothFollow.FocusOn(anim.APControl, false);
			}
		}
	}

    /// <summary>
    /// SP1 names a bone; FP1 to FP3 give its local position and FP4 to FP6 its local Euler angles.
    /// The search does not stop at the first match, so the last transform with that name wins.
    /// </summary>
    void OnEventResetBonePosition(AnimationEvent evt)
    {
        BscFrameData data = new BscFrameData();
        data.Deserialize(evt.stringParameter);
        if (data.SP1.Length > 0)
        {
            Transform bone = null;
            Transform[] transforms = this.GetComponentsInChildren<Transform>();
            foreach (Transform tran in transforms)
            {
                if (tran.name == data.SP1)
                {
                    bone = tran;
                }
            }
            if (bone != null)
            {
                bone.localPosition = new Vector3(data.FP1, data.FP2, data.FP3);
                bone.localEulerAngles = new Vector3(data.FP4, data.FP5, data.FP6);
            }
            else
            {
                Debug.LogWarning("BSC Reset Bone Position: Bone name " + data.SP1 + " does not existed!");
            }
        }
    }

	void OnEventBuffInvincible()
	{
		_bBuffInvincible = true;
	}

	/// <summary>
	/// Ignored during the exit clip, so a character leaving the stage stays invincible until
	/// OnEventSwitchOut clears the buff.
	/// </summary>
	void OnEventBuffUnInvincible()
	{
		if(_sAction != anim_out && _bBuffInvincible)
		{
			_bBuffInvincible = false;
		}
	}

	void OnEventBuffEnd()
	{
		if(_sAction != anim_out && _bBuffInvincible)
		{
			_bBuffInvincible = false;
		}
	}

	/// <summary>
	/// Releases the held characters before telling the main controller to move on. It walks
	/// backward because unparenting shifts later child indexes. Each released child takes this
	/// character's rotation, is put at height 0.1 and gets its own slow motion at 0.3.
	/// </summary>
	void OnEventMusoCallNext()
	{
		GameObject go = GameObject.FindGameObjectWithTag("main_control");
		if(go)
		{
			if(transformTGP.childCount > 0)
			{
				for(int i = transformTGP.childCount - 1; i >= 0; i--)
				{
					Transform child = transformTGP.GetChild(i);
					if(child.name != "T_GP")
					{
						child.transform.parent = null;
                        child.transform.localEulerAngles = transform.localEulerAngles;
                        Vector3 pos = child.transform.position;
                        if (pos.y != 0.1f)
                        {
                            child.transform.position = new Vector3(child.transform.position.x, 0.1f, child.transform.position.z);
                        }
						PauseController.Instance.SlowAnimation(true, 0.3f, child.gameObject);
					}
				}
			}
			go.SendMessage("MusoCallNext", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Ends the muso flag and invincibility here, then asks the main controller to start the muso
	/// exit.
	/// </summary>
	void OnEventMusoOutStage()
	{
		_bMusoSkill = false;
		_bBuffInvincible = false;
		GameObject go = GameObject.FindGameObjectWithTag("main_control");
		if(go)
		{
			go.SendMessage("MusoCallOutStage", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnEventCurePoint(AnimationEvent evt)
	{
		this.SendMessage("OnCureEvent", evt, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// SP1 names the projectile effect and FP3 + 2 is passed as its position value. The projectile
	/// gets this character, the event, the current action speed and whether a skill is active.
	/// </summary>
	void OnEventFlyItem(AnimationEvent evt)
	{
		BscFrameData bscFrame = new BscFrameData();
		bscFrame.Deserialize(evt.stringParameter);
		GameObject flyItemObj = CreateMySFX(bscFrame.SP1);
		_SetSFXPosition(flyItemObj,bscFrame.FP3 + 2,false,false);
		_SetSFXSpeed(flyItemObj,GetAnimaitonSpeed());
		var projectile = flyItemObj.GetComponent<ProjectileComponent>();
		projectile.Initialize(this.gameObject, evt, GetAnimaitonSpeed(), _bAtkSkill);
	}

	/// <summary>
	/// Called when this character's attack lands. The target's IP2 code picks the catch follow-up:
	/// 101 and 104 switch to the attack-5 caught clip, and 100, 102 and 103 switch to the caught
	/// clip of the current skill index. During a muso move both groups use the muso caught clip at
	/// speed 1. Other codes change nothing.
	/// </summary>
	void OnHitTarget(BscFrameData frame_data)
	{
		if(_bDead) return;
		switch(frame_data.IP2)
		{
		case 101:
		case 104:
            _bBuffInvincible = true;
			if(!_bMusoSkill)
			{
				this.animation[anim_atk_05_caught].wrapMode = WrapMode.ClampForever;
				this.animation[anim_atk_05_caught].speed = _fAtkSpeed * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff;
				// Frame is assigned to AnimationState.time, so the follow-up starts that many
				// seconds into the clip and its event clip is started at the same point.
				this.animation[anim_atk_05_caught].time = frame_data.Frame;
				this.animation.Play(anim_atk_05_caught,PlayMode.StopAll);
				_sAction = anim_atk_05_caught;
				PlayCatchAnimationEvent((int)AnimationState.ETAG.ATTACK_05_CAUGHT,this.animation[anim_atk_05_caught].speed,frame_data.Frame);
			}
			else
			{
				this.animation[anim_muso_caught].wrapMode = WrapMode.ClampForever;
				this.animation[anim_muso_caught].speed = 1.0f;
				this.animation[anim_muso_caught].time = frame_data.Frame;
				this.animation.Play(anim_muso_caught,PlayMode.StopAll);
				_sAction = anim_muso_caught;
				PlayCatchAnimationEvent((int)AnimationState.ETAG.MUSO_CAUGHT, 1.0f, frame_data.Frame);
			}
			break;
		case 100:
		case 102:
		case 103:
            _bBuffInvincible = true;
			if(!_bMusoSkill)
			{
				string skill_caught = GetSkillCaught();
				int animeId = GetSkillCaughtAnimeID();
				this.animation[skill_caught].wrapMode = WrapMode.ClampForever;
				this.animation[skill_caught].speed = _fAtkSpeed * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff;
				this.animation[skill_caught].time = frame_data.Frame;
				this.animation.Play(skill_caught,PlayMode.StopAll);
				_sAction = skill_caught;
				PlayCatchAnimationEvent(animeId,this.animation[skill_caught].speed,frame_data.Frame);
			}
			else
			{
				this.animation[anim_muso_caught].wrapMode = WrapMode.ClampForever;
				this.animation[anim_muso_caught].speed = 1.0f;
				this.animation[anim_muso_caught].time = frame_data.Frame;
				this.animation.Play(anim_muso_caught,PlayMode.StopAll);
				_sAction = anim_muso_caught;
				PlayCatchAnimationEvent((int)AnimationState.ETAG.MUSO_CAUGHT,1.0f,frame_data.Frame);
			}
			break;
		}
	}

	/// <summary>
	/// Hit effects are skipped for the dead; each variant below only differs in where the effect
	/// name comes from.
	/// </summary>
	void OnHitWithEvent(AnimationEvent evt)
	{
		if(_bDead) return;
		OnEventHitSFX(evt);
	}

    void OnHitWithTrap()
    {
        if (_bDead) return;
        OnEventHitSFX("hit_blade_s");
    }

    void OnHitWithPyroblast(string sfx_name)
    {
        if (_bDead) return;
        OnEventHitSFX(sfx_name);
    }

	void OnHitWithFlyItem(AnimationEvent evt)
	{
		if(_bDead) return;

		BscFrameData enemyHitinfo = new BscFrameData();
		enemyHitinfo.Deserialize(evt.stringParameter);
		OnEventHitSFX(enemyHitinfo.SP2);
	}

	void OnBlockWithEvent()
	{
		if(_bDead) return;
		OnEventHitSFX("block");
	}

	void OnShieldBlockWithEvent(string str)
	{
		if( _bDead ) return;
		OnEventHitSFX( str );
		GameSoundManager.Instance.PlayOneShot("shield_2", APControl.position);
		// Also shows a translated text from CommonData through the HealthController's damage-info
		// display.
		this.gameObject.GetComponent<HealthController>().AddDamageInfo(CommonData.Instance.TranslatedString(34));
	}

	/// <summary>
	/// Order matters. Gates come first, then a player's speed reset. A held character can only be
	/// hit out of its hold by a muso hurt. Any attack, emote or dodge is then ended, the new
	/// reaction clip starts, and only at the end is the controller told, so it sees the new hit
	/// stage.
	/// </summary>
	void OnHurtWithEvent(CHurtInfo hurt_info)
	{
		if(_bDead || hurt_info == null || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE) return;
		// While awake, only holds (the caught range) get through.
		if(_bMusoAwake && hurt_info.m_HurtState < CHurtInfo.HurtState.CAUGHT_SPEAR_SKILL04)
        {
            return;
        }
		if(_bPC) _ResetSpeed();
        // A muso hurt on a held character bakes root motion, stops the caught clip and clears the
        // action so the new reaction below can take over.
        if (_iHitAnime >= HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04)
        {
            if (!hurt_info.m_bMuso)
                return;
            else
            {
                ProcessArtMove();
                this.animation.Stop();
                _sAction = string.Empty;
                _iCaughtCheckCollider = 0;
            }
        }
        if (_bAtk || _bAtkSkill || EmoState || this.animation.IsPlaying(anim_dodge))
        {
			OnEventAttackEnd();
        }
		switch(hurt_info.m_HurtState)
		{
		case CHurtInfo.HurtState.HITBACK:
			// Ground reactions never replace rising or staying in the air, so an airborne
			// character keeps its air chain.
			if(_iHitAnime != HitAnimeState.HIT_AIR_UP && _iHitAnime != HitAnimeState.HIT_AIR_STAY) 
			{
				// Only HIT_BACK sets the minimum hit time that UpdateHit waits out.
				_fHitTime = _fHitMaxTime;
				_iHitState = 1;
				_iHitAnime = HitAnimeState.HIT_BACK;
				this.animation.Stop();
				this.animation[anim_hit].wrapMode = WrapMode.Once;
				this.animation.Play(anim_hit, PlayMode.StopAll);
				PlayAnimationEvent((int)AnimationState.ETAG.HIT);
				_sAction = anim_hit;
				_bHit = true;
			}
			break;
		case CHurtInfo.HurtState.NOIZE:
			if(_iHitAnime != HitAnimeState.HIT_AIR_UP && _iHitAnime != HitAnimeState.HIT_AIR_STAY) 
			{
				_iHitState = 5;
				_iHitAnime = HitAnimeState.HIT_NOIZE;
				this.animation[anim_hit_03].wrapMode = WrapMode.Once;
				this.animation.Play(anim_hit_03, PlayMode.StopAll);
				PlayAnimationEvent((int)AnimationState.ETAG.HIT_03);
				_sAction = anim_hit_03;
				_bHit = true;
			}
			break;
		case CHurtInfo.HurtState.EARTHSHOCK:
			if(_iHitAnime != HitAnimeState.HIT_AIR_UP && _iHitAnime != HitAnimeState.HIT_AIR_STAY) 
			{
				_iHitState = 4;
				_iHitAnime = HitAnimeState.HIT_EARTHSHOCK;
				this.animation[anim_hit_04].wrapMode = WrapMode.Once;
				this.animation.Play(anim_hit_04, PlayMode.StopAll);
				PlayAnimationEvent((int)AnimationState.ETAG.HIT_04);
				_sAction = anim_hit_04;
				_bHit = true;
			}
			break;
		case CHurtInfo.HurtState.AIRCOMBO:
			_iHitState = 2;
			// An airborne target is not restarted; refreshing the count to 2 makes the next stay
			// event replay the stay clip.
			if(_iHitAnime == HitAnimeState.HIT_AIR_UP || _iHitAnime == HitAnimeState.HIT_AIR_STAY)
			{
				_iHitRollCount = 2;
			}
			else
			{
				_iHitAnime = HitAnimeState.HIT_AIR_UP;
				this.animation[anim_hit_air_01].wrapMode = WrapMode.Once;
				this.animation.Play(anim_hit_air_01, PlayMode.StopAll);
				PlayAnimationEvent((int)AnimationState.ETAG.HIT_UNKNOW_01);
				_sAction = anim_hit_air_01;
				_bHit = true;
				_iHitRollCount = 2;
			}
			break;
		case CHurtInfo.HurtState.HITFLY:
			_iHitState = 3;
			// An airborne target restarts the stay clip with a count of 1, so the next stay event
			// lands it.
			if(_iHitAnime == HitAnimeState.HIT_AIR_UP || _iHitAnime == HitAnimeState.HIT_AIR_STAY)
			{
				this.animation.Stop();
				_iHitAnime = HitAnimeState.HIT_AIR_STAY;
				this.animation[anim_hit_air_02].wrapMode = WrapMode.Once;
				this.animation.Play(anim_hit_air_02, PlayMode.StopAll);
				PlayAnimationEvent((int)AnimationState.ETAG.HIT_UNKNOW_02);
				_sAction = anim_hit_air_02;
				_bHit = true;
				_iHitRollCount = 1;
			}
			else
			{
				_iHitAnime = HitAnimeState.HIT_AIR_UP;
				this.animation[anim_hit_air_01].wrapMode = WrapMode.Once;
				this.animation.Play(anim_hit_air_01, PlayMode.StopAll);
				PlayAnimationEvent((int)AnimationState.ETAG.HIT_UNKNOW_01);
				_sAction = anim_hit_air_01;
				_bHit = true;
				_iHitRollCount = 1;
			}
			break;
		case CHurtInfo.HurtState.CAUGHT_SPEAR_SKILL04:
			// localPosition zero puts the character on its parent's origin when it has one, or on
			// the world origin otherwise.
			this.gameObject.transform.localPosition = new Vector3(0,0,0);
			_iHitState = 8;
			_iHitAnime = HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04;
			this.animation[anim_hit_spear_skill04].wrapMode = WrapMode.Once;
			// Start time and speed come from the hurt info so the victim's clip runs in step with
			// the attacker's caught clip.
			this.animation[anim_hit_spear_skill04].time = hurt_info.m_fCaugthTime;
			this.animation[anim_hit_spear_skill04].speed = hurt_info.m_fAnimeSpeed;
			this.animation.Play(anim_hit_spear_skill04, PlayMode.StopAll);
			PlayAnimationEvent((int)AnimationState.ETAG.HIT_CAUGHT_SPEAR_SKILL04);
			_sAction = anim_hit_spear_skill04;
			_bHit = true;
			break;
		case CHurtInfo.HurtState.CAUGHT_PUNCH_ATTACK05:
			this.gameObject.transform.localPosition = new Vector3(0,0,0);
			_iHitState = 9;
			_iHitAnime = HitAnimeState.HIT_CAUGHT_PUNCH_ATTACK05;
			this.animation[anim_hit_punch_attack05].wrapMode = WrapMode.Once;
			this.animation[anim_hit_punch_attack05].time = hurt_info.m_fCaugthTime;
			this.animation[anim_hit_punch_attack05].speed = hurt_info.m_fAnimeSpeed;
			this.animation.Play(anim_hit_punch_attack05, PlayMode.StopAll);
			PlayAnimationEvent((int)AnimationState.ETAG.HIT_CAUGHT_PUNCH_ATTACK05);
			_sAction = anim_hit_punch_attack05;
			_bHit = true;
			break;
		case CHurtInfo.HurtState.CAUGHT_PUNCH_SKILL03:
			this.gameObject.transform.localPosition = new Vector3(0,0,0);
			_iHitState = 10;
			_iHitAnime = HitAnimeState.HIT_CAUGHT_PUNCH_SKILL03;
			this.animation[anim_hit_punch_skill03].wrapMode = WrapMode.Once;
			this.animation[anim_hit_punch_skill03].time = hurt_info.m_fCaugthTime;
			this.animation[anim_hit_punch_skill03].speed = hurt_info.m_fAnimeSpeed;
			this.animation.Play(anim_hit_punch_skill03, PlayMode.StopAll);
			PlayAnimationEvent((int)AnimationState.ETAG.HIT_CAUGHT_PUNCH_SKILL03);
			_sAction = anim_hit_punch_skill03;
			_bHit = true;
			break;
		case CHurtInfo.HurtState.CAUGHT_PUNCH_SKILL04:
			this.gameObject.transform.localPosition = new Vector3(0,0,0);
			_iHitState = 11;
			_iHitAnime = HitAnimeState.HIT_CAUGHT_PUNCH_SKILL04;
			this.animation[anim_hit_punch_skill04].wrapMode = WrapMode.Once;
			this.animation[anim_hit_punch_skill04].time = hurt_info.m_fCaugthTime;
			this.animation[anim_hit_punch_skill04].speed = hurt_info.m_fAnimeSpeed;
			this.animation.Play(anim_hit_punch_skill04, PlayMode.StopAll);
			PlayAnimationEvent((int)AnimationState.ETAG.HIT_CAUGHT_PUNCH_SKILL04);
			_sAction = anim_hit_punch_skill04;
			// _bHit is not set in this case, so UpdateHit leaves it alone; IsDoAction still
			// reports busy through _iHitAnime.
			break;
		case CHurtInfo.HurtState.CAUGHT_HEAVY_ATTACK05:
			this.gameObject.transform.localPosition = new Vector3(0,0,0);
			_iHitState = 12;
			_iHitAnime = HitAnimeState.HIT_CAUGHT_HEAVY_ATTACK05;
			this.animation[anim_hit_heavy_attack05].wrapMode = WrapMode.Once;
			this.animation[anim_hit_heavy_attack05].time = hurt_info.m_fCaugthTime;
			this.animation[anim_hit_heavy_attack05].speed = hurt_info.m_fAnimeSpeed;
			this.animation.Play(anim_hit_heavy_attack05, PlayMode.StopAll);
			PlayAnimationEvent((int)AnimationState.ETAG.HIT_CAUGHT_HEAVY_ATTACK05);
			_sAction = anim_hit_heavy_attack05;
			break;
		}
		if(_pCharController != null) _pCharController.OnHurtAnimeWithEvent(hurt_info);
	}

	/// <summary>
	/// A held character plays nothing here; the caught chain reaches OnEventHitAirNext, which
	/// handles its landing while dead.
	/// </summary>
	void OnDead()
	{
		_bDead = true;
        if (_bAtk || _bAtkSkill || EmoState || this.animation.IsPlaying(anim_dodge))
        {
			OnEventAttackEnd();
			_bEmo = false;
        }
		if(_iHitAnime < HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04)
        {
			// 不该区分怪物类型，所有死亡有击飞动作的怪物，都判断在飞行中死亡
			if(anim_dead.IndexOf("npc_dead_") != -1)
			{
				// A fly-death reuses the HITFLY chain with a roll count of 1. The synthetic hurt
				// puts the attacker 0.2 in front, pushes 1.0, and passes it to the controller so
				// the body is knocked backward.
				_iHitAnime = HitAnimeState.HIT_AIR_UP;
				this.animation.Stop();
				this.animation.Play(anim_hit_air_01, PlayMode.StopAll);
				PlayAnimationEvent((int)AnimationState.ETAG.HIT_UNKNOW_01);
				_sAction = anim_hit_air_01;
				_bHit = true;
				_iHitRollCount = 1;
				CHurtInfo hurt_info = new CHurtInfo();
				hurt_info.m_HurtState = CHurtInfo.HurtState.HITFLY;
				hurt_info.m_fDistance = 1.0f;
				hurt_info.m_AttackerPos = this.transform.position + this.transform.forward * 0.2f;
				if(_pCharController != null) _pCharController.OnHurtAnimeWithEvent(hurt_info);
			}
			else
			{
				// Layer 1 outranks layer 0, and ClampForever holds the last pose, so the dead-wait
				// clip that Update cross-fades on the base layer does not replace the death pose.
				this.animation[anim_dead].layer = 1;
				this.animation[anim_dead].wrapMode = WrapMode.ClampForever;
				this.animation.Play(anim_dead, PlayMode.StopAll);
                CharacterAttribute attribute = this.GetComponent<CharacterAttribute>();
				if(attribute.IsEnemy || attribute.IsSceneObj)
				{
                    PoolUnit pool_unit = this.GetComponent<PoolUnit>();
					// Here the pool unit is enabled without setting its time, unlike the
					// air-landing path, which sets 0.5.
					if(pool_unit)
						pool_unit.enabled = true;
					else
					    Destroy (this.gameObject, _fDeadTime);
				}
			}
		}
	}

	/// <summary>
	/// Every action clip can have a companion clip, named by appending _event, that carries its
	/// timed events. It plays once; an empty lookup skips it.
	/// </summary>
	private void PlayAnimationEvent(int take_id)
	{
		string name = GetAnimationEventName(take_id, _iMotionID);
		if(!string.IsNullOrEmpty(name))
		{
			name = name + "_event";
			this.animation[name].wrapMode = WrapMode.Once;
			this.animation.Play(name);
		}
	}

	/// <summary>
	/// Gives the event clip the same speed as its action, so events fire at the matching moment of
	/// a sped-up attack.
	/// </summary>
	private void PlayAnimationEvent(int take_id, float atk_speed)
	{
		string name = GetAnimationEventName(take_id, _iMotionID);
		if(!string.IsNullOrEmpty(name))
		{
			name = name + "_event";
			this.animation[name].wrapMode = WrapMode.Once;
			this.animation[name].speed = atk_speed;
			this.animation.Play(name);
		}
	}

	/// <summary>
	/// Also starts the event clip partway in, matching a caught clip that began at the same time.
	/// </summary>
	private void PlayCatchAnimationEvent(int take_id, float atk_speed, float time)
	{
		string name = GetAnimationEventName(take_id, _iMotionID);
		if(!string.IsNullOrEmpty(name))
		{
			name = name + "_event";
			this.animation[name].wrapMode = WrapMode.Once;
			this.animation[name].speed = atk_speed;
			this.animation[name].time = time;
			this.animation.Play(name);
		}
	}
    private bool            _bIsShowTime = false;
	/// <summary>
	/// Buffers combo presses. From idle, 0 and 0 become 1 and step 1 plays. During step 1 another
	/// press raises _iAtkSeqNow to 2. A third press would give 3, but with a CharController it is
	/// capped at _iAtkSeq + 1, so a player buffers one step ahead. Others may queue up to
	/// _iAtkSeqMax.
	/// </summary>
	void DidAttack()
	{
		// Presses are ignored during skills, hits and stage transitions.
		if(_bAtkSkill || _bHit || IsInOutStage()) return;
		if(_iAtkSeqNow >= _iAtkSeq) _iAtkSeqNow++;
		else _iAtkSeqNow = _iAtkSeq + 1;
		if(_iAtkSeqNow > (_iAtkSeq + 1) && (this.GetComponent<CharController>() != null))
		{
			_iAtkSeqNow = _iAtkSeq + 1;
		}
		if(_iAtkSeqNow > _iAtkSeqMax) _iAtkSeqNow = _iAtkSeqMax;
		if(_iAtkSeqNow == 1)
		{
            // A first step cannot start over an attack, emote or dodge; the counters are zeroed so
            // the press is dropped.
            if (_bAtk || EmoState || base.animation.IsPlaying(anim_dodge))
			{
				_iAtkSeq = 0;
				_iAtkSeqNow = 0;
				return;
			}
			_iAtkSeq = 1;
			_bAtkSkill = false;
			if(_bPC) _ResetSpeed();
			_PlayAttack(_iAtkSeq);
		}
	}

	private void _ResetNormalAttack()
	{
		_iAtkSeq = 0;
		_iAtkSeqNow = 0;
	}

	private void _PlayAttack(int id)
	{
		string attack_name = string.Empty;
		this.animation.Stop();
		int animeId = 0;
		switch(id)
		{
		case 1:
			attack_name = anim_atk_01;
			animeId = (int)AnimationState.ETAG.ATTACK_01;
			break;
		case 2:
			attack_name = anim_atk_02;
			animeId = (int)AnimationState.ETAG.ATTACK_02;
			break;
		case 3:
			attack_name = anim_atk_03;
			animeId = (int)AnimationState.ETAG.ATTACK_03;
			break;
		case 4:
			attack_name = anim_atk_04;
			animeId = (int)AnimationState.ETAG.ATTACK_04;
			break;
		case 5:
			attack_name = anim_atk_05;
			animeId = (int)AnimationState.ETAG.ATTACK_05;
			_bAtkLast = true;
			break;
		default:
			break;
		}
		// ClampForever so UpdateAttack can end the step by normalizedTime.
		this.animation[attack_name].wrapMode = WrapMode.ClampForever;
		this.animation[attack_name].speed = _fAtkSpeed * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff;
		this.animation.Play(attack_name, PlayMode.StopAll);
		PlayAnimationEvent(animeId,_fAtkSpeed * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff);
		_sAction = attack_name;
		_bAtk = true;
	}

	/// <summary>
	/// Refused during a skill, a dodge, a stage transition, a catch move, or a hit stage past
	/// HIT_BACK, so only a plain hit-back can be cancelled into a skill.
	/// </summary>
	void DidAttackSkill()
	{
        if (_bAtkSkill || this.animation.IsPlaying(anim_dodge) || IsInOutStage() == true) return;
        if (_iHitAnime > HitAnimeState.HIT_BACK) return;
		if(IsUsingCatchSkill()) return;
        _bIsShowTime = true;
		GameObject go = GameObject.FindGameObjectWithTag("main_control");
		// A player with a friend helper makes that helper act too. Within a squared distance of
		// 0.3 (about 0.55 units) the friend uses its skill 0; farther away its AI attacks.
		if(go != null && this.GetComponent<CharController>() != null)
		{
			ABFMainController ctrl = go.GetComponent<ABFMainController>();
			if(ctrl != null && ctrl.FriendPC && ctrl.BattleData.helperInfo.IsFriend)
			{
				if((ctrl.MainPC.transform.position - ctrl.FriendPC.transform.position).sqrMagnitude < 0.3f)
				{
					NPCController npc = ctrl.FriendPC.GetComponent<NPCController>();
					npc.DoSkill(0);
				}
				else
				{
					NPCAI ai = ctrl.FriendPC.GetComponent<NPCAI>();
					ai.DoAttack(false);
				}
			}
		}
		this.SendMessage("OnSklllInfluence", SendMessageOptions.DontRequireReceiver);

		if(_bAtk) 
		{
			OnEventAttackEnd();
			_ResetNormalAttack();
		}

        CharacterAttribute attribute = this.GetComponent<CharacterAttribute>();
        // Players, friends and bosses with _bBoss above 1 become invincible for the skill.
        if (_bPC || (attribute != null && (attribute._bBoss > 1 || attribute.IsFriend)))
		{
          _bBuffInvincible = true;
        }
		// Clearing the timers cancels a pending hit-feedback speed change that would otherwise
		// override the skill speed set below.
		m_listDelayFuntion.Clear();
		if(_bHit || _iHitAnime != HitAnimeState.NONE)
		{
			_bHit = false;
			_iHitState = 0;
			_iHitAnime = HitAnimeState.NONE;
		}
		// The clip and event id both follow the controller's skillIndex (0 to 2).
		string skill = GetSkill();
		int animeId = GetSkillAnimeID();
		this.animation[skill].wrapMode = WrapMode.ClampForever;
		this.animation[skill].speed = _fAtkSpeed * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff;
		this.animation.Play(skill, PlayMode.StopAll);
		_sAction = skill;
		_bAtkSkill = true;
		PlayAnimationEvent(animeId, _fAtkSpeed * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff);
        if(_bMusoAwake == false)
        {
            ABFMainController.Instance.isCountCombo = true;
        }
        this.SendMessage("DidUseSkill", SendMessageOptions.DontRequireReceiver);
        _ShowTimeStart(true, true);
	}

	/// <summary>
	/// can_use_skill is true while dodging, entering or leaving the stage, or using a catch move;
	/// in those cases the move is refused unless force is set. Otherwise the super clip plays as a
	/// skill with the muso flag set, and the show time starts.
	/// </summary>
	void DidMusoSkill(bool force = false)
	{
        bool can_use_skill = false;
        if (IsDodge() || IsInOutStage() || IsUsingCatchSkill())
            can_use_skill = true;
		if(!force && can_use_skill) return;
		_bBuffInvincible = true;
        if (IsDoAction())
		{
			OnEventAttackEnd();
			_ResetNormalAttack();
		}
		this.animation[anim_muso].wrapMode = WrapMode.ClampForever;
		this.animation[anim_muso].speed = _fAtkSpeed * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff;
		this.animation.Play(anim_muso, PlayMode.StopAll);
		_sAction = anim_muso;
		_bAtkSkill = true;
		_bMusoSkill = true;
		// The event clip runs at the same full speed with buffs as the super clip.
		PlayAnimationEvent((int)AnimationState.ETAG.MUSO, _fAtkSpeed * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff);
		_ShowTimeMusoSkillStart();
	}

	/// <summary>
	/// Refused during skills, while already dodging, when the motion has no dodge clip, while held,
	/// or during a catch move. Ground and air hit stages are cleared, so a dodge cancels them.
	/// </summary>
	void DidDorge()
	{
        if (_bAtkSkill || string.IsNullOrEmpty(anim_dodge) || this.animation.IsPlaying(anim_dodge)) return;
        if (_iHitAnime >= HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04 && _iHitAnime < HitAnimeState.HIT_MAX) return;
        if (IsUsingCatchSkill()) return;
		if(_bAtk || _bAtkSkill) 
		{
			OnEventAttackEnd();
			_ResetNormalAttack();
		}
		if(_bHit || _iHitAnime != HitAnimeState.NONE)
		{
			_bHit = false;
			_iHitState = 0;
			_iHitAnime = HitAnimeState.NONE;
		}
		if(_bPC) _ResetSpeed();
		this.animation[anim_dodge].wrapMode = WrapMode.ClampForever;
		this.animation.Play(anim_dodge, PlayMode.StopAll);
		_sAction = anim_dodge;
		PlayAnimationEvent((int)AnimationState.ETAG.DODGE);
	}

	/// <summary>
	/// Deferred while any action, hit, dodge, entry or exit clip runs; Update retries once idle. A
	/// motion without an exit clip switches out at once. Otherwise the exit clip plays with
	/// invincibility.
	/// </summary>
	void DidOutStage()
	{
        if (this._bAtk || this._bAtkSkill || this._bHit || this.animation.IsPlaying(anim_dodge) || this.animation.IsPlaying(anim_in) || this.animation.IsPlaying(anim_out))
		{
			_bOutStage = true;
			return;
		}
		else if(string.IsNullOrEmpty(anim_out))
		{
			OnEventSwitchOut();
			return;
		}
		_bOutStage = false;
		_bBuffInvincible = true;
		if(_bPC) _ResetSpeed();
		this.animation[anim_out].wrapMode = WrapMode.ClampForever;
		this.animation.Play(anim_out, PlayMode.StopAll);
		_sAction = anim_out;
		PlayAnimationEvent((int)AnimationState.ETAG.FADE_OUT);
	}

	/// <summary>
	/// Does nothing when the motion has no entry clip.
	/// </summary>
	void DidInStage()
	{
		if(string.IsNullOrEmpty(anim_in)) return;
		if(_bPC) _ResetSpeed();
		_bBuffInvincible = true;
		this.animation[anim_in].wrapMode = WrapMode.ClampForever;
		this.animation.Play(anim_in, PlayMode.StopAll);
		_sAction = anim_in;
		PlayAnimationEvent((int)AnimationState.ETAG.FADE_IN);
	}

	/// <summary>
	/// Clears death and hit state, then plays the revive clip with _bAtk set, so UpdateAttack ends
	/// it and DidAttack cannot start a combo over it.
	/// </summary>
	void DidRevive()
	{
		_bDead = false;
		_iHitState = 0;
		_iHitAnime = HitAnimeState.NONE;
		_bHit = false;
		OnEventAttackEnd();
		if(!string.IsNullOrEmpty(anim_dead_revive))
		{
			_bAtk = true;
			this.animation[anim_dead_revive].wrapMode = WrapMode.ClampForever;
			this.animation.Play(anim_dead_revive, PlayMode.StopAll);
			_sAction = anim_dead_revive;
			PlayAnimationEvent((int)AnimationState.ETAG.DEAD_REVIVE);
		}
	}

	/// <summary>
	/// A refused emote still sends UnFreeEmo, so the sender is released either way. Once makes the
	/// clip stop, which UpdateEmo waits for.
	/// </summary>
	void DidEmo()
	{
        if (_bAtk || _bAtkSkill || _bHit || EmoState || string.IsNullOrEmpty(anim_emo))
        {
			this.SendMessage("UnFreeEmo", SendMessageOptions.DontRequireReceiver);
			return;
        }
		if(_bPC) _ResetSpeed();
		this.animation[anim_emo].wrapMode = WrapMode.Once;
		this.animation.Play(anim_emo, PlayMode.StopAll);
		PlayAnimationEvent((int)AnimationState.ETAG.EMO);
		_sAction = anim_emo;
		_bEmo = true;
	}

	/// <summary>
	/// Unlike DidOutStage this never defers: it ends the current action first and does not set
	/// invincibility.
	/// </summary>
	void DidMusoOutStage()
	{
		OnEventAttackEnd();
		if(string.IsNullOrEmpty(anim_out))
		{
			OnEventSwitchOut();
			return;
		}
		this.animation[anim_out].wrapMode = WrapMode.ClampForever;
		this.animation.Play(anim_out, PlayMode.StopAll);
		_sAction = anim_out;
		PlayAnimationEvent((int)AnimationState.ETAG.FADE_OUT);
	}

	public void MusoState(bool state)
	{
		_bMusoState = state;
	}

    #region For CharAnimation Show Time...
    
    /// <summary>
    /// For players and bosses with _bBoss above 1: global slow motion at 0.1, camera zoom for
    /// players, terrain and covers hidden when mask is set, flash effect and sound when flash is
    /// set. The end is invoked after 0.8 divided by the attack speed; at speed 1.6 that is 0.5 s. A
    /// friend only gets the flash.
    /// </summary>
    private void _ShowTimeStart(bool mask, bool flash)
    {
        if (!_bCanStartShowTime)
            return;
        CharacterAttribute attribute = this.GetComponent<CharacterAttribute>();
        if (_bPC || (attribute && attribute._bBoss > 1))
        {
            PauseController.Instance.SlowAnimation(true, 0.1f);
            if(_bPC)
                PauseController.Instance.CameraZoom(0.5f, 2f);
            if (mask)
            {
                PauseController.Instance.DisableCullingMask("SceneTerrain");
                if (BeCoverManager.Instance)
                {
                    BeCoverManager.Instance.turnOff();
                }
            }
            if (flash)
            {
                OnEventSFX("sfx_skill_star", 1.0f, 1.0f, false);
				GameSoundManager.Instance.PlayOneShot("K3_supercombo", APControl.position);
            }

            // Invoke looks the method up by its string name, so renaming _ShowTimeEnd would
            // silently stop the restore.
            Invoke("_ShowTimeEnd", 0.8f / (_fAtkSpeed * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff));
        }
        else if (attribute.IsFriend && flash)
        {
            OnEventSFX("sfx_skill_star", 1.0f, 1.0f, false);
			GameSoundManager.Instance.PlayOneShot("K3_supercombo", APControl.position);
        }
    }
    
	/// <summary>
	/// Restores what _ShowTimeStart changed. When a boss's show time ends, it also resets the main
	/// player's attack speed through ResetAtkSpeed.
	/// </summary>
	private void _ShowTimeEnd()
	{
        CharacterAttribute attribute = this.GetComponent<CharacterAttribute>();
		if(_bPC || (attribute && attribute._bBoss > 1))
		{
            PauseController.Instance.SlowAnimation(false,1.0f);
		}
        if (_bPC)
        {
            	PauseController.Instance.CameraZoom(0.8f, 2);
	    }
        PauseController.Instance.VisibleCullingMask("SceneTerrain");
        if (BeCoverManager.Instance)
        {
            BeCoverManager.Instance.turnOn();
        }
        if (attribute._bBoss > 1)
        {
			GameObject go = GameObject.FindGameObjectWithTag("main_control");
			if(go != null)
			{
				ABFMainController ctrl = go.GetComponent<ABFMainController>();
				if(ctrl != null && ctrl.MainPC != null)
				{
					CharAnimation anime = ctrl.MainPC.GetComponent<CharAnimation>();
					if(anime != null) anime.ResetAtkSpeed();
				}
			}
		}
	}
	
	/// <summary>
	/// Slows only this object at 0.3 and zooms for 0.8 s; the invoked name must match the end
	/// method exactly.
	/// </summary>
	private void _ShowTimeMusoInStageStart()
	{
        PauseController.Instance.SlowAnimation(true, 0.3f, this.gameObject);
        PauseController.Instance.CameraZoom(0.5f, 2.0f);
        Invoke("_ShowTimeMusoInSgateEnd", 0.8f);
	}
	
	private void _ShowTimeMusoInSgateEnd()
	{
		PauseController.Instance.SlowAnimation(false, 1.0f, this.gameObject);
		PauseController.Instance.CameraZoom(0.8f, 2.0f);
	}

	/// <summary>
	/// Same slow, zoom and flash for a super move, scoped to this object and ended after 0.8 s.
	/// </summary>
	private void _ShowTimeMusoSkillStart()
	{
        PauseController.Instance.CameraZoom(0.5f, 2);
        PauseController.Instance.SlowAnimation(true, 0.3f, this.gameObject);
        OnEventSFX("sfx_skill_star", 1.0f, 1.0f, false);
		GameSoundManager.Instance.PlayOneShot("K3_supercombo", APControl.position);
        Invoke("_ShowTimeMusoSkillEnd", 0.8f);
	}

	private void _ShowTimeMusoSkillEnd()
	{
		PauseController.Instance.SlowAnimation(false, 1.0f, this.gameObject);
		PauseController.Instance.CameraZoom(0.8f, 2.0f);
	}    
	#endregion
    /// <summary>
    /// Hit pause for a player's normal hits. The camera shakes unless a skill is active or it is
    /// already shaking. Attack and dodge clips drop to HitFeedBack times the buffs (without the
    /// base speed) for 0.1 s, then run at 1.2 times full speed for another 0.1 s, then return to
    /// normal. With HitFeedBack 0.1 and all factors 1, that gives 0.1, then 1.2, then 1.0.
    /// </summary>
    void OnEventNormalHit(float HitFeedBack)
    {
        if (IsPC() && !IsUsingCatchSkill())
        {
            if (Camera.main != null && !IsUsingAttackSkill())
            {
                SmoothFollow mSmoothFollow = Camera.main.gameObject.GetComponent<SmoothFollow>();
                if (mSmoothFollow != null && !mSmoothFollow.bShake)
                {
                    mSmoothFollow.DoShake(6, 0, 0.1f, 0.2f, 0.008f, 0.01f);
                }
            }
            // Clearing restarts the sequence, so rapid hits do not stack pending speed changes.
            m_listDelayFuntion.Clear();
            _ChangeAnimationSpeed(HitFeedBack * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff);
            CDelayFunction tickFuntion = new CDelayFunction();
            tickFuntion.fActiveTime = 0.1f;
            tickFuntion.OnHitFeedBack = _HitFeedBackEnd;
            m_listDelayFuntion.Add(tickFuntion);
            _fHitFeedBackTime = 0.1f;
        }
    }
    /// <summary>
    /// Second phase: a short speed-up, then _ResetSpeed after _fHitFeedBackTime.
    /// </summary>
    void _HitFeedBackEnd()
    {
        _ChangeAnimationSpeed(_fAtkSpeed * _fAtkSpeedBuff * 1.2f * _fmusoAwakeSpeedBuff);
        CDelayFunction tickFuntion = new CDelayFunction();
        tickFuntion.fActiveTime = _fHitFeedBackTime;
        tickFuntion.OnHitFeedBack = _ResetSpeed;
        m_listDelayFuntion.Add(tickFuntion);
    }

    /// <summary>
    /// Only players get the reset; for others this does nothing.
    /// </summary>
    public void ResetAtkSpeed()
    {
        if (_bPC)
            _ResetSpeed();
    }
    /// <summary>
    /// Clearing first keeps a queued feedback step from overriding the restored speed.
    /// </summary>
    void _ResetSpeed()
    {
        m_listDelayFuntion.Clear();
        _ChangeAnimationSpeed(_fAtkSpeed * _fAtkSpeedBuff * _fmusoAwakeSpeedBuff);
    }
    /// <summary>
    /// Sets every clip speed to 1 on child Animation components other than this one, and only when
    /// this object's own Animation is enabled.
    /// </summary>
    void _ResetCatchSFXSpeed()
    {
        Animation anim = this.GetComponent<Animation>();
        if (anim && anim.enabled)
        {
            Animation[] anims = this.GetComponentsInChildren<Animation>();
            foreach (Animation child in anims)
            {
                if (child != anim && child && child.enabled)
                {
                    foreach (UnityEngine.AnimationState state in child)
                    {
                        state.speed = 1.0f;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Only the five normal attack clips, the dodge clip and their _event companions change speed;
    /// skills, super moves, caught clips and locomotion keep theirs.
    /// </summary>
    void _ChangeAnimationSpeed(float speed)
    {
        if (this.animation != null)
        {
            foreach (UnityEngine.AnimationState state in this.animation)
            {
                if (state.name == anim_atk_01 || state.name == anim_atk_02 || state.name == anim_atk_03 || state.name == anim_atk_04 || state.name == anim_atk_05
                    || state.name == anim_dodge || state.name == GetAnimationEventName((int)AnimationState.ETAG.DODGE, _iMotionID) + "_event"
                    || state.name == GetAnimationEventName((int)AnimationState.ETAG.ATTACK_01, _iMotionID) + "_event" || state.name == GetAnimationEventName((int)AnimationState.ETAG.ATTACK_02, _iMotionID) + "_event"
                    || state.name == GetAnimationEventName((int)AnimationState.ETAG.ATTACK_03, _iMotionID) + "_event" || state.name == GetAnimationEventName((int)AnimationState.ETAG.ATTACK_04, _iMotionID) + "_event"
                    || state.name == GetAnimationEventName((int)AnimationState.ETAG.ATTACK_05, _iMotionID) + "_event")
                {
                    state.speed = speed;
                }
            }
        }
    }

    private string anim_skill_2 = string.Empty;
    private string anim_skill_caught_2 = string.Empty;
    private string anim_skill_3 = string.Empty;
    private string anim_skill_caught_3 = string.Empty;
	/// <summary>
	/// Skill indexes 0 to 2 map to the three skill clips; any other index gives an empty name. The
	/// three methods below follow the same mapping.
	/// </summary>
	private string GetSkill()
	{
		switch(_pCharController.skillIndex)
		{
		case 0:
			return anim_skill;
		case 1:
			return anim_skill_2;
		case 2:
			return anim_skill_3;
		default:
			return string.Empty;
		}
	}

	private string GetSkillCaught()
	{
		switch(_pCharController.skillIndex)
		{
		case 0:
			return anim_skill_caught;
		case 1:
			return anim_skill_caught_2;
		case 2:
			return anim_skill_caught_3;
		default:
			return string.Empty;
		}
	}

	private int GetSkillAnimeID()
	{
		switch(_pCharController.skillIndex)
		{
		case 0:
			return (int)AnimationState.ETAG.SKILL;
		case 1:
			return (int)AnimationState.ETAG.SKILL_2;
		case 2:
			return (int)AnimationState.ETAG.SKILL_3;
		default:
			return 0;
		}
	}

	private int GetSkillCaughtAnimeID()
	{
		switch(_pCharController.skillIndex)
		{
		case 0:
			return (int)AnimationState.ETAG.SKILL_CAUGHT;
		case 1:
			return (int)AnimationState.ETAG.SKILL_CAUGHT_2;
		case 2:
			return (int)AnimationState.ETAG.SKILL_CAUGHT_3;
		default:
			return 0;
		}
	}
    public void ShowMusoAwakeSfx()
    {
        OnEventSFX("sfx_muso_awake", 5.0f, 1.0f, false);
        GameSoundManager.Instance.PlayOneShot("battlemind", APControl.position);
    }
    /// <summary>
    /// Holds only the most recent shield effect; RemoveShield plays the break effect and destroys
    /// that one.
    /// </summary>
    GameObject shield;
    public void AddShield( string sfx_name )
    {
        shield = OnEventSFX(sfx_name, 0f, 1.0f, true);
    }

    public void RemoveShield(string sfx_name)
    {
        OnEventSFX(sfx_name, 2.0f, 1.0f, false);
        GameSoundManager.Instance.PlayOneShot("shield_break", APControl.position);
        Destroy(shield);
        shield = null;
    }

    /// <summary>
    /// True only during wait, move or a normal attack step, so awakening cannot start during
    /// skills, hits, dodges, emotes or stage clips.
    /// </summary>
    public bool CanPlayMusoAwake
    {
        get
        {
            return this.animation.IsPlaying(anim_wait) ||
                   this.animation.IsPlaying(anim_move) ||
                  this.animation.IsPlaying(anim_atk_01) ||
                  this.animation.IsPlaying(anim_atk_02) ||
                  this.animation.IsPlaying(anim_atk_03) ||
                  this.animation.IsPlaying(anim_atk_04) ||
                  this.animation.IsPlaying(anim_atk_05);
        }
    }


	/// <summary>
	/// Public way to run the full action reset, which leaves the character on the wait clip.
	/// </summary>
	public void ForcePlayWait()
	{
		OnEventAttackEnd();
	}

    /// <summary>
    /// One-shot timer entry: Update adds deltaTime to fTime until it reaches fActiveTime, then
    /// removes the entry and calls OnHitFeedBack.
    /// </summary>
    private class CDelayFunction
    {
        public delegate void FnHitFeedBack();
        public FnHitFeedBack OnHitFeedBack = null;
        public float fTime = 0f;
        public float fActiveTime = 0f;
    };
}
