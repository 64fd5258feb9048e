/*
 * Collects conditional skill effects from a team's cards and applies them to one character's
 * attributes as battle events arrive. Init files every relevant skill level info under its first
 * condition code in a dictionary. Event methods such as OnDamage, OnCure, OnCombo and On50Combo
 * look up the matching list and apply or undo its effects. _CaculateCharacterAttr is the central
 * recompute: it resets the shared calculateAttr accumulator, rebuilds base attributes, reapplies
 * unconditional, scene and HP-threshold effects, merges the result and rescales HP to keep its
 * percentage. Timed guts units live in _pInfSkills and are advanced each frame by Update.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class Influence : MonoBehaviour
{
    #region 数据
    /// <summary>
    /// Team card group built from the battle data; it only seeds calculateAttr.
    /// </summary>
    Game.Card[] group;
    /// <summary>
    /// Accumulator that is reset on every recompute, filled through AddSkill by
    /// _AttributeInfluence, then merged into the attributes by CharacterMaker._CalculateAttr.
    /// </summary>
    CalculateAttr calculateAttr;

    /// <summary>
    /// Attribute object of the controlled character; HP, SP, MaxSP and resistance counters are
    /// written into it in place.
    /// </summary>
    CharacterAttribute _pCharacterAttribute;
    BattleInputData _pBattleData;
    /// <summary>
    /// Card index that is passed through unchanged to CharacterMaker._CalculateAttr.
    /// </summary>
    int _iCardIndex;

    /// <summary>
    /// Maps a condition code (a skill's m_Codition[0]) to every skill filed under it, in
    /// registration order. It is filled only in Init, and a skill registered twice is applied
    /// twice.
    /// </summary>
    Dictionary<int, List<SkillData>> _pInfluences = new Dictionary<int, List<SkillData>>();
    /// <summary>
    /// Timed units created by guts effects; Update advances them and drops each one once it reports
    /// completion.
    /// </summary>
    List<InfluenceSkillUnit> _pInfSkills = new List<InfluenceSkillUnit>();

    /// <summary>
    /// Speed multiplier for unit timers; 1 is normal speed and only SlowAnimation changes it.
    /// </summary>
    float _fSlowAnimation = 1.0f;
    #endregion

    #region 初始化
    /// <summary>
    /// Must run before any event method, since they all use _pCharacterAttribute, _pBattleData and
    /// calculateAttr set here. It registers skill 0 of character slots 0 and 3, both skill levels
    /// of equipment slots 0 to 3, and the type-4 reikis of every character and equipment card.
    /// </summary>
    public void Init(CharacterAttribute pc_attr, BattleInputData battle_data, int card_index)
    {
        group = CharacterMaker.GetGroup(battle_data);
        calculateAttr = CalculateAttr.Create(group);

        _pCharacterAttribute = pc_attr;
        _pBattleData = battle_data;
        _iCardIndex = card_index;

        // Slot 0 is read without a null check, unlike slot 3 below.
        _AddInfluence(battle_data.Characters[0].GetSkillLevelInfo(0), battle_data.Characters[0]);
        if (battle_data.Characters[3] != null)
            _AddInfluence(battle_data.Characters[3].GetSkillLevelInfo(0), battle_data.Characters[3]);
        // Exactly four equipment slots are scanned here, so Equipments must hold at least four
        // entries.
        for(int i = 0; i != 4; ++i)
        {
            if (battle_data.Equipments[i] != null)
            {
                _AddInfluence(battle_data.Equipments[i].GetSkillLevelInfo(0), battle_data.Equipments[i]);
                _AddInfluence(battle_data.Equipments[i].GetSkillLevelInfo(1), battle_data.Equipments[i]);
            }
        }
        // Null cards in either array are skipped inside _AddReikis.
        for(int i = 0; i < battle_data.Characters.Length; ++i)
        {
            _AddReikis(battle_data.Characters[i]);
        }
        for (int i = 0; i < battle_data.Equipments.Length; ++i)
        {
            _AddReikis(battle_data.Equipments[i]);
        }

        _CaculateCharacterAttr();
        // HP is filled after the recompute, so it equals the final MaxHP that includes every
        // applied effect.
        _pCharacterAttribute.HP = _pCharacterAttribute.MaxHP;
    }
    /// <summary>
    /// Files one skill with its source card under its first condition code, creating the list on
    /// first use; a null info is ignored.
    /// </summary>
    void _AddInfluence(SkillLvInfo skill_info, Card skillCard)
    {
        if (skill_info != null)
        {
            int codition_id = skill_info.m_Codition[0];
            if (!_pInfluences.ContainsKey(codition_id))
                _pInfluences.Add(codition_id, new List<SkillData>());
            _pInfluences[codition_id].Add(new SkillData(skill_info, skillCard));
        }
    }
    /// <summary>
    /// Registers only reikis whose skill info has m_Type 4; a null card, null reiki or null info is
    /// skipped.
    /// </summary>
    void _AddReikis(Card card)
    {
        if (card == null)
            return;
        Reiki[] reiki_array = card.ReikiList;
        for (int i = 0; i < reiki_array.Length; i++)
        {
            Reiki reiki = reiki_array[i];
            if (reiki == null)
                continue;
            SkillLvInfo skill_info = reiki.m_skillLvInfo;
            if (skill_info == null)
                continue;
            if (skill_info.m_Type != 4)
                continue;
            _AddInfluence(skill_info, card);
        }
    }
    #endregion

    #region Update
    /// <summary>
    /// Stores the multiplier that every unit receives on the following Updates; for example 0.5
    /// makes unit timers run at half speed.
    /// </summary>
    void SlowAnimation(float speed)
    {
        _fSlowAnimation = speed;
    }
    /// <summary>
    /// Walks the units by index and removes finished ones in place; the --i makes the loop revisit
    /// the index that the next unit slid into, so no unit is skipped.
    /// </summary>
    void Update()
    {
        if(_pInfSkills.Count > 0)
        {
            for(int i = 0; i != _pInfSkills.Count; ++i)
            {
                _pInfSkills[i].Update(_fSlowAnimation);
                if(_pInfSkills[i].IsCompleted())
                {
                    // References are cleared before the unit leaves the list.
                    _pInfSkills[i].Remove();
                    _pInfSkills.RemoveAt(i);
                    --i;
                }
            }
        }
    }
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion

    #region 公开消息 业务
    // 角色血量改变
    public void OnDamage(int damage)
    {
        // Compares the current HP ratio with the ratio of HP + damage. A threshold block fires
        // only when the HP + damage ratio is at or above the threshold and the current ratio is
        // below it. Example: MaxHP 1000, HP 550, damage 100 gives 0.55 and 0.65, so only the 60%
        // block runs.
        float hp_percent = (float)_pCharacterAttribute.HP / (float)_pCharacterAttribute.MaxHP;
        float damage_percent = (float)(_pCharacterAttribute.HP + damage) / (float)_pCharacterAttribute.MaxHP;
        if (_pCharacterAttribute.HP + damage >= _pCharacterAttribute.MaxHP)
        {
            // This check ignores the current ratio and needs only HP + damage to reach MaxHP.
            _RemoveInfluence(CoditionType.HP100PCOver);
        }
        if (damage_percent >= 0.8f && hp_percent < 0.8f)
        {
            // Undoing an effect only affects resistance functions; attribute effects are cleared
            // by the recompute at the end instead.
            _RemoveInfluence(CoditionType.HP80PCOver);
        }
        if (damage_percent >= 0.6f && hp_percent < 0.6f)
        {
            _RemoveInfluence(CoditionType.HP60PCOver);
        }
        if (damage_percent >= 0.25f && hp_percent < 0.25f)
        {
            // Unlike the blocks above, the 25% block applies its effects rather than undoing them.
            _ApplyInfluence(CoditionType.HP25PCBelow);
        }
        // Death handling runs before the recompute, so an HP of 1 set by guts is what gets
        // rescaled.
        if(_pCharacterAttribute.HP == 0)
        {
            _OnPCDead();
        }
        _CaculateCharacterAttr();
    }
    //攻击敌人时附加伤害
    public void OnAtkDamage(int atk_damage)
    {
        // Only function id 5 (life steal) is handled for this condition; other functions filed
        // under it do nothing here.
        int type = (int)CoditionType.AtkDamage;
        if (_pInfluences.ContainsKey(type))
        {
            foreach (SkillData skill_data in _pInfluences[type])
            {
                SkillLvInfo skill_info = skill_data.skillInfo;
                foreach (SkillLvInfo.Function skill in skill_info.m_Function)
                {
                    if (skill.id == 5)
                    {
                        _SuckBlood(skill, skill_info.m_Target, atk_damage);
                    }
                }
            }
        }
    }
    //回血
    public void OnCure(int add_hp)
    {
        // Callers such as _CureInfluence and _SuckBlood have already written the new HP, so this
        // ratio reflects the healed value.
        float hp_percent = (float)_pCharacterAttribute.HP / (float)_pCharacterAttribute.MaxHP;
        float add_percent = (float)(_pCharacterAttribute.HP - add_hp) / (float)_pCharacterAttribute.MaxHP;
        // At 70% HP or more, guts units are dropped from every player's Influence, not only this
        // one. Remove() is not called on them. Nothing is dropped if no controller object was
        // found.
        GameObject control_obj = GameObject.FindGameObjectWithTag("main_control");
        // The controller is looked up by its tag on every call.
        ABFMainController control = control_obj ? control_obj.GetComponent<ABFMainController>() : null;
        if (hp_percent >= 0.7f && control != null)
        {
            control.ProcessPlayer((GameObject player) =>
            {
                // Reaching into another instance's private list is allowed because it is the same
                // class; each player object must carry an Influence component.
                List<InfluenceSkillUnit> skill_units = player.GetComponent<Influence>()._pInfSkills;
                for(int i = 0; i < skill_units.Count; i++)
                {
                    if(skill_units[i].IsGuts())
                    {
                        skill_units.RemoveAt(i);
                        --i;
                    }
                }
            });
        }
        // Guts clearing above runs even for a zero change; only the recompute is skipped.
        if (add_hp == 0)
            return;
        // A negative change is handed to OnDamage, which also recomputes; a positive change only
        // recomputes.
        if (add_hp < 0)
            OnDamage(add_hp);
        else
            _CaculateCharacterAttr();
    }
    //复活
    public void OnRevive()
    {
        // Only a recompute runs, so the HP ratio at revive time is carried onto the new MaxHP.
        _CaculateCharacterAttr();
    }
    //连击50次
    public void On50Combo()
    {
        // Condition 30 effects fire once per call, then the recompute rescales HP to the new
        // MaxHP.
        _ApplyInfluence(CoditionType.Combo50);
        _CaculateCharacterAttr();
    }
    //主角变换
    public void OnChangePC()
    {
        // Condition 50 effects fire once per switch, followed by a full recompute.
        _ApplyInfluence(CoditionType.ChangePC);
        _CaculateCharacterAttr();
    }
    /// <summary>
    /// Does nothing while the controller reports loading as incomplete. If this character owns a
    /// guts unit, the first one found decides: while its timer has not passed its duration HP
    /// becomes 1, and either way no new Guts condition fires.
    /// </summary>
    void _OnPCDead()
    {
        GameObject control_obj = GameObject.FindGameObjectWithTag("main_control");
        ABFMainController control = null;
        if (control_obj)
        {
            control = control_obj.GetComponent<ABFMainController>();
            if (control != null && !control.IsLoadGameCompleted)
            {
                return;
            }
        }
        foreach (InfluenceSkillUnit unit in _pInfSkills)
        {
            if(unit.IsGuts())
            {
                if(unit.OnGutsState())
                {
                    // Restoring HP to 1 keeps the character alive; OnDamage then rescales this
                    // value in its recompute.
                    _pCharacterAttribute.HP = 1;
                }
                return;
            }
        }
        // The Guts condition fires on every player, not only the dead one. Nothing fires if no
        // controller object was found.
        if (control == null)
            return;
        // Each player's _GutsInfluence adds a unit and sets HP to 1 only if its target code
        // matches that player.
        control.ProcessPlayer((GameObject player) =>
        {
            player.GetComponent<Influence>()._ApplyInfluence(CoditionType.Guts);
        });
    }
    #endregion

    #region 更新属性
    /// <summary>
    /// Threshold flags are taken from HP before anything changes MaxHP. The order is: reset the
    /// accumulator, rebuild base attributes, add scene effects, AllPass effects, threshold effects
    /// and the custom ratio, merge, rescale HP, then recompute SP.
    /// </summary>
    void _CaculateCharacterAttr()
    {
        bool[] percent_flag = new bool[4];
        // 先判断数值范围
        float hp_percent = (float)_pCharacterAttribute.HP / (float)_pCharacterAttribute.MaxHP;
        if (_pCharacterAttribute.HP >= _pCharacterAttribute.MaxHP)
            percent_flag[0] = true;
        // Thresholds stack: at 85% both the 80% and 60% effects apply, and at full HP all three
        // over-thresholds apply.
        if (hp_percent >= 0.8f)
            percent_flag[1] = true;
        if (hp_percent >= 0.6f)
            percent_flag[2] = true;
        // The low threshold is inclusive here (<= 0.25), while OnDamage tests its crossing with >=
        // 0.25.
        if (hp_percent <= 0.25f)
            percent_flag[3] = true;

        // 血量影响角色外的属性改变
        calculateAttr.Reset();
        //激活其他影响
        CharacterMaker.ComputerPCAttribute(_pCharacterAttribute, _pBattleData);
        //检查场景任务
        _CheckSceneCondition();
        //所有条件都满足累加一遍
        _ApplyInfluence(CoditionType.AllPass);
        for (int i = 0; i != 4; ++i)
        {
            if (!percent_flag[i])
                continue;
            // HP状态影响
            if (i == 0)
            {
                _ApplyInfluence(CoditionType.HP100PCOver);
            }
            else if (i == 1)
            {
                _ApplyInfluence(CoditionType.HP80PCOver);
            }
            else if (i == 2)
            {
                _ApplyInfluence(CoditionType.HP60PCOver);
            }
            else if (i == 3)
            {
                _ApplyInfluence(CoditionType.HP25PCBelow);
            }
        }
        // The raw ratio is passed so each HPBelow skill can compare against its own per-mille
        // limit.
        _ApplyInfluence(CoditionType.HPBelow, hp_percent);

        // 再将更改过的属性设置进来
        CharacterMaker._CalculateAttr(_pCharacterAttribute, calculateAttr, _pBattleData, _iCardIndex);
        // 重新计算HP
        // 为0的直接设置,否则会因为乘法运算导致是0
        if (hp_percent == 0.0f)
            _pCharacterAttribute.HP = 0;
        // 换算结果为0的保留原血量
        else if ((int)(hp_percent * _pCharacterAttribute.MaxHP) == 0)
            _pCharacterAttribute.HP = Mathf.Clamp(_pCharacterAttribute.HP, 0, _pCharacterAttribute.MaxHP);
        else
            _pCharacterAttribute.HP = (int)(hp_percent * _pCharacterAttribute.MaxHP);

        // 计算SP
        _pCharacterAttribute.MaxSP = Mathf.Clamp((_pCharacterAttribute.TotalSP + 1000) / 1000, 1, 6) * 100;
        // MaxSP = clamp((TotalSP + 1000) / 1000, 1, 6) * 100, between 100 and 600; for example
        // TotalSP 2000 gives 3000 / 1000 = 3, so 300. SP is then clamped into the new range.
        _pCharacterAttribute.SP = Mathf.Clamp(_pCharacterAttribute.SP, 0, _pCharacterAttribute.MaxSP);        
    }
    #endregion


    #region 公开消息 攻击
    //攻击技能附加影响(攻击敌人)
    public void OnAttackAdditionDmg(GameObject pTargetObj)
    {
        // The target object is forwarded so that function id 10 can deal extra damage to it.
        _ApplyInfluence(CoditionType.AtkEnemy, pTargetObj);
    }
    #endregion

    #region 公开信息 连击
    //连击
    public void OnCombo(int combo)
    {
        // Fires each Combo skill whose m_Codition[1] divides the combo count; for example a value
        // of 10 fires at combo 30 but not at 35.
        if (_pInfluences.ContainsKey((int)CoditionType.Combo))
        {
            List<SkillData> skill_datas = _pInfluences[(int)CoditionType.Combo];
            foreach(SkillData skill_data in skill_datas)
            {
                if(skill_data.skillInfo.m_Codition[0] == (int)CoditionType.Combo &&
                    combo % skill_data.skillInfo.m_Codition[1] == 0)
                {
                    _ApplyInfluence(skill_data.skillInfo, skill_data.skillCard,
                        CoditionType.Combo, null);
                }
            }
        }
    }
    #endregion

    #region 场景状态 cj
    /// <summary>
    /// Runs inside every recompute, so scene effects are rebuilt after each Reset. Each of the
    /// three categories applies a skill only when its m_Codition[1] equals the controller's current
    /// value. Without a controller no scene effects apply.
    /// </summary>
    void _CheckSceneCondition()
    {
        GameObject control_obj = GameObject.FindGameObjectWithTag("main_control");
        if (control_obj)
        {
            ABFMainController control = control_obj.GetComponent<ABFMainController>();
            if (control != null)
            {
                // 晴天，雨天，雪天
                if (_pInfluences.ContainsKey((int)CoditionType.SceneDayTime))
                {
                    List<SkillData> skill_datas = _pInfluences[(int)CoditionType.SceneDayTime];
                    foreach (SkillData skill_data in skill_datas)
                    {
                        if(skill_data.skillInfo.m_Codition[1] == control.SceneDayTime)
                        {
                            _ApplyInfluence(skill_data.skillInfo, skill_data.skillCard,
                                CoditionType.SceneDayTime, null);
                        }
                    }
                }
                // 水岸，室内，野外，集镇
                if (_pInfluences.ContainsKey((int)CoditionType.SceneCondition))
                {
                    List<SkillData> skill_datas = _pInfluences[(int)CoditionType.SceneCondition];
                    foreach (SkillData skill_data in skill_datas)
                    {
                        if (skill_data.skillInfo.m_Codition[1] == control.SceneCondition)
                        {
                            _ApplyInfluence(skill_data.skillInfo, skill_data.skillCard,
                                CoditionType.SceneCondition, null);
                        }
                    }
                }
                // 陆地，平原，深山，河岸，水上
                if (_pInfluences.ContainsKey((int)CoditionType.SceneLocation))
                {
                    List<SkillData> skill_datas = _pInfluences[(int)CoditionType.SceneLocation];
                    foreach (SkillData skill_data in skill_datas)
                    {
                        if (skill_data.skillInfo.m_Codition[1] == control.SceneLocation)
                        {
                            _ApplyInfluence(skill_data.skillInfo, skill_data.skillCard,
                                CoditionType.SceneLocation, null);
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region 应用影响
    /// <summary>
    /// Applies every skill filed under the condition, with no target object.
    /// </summary>
    void _ApplyInfluence(CoditionType type)
    {
        int condition_id = (int)type;
        if (_pInfluences.ContainsKey(condition_id))
        {
            List<SkillData> skill_datas = _pInfluences[condition_id];
            foreach (SkillData skill_data in skill_datas)
            {
                _ApplyInfluence(skill_data.skillInfo, skill_data.skillCard, type, null);
            }
        }
    }
    /// <summary>
    /// Only skills whose first code is 80 take part. The ratio is scaled to per mille and
    /// truncated; for example 0.456 becomes 456. A limit of 500 applies the skill and a limit of
    /// 400 undoes it.
    /// </summary>
    void _ApplyInfluence(CoditionType type, float parameter)
    {
        int condition_id = (int)type;
        if (_pInfluences.ContainsKey(condition_id))
        {
            List<SkillData> skill_datas = _pInfluences[condition_id];
            foreach (SkillData skill_data in skill_datas)
            {
                // 大于小于判定
                if (skill_data.skillInfo.m_Codition[0] == 80 && (int)(parameter * 1000.0f) <= skill_data.skillInfo.m_Codition[1])
                {
                    _ApplyInfluence(skill_data.skillInfo, skill_data.skillCard, type, null);
                }
                else if (skill_data.skillInfo.m_Codition[0] == 80 && (int)(parameter * 1000.0f) > skill_data.skillInfo.m_Codition[1])
                {
                    _RemoveInfluence(skill_data.skillInfo, skill_data.skillCard, type);
                }
            }
        }
    }
    /// <summary>
    /// Same as the plain overload but hands the target object down for extra-damage functions.
    /// </summary>
    void _ApplyInfluence(CoditionType type, GameObject pTargetObj)
    {
        int condition_id = (int)type;
        if (_pInfluences.ContainsKey(condition_id))
        {
            List<SkillData> skill_datas = _pInfluences[condition_id];
            foreach (SkillData skill_data in skill_datas)
            {
                _ApplyInfluence(skill_data.skillInfo, skill_data.skillCard, type, pTargetObj);
            }
        }
    }
    //应用影响
    void _ApplyInfluence(SkillLvInfo skill_info, Card skillCard, CoditionType type, GameObject pTargetObj)
    {
        // Dispatches each function of the skill by its id. Ids without a case, such as 5 (handled
        // in OnAtkDamage) and 8, have no effect here.
        foreach (SkillLvInfo.Function skill in skill_info.m_Function)
        {
            switch (skill.id)
            {
                case 1:// 属性加成
                case 2:// 属性减少
                    {
                        // Attribute gains and losses both go through the accumulator with the
                        // whole skill info, and the sign is left to CalculateAttr.
                        _AttributeInfluence(skill_info, skillCard, skill_info.m_Target, type);
                    }
                    break;
                case 4:// 治疗
                    {
                        _CureInfluence(skill, skill_info.m_Target);
                    }
                    break;
                case 6:// 抗性
                    {
                        // The resistance type is fixed at 4; the removal path uses the same 4, so
                        // adding and undoing stay paired.
                        _DefInfluence(skill, skill_info.m_Target, 4);
                    }
                    break;
                case 7:// 发动技能
                    {
                        _GutsInfluence(skill, skill_info.m_Target);
                    }
                    break;
                case 9:// SP减轻
                    {
                        _SPLighten(skill, skill_info.m_Target);
                    }
                    break;
                case 10:// 附加伤害
                    {
                        _AdditionDmgInfluence(skill, pTargetObj);
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Adds the skill once for each occupied slot: character slots as indices 0 to 3 and equipment
    /// slots as 4 to 7. The target argument is not consulted. The condition is cast to
    /// SkillLvInfo.CoditionType, so both enums must share numeric values.
    /// </summary>
    void _AttributeInfluence(SkillLvInfo skillinfo, Card skillcard, int target, CoditionType type)
    {
        for (int i = 0; i != 4; i++)
        {
            if (_pBattleData.Characters[i] != null)
            {
                calculateAttr.AddSkill(skillinfo, skillcard, i, (SkillLvInfo.CoditionType)type);
            }
            if (_pBattleData.Equipments[i] != null)
            {
                calculateAttr.AddSkill(skillinfo, skillcard, i + 4, (SkillLvInfo.CoditionType)type);
            }
        }
    }
    /// <summary>
    /// Uses Atk when attack type is 0 and MAtk otherwise. The amount is round(atk * p1 / 100) + p2;
    /// for example atk 400, p1 25, p2 50 gives 100 + 50 = 150. p0 0 heals HP and p0 1 restores SP.
    /// </summary>
    void _CureInfluence(SkillLvInfo.Function skill, int target)
    {
        if (IsTarget(target))
        {
            int atk = _pCharacterAttribute._iAtkType == 0 ? _pCharacterAttribute.Atk : _pCharacterAttribute.MAtk;
            if (skill.parameter[0] == 0)//回血
            {
                int oldHP = _pCharacterAttribute.HP;
                _pCharacterAttribute.HP = Mathf.Clamp(oldHP + Mathf.RoundToInt(atk * skill.parameter[1] * 0.01f) + skill.parameter[2], 0, _pCharacterAttribute.MaxHP);
                // OnCure receives the actual gain after clamping, which can be less than the
                // computed amount at near-full HP.
                OnCure(_pCharacterAttribute.HP - oldHP);
                if(target == 0)
                {
                    GameObject control_obj = GameObject.FindGameObjectWithTag("main_control");
                    if (control_obj)
                    {
                        ABFMainController control = control_obj.GetComponent<ABFMainController>();
                        if (control != null)
                        {
                            // Only target 0 notifies the controller, and it sends the unclamped
                            // amount.
                            control.ModifyMainPlayerState(
                                Mathf.RoundToInt(atk * skill.parameter[1] * 0.01f) + skill.parameter[2], 0);
                        }
                    }
                }
            }
            else if (skill.parameter[0] == 1)//回魂
            {
                _pCharacterAttribute.SP = Mathf.Clamp(_pCharacterAttribute.SP +
                    Mathf.RoundToInt(atk * skill.parameter[1] * 0.01f) + skill.parameter[2], 0, _pCharacterAttribute.MaxSP);
                // The SP branch notifies the controller for any matching target, not only target
                // 0.
                GameObject control_obj = GameObject.FindGameObjectWithTag("main_control");
                if (control_obj)
                {
                    ABFMainController control = control_obj.GetComponent<ABFMainController>();
                    if (control != null)
                    {
                        control.ModifyMainPlayerState(0,
                            Mathf.RoundToInt(atk * skill.parameter[1] * 0.01f) + skill.parameter[2]);
                    }
                }
            }
        }
    }
    /// <summary>
    /// SP gain is based on a fixed cost of 30: round(30 * p1 / 100) + p2; for example p1 50, p2 5
    /// gives 15 + 5 = 20, clamped to MaxSP.
    /// </summary>
    void _SPLighten(SkillLvInfo.Function skill, int target)
    {
        const int ATK_SP_COST = 30;

        if (IsTarget(target))
        {
            if (skill.parameter[0] == 0)//回魂
            {
                _pCharacterAttribute.SP = Mathf.Clamp(_pCharacterAttribute.SP +
                    Mathf.RoundToInt(ATK_SP_COST * skill.parameter[1] * 0.01f) + skill.parameter[2], 0, _pCharacterAttribute.MaxSP);
            }
        }
    }
    /// <summary>
    /// Heals p1 per mille of the damage dealt; for example p1 200 and 350 damage heals 70, clamped
    /// to MaxHP, and then reports the real gain to OnCure.
    /// </summary>
    void _SuckBlood(SkillLvInfo.Function skill, int target, int atk_damage)
    {
        if (IsTarget(target))
        {
            if (skill.parameter[0] == 0)//吸血
            {
                int oldHP = _pCharacterAttribute.HP;
                _pCharacterAttribute.HP = Mathf.Clamp(oldHP + Mathf.RoundToInt((float)skill.parameter[1] * 0.001f * atk_damage), 0, _pCharacterAttribute.MaxHP);
                OnCure(_pCharacterAttribute.HP - oldHP);
            }
        }
    }
    /// <summary>
    /// Each call raises one resistance counter by 1 and _RemoveDefInfluence lowers it by 1, so two
    /// applications need two removals. Codes 3 and above 7 change nothing.
    /// </summary>
    void _DefInfluence(SkillLvInfo.Function skill, int target, int def_type)
    {
        if (IsTarget(target))
        {
            switch (def_type)
            {
                case 0:
                    _pCharacterAttribute.HitBackResistace += 1;
                    break;
                case 1:
                    _pCharacterAttribute.HitUpResistace += 1;
                    break;
                case 2:
                    _pCharacterAttribute.HitFlyResistace += 1;
                    break;
                case 4:
                    _pCharacterAttribute.EarthShockResistace += 1;
                    break;
                case 5:
                    _pCharacterAttribute.NoiseResistace += 1;
                    break;
                case 6:
                    _pCharacterAttribute.FireResistace += 1;
                    break;
                case 7:
                    _pCharacterAttribute.SleepResistace += 1;
                    break;
            }
        }
    }
    /// <summary>
    /// Registers a timed unit that OnDamage's death handling consults later, and sets HP to 1 at
    /// once.
    /// </summary>
    void _GutsInfluence(SkillLvInfo.Function skill, int target)
    {
        if (!IsTarget(target))
            return;
        InfluenceSkillUnit unit = new InfluenceSkillUnit();
        unit.Init(this, skill);
        _pInfSkills.Add(unit);
        _pCharacterAttribute.HP = 1;
    }
    /// <summary>
    /// Does nothing without a target or attributes. SendMessage uses DontRequireReceiver, so a
    /// target without an OnApplyDamage handler gives no error.
    /// </summary>
    void _AdditionDmgInfluence(SkillLvInfo.Function skill, GameObject pTargetObj)
    {
        if(pTargetObj != null && _pCharacterAttribute != null)
        {
            int addition_damage = FightingFomula.ComputeAdditionDamage(
                _pCharacterAttribute, pTargetObj.GetComponent<CharacterAttribute>(), skill);
            pTargetObj.SendMessage("OnApplyDamage", addition_damage, SendMessageOptions.DontRequireReceiver);
        }
    }
    #endregion

    #region 解除影响
    /// <summary>
    /// Undoes every skill filed under the condition; only resistance functions are affected.
    /// </summary>
    void _RemoveInfluence(CoditionType type)
    {
        int condition_id = (int)type;
        if (_pInfluences.ContainsKey(condition_id))
        {
            List<SkillData> skill_datas = _pInfluences[condition_id];
            foreach (SkillData skill_data in skill_datas)
            {
                _RemoveInfluence(skill_data.skillInfo, skill_data.skillCard, type);
            }
        }
    }
    //解除影响
    void _RemoveInfluence(SkillLvInfo skill_info, Card skillCard, CoditionType type)
    {
        // Only function id 6 has an undo path; other ids are left for the next Reset to clear.
        foreach (SkillLvInfo.Function skill in skill_info.m_Function)
        {
            switch (skill.id)
            {
                case 6:// 抗性
                    {
                        _RemoveDefInfluence(skill, skill_info.m_Target, 4);
                    }
                    break;
            }
        }
    }
    void _RemoveDefInfluence(SkillLvInfo.Function skill, int target, int def_type)
    {
        if (IsTarget(target))
        {
            switch (def_type)
            {
                case 0:
                    _pCharacterAttribute.HitBackResistace -= 1;
                    break;
                case 1:
                    _pCharacterAttribute.HitUpResistace -= 1;
                    break;
                case 2:
                    _pCharacterAttribute.HitFlyResistace -= 1;
                    break;
                case 4:
                    _pCharacterAttribute.EarthShockResistace -= 1;
                    break;
                case 5:
                    _pCharacterAttribute.NoiseResistace -= 1;
                    break;
                case 6:
                    _pCharacterAttribute.FireResistace -= 1;
                    break;
                case 7:
                    _pCharacterAttribute.SleepResistace -= 1;
                    break;
            }
        }
    }
    #endregion

    #region 影响的判断
    /// <summary>
    /// Checks a card rather than this character. Code 0 matches any card, 1 to 4 match camps 0 to
    /// 3, 11 to 13 match one camp or camp 3, and any other code returns false.
    /// </summary>
    bool IsTarget(Card card, int target)
    {
        bool result = false;
        switch (target)
        {
            case 0:
                result = true;
                break;
            case 1:
            case 2:
            case 3:
            case 4:
                if (card.Info.Camp == target - 1)
                {
                    result = true;
                }
                break;
            case 5://装备
                if (card.Info.Type == CardType.Equipment)
                {
                    result = true;
                }
                break;
            case 6://枪
                if (card.IsSpear())
                {
                    result = true;
                }
                break;
            case 7://剑
                if (card.IsSword())
                {
                    result = true;
                }
                break;
            case 8://拳
                if (card.IsPunch())
                {
                    result = true;
                }
                break;
            case 9://金刀
                if (card.IsHeavy())
                {
                    result = true;
                }
                break;
            case 10://双器
                if (card.IsPair())
                {
                    result = true;
                }
                break;
            case 11://魏
                if (card.Info.Camp == 0 || card.Info.Camp == 3)
                {
                    result = true;
                }
                break;
            case 12://蜀
                if (card.Info.Camp == 1 || card.Info.Camp == 3)
                {
                    result = true;
                }
                break;
            case 13://吴
                if (card.Info.Camp == 2 || card.Info.Camp == 3)
                {
                    result = true;
                }
                break;
        }
        return result;
    }
    /// <summary>
    /// Checks this character's own flags. Code 0 matches always, and codes outside 0 to 10 return
    /// false.
    /// </summary>
    bool IsTarget(int target)
    {
        bool result = false;
        switch (target)
        {
            case 0:
                result = true;
                break;
            case 1://魏
                if (_pCharacterAttribute.IsWei)
                {
                    result = true;
                }
                break;
            case 2://蜀
                if (_pCharacterAttribute.IsShu)
                {
                    result = true;
                }
                break;
            case 3://吴
                if (_pCharacterAttribute.IsWu)
                {
                    result = true;
                }
                break;
            case 4://汉
                if (_pCharacterAttribute.IsHan)
                {
                    result = true;
                }
                break;
            case 5://装备
                if (_pCharacterAttribute.IsEquip)
                {
                    result = true;
                }
                break;
            case 6://枪
                if (_pCharacterAttribute.IsSpear)
                {
                    result = true;
                }
                break;
            case 7://剑
                if (_pCharacterAttribute.IsSword)
                {
                    result = true;
                }
                break;
            case 8://拳
                if (_pCharacterAttribute.IsPunch)
                {
                    result = true;
                }
                break;
            case 9://金刀
                if (_pCharacterAttribute.IsHeavy)
                {
                    result = true;
                }
                break;
            case 10://双器
                if (_pCharacterAttribute.IsPair)
                {
                    result = true;
                }
                break;
        }
        return result;
    }
    #endregion         

    #region 内部类
    /// <summary>
    /// Pairs a skill level info with the card that supplied it, so attribute effects can be traced
    /// to their source.
    /// </summary>
    class SkillData
    {
        public SkillLvInfo skillInfo;
        public Card skillCard;

        public SkillData(SkillLvInfo skillInfo, Card skillCard)
        {
            this.skillInfo = skillInfo;
            this.skillCard = skillCard;
        }
    }
    #region 影响的类型
    // 此处的全部分类基于SkillLvInfo.CoditionType扩展出的技能影响类型
    enum CoditionType
    {
        /// <summary>
        /// These values are the condition codes stored in m_Codition[0] and used as dictionary
        /// keys. _AttributeInfluence casts them to SkillLvInfo.CoditionType, so the numbers must
        /// stay aligned.
        /// </summary>
        AllPass = 0,    // 该技能在任何情况下都可以施行

        HP25PCBelow = 10,//HP25%以下
        HP100PCOver = 20,
        HP80PCOver = 21,
        HP60PCOver = 22,

        Combo50 = 30,//连击50次
        Combo = 31,//X连击

        AtkDamage = 40,//造成伤害时（吸血）
        AtkEnemy = 41,//攻击敌人时(附加伤害)

        ChangePC = 50,//武将变更武将时技能回复率上升

        Guts = 60,//发动技能(根性)

        SceneDayTime = 70,//场景天气相关 

        SceneCondition = 71,//场景状态相关

        SceneLocation = 72,//场景地点相关

        // 自定义血量比
        HPBelow = 80,
    }
    #endregion
    #endregion
}
