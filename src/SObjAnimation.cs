/*
 * Drives the legacy animation of a destructible scene object and answers its message events.
 * Before death, Update keeps cross-fading to the wait clip. OnDead plays the death clip, and once
 * that clip passes its end, Update switches to the dead-wait loop. Attack and lock events are
 * re-sent to other components on the same object. Hits play effects and a one-shot damage clip.
 * Death also stops the particles under "box_loop_07", leaves the path finder, disables colliders
 * and may schedule destruction.
 */
using UnityEngine;

public class SObjAnimation : AnimationHandler {
	
	/// <summary>
	/// These stay empty until Init runs, and empty names make Update, OnDead and OnHurtWithEvent
	/// skip playing.
	/// </summary>
	private string anim_wait = string.Empty;
	private string anim_dead = string.Empty;
	private string anim_dead_wait = string.Empty;
	private string anim_hit = string.Empty;
	
	/// <summary>
	/// Set only by OnDead; from then on hit, block and hurt reactions return early.
	/// </summary>
	private bool _bDead = false;
	
	public float animationDummyAttribute;
	// 死後幾秒消失，1000以上為無限
	public float fDeadTime = 2;

	private int _iMotionID = 0;
    /// <summary>
    /// Holds the death clip name while it plays. Update clears it once the clip passes its end,
    /// which starts the dead-wait loop.
    /// </summary>
    private string _sAction = string.Empty;
    public PathFinder _pPathFinder;
	
	public override bool IsPC() { return false; }
	
	// Use this for initialization
	void Start () 
	{
        // AlwaysAnimate keeps the clips running when the object is off screen.
        animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}

	public void Init(int motion_id)
	{
		_iMotionID = motion_id;
		// Each name comes from an AIState mode combined with the motion id.
		anim_wait = GetAnimationName((int)AIState.MODE_WAIT, motion_id);
		anim_dead = GetAnimationName((int)AIState.MODE_DEAD_START, motion_id);
		anim_dead_wait = GetAnimationName((int)AIState.MODE_DEAD_WAIT, motion_id);
		anim_hit = GetAnimationName((int)AIState.MODE_DAMAGE, motion_id);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (_bDead)
		{
			if (string.IsNullOrEmpty(_sAction))
			{
				if(!string.IsNullOrEmpty(anim_dead_wait))
					animation.CrossFade(anim_dead_wait);
			}
			else
			{
				// The death clip uses ClampForever, so it keeps playing and normalizedTime rises
				// past 1 instead of stopping. That is what this check waits for.
				if (animation.IsPlaying(anim_dead) &&
				    animation[anim_dead].normalizedTime > 1)
				{
					_sAction = string.Empty;
				}
			}
		}
		else
		{
			if(!string.IsNullOrEmpty(anim_wait))
				animation.CrossFade(anim_wait);
		}
	}

    #region Event    
    // 特定聲音處理
    protected override void OnEventHitSound(string name)
    {
        GameSoundManager.Instance.PlaySE(name, 0.0f);
    }

	// 攻擊動畫
	void OnEventAttackPoint(AnimationEvent evt)
	{
		// Forwards the event to any component on this object that defines OnAttack.
		SendMessage("OnAttack", evt, SendMessageOptions.DontRequireReceiver);
	}
	
	// 攻擊動畫時就結束移動控制
	void OnEventAttackLockMove()
	{
        SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);    
	}
	
	// 攻擊動畫時才解除移動控制
	void OnEventAttackUnLockMove()
	{
        SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);    
	}
	
	// 攻擊動畫時就結束方向控制
	void OnEventAttackLockFace()
	{
        SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);
	}
	
	// 攻擊動畫時才解除方向控制
	void OnEventAttackUnLockFace()
    {
        SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
	}

	void OnEventAttackNext ()
	{
	}
	
	// ActionControl結束
	void OnEventAttackEnd()
	{
	}
	
	void OnHitTarget (BscFrameData frame_data)
	{
		if (_bDead)
		{
			return;
		}
	}
	
	void OnHitWithEvent (AnimationEvent evt)
	{
		if (_bDead)
		{
			return;
		}
		
		// 被打時產生相關甩動畫
		OnEventHitSFX(evt);
	}
    
	void OnHitWithTrap (){
		if (_bDead){
			return;
		}
		// Traps and blocks play a fixed effect, not one taken from an event.
		OnEventHitSFX("hit_blade_s");
	}
	
	void OnBlockWithEvent ()
	{
		if (_bDead)
		{
			return;
		}
	
		OnEventHitSFX("hit_blade_s");
    }

    // 掉落金幣特效
    public void ShowDropMoney(ABFMainController m_pMainController, int iMoney, Vector2 vPos)
    {
        // Spawns the money effect at the attack point. The screen position is turned into
        // centre-origin UI coordinates, clamped to the screen and raised by 150. With UIScale 1
        // and ScreenCenter (480,320), (1000,100) becomes (520,-220), then (480,-220), then
        // (480,-70).
        float size = 1;
        GameObject obj = SFXPools.Instance.GetSFX("break_money", size);
        if (obj)
        {
            obj.transform.position = GetAPControl().position;
            obj.transform.forward = Vector3.up;
            obj.transform.localEulerAngles = Vector3.zero;
        }
        if (m_pMainController != null && obj != null)
        {
            // The lookup runs only when the money effect is available.
            MoneyGain script = obj.GetComponent<MoneyGain>();
            if (script == null)
            {
                script = obj.AddComponent<MoneyGain>();
            }
            if (script != null)
            {
                vPos *= UIAutoResize.UIScale;
                vPos -= UIAutoResize.ScreenCenter;
                vPos.x = Mathf.Clamp(vPos.x, -UIAutoResize.ScreenCenter.x, UIAutoResize.ScreenCenter.x);
                vPos.y = Mathf.Clamp(vPos.y, -UIAutoResize.ScreenCenter.y, UIAutoResize.ScreenCenter.y);
                vPos.y += 150f;
                script.vPos = vPos;
                script.iMoney = iMoney;
                script.OnMessageSFXPlay = m_pMainController.HUDPlayerReward.ShowMessage;
            }
        }
    }

	void OnHurtWithEvent (CHurtInfo hurt_info)
    {
		// NONE poses are ignored, and so are hits after death.
		if (_bDead || hurt_info == null || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE)
        {
			return;
		}
		if(!string.IsNullOrEmpty (anim_hit))
        {
			// Stopping first makes a repeated hit restart the damage clip.
			animation.Stop();
			animation[anim_hit].wrapMode = WrapMode.Once;
			animation.Play(anim_hit, PlayMode.StopAll);
			
			PlayAnimationEvent((int)AIState.MODE_DAMAGE);
		}
	}
	
    void OnHurtAirWithEvent (CHurtInfo hurt_info)
    {
        // 離地與地面相同
        OnHurtWithEvent(hurt_info);
    }
    #endregion
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// Runs the death sequence once it is received. If there is no death clip, _sAction stays empty
	/// and Update starts the dead-wait clip at once.
	/// </summary>
	private void OnDead()
	{
		_bDead = true;
		
		if(!string.IsNullOrEmpty (anim_dead))
		{
			animation[anim_dead].wrapMode = WrapMode.ClampForever;
			animation.Play(anim_dead, PlayMode.StopAll);	
			PlayAnimationEvent((int)AIState.MODE_DEAD_START);

            _sAction = anim_dead;
		}
		
		Transform box7 = transform.FindChild("box_loop_07");
        if (box7 != null)
        {
            ParticleSystem[] particles = box7.gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in particles)
            {
                particle.Stop();
                particle.Clear();
            }
        }

        if (_pPathFinder != null)
        {
            _pPathFinder.RemoveObstacle(gameObject);
        }
        
        // 碰撞盒取消
		Collider[] cs = transform.GetComponentsInChildren<Collider>();
		foreach(Collider c in cs)
		{
			c.enabled = false;
		}


		// 死後fDeadTime秒消失，1000以上為無限
        if (fDeadTime < 1000f)
        {
            Destroy(gameObject, fDeadTime);
        }


	}
	
	/// <summary>
	/// Plays a companion clip named after the event animation plus "_event", once, without the
	/// StopAll mode used for the main clip.
	/// </summary>
	private void PlayAnimationEvent(int take_id)
	{
		string event_anim = GetAnimationEventName(take_id, _iMotionID);
		if(string.IsNullOrEmpty(event_anim) == false)
		{
			event_anim += "_event";
			animation[event_anim].wrapMode = WrapMode.Once;
			animation.Play(event_anim);
		}
	}
}
