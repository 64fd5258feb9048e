/*
 * Loads monster stats from a table into MonsterInfo entries keyed by int. MonsterInfoTable makes
 * one entry per new key in _MakeEntry and stores it in m_MonsterInfos, which Data returns. Each
 * entry's Serialize reads 21 columns from a string row in a fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public sealed class MonsterInfo : GUtEntry
    {
        public int m_ID;
        public string m_ModelName = string.Empty;
        public string m_PicName = string.Empty;
        public int m_PoseID;
        public int m_Clamp;
        public int m_WeaponType;
        public int m_AtkType;
        public int m_Health;
        public int m_Attack;
        public int m_MAttack;
        public int m_Defance;
        public int m_MDefance;

        public int m_DefHitBack;
        public int m_DefAir;
        public int m_DefEarthshock;
        public int m_DefNoise;
        public int m_DefFire;
        public int m_DefSleep;
        public float m_AttackSpeed = 1f;
        public float m_MoveSpeed = 1f;
        public float m_BodySize = 1f;

        public MonsterInfo()
        {
        }

        public override void Serialize(string[] row)
        {
            // Pre-increment from -1 maps fields to columns 0 to 20 in declaration order. m_ID is
            // at 0, the two names at 1 and 2, m_PoseID to m_MDefance at 3 to 11, m_DefHitBack to
            // m_DefSleep at 12 to 17, and the three floats at 18 to 20.
            int idx = -1;
            // m_ID comes from column 0. The dictionary key is the separate int passed to
            // _MakeEntry.
            m_ID = _ToInt32(row, ++idx, 0);
            // The name columns are indexed directly, so a row with fewer than three columns
            // throws.
            m_ModelName = row[++idx];
            m_PicName = row[++idx];
            m_PoseID = _ToInt32(row, ++idx, 0);
            // m_Clamp passes 3 as the third argument where the other integers pass 0.
            m_Clamp = _ToInt32(row, ++idx, 3);
            m_WeaponType = _ToInt32(row, ++idx, 0);
            m_AtkType = _ToInt32(row, ++idx, 0);
            m_Health = _ToInt32(row, ++idx, 0);
            m_Attack = _ToInt32(row, ++idx, 0);
            m_MAttack = _ToInt32(row, ++idx, 0);
            m_Defance = _ToInt32(row, ++idx, 0);
            m_MDefance = _ToInt32(row, ++idx, 0);
            m_DefHitBack = _ToInt32(row, ++idx, 0);

            m_DefAir = _ToInt32(row, ++idx, 0);
            m_DefEarthshock = _ToInt32(row, ++idx, 0);
            m_DefNoise = _ToInt32(row, ++idx, 0);
            m_DefFire = _ToInt32(row, ++idx, 0);
            m_DefSleep = _ToInt32(row, ++idx, 0);

            // The three floats pass 1f, the same value as their field initializers.
            m_AttackSpeed = _ToFloat(row, ++idx, 1f);
            m_MoveSpeed = _ToFloat(row, ++idx, 1f);
            m_BodySize = _ToFloat(row, ++idx, 1f);
        }
    }

    public class MonsterInfoTable : GUtTable
    {
        public Dictionary<int, MonsterInfo> m_MonsterInfos = new Dictionary<int, MonsterInfo>();

        public MonsterInfoTable(String fileName) : base(fileName)
        {
        }

        protected override GUtEntry _MakeEntry(int iKey)
        {
            // A repeated key returns null, and the dictionary keeps the entry made for its first
            // occurrence.
            if (m_MonsterInfos.ContainsKey(iKey))
            {
                return null;
            }
            MonsterInfo index = new MonsterInfo();
            m_MonsterInfos.Add(iKey, index);
            return index;
        }

        public Dictionary<int, MonsterInfo> Data { get { return m_MonsterInfos; } }
    }
}
