/*
 * Tracks one timed effect created from a skill function for an Influence: id 7 is a guts unit and
 * id 8 a supply unit. Init reads a duration from parameter[1], plus a rate from parameter[2] for
 * supply. The owner advances it through Update each frame and drops it once IsCompleted is true.
 */
using UnityEngine;

public class InfluenceSkillUnit
{
    Influence _pInfluence;
    Game.SkillLvInfo.Function _pSkill;
    float _fTimer;
    float _fTimeCount;
    float _fRate;
    bool _bCompleted;
    bool _bEnable = true;

    public InfluenceSkillUnit()
    {
    }
    ~InfluenceSkillUnit()
    {
        Remove();
    }
    public void Init(Influence influence, Game.SkillLvInfo.Function skill)
    {
        _pInfluence = influence;
        _pSkill = skill;
        if (IsGuts())
        {
            _fTimer = skill.parameter[1];
            _fTimeCount = 0.0f;
        }
        else if (IsSupply())
        {
            _fTimer = skill.parameter[1];
            _fRate = skill.parameter[2];
            _fTimeCount = 0.0f;
        }
    }
    public void Remove()
    {
        _pInfluence = null;
        _pSkill = null;
    }
    public void Update(float slowtime)
    {
        if (IsGuts())
        {
            // Elapsed time is scaled by the owner's speed multiplier.
            _fTimeCount += Time.deltaTime * slowtime;
        }
        else if (IsSupply())
        {
            _fTimeCount += Time.deltaTime * slowtime;
            if(_fTimeCount > _fTimer)
            {
                // Subtracting the period rather than resetting keeps any leftover time.
                _fTimeCount -= _fTimer;
                if(Random.Range(0.0f, 100.0f) >= _fRate)
                {

                }
            }
        }
    }
    /// <summary>
    /// Completes a guts unit once the HP ratio reaches parameter[0] percent; for example 50
    /// completes it at 0.5.
    /// </summary>
    public void Cure(float hp_percent)
    {
        if(IsGuts() && hp_percent >= _pSkill.parameter[0] * 0.01f)
        {
            _bCompleted = true;
        }
    }
    public bool OnGutsState()
    {
        // Guts stays active while elapsed time does not exceed the duration.
        if (IsGuts() && _fTimeCount <= _fTimer)
            return true;
        return false;
    }
    public bool IsGuts()
    {
        return _pSkill.id == 7;
    }
    public bool IsSupply()
    {
        return _pSkill.id == 8;
    }
    public bool IsCompleted()
    {
        return _bCompleted;
    }
}
