/*
 * Keeps a character's HP and SP in step with damage, healing, skill use, dodges and revival, and
 * pushes each change to the overhead HP bar, the player HUD and the main controller. Init caches
 * the CharacterAttribute that every handler reads, so it has to run before any of them; Start
 * calls it first. Most handlers are private and take the names of Unity messages, so they are
 * reached by name, for example through SendMessage. A death found in OnApplyDamage goes out in
 * three ways: to the OnDeadCallBack delegate, as an OnDead message on this object, and as a
 * type-specific message to the object tagged main_control.
 */
using UnityEngine;


/// <summary>
/// Handles the character's life. For example attacks, micro injuries, recovery, etc.
/// </summary>
public class HealthController : MonoBehaviour
{
	/// <summary>
	/// The attribute of the character.
	/// </summary>
	private CharacterAttribute _pCharAttr;
	/// <summary>
	/// The HUD HP bar.
	/// </summary>
	private HUDHPBar _HUDHPBar;
    /// <summary>
    /// Looks up the bar lazily among this object and its children, then caches it. If no bar is
    /// found, the field stays null and the search runs again on the next access.
    /// </summary>
    internal HUDHPBar HUDHPBar
    {
        get
        {
            if (_HUDHPBar == null)
            {
                _HUDHPBar = this.GetComponentInChildren<HUDHPBar>();
            }
            return _HUDHPBar;
        }
    }
	/// <summary>
	/// The player state of the HUD.
	/// </summary>
	internal HUDPlayerState _HUDPlayerStat;
	/// <summary>
	/// The main controller.
	/// </summary>								   
	internal ABFMainController _pMainController;
	/// <summary>
	/// The influence.
	/// </summary>
	internal Influence _pInfluence;
	/// <summary>
	/// The spine.
	/// </summary>
	private Transform _tfSpine;
	
	public delegate void FnOnDeadCallBack(GameObject obj);
	
	/// <summary>
	/// Called with this GameObject only when OnApplyDamage brings HP to 0, before the OnDead
	/// message is sent. OnKillOneself does not call it.
	/// </summary>
	public FnOnDeadCallBack OnDeadCallBack;
	
    #region MonoBehaviour funcs
	
	// Use this for initialization
	void Start ()
	{
		// Init has to come first, because the IsFriend check below reads _pCharAttr.
		Init();
		
		// Init finds the main controller only for PC, friend and scene-object characters. This
		// lookup covers every other type, enemies included.
		if (_pMainController == null)
		{
			GameObject cObjMainController = GameObject.FindGameObjectWithTag("main_control");
			if (cObjMainController)
			{
				_pMainController = cObjMainController.GetComponent<ABFMainController>();
			}
		}
		
        // A friend's bar is given float.MaxValue seconds, so it effectively stays up. Every other
        // character's bar hides 5 seconds after it is shown.
        if (HUDHPBar)
        {
            if (_pCharAttr.IsFriend)
            {
                HUDHPBar.HideAfterSeconds(float.MaxValue);
            }
            else
            {
                HUDHPBar.HideAfterSeconds(5.0f);
            }
        }
	}

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

	/// <summary>
	/// Inits this instance.
	/// </summary>
	public void Init()
	{
		// Each lookup fills only a field that is still null, so calling Init again keeps the
		// references it already has. A CharacterAttribute on this object is a precondition, since
		// the next line reads it.
		if (_pCharAttr == null)
		{
			_pCharAttr = GetComponent<CharacterAttribute>();
		}
		
		if (_pCharAttr.IsPC) 
		{
			// init hud player state around the PC.
			if (_HUDPlayerStat == null)
			{
				// GameObject.Find finds only active objects by name. If HUD_PlayerStats is absent
				// or inactive, the field stays null and every later player-HUD update is skipped.
				GameObject cObjHUDPlayerState = GameObject.Find("HUD_PlayerStats");
				if (cObjHUDPlayerState)
				{
					_HUDPlayerStat = cObjHUDPlayerState.GetComponent<HUDPlayerState>();
				}
			}
			
			// init main controller
			if (_pMainController == null)
			{
				GameObject cObjMainController = GameObject.FindGameObjectWithTag("main_control");
				if (cObjMainController)
				{
					_pMainController = cObjMainController.GetComponent<ABFMainController>();
				}
			}
			
			// init influence
			if (_pInfluence == null)
			{
				_pInfluence = GetComponent<Influence>();
			}
			
			// init values for this character
			if (_HUDPlayerStat)
			{
				_HUDPlayerStat.MainPlayerHP(_pCharAttr.HP, _pCharAttr.MaxHP);
				_HUDPlayerStat.MainPlayerSP(_pCharAttr.SP, _pCharAttr.MaxSP);
			}
		}
		else if (_pCharAttr.IsFriend)
		{
			// init main controller
			if (_pMainController == null)
			{
				GameObject cObjMainController = GameObject.FindGameObjectWithTag("main_control");
				if (cObjMainController)
				{
					_pMainController = cObjMainController.GetComponent<ABFMainController>();
				}
			}
		}
        else if (_pCharAttr.IsSceneObj)
        {
            // init main controller
            if (_pMainController == null)
            {
                GameObject cObjMainController = GameObject.FindGameObjectWithTag("main_control");
                if (cObjMainController)
                {
                    _pMainController = cObjMainController.GetComponent<ABFMainController>();
                }
            }
        }
	}
	
	/// <summary>
	/// Updates the attribute.
	/// </summary>
	/// <param name="prev_char_attr">Previous char attr.</param>
	public void UpdateAttribute(CharacterAttribute prev_char_attr)
	{
		// Copies only the four HP and SP values and does not refresh any HUD. It does nothing if
		// Init has not yet set _pCharAttr.
		if (_pCharAttr == null || prev_char_attr == null)
		{
			return;
		}
		
		_pCharAttr.HP = prev_char_attr.HP;
		_pCharAttr.MaxHP = prev_char_attr.MaxHP;
		_pCharAttr.SP = prev_char_attr.SP;
		_pCharAttr.MaxSP = prev_char_attr.MaxSP;
	}
	
	/// <summary>
	/// Applies damage.
	/// </summary>
	/// <param name="damage">Damage.</param>
	private void OnApplyDamage(int damage)
	{		
		// HP 0 counts as dead, so a character that is already dead ignores further hits and the
		// death handling below runs once per death.
		if (_pCharAttr == null || _pCharAttr.HP == 0)
		{
			return;
		}
		
		if (_pCharAttr.IsPC && _pMainController.MissionClear) {
			return;
		}
		
		if (_pCharAttr.IsFriend && _pMainController.MissionClear) {
			return;
		}
		
		
		if (_pMainController != null) 
		{
			// 如果玩家已死或任务已结束，则不处理伤害
			if (!_pMainController.IsMainPCAlive || _pMainController.MissionFailed)
			{
				return;			
			}
		}
		
		// 如果是主角，其它角色不会对其造成伤害
		if (_pCharAttr.IsPC && _pMainController != null && _pMainController.MainPC != this.gameObject)
		{
			return;			
		}

		// The shield absorbs damage first. With shield 30 and damage 20, the shield drops to 10
		// and damage becomes 0. With shield 30 and damage 50, the shield drops to 0 and 20 damage
		// goes through.
		if (_pCharAttr.shield != null) 
		{
			if (_pCharAttr.shield.HP >= damage) 
			{
				// 当前受到的伤害小于护盾值
				// 直接用伤害值扣除护盾值
				_pCharAttr.shield.HP -= damage;
				
				// 不产生实际伤害
				damage = 0;
			} 
			else 
			{
				// 当前受到的伤害大于护盾值
				// 用伤害值减去护盾值作为伤害并产生伤害
				damage -= _pCharAttr.shield.HP;
				
				_pCharAttr.shield.HP = 0;
			}
			
			if (_pCharAttr.shield.IsEmpty()) 
			{
				// An emptied shield is removed through the NPCController on this object, so a
				// shielded character needs that component.
				NPCController ctrl = gameObject.GetComponent<NPCController>();
				ctrl.RemoveShield();
			}
			else
			{
				if (null != HUDHPBar)
				{
					HUDHPBar.UpdateShieldValue(_pCharAttr.shield.HP, _pCharAttr.shield.MaxHP);	
				}
			}
		}
		
		// hp_old starts as the HP before the hit and, after the subtraction below, holds the HP
		// actually lost after clamping. For example, HP 30 hit for 50 ends at 0, so hp_old is 30.
		int hp_old = _pCharAttr.HP;
		if (_pCharAttr.IsPC && _pMainController.IsTutorialMode)
		{
			// In tutorial mode the PC's HP floor is 50, so the PC cannot reach 0 there. For
			// example, HP 80 hit for 100 ends at 50.
			_pCharAttr.HP = Mathf.Clamp(_pCharAttr.HP - damage, 50, _pCharAttr.MaxHP);			
		} 
		else 
		{
			_pCharAttr.HP = Mathf.Clamp(_pCharAttr.HP - damage, 0, _pCharAttr.MaxHP);
		}
		
		// 计算血量差
		hp_old -= _pCharAttr.HP;	
		
		if (_pInfluence)
		{
			_pInfluence.OnDamage(hp_old);	
		}
		
		// Runs even for zero damage, which lets DidRevive call OnApplyDamage(0) just to refresh a
		// friend's bar.
		if (HUDHPBar)
        {
            HUDHPBar.ShowBar(true, false);	
			HUDHPBar.UpdateValue(_pCharAttr.HP, _pCharAttr.MaxHP);
		}
		
		// 当角色死亡时调用相关处理函数
		if (_pCharAttr.HP == 0)
		{
			// Death steps run in this order: the callback, hiding the bar, the cover display,
			// OnDead on this object, and then the main-controller messages.
			if (OnDeadCallBack != null)
			{
				OnDeadCallBack(this.gameObject);
			}	
			
			if (HUDHPBar)
			{
				HUDHPBar.ShowBar(false, true);	
			}
            
            BeCoverDisplay cover = gameObject.GetComponent<BeCoverDisplay>();
            if (cover)
            {
                // The cover is unregistered here; DidRevive registers it again.
                BeCoverManager.Instance.unRegister(cover);
                cover.show();
            }
		
			SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
			
			GameObject cObjMainController = GameObject.FindGameObjectWithTag("main_control");
			if (cObjMainController)
			{
				if (_pCharAttr.IsEnemy) 
				{
					cObjMainController.SendMessage("EnemyDead", _pCharAttr._iMonserID, SendMessageOptions.DontRequireReceiver);		// 广播敌人死亡消息
				}
				else if(_pCharAttr.IsSceneObj) 
				{
				    //如果游戏为灯笼游戏则不发送DeadMsg
				    if (_pCharAttr.GetComponent<DropBox>() == null && _pCharAttr.gameObject.name != "s003_miscanthus")
                    {
                        cObjMainController.SendMessage ("SObjDead", _pCharAttr.gameObject, SendMessageOptions.DontRequireReceiver);
                    }

					// scene objects can count as kills
					if (_pMainController != null && CommonData.Instance.RoundTable.Data.ContainsKey (_pMainController.Round))
					{
						// A scene object counts as a kill (EnemyDead) unless its round is in
						// RoundTable with m_MissionParams[1] equal to -1, or that round's entry is
						// null. When the controller is null or the round is missing, the else
						// branch sends EnemyDead.
						Game.RoundInfo current_round = CommonData.Instance.RoundTable.Data[_pMainController.Round];
						if (current_round != null && current_round.m_MissionParams[1] != -1)
						{
							cObjMainController.SendMessage ("EnemyDead", _pCharAttr._iMonserID, SendMessageOptions.DontRequireReceiver);		// 广播敌人死亡消息
						}			
					}
					else
					{
						cObjMainController.SendMessage ("EnemyDead", _pCharAttr._iMonserID, SendMessageOptions.DontRequireReceiver);
					}
				}
				else if (_pCharAttr.IsPC) 
				{
					// A dying PC ends any active awakening before PlayerDead is sent.
					ABFMainController.Instance._pMusoAwakeCtrl.MusoSleep();
					cObjMainController.SendMessage("PlayerDead", SendMessageOptions.DontRequireReceiver);
				}
				
				// Checked for every character type that dies here, the PC included.
				if (_pCharAttr._DropCardIndex > -1 || _pCharAttr._liRandomDropIndex.Count > 0)
				{
					cObjMainController.SendMessage("DropCard", gameObject, SendMessageOptions.DontRequireReceiver);	
				}
			}
		}
		
		// 当PC受到伤害时，产生相应大小的SP值
		if (_pCharAttr.IsPC)
		{
			// SP gained is the HP lost as a percentage of MaxHP, times 3. The float cast avoids
			// integer division. For example, with MaxHP 1000, losing 50 HP gives 50*100/1000*3 =
			// 15 SP. This also runs for a PC that just died.
			float sp = (float)hp_old * 100 / _pCharAttr.MaxHP * 3.0f;
			int add = Mathf.RoundToInt(sp);
			_pCharAttr.SP = Mathf.Clamp(_pCharAttr.SP + add, 0, _pCharAttr.MaxSP);
			
			
			// update SP for the player.
			if (_HUDPlayerStat)
			{
				_HUDPlayerStat.MainPlayerHP(_pCharAttr.HP, _pCharAttr.MaxHP);
				_HUDPlayerStat.MainPlayerSP(_pCharAttr.SP, _pCharAttr.MaxSP);
			}
		
			_pMainController.UpdateGameButtonState();
		}
	}
	
	/// <summary>
	/// Applies the cure.
	/// </summary>
	/// <param name="cure_point">Cure point.</param>
	private void OnApplyCure(int cure_point)
	{
		// A dead character cannot be healed, so a revive must raise HP before calling this, as
		// DidRevive does.
		if (_pCharAttr == null || _pCharAttr.HP == 0)
		{
			return;
		}
		
		if (_pCharAttr != null && _pCharAttr.IsPC)
		{
			if (_pMainController != null && _pMainController.MissionFailed) 
			{
				// 任务失败后不再计算伤害
				return;
			}
		}
		
		int hp_temp = _pCharAttr.HP;
		// Overhealing is clamped to MaxHP, so Influence receives only the HP actually gained. For
		// example, HP 90/100 cured by 25 ends at 100 and calls OnCure(10).
		_pCharAttr.HP = Mathf.Clamp(_pCharAttr.HP + cure_point, 0, _pCharAttr.MaxHP);
		
		if (_pInfluence)
		{
			_pInfluence.OnCure(_pCharAttr.HP - hp_temp);
		}
		
		if (HUDHPBar) 
		{
			HUDHPBar.UpdateValue(_pCharAttr.HP, _pCharAttr.MaxHP);
			HUDHPBar.ShowBar(true, false);
		}
		
		if (_pCharAttr.IsPC && _HUDPlayerStat) 
		{
			_HUDPlayerStat.MainPlayerHP(_pCharAttr.HP, _pCharAttr.MaxHP);
			_HUDPlayerStat.MainPlayerSP(_pCharAttr.SP, _pCharAttr.MaxSP);
		}
	}
	
	/// <summary>
	/// Raises the add sp event.
	/// </summary>
	/// <param name="hit">Hit.</param>
	/// <param name="isSkill">If set to <c>true</c> this is a skill.</param>
	public void OnAddSP (int hit, bool isSkill = false)
	{
		// Only a living PC gains SP.
		if (_pCharAttr == null || _pCharAttr.HP == 0 || !_pCharAttr.IsPC)
		{
			return;
		}
		
		if (_pMainController != null) 
		{
			// 如果玩家已死或任务已结束，则不处理伤害
			if (!_pMainController.IsMainPCAlive || _pMainController.MissionFailed)
			{
				return;			
			}
		}

		// A skill hit always counts as a single hit.
		if (isSkill)
		{
			hit = 1;
		}

		// For example, with TotalSP 400, 10 normal hits give 6 + 0.56 + 0.583 = 7.14, which rounds
		// to 7 SP. A skill gives (0.6 + 0.56 + 0.583) * 0.5 = 0.87, which rounds to 1.
		float temp = hit * 0.6f + _pCharAttr.TotalSP / 500f * 0.7f + (_pCharAttr.TotalSP + 100) / 600f * 0.7f;
		if (isSkill)
		{
			temp = temp * 0.5f;
		}
		int add = Mathf.RoundToInt(temp);

		_pCharAttr.SP = Mathf.Clamp(_pCharAttr.SP + add, 0, _pCharAttr.MaxSP);
		
		if (_HUDPlayerStat)
		{
			_HUDPlayerStat.MainPlayerSP(_pCharAttr.SP, _pCharAttr.MaxSP);	
		}
		
		if (_pMainController) 
		{
			_pMainController.UpdateGameButtonState();	
		}
	}
	
	/// <summary>
	/// Raises the combo event.
	/// </summary>
	/// <param name="combo">Combo.</param>
	private void OnCombo(int combo)
	{
		CharAnimation anim = GetComponent<CharAnimation>();
		// The combo is shown only for the PC while it is using an attack skill and not in an
		// out-stage animation.
		if (_pCharAttr.IsPC && _pMainController && anim != null && !anim.IsInOutStage() && anim.IsUsingAttackSkill())
        {
            _pMainController.ShowCombo(combo);
        }
	}
	
	/// <summary>
	/// Raises the kill oneself event.
	/// </summary>
	private void OnKillOneself()
	{
		// Sets HP to 0 directly, so only OnDead and, for the PC, PlayerDead are sent. The
		// callback, bar, cover, kill and drop handling in OnApplyDamage is skipped.
		if (_pCharAttr == null || _pCharAttr.HP == 0) 
		{
			return;
		}
		
		_pCharAttr.HP = 0;
		
		SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
		
		if (_pCharAttr.IsPC)
		{
			GameObject cObjMainController = GameObject.FindGameObjectWithTag("main_control");
			if (cObjMainController)
			{
				cObjMainController.SendMessage("PlayerDead", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Raises the did use skill event.
	/// </summary>
	private void DidUseSkill()
	{
		if (_pCharAttr == null || _pCharAttr.HP == 0 || !_pCharAttr.IsPC)
		{
			return;
		}
		
		if (_pMainController.IsTutorialMode)
		{
			return;
		}

        // While the awakening is active a skill costs no SP; otherwise it costs 100 SP, floored at
        // 0. UseMuso then adds useMusoValue, which is 0, so outside an awakening it only refreshes
        // the gauge.
        if (_pMainController._pMusoAwakeCtrl.enabled)
        {
        }
        else
        {
		    _pCharAttr.SP = Mathf.Clamp(_pCharAttr.SP - 100, 0, _pCharAttr.MaxSP);
        }

		_pMainController._pMusoAwakeCtrl.UseMuso();

        if (_HUDPlayerStat)
        {
            _HUDPlayerStat.MainPlayerSP(_pCharAttr.SP, _pCharAttr.MaxSP);
        }

        _pMainController.UpdateGameButtonState();
	}
	
	/// <summary>
	/// Raises the did dorge event.
	/// </summary>
	private void DidDorge()
	{
		if (_pCharAttr == null || _pCharAttr.HP == 0 || !_pCharAttr.IsPC)
		{
			return;
		}
		
		if (_pMainController.IsTutorialMode)
		{
			return;
		}

		// Changes no SP here; it only refreshes the SP display and the game buttons.
		if (_HUDPlayerStat)
		{
			_HUDPlayerStat.MainPlayerSP(_pCharAttr.SP, _pCharAttr.MaxSP);	
		}
		
		_pMainController.UpdateGameButtonState();
	}
	
	/// <summary>
	/// Raises the did revive event.
	/// </summary>
	private void DidRevive()
	{
		if (_pCharAttr == null)
		{
			return;
		}
		
		if (_pCharAttr.IsPC)
		{
            if (BeCoverManager.Instance)
            {
                BeCoverManager.Instance.register(gameObject.GetComponent<BeCoverDisplay>());
            }
            // Fills the gauge to MusoAwakeCtrl.maxValue. SetValue is ignored while an awakening is
            // active or the awaken button object is inactive.
            ABFMainController.Instance._pMusoAwakeCtrl.SetValue(100);
			_pCharAttr.HP = _pCharAttr.MaxHP ;
			_pCharAttr.SP = _pCharAttr.MaxSP;
			
			// HP is already set to MaxHP, so this passes OnApplyCure's HP 0 guard. It refreshes
			// the bar and calls Influence.OnCure(0) before OnRevive.
			OnApplyCure(0);
			
			_pInfluence.OnRevive();
	
			if (_HUDPlayerStat)
			{
				_HUDPlayerStat.MainPlayerHP(_pCharAttr.HP, _pCharAttr.MaxHP);
				_HUDPlayerStat.MainPlayerSP(_pCharAttr.SP, _pCharAttr.MaxSP);
			}		
		
			_pMainController.UpdateGameButtonState();
		}
        else if (_pCharAttr.IsFriend)
        {
            // The cover is registered again only if the friend was dead, that is, after
            // OnApplyDamage unregistered it.
            if (_pCharAttr.HP == 0 && BeCoverManager.Instance)
            {
                BeCoverManager.Instance.register(gameObject.GetComponent<BeCoverDisplay>());
            }
            _pCharAttr.HP = _pCharAttr.MaxHP;
            _pCharAttr.SP = _pCharAttr.MaxSP;
            
            // Zero damage leaves HP at MaxHP but refreshes and shows the friend's HP bar.
            OnApplyDamage(0);
        }
        
    }
    
	/// <summary>
	/// This method, RemoveShield and AddDamageInfo all do nothing when the character has no HP bar.
	/// </summary>
	public void AddShield(string prefabPath)
	{
		if (HUDHPBar == null) return;
		
		HUDHPBar.AddShield(prefabPath);
		HUDHPBar.ShowBar(true, false);
	}
	
	public void RemoveShield()
	{
		if (HUDHPBar == null) return;
		
		HUDHPBar.RemoveShield();
	}
	
	public void AddDamageInfo(string str)
	{
		if (HUDHPBar == null) return;
		
		HUDHPBar.AddDamageInfo(str);
	}
}
