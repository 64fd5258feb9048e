/*
 * Loads SceneSpecial rows from a table into entries keyed by string. SceneSpecialTable makes one
 * entry per new key in _MakeEntry and stores it in m_SceneSpecials, which Data returns. Each
 * entry's Serialize reads eight columns in a fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    public sealed class SceneSpecial : GUtEntry
    {
        public string m_ModelName = string.Empty;
        public int m_iHPBar;
        public int m_iHitSFX;
        public int m_iHitSound;
        public float m_fOffsetY;
        public float m_fColliderX;
        public float m_fColliderY;
        public float m_fColliderZ;

        public SceneSpecial()
        {
        }

        public override void Serialize(string[] row)
        {
            // Pre-increment from -1 reads column 0 as m_ModelName and 1 to 3 as the ints, passing
            // 1. Column 4 is m_fOffsetY, passing 0, and 5 to 7 are m_fColliderX to m_fColliderZ,
            // passing 1.
            int idx = -1;
            // The model name is indexed directly, so an empty row throws.
            m_ModelName = row[++idx];
            m_iHPBar = _ToInt32(row, ++idx, 1);
            m_iHitSFX = _ToInt32(row, ++idx, 1);
            m_iHitSound = _ToInt32(row, ++idx, 1);
            m_fOffsetY = _ToFloat(row, ++idx, 0);
            m_fColliderX = _ToFloat(row, ++idx, 1);
            m_fColliderY = _ToFloat(row, ++idx, 1);
            m_fColliderZ = _ToFloat(row, ++idx, 1);
        }
    }

    public class SceneSpecialTable : GUtTable
    {
        public Dictionary<string, SceneSpecial> m_SceneSpecials = new Dictionary<string, SceneSpecial>();

        public SceneSpecialTable(String fileName) : base(fileName)
        {
        }

        protected override GUtEntry _MakeEntry(String sKey)
        {
            // A repeated key returns null, and the dictionary keeps the entry made for its first
            // occurrence.
            if (m_SceneSpecials.ContainsKey(sKey))
            {
                return null;
            }
            SceneSpecial index = new SceneSpecial();
            m_SceneSpecials.Add(sKey, index);
            return index;
        }

        public Dictionary<string, SceneSpecial> Data { get { return m_SceneSpecials; } }
    }
}
