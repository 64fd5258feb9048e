/*
 * Drives a character's movement, facing, hit knockback, and its melee, catch, cure and projectile
 * attacks in a Unity scene. Each frame, Update counts down the dodge and skill cooldowns and then
 * runs one of three motion modes: knockback while CharAnimation reports a hit state, a backward
 * drift while the emo flag is set, or normal movement along _vMoveDirection. Action methods such
 * as DoAttack, DoSkill, DoDodge and DoEmo mostly set flags or timers and announce themselves with
 * SendMessage. Animation events such as OnAttack, OnCureEvent and OnAttackByFlyItem decode a
 * BscFrameData string, pick targets by tag and shape test, and send damage, cures and hurt poses
 * to them. The per-attack flags _bPlayHitSound, _bBlocked and _bShield are written by the _Execute
 * methods and read back by the event that called them to choose the hit sound.
 */
using UnityEngine;
using System;

public class NPCController : MonoBehaviour, ICharController
{
    /// <summary>
    /// Receives the shield's HUD path in AddShield and a removal call in RemoveShield; nothing else
    /// here uses it.
    /// </summary>
    public  HealthController    _pHealthController;

    /// <summary>
    /// Holds the shield state for AddShield and RemoveShield, while the damage code fetches
    /// CharacterAttribute with GetComponent instead.
    /// </summary>
    public  CharacterAttribute  _pCharacterAttribute;

    /// <summary>
    /// Fetched as CharAnimation in Start. Every hit-state check in Update, Move and
    /// OnHurtAnimeWithEvent reads through it, so those paths need Start to have run first.
    /// </summary>
    private ICharAnimation _pCharAnimetion;

    private bool    _bMove = true;      //是否可以移动
    private bool    _bFace = true;     //是否可以旋轉
    private bool    _bPC = false;       //是否是玩家
    private bool    _bDead = false;     //是否死亡

    /// <summary>
    /// True only between Charge and the next FreezFace or UnFreezFace. While facing is frozen, it
    /// still lets UpdateMove turn the body by pivoting around APControl, and lets LookTarget ease
    /// the direction.
    /// </summary>
    private bool    _bCharge = false;

    /// <summary>
    /// These multipliers start at 1 and change only by multiplication in the Update*Buff methods,
    /// so effects stack: two calls with 1.5 give 2.25. _fAtkBuff feeds _ExecuteHit; the other two
    /// are only exposed through properties.
    /// </summary>
    private float   _fAtkBuff = 1.0f;   //攻擊BUFF
    private float   _fIntBuff = 1.0f;   //Int BUFF
    private float   _fDefBuff = 1.0f;   //物防BUFF
    /// <summary>
    /// Scales the damage this character deals when it is the player (_bPC), with a floor of 1 for
    /// any nonzero hit; set through Init.
    /// </summary>
    private float   _fDamageRate = 1.0f; //減傷

    /// <summary>
    /// The current speed. DoMove sets it to _fMaxSpeed * _fMoveSpeedBuff; DoStopMove, death and
    /// every knockback frame zero it.
    /// </summary>
    private float   _fMoveSpeed = 0.0f; //移动速度
    private float   _fMaxSpeed = 3.0f;  //最大移動速度
    private float   _fMoveSpeedBuff = 1.0f;

    /// <summary>
    /// Both cooldowns count down in Update while positive. DoDodge and DoSkill refuse to act until
    /// they reach zero or below, then reload them from _fDodgeCDTime and _fSkillCDTime.
    /// </summary>
    private float   _fDodgeTimer = 0.0f;        //闪避计时器
    private float   _fSkillTimer = 0.0f;        //武技计时器

    /// <summary>
    /// Speed of the backward drift in UpdateEmo, independent of _fMoveSpeed; Init overwrites this
    /// default.
    /// </summary>
    private float   _fEmoSpeed = 0.15f;

    /// <summary>
    /// Scales the reach and width of the attack shapes in _CheckInRange: a value of 2 doubles a fan
    /// radius or a rectangle length.
    /// </summary>
    private float   _fBodySize = 1.0f;

    private bool    _bEmo = false;

    /// <summary>
    /// Time multiplier for movement, the knockback slide and timer, and LookTarget easing. At 0.5,
    /// distances per frame halve and a knockback lasts twice as long in real time.
    /// </summary>
    private float   _fSlowAnimation = 1.0f;

    /// <summary>
    /// The target grabbed by a single-target OnAttack. It is written through _AttackSingleCatch,
    /// makes _ExecuteHit multiply its damage by 20, and is released and cleared in AttackEnd.
    /// </summary>
    private GameObject _pCaughtTarget = null;

    /// <summary>
    /// OnAttack clears this flag and _bBlocked and _bShield, the _Execute methods set them per
    /// target, and OnAttack then reads them to pick the sound.
    /// </summary>
    private bool    _bPlayHitSound = false; //是否播放受击音效

    /// <summary>
    /// The last index DoSkill accepted; a call refused for death or cooldown leaves it unchanged.
    /// </summary>
    public int skillIndex
    {
        get;
        private set;
    }

    private Vector3 _vMoveDirection = Vector3.zero;
    /// <summary>
    /// Each successful DoDodge or DoSkill reloads its timer from these seconds.
    /// </summary>
    public float _fDodgeCDTime = 1.0f;
    public float _fSkillCDTime = 1.0f;
    /// <summary>
    /// Knockback duration for HIT_BACK; HITFLY uses twice this.
    /// </summary>
    private float _fHitMaxTime = 0.3f;

    private bool _bBlocked=false;
    private bool _bShield=false;

    private float _fHitTime = 0;
    /// <summary>
    /// The speed is distance over duration, so a full knockback covers hurt_info.m_fDistance.
    /// _vHitBackFace is the flat unit vector from APControl toward the attacker, and UpdateHit
    /// moves against it.
    /// </summary>
    private float _fHitBackSpeed = 0; // 击飞速度
    private Vector3 _vHitBackFace = Vector3.zero;   //击退的方向

    /// <summary>
    /// Checked in UpdateHit so that a knockback step ending inside an obstacle is skipped; it must
    /// be set before any knockback plays.
    /// </summary>
    public PathFinder _pPathFinder;

    /// <summary>
    /// Caches for the APControl and T_GP child transforms, filled on first use by transformAP and
    /// transformTGP.
    /// </summary>
    private Transform pAPControl;
    private Transform pTGP;

#region Character Controller Interface
    float ICharController.GetMoveSpeed()
    {
        return MoveSpeed;
    }

    /// <summary>
    /// Sets up the slide that UpdateHit plays out. The branch depends on the hit animation state
    /// CharAnimation already chose, not on hurt_info alone. The call is ignored when dead, when
    /// hurt_info is null, or when it carries no hurt state.
    /// </summary>
    void ICharController.OnHurtAnimeWithEvent(CHurtInfo hurt_info)
    {
        if (_bDead || hurt_info == null || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE)
        {
            return;
        }

        CharAnimation.HitAnimeState hurt_state = _pCharAnimetion.GetHitAnimeState();

        // Example: m_fDistance 1.5 with _fHitMaxTime 0.3 gives 5 units per second for 0.3 seconds,
        // so the character slides 1.5 units away from the attacker.
        if (hurt_state == CharAnimation.HitAnimeState.HIT_BACK)
        {
            _fHitTime = _fHitMaxTime;
            _fHitBackSpeed = hurt_info.m_fDistance / _fHitMaxTime;
            _vHitBackFace = hurt_info.m_AttackerPos - this.transformAP.position;
            _vHitBackFace.y = 0.0f;
            _vHitBackFace = _vHitBackFace.normalized;
            _vMoveDirection = _vHitBackFace;
        }
        else if ((hurt_state >= CharAnimation.HitAnimeState.HIT_AIRCOMBO_1) && (hurt_state <= CharAnimation.HitAnimeState.HITFLY))
        {
            // Air-combo hits hold the character in place and cancel any slide in progress.
            if (hurt_info.m_HurtState == CHurtInfo.HurtState.AIRCOMBO)
            {
                _fHitTime = 0.0f;
                _fHitBackSpeed = 0.0f;
                _vHitBackFace = Vector3.zero;
                _vMoveDirection = Vector3.zero;
            }
            else if (hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY)
            {
                // Hit-fly slides for twice the time at a lower speed: m_fDistance 1.5 gives 0.6
                // seconds at 2.5 units per second, still 1.5 units in total.
                _fHitTime = _fHitMaxTime * 2;
                _fHitBackSpeed = hurt_info.m_fDistance / _fHitTime;
                _vHitBackFace = hurt_info.m_AttackerPos - this.transformAP.position;
                _vHitBackFace.y = 0.0f;
                _vHitBackFace = _vHitBackFace.normalized;
                _vMoveDirection = _vHitBackFace;
            }
        }
        else if ((hurt_state >= CharAnimation.HitAnimeState.DOWN_LOOP) && (hurt_state < CharAnimation.HitAnimeState.STANBACK))
        {
            // Down states, from DOWN_LOOP up to but not including STANBACK, cancel any slide in
            // progress.
            _fHitTime = 0.0f;
            _fHitBackSpeed = 0.0f;
            _vHitBackFace = Vector3.zero;
            _vMoveDirection = Vector3.zero;
        }

        // Any processed hurt ends emo mode, so once the hit state clears, Update falls back to
        // UpdateMove rather than UpdateEmo.
        UnFreeEmo();
    }
#endregion

    /// <summary>
    /// Searches this object and all its children for a transform named APControl and caches the
    /// first match. If none exists it returns null, and the search repeats on the next call.
    /// </summary>
    private Transform transformAP
    {
        get
        {
            if (pAPControl == null)
            {
                Transform[] readonlyList = this.gameObject.GetComponentsInChildren<Transform>();
                foreach (Transform tran in readonlyList)
                {
                    if (tran.name == "APControl")
                    {
                        pAPControl = tran;
                        break;
                    }
                }
            }
            return pAPControl;
        }
    }

    /// <summary>
    /// Same lazy lookup for the child named T_GP, which _ExecuteCatchHit uses as the new parent of
    /// a caught target.
    /// </summary>
    private Transform transformTGP
    {
        get
        {
            if (pTGP == null)
            {
                Transform[] readonlyList = this.gameObject.GetComponentsInChildren<Transform>();
                foreach (Transform tran in readonlyList)
                {
                    if (tran.name == "T_GP")
                    {
                        pTGP = tran;
                        break;
                    }
                }
            }
            return pTGP;
        }
    }

    // Properties
    public bool IsPC
    {
        get { return _bPC; }
    }

    public float MoveSpeed
    {
        get { return _fMoveSpeed; }
    }

    /// <summary>
    /// Writes are dropped while facing is frozen, so outside callers cannot steer during FreezFace
    /// or Charge; LookTarget has its own charge-mode path.
    /// </summary>
    public Vector3 MoveDirection
    {
        get { return _vMoveDirection; }
        set
        {
            if (_bFace)
            {
                _vMoveDirection = value;
            }
        }
    }

    public bool Dead
    {
        get { return _bDead; }
    }

    /// <summary>
    /// True only when movement is allowed and no hit animation is playing.
    /// </summary>
    public bool Move
    {
        get { return _bMove && (_pCharAnimetion.GetHitAnimeState() == CharAnimation.HitAnimeState.NONE); }
    }

    public bool Face
    {
        get { return _bFace; }
    }

    /// <summary>
    /// The new buff takes effect at the next DoMove, since _fMoveSpeed is only recomputed there.
    /// </summary>
    public void UpdateMoveSpeedBuff(float move_speed)
    {
        _fMoveSpeedBuff *= move_speed;
    }

    public void UpdateAtkBuff(float atk_rate)
    {
        _fAtkBuff *= atk_rate;
    }

    public void UpdateIntBuff(float int_rate)
    {
        _fIntBuff *= int_rate;
    }

    public void UpdateDefBuff(float def_rate)
    {
        _fDefBuff *= def_rate;
    }

    /// <summary>
    /// Writes the trigger straight to CharacterAttribute.Invincible. _ExecuteHit treats values
    /// above 0 as invincible when deciding on hurt poses and the hurt display.
    /// </summary>
    public void UpdateInvincible(int iTrigger)
    {
        CharacterAttribute characterAttr = this.GetComponent<CharacterAttribute>();
        if (characterAttr != null)
        {
            characterAttr.Invincible = iTrigger;
        }
    }

    public float AtkBuff
    {
        get { return _fAtkBuff; }
    }

    public float IntBuff
    {
        get { return _fIntBuff; }
    }

    public float DefBuff
    {
        get { return _fDefBuff; }
    }

    void OnDestroy()
    {
        // Drops the path finder reference and passes this component to
        // MRelease.ClearAllObjectPoint when the object is destroyed.
        _pPathFinder = null;
        MRelease.ClearAllObjectPoint(this);
    }

    void Start()
    {
        _pCharAnimetion = this.GetComponent<CharAnimation>();
        // The starting direction is the object's current forward, so an unmoved character keeps
        // the rotation it was placed with.
        _vMoveDirection = this.transform.TransformDirection(Vector3.forward);
    }

    void Reset()
    {
        // Restores the state flags and combat multipliers to their starting values. The move-speed
        // buff, slow factor, cooldown timers and caught target are left as they are.
        _bDead = false;
        _bFace = true;
        _bMove = true;
        _bCharge = false;
        _fAtkBuff = 1.0f;
        _fIntBuff = 1.0f;
        _fDefBuff = 1.0f;
        _fDamageRate = 1.0f;

        _bEmo = false;
    }

    public void Init(bool is_pc, float max_move_speed, float emo_speed, float body_size, float damage_rate)
    {
        // Snaps the character to height 0.1, the same height the charge pivot in UpdateMove
        // writes, then stores the per-character tuning values.
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0.1f, gameObject.transform.position.z);
        _bPC = is_pc;
        _fMaxSpeed = max_move_speed;
        _fEmoSpeed = emo_speed;
        _fBodySize = body_size;
        _fDamageRate = damage_rate;
    }

    void Update()
    {
        // Death only zeroes the speed here; UpdateMove can still turn a dead character while
        // facing is allowed.
        if (_bDead)
        {
            _fMoveSpeed = 0.0f;
        }

        if (_fDodgeTimer > 0.0f)
        {
            _fDodgeTimer -= Time.deltaTime;
        }

        if (_fSkillTimer > 0.0f)
        {
            _fSkillTimer -= Time.deltaTime;
        }

        // A hit state overrides both emo and normal movement; emo overrides normal movement.
        if (_pCharAnimetion.GetHitAnimeState() != CharAnimation.HitAnimeState.NONE)
        {
            UpdateHit();
        }
        else if (_bEmo)
        {
            UpdateEmo();
        }
        else
        {
            UpdateMove();
        }
    }

    private void UpdateMove()
    {
        if (_bMove)
        {
            // Example: speed 3, frame time 0.02 and slow factor 1 move 0.06 units along the
            // flattened direction.
            Vector3 move_speed = _vMoveDirection * _fMoveSpeed;
            move_speed *= Time.deltaTime * _fSlowAnimation;
            move_speed.y = 0.0f;
            transform.position += move_speed;
        }

        if (_bFace)
        {
            // The zero check keeps LookRotation from being given a zero vector.
            if (_vMoveDirection != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(_vMoveDirection);
        }
        else if(_bCharge)
        {
            // In charge mode the body turns around the APControl point rather than its own origin.
            // The root is placed the old root-to-APControl distance behind APControl along the new
            // heading, kept at height 0.1. APControl's previous world rotation is then put back
            // before the root is turned.
            Transform tranApControl = transformAP;
            Quaternion tempRot = transformAP.rotation;
            Quaternion rot = Quaternion.LookRotation(_vMoveDirection);
            Vector3 tempVec = tranApControl.position - transform.position;
            tranApControl.rotation = rot;
            Vector3 position = tranApControl.position - tranApControl.forward * tempVec.magnitude;
            position.y = 0.1f;
            transform.position = position;
            tranApControl.rotation = tempRot; 
            transform.rotation = rot;
        }
    }

    private void UpdateHit()
    {
        // While the timer is positive, the character slides away from the attacker and keeps
        // facing it. A step whose end point PathFinder reports as an obstacle is skipped, but the
        // timer still runs.
        if (_fHitTime > 0.0f)
        {
            Vector3 move_speed = _vHitBackFace * -1.0f * _fHitBackSpeed;
            move_speed *= Time.deltaTime * _fSlowAnimation;
            move_speed.y = 0.0f;
            Vector3 testLocation = transform.position + move_speed;
            //check obstacle
            if (!_pPathFinder.CheckObstacle(testLocation))
            {
                transform.position = testLocation;
            }
            transform.rotation = Quaternion.LookRotation(_vHitBackFace);
        }

        // Speed is cleared on every hit frame, so walking does not resume after the hit until
        // DoMove is called again. The timer keeps falling below zero; only its sign is tested.
        _fMoveSpeed = 0.0f;
        _fHitTime -= Time.deltaTime * _fSlowAnimation;
    }

    private void UpdateEmo()
    {
        if (_bMove)
        {
            // Drifts backward, opposite _vMoveDirection, at _fEmoSpeed: 0.15 units per second by
            // default, whatever _fMoveSpeed is.
            Vector3 move_speed = _vMoveDirection * -1.0f * _fEmoSpeed;
            move_speed *= Time.deltaTime * _fSlowAnimation;
            move_speed.y = 0.0f;
            transform.position += move_speed;
        }

        if (_bFace)
        {
            if (_vMoveDirection != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(_vMoveDirection);
        }
    }

    // Skills
    public bool DoAttack()
    {
        if (_bDead)
        {
            return false;
        }

        // Random.Range with integers excludes the upper bound, so DidAttack is sent 3, 4 or 5
        // times per call.
        int hit_sound_count = UnityEngine.Random.Range(3, 6);
        for (int i = 0; i < hit_sound_count; ++i)
        {
            SendMessage("DidAttack", SendMessageOptions.DontRequireReceiver);
        }

        // Attacking ends emo mode.
        _bEmo = false;
        return true;
    }

    public bool DoSkill(int skillIndex = 0)
    {
        if (_bDead)
        {
            return false;
        }

        // Cooldown gate: a second call within _fSkillCDTime seconds returns false and leaves
        // skillIndex unchanged. The parameter shadows the property, hence the this. on the
        // assignment.
        if (_fSkillTimer > 0.0f)
        {
            return false;
        }

        // 武技数量大于一
        this.skillIndex = skillIndex;

        _fSkillTimer = _fSkillCDTime;
        _bEmo = false;
        SendMessage("DidAttackSkill", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    // 复活
    public bool DoRevive()
    {
        // Revives without any check and always reports success. Speed stays zero until DoMove is
        // called, since Update zeroed it during death.
        _bDead = false;
        SendMessage("DidRevive", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    public bool DoDodge()
    {
        if (_bDead)
        {
            return false;
        }

        if (_fDodgeTimer > 0.0f)
        {
            return false;
        }

        // A dodge is refused when CharAnimation reports IsCaught during an attack or catch skill.
        // The cooldown starts only once every check passes.
        CharAnimation charAnim = this.GetComponent<CharAnimation>();
        if (charAnim != null)
        {
            if (charAnim.IsUsingAttackSkill() || charAnim.IsUsingCatchSkill())
            {
                if (charAnim.IsCaught())
                {
                    return false;
                }
            }
        }

        _fDodgeTimer = _fDodgeCDTime;

        SendMessage("DidDorge", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    public bool DoEmo()
    {
        if (_bDead)
        {
            return false;
        }

        // Emo stays on until an attack, a skill or a processed hurt clears it, and Update uses it
        // only when no hit animation is playing.
        _bEmo = true;
        SendMessage("DidEmo", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    // 移动
    public void DoMove()
    {
        // Speed is recomputed from the cap and the buff on each call: a cap of 3 with buff 1.2
        // gives 3.6.
        if (_bDead)
        {
            _fMoveSpeed = 0.0f;
        }
        else
        {
            _fMoveSpeed = _fMaxSpeed * _fMoveSpeedBuff;
        }
    }

    public void DoStopMove()
    {
        _fMoveSpeed = 0.0f;
    }

    public void LookTarget(Vector3 target)
    {
        // With facing on, the character snaps to the flat direction of the target. In charge mode
        // it eases toward that direction instead, blending by 10 * deltaTime * slow per call
        // (about 0.17 at 60 frames per second), and Vector3.Lerp caps the blend at 1.
        if (_bFace)
        {
            Vector3 dir = target - transform.position;
            dir.y = 0.0f;
            if (dir != Vector3.zero)
            {
                _vMoveDirection = dir.normalized;
                transform.forward = _vMoveDirection;
            }
        }
        else if (_bCharge)
        {
            Vector3 dir = target - transform.position;
            dir.y = 0.0f;
            if (dir != Vector3.zero)
            {
                _vMoveDirection = Vector3.Lerp(_vMoveDirection, dir, 10 * Time.deltaTime * _fSlowAnimation);
                _vMoveDirection = _vMoveDirection.normalized;
            }
        }
    }

    // 普通攻击
    public void OnAttack(AnimationEvent evt)
    {
        // The animation event's string carries the frame data. IP2 above 99 selects the
        // single-target catch path; otherwise every target inside the IP1 shape is hit.
        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        bool attack_one_target = frame_data.IP2 > 99;
        bool bRlt = false;
        int attack_target_num = 0;
        _bPlayHitSound = false;
        _bBlocked = false;
        _bShield = false;

        if (!attack_one_target)
        {
            // The player side hits objects tagged enemy and sobj; sobj objects are tested by their
            // box bounds, with no invincibility check. NPCs hit only objects tagged player.
            if (_bPC)
            {
                attack_target_num += _AttackRange("enemy", 0, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
                attack_target_num += _AttackRange("sobj", 0, false, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }
            else
            {
                attack_target_num += _AttackRange("player", 0, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }

            // The sound uses flags the _Execute calls just set: a shield block or a normal block
            // plays def02, otherwise the frame's SP3 sound plays.
            if (_bPlayHitSound)
            {
                SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);

                if (_bShield)
                {
                    SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
                }
                else if (_bBlocked)
                {
                    SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        else
        {
            // The nearest catchable target in range is written straight into _pCaughtTarget; dummy
            // only takes the position result.
            Vector3 dummy = Vector3.zero;
            if (!_bPC)
            {
                _AttackSingleCatch("player", true, ref _pCaughtTarget, ref dummy, 
                                   frame_data.IP1, frame_data.FP1, frame_data.FP2, 
                                   frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }
            else
            {
                _AttackSingleCatch("enemy", true, ref _pCaughtTarget, ref dummy,
                                   frame_data.IP1, frame_data.FP1, frame_data.FP2,
                                   frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }

            if (_pCaughtTarget != null)
            {
                attack_target_num += 1;
                SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
                _ExecuteCatchHit(_pCaughtTarget, evt, frame_data);

                // When the caught target is the main player, it is flagged as caught, and the
                // camera follows this character until AttackEnd refocuses it.
                GameObject pGameObject = GameObject.FindGameObjectWithTag("main_control");

                if (pGameObject != null)
                {
                    ABFMainController abfmainctrler = pGameObject.GetComponent<ABFMainController>();
                    if (abfmainctrler != null && abfmainctrler.MainPC == _pCaughtTarget)
                    {
                        CharController characon = _pCaughtTarget.GetComponent<CharController>();
                        if (characon != null)
                        {
                            characon._bIsCaught = true;
                        }

                        SmoothFollow cam = Camera.main.GetComponent<SmoothFollow>();
                        if (cam != null)
                        {
                            cam.Target = this.gameObject.transform;
                        }
                    }
                }
            }
        }
    }

    public void OnCureEvent(AnimationEvent evt)
    {
        // IP2 selects the cure scope. 0 cures own-side characters inside the IP1 shape, and
        // execute_type 1 also reaches invincible ones. 1 cures only this character, and 2 cures
        // every own-side object. The own side is player for the player and enemy for NPCs. Any
        // other IP2 cures no one but still plays the sound and sends OnHitTarget.
        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);

        if (_bPC)
        {
            if (frame_data.IP2 == 0)
            {
                _AttackRange("player", 1, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }
            else if (frame_data.IP2 == 1)
            {
                _ExecuteCure(this.gameObject, evt, frame_data);
            }
            else if (frame_data.IP2 == 2)
            {
                GameObject[] readonlyEnemyList = GameObject.FindGameObjectsWithTag("player");
                for (int i = 0; i < readonlyEnemyList.Length; ++i)
                {
                    _ExecuteCure(readonlyEnemyList[i], evt, frame_data);
                }
            }
        }
        else
        {
            if (frame_data.IP2 == 0)
            {
                _AttackRange("enemy", 1, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }
            else if (frame_data.IP2 == 1)
            {
                _ExecuteCure(this.gameObject, evt, frame_data);
            }
            else if (frame_data.IP2 == 2)
            {
                GameObject[] readonlyEnemyList = GameObject.FindGameObjectsWithTag("enemy");
                for (int i = 0; i < readonlyEnemyList.Length; ++i)
                {
                    _ExecuteCure(readonlyEnemyList[i], evt, frame_data);
                }
            }
        }

        SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
        SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
    }

    public void OnAttackByFlyItem(AnimationEvent evt, GameObject flyitem)
    {
        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        // IP6 equal to 1 selects single-target mode. FP4 goes into the fp3 slot for shape 10 or
        // the fp4 slot for shape 11. The fp1 and fp2 slots are zero and FP5 keeps the last slot.
        bool attack_one_target = frame_data.IP6 == 1;
        int attack_target_num = 0;
        float orbitVerticleOffset = 0.0f;
        float orbitHorizonOffset = 0.0f;
        if (frame_data.IP1 == 10)
        {
            orbitVerticleOffset = frame_data.FP4;
        }
        else if (frame_data.IP1 == 11)
        {
            orbitHorizonOffset = frame_data.FP4;
        }
        _bPlayHitSound = false;

        if (!attack_one_target)
        {
            if (_bPC)
            {
                attack_target_num += _AttackRange("enemy", 2, true, evt, frame_data, frame_data.IP1, 0.0f, 0.0f, orbitVerticleOffset, orbitHorizonOffset, frame_data.FP5);
                attack_target_num += _AttackRange("sobj", 2, false, evt, frame_data, frame_data.IP1, 0.0f, 0.0f, orbitVerticleOffset, orbitHorizonOffset, frame_data.FP5);
            }
            else
            {
                attack_target_num += _AttackRange("player", 2, true, evt, frame_data, frame_data.IP1, 0.0f, 0.0f, orbitVerticleOffset, orbitHorizonOffset, frame_data.FP5);
            }
        }
        else
        {
            // The enemy and sobj searches share one hit_target, so the nearest candidate across
            // both tags, measured from APControl, wins.
            GameObject hit_target = null;
            Vector3 hit_target_pos = Vector3.zero;
            if (_bPC)
            {
                _AttackSingleFlyItem("enemy", flyitem, true, ref hit_target, ref hit_target_pos, frame_data.IP1, 
                                     0.0f, 0.0f, orbitVerticleOffset, orbitHorizonOffset, frame_data.FP5);
                _AttackSingleFlyItem("sobj", flyitem, false, ref hit_target, ref hit_target_pos, frame_data.IP1,
                                     0.0f, 0.0f, orbitVerticleOffset, orbitHorizonOffset, frame_data.FP5);
            }
            else
            {
                _AttackSingleFlyItem("player", flyitem, true, ref hit_target, ref hit_target_pos, frame_data.IP1, 
                                     0.0f, 0.0f, orbitVerticleOffset, orbitHorizonOffset, frame_data.FP5);
            }

            if (hit_target && _ExecuteFlyItemHit(hit_target, evt, frame_data))
            {
                attack_target_num = 1;
            }
        }

        // The projectile is destroyed only after a counted single-target hit; area mode leaves it
        // in place.
        if (attack_target_num > 0)
        {
            if (_bPlayHitSound)
            {
                SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
            }

            if (attack_one_target && flyitem)
            {
                Destroy(flyitem);
            }
        }
    }

    // 范围伤害
    private int _AttackRange(string tag, int execute_type, bool have_animation, AnimationEvent evt, BscFrameData frame_data, 
                             int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
    {
        // Tests every object carrying the tag against the ip1 shape and, by execute_type, applies
        // a hit (0), a cure (1) or a projectile hit (2). Returns how many targets the chosen
        // _Execute method accepted, so dead targets are not counted.
        int ret = 0;
        GameObject[] enemies = GameObject.FindGameObjectsWithTag(tag);
        foreach (GameObject obj in enemies)
        {
            Vector3 positionTarget = obj.transform.position;
            if (have_animation)
            {
                // Animated targets are measured at their APControl point; invincible ones are
                // skipped unless this is a cure.
                CharAnimation objanim = obj.GetComponent<CharAnimation>();
                if (objanim)
                {
                    if (objanim.Invincible && (execute_type != 1))
                    {
                        continue;
                    }

                    positionTarget = objanim.APControl.position;
                }
            }
            else
            {
                // For unanimated objects, the point tested becomes the box bound point nearest
                // this character's APControl, whenever that point is closer to the object's origin
                // than APControl is. A large prop can therefore be hit near its edge.
                BoxCollider boxColldier = obj.GetComponent<BoxCollider>();
                if (boxColldier)
                {
                    Vector3 positonClosest = boxColldier.ClosestPointOnBounds(transformAP.position);
                    if ((transformAP.position - positionTarget).magnitude > (positonClosest - positionTarget).magnitude)
                    {
                        positionTarget = positonClosest;
                    }
                }
            }

            if (_CheckInRange(positionTarget, ip1, fp1, fp2, fp3, fp4, fp5))
            {
                if (execute_type == 0)
                {
                    bool bRlt = _ExecuteHit(obj, evt, frame_data);
                    if (bRlt)
                    {
                        ret += 1;
                    }
                }
                else if (execute_type == 1)
                {
                    bool bRlt = _ExecuteCure(obj, evt, frame_data);
                    if (bRlt)
                    {
                        ret += 1;
                    }
                }
                else if (execute_type == 2)
                {
                    bool bRlt = _ExecuteFlyItemHit(obj, evt, frame_data);
                    if (bRlt)
                    {
                        ret += 1;
                    }
                }
            }
        }

        return ret;
    }

    private int _AttackSingleCatch(string tag, bool have_animation, ref GameObject hit_target, ref Vector3 hit_target_pos, 
                                   int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
    {
        // Keeps the in-range target whose APControl is nearest this character's APControl,
        // comparing squared distances. Objects rejected by _CheckCatchTargetState and invincible
        // ones are skipped. Returns 1 if any object was in range; the chosen object comes back
        // through hit_target, which is replaced only by a nearer one.
        int ret = 0;
        GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);
        foreach (GameObject obj in objs)
        {
            if (!_CheckCatchTargetState(obj))
            {
                continue;
            }

            Vector3 target_pos = obj.transform.position;
            if (have_animation)
            {
                CharAnimation objanim = obj.GetComponent<CharAnimation>();
                if (objanim)
                {
                    if (objanim.Invincible)
                    {
                        continue;
                    }

                    target_pos = objanim.APControl.position;
                }
            }
            
            if (_CheckInRange(target_pos, ip1, fp1, fp2, fp3, fp4, fp5))
            {
                ret = 1;
                if (hit_target == null)
                {
                    hit_target = obj;
                    hit_target_pos = target_pos;
                }
                else
                {
                    if ((target_pos - transformAP.position).sqrMagnitude < (hit_target_pos - transformAP.position).sqrMagnitude)
                    {
                        hit_target = obj;
                        hit_target_pos = target_pos;
                    }
                }
            }
        }

        return ret;
    }

    private int _AttackSingleFlyItem(string tag, GameObject flyitem, bool have_animation, ref GameObject hit_target, ref Vector3 hit_target_pos, 
                                     int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
    {
        // Same nearest-target choice as _AttackSingleCatch, but objects without CharAnimation are
        // tested at the projectile's own position. Such an object therefore passes whenever the
        // projectile itself lies inside the shape.
        int ret = 0;
        GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);
        foreach (GameObject obj in objs)
        {
            Vector3 target_pos = flyitem.transform.position;
            if (have_animation)
            {
                CharAnimation objanim = obj.GetComponent<CharAnimation>();
                if (objanim)
                {
                    if (objanim.Invincible)
                    {
                        continue;
                    }

                    target_pos = objanim.APControl.position;
                }
            }

            if (_CheckInRange(target_pos, ip1, fp1, fp2, fp3, fp4, fp5))
            {
                ret = 1;
                if (hit_target == null)
                {
                    hit_target = obj;
                    hit_target_pos = target_pos;
                }
                else
                {
                    if ((target_pos - transformAP.position).sqrMagnitude < (hit_target_pos - transformAP.position).sqrMagnitude)
                    {
                        hit_target = obj;
                        hit_target_pos = target_pos;
                    }
                }
            }
        }

        return ret;
    }

    public void FreezMove()
    {
        // Stops walking and emo drift but not knockback, which UpdateHit applies regardless of
        // this flag.
        _bMove = false;
    }

    public void UnFreezMove()
    {
        _bMove = true;
    }

    public void FreezFace()
    {
        // Freezing or unfreezing facing always ends charge mode; only Charge turns it back on.
        _bFace = false;
        _bCharge = false;
    }

    public void UnFreezFace()
    {
        _bFace = true;
        _bCharge = false;
    }

    public void UnFreeEmo()
    {
        _bEmo = false;
    }

    private void AttackEnd()
    {
        // Releases a caught target: tells it to reset its speed and, if a main player exists,
        // clears the target's caught flag and points the camera back at the main player's
        // APControl. The reference is cleared even when nothing was caught.
        if (_pCaughtTarget != null)
        {
            _pCaughtTarget.SendMessage("_ResetSpeed", SendMessageOptions.DontRequireReceiver);

            GameObject pGameObject = GameObject.FindGameObjectWithTag("main_control");

            if (pGameObject != null)
            {
                ABFMainController abfmainctrler = pGameObject.GetComponent<ABFMainController>();
                if (abfmainctrler != null && abfmainctrler.MainPC != null)
                {
                    CharController characon = _pCaughtTarget.GetComponent<CharController>();
                    if (characon != null)
                    {
                        characon._bIsCaught = false;

                        SmoothFollow cam = Camera.main.GetComponent<SmoothFollow>();
                        if (cam != null)
                        {
                            CharAnimation characteranim = abfmainctrler.MainPC.GetComponent<CharAnimation>();
                            if (characteranim != null)
                            {
                                cam.FocusOn(characteranim.APControl, false);
                            }
                        }
                    }
                }
            }
        }

        _pCaughtTarget = null;
    }

    private void Charge()
    {
        // In charge mode, MoveDirection writes are ignored, but LookTarget eases the direction and
        // UpdateMove pivots around APControl.
        _bFace = false;
        _bCharge = true;
    }

    private void OnDead()
    {
        _bDead = true;
    }

    private void SlowAnimation(float speed)
    {
        // Used as a multiplier: 1 is normal speed, and 0 halts motion, the knockback timer and
        // LookTarget easing.
        _fSlowAnimation = speed;
    }

    private bool _CheckInRange(Vector3 positionTarget, int type, float fp1, float fp2, float fp3, float fp4, float fp5)
    {
        // Shape 10 is a fan and shape 11 a forward rectangle. Both are anchored at APControl
        // shifted by fp1 along forward and fp2 along right, and any other type never matches.
        Transform t = transformAP;

        if (type == 10)
        {
            float orbitVerticleOffset = fp1;                    //前后距离
            float orbitHorizonOffset = fp2;                     //左右距离
            float directionAngleStart = fp3;                    //起始角度
            float directionAngleRange = fp4;                    //角度范围
            float effect_range = fp5 * _fBodySize;              //射程

            if (directionAngleRange == 0 || directionAngleRange == 360)
            {
                directionAngleRange = 180;
            }
            directionAngleRange = directionAngleRange * 0.5f;   //一半的角度

            Vector3 position = t.position;
            position += transform.forward * orbitVerticleOffset;
            position += transform.right * orbitHorizonOffset;

            //目标的位置和攻击位置的偏移值
            Vector3 positionOffset = positionTarget - position;
            // The gate uses effect_range (fp5 scaled by body size), so the fan's reach grows with
            // _fBodySize.
            if (positionOffset.magnitude < effect_range)
            {
                Vector3 directionOffset = positionOffset.normalized;

                //这里用direction的向量和forward做点积，结果返回cos，得到的是夹角值,结果是小于180度的夹角值
                float angleCurr = Mathf.Acos(Vector3.Dot(directionOffset, this.transform.forward)) * Mathf.Rad2Deg;

                //获取右边向量,对左边情况进行角度转换
                Vector3 vRight = this.transform.right * -1;
                float angelLeft = Mathf.Acos(Vector3.Dot(directionOffset, vRight)) * Mathf.Rad2Deg;

                //获取右边向量,对右边情况进行角度转换
                float angelRight = Mathf.Acos(Vector3.Dot(directionOffset, this.transform.right)) * Mathf.Rad2Deg;

                //容错,如果方向完全相等或者完全相反,会出现dot = 1,0.因此如果是NaN,那么直接取0
                if (float.IsNaN(angleCurr))
                {
                    angleCurr = 0;
                }

                //判断左右方向,左侧情况修正
                if (angelLeft < angelRight)
                {
                    // Angles run clockwise from forward, seen from above. A target to the right
                    // gives 90, with a left angle of 180 and a right angle of 0, so it is
                    // unchanged. A target to the left also gives 90 from acos, but left 0 is less
                    // than right 180, so it becomes 270.
                    angleCurr = 360 - angleCurr;
                }

                //对每一个记录的目标物进行检查                        
                if (fp3 + fp4 <= 360)
                {
                    // fp3 is the start angle and fp4 the sweep. Without wrap, fp3 30 and fp4 60
                    // accept angles from 30 to 90.
                    if (angleCurr >= fp3 && angleCurr <= fp3 + fp4)
                    {
                        // 在扇形的范围内
                        return true;
                    }
                }
                else
                {
                    // A sweep that wraps past 360: fp3 300 and fp4 120 accept angles of 300 and
                    // above, or up to 120 - 60 = 60, covering 300 through 60 across forward.
                    if (angleCurr >= fp3 || angleCurr <= (fp4 - (360 - fp3)))
                    {
                        // 在扇形的范围内
                        return true;
                    }
                }
            }
        }
        else if (type == 11)
        {
            float orbitVerticleOffset = fp1;                //前后距离
            float orbitHorizonOffset = fp2;                 //左右距离
            float effect_width = fp3 * _fBodySize;          //长度
            float effect_range = fp4;                       //高度
            float effect_length = fp5 * _fBodySize;         //宽度

            // A zero width falls back to 0.3 units, unscaled by body size, because the scaling
            // happened before this check.
            if (effect_width == 0)
            {
                effect_width = 300 / 1000.0f;
            }

            //constant
            Vector3 position = t.position;
            position += transform.forward * orbitVerticleOffset;
            position += transform.right * orbitHorizonOffset;

            //distance
            Vector3 offset = positionTarget - position;

            //parrel project 
            Vector3 project = Vector3.Project(offset, transform.forward);
            // Forward and sideways distances are projection lengths and never negative. The flat
            // dot product d > 0 below rejects targets behind the anchor.
            float verticalDistance = project.magnitude;

            project = Vector3.Project(offset, transform.right);
            float horizonDistance = project.magnitude;

            //dot only define x,y
            Vector2 p = new Vector2(this.transform.forward.x, this.transform.forward.z);
            Vector2 v = new Vector2(offset.x, offset.z);
            float d = Vector2.Dot(p, v);
            // Example at body size 1: with width 1 and length 2, a target 1.5 ahead and 0.4 to the
            // side is accepted, but one 0.6 to the side is not.
            if ((horizonDistance < effect_width * 0.5f) && (verticalDistance < effect_length) && d > 0)
            {
                return true;
            }
        }

        return false;
    }

    private bool _CheckCatchTargetState(GameObject target)
    {
        // A target can be caught only if it has attributes with nonzero HP and a CharAnimation
        // that reports CanCatch.
        if (target == null)
        {
            return false;
        }

        CharacterAttribute objattr = target.GetComponent<CharacterAttribute>();
        if (objattr == null || objattr.HP == 0)
        {
            return false;
        }

        CharAnimation objanim = target.GetComponent<CharAnimation>();
        if (objanim == null || !objanim.CanCatch())
        {
            return false;
        }

        return true;
    }

    private bool _ExecuteHit(GameObject target, AnimationEvent evt, BscFrameData frame_data)
    {
        // Returns false only for a null target, one without attributes, or one with HP 0.
        // Otherwise it applies the hit and returns true, even when damage or the hurt pose is
        // suppressed.
        if (target == null)
        {
            return false;
        }
        CharacterAttribute thisAttri = GetComponent<CharacterAttribute>();
        CharAnimation thisAnimation = GetComponent<CharAnimation>();
        CharacterAttribute targetAttri = target.GetComponent<CharacterAttribute>();

        if (targetAttri == null || targetAttri.HP == 0)
        {
            return false;
        }

        // IP5 is a percentage: 150 gives 1.5, times an attack buff of 1.2 gives 1.8, and 36
        // against the caught target.
        float reseve_rate = frame_data.IP5 * 0.01f;

        reseve_rate *= _fAtkBuff;

        // 计算目标伤害
        if (target == _pCaughtTarget)
        {
            reseve_rate *= 20;
        }

        // 盾牌减伤
        float shield_rate = FightingFomula.GetShieldRate(thisAttri, targetAttri, false);

        // The shield rate feeds the damage formula; a value other than 1 also counts as an active
        // shield in the effect choice below.
        int hurt_point = FightingFomula.ComputerDamageFromNPC(thisAttri, targetAttri, reseve_rate, shield_rate);

        // Player damage is scaled by _fDamageRate but never drops below 1: 3 at rate 0.2 gives
        // 0.6, clamped to 1. A zero result stays zero.
        if (_bPC && hurt_point != 0)
        {
            hurt_point = (int)(Mathf.Clamp(hurt_point * _fDamageRate, 1, float.MaxValue));
        }

        CHurtInfo hurt_info = FightingFomula.ComputerHurtPose(
            thisAttri, targetAttri, frame_data);

        // The knockback direction is measured from the attacker position: APControl normally, the
        // root transform for hit-fly.
        hurt_info.m_AttackerPos = transformAP.position;
        if (hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY)
        {
            hurt_info.m_AttackerPos = this.transform.position;
        }
        //hit sfx
        if (targetAttri._bPlayHitSFX)
        {
            // A shield that changes the damage and survives the hit plays its block effect.
            // Otherwise, a light hit on a target that is neither the player nor a friend, outside
            // an attack skill, plays a block instead of a hit when the pose is HITBACK or NONE and
            // IP4 is not negative.
            if (targetAttri.shield != null && shield_rate != 1.0f)
            {
                if (targetAttri.shield.HP - hurt_point > 0)
                {
                    target.SendMessage("OnShieldBlockWithEvent", targetAttri.shield.GridSfxPath, SendMessageOptions.DontRequireReceiver);
                    _bShield = true;
                }
            }
            else
            {
                //被攻击者不处于攻击动作，并且攻击伤害值大于1，或被攻击者是玩家
                if (hurt_point > 1 || thisAnimation.IsUsingAttackSkill() || targetAttri.IsPC||targetAttri.IsFriend)
                {
                    target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    //当被攻击时播放格挡音效并且 形象硬直、技能id大于0
                    if ((hurt_info.m_HurtState == CHurtInfo.HurtState.HITBACK || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE) 
                        && frame_data.IP4 >= 0)
                    {
                        target.SendMessage("OnBlockWithEvent", 
                            SendMessageOptions.DontRequireReceiver);
                        _bBlocked = true;
                    }
                    else
                    {
                        target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        // 如果肉身已经被 BOSS 破防，则计算伤害
        CharController targetController = target.GetComponent<CharController>();
        // Damage goes to a CharController target that is not IsOutStaget; when that test fails, it
        // goes instead to a target that has an NPCController.
        if (targetController != null && !targetController.IsOutStaget)
        {
            target.SendMessage("OnApplyDamage", hurt_point, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            NPCController targetNPCController = target.GetComponent<NPCController>();

            if (targetNPCController != null)
            {
                target.SendMessage("OnApplyDamage", hurt_point, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (_bPC)
        {
            target.SendMessage("OnHitReact", 0, SendMessageOptions.DontRequireReceiver);
        }

        // Hurt poses are skipped for shielded targets. They are also skipped for HITBACK against
        // an invincible target, or against a heavy target hit by a light attacker, unless this
        // attacker is using an attack skill.
        if (targetAttri.shield == null)
        {
            if ((!(targetAttri.Invincible > 0 && hurt_info.m_HurtState == CHurtInfo.HurtState.HITBACK)
                && !(!thisAttri.IsHeavy && targetAttri.IsHeavy && hurt_info.m_HurtState == CHurtInfo.HurtState.HITBACK))
                || (thisAnimation != null && thisAnimation.IsUsingAttackSkill()))
            {
                target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (targetAttri._bPlayHitSound)
        {
            _bPlayHitSound = true;
        }

        // The hurt display shows on a NONE pose, or on HITBACK when a light attacker outside an
        // attack skill hits an invincible heavy target.
        BeHurtDisplay behurtdis = target.GetComponent<BeHurtDisplay>();
        if (behurtdis)
        {
            switch (hurt_info.m_HurtState)
            {
                case CHurtInfo.HurtState.NONE:
                    {
                        behurtdis.show();
                    }
                    break;
                case CHurtInfo.HurtState.HITBACK:
                    if ((targetAttri.Invincible > 0 && targetAttri.IsHeavy) && (!thisAttri.IsHeavy))
                    {
                        if (thisAnimation == null || thisAnimation.IsUsingAttackSkill() == false)
                        {
                            behurtdis.show();
                        }
                    }
                    break;
            }
        }

        return true;
    }

    private bool _ExecuteCatchHit(GameObject target, AnimationEvent evt, BscFrameData frame_data)
    {
        // Called only with a target that already passed _CheckCatchTargetState, so there are no
        // null or HP checks. Damage uses IP5 times 20 as the percentage, with no attack buff: IP5
        // 50 gives a rate of 10.
        CharacterAttribute thisAttri = GetComponent<CharacterAttribute>();
        CharAnimation thisAnimation = GetComponent<CharAnimation>();
        CharacterAttribute targetAttri = target.GetComponent<CharacterAttribute>();

        float shield_rate = FightingFomula.GetShieldRate(thisAttri, targetAttri, false);
        int hurt_point = FightingFomula.ComputerDamageFromNPC(thisAttri, targetAttri, frame_data.IP5 * 20 * 0.01f, shield_rate);

        if (_bPC && hurt_point != 0)
        {
            hurt_point = (int)(Mathf.Clamp(hurt_point * _fDamageRate, 1, float.MaxValue));
        }

        CHurtInfo hurt_info = FightingFomula.ComputerHurtPose(
            thisAttri, targetAttri, frame_data);

        hurt_info.m_AttackerPos = this.transform.position;

        // Records whether the catch landed during an attack skill.
        hurt_info.m_bMuso = thisAnimation.IsUsingAttackSkill();

        // The target becomes a child of T_GP at its local origin before the hit effects. The
        // second parenting below also tips it 90 degrees about x before the hurt pose is sent.
        target.transform.parent = transformTGP;
        target.transform.localPosition = Vector3.zero;

        if (targetAttri._bPlayHitSFX)
        {
            if (targetAttri.shield != null && shield_rate != 1.0f)
            {
                if (targetAttri.shield.HP - hurt_point > 0)
                {
                    target.SendMessage("OnShieldBlockWithEvent", targetAttri.shield.GridSfxPath, SendMessageOptions.DontRequireReceiver);
                    _bShield = true;
                }
            }
            else
            {
                target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
            }
        }

        //改变被砍怪物（类人）抬起角色面相方向。
        target.transform.parent = transformTGP;
        target.transform.localPosition = Vector3.zero;
        target.transform.localEulerAngles = new Vector3(90.0f, 0, 0);
        target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);

        CharController targetController = target.GetComponent<CharController>();
        // Only a CharController target that is not IsOutStaget takes damage on this path.
        if (targetController != null && !targetController.IsOutStaget)
        {
            target.SendMessage("OnApplyDamage", hurt_point, SendMessageOptions.DontRequireReceiver);
        }

        if (targetAttri._bPlayHitSound)
        {
            _bPlayHitSound = true;
        }
        
        return true;
    }

    private bool _ExecuteCure(GameObject target, AnimationEvent evt, BscFrameData frame_data)
    {
        // Only living targets are cured. The amount comes from FightingFomula, using IP5 and
        // whether the current animation is an attack skill. The hit event is sent before the cure
        // is applied, and any target past the HP check returns true.
        if (target == null)
        {
            return false;
        }

        CharacterAttribute thisAttri = GetComponent<CharacterAttribute>();
        CharacterAttribute targetAttri = target.GetComponent<CharacterAttribute>();

        if (targetAttri == null || targetAttri.HP == 0)
        {
            return false;
        }

        // 计算恢复量
        int cure_point = FightingFomula.ComputerCurePoint(thisAttri, targetAttri, _pCharAnimetion.IsAttackSkill(), frame_data.IP5);

        target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnApplyCure", cure_point, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    private bool _ExecuteFlyItemHit(GameObject target, AnimationEvent evt, BscFrameData frame_data)
    {
        // Projectile hits use ComputerDamage with the attack-skill flag, and neither the attack
        // buff nor the caught multiplier. Effects go through OnHitWithFlyItem with no block
        // branch, so every unshielded hit plays the hit effect.
        if (target == null)
        {
            return false;
        }

        CharacterAttribute thisAttri = GetComponent<CharacterAttribute>();
        CharacterAttribute targetAttri = target.GetComponent<CharacterAttribute>();
        CharAnimation thisAnimation = GetComponent<CharAnimation>();

        if (targetAttri == null || targetAttri.HP == 0)
        {
            return false;
        }

        float reserve_rate = frame_data.IP5 * 0.01f;

        float shield_rate = FightingFomula.GetShieldRate(thisAttri, targetAttri, _pCharAnimetion.IsAttackSkill());
        // 计算伤害
        int hurt_point = FightingFomula.ComputerDamage(
            thisAttri, targetAttri, reserve_rate, _pCharAnimetion.IsAttackSkill(), shield_rate);

        if (_bPC && hurt_point != 0)
        {
            hurt_point = (int)(Mathf.Clamp(hurt_point * _fDamageRate, 1, float.MaxValue));
        }

        CHurtInfo hurt_info = FightingFomula.ComputerHurtPose(
            thisAttri, targetAttri, frame_data);

        hurt_info.m_AttackerPos = transformAP.position;
        if (hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY)
        {
            hurt_info.m_AttackerPos = this.transform.position;
        }
        if (targetAttri._bPlayHitSFX)
        {
            if (targetAttri.shield != null && shield_rate != 1.0f)
            {
                if (targetAttri.shield.HP - hurt_point > 0)
                {
                    target.SendMessage("OnShieldBlockWithEvent", targetAttri.shield.GridSfxPath, SendMessageOptions.DontRequireReceiver);
                    _bShield = true;
                }
            }
            else
            {
                target.SendMessage("OnHitWithFlyItem", evt, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (targetAttri.shield == null)
        {
            if ((!(targetAttri.Invincible > 0 && hurt_info.m_HurtState == CHurtInfo.HurtState.HITBACK)
                && !(!thisAttri.IsHeavy && targetAttri.IsHeavy && hurt_info.m_HurtState == CHurtInfo.HurtState.HITBACK))
                || (thisAnimation != null&&thisAnimation.IsUsingAttackSkill()))
            {
                target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
            }
        }

        CharController targetController = target.GetComponent<CharController>();
        if (targetController != null && !targetController.IsOutStaget)
        {
            target.SendMessage("OnApplyDamage", hurt_point, SendMessageOptions.DontRequireReceiver);
        }

        if (_bPC)
        {
            target.SendMessage("OnHitReact", 0, SendMessageOptions.DontRequireReceiver);
        }

        if (targetAttri._bPlayHitSound)
        {
            _bPlayHitSound = true;
        }
        
        return true;
    }


    public void AddShield(Shield.Type type, int value, int rate, int aistateId)
    {
        // Only one shield at a time: a second call is ignored. The attribute shield must be
        // created first, because the health controller and the animation then read their effect
        // paths from it.
        if (_pCharacterAttribute.shield != null)
            return;

        _pCharacterAttribute.AddShield(type, value, rate, aistateId);
        _pHealthController.AddShield(_pCharacterAttribute.shield.HudShieldPath);
        (_pCharAnimetion as CharAnimation).AddShield(_pCharacterAttribute.shield.DefSfxPath);
    }

    public void RemoveShield()
    {
        (_pCharAnimetion as CharAnimation).RemoveShield(_pCharacterAttribute.shield.BreakSfxPath);
        // The break effect path was read above while the shield still existed. The attribute's
        // shield is removed last, so that read and the HUD update come first.
        _pHealthController.RemoveShield();
        _pCharacterAttribute.RemoveShield();
    }
}
