/*
 * Drives one combat character: per-frame movement, knock-back and facing on a Unity
 * CharacterController, plus hit detection for melee, catch, cure and projectile animation events.
 * Update picks between hit recoil (UpdateHit) and input-driven movement
 * (UpdateSmoothedMovementDirection, then UpdateMove). Animation events are decoded into
 * BscFrameData and turned into sector or rectangle range tests around the child named APControl.
 * Each hit goes through the _Execute* methods, which add into the shared per-event fields
 * _iTotalDamage, _bPlayHitSound, _bBlocked and _bShield; the event handler reset those fields
 * before the hits and reads them afterwards to choose hit sounds and report damage. Outcomes reach
 * other components through SendMessage with DontRequireReceiver, so a missing receiver is silently
 * skipped.
 */
using UnityEngine;
using Assets.XLua.Scripts;


/// <summary>
/// Members other components use without depending on the concrete controller; CharController
/// implements GetMoveSpeed and OnHurtAnimeWithEvent explicitly, so callers reach them only through
/// this interface.
/// </summary>
public interface ICharController
{
	float GetMoveSpeed();
	void OnHurtAnimeWithEvent(CHurtInfo hurt_info);
	int skillIndex { get; }
}

[RequireComponent(typeof(CharacterController))]
public class CharController : MonoBehaviour, ICharController
{
	public int skillIndex { get; private set; }
	
	/// <summary>
	/// Seconds a successful dodge locks further dodges; DoDorge also hands this value to the game
	/// pad button's cooldown display.
	/// </summary>
	const float _fDodgeCDTime = 2f;
	
    public HealthController _pHealthController;
    /// <summary>
    /// While true and no hit animation plays, Update only zeroes _fMoveSpeed, so there is no
    /// steering, no move call and no fall for that frame.
    /// </summary>
    public bool block;

    // move
    bool _bMove = true;
    /// <summary>
    /// When false, UpdateMove stops turning the body toward _vMoveDirection; with _bCharge also
    /// set, it instead pivots the body around APControl.
    /// </summary>
    bool _bFace = true;
    float _fMaxSpeed = 1.0f;
    float _fMoveSpeed = 0;
    Vector3 _vMoveDirection = Vector3.zero;
    float _fSmoothSpeed = 10.0f;
    float _fSmoothDirection = 10.0f;
	/// <summary>
	/// Time multiplier set through the SlowAnimation message; it scales gravity, move and hit-back
	/// steps, the hit timer, and the steering and speed blend rates.
	/// </summary>
	float _fSlowAnimation = 1f;

    ICharAnimation _pCharAnimetion;
    bool _bPC = false;
    private CharacterController _pCharacterController;
    /// <summary>
    /// Built up by gravity each frame and reset to zero after a frame that touched ground.
    /// </summary>
    float _fVerticalSpeed;
    bool _bGrounded;
    bool _bDead;
    private JoystickUI _pJoystick;
    float _fAttackTimer;
    /// <summary>
    /// _fAttackTimer holds the Time.time of the last accepted DoAttack; a new attack needs at least
    /// 0.15 s since then.
    /// </summary>
    float _fAttackTimerMax = 0.15f;
	int _iHitState;
	float _fHitTime;
	/// <summary>
	/// Length of a normal hit-back slide in seconds; a HITFLY slide lasts twice as long.
	/// </summary>
	float _fHitMaxTime = 0.3f;
	float _fHitBackSpeed;
    /// <summary>
    /// Flat unit vector from this character toward its attacker; the slide moves along its
    /// negative, and the body faces along it.
    /// </summary>
    Vector3 _vHitBackFace = Vector3.zero;
    /// <summary>
    /// Target held by a catch attack; it stays set across animation events until AttackEnd clears
    /// it, and _ExecuteHit gives it 20 times damage.
    /// </summary>
    GameObject _pCaughtTarget;
	/// <summary>
	/// These four fields carry results from one attack event: the handler clears them, the
	/// _Execute* methods set or add to them, and the handler reads them afterwards.
	/// </summary>
	int _iTotalDamage;
	bool _bPlayHitSound;
	bool _bBlocked;
	bool _bShield;
	/// <summary>
	/// Remaining dodge cooldown in seconds; it counts down in Update and is zeroed on Start and
	/// OnEnable.
	/// </summary>
	float _fDodgeTimer;

    float ICharController.GetMoveSpeed()
    {
        return MoveSpeed;
    }
    //被受击播放动作的接口。统一在这里处理播放受击动作
    void ICharController.OnHurtAnimeWithEvent(CHurtInfo hurt_info)
    {
        // Takes the hit animation state the animation component reports now and sets up the
        // matching recoil, which UpdateHit carries out on later frames; dead characters and empty
        // or NONE hurt info change nothing.
        if(_bDead)
            return;
        if (hurt_info == null || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE)
            return;
        CharAnimation.HitAnimeState hit_anim_state = _pCharAnimetion.GetHitAnimeState();
        if (hit_anim_state == CharAnimation.HitAnimeState.HIT_BACK)
        {
			_fHitTime = _fHitMaxTime;
			// Speed is chosen so the whole distance is covered in _fHitMaxTime: m_fDistance 0.6
			// gives 0.6 / 0.3 = 2 units per second for 0.3 s.
			_fHitBackSpeed = hurt_info.m_fDistance / _fHitMaxTime;
            _vHitBackFace = hurt_info.m_AttackerPos - transformAP.position;
			_vHitBackFace.y = 0;
            _vHitBackFace = _vHitBackFace.normalized;
			_vMoveDirection = _vHitBackFace;
        }
        else if (hit_anim_state >= CharAnimation.HitAnimeState.AIR_RISE && hit_anim_state <= CharAnimation.HitAnimeState.AIR_START_HIT)
        {
            if (hurt_info.m_HurtState == CHurtInfo.HurtState.AIRCOMBO)
            {
                // An air combo hit stops any sliding, so the character stays in place in the air.
                _fHitTime = 0;
				_fHitBackSpeed = 0;
                _vHitBackFace = Vector3.zero;
                _vMoveDirection = Vector3.zero;
            }
            else if( hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY )
            {
                // A HITFLY hit slides for 0.6 s, so the same distance 0.6 gives half the speed, 1
                // unit per second.
                _fHitTime = _fHitMaxTime * 2;
				_fHitBackSpeed = hurt_info.m_fDistance / _fHitTime;
                _vHitBackFace = hurt_info.m_AttackerPos - transformAP.position;
                _vHitBackFace.y = 0;
                _vHitBackFace = _vHitBackFace.normalized;
                _vMoveDirection = _vHitBackFace;
            }        
        }
        else if (hit_anim_state >= CharAnimation.HitAnimeState.BELL_START && hit_anim_state <= CharAnimation.HitAnimeState.BELL_TOFLY)
        {
            //晕眩状态处理
			_fHitTime = 0;
			// Stun states cancel every pending slide.
			_fHitBackSpeed = 0;
            _vHitBackFace = Vector3.zero;
			_vMoveDirection = Vector3.zero;
        }
    }

    // next hints
    private bool _bOutStage;
	private bool _bCharge;
	public bool _bIsCaught;
	GameObject _dragAtk_trail;
	GameObject _dragSkill_trail;

	/// <summary>
	/// When set, _CheckInRange spawns a marker at every tested position and moves the tagged hint
	/// objects to show the attack area.
	/// </summary>
	public bool _bAtkHint = false;
    Vector3 _vAtkHintScale = new Vector3(20f, 20f, 20f);
    GameObject _hintAtkMarkPrefab;
    /// <summary>
    /// Loads the marker prefab from the main controller's asset holder on first use and keeps it
    /// afterwards.
    /// </summary>
    GameObject HintAtkMark
    {
        get
        {
            if (_hintAtkMarkPrefab == null)
            {
                _hintAtkMarkPrefab = m_pMainController.AssetModelObj.GetAsset("AtkMark") as GameObject;
            }
            return _hintAtkMarkPrefab;
        }
    }

	private Transform pAPControl;
	/// <summary>
	/// Finds the first child (or this object) named APControl on first use and caches it; it is the
	/// origin of attack ranges and the attacker position given to hurt info. It returns null if no
	/// such child exists.
	/// </summary>
	public Transform transformAP
	{
		get
		{
			if( pAPControl == null )
			{
				Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
				foreach( Transform apControl in transforms )
				{
					if( apControl.name == "APControl")
					{
						pAPControl = apControl;
						break ;
					}
				}
			}
			return pAPControl ;
		}
	}

	private Transform pTGP;
	/// <summary>
	/// Same lazy lookup for the child named T_GP, where _ExecuteCatchHit parents a caught target.
	/// </summary>
	Transform transformTGP
	{
		get
		{
			if( pTGP == null )
			{
				Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
				foreach( Transform tgpControl in transforms )
				{
					if( tgpControl.name == "T_GP")
					{
						pTGP = tgpControl;
						break ;
					}
				}
			}
			return pTGP ;
		}
	}

    ABFMainController m_pMainController;
    
    public float MoveSpeed
    {
        get
        {
            return _fMoveSpeed;
        }
    }

    public bool Dead
    {
        get
        {
            return _bDead;
        }
    }
    public bool Move
    {
        get
        {
            // Movement is allowed only when not frozen and no hit animation is playing.
            return _bMove && _pCharAnimetion.GetHitAnimeState() == CharAnimation.HitAnimeState.NONE;
        }
    }
    public bool Face
    {
        get
        {
            return _bFace;
        }
    }

	public bool IsDodgeCD
	{
		get
		{
			return _fDodgeTimer > 0;
		}
	}

	public bool IsOutStaget
	{
		get
		{
			return _bOutStage;
		}
	}

    /// <summary>
    /// Overwrites the direction directly; the next smoothing step in Update blends from this value.
    /// </summary>
    public void SetMoveDirection(Vector3 dir)
    {
        _vMoveDirection = dir;
    }

	// Use this for initialization
	void Start()
	{
        // Start caches the main controller and own components, points the move direction forward,
        // binds the tagged joystick if one exists, fills both transform caches, hides both weapon
        // trails and refreshes the game buttons with no dodge cooldown.
        m_pMainController = FindObjectOfType(typeof(ABFMainController)) as ABFMainController;
		_pCharacterController = GetComponent<CharacterController>();
        _pCharAnimetion = GetComponent<CharAnimation>();
        _pHealthController = GetComponent<HealthController>();
        _vMoveDirection = transform.TransformDirection(Vector3.forward);
        GameObject joy = GameObject.FindGameObjectWithTag("joystick");
        if (joy)
        {
            _pJoystick = joy.GetComponent<JoystickUI>();
        }

		pAPControl = transformAP ;
		pTGP = transformTGP;
        HideDragAll();
		
		_fDodgeTimer = 0;
        if (m_pMainController != null)
        {
            m_pMainController.UpdateGameButtonState();
        }

    }
    /// <summary>
    /// Sets a small capsule on the CharacterController (0.75 high, 0.05 radius, centered 0.25 up)
    /// and puts the character at height 0.1, the same height LateUpdate restores.
    /// </summary>
    public void Init(bool is_pc)
    {
        _bPC = is_pc;
        CharacterController controller = gameObject.GetComponent<CharacterController>();
        controller.slopeLimit = 5;
        controller.stepOffset = 0;
        controller.center = new Vector3(0, 0.25f, 0);
        controller.radius = 0.05f;
        controller.height = 0.75f;		
		
		gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0.1f, gameObject.transform.position.z);

        // Fills the APControl and T_GP caches here too if they are still empty when Init is
        // called.
        if (pAPControl == null)
        {
            Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform apControl in transforms)
            {
                if (apControl.name == "APControl")
                {
                    pAPControl = apControl;
                    break;
                }
            }
        }

        // find the T_GP
        if (pTGP == null)
        {
            Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform tgp in transforms)
            {
                if (tgp.name == "T_GP")
                {
                    pTGP = tgp;
                    break;
                }
            }
        }
        
    }
    public void SetJoystic(JoystickUI joystic)
    {
        _pJoystick = joystic;
    }

	/// <summary>
	/// Re-enabling clears the dodge cooldown and out-of-stage flag, and refreshes the buttons so
	/// they show the cleared cooldown.
	/// </summary>
	void OnEnable()
	{
		_fDodgeTimer = 0;
        if (m_pMainController != null)
        {
            m_pMainController.UpdateGameButtonState();
        }
		_bOutStage = false;
	}

	void OnDisable()
	{
		_bOutStage = false;
	}
	
	// Update is called once per frame
	void Update()
	{
        // Order matters: grounding from the previous move resets the fall, then gravity is added
        // again so every move still pushes down and keeps CollidedBelow reported while standing.
        // Example: 20 × 0.016 gives -0.32 per frame at 60 fps.
        if (_bGrounded)
        {
            _fVerticalSpeed = 0;
        }
        _fVerticalSpeed -= 20 * Time.deltaTime * _fSlowAnimation;
		//Hit			
		if( _pCharAnimetion.GetHitAnimeState() != CharAnimation.HitAnimeState.NONE)
		{
			UpdateHit();
		}
        else
        {
            // Without a hit animation, either normal steering and moving run, or block holds the
            // character still.
            if (block == false)
            {
                UpdateSmoothedMovementDirection();
                UpdateMove();
            }
            else
            {
                _fMoveSpeed = 0f;
            }
        }

		// The buttons are refreshed once, on the frame the cooldown reaches zero.
		if (_fDodgeTimer > 0)
		{
			_fDodgeTimer -= Time.deltaTime;
            if (_fDodgeTimer <= 0)
            {
                if (m_pMainController != null)
                {
                    m_pMainController.UpdateGameButtonState();
                }
            }
		}
	}
    void LateUpdate()
    {
        // A caught character is parented to its captor and may sit off the floor; any other
        // character that sinks below 0.09 is put back to height 0.1.
        if (_bIsCaught == false)
        {
            // stay at the floor
            if (this.transform.position.y < 0.09f)
            {
                this.transform.position = new Vector3(this.transform.position.x, 0.1f, this.transform.position.z);
            }
        }
    }


	/// <summary>
	/// Turns input into a flat world direction relative to the main camera and blends
	/// _vMoveDirection and _fMoveSpeed toward it. Only the PC character reads input; for others the
	/// wanted direction stays zero, so their speed blends down to zero.
	/// </summary>
	void UpdateSmoothedMovementDirection()
	{
		if( _bDead || _bOutStage ) 
		{
			_fMoveSpeed = 0;
			return ;
		}
		Transform cameraTransform = Camera.main.transform;
		Vector3 cameraHVec = cameraTransform.TransformDirection( Vector3.forward );
		cameraHVec.y = 0;
		cameraHVec = cameraHVec.normalized;
		// (z, 0, -x) is the camera's flat forward turned 90 degrees clockwise, its right side:
		// forward (0,0,1) gives (1,0,0).
		Vector3 cameraVVec = new Vector3(cameraHVec.z, 0, -cameraHVec.x);
		
		Vector3 vMoveDirection = Vector3.zero;

        if(_bPC)
        {
            Vector2 v2 = Vector2.zero;
            if(_pJoystick)
            {
                v2 = _pJoystick.GetMove();
            }
            // Keyboard axes are read only when the joystick gives no input or is absent.
            if (v2 == Vector2.zero)
            {
                v2.x = Input.GetAxis("Horizontal");
                v2.y = Input.GetAxis("Vertical");
            }
            vMoveDirection = v2.x * cameraVVec + v2.y * cameraHVec;
        }

		if( vMoveDirection != Vector3.zero )
		{
			float fSmoothDirection = _fSlowAnimation*_fSlowAnimation;
			// Smoothly turn towards it
			float fDot = 1 - Vector3.Dot(_vMoveDirection, vMoveDirection);
            if (fDot < 1.0f)
            {
                fDot = 1.0f;
            }
            else
            {
                fDot *= fDot;
            }
            float fLerpParam = fDot * Time.deltaTime * fSmoothDirection;
			_vMoveDirection = Vector3.Lerp(_vMoveDirection, vMoveDirection, _fSmoothDirection * fLerpParam);
			_vMoveDirection = _vMoveDirection.normalized;
		}

		if( _bMove )
		{
			// The step size is equal to speed times frame time.
			float fLerpParam = _fSmoothSpeed * Time.deltaTime * _fSlowAnimation;
			if( !_bGrounded )
			{
				fLerpParam *= 0.5f;
			}
			// Any nonzero input counts as full input, so speed aims at _fMaxSpeed whatever the
			// stick deflection.
			float fTempSpeed = vMoveDirection.magnitude;
			if( fTempSpeed > 0)
			{
				fTempSpeed = 1;
			}
            _fMoveSpeed = Mathf.Lerp(_fMoveSpeed, fTempSpeed*_fMaxSpeed, fLerpParam);			
		}
		else
		{
			_fMoveSpeed = 0;
		}
	}

    /// <summary>
    /// Applies the blended speed plus gravity through the CharacterController and records whether
    /// the move touched ground, which Update uses next frame.
    /// </summary>
    void UpdateMove()
    {
        if (_bMove)
        {
            Vector3 v3 = _vMoveDirection * _fMoveSpeed + new Vector3(0, _fVerticalSpeed, 0);
            v3 *= Time.deltaTime * _fSlowAnimation;

            // Move our character!
            CollisionFlags flags = _pCharacterController.Move(v3);

            _bGrounded = (flags & CollisionFlags.CollidedBelow) != 0;
        }

        if (_bFace)
        {
            // Set rotation to the move direction
            if (_vMoveDirection != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(_vMoveDirection);
        }
        else if( _bCharge )
        {           
            // Charge turning pivots around APControl instead of the root: q turns forward onto the
            // move direction, v is the root's offset from APControl, and adding q·v − v moves the
            // root so APControl stays where it was.
            Quaternion q = Quaternion.FromToRotation(transform.forward, _vMoveDirection);

            Vector3 v = this.transform.position - transformAP.position;
            Vector3 r = q * v - v;
            this.transform.position += r;
            this.transform.forward = _vMoveDirection;
        }
    }

	/// <summary>
	/// Slides the character away from the attacker while the hit timer is positive, facing the
	/// attacker. Speed is kept at zero, and the timer keeps falling below zero afterwards without
	/// further effect.
	/// </summary>
	void UpdateHit()
	{
		if( _fHitTime > 0)
		{
            Vector3 v3 = _vHitBackFace * (-1.0f) * _fHitBackSpeed + new Vector3(0, _fVerticalSpeed, 0);
            v3 *= Time.deltaTime * _fSlowAnimation;
			
			// Move our character!
			CollisionFlags flags = _pCharacterController.Move(v3);
			
			_bGrounded = (flags & CollisionFlags.CollidedBelow) != 0;

            // Set rotation to the move direction
            transform.rotation = Quaternion.LookRotation(_vHitBackFace);
		}

		_fMoveSpeed = 0;
		_fHitTime -= Time.deltaTime * _fSlowAnimation;
	}
	

    /// <summary>
    /// Only reports whether the awakening can play; it sends no message and changes no state.
    /// </summary>
    public bool DoMusoAwake()
    {
        if (_bDead || _bOutStage)
            return false;
        CharAnimation attr = GetComponent<CharAnimation>();
        if (attr != null)
        {
            if (attr.CanPlayMusoAwake){
                return true;}
        }
        return false;
    }

	/// <summary>
	/// Rejects attacks less than 0.15 s apart, shows the attack trail and lets the DidAttack
	/// receiver start the attack.
	/// </summary>
	public bool DoAttack()
	{
        if( _bDead || _bOutStage )
			return false;
		if( Time.time - _fAttackTimer < _fAttackTimerMax )
			return false;
		_fAttackTimer = Time.time;
		_ShowDragAtk();

		SendMessage("DidAttack", SendMessageOptions.DontRequireReceiver );
		return true;
	}
	
	public bool DoSkill()
	{
        if( _bDead || _bOutStage)
            return false;

		_ShowDragSkill();

		SendMessage("DidAttackSkill", SendMessageOptions.DontRequireReceiver );
		return true;
	}

	/// <summary>
	/// force skips the dead and out-of-stage checks and is passed on to the DidMusoSkill receiver.
	/// </summary>
	public bool DoMusoSkill(bool force = false)
	{
		bool stop = false;
		if( _bDead || _bOutStage)
			stop = true;
		
		if( !force && stop == true )
			return false;
		
		_ShowDragSkill();

		SendMessage("DidMusoSkill", force, SendMessageOptions.DontRequireReceiver);
		return true;
	}
	
	public bool DoMusoOutStage()
	{
		SendMessage("DidMusoOutStage", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>
	/// A dodge is refused while dead, out of stage, caught, cooling down, or during an attack or
	/// catch skill; an accepted one starts the 2 s cooldown here and on the game pad button before
	/// DidDorge runs.
	/// </summary>
	public bool DoDorge()
	{
        if( _bDead || _bOutStage || _bIsCaught )
            return false;
		if( _fDodgeTimer > 0)
			return false;

        CharAnimation att = GetComponent<CharAnimation>();
        if (att != null)
        {
            if (att.IsUsingAttackSkill()  || att.IsUsingCatchSkill())
                return false;
        }

		_fDodgeTimer = _fDodgeCDTime;
        if (m_pMainController != null)
        {
            m_pMainController.GamePadButton.StartDodgeCDTimer(_fDodgeCDTime);
            m_pMainController.UpdateGameButtonState();
        }

		SendMessage("DidDorge", SendMessageOptions.DontRequireReceiver );	
		return true;
	}

	/// <summary>
	/// Sets the out-of-stage flag that blocks movement and every Do* action except DoMusoSkill with
	/// force, DoMusoOutStage, DoInStage and DoRevive.
	/// </summary>
	public bool DoOutStage()
	{
        if( _bDead || _bOutStage)
            return false;
		
		_bOutStage = true;
		SendMessage("DidOutStage", SendMessageOptions.DontRequireReceiver );
		return true;
	}

	/// <summary>
	/// Clears the flag without checking for death, unlike DoOutStage.
	/// </summary>
	public bool DoInStage()
	{
		_bOutStage = false;
		SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver );
		return true;
	}

    /// <summary>
    /// Clears both death and out-of-stage so movement and actions work again.
    /// </summary>
    public bool DoRevive()
    {
        _bDead = false;
        _bOutStage = false;
        SendMessage("DidRevive", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    /// <summary>
    /// Animation event for a melee hit frame. The event string is decoded into BscFrameData; IP2
    /// above 99 selects the single-target catch path, otherwise every enemy and scene object in
    /// range is hit. Afterwards it grants SP to the PC for the number of targets hit and reports
    /// the summed damage.
    /// </summary>
    public void OnAttack(AnimationEvent evt)
    {
        BscFrameData data = new BscFrameData();
        data.Deserialize(evt.stringParameter);
        bool bCombo = data.IP2 > 99 ? true:false;
		int hit_target_count = 0;
		_iTotalDamage = 0;
		_bPlayHitSound = false;
		_bBlocked = false;
		_bShield = false;
		
		if( !bCombo )
		{
			// 类型 0 区域攻击;
			hit_target_count += _AttackRange("enemy", 0, true, evt, data, data.IP1, data.FP1, data.FP2, data.FP3, data.FP4, data.FP5, data.IP2 != 3 && data.IP2 != 4 && data.IP2 != 5);
			hit_target_count += _AttackRange("sobj", 0, false, evt, data, data.IP1, data.FP1, data.FP2, data.FP3, data.FP4, data.FP5, data.IP2 != 3 && data.IP2 != 4 && data.IP2 != 5);

			// One sound per event: "def02" if any target blocked with a shield or guard, otherwise
			// the sound named in SP3.
			if ( _bPlayHitSound == true )
			{
				this.SendMessage("OnHitTarget", data, SendMessageOptions.DontRequireReceiver);

				
				CharacterAttribute att = this.GetComponent<CharacterAttribute>();
				// 正常动作击中反馈
				if (att != null)
				{
					this.SendMessage("OnEventNormalHit", att.HitFeedBack, SendMessageOptions.DontRequireReceiver);
				}

				if (_bShield)
				{
					// add shield hit sfx play
					this.SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
				}
				else if (_bBlocked)
				{
					// add block hit sfx play
					this.SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					this.SendMessage("OnEventHitSound", data.SP3, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else
		{
			// 抓取单体攻击
			Vector3 hit_target_vec = Vector3.zero;
			// Picks the nearest catchable enemy in range into _pCaughtTarget; a target kept from
			// an earlier event also counts.
			_AttackSingleCatch("enemy", true, ref _pCaughtTarget, ref hit_target_vec, data.IP1, data.FP1, data.FP2, data.FP3, data.FP4, data.FP5);
			if (_pCaughtTarget != null)
			{
				hit_target_count++;
				this.SendMessage("OnHitTarget", data, SendMessageOptions.DontRequireReceiver);

				_ExecuteCatchHit(_pCaughtTarget, evt, data);
			}
		}

		if (_bPC && hit_target_count > 0 && _pHealthController != null)
		{
			_pHealthController.OnAddSP(hit_target_count, _pCharAnimetion.IsAttackSkill());
		}
		
		if( _iTotalDamage > 0 )
		{
			this.SendMessage("OnAtkDamage", _iTotalDamage, SendMessageOptions.DontRequireReceiver);
		}
    }

    /// <summary>
    /// Animation event for healing. The PC heals "player"-tagged objects and any other character
    /// heals "enemy"-tagged ones: IP2 0 heals everyone in range, 1 heals only itself, 2 heals every
    /// tagged object. The sound and OnHitTarget are sent even when nothing was healed.
    /// </summary>
    public void OnCureEvent(AnimationEvent evt)
    {
        BscFrameData data = new BscFrameData();
        data.Deserialize(evt.stringParameter);

		if( _bPC )
		{
            if (data.IP2 == 0)
            {
                _AttackRange("player", 1, true, evt, data, data.IP1, data.FP1, data.FP2, data.FP3, data.FP4, data.FP5, false);
            }
            else if (data.IP2 == 1)
            {
                _ExecuteCure(this.gameObject, evt, data);
            }
            else if (data.IP2 == 2)
            {
                GameObject[] target_list = GameObject.FindGameObjectsWithTag("player");
                foreach (GameObject target in target_list)
                {
                    _ExecuteCure(target, evt, data);
                }
            }
		}
		else
		{
			if( data.IP2 == 0 )
			{
				_AttackRange("enemy", 1, true, evt, data, data.IP1, data.FP1, data.FP2, data.FP3, data.FP4, data.FP5, false);
			}
			else if( data.IP2 == 1 )
			{
				_ExecuteCure(this.gameObject, evt, data);
			}
			else if ( data.IP2 == 2 )
			{
				GameObject[] target_list = GameObject.FindGameObjectsWithTag("enemy");
				foreach( GameObject target in target_list )
				{
					_ExecuteCure(target, evt, data);
				}
			}
		}
        
        this.SendMessage("OnEventHitSound", data.SP3, SendMessageOptions.DontRequireReceiver);
        this.SendMessage("OnHitTarget", data, SendMessageOptions.DontRequireReceiver);
    }

	/// <summary>
	/// Animation event delivered with a projectile. IP6 equal to 1 makes it hit only the nearest
	/// target and destroys the projectile after a hit; otherwise it hits every enemy and scene
	/// object in range and the projectile remains.
	/// </summary>
	public void OnAttackByFlyItem(AnimationEvent evt, GameObject flyitem)
	{
		BscFrameData data = new BscFrameData();
		data.Deserialize(evt.stringParameter);


		bool bHitOnce = data.IP6 == 1;
		int hit_target_count = 0;
		float fRadius = 0;
		float fSectorRadius = 0;

		_iTotalDamage = 0;
		_bPlayHitSound = false;
		_bBlocked = false;
		_bShield = false;

		// No offsets are used; FP4 is passed in the fp3 argument slot for shape 10 and in the fp4
		// slot for shape 11, and FP5 stays the last argument.
		if( data.IP1 == 10 )
		{
			fRadius = data.FP4;
		}
		else if( data.IP1 == 11 )
		{
			fSectorRadius = data.FP4;
		}

		if (bHitOnce == false)
		{
			hit_target_count += _AttackRange("enemy", 2, true, evt, data, data.IP1, 0, 0, fRadius, fSectorRadius, data.FP5, data.IP2 != 3 && data.IP2 != 4 && data.IP2 != 5);
			hit_target_count += _AttackRange("sobj", 2, false, evt, data, data.IP1, 0, 0, fRadius, fSectorRadius, data.FP5, data.IP2 != 3 && data.IP2 != 4 && data.IP2 != 5);
		}
		else
		{
			GameObject hit_target = null;
			Vector3 hit_target_vec = Vector3.zero;
			_AttackSingleFlyItem("enemy", flyitem, true, ref hit_target, ref hit_target_vec, data.IP1, 0, 0, fRadius, fSectorRadius, data.FP5);
			_AttackSingleFlyItem("sobj", flyitem, false, ref hit_target, ref hit_target_vec, data.IP1, 0, 0, fRadius, fSectorRadius, data.FP5);
			// The projectile counts as one hit only if the chosen target actually took damage.
			if( hit_target && _ExecuteFlyItemHit(hit_target, evt, data) )
			{
				hit_target_count = 1;
			}
		}

		if( hit_target_count > 0)
		{			
			if ( _bPlayHitSound == true )
			{
				this.SendMessage("OnHitTarget", data, SendMessageOptions.DontRequireReceiver);

				if (_bShield)
				{
					// add shield hit sfx play
					this.SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
				}
				else if (_bBlocked)
				{
					// add block hit sfx play
					this.SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					this.SendMessage("OnEventHitSound", data.SP3, SendMessageOptions.DontRequireReceiver);
				}
			}

			if (_bPC && _pHealthController)
			{
				_pHealthController.OnAddSP(hit_target_count, false);
			}

			// Destroyed only after a counted hit, so a hit-once projectile that misses stays
			// alive.
			if( bHitOnce == true && flyitem )
			{
				GameObject.Destroy(flyitem);
			}
		}
		
		if( _iTotalDamage > 0 )
		{
			this.SendMessage("OnAtkDamage", _iTotalDamage, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Tests every object with the tag against the range and runs one of three effects: 0 melee
	/// hit, 1 cure, 2 projectile hit. Returns how many targets the effect accepted; targets with
	/// zero HP or no CharacterAttribute are rejected inside the effect.
	/// </summary>
	int _AttackRange(string tag, int execute_type, bool have_animation, AnimationEvent evt, BscFrameData frame_data, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5, bool bCombo)
	{
		int hit_target_count = 0;
		
		GameObject[] target_list = GameObject.FindGameObjectsWithTag(tag);
		foreach( GameObject target in target_list )
		{
            bool bComponentBox = false;
			Vector3 positionTarget = target.transform.position;
			if(have_animation)
			{
				CharAnimation targetController = target.GetComponent<CharAnimation>();
				if (targetController)
				{
					// Invincible characters can still be healed.
					if (targetController.Invincible && execute_type != 1)
						continue;
					positionTarget = targetController.APControl.position;
				}
			}
			else
			{
				// For objects with a box collider, the point of the box nearest APControl is
				// tested when APControl is farther from the object's pivot than that point is.
				// Otherwise APControl counts as inside or past the box, and bComponentBox makes it
				// a hit whatever the shape.
				BoxCollider boxControl = target.GetComponent<BoxCollider>();
				if (boxControl)
				{
					Vector3 point = boxControl.ClosestPointOnBounds(pAPControl.position);
					float f = (pAPControl.position - point).magnitude;
                    if ((pAPControl.position - positionTarget).magnitude > (point - positionTarget).magnitude)
					{
						positionTarget = point;
					}
					else
					{
						bComponentBox = true;
					}
				}
			}
			
			if( _CheckInRange(positionTarget, ip1, fp1, fp2, fp3, fp4, fp5) || bComponentBox )
			{				
				if(execute_type == 0)
				{
					if( _ExecuteHit(target, evt, frame_data) )
					{
						//判断连击数
						CharacterAttribute targetCharAtt = target.GetComponent<CharacterAttribute>();
						// Only hits on characters, not scene objects, raise the combo counter.
						if (bCombo && targetCharAtt != null && targetCharAtt.IsSceneObj == false)
						{
							this.SendMessage("OnCombo", 1, SendMessageOptions.DontRequireReceiver);
						}
						hit_target_count++;
					}
				}
				else if (execute_type == 1)
				{
					if( _ExecuteCure(target, evt, frame_data) )
					{
						hit_target_count++;
					}
				}
				else if( execute_type == 2)
				{
					if( _ExecuteFlyItemHit(target, evt, frame_data))
					{
						hit_target_count++;
					}
				}
			}
		}
		return hit_target_count;
	}

	/// <summary>
	/// Chooses the catch target closest to APControl among tagged objects that pass
	/// _CheckCatchTargetState, are not invincible and are in range; the result goes through
	/// hit_target and hit_target_pos. It returns 1 if anything was in range, even when the held
	/// target is not replaced.
	/// </summary>
	int _AttackSingleCatch(string tag, bool have_animation, ref GameObject hit_target, ref Vector3 hit_target_pos, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
	{
		int hit_target_count = 0;
		GameObject single_hit_target = null;
		GameObject[] target_list = GameObject.FindGameObjectsWithTag(tag);		
		foreach( GameObject target in target_list )
		{
			if( !_CheckCatchTargetState(target) )
			{
				continue ;
			}
			
			Vector3 positionTarget = target.transform.position;
			if(have_animation)
			{
				CharAnimation targetController = target.GetComponent<CharAnimation>();
				if (targetController)
				{
					if (targetController.Invincible)
						continue;
					positionTarget = targetController.APControl.position;
				}
			}			
			
			if( _CheckInRange(positionTarget, ip1, fp1, fp2, fp3, fp4, fp5) )
			{		
				hit_target_count = 1;
				// While the held target's _bBoss exceeds 1, no other target in range can replace
				// it.
				if (hit_target != null)
				{
					CharacterAttribute charAttr = hit_target.GetComponent<CharacterAttribute>();
					if (charAttr != null && charAttr._bBoss > 1)
						continue ;
				}
				
				if(hit_target == null)
				{
					hit_target = target;
					hit_target_pos = positionTarget;
				}
				else
				{
					// Square distances are compared, so no square root is needed.
					if( (positionTarget - transformAP.position).sqrMagnitude < (hit_target_pos - transformAP.position).sqrMagnitude )
					{
						hit_target = target;
						hit_target_pos = positionTarget;
					}
				}
			}
		}
		return hit_target_count;
	}

	//单体攻击检测接口 通过引用参数返回命中的目标
	int _AttackSingleFlyItem( string tag, GameObject flyitem, bool have_animation, ref GameObject hit_target, ref Vector3 hit_target_pos, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
	{
		// Same nearest-target choice as the catch search without the catch-state check, for
		// projectiles. Targets with a CharAnimation are tested at their APControl; others are
		// tested at the projectile's position.
		var hit_target_count = 0;
		GameObject[] target_list = GameObject.FindGameObjectsWithTag(tag);		
		foreach( GameObject target in target_list )
		{
			Vector3 positionTarget = flyitem.transform.position;
			if(have_animation)
			{
				CharAnimation targetController = target.GetComponent<CharAnimation>();
				if (targetController)
				{
					if (targetController.Invincible)
						continue;
					positionTarget = targetController.APControl.position;
				}
			}			
			
			if( _CheckInRange(positionTarget, ip1, fp1, fp2, fp3, fp4, fp5) )
			{		
				hit_target_count = 1;
				if(hit_target == null)
				{
					hit_target = target;
					hit_target_pos = positionTarget;
				}
				else
				{
					if( (positionTarget - transformAP.position).sqrMagnitude < (hit_target_pos - transformAP.position).sqrMagnitude )
					{
						hit_target = target;
						hit_target_pos = positionTarget;
					}
				}
			}
		}
		return hit_target_count;
	}




    /// <summary>
    /// Cleared and set by animation messages; while frozen, steering and moving set speed to zero
    /// and no move call is made.
    /// </summary>
    public void FreezMove()
    {
        _bMove = false;
    }

    public void UnFreezMove()
    {
        _bMove = true;
    }

    /// <summary>
    /// Both calls end any charge turning.
    /// </summary>
    public void FreezFace()
    {
        _bFace = false;
		_bCharge = false;
    }

    public void UnFreezFace()
    {
        _bFace = true;
		_bCharge = false;
    }

    void AttackEnd()
    {
        _pCaughtTarget = null;
    }

	/// <summary>
	/// Starts charge turning, which UpdateMove runs while _bFace is false.
	/// </summary>
	void Charge()
	{
		_bFace = false;
		_bCharge = true;
	}

	/// <summary>
	/// Clears the out-of-stage flag without sending DidInStage.
	/// </summary>
	void SwitchOut()
	{
		_bOutStage = false;
	}

    // use AnimationEvent
    void OnDead()
    {
        // Set by an animation event; only DoRevive clears it.
        _bDead = true;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Message receiver that sets the slow factor for every timed step in this component.
    /// </summary>
    void SlowAnimation(float speed)
    {
        _fSlowAnimation = speed;
    }

	/// <summary>
	/// Range test for attack areas in front of APControl, oriented by the root's forward and right.
	/// Shape 10 is a sector: offset fp1 forward and fp2 right, start angle fp3, width fp4, radius
	/// fp5. Shape 11 is a rectangle with the same offsets, width fp3 and length fp5. Any other
	/// shape value never hits.
	/// </summary>
	bool _CheckInRange(Vector3 positionTarget, int type, float fp1, float fp2, float fp3, float fp4, float fp5)
	{
		var hasTarget = false;
		Transform thistransform = transform;
		thistransform = transformAP;
		
		// Debug marker left for 5 seconds at each tested position.
		if(_bAtkHint && HintAtkMark)
		{
			var temp = (GameObject)GameObject.Instantiate(HintAtkMark);
			temp.transform.position = positionTarget;
			Destroy(temp, 5);
		}	
		
		if( type == 10 )
		{
			float _fSectorOffsetFoward = fp1;
			float _fSectorOffsetRight = fp2;
			float _fSectorBeginAngle = fp3;
			float _fSecterEndAngle = fp4;
			float _fSectorRadius = fp5;
			
			if( _fSecterEndAngle == 0 || _fSecterEndAngle == 360 )
			{
				_fSecterEndAngle = 180;
			}
			_fSecterEndAngle *= 0.5f;
			// Sector center, moved from APControl by the forward and right offsets.
			Vector3 positionExtra = thistransform.position;
			positionExtra += transform.forward * _fSectorOffsetFoward;
			positionExtra += transform.right * _fSectorOffsetRight;							
			
			if(_bAtkHint)
			{
				GameObject atk_circle = GameObject.FindGameObjectWithTag("AtkCircle") as GameObject;
				if( atk_circle )
				{
					atk_circle.transform.position = positionExtra;
					atk_circle.transform.localScale = _vAtkHintScale * fp5;
				}
				
				GameObject atk_circle_mark_pc = GameObject.FindGameObjectWithTag("AtkMarkPC") as GameObject;
				if(atk_circle_mark_pc)
				{
					atk_circle_mark_pc.transform.position = positionExtra + transform.forward * 0.15f;
					atk_circle_mark_pc.transform.forward = transform.forward;
				}
				
				GameObject atk_circle_mark_pc2 = GameObject.FindGameObjectWithTag("AtkMarkPC2") as GameObject;
				if(atk_circle_mark_pc2)
				{
					atk_circle_mark_pc2.transform.position = positionExtra;
					atk_circle_mark_pc2.transform.forward = transform.forward;
				}
			}
			Vector3 vecDistance = positionTarget - positionExtra;
			if( vecDistance.magnitude < fp5 )
			{
				Vector3 vecDirection = vecDistance.normalized;
				float temp = Vector3.Dot(vecDirection, transform.forward);
				
				// Angle from forward is 0 to 180; NaN from Acos, when rounding pushes the dot just
				// past ±1, is treated as 0.
				float _fOriginAngle = Mathf.Acos ( temp ) * Mathf.Rad2Deg;
				Vector3 l = transform.right * -1;
				
				var o = Mathf.Acos ( Vector3.Dot(vecDirection, l) ) * Mathf.Rad2Deg;
				var p = Mathf.Acos ( Vector3.Dot(vecDirection, transform.right) ) * Mathf.Rad2Deg;
				
				if(float.IsNaN(_fOriginAngle))
					_fOriginAngle = 0;
				
				// o < p means the target is on the left, so its angle becomes 360 minus it: angles
				// run clockwise from forward seen from above. 90 degrees right stays 90, 90
				// degrees left becomes 270.
				if( o < p )
				{
					_fOriginAngle = 360 - _fOriginAngle;
				}
				
				// A range that does not pass 360 is one interval: fp3 30, fp4 60 accepts 30 to 90.
				if( fp3 + fp4 <= 360 )
				{
					if( _fOriginAngle >= fp3 && _fOriginAngle <= fp3 + fp4 )
					{
						hasTarget = true;
					}
				}
				else
				{
					// Ranges past 360 wrap: fp3 300, fp4 120 accepts 300 to 360 and 0 to 60, since
					// 120 − (360 − 300) = 60.
					if( _fOriginAngle >= fp3 ||
						_fOriginAngle <= fp4 - (360 - fp3))
					{
						hasTarget = true;
					}
				}
            }
        }
        else if (type == 11)
        {
            float f1 = fp1;
            float f2 = fp2;
            float f3 = fp3;
            float f4 = fp4;
            float f5 = fp5;

            // A zero width becomes 0.3.
            if (f3 == 0)
            {
                f3 = 0.3f;
            }

            float _fSectorOffsetFoward = fp1;
            float _fSectorOffsetRight = fp2;
            float _fSectorRadius = fp5;

            Vector3 positionExtra = thistransform.position;
            positionExtra += transform.forward * _fSectorOffsetFoward;
            positionExtra += transform.right * _fSectorOffsetRight;

            if (_bAtkHint)
            {
                GameObject atk_circle = GameObject.FindGameObjectWithTag("AtkRect") as GameObject;
                if (atk_circle)
                {
                    atk_circle.transform.position = positionExtra + transform.forward * f5 * 0.5f;
                    atk_circle.transform.localScale = new Vector3(_vAtkHintScale.x * f3 * 0.5f, _vAtkHintScale.y * f5 * 0.5f, _vAtkHintScale.z * f5 * 0.5f);
                    atk_circle.transform.forward = transform.forward;
                }

                GameObject atk_circle_mark_pc = GameObject.FindGameObjectWithTag("AtkMarkPC") as GameObject;
                if (atk_circle_mark_pc)
                {
                    atk_circle_mark_pc.transform.position = positionExtra + transform.forward * 0.15f;
                    atk_circle_mark_pc.transform.forward = transform.forward;
                }

                GameObject atk_circle_mark_pc2 = GameObject.FindGameObjectWithTag("AtkMarkPC2") as GameObject;
                if (atk_circle_mark_pc2)
                {
                    atk_circle_mark_pc2.transform.position = positionExtra;
                    atk_circle_mark_pc2.transform.forward = transform.forward;
                }
            }
            Vector3 vecDistance = positionTarget - positionExtra;

            // Distances along forward and right are taken as projection lengths.
            Vector3 vec1 = Vector3.Project(vecDistance, transform.forward);
            float f11 = vec1.magnitude;
            Vector3 vec2 = Vector3.Project(vecDistance, transform.right);
            float f12 =vec2.magnitude;

            Vector2 v2_1 = new Vector2(transform.forward.x, transform.forward.z);
            Vector2 v2_2 = new Vector2(vecDistance.x, vecDistance.z);
            float fdot = Vector2.Dot(v2_1, v2_2);

            // Hit when within half the width sideways, nearer than the length, and in front on the
            // flat plane. Example: width 0.4, length 2: 1.5 ahead and 0.15 right hits; 0.25 right
            // misses.
            if(f12 < f3*0.5f && f11 < f5 && fdot > 0)
            {
                hasTarget = true;
            }
        }
		return hasTarget;
	}

	/// <summary>
	/// A catch target needs a CharacterAttribute with HP other than 0, and a CharAnimation that
	/// allows catching; during a musou skill the last condition is waived.
	/// </summary>
	bool _CheckCatchTargetState( GameObject target )
	{
		if (target == null)
			return false;
		CharacterAttribute targetAttribute = target.GetComponent<CharacterAttribute>();
		if (targetAttribute == null || targetAttribute.HP == 0)
			return false;
		CharAnimation targetController = target.GetComponent<CharAnimation>();
		if (targetController == null ||  targetController.CanCatch() == false)
		{
			if( !_pCharAnimetion.IsMusoSkill() )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Applies one melee hit: computes damage, shield rate and hurt pose through FightingFomula,
	/// picks the reaction message, sends hurt, reaction and damage, and adds to the per-event
	/// totals. Returns false only for a missing target or one without attributes or HP.
	/// </summary>
	bool _ExecuteHit(GameObject target, AnimationEvent evt, BscFrameData frame_data)
	{
		if (target == null)
			return false;
		CharacterAttribute thisAttribute = GetComponent<CharacterAttribute>();
		CharAnimation thisAnim = GetComponent<CharAnimation>();
		CharacterAttribute targetAttribute = target.GetComponent<CharacterAttribute>();
		if (targetAttribute == null || targetAttribute.HP == 0)
			return false;
		// IP5 is a percentage: 150 gives a rate of 1.5, or 30 against the caught target.
		float fAttackPowerRate = frame_data.IP5 * 0.01f;
        if (target == _pCaughtTarget)
        {
            fAttackPowerRate *= 20;
        }
       
		float fShieldRate = FightingFomula.GetShieldRate(thisAttribute, targetAttribute, _pCharAnimetion.IsAttackSkill() );
        int value = FightingFomula.ComputerDamage(thisAttribute, targetAttribute, fAttackPowerRate, _pCharAnimetion.IsAttackSkill(), fShieldRate);
		CHurtInfo hurt_info = FightingFomula.ComputerHurtPose(thisAttribute, targetAttribute, frame_data);
		hurt_info.m_AttackerPos = transformAP.position;
		// A HITFLY hurt takes the attacker's root position instead of APControl as the point to
		// fly away from.
		if( hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY )
		{
			hurt_info.m_AttackerPos = transform.position;
		}


		// Reaction choice when the target plays hit effects: a shield with a rate other than 1
		// blocks while it would survive the damage; otherwise damage above 1, an attack skill, a
		// dodge attack, or a PC or friendly target always shows a hit; a light hit with HITBACK or
		// NONE pose shows a block when IP4 is not negative.
		if (targetAttribute._bPlayHitSFX)
		{
			if (targetAttribute.shield != null && fShieldRate != 1.0f)
			{
				if ((targetAttribute.shield.HP - value) > 0)
				{
					const string NAME = "OnShieldBlockWithEvent";
					target.SendMessage(NAME, targetAttribute.shield.GridSfxPath, SendMessageOptions.DontRequireReceiver);
					_bShield = true;
				}
			}
			else if (value > 1 || thisAnim.IsUsingAttackSkill() || thisAnim.IsDodge() || targetAttribute.IsPC || targetAttribute.IsFriend)
			{
				target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
			}
			else if (hurt_info.m_HurtState == CHurtInfo.HurtState.HITBACK || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE)
			{
				if ( frame_data.IP4 >= 0 )
				{
					target.SendMessage("OnBlockWithEvent", SendMessageOptions.DontRequireReceiver);
					_bBlocked = true;
				}
				else
				{
					target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
			}
		}

		if (targetAttribute.shield == null)
		{
			// && binds tighter than ||, so a running attack skill sends the hurt pose even when
			// the first two conditions fail. Shielded targets never get a hurt pose here.
			if ((targetAttribute.Invincible <= 0 || hurt_info.m_HurtState != CHurtInfo.HurtState.HITBACK) &&		// 有霸体属性的不会被击退
				(thisAttribute.IsHeavy || !targetAttribute.IsHeavy || hurt_info.m_HurtState != CHurtInfo.HurtState.HITBACK) ||	// 自己不是重甲，而目标是重甲，不会被击退
				thisAnim != null && thisAnim.IsUsingAttackSkill())	// 武器技能中攻击总会造成受击
			{
				target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
			}
		}

		// Damage is sent whether or not a reaction or hurt pose was sent.
		target.SendMessage("OnHitReact", 0, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnApplyDamage", value, SendMessageOptions.DontRequireReceiver);

        if (!_pCharAnimetion.IsAttackSkill())
        {
			this.SendMessage("OnAttackAdditionDmg", target, SendMessageOptions.DontRequireReceiver);
        }

		// Totals feed OnAtkDamage and the hit sound choice in the calling handler.
		_iTotalDamage += value;
		if( targetAttribute._bPlayHitSound )
		{
			_bPlayHitSound = true;
		}

		return true;
	}

	/// <summary>
	/// Applies a catch hit to a target _CheckCatchTargetState already accepted: damage at 20 times
	/// the IP5 rate, then the target is attached to T_GP with zero local position and a 90-degree X
	/// rotation. The hurt pose is always sent, with the attacker's root position.
	/// </summary>
	bool _ExecuteCatchHit(GameObject target, AnimationEvent evt, BscFrameData frame_data)
	{
		CharacterAttribute thisAttribute = GetComponent<CharacterAttribute>();
		CharAnimation thisAnim = GetComponent<CharAnimation>();
		CharacterAttribute targetAttribute = target.GetComponent<CharacterAttribute>();

        float fShieldRate = FightingFomula.GetShieldRate(thisAttribute, targetAttribute, _pCharAnimetion.IsAttackSkill() );
		// Example: IP5 50 gives 50 × 20 × 0.01 = 10 times attack power.
		int value = FightingFomula.ComputerDamage(thisAttribute, targetAttribute, frame_data.IP5 * 20 * 0.01f, _pCharAnimetion.IsAttackSkill(), fShieldRate);
		CHurtInfo hurt_info = FightingFomula.ComputerHurtPose(thisAttribute, targetAttribute, frame_data);
		hurt_info.m_bMuso = _pCharAnimetion.IsAttackSkill();
        hurt_info.m_AttackerPos = transform.position;

		if (targetAttribute._bPlayHitSFX)
		{
			if (targetAttribute.shield != null && fShieldRate != 1.0f)
			{
				if ((targetAttribute.shield.HP - value) > 0)
				{
					const string NAME = "OnShieldBlockWithEvent";
					target.SendMessage(NAME, targetAttribute.shield.GridSfxPath, SendMessageOptions.DontRequireReceiver);
					_bShield = true;
				}
			}
			else
			{
				target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
			}
		}

		// Parenting moves the target with its captor; LateUpdate on the target skips floor
		// correction while its _bIsCaught is set.
		target.transform.parent = transformTGP;
		target.transform.localPosition = Vector3.zero;
		target.transform.localEulerAngles = new Vector3(90, 0 , 0);
		target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnApplyDamage", value, SendMessageOptions.DontRequireReceiver);

        if (!_pCharAnimetion.IsAttackSkill())
        {
			this.SendMessage("OnAttackAdditionDmg", target, SendMessageOptions.DontRequireReceiver);
        }
		_iTotalDamage += value;
		if( targetAttribute._bPlayHitSound )
		{
			_bPlayHitSound = true;
		}
		
		return true;
	}

    /// <summary>
    /// Heals one living target by the FightingFomula cure amount, with IP5 as an argument, and
    /// plays its hit event; returns false for a missing target or one without attributes or HP.
    /// </summary>
    bool _ExecuteCure(GameObject target, AnimationEvent evt, BscFrameData frame_data)
    {
        if (target == null)
            return false;
        CharacterAttribute thisAttribute = GetComponent<CharacterAttribute>();
        CharacterAttribute targetAttribute = target.GetComponent<CharacterAttribute>();
        if (targetAttribute == null || targetAttribute.HP == 0)
            return false;
        int value = FightingFomula.ComputerCurePoint(thisAttribute, targetAttribute, _pCharAnimetion.IsAttackSkill(), frame_data.IP5);

        target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnApplyCure", value, SendMessageOptions.DontRequireReceiver);
        return true;
    }

	/// <summary>
	/// Same steps as _ExecuteHit for projectile hits, without the caught-target bonus or the block
	/// choice: the target gets either a shield block or OnHitWithFlyItem.
	/// </summary>
	bool _ExecuteFlyItemHit(GameObject target, AnimationEvent evt, BscFrameData frame_data)
	{
		if (target == null)
			return false;
		CharacterAttribute thisAttribute = GetComponent<CharacterAttribute>();
		CharacterAttribute targetAttribute = target.GetComponent<CharacterAttribute>();
		CharAnimation thisAnim = GetComponent<CharAnimation>();
		if (targetAttribute == null || targetAttribute.HP == 0)
			return false;
		float fAttackPowerRate = frame_data.IP5 * 0.01f;
        float fShieldRate = FightingFomula.GetShieldRate(thisAttribute, targetAttribute, _pCharAnimetion.IsAttackSkill() );
        int value = FightingFomula.ComputerDamage(thisAttribute, targetAttribute, fAttackPowerRate, _pCharAnimetion.IsAttackSkill(), fShieldRate);
        CHurtInfo hurt_info = FightingFomula.ComputerHurtPose(thisAttribute, targetAttribute, frame_data);
        hurt_info.m_AttackerPos = transformAP.position;
		if( hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY )
		{
			hurt_info.m_AttackerPos = transform.position;
		}
		if (targetAttribute._bPlayHitSFX)
		{
			if (targetAttribute.shield != null && fShieldRate != 1.0f)
			{
				if ((targetAttribute.shield.HP - value) > 0)
				{
					const string NAME = "OnShieldBlockWithEvent";
					target.SendMessage(NAME, targetAttribute.shield.GridSfxPath, SendMessageOptions.DontRequireReceiver);
					_bShield = true;
				}
			}
			else
			{
				target.SendMessage("OnHitWithFlyItem", evt, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (targetAttribute.shield == null)
		{
			if ((targetAttribute.Invincible <= 0 || hurt_info.m_HurtState != CHurtInfo.HurtState.HITBACK) &&		// 有霸体属性的不会被击退
				(thisAttribute.IsHeavy || !targetAttribute.IsHeavy || hurt_info.m_HurtState != CHurtInfo.HurtState.HITBACK) ||	// 自己不是重甲，而目标是重甲，不会被击退
				thisAnim != null && thisAnim.IsUsingAttackSkill())		// 武器技能中攻击总会造成受击
			{
				target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
			}
		}


		target.SendMessage("OnHitReact", 0, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnApplyDamage", value, SendMessageOptions.DontRequireReceiver);

        if (!_pCharAnimetion.IsAttackSkill())
        {
			this.SendMessage("OnAttackAdditionDmg", target, SendMessageOptions.DontRequireReceiver);
        }

		_iTotalDamage += value;
		if( targetAttribute._bPlayHitSound )
		{
			_bPlayHitSound = true;
		}
		
		return true;
	}

	/// <summary>
	/// Returns this object or the first child with the tag, or null; the transform parameter is not
	/// used for the search.
	/// </summary>
	GameObject _FindTrailDummy(Transform transform, string tag)
	{
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform tr in transforms)
		{
			if(tr.tag == tag)
			{
				return tr.gameObject;
			}
		}
		return null;
	}

	void _ShowDragSkill()
	{
		_SwitchTrail(0, true);
	}
	
	void _ShowDragAtk()
	{
		_SwitchTrail(1, true);
	}

	void HideDragAll()
	{
		_SwitchTrail(0, false);
		_SwitchTrail(1, false);
	}

	/// <summary>
	/// id 0 uses the object tagged trail_skill and id 1 the one tagged trail_atk; each lookup is
	/// cached after the first success. The object must carry a TrailRenderer; an XMotionTrail, if
	/// present, is switched along with it.
	/// </summary>
	void _SwitchTrail(int id, bool enable)
	{
		GameObject dummy = null;
		if( id == 0)
		{
			if(_dragAtk_trail == null)
			{
				 _dragAtk_trail = _FindTrailDummy(transform, "trail_skill");
			}
			dummy = _dragAtk_trail;
		}
		else if( id == 1)
		{
			if(_dragSkill_trail == null)
			{
				_dragSkill_trail = _FindTrailDummy(transform, "trail_atk");
			}
			dummy = _dragSkill_trail;
		}
		
		if( dummy )
		{
			var t = dummy.GetComponent<TrailRenderer>();
			t.enabled = enable;
			var tt = dummy.GetComponent<XMotionTrail>();
			if( tt )
			{
				tt.m_turnOn = enable;
			}
		}
	}

    Pyroblast pyroblast;
    /// <summary>
    /// Only one Pyroblast component exists at a time; later calls are ignored until RemovePyroblast
    /// runs, and that method is handed to the component so it can remove itself.
    /// </summary>
    public void AddPyroblast(PyroblastEntry info)
    {
        if(pyroblast != null) return;
        pyroblast = gameObject.AddComponent<Pyroblast>();
        pyroblast.Init(info, RemovePyroblast);
    }
    /// <summary>
    /// Clearing the field lets the next AddPyroblast add a new component.
    /// </summary>
    public void RemovePyroblast()
    {
        Destroy(pyroblast);
        pyroblast = null;
    }
}
