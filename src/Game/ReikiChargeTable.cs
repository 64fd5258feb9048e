using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// The cost of raising a reiki from a level to the next: a row of Table/ReikiCharge.
    /// Columns: Level, Silver (silver coins), Spirit (spirit power).
    /// </summary>
    public class ReikiCharge : GUtEntry
    {
        public ReikiCharge()
        {
        }

        public override void Serialize(string[] row)
        {
            int col = -1;
            m_Level = _ToInt32(row, ++col, 0);
            m_Silver = _ToInt32(row, ++col, 0);
            m_Spirit = _ToInt32(row, ++col, 0);
        }

        public int m_Level;
        public int m_Silver;
        public int m_Spirit;
    }

    public class ReikiChargeTable : GUtTable
    {
        public ReikiChargeTable(string fn) : base(fn)
        {
        }

        protected override GUtEntry _MakeEntry(int iKey)
        {
            if (m_Data.ContainsKey(iKey))
            {
                return null;
            }

            ReikiCharge entry = new ReikiCharge();

            m_Data.Add(iKey, entry);
            return entry;
        }

        /// <summary>
        /// Null for a level the table does not hold (the highest level cannot be raised).
        /// </summary>
        public ReikiCharge GetLvCharge(int level)
        {
            ReikiCharge charge = null;
            m_Data.TryGetValue(level, out charge);
            return charge;
        }

        private Dictionary<int, ReikiCharge> m_Data = new Dictionary<int, ReikiCharge>();
    }
}
