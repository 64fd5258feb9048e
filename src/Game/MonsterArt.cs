/*
 * Loads monster art rows from a table into MonsterArt entries keyed by string. MonsterArtTable
 * creates one MonsterArt per new key in _MakeEntry and keeps it in m_MonsterArts, which Data
 * returns. Each entry's Serialize reads its columns from a string row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    public sealed class MonsterArt : GUtEntry
    {
        public string m_ModelName = string.Empty;
        public string m_TextureName = string.Empty;
        public float m_DeadTime = 2;
        public float m_BaseMoveSpeed = 0.3f;
        public float m_EmoMoveSpeed = 0.15f;

        public MonsterArt()
        {
        }

        public override void Serialize(string[] row)
        {
            // Pre-increment from -1 reads columns 0 to 4 in order: model name, texture name, then
            // floats for m_DeadTime, m_BaseMoveSpeed and m_EmoMoveSpeed.
            int idx = -1;
            // The two strings are indexed directly, so a row with fewer than two columns throws.
            m_ModelName = row[++idx];
            m_TextureName = row[++idx];
            m_DeadTime = _ToFloat(row, ++idx, 1f);
            m_BaseMoveSpeed = _ToFloat(row, ++idx, 0.3f);
            m_EmoMoveSpeed = _ToFloat(row, ++idx, 0.15f);
        }
    }

    public class MonsterArtTable : GUtTable
    {
        public Dictionary<string, MonsterArt> m_MonsterArts = new Dictionary<string, MonsterArt>();

        public MonsterArtTable(String fileName) : base(fileName)
        {
        }

        protected override GUtEntry _MakeEntry(String sKey)
        {
            // A repeated key returns null, and the dictionary keeps the entry made for its first
            // occurrence.
            if (m_MonsterArts.ContainsKey(sKey))
            {
                return null;
            }
            MonsterArt index = new MonsterArt();
            m_MonsterArts.Add(sKey, index);
            return index;
        }

        public Dictionary<string, MonsterArt> Data { get { return m_MonsterArts; } }
    }

}
