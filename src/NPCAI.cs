/*
 * Runs one NPC's decision making each frame, choosing between dodging, a short stay after
 * escaping, carrying out a chosen behavior, following the main character, escaping, and circling
 * in place. Init must run before Start, because Start reads the main controller that Init looks
 * up. Init loads the AI entry and its states from the CommonData tables and splits the behavior
 * ids into ordinary and every-time lists. Chosen behaviors become _pCurrentBehavior, and
 * _StartCDTime or _DoNothing clear it and set the cooldown that the idle modes count down. Path
 * searches are queued and answered through a callback, and condition targets are exchanged with
 * other enemy NPCAI components.
 */
using UnityEngine;
using System.Collections.Generic;

//---------Template AI----------
public class NPCAI : MonoBehaviour
{
	private float _fKeepDistance = 1.0f;
	/// <summary>
	/// Copied from the chosen behavior's attack range, or set to 2 when no behavior passes;
	/// UpdateBehavior reads the behavior's own range rather than this field.
	/// </summary>
	private float _fAtkRange = 1.0f;
	
	private CharacterAttribute _pCharAttr;
	private GameObject _pTarget;
	/// <summary>
	/// Cooldown counted down by UpdateFollow, UpdateEncircle and UpdateEscape; a value below zero
	/// lets the next behavior be chosen.
	/// </summary>
	private float _fCDTime;
	/// <summary>
	/// True once the current behavior's action has fired; UpdateBehavior then only waits for the
	/// animation state to end before starting the cooldown.
	/// </summary>
	private bool _bDoAction;
	/// <summary>
	/// Set by _DoNothing so that the next cooldown expiry in UpdateEncircle restarts the cooldown
	/// once instead of choosing a behavior.
	/// </summary>
	private bool _bWait;
	/// <summary>
	/// Set in _StartCDTime for enemies; while true, UpdateEncircle walks to targetPos until its
	/// squared distance is under 0.2.
	/// </summary>
	private bool _bGoBack;
	private bool _bPause;
	/// <summary>
	/// Multiplies every Time.deltaTime used by this component's timers; Init resets it to 1.
	/// </summary>
	private float _fSlowAnimation = 1.0f; // 速度倍率
	/// <summary>
	/// Grows only while the game state is GameProgress and is passed to the state and behavior
	/// condition checks.
	/// </summary>
	private float _fAITime;
	
	private AIEntry _pAIEntry;
	private AIBehaviorEntry _pCurrentBehavior;
	/// <summary>
	/// One AIState per state id of the entry that exists in AIStateTable; m_bDoing records whether
	/// its effect is currently applied.
	/// </summary>
	private List<AIState> _pAIStates = new List<AIState>();
	private ABFMainController _pMainController;
	private CharAnimation _pCharAmimation;
	private NPCController _pNpcController;
	private GameObject _pBuff;

	//回避
	private bool _bHitReact = false;
	/// <summary>
	/// Percent chances, compared against Random.Range(0,100) in OnHitReact.
	/// </summary>
	private float _fHitDodgeRate = 0.0f;
	private float _fFallDodgeRate = 0.0f;
	
	//寻路
	public PathFinder _pPathFinder;
    private CameraLineMaker cameraLineMaker;
	/// <summary>
	/// Ids of IsEveryTime behaviors, tested every frame by _UpdateEveryTimeConditionBehavior.
	/// </summary>
	private List<int> m_pConditionAIBehavior = new List<int>();
	/// <summary>
	/// Ordinary behavior ids in table order; _ChangeAIBehavior takes the first whose condition
	/// passes.
	/// </summary>
	private List<int> m_pAIBehave = new List<int>();
	private PathFindMachine pathFindMachine = new PathFindMachine();
	/// <summary>
	/// Time since the last search result; _MoveToTarget starts a new search once it reaches
	/// pathFindTimerMax.
	/// </summary>
	private float pathFindTimer = 0;
	private float pathFindTimerMax = 2;
	/// <summary>
	/// Index of the next waypoint in the machine's result list; set to 1 after a successful search,
	/// so element 0 is never steered to, and to -1 when there is no path.
	/// </summary>
	private int pathFindTargetIndex = -1;
	private Vector3 targetPos =  Vector3.zero;
	private bool isDrawPathFindLine = false;
	/// <summary>
	/// While set, _MoveToTarget does not start an immediate search when it lacks a waypoint, so
	/// retries come only from the timer.
	/// </summary>
	private bool isExpandTooMuch = false;
	private PathFindState m_pPathFindState = PathFindState.None;
	/// <summary>
	/// True from _FindPath until _OnPathFindFinished, so that at most one search per NPC is
	/// pending.
	/// </summary>
	private bool bFindingPath = false;

	private HUDMissionInfo pMissionInfo = null;

	/// <summary>
	/// Passed by ref to CheckEveryTimeCondition, which may change it.
	/// </summary>
	private float m_EveryTimeAITimer = 0.0f;
	private float m_EscapeTimer = 0.0f;
	private bool m_bStay = false;
	private float m_fStayTimer = 0.0f;
	/// <summary>
	/// Damage taken minus cures, never below 0, passed by ref to the every-time checks.
	/// </summary>
	private int m_iAdditiveDamage = 0;
	/// <summary>
	/// Other enemies whose monster id matches a state's target id; filled by _SetUpAI and
	/// SetUpAICondition, emptied by ReleaseAITarget.
	/// </summary>
	private List<GameObject> pAIConditionTarget = new List<GameObject>();
	private Transform pAPControl = null;

	private Transform transformAP
	{
		get
		{
			// The search includes this object itself and caches only a hit; with no child named
			// APControl the search runs again on every access.
			if( pAPControl == null )
			{
				Transform[] pTrans = gameObject.GetComponentsInChildren<Transform>();
				foreach( Transform p in pTrans )
				{
					if( p.name == "APControl" )
					{
						pAPControl = p;
						break;
					}
				}
			}
			return pAPControl;
		}
	}
	//--------------------------------------
	// * Interface
	//--------------------------------------
	public int AITime
	{
		get
		{
			// Truncates the float timer, so 3.9 seconds reads as 3.
			return (int)_fAITime;
		}
		set
		{
			_fAITime = value;
		}
	}
	
	
	//--------------------------------------
	// * Update
	//--------------------------------------
	public bool Init(int ai_id, bool is_friend)
	{
		// The lookups run once, guarded by the main controller still being unset; reading
		// transformAP fills its cache.
		if( _pMainController == null )
		{
			Transform pTrans = transformAP;
			_pCharAmimation = gameObject.GetComponent<CharAnimation>();
			_pNpcController = gameObject.GetComponent<NPCController>();
			_pMainController = GameObject.FindGameObjectWithTag("main_control").GetComponent<ABFMainController>() as ABFMainController;
		}
		_pCharAttr = gameObject.GetComponent<CharacterAttribute>() as CharacterAttribute;
		
		if( !CommonData.Instance.AITable.Data.ContainsKey(ai_id) )
		{
			Debug.Log("AI: Not Found AI! " + ai_id );
			return false;
		}
		
		_pAIEntry = CommonData.Instance.AITable.Data[ai_id];
		
		//-------------------------------
		for( int i = 0; i != _pAIEntry.m_vAIStateID.Length; ++i )
		{
			if( CommonData.Instance.AIStateTable.Data.ContainsKey( _pAIEntry.m_vAIStateID[i] ) )
			{
				AIState pAIState = new AIState();
				pAIState.m_pAIStateEntry = CommonData.Instance.AIStateTable.Data[ _pAIEntry.m_vAIStateID[i] ];
				pAIState.m_bDoing = false;
				_pAIStates.Add( pAIState );
			}
		}
		
		//-----------
		foreach( int behavior_id in _pAIEntry.m_vBehavior )
		{
			// Ids of 0 or below and ids missing from the table are dropped; the rest are split by
			// IsEveryTime.
			if (behavior_id <= 0)
				continue;
			if (!CommonData.Instance.AIBehaviorTable.Data.ContainsKey(behavior_id))
				continue;
			AIBehaviorEntry pEntry = CommonData.Instance.AIBehaviorTable.Data[behavior_id];
			if( !pEntry.IsEveryTime )
			{
				m_pAIBehave.Add(behavior_id);
			}
			else
			{
				m_pConditionAIBehavior.Add(behavior_id);
			}
		}
		
		_fHitDodgeRate = _pAIEntry.m_iOnHitDodgeRate;
		_fFallDodgeRate = _pAIEntry.m_iOnFailDodgeRate;
		
		_fKeepDistance = 1.0f;
		_fAtkRange = 1.0f;
		_fCDTime = 0;
		_bDoAction = false;
		_bWait = false;
		_bGoBack = false;
		_bPause = false;
		_fSlowAnimation = 1.0f;
		_fAITime = 0.0f;

		// Links condition targets with the enemies already present in the scene.
		_SetUpAI();
		return true;
	}
	
	/// <summary>
	/// Clears the lists, tells other enemies to drop this object from their condition targets, and
	/// cancels any pending _Dodge.
	/// </summary>
	void OnDestroy()
	{
		m_pAIBehave.Clear();
		m_pConditionAIBehavior.Clear();
		pAIConditionTarget.Clear();
		_BroadCastSelfWhenDestory();
		CancelInvoke();

		MRelease.ClearAllObjectPoint(this);
	}
	
	void Start()
	{
		_InitPathFindMachine();
		_pCurrentBehavior = null;
		// Until LockTarget runs, the target defaults to the main character.
		_pTarget = _pMainController.MainPC;
	}
	
	public void SetPause( bool pause )
	{
		_bPause = pause;
	}

	/// <summary>
	/// Only for friends with no running behavior; a new behavior is chosen when the cooldown is
	/// below zero or force is set.
	/// </summary>
	public void DoAttack(bool force=false)
	{
		if( _pCharAttr.IsFriend )
		{
			if( _pCurrentBehavior == null )
			if( force || _fCDTime < 0 )
				_ChangeAIBehavior( false );
		}
	}
	
	//---------------------------------
	void Update()
	{
		// An HP of exactly 0 stops all AI work, state updates included.
		if( _pCharAttr.HP == 0 ) return;
		
		if( _pMainController != null )
		{
			if( _pMainController.GameState == ABFMainController.State.GameProgress )
			{
				_fAITime += Time.deltaTime*_fSlowAnimation;
				
				m_EveryTimeAITimer	+=	Time.deltaTime*_fSlowAnimation;
			}
		}

		// States are evaluated before the pause check, so their buffs still change while paused.
		if( _pAIStates.Count > 0 )
			UpdateAIState();

		if( _bPause ) // 暂停状态
		{
			_pNpcController.DoStopMove();
			return;
		}

		// Every-time behaviors can replace the current behavior before the branch below is chosen.
		_UpdateEveryTimeConditionBehavior();
		
		// Branches by priority: dodge in progress, stay after escape, running behavior, friend
		// following, escape purpose, then circling.
		if( _bHitReact ) // 回避的流程
		{
			if( _pCharAmimation != null )
			{
				if( !_pCharAmimation.IsDodge() ) _bHitReact = false;
			}
		}
		else if( m_bStay )
		{
			if( m_pPathFindState == PathFindState.OK )
			{
				_MoveToTarget( false );
				//--
				if( (targetPos-transform.position).magnitude < 0.08f ) // 到了目标点，进入停顿
				{
					m_fStayTimer	=	0.0f;
					m_bStay = false;
				}
			}
			else
			{
				_pNpcController.DoStopMove();
			}
			m_fStayTimer += Time.deltaTime*_fSlowAnimation;
			// After one second of staying: closer than 0.6 chooses a behavior, farther than 2
			// chases the main character, otherwise the timer restarts (at 1.5 the NPC keeps
			// staying).
			if( m_fStayTimer > 1.0f )
			{
				Vector3	distVec = _pMainController.MainPC.transform.position - transform.position;
				if( distVec.magnitude < 0.6f ) // 离目标太近
				{
					_ChangeAIBehavior( false );
					m_bStay = false;
				}
				else if( distVec.magnitude > 2.0f )
				{
					targetPos = _pMainController.MainPC.transform.position;
					_MoveToTarget( false );
					m_bStay = false;
				}
				else
				{
					m_fStayTimer = 0;
				}
			}
		}
		else if( _pCurrentBehavior != null )
		{
			UpdateBehavior();
		}
		else if( _pCharAttr.IsFriend )
		{
			UpdateFollow();
		}
		else if( _pAIEntry != null && _pAIEntry.m_iPurpose == 1 ) // 逃跑
		{
			UpdateEscape();
		}
		else
		{
			UpdateEncircle();
		}
	}
	
	//---------------------------------
	void UpdateBehavior()
	{
		// Losing the target ends the behavior and starts the cooldown.
		if( _pTarget == null )
		{
			_StartCDTime();
			return;
		}

		if( !_bDoAction )
		{
			// 触发条件动作过程中 卡在这里 不可以向下执行
			if( _pCharAmimation.IsDoAction() )
				return;

			// Compares squared lengths, measured from the APControl point, so a range of 1.5
			// accepts a squared distance up to 2.25; the NPC's own position must also be free of
			// obstacles.
			if( _ComputerTargetDistance().sqrMagnitude <= _pCurrentBehavior.m_fAttackRangeParam*_pCurrentBehavior.m_fAttackRangeParam &&
				!_pPathFinder.CheckObstacle( transform.position ) )
			{
				_bDoAction = true; // 状态 -> 行动中
				_pNpcController.LookTarget( _pTarget.transform.position ); // 注视目标
				_pNpcController.DoStopMove(); // 停住
				
				if( _pCharAttr.IsFriend )
				{
					// A friend whose target is the main character takes no action here;
					// _ChangeAIBehavior already marks that case as acting.
					if (_pTarget != _pMainController.MainPC)
					{
						if ( _pCurrentBehavior.m_iSkillID == 0 )
							_DoNothing();
						else
							_pNpcController.DoAttack();
					}
				}
				else
				{
					// Skill id 0 plays an emote, 1 a normal attack, and n of 2 or more the skill
					// at index n-2, so id 5 uses skill 3.
					if (_pCurrentBehavior.m_iSkillID == 0)// 通常攻击
					{
						_pNpcController.DoEmo();
						// 防止动作还没获得执行权限的时候就把Atk状态给取消了
						if (_pCharAmimation && !_pCharAmimation.EmoState)
							_DoNothing();
					}
					else if (_pCurrentBehavior.m_iSkillID == 1)// 行动条件
						_pNpcController.DoAttack(); // 通常攻击
					else
					{
						_ShowMessage( CommonData.Instance.AVGTextTable.GetString( _pCurrentBehavior.m_iUIContentID ) );
						_pNpcController.DoSkill(_pCurrentBehavior.m_iSkillID - 2); // 特技攻击
					}
				}
			}
			else // 向目标走
			{
				// Out of range: walks toward the target with a random offset added to the search
				// goal.
				targetPos = _pTarget.transform.position;
				_MoveToTarget( true );
			}
		}
		else
		{
			// While the emote or attack animation state lasts the NPC keeps facing the target;
			// when it ends the cooldown starts.
			if( _pCurrentBehavior.m_iSkillID == 0 )
			{
				if( _pCharAmimation.EmoState )
					_pNpcController.LookTarget( _pTarget.transform.position );
				else
					_StartCDTime();
			}
			else
			{
				if( _pCharAmimation.AtkState )
					_pNpcController.LookTarget( _pTarget.transform.position );
				else
					_StartCDTime();
			}
		}
    }
	
	/// <summary>
	/// Applies a state's effect once when its condition first holds and reverses it when the
	/// condition stops holding; parameters are thousandths, so 1500 gives a factor of 1.5 and the
	/// reversal applies 1/1.5.
	/// </summary>
	void UpdateAIState()
	{
		foreach( AIState pAIState in _pAIStates )
		{
			if( pAIState.m_pAIStateEntry.CheckCondition( _ComputerHPRate(), false, _fAITime, ref pAIConditionTarget ) )
			{
				if( pAIState.m_bDoing ) continue;
				pAIState.m_bDoing = true;
				_ShowMessage( CommonData.Instance.AVGTextTable.GetString( pAIState.m_pAIStateEntry.m_iUIContentID ) );
				
				switch( pAIState.m_pAIStateEntry.m_iAttr )
				{
				case 0: // 攻击速度UP
					_pCharAmimation.UpdateAtkSpeedBuff( pAIState.m_pAIStateEntry.m_iParam*0.001f );
					break;
				case 1: // 移动速度UP
					_pCharAmimation.UpdateMoveSpeedBuff( pAIState.m_pAIStateEntry.m_iParam*0.001f );
					_pNpcController.UpdateMoveSpeedBuff( pAIState.m_pAIStateEntry.m_iParam*0.001f );
					break;
				case 2: // 攻击力up
					_pNpcController.UpdateAtkBuff( pAIState.m_pAIStateEntry.m_iParam*0.001f );
					break;
				case 3: // 气力UP
					_pNpcController.UpdateIntBuff( pAIState.m_pAIStateEntry.m_iParam*0.001f );
					break;
				// Swaps in the AI entry named by the parameter when it exists, then rebuilds both
				// behavior lists from whichever entry is current.
				case 4: // 行为模式UP
					if( CommonData.Instance.AITable.Data.ContainsKey( pAIState.m_pAIStateEntry.m_iParam ) )
					{
						_pAIEntry = CommonData.Instance.AITable.Data[ pAIState.m_pAIStateEntry.m_iParam ];
					}
					
					m_pAIBehave.Clear();
					m_pConditionAIBehavior.Clear();
					
					foreach( int behavior_id in _pAIEntry.m_vBehavior )
					{
						if (behavior_id <= 0)
							continue;
						if (!CommonData.Instance.AIBehaviorTable.Data.ContainsKey(behavior_id))
							continue;
						AIBehaviorEntry pEntry = CommonData.Instance.AIBehaviorTable.Data[behavior_id];
						if( !pEntry.IsEveryTime )
						{
							m_pAIBehave.Add(behavior_id);
						}
						else
						{
							m_pConditionAIBehavior.Add(behavior_id);
						}
					}
					break;
				case 5: // 召唤
					// Summons only when this NPC's own monster id is in MonsterTable.
					if( CommonData.Instance.MonsterTable.Data.ContainsKey( _pCharAttr._iMonserID ) )
					{
						_pMainController.SummonEnemy(pAIState.m_pAIStateEntry.m_iParam);
					}
					break;
				case 6: // 防御力up
					_pNpcController.UpdateDefBuff( pAIState.m_pAIStateEntry.m_iParam*0.001f );
					break;
				case 7: // 无敌
					_pNpcController.UpdateInvincible( pAIState.m_pAIStateEntry.m_iParam );
					break;
				case 8: // 不受物理攻击
					// The second parameter comes from index 1 of the entry's parameter array.
					_pNpcController.AddShield(Shield.Type.ImmunePhysics, pAIState.m_pAIStateEntry.m_iParam, pAIState.m_pAIStateEntry._iParam[1], pAIState.m_pAIStateEntry.m_iStateID);
					break;
				case 9: // 不受魔法攻击
					_pNpcController.AddShield(Shield.Type.ImmuneMagic, pAIState.m_pAIStateEntry.m_iParam, pAIState.m_pAIStateEntry._iParam[1], pAIState.m_pAIStateEntry.m_iStateID);
					break;
				case 10: // 不受物理及魔法攻击
					_pNpcController.AddShield(Shield.Type.ImmuneBoth, pAIState.m_pAIStateEntry.m_iParam, pAIState.m_pAIStateEntry._iParam[1], pAIState.m_pAIStateEntry.m_iStateID);
					break;
				}
				
                
                if (_pCharAttr.IsEnemy && pAIState.m_pAIStateEntry.m_bEffect)
                {
                    // For enemies the buff effect is instantiated once and kept for later
                    // triggers.
                    if (_pBuff == null)
                    {
                        GameObject pBuff = _pMainController.AssetModelObj.GetAsset("SFX/buff03") as GameObject;
                        if (pBuff)
                        {
                            _pBuff = Instantiate(pBuff) as GameObject;
							AttachBonePosition pAttachBonePosition = _pBuff.GetComponent<AttachBonePosition>();
							if( pAttachBonePosition )
							{
								pAttachBonePosition.Target = gameObject;
								pAttachBonePosition.Attach();
							}
							else
							{
								_pBuff.transform.position = transform.position;
								// Without an AttachBonePosition component the effect is placed at
								// the NPC and parented to the CharAnimation APControl.
								_pBuff.transform.parent = GetComponent<CharAnimation>().APControl;
							}
                            
                        }
                    }
                }
				
				// A triggered state without an effect hides the shared buff object.
				if (!pAIState.m_pAIStateEntry.m_bEffect && _pBuff != null)
                    _pBuff.SetActive(false);
            }
			else // 条件不满足
			{
				// Reversal runs only for states marked as applied.
				if( !pAIState.m_bDoing ) continue;
				pAIState.m_bDoing = false;
				switch( pAIState.m_pAIStateEntry.m_iAttr )
				{
				case 0: // 攻击速度UP
					_pCharAmimation.UpdateAtkSpeedBuff( 1.0f/(pAIState.m_pAIStateEntry.m_iParam*0.001f) );
					break;
				case 1: // 移动速度UP
					_pCharAmimation.UpdateMoveSpeedBuff( 1.0f/(pAIState.m_pAIStateEntry.m_iParam*0.001f) );
					_pNpcController.UpdateMoveSpeedBuff( 1.0f/(pAIState.m_pAIStateEntry.m_iParam*0.001f) );
					break;
				case 2: // 攻击力up
					_pNpcController.UpdateAtkBuff(  1.0f/(pAIState.m_pAIStateEntry.m_iParam*0.001f) );
					break;
				case 3: // 气力UP
					_pNpcController.UpdateIntBuff(  1.0f/(pAIState.m_pAIStateEntry.m_iParam*0.001f) );
					break;
				// These cases set the flag back to true, so summons and shields fire once and are
				// not repeated; cases 4 and 7 have no branch here, leave the flag cleared, and
				// fire again when their condition next holds.
				case 5: // 召唤
				case 8: // 不受物理攻击
				case 9: // 不受魔法攻击
				case 10: // 不受物理及魔法攻击
					pAIState.m_bDoing = true;
					break;
				case 6: // 防御力up
					_pNpcController.UpdateDefBuff(  1.0f/(pAIState.m_pAIStateEntry.m_iParam*0.001f) );
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Follows the main character beyond a distance of 1 and stops inside it; the cooldown still
	/// runs down so DoAttack can later choose a behavior.
	/// </summary>
	void UpdateFollow()
	{
		if( (_pMainController.MainPC.transform.position - transform.position).magnitude > 1.0f )
		{
			targetPos = _pMainController.MainPC.transform.position;
			_MoveToTarget( false );
		}
		else
		{
			_pNpcController.DoStopMove();
		}
		_fCDTime -= Time.deltaTime*_fSlowAnimation;
		
	}
	
	/// <summary>
	/// Either backs off to targetPos or stands facing the target; when the cooldown expires it runs
	/// one extra cooldown after _DoNothing, otherwise it chooses a behavior.
	/// </summary>
	void UpdateEncircle()
	{
		if( _bGoBack )
		{
			if( (targetPos - transform.position).sqrMagnitude < 0.2f )
				_bGoBack = false; // 退到指定位置就不退了 
			else
				_MoveToTarget( false );
		}
		else
		{
			_pNpcController.DoStopMove(); // 停住
			if( _pTarget != null )
			{
				_pNpcController.LookTarget( _pTarget.transform.position );
			}
		}
		
		_fCDTime -= Time.deltaTime*_fSlowAnimation;
		if( _fCDTime < 0 )
		{
			if( _bWait )
			{
				_bWait = false;
				_StartCDTime();
			}
			else
			{
				_ChangeAIBehavior( false );
			}
		}
	}
	
	/// <summary>
	/// Distance bands to the main character: under 0.3 with the cooldown expired chooses a
	/// behavior, under 1.5 flees, over 2 approaches, and between 1.5 and 2 stops.
	/// </summary>
	void UpdateEscape() // 逃跑
	{
		Vector3	distVec = _pMainController.MainPC.transform.position-transform.position;
		if( distVec.magnitude < 0.3f && _fCDTime< 0 ) // 离目标太近
		{
			_ChangeAIBehavior( false );
		}
		else if( distVec.magnitude < 1.5f ) // 离目标近
		{
			float fStep	=	0.0f;
			m_EscapeTimer +=	Time.deltaTime * _fSlowAnimation;
			// Probes 31 points 0.05 apart straight away from the main character; the first
			// obstacle found once m_EscapeTimer passes 0.2 keeps the previous point and pushes
			// pathFindTimer past its limit so the next move searches again.
			for( int i = 0; i <= 30; i++ )
			{
				Vector3 PrevTargetPos = targetPos;
				targetPos = -distVec.normalized * fStep + transform.position;
				if( _pPathFinder.CheckObstacle(targetPos) && m_EscapeTimer > 0.2f )
				{
					// 停止寻路
					m_EscapeTimer = 0.0f;
					targetPos = PrevTargetPos;
					pathFindTimer = pathFindTimerMax + 0.1f;
					break;
				}
				fStep +=	0.05f;
			}
			
			// The step is recorded before it is advanced, so a value of 0.2 or less means an
			// obstacle within the first five probes, leaving no room to flee straight back.
			if( fStep <= 0.2f )
			{
				if( !m_bStay )
				{
					bool bFound = false;
					// Tries ranges 0.3 to 1.0 and blends 0.25 to 0.75 between forward and right,
					// then forward and left, taking the first point free of obstacles.
					for( float fRange = 0.3f; fRange <= 1.0f && (!bFound);fRange += 0.1f )
					{
						for( float fLerp = 0.25f; fLerp <= 0.75f && (!bFound); fLerp += 0.05f )
						{
							Vector3 vDir = Vector3.Slerp( transform.forward, transform.right, fLerp ) * fRange + transform.position;
							if( !_pPathFinder.CheckObstacle( vDir ) )
							{
								targetPos	=	vDir;
								_MoveToTarget( false );
								bFound = true;
								break;
							}
							vDir = Vector3.Slerp( transform.forward, -transform.right, fLerp ) * fRange + transform.position;
							if( !_pPathFinder.CheckObstacle( vDir ) )
							{
								targetPos	=	vDir;
								_MoveToTarget( false );
								bFound = true;
								break;
							}
							
						}
						if( bFound )
							break;
					}
				}
				
				// After the side search the NPC stops and enters the stay mode with the path state
				// reset, so it moves only after a later search reports OK.
				_pNpcController.DoStopMove();
				m_pPathFindState	=	PathFindState.PathNotExist;
				m_bStay	=	true;
			}
			else
			{
				_MoveToTarget( false );
			}
		}
		else if( distVec.magnitude > 2.0f ) // 离目标过远
		{
			targetPos = _pMainController.MainPC.transform.position;
			_MoveToTarget( false );
		}
		else
		{
			_pNpcController.DoStopMove(); // 停住
		}
		_fCDTime -= Time.deltaTime*_fSlowAnimation;
	}

	//---------------------------------
	void _MoveToTarget( bool random )
	{
		pathFindTimer += Time.deltaTime*_fSlowAnimation;

		if( _pNpcController.Dead ) return;
		if( !_pNpcController.Move ) return;

		if( !bFindingPath )
		{
			// Periodic re-search once the timer reaches its limit and no search is pending; with
			// random set the goal is shifted by up to one unit.
			if( pathFindTimer >= pathFindTimerMax )
			{
				if( random )
					_FindPath( targetPos + Random.onUnitSphere*Random.Range(0.3f,1.0f)  ); // 重新寻路
				else
					_FindPath( targetPos  ); // 重新寻路
			}
		}
		
		Vector3 dist = Vector3.zero;
		if( pathFindTargetIndex > 0 && pathFindTargetIndex < pathFindMachine.m_ResList.Count )
		{
			dist = pathFindMachine.m_ResList[pathFindTargetIndex] - transform.position;
			dist.y = 0;
			// A waypoint counts as reached within 0.2 times the move speed, so a speed of 2 gives
			// 0.4.
			if( dist.magnitude < _pCharAttr._fMoveSpeed * 0.2f )
			{
				pathFindTargetIndex ++;
				// Past the last waypoint a new search starts unless one is pending.
				if( !bFindingPath && pathFindTargetIndex >= pathFindMachine.m_ResList.Count )
				{
					if( random )
						_FindPath( targetPos + Random.insideUnitSphere*Random.Range(0.3f,1.0f)  ); // 重新寻路
					else
						_FindPath( targetPos  ); // 重新寻路
				}
			}
		}
		else if( !bFindingPath && !isExpandTooMuch)
		{
			if( random )
				_FindPath( targetPos + Random.insideUnitSphere*Random.Range(0.3f,1.0f)  ); // 重新寻路
			else
				_FindPath( targetPos  ); // 重新寻路
		}
		
		dist.y = 0 ;
		// With no usable waypoint the direction stays zero and the NPC stops.
		if( dist != Vector3.zero )
		{
			_pNpcController.MoveDirection = dist.normalized;
			_pNpcController.DoMove();
		}
		else
		{
			_pNpcController.DoStopMove();
		}
	}
	
	//---------------------------------
	void _DoNothing()
	{
		_bWait = true;
		_fCDTime = _pCurrentBehavior.m_fCDTime;
		_pCurrentBehavior = null;
		_pNpcController.DoStopMove(); // 停住
	}
	
	/// <summary>
	/// Ends the current behavior with its cooldown, or 1 second without one, and for enemies
	/// decides whether to back off.
	/// </summary>
	void _StartCDTime()
	{
		_bDoAction = false;
		if( _pCurrentBehavior != null )
		{
			_fCDTime = _pCurrentBehavior.m_fCDTime;
		}
		else
		{
			_fCDTime = 1.0f;
		}
		
		_pNpcController.DoStopMove(); // 停住
		
		if( _pTarget == null )
		{
			_pTarget = _pMainController.MainPC;
		}
		
		// 是否退後 
		if ( _pCharAttr.IsEnemy && _pCurrentBehavior != null)
		{
			Vector3 dist = _pTarget.transform.position - transform.position;
			 
			// Backs off with m_iGoBackRate percent chance or when closer than 0.2; with the target
			// at the origin, the NPC at (1,0,0) and m_fGoBack 2, dist is (-1,0,0) and targetPos
			// becomes (2,0,0).
			if( _pCurrentBehavior.m_iGoBackRate >= (Random.value*100) || dist.magnitude < 0.2f )
			{
				// * 防止距離過近被弱氣死
				_bGoBack = true;
				targetPos = (dist * (-_pCurrentBehavior.m_fGoBack / dist.magnitude)) + _pTarget.transform.position;
			}
			else
			{
				// * 不退後
				_bGoBack = false;
				targetPos = this.gameObject.transform.position;
			}
		}
		
		// Cleared last because the steps above read it.
		_pCurrentBehavior = null;
	}
	
	//------------------------------------------
	void _InitPathFindMachine()
	{
		GameObject pPathFinderGameObject = GameObject.FindGameObjectWithTag("PathFinder");
		if( pPathFinderGameObject == null ) return;
		
		PathFinder pPathFinder = pPathFinderGameObject.GetComponent<PathFinder>();
		if( pPathFinder == null ) return;
		pPathFinder.InitPathFindMachine( pathFindMachine );
	}
	
	CameraLineMaker _GetCameraLineMaker()
	{
		if( cameraLineMaker == null )
		{
			GameObject pMainCameraObj = GameObject.FindGameObjectWithTag("MainCamera");
			if( pMainCameraObj == null ) return null;
			cameraLineMaker = pMainCameraObj.GetComponent<CameraLineMaker>();
		}
		return cameraLineMaker;
	}
	
	void _FindPath( Vector3 target_pos )   
	{
		pathFindMachine.m_Finder.IsExpandTooMuch = false;
		bFindingPath = true;
		target_pos.y = 0;
		CPathFindTask pTask	=	new CPathFindTask();
		pTask.st	=	transform.position;
		pTask.ed	=	target_pos;
		pTask.m_pMachine	=	pathFindMachine;
		
		pTask.OnPathFindState	=	_OnPathFindFinished;
		_pPathFinder.AddFindPathTask( pTask ); 
	}
	
	/// <summary>
	/// Success starts steering at waypoint 1; any other result clears the waypoint, and
	/// ExpandTooMuch also blocks immediate retries; the timer restarts in every case.
	/// </summary>
	void _OnPathFindFinished( PathFindState state, Vector3 target_pos ) {
		bFindingPath = false;
		if( state == PathFindState.OK )
		{
			isExpandTooMuch = false;
			pathFindTargetIndex = 1;
			if( ( target_pos - transform.position).magnitude > 4.0f )
			{
				pathFindTimerMax = 2.0f;
			}
			else
			{
				pathFindTimerMax = 2.0f;
			}
		}
		else
		{
			if( state == PathFindState.ExpandTooMuch )
			{
				isExpandTooMuch = true;
				pathFindTimerMax = 2.0f;
			}
			pathFindTargetIndex = -1;
		}
		pathFindTimer = 0;
		
		m_pPathFindState	=	state;
	}
	
	
	//---------------------------------
	void _ChangeAIBehavior( bool is_first )
	{
		_pCurrentBehavior = null;
		foreach( int behavior_id in m_pAIBehave )
		{
			if (!CommonData.Instance.AIBehaviorTable.Data.ContainsKey(behavior_id))
				continue;
			AIBehaviorEntry pEntry = CommonData.Instance.AIBehaviorTable.Data[behavior_id];
			if( pEntry.CheckCondition( _ComputerHPRate(), is_first, _fAITime, ref pAIConditionTarget ) )
			{
				_pCurrentBehavior = pEntry;
				break;
			}
		}
		
		if( _pCurrentBehavior != null )
		{
			LockTarget();
			_fCDTime = 2.0f;
			_fAtkRange = _pCurrentBehavior.m_fAttackRangeParam;
			// A friend that found no enemy keeps the main character as target and is marked
			// acting, so UpdateBehavior only faces it.
			if( _pCharAttr.IsFriend && _pTarget == _pMainController.MainPC ) // 保镖动作 
				_bDoAction = true;
			else
				_bDoAction = false;
		}
		else
		{
			_fCDTime = 2.0f;
			_bWait = false;
			_fAtkRange = 2.0f; // 环绕范围
			_bDoAction = false;
		}
		
	}

	//---------------------------------
	int _ComputerHPRate()
	{
		return (int)( (float)_pCharAttr.HP / (float)_pCharAttr.MaxHP * 100.0f );
	}

	//---------------------------------
	Vector3 _ComputerTargetDistance()
	{
		Vector3 dist	=	Vector3.zero;
		if( _pTarget )
		{
			Vector3 pos = transform.position;
			if( transformAP )
			{
				pos = transformAP.position;
			}
			dist = _pTarget.transform.position - pos; // 到目标的距离
		}
		return dist;
	}

	//---------------------------------
	void LockTarget()
	{
		_pTarget = null;
		
		if( _pCharAttr.IsFriend ) // 锁定怪物
		{
			GameObject[] enemys = GameObject.FindGameObjectsWithTag("enemy");
			float dist = 0;
			Vector3 pc_pos = _pMainController.MainPC.transform.position;
			foreach( GameObject enemy in enemys )
			{
				if( _pTarget == null )
				{
					_pTarget = enemy;
					dist = (enemy.transform.position - pc_pos).sqrMagnitude;
				}
				else if( (enemy.transform.position - pc_pos).sqrMagnitude < dist )
				{
					_pTarget = enemy;
					dist = (enemy.transform.position - pc_pos).sqrMagnitude;
				}
			}
			if( _pTarget == null ) _pTarget = _pMainController.MainPC;
		}
		else if( _pMainController != null && _pMainController.IsAttackMissionTargets && _pMainController.MissionTargets.Count > 0 ) // 对象锁定
		{
			// The int overload of Random.Range excludes its upper bound, so every index is valid.
			_pTarget = _pMainController.MissionTargets[Random.Range(0, _pMainController.MissionTargets.Count)];
		}
		else if( _pMainController.FriendPC )
		{
			// A percent chance of locking the main character; a friend character with 0 HP falls
			// back to the main character.
			if( Random.Range(0f,100f) < _pMainController._fEnemyAILockMainPCRate )
			{
				_pTarget = _pMainController.MainPC;
			}
			else
			{
				_pTarget = _pMainController.FriendPC;
				if( _pTarget.GetComponent<CharacterAttribute>().HP == 0 )
				{
					_pTarget = _pMainController.MainPC;
				}
			}
		}
		else
		{
			_pTarget = _pMainController.MainPC;
		}
	}
	
	//---------------------------------
	void OnHitReact( int iReactType )
	{
		if( _pNpcController == null || _pNpcController.IsPC )
			return;
		
		CancelInvoke("_Dodge");
		
		if( _pAIEntry != null )
		{
			if( iReactType == 0 )
			{
				if( Random.Range( 0, 100 ) < _fHitDodgeRate ) _bHitReact = true;
			}
			else if( iReactType == 1 )
			{
				if( Random.Range( 0, 100 ) < _fFallDodgeRate ) _bHitReact = true;
			}
		}

		if( _bHitReact )
		{
			if( iReactType == 1 )
			{
				Invoke( "_Dodge", 0.5f );
			}
			else if( iReactType == 0 )
			{
				Invoke( "_Dodge", 0.2f );	
			}
		}
	}
	
	void _Dodge()
	{
		_bHitReact = true;
		Vector3 v = Random.insideUnitSphere + transform.position;
		v.y = 0;
		_pNpcController.LookTarget( v );
		SendMessage( "DoDodge", SendMessageOptions.DontRequireReceiver );
	}
	
	void _ShowMessage( string sMsg )
	{
		if( !string.IsNullOrEmpty(sMsg) )
		{
			if( pMissionInfo == null )
			{
				GameObject pHUDMissionInfoObj = GameObject.Find("HUD_MissionInfo");
				if( pHUDMissionInfoObj != null )
				{
					pMissionInfo = pHUDMissionInfoObj.GetComponent<HUDMissionInfo>();
				}
			}
			
			if( pMissionInfo != null )
			{
				pMissionInfo.ShowMission( sMsg, 2.5f );
			}
		}
	}
	//---------------------------------
	void OnApplyDamage( int damage )
	{
		m_iAdditiveDamage += damage;
	}
	
	void OnApplyCure( int cure_point )
	{
		m_iAdditiveDamage -= cure_point;
		if( m_iAdditiveDamage < 0 )
		{
			m_iAdditiveDamage = 0;
		}
	}
	
	void _DoAction()
	{
		if( _pCurrentBehavior != null )
		{
			_bDoAction = true; // 状态 -> 行动中
			_pNpcController.LookTarget( _pTarget.transform.position ); // 注视目标
			_pNpcController.DoStopMove(); // 停住
			
			if( _pCharAttr.IsFriend )
			{
				if (_pTarget != _pMainController.MainPC)
				{
					if ( _pCurrentBehavior.m_iSkillID == 0 )
						_DoNothing();
					else
						_pNpcController.DoAttack();
				}
			}
			else
			{
				if (_pCurrentBehavior.m_iSkillID == 0)// 通常攻击
				{
					_pNpcController.DoEmo();
					// 防止动作还没获得执行权限的时候就把Atk状态给取消了
					if (_pCharAmimation && !_pCharAmimation.EmoState)
						_DoNothing();
				}
				else if (_pCurrentBehavior.m_iSkillID != 1)
				{
					_ShowMessage( CommonData.Instance.AVGTextTable.GetString( _pCurrentBehavior.m_iUIContentID ) );
					_pNpcController.DoSkill( _pCurrentBehavior.m_iSkillID - 2 ); // 特技攻击
				}
			}
		}
	}
	
	void _UpdateEveryTimeConditionBehavior()
	{
		foreach( int behavior_id in m_pConditionAIBehavior )
		{
			if (!CommonData.Instance.AIBehaviorTable.Data.ContainsKey(behavior_id))
				continue;
			AIBehaviorEntry pEntry = CommonData.Instance.AIBehaviorTable.Data[behavior_id];
			bool bAction = false;
			if( pEntry.CheckEveryTimeCondition(ref m_iAdditiveDamage, _pCharAttr.MaxHP, ref m_EveryTimeAITimer, ref bAction ) )
			{
				_pCurrentBehavior = pEntry;
				
				if( _pCurrentBehavior != null )
				{
					LockTarget();
					_fCDTime = _pCurrentBehavior.m_fCDTime;
					_fAtkRange = _pCurrentBehavior.m_fAttackRangeParam;
					if( _pCharAttr.IsFriend && _pTarget == _pMainController.MainPC ) // 保镖动作 
						_bDoAction = true;
					else
						_bDoAction = false;
					
					if( bAction ) _DoAction();
				}
				else
				{
					_fCDTime = 2.0f;
					_bWait = false;
					_fAtkRange = 2.0f; // 环绕范围
					_bDoAction = false;
				}
				
				break;
			}
		}
		
	}
	
	public void SetUpAICondition( NPCAI source ) 
	{
		if( source!= null )
		{
			CharacterAttribute pCharacterAttribute = source.GetComponent<CharacterAttribute>();
			if( pCharacterAttribute != null )
			{
				foreach( AIState pState in _pAIStates ) 
				{
					if( pState != null && pState.m_pAIStateEntry != null && pState.m_pAIStateEntry.m_iTargetMonsterID == pCharacterAttribute._iMonserID && !pAIConditionTarget.Contains(source.gameObject) ) 
					{
						pAIConditionTarget.Add(source.gameObject);
					}
				}
			}
		}
	}
	
	public void ReleaseAITarget( NPCAI source )
	{
		if( pAIConditionTarget.Contains( source.gameObject ) )
		{
			pAIConditionTarget.Remove( source.gameObject );
		}
	}
	void _BroadCastSelfWhenDestory()
	{
		GameObject[] pEnemies	=	GameObject.FindGameObjectsWithTag("enemy");
		if( pEnemies != null )
		{
			foreach( GameObject pEnemyGameObject in pEnemies )
			{
				if( pEnemyGameObject != null )
				{
					NPCAI pEnmeyNPCAI = pEnemyGameObject.GetComponent<NPCAI>();
					if( pEnmeyNPCAI != null )
					{
						pEnmeyNPCAI.ReleaseAITarget( this );
					}
				}
			}
		}
	}
	void _SetUpAI()
	{
		GameObject[] pEnemies	=	GameObject.FindGameObjectsWithTag("enemy");
		if( pEnemies != null )
		{
			foreach( GameObject pEnemyGameObject in pEnemies )
			{
				if( pEnemyGameObject != null )
				{
					CharacterAttribute pCharacterAttribute = pEnemyGameObject.GetComponent<CharacterAttribute>();
					if( pCharacterAttribute != null && _pMainController != null && !_pMainController.IsZako( pCharacterAttribute._iMonserID ) )
					{
						foreach( AIState pState in _pAIStates ) 
						{
							if( pState != null && pState.m_pAIStateEntry != null && pState.m_pAIStateEntry.m_iTargetMonsterID == pCharacterAttribute._iMonserID && !pAIConditionTarget.Contains(pEnemyGameObject) ) 
							{
								pAIConditionTarget.Add(pEnemyGameObject);
							}
						}
						NPCAI pEnmeyNPCAI = pEnemyGameObject.GetComponent<NPCAI>();
						if( pEnmeyNPCAI != null )
						{
							pEnmeyNPCAI.SetUpAICondition( this );
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Collects the ids of shield states (attributes 8 to 10) currently marked applied, boxed as
	/// objects.
	/// </summary>
	public List<object> GetDoneShild() {
		List<object> returned = new List<object>();
		for( int i=0; i<_pAIStates.Count; ++i )
		{
			if( _pAIStates[i].m_pAIStateEntry.m_iAttr != 8 && _pAIStates[i].m_pAIStateEntry.m_iAttr != 9 && _pAIStates[i].m_pAIStateEntry.m_iAttr != 10 )
				continue;
			if( !_pAIStates[i].m_bDoing )
				continue;
			returned.Add( (object)_pAIStates[i].m_pAIStateEntry.m_iStateID );
		}
		return returned;
	}
	
	/// <summary>
	/// Marks the listed shield states as applied without adding shields, so UpdateAIState does not
	/// apply them again; Convert.ToInt32 accepts any boxed numeric type.
	/// </summary>
	public void SetDoneShild( List<object> doneShield ) {
		List<int> doneShield2 = new List<int>();
		for( int i=0; i<doneShield.Count; ++i )
			doneShield2.Add( System.Convert.ToInt32(doneShield[i]) );
		
		for( int i=0; i<_pAIStates.Count; ++i )
		{
			if( _pAIStates[i].m_pAIStateEntry.m_iAttr != 8 && _pAIStates[i].m_pAIStateEntry.m_iAttr != 9 && _pAIStates[i].m_pAIStateEntry.m_iAttr != 10 )
				continue;
			if( !doneShield2.Contains( _pAIStates[i].m_pAIStateEntry.m_iStateID ) )
				continue;
			_pAIStates[i].m_bDoing = true;
		}
	}
	
	/// <summary>
	/// Returns the first state with the given id, or null when none matches.
	/// </summary>
	public AIState GetAIState(int stateId) {
		for(int i=0; i<_pAIStates.Count; ++i)
		{
			if( _pAIStates[i].m_pAIStateEntry.m_iStateID == stateId )
			{
				return _pAIStates[i];
			}
		}
		return null;
	}
	
	public bool IsShield( AIState aistate ) {
		if( aistate == null ) {
			return false;
		}
		
		if( aistate.m_pAIStateEntry.m_iAttr != 8 && aistate.m_pAIStateEntry.m_iAttr != 9 && aistate.m_pAIStateEntry.m_iAttr != 10 ) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Adds the shield described by a state to the given controller; other attributes are ignored.
	/// </summary>
	public void AddShield( NPCController ctrl, AIState aistate ) {
		switch( aistate.m_pAIStateEntry.m_iAttr )
		{
		case 8: // 不受物理攻击
			ctrl.AddShield(Shield.Type.ImmunePhysics, aistate.m_pAIStateEntry.m_iParam, aistate.m_pAIStateEntry._iParam[1], aistate.m_pAIStateEntry.m_iStateID);
			break;
		case 9: // 不受魔法攻击
			ctrl.AddShield(Shield.Type.ImmuneMagic, aistate.m_pAIStateEntry.m_iParam, aistate.m_pAIStateEntry._iParam[1], aistate.m_pAIStateEntry.m_iStateID);
			break;
		case 10: // 不受物理及魔法攻击
			ctrl.AddShield(Shield.Type.ImmuneBoth, aistate.m_pAIStateEntry.m_iParam, aistate.m_pAIStateEntry._iParam[1], aistate.m_pAIStateEntry.m_iStateID);
			break;
		}
	}
}
