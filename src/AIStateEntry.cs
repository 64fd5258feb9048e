using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One AI state row: up to two conditions (the same commands as a behaviour row), an optional
/// monster that must be gone from the field, and the change applied while the conditions hold.
/// </summary>
public class AIStateEntry : GUtEntry
{
    public const int MAX_PARAM_NUM = 2;

    public int m_iStateID;
    public List<AICondition> m_vCondition = new List<AICondition>();
    /// <summary>
    /// When not 0, the state holds only once no living monster of this id is among the targets
    /// NPCAI keeps for it.
    /// </summary>
    public int m_iTargetMonsterID;
    /// <summary>
    /// The change: 0 attack speed, 1 move speed, 2 attack, 3 intelligence, 4 switch to the AI
    /// m_iParam, 5 summon the enemy group m_iParam, 6 defence, 7 invincible (m_iParam 1 on, 0
    /// off), 8/9/10 a shield against physics/magic/both with m_iParam percent of max HP and
    /// _iParam[1] percent of damage blocked.
    /// </summary>
    public int m_iAttr;
    /// <summary>
    /// Buff factors are in thousandths: 1500 is x1.5.
    /// </summary>
    public int[] _iParam = new int[MAX_PARAM_NUM];
    /// <summary>
    /// Shows the buff effect on the monster while the state holds.
    /// </summary>
    public bool m_bEffect;
    /// <summary>
    /// AVGText line shown when the state starts; 0 shows nothing.
    /// </summary>
    public int m_iUIContentID;

    public int m_iParam
    {
        get { return _iParam[0]; }
    }

    /// <summary>
    /// The column order is fixed: id, cmd1, p1, cmd2, p2, target monster, attribute, param 1,
    /// param 2, effect (0/1), UI text id.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int c = -1;
        m_iStateID = _ToInt32(sRow, ++c, 0);
        string str1 = sRow[++c];
        _AddCondition(str1, _ToInt32(sRow, ++c, 0));
        string str2 = sRow[++c];
        _AddCondition(str2, _ToInt32(sRow, ++c, 0));
        m_iTargetMonsterID = _ToInt32(sRow, ++c, 0);
        m_iAttr = _ToInt32(sRow, ++c, 0);
        for (int i = 0; i < _iParam.Length; ++i)
        {
            _iParam[i] = _ToInt32(sRow, ++c, 0);
        }
        m_bEffect = _ToInt32(sRow, ++c, 0) != 0;
        m_iUIContentID = _ToInt32(sRow, ++c, 0);
    }

    /// <summary>
    /// hp is the percent left; the targets that have left the scene are dropped from pliTargets.
    /// </summary>
    public bool CheckCondition(int hp, bool first, float time, ref List<GameObject> pliTargets)
    {
        foreach (AICondition ic in m_vCondition)
        {
            if (!ic.CheckCondition(hp, first, time))
            {
                return false;
            }
        }
        if (m_iTargetMonsterID == 0)
        {
            return true;
        }
        pliTargets.RemoveAll(delegate(GameObject go) { return go == null; });
        foreach (GameObject target in pliTargets)
        {
            CharacterAttribute attr = target.GetComponent<CharacterAttribute>();
            if (attr != null && attr._iMonserID == m_iTargetMonsterID && attr.HP > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Summons the enemy group m_iParam.
    /// </summary>
    public bool IsSummon()
    {
        return m_iAttr == 5;
    }

    private void _AddCondition(string cmd, int param)
    {
        // "0" or an empty cell means no condition.
        if (cmd == "0" || cmd.Length == 0)
        {
            return;
        }
        AICondition c = new AICondition();
        c.SetCondition(cmd, param);
        m_vCondition.Add(c);
    }
}
