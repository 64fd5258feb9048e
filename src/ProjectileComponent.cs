/*
 * Turns an animation event into a timed hit volume that copies its owner's combat stats and
 * damages tagged targets. Each frame a speed-scaled timer runs; while it is inside the window from
 * FP1 to FP3 of the frame data read from the event string, OnAttack fires once every FP2 seconds.
 * OnAttack picks tags by side, tests each candidate with _CheckInRange (a sector or a rectangle),
 * and applies damage through _ExecuteHit, which uses FightingFomula and sends reaction messages to
 * the target and the owner. Each hit slows the animation on _pCenterTransform to 0.4, and a delay
 * task restores it after 0.2 scaled seconds. Initialize must run after Awake and before the first
 * Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjectileComponent : MonoBehaviour {

	public delegate void FnDelayCallBack();
	/// <summary>
	/// Scaled seconds a delay task waits before its callback runs; at _fSlowAnimation 0.5 this is
	/// 0.4 real seconds.
	/// </summary>
	const float m_fMaxDelayTime = 0.2f;
	/// <summary>
	/// Animation speed set on the centre transform's clips while the hit slowdown lasts.
	/// </summary>
	const float m_fDelaySpeed = 0.4f;

    private GameObject _pOwner;
    private CharacterAttribute _pCharAttr;
    /// <summary>
    /// Only stringParameter is copied in from the source event; this copy is what targets receive
    /// in OnHitWithFlyItem.
    /// </summary>
    private AnimationEvent _pEvt = new AnimationEvent();
    /// <summary>
    /// Filled by Initialize: FP1/FP3 bound the hit window, FP2 is the repeat interval, IP1 picks
    /// the shape, FP4/FP5 size it, IP5 is the attack rate in percent and IP6 picks the hit mode.
    /// </summary>
    private BscFrameData _pFrameData = new BscFrameData();
    /// <summary>
    /// Used as the origin of range checks and as the object whose animation is slowed; when null,
    /// ranges use this transform and no slowdown happens.
    /// </summary>
    public Transform _pCenterTransform;
    private bool _bSkill = false;
    /// <summary>
    /// True when the owner is a PC or friend. It decides whether "enemy"/"sobj" or "player" objects
    /// are attacked.
    /// </summary>
    private bool _bPC = false;
    /// <summary>
    /// Reset at the start of each OnAttack and summed by _ExecuteHit, then reported to the owner as
    /// OnAtkDamage.
    /// </summary>
    private int _iTotalDamage = 0;

    /// <summary>
    /// _fTimer advances by scaled time, but _fHitTimer advances by raw deltaTime, so the hit
    /// interval does not slow with the animation.
    /// </summary>
    private float _fTimer = 0.0f;
    private float _fHitTimer = 0.0f;
    private float _fSlowAnimation = 1f;
    private List<DelayTask> m_DelayTasks = new List<DelayTask>();

	private class DelayTask
	{
		public float DelayTime = 0f;
		public FnDelayCallBack DelayCallBack = null;
	}

	private ABFMainController _pMainController;

	public bool _bAtkHint = false;
	private GameObject _hintAtkMarkPrefab = null;
	Vector3 _vAtkHintScale = new Vector3(20f, 20f, 20f);

    /// <summary>
    /// Loaded from the main controller's asset store on first use and cached after that.
    /// </summary>
    private GameObject HintAtkMark
    {
        get
        {
            if (_hintAtkMarkPrefab == null)
            {
                _hintAtkMarkPrefab = _pMainController.AssetModelObj.GetAsset("AtkMark") as GameObject;
            }
            return _hintAtkMarkPrefab;
        }
    }

	// Use this for initialization
	public void Awake () {
		_pMainController = GetComponent<ABFMainController>();
	}

    /// <summary>
    /// Copies the owner's stats onto a CharacterAttribute added to this object, so hurt poses and
    /// fallback damage still work after the owner is destroyed. _fHitTimer starts at FP2, so the
    /// first frame inside the window attacks at once (FP2 0.1 plus any deltaTime is over 0.1).
    /// </summary>
    public void Initialize(GameObject owner, AnimationEvent evt, float speed, bool is_skill)
    {
        _pOwner = owner;
        _pEvt.stringParameter = evt.stringParameter;
        _fSlowAnimation = speed;
        _bSkill = is_skill;

        if (_pOwner)
        {
            CharacterAttribute attr = _pOwner.GetComponent<CharacterAttribute>();
            if (attr)
            {
                _pCharAttr = gameObject.AddComponent<CharacterAttribute>();
                _pCharAttr._iCamp = attr._iCamp;
                _pCharAttr._fAtkRate = attr._fAtkRate;
                _pCharAttr._pSkill = attr._pSkill;
                _pCharAttr.Atk = attr.Atk;
                _pCharAttr.MAtk = attr.MAtk;
                _pCharAttr._iCharType = attr._iCharType;
                _pCharAttr._bBoss = attr._bBoss;
                _bPC = attr.IsPC || attr.IsFriend;
            }
        }

        // Must follow the attribute copy; FP2 read here seeds the hit timer.
        _pFrameData.Deserialize(evt.stringParameter);
        _fHitTimer = _pFrameData.FP2;
    }

	/// <summary>
	/// Dropping the delay tasks means a pending speed restore never runs after destruction.
	/// </summary>
	void OnDestroy()
	{
        _pOwner = null;
		_pEvt = null;
		_pFrameData = null;
		m_DelayTasks.Clear();
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		_fTimer += Time.deltaTime * _fSlowAnimation;

		// 計算傷害區間
        if (_fTimer > _pFrameData.FP1 && _fTimer < _pFrameData.FP3)
		{
			_fHitTimer += Time.deltaTime;
			if(_fHitTimer > _pFrameData.FP2)
			{
                // Subtracting instead of zeroing keeps the cadence: with FP2 0.1 and a timer of
                // 0.13, 0.03 carries over. At most one attack fires per frame.
                _fHitTimer -= _pFrameData.FP2;// 扣除後面保留餘數

				OnAttack();
			}
		}

		// The i-- after RemoveAt keeps the loop from skipping the element that shifts into the
		// removed slot.
		for(int i = 0; i < m_DelayTasks.Count; i++)
		{
			m_DelayTasks[i].DelayTime += Time.deltaTime* _fSlowAnimation;
			if(m_DelayTasks[i].DelayTime >= m_fMaxDelayTime && m_DelayTasks[i].DelayCallBack != null)
			{
				m_DelayTasks[i].DelayCallBack();

				m_DelayTasks.RemoveAt(i);
				i--;
			}
		}
    }

    private void OnAttack()
    {
		// IP6 0 hits only the nearest target in range; any other value hits every target in range.
		// IP6 2 keeps the projectile alive after a hit, and every other value destroys it.
		bool attackSingle = (_pFrameData.IP6 == 0)?true:false;				// 不管是掃射或單擊，只針對第一個（不傷第二個）
		bool oneTimeOnly = (_pFrameData.IP6 == 2)?true:false;

        // 命中數量
        int iHit = 0;

        // Both shapes get zero offsets. For the cylinder, FP4 becomes the sector width from 0
        // degrees, with FP5 as the radius. For the rectangle, FP4 becomes the width and FP5 the
        // length.
        float fp1 = 0f; float fp2 = 0f;
        if (_pFrameData.IP1 == (int)AttackType.BOX_FRONT_CYLINDER)
        {
            fp2 = _pFrameData.FP4;
        }
        else if (_pFrameData.IP1 == (int)AttackType.BOX_FRONT_RECTANGLE)
        {
            fp1 = _pFrameData.FP4;
        }

        _iTotalDamage = 0;
        if (attackSingle == false)
		{
            if (_bPC == true)
            {
                // Enemies are checked with their animation (invincibility and attack point); scene
                // objects are checked by collider bounds instead.
                iHit += _AttackRange("enemy", true, _pFrameData.IP1, 0f, 0f, fp1, fp2, _pFrameData.FP5);
                iHit += _AttackRange("sobj", false, _pFrameData.IP1, 0f, 0f, fp1, fp2, _pFrameData.FP5);
            }
            else
            {
                iHit += _AttackRange("player", true, _pFrameData.IP1, 0f, 0f, fp1, fp2, _pFrameData.FP5);
            }
		}
		else
		{
			// One ref pair is shared across both tag searches, so the nearest target across both
			// tags wins. Damage is then applied once, to that target only.
			GameObject hitTarget = null;
			Vector3 hitTargetPos = Vector3.zero;
            if (_bPC == true)
            {
                _AttackSingle("enemy", true, ref hitTarget, ref hitTargetPos, _pFrameData.IP1, 0f, 0f, fp1, fp2, _pFrameData.FP5);
                _AttackSingle("sobj", false, ref hitTarget, ref hitTargetPos, _pFrameData.IP1, 0f, 0f, fp1, fp2, _pFrameData.FP5);
            }
            else
            {
                _AttackSingle("player", true, ref hitTarget, ref hitTargetPos, _pFrameData.IP1, 0f, 0f, fp1, fp2, _pFrameData.FP5);
            }
            // A single hit counts only if _ExecuteHit accepted the target.
            if (hitTarget && _ExecuteHit(hitTarget, _pEvt, _pFrameData))
            {
                iHit = 1;
            }
        }

		if(iHit > 0)
		{
            if (_pOwner != null)
                _pOwner.SendMessage("OnHitTarget", _pFrameData, SendMessageOptions.DontRequireReceiver);

            if (_bPC)
            {
                // Combo is counted only for IP2 values 1 and 2, and the number of targets hit in
                // this pass is passed along.
                if ((_pFrameData.IP2 == 1 || _pFrameData.IP2 == 2) && _pOwner != null)
                {
                    // hit combo +1
                    _pOwner.SendMessage("OnCombo", iHit, SendMessageOptions.DontRequireReceiver);
                }

				// add combo sp
				if(_pOwner != null)
				{
					HealthController hc = _pOwner.GetComponent<HealthController>();
					if(hc != null)
					{
						hc.OnAddSP(iHit, _bSkill);
					}
				}
			}
			if(oneTimeOnly == false)
			{
				// Destroy takes effect after the current frame, so the damage report below still
				// runs.
				Destroy(gameObject);
			}
		}

		if(_iTotalDamage > 0 && _pOwner != null)
		{
			// add c_side AttackAdditionDmg
			_pOwner.SendMessage("OnAtkDamage", _iTotalDamage, SendMessageOptions.DontRequireReceiver);
		}
	}

    /// <summary>
    /// Tests every object with the tag and damages each one in range. Returns how many hits
    /// _ExecuteHit accepted. Each hit replaces the delay list with one fresh task, so the slowdown
    /// restarts from the last hit.
    /// </summary>
    private int _AttackRange(string tag, bool have_animation, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
    {
        int hit_count = 0;

        GameObject[] enemies = GameObject.FindGameObjectsWithTag(tag);
        foreach (GameObject enemy in enemies)
        {
            Vector3 position_target = enemy.transform.position;
            if (have_animation == true)
            {
                CharAnimation anim = enemy.GetComponent<CharAnimation>();
                if (anim)
                {
                    if (anim.Invincible)
                    {
                        continue;
                    }
                    // Animated targets are measured from their APControl point instead of their
                    // root.
                    position_target = anim.APControl.position;
                }
            }

            if (_CheckInRange(position_target, ip1, fp1, fp2, fp3, fp4, fp5) == false)
            {
                continue;
            }

            if (_ExecuteHit(enemy, _pEvt, _pFrameData) == false)
            {
                continue;
            }

            // 命中!
            m_DelayTasks.Clear();
            DelayTask task = new DelayTask();
            task.DelayCallBack = new FnDelayCallBack(_OnDelayDone);
            m_DelayTasks.Add(task);
            _SetFlySpeed(m_fDelaySpeed);

            hit_count++;
        }

        return hit_count;
    }

	/// <summary>
	/// Only chooses a target and applies no damage: it keeps the in-range candidate nearest to this
	/// transform in hit_target, across calls through ref. Returns 1 if any candidate is in range.
	/// The slowdown starts for every in-range candidate, even though damage later goes only to the
	/// chosen one.
	/// </summary>
	private int _AttackSingle(string tag, bool have_animation, ref GameObject hit_target, ref Vector3 hit_target_pos, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
	{
        int hit_count = 0;

        GameObject[] enemies = GameObject.FindGameObjectsWithTag(tag);
        foreach (GameObject enemy in enemies)
        {
            Vector3 position_target = enemy.transform.position;
            if (have_animation == true)
            {
                CharAnimation anim = enemy.GetComponent<CharAnimation>();
                if (anim)
                {
                    if (anim.Invincible)
                    {
                        continue;
                    }
                    position_target = anim.APControl.position;
                }
            }
            else
            {
                BoxCollider c = enemy.GetComponent<BoxCollider>();
                if (c)
                {
                    // Using the nearest point on the box bounds lets large objects be hit at their
                    // edge, not only near their centre.
                    position_target = c.ClosestPointOnBounds(transform.position);
                }
            }

            if (_CheckInRange(position_target, ip1, fp1, fp2, fp3, fp4, fp5) == false)
            {
                continue;
            }

            hit_count = 1;
            if (hit_target == null)
            {
                hit_target = enemy;
                hit_target_pos = position_target;
            }
            else
            {
                // Squared distances order the same way as distances without a square root. On a
                // tie the earlier candidate stays.
                if ((position_target - transform.position).sqrMagnitude < (hit_target_pos - transform.position).sqrMagnitude)
                {
                    hit_target = enemy;
                    hit_target_pos = position_target;
                }
            }

            // 命中!
            m_DelayTasks.Clear();
            DelayTask task = new DelayTask();
            task.DelayCallBack = new FnDelayCallBack(_OnDelayDone);
            m_DelayTasks.Add(task);
            _SetFlySpeed(m_fDelaySpeed);
        }

        return hit_count;
	}

	/// <summary>
	/// Returns false with no effect for a null target, a target without CharacterAttribute, or one
	/// at 0 HP. Otherwise it sends reactions and damage and adds to _iTotalDamage.
	/// </summary>
	private bool _ExecuteHit(GameObject target, AnimationEvent evt, BscFrameData frame_data)
	{
		if(target == null)
		{
			return false;
		}
		CharacterAttribute attacker = _pCharAttr;
		CharacterAttribute defensor = target.GetComponent<CharacterAttribute>();
		if(defensor == null)
		{
			return false;
		}
		if(defensor.HP == 0)
		{
			return false;
		}

		// IP5 is a percentage: 150 gives a rate of 1.5.
		float atkrate = frame_data.IP5 * 0.01f;
		// The live owner's attribute carries the awake rate, MaxHP and SP; the copy stands in once
		// the owner is gone.
		CharacterAttribute source = (_pOwner != null) ? _pOwner.GetComponent<CharacterAttribute>() : null;
		if (source == null)
			source = attacker;
		float shieldRate = FightingFomula.GetShieldRate(source, defensor, _bSkill);
		int iDamage = FightingFomula.ComputerDamage(source,
										  defensor, 
										  atkrate, 
										  _bSkill,
										  shieldRate);
		
		
		// The hurt pose uses the copied stats even when the live owner is used for damage.
		CHurtInfo hurt_info = FightingFomula.ComputerHurtPose(attacker, defensor, frame_data);
        hurt_info.m_AttackerPos = transform.position;
		if(hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY)
		{
            hurt_info.m_AttackerPos = transform.position;
		}

		// 判定霸體表演
        if (defensor.shield != null && shieldRate != 1f)
        {
            if (defensor.shield.HP - iDamage > 0)
            {
                // 播放聲音
                target.SendMessage("OnShieldBlockWithEvent", defensor.shield.GridSfxPath, SendMessageOptions.DontRequireReceiver);
                target.SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (iDamage > 1 || defensor.IsPC || defensor.IsFriend)
        {
            target.SendMessage("OnHitWithFlyItem", evt, SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
        }
        else if ((hurt_info.m_HurtState == CHurtInfo.HurtState.HITBACK || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE) && frame_data.IP4 >= 0)
        {
            target.SendMessage("OnBlockWithEvent", SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage("OnHitWithFlyItem", evt, SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
        }

        // 判定身體變化
        if (defensor.shield == null)
        {
            // 特殊狀況(玩家(non-shield)攻擊出怪物硬直動畫)或是重怪霸體才做動畫
            if (attacker.IsPC || attacker._bBoss >= 1 || defensor.IsHeavy == false || hurt_info.m_HurtState != CHurtInfo.HurtState.HITBACK)
            {
                target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
            }
        }

		// Sent on every accepted hit, whichever reaction branch ran above.
		target.SendMessage("OnApplyDamage", iDamage, SendMessageOptions.DontRequireReceiver);

        // 普攻加成增益(_bSkill == true的話是扣除特性加乘的情境，可能有其他特性但不符合普攻的情境)
		if(_bSkill == false && _pOwner != null)
		{
			_pOwner.SendMessage("OnAttackAdditionDmg", target, SendMessageOptions.DontRequireReceiver);
		}

		_iTotalDamage += iDamage;

		return true;
    }

	private bool _CheckInRange(Vector3 positionTarget, int type, float fp1, float fp2, float fp3, float fp4, float fp5)
	{
		// The centre falls back to this object's own transform; the orientation always comes from
		// this transform.
		Transform CenterTransform = _pCenterTransform;
		if(CenterTransform == null)
		{
			CenterTransform = transform;
		}

		// 増加刀刃型攻擊範圍顯示
		if(_bAtkHint && HintAtkMark)
		{
			// When hints are on, a marker is spawned for every candidate checked, not only for
			// hits, and removed after 5 seconds.
			GameObject obj = (GameObject)Object.Instantiate(HintAtkMark);
			obj.transform.position = positionTarget;
			Destroy(obj, 5f);
		}

		if(type == (int)AttackType.BOX_FRONT_CYLINDER)
		{
			float leap_forward = fp1;
			float move_right = fp2;
			float angle_forward = fp3;
			float angle_range = fp4;
			float radius = fp5;
			if(angle_range == 0f || angle_range == 360f)
			{
				angle_range = 180f;
			}
			angle_range *= 0.5f;

			// 扇型起點
			Vector3 box_cylinder_pos = CenterTransform.position;
			// The offsets move the origin along this object's forward and right axes.
			box_cylinder_pos += transform.forward * leap_forward;
			box_cylinder_pos += transform.right * move_right;

			// for Attack hint

			if(_bAtkHint)
			{
				GameObject atkHint_circle = GameObject.FindGameObjectWithTag("AtkCircle");
				if(atkHint_circle)
				{
					atkHint_circle.transform.position = box_cylinder_pos;
					atkHint_circle.transform.localScale = _vAtkHintScale * radius;
				}
				GameObject atkHint_targetPC = GameObject.FindGameObjectWithTag("AtkMarkPC");
				if(atkHint_targetPC)
				{
					atkHint_targetPC.transform.position = box_cylinder_pos + transform.forward * 0.15f;
					atkHint_targetPC.transform.forward = transform.forward;
				}
				GameObject atkHint_targetPC2 = GameObject.FindGameObjectWithTag("AtkMarkPC2");
				if(atkHint_targetPC2)
				{
					atkHint_targetPC2.transform.position = box_cylinder_pos;
					atkHint_targetPC2.transform.forward = transform.forward;
				}
			}

			// 與扇型起點的距離需比半徑短
			Vector3 vect = (positionTarget - box_cylinder_pos);
			// The distance is compared with fp5 directly and strictly.
			if(vect.magnitude < fp5)
			{
				Vector3 vn = vect.normalized;
				// 與前向的餘弦
				float angle_f = Mathf.Acos(Vector3.Dot(vn,transform.forward))*Mathf.Rad2Deg;

				Vector3 back = transform.right * (-1);
				float angle_back = Mathf.Acos(Vector3.Dot(vn,back))*Mathf.Rad2Deg;

				// 與右方的餘弦
				float angle_right = Mathf.Acos(Vector3.Dot(vn,transform.right))*Mathf.Rad2Deg;

				// Acos yields NaN when rounding pushes the dot product just past ±1; that case is
				// treated as 0 degrees.
				if(float.IsNaN(angle_f) == true)
				{
					angle_f = 0f;
				}

				// This maps the left half to 180–360, so angles run clockwise from forward. A
				// target straight to the left gives angle_f 90, angle_back 0 < angle_right 180, so
				// 270.
				if(angle_back < angle_right)
				{
					angle_f = 360f - angle_f;	// 在3,4象限 (0 ~ 360)
				}

				// The sector spans fp3 to fp3+fp4 degrees. If it passes 360 it wraps: fp3 300 and
				// fp4 120 accept 300 and up, or 60 and down.
				if(fp3 + fp4 <= 360f)
				{
					if(angle_f >= fp3 && angle_f <= (fp3 + fp4))
					{
						return true;
					}
				}
				else
				{
					if(angle_f >= fp3 ||
					   angle_f <= (fp4 - (360f - fp3)) )
					{
						return true;
					}
				}
			}
		}
		else if(type == (int)AttackType.BOX_FRONT_RECTANGLE)
		{
			float leap_forward = fp1;
			float move_right = fp2;
			float radius = fp3;
			float angle = fp4;
			float max_length = fp5;
			// A zero width falls back to 0.3.
			if(radius == 0f ) { radius = 0.3f; }

			// 扇型起點
			Vector3 box_rectangle_pos = CenterTransform.position;
			box_rectangle_pos += transform.forward * leap_forward;
			box_rectangle_pos += transform.right * move_right;

			// for ATK hint
			if(_bAtkHint)
			{
				GameObject vAtkHint_rect = GameObject.FindGameObjectWithTag("AtkRect");
				if(vAtkHint_rect)
				{
					vAtkHint_rect.transform.position = box_rectangle_pos + transform.forward * max_length * 0.5f;
					vAtkHint_rect.transform.localScale = new Vector3(_vAtkHintScale.x * radius * 0.5f,
					                                                 _vAtkHintScale.y * max_length *0.5f,
					                                                 _vAtkHintScale.z * max_length * 0.5f);
					vAtkHint_rect.transform.forward = transform.forward;
				}
				GameObject atkHint_targetPC = GameObject.FindGameObjectWithTag("AtkMarkPC");
				if(atkHint_targetPC)
				{
					atkHint_targetPC.transform.position = box_rectangle_pos + transform.forward * 0.15f;
					atkHint_targetPC.transform.forward = transform.forward;
				}
				GameObject atkHint_targetPC2 = GameObject.FindGameObjectWithTag("AtkMarkPC2");
				if(atkHint_targetPC2)
				{
					atkHint_targetPC2.transform.position = box_rectangle_pos;
					atkHint_targetPC2.transform.forward = transform.forward;
				}
			}

			// A hit needs a sideways distance under half the width, a forward distance under
			// max_length, and the target in front on the XZ plane. Projection magnitudes are
			// unsigned, so the dot test is what rejects targets behind. With width 2 and length 5,
			// a target 0.8 right and 3 ahead is hit; 1.2 right misses.
			Vector3 vectorDiff = positionTarget - box_rectangle_pos;
			Vector3 forwardDistance = Vector3.Project(vectorDiff, transform.forward);
			float hitDistance_Forward = forwardDistance.magnitude;
			Vector3 rightDistance = Vector3.Project(vectorDiff, transform.right);
			float hitDistance_Right = rightDistance.magnitude;

			Vector2 forward = new Vector2(transform.forward.x, transform.forward.z);
			Vector2 TargetDir = new Vector2(vectorDiff.x, vectorDiff.z);
			float directionDot = Vector2.Dot(forward, TargetDir);
			if(hitDistance_Right < radius * 0.5f &&
			   hitDistance_Forward < max_length &&
			   directionDot > 0)
			{
				return true;
			}
		}
        return false;
	}

	private void _OnDelayDone()
	{
		// Restores a speed of exactly 1, not _fSlowAnimation.
		_SetFlySpeed(1f);
	}

	/// <summary>
	/// Sets the speed of every state in the centre transform's legacy Animation; does nothing
	/// without one.
	/// </summary>
	private void _SetFlySpeed(float speed)
	{
		if(_pCenterTransform != null &&
		   _pCenterTransform.animation != null)
		{
			foreach(AnimationState animation_state in _pCenterTransform.animation)
			{
				animation_state.speed =  speed;
			}
		}
	}
}
