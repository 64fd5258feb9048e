/*
 * Holds one enemy spawn entry: its EnemyInfo, an attribute rate, a count copied from m_Num, a PvP
 * flag, and drop data.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

class CreateEnemyInfo
{
    public Game.EnemyInfo _pEnemyInfo;
    public float _fAttrRate;
    public int _iNum;
    public bool _bPvp;
    public int _iDropCardIndex = -1;
    public List<int> _liRandomDrop = new List<int>();

    public CreateEnemyInfo()
    {
    }

    public CreateEnemyInfo(EnemyInfo enemy_info, float rate)
    {
        _pEnemyInfo = enemy_info;
        _fAttrRate = rate;
        _iNum = enemy_info.m_Num;
    }

    ~CreateEnemyInfo()
    {
        _pEnemyInfo = null;
    }
}
