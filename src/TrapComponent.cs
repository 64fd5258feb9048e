/*
 * Drives a placed trap from its table entry. Init stores the entry, finds the main camera's follow
 * controller and schedules the object's destruction after the entry's lifetime. Each frame a
 * scaled timer advances. Inside the damage window the trap strikes every tagged target in range at
 * a fixed period, and it plays its sound once when the sound time is reached. A strike deals
 * computed damage with a hurt pose, or, when the entry names a pyroblast, applies a hurt pose and
 * attaches that pyroblast from the shared table.
 */
using UnityEngine;

public class TrapComponent : MonoBehaviour {

    TrapEntry       _pTrapInfo;
    SmoothFollow    _pCameraController;
    float           _fTimer = 0.0f;
    float           _fAtkTimer = 0.0f;
    bool            _bPlayedSound = false;
    float _fSlowAnimation = 1.0f;

    public void Init(TrapEntry trap_info)
    {
        _pTrapInfo = trap_info;
        // Starting at the full hit period means the first frame inside the damage window already
        // strikes.
        _fAtkTimer = trap_info._fHitTime;

        // An entry with no sound is marked as played, so Update never tries to play it.
        if (string.IsNullOrEmpty(_pTrapInfo._sSound))
        {
            _bPlayedSound = true;
        }

        GameObject pCamera = GameObject.FindGameObjectWithTag("MainCamera");
        if (pCamera)
        {
            _pCameraController = pCamera.GetComponent<SmoothFollow>();
        }

        Object.Destroy(gameObject, _pTrapInfo._fLifeTime);

    }

    void Destroy()
    {
        _pTrapInfo = null;

        MRelease.ClearAllObjectPoint(this);
    }
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // _fSlowAnimation, set by SlowAnimation, scales both timers; at 0.5 the trap runs at half
        // speed.
        _fTimer += Time.deltaTime * _fSlowAnimation;

        // attack
        if (_fTimer > _pTrapInfo._fStartDamageTime && _fTimer < _pTrapInfo._fEndDamageTime)
        {
            _fAtkTimer += Time.deltaTime * _fSlowAnimation;

            if (_fAtkTimer >  _pTrapInfo._fHitTime)
            {
                // Subtracting keeps the overshoot, e.g. a period of 0.5 and a timer of 0.52 leave
                // 0.02, so strikes stay on schedule.
                _fAtkTimer -= _pTrapInfo._fHitTime;

                // Target type 0 hits players, 1 hits enemies and 2 hits both; any other value
                // strikes nobody but can still shake the camera.
                if (_pTrapInfo._iTargetType == 0)
                {
                    AttackTarget("player");
                }
                else if (_pTrapInfo._iTargetType == 1)
                {
                    AttackTarget("enemy");
                }
                else if (_pTrapInfo._iTargetType == 2)
                {
                    AttackTarget("player");
                    AttackTarget("enemy");
                }

                if (_pCameraController && _pTrapInfo._iCameraShake > 0)
                {
                    _pCameraController.DoShake();
                }
            }
        }

        if (!_bPlayedSound && _fTimer > _pTrapInfo._fPlaySoundTime)
        {
            _bPlayedSound = true;
            GameSoundManager.Instance.PlayOneShot(_pTrapInfo._sSound, transform.position);
        }
	}

	private void SlowAnimation(float speed)
	{
		_fSlowAnimation = speed;
	}

    //---------------------------------------------------
    // method
    // --------------------------------------------------
    void AttackTarget(string tag)
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);

        foreach (GameObject o in objs)
        {
            Vector3 target = o.transform.position;

            // Invincible characters are skipped, and for characters with a CharAnimation the range
            // is measured to its APControl point instead of the object's origin.
            CharAnimation ani = o.GetComponent<CharAnimation>();
            if (ani)
            {
                if (ani.Invincible)
                {
                    continue;
                }
                target = ani.APControl.position;
            }

            // Range is inclusive; a pyroblast ID of 0 selects a direct hit.
            if ((target - transform.position).magnitude <= _pTrapInfo._fRange)
            {
                if (_pTrapInfo._iPyroblastID == 0)
                {
                    _ExecuteHit(o);
                }
                else
                {
                    _ExecutePyroblast(o);
                }

            }
        }
    }

    void _ExecuteHit(GameObject target)
    {
        if (target == null)
        {
            return;
        }

        CharacterAttribute defer_attr = target.GetComponent<CharacterAttribute>();
        if (defer_attr == null || defer_attr.HP == 0)
        {
            return;
        }

        CHurtInfo hurt = ComputerHurtPose(defer_attr);

        hurt.m_AttackerPos = transform.position;

        float rate = 1.0f;
        // Without a shield, rate stays 1; with one, attack type 0 counts as physical and any other
        // type as magic.
        if (defer_attr.shield != null)
        {
            Shield.AtkType type;
            if (_pTrapInfo._iAtkType == 0)
            {
                type = Shield.AtkType.Physics;
            }
            else
            {
                type = Shield.AtkType.Magic;
            }
            rate = defer_attr.shield.GetRate(type, false);
        }

        // Damage is attack minus the matching defence, times the shield rate, truncated and raised
        // to at least 1. For example, 50 attack, 20 defence and rate 0.5 give 15, and 10 against
        // 30 gives 1. A rate of exactly 0 then forces the damage to 0.
        int damge = Mathf.Clamp((int)(((_pTrapInfo._iAtkType == 0) ? (_pTrapInfo._iAtk - defer_attr.Def) : (_pTrapInfo._iMAtk - defer_attr.MDef)) * rate) , 1, int.MaxValue);

        if (rate == 0.0f)
        {
            damge = 0;
        }

        // Any rate other than 1 counts as a block and sends the shield's effect path. Only targets
        // without a shield get the hurt pose, but damage is always sent.
        if (rate != 1.0f)
        {
            target.SendMessage("OnShieldBlockWithEvent", defer_attr.shield.GridSfxPath, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage("OnHitWithTrap", SendMessageOptions.DontRequireReceiver);
        }

        if (defer_attr.shield == null)
        {
            target.SendMessage("OnHurtWithEvent", hurt, SendMessageOptions.DontRequireReceiver);
        }
        target.SendMessage("OnApplyDamage", damge, SendMessageOptions.DontRequireReceiver);
    }

    CHurtInfo ComputerHurtPose(CharacterAttribute defer_attr)
    {
        CHurtInfo hurt = new CHurtInfo();

        // Hurt type 0 is hit back, 1 air combo, 2 hit fly, 4 earth shock and 5 noise, each only
        // when the matching resistance is 0. Type 3 and any other value set no state.
        switch (_pTrapInfo._iHurtType)
        {
            case 0:
                if (defer_attr.HitBackResistace == 0)
                {
                    hurt.m_HurtState = CHurtInfo.HurtState.HITBACK;
                }
                break;

            case 1:
                if (defer_attr.HitUpResistace == 0)
                {
                    hurt.m_HurtState = CHurtInfo.HurtState.AIRCOMBO;
                }
                break;

            case 2:
                if (defer_attr.HitUpResistace == 0)
                {
                    hurt.m_HurtState = CHurtInfo.HurtState.HITFLY;
                }
                break;

            case 4:
                if (defer_attr.EarthShockResistace == 0)
                {
                    hurt.m_HurtState = CHurtInfo.HurtState.EARTHSHOCK;
                }
                break;
            case 5:
                if (defer_attr.EarthShockResistace == 0)
                {
                    hurt.m_HurtState = CHurtInfo.HurtState.NOIZE;
                }
                break;
        }

        if ( hurt.m_HurtState != CHurtInfo.HurtState.NONE)
                hurt.m_fDistance = _pTrapInfo._fHitBack;

        return hurt;
    }

    void _ExecutePyroblast(GameObject target)
    {
        if (target == null)
        {
            return;
        }

        CharacterAttribute charAttr = target.GetComponent<CharacterAttribute>();
        if (charAttr == null)
        {
            return;
        }

        if (charAttr.HP == 0)
        {
            return;
        }
        CharController charCtrl = target.GetComponent<CharController>();
        if (charCtrl == null)
        {
            return;
        }

        CHurtInfo hurt = ComputerHurtPose(charAttr);
        hurt.m_AttackerPos = transform.position;
        // Hit and hurt messages go out before the table lookup, so an unknown pyroblast ID still
        // sends the hurt pose but attaches nothing; this path sends no damage.
        target.SendMessage("OnHitWithTrap", SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnHurtWithEvent", hurt, SendMessageOptions.DontRequireReceiver);

        if (!CommonData.Instance.PyroblastTable.Data.ContainsKey(_pTrapInfo._iPyroblastID))
        {
            return;
        }

        charCtrl.AddPyroblast(CommonData.Instance.PyroblastTable.Data[_pTrapInfo._iPyroblastID]);
       
    }
}
