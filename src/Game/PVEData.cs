/*
 * Loads surpass entries and surpass groups from table rows into dictionaries.
 * SurpassData.Serialize reads one row by position: card ID, maximum times and cost come from the
 * first three columns, and every later column becomes a group ID. SurpassDataTable builds one
 * SurpassData per row and keys it by card ID, while SurpassGroupTable collects card IDs under each
 * nonzero group ID across rows. Both tables set OnEntryUpdate to their own row parser in the
 * constructor, and each parser returns true even when a row is dropped.
 */
using System.Collections.Generic;

namespace Game
{
    public sealed class SurpassData : GUtEntry
    {
        public int m_CardID;
        public int m_MaxTimes;
        public int m_Cost;
        List<int> m_MaterialIDs;
        List<int> m_GroupIDs;

        public SurpassData()
        {
            // Both lists start empty, and Serialize appends to GroupIDs without clearing it, so
            // serializing a second row would add its groups to those of the first.
            m_CardID = m_MaxTimes = m_Cost = 0;
            m_MaterialIDs = new List<int>();
            m_GroupIDs = new List<int>();
        }

        public int CardID
        {
            get { return m_CardID; }
            set { m_CardID = value; }
        }

        public int MaxTimes
        {
            get { return m_MaxTimes; }
            set { m_MaxTimes = value; }
        }
        public int Cost
        {
            get { return m_Cost; }
            set { m_Cost = value; }
        }
        public List<int> MaterialIDs
        {
            get { return m_MaterialIDs; }
            set { m_MaterialIDs = value; }
        }
        public List<int> GroupIDs
        {
            get { return m_GroupIDs; }
            set { m_GroupIDs = value; }
        }

        public override void Serialize(string[] row)
        {
            int s = -1;
            m_CardID        = _ToInt32(row, ++s);
            m_MaxTimes      = _ToInt32(row, ++s);
            m_Cost          = _ToInt32(row, ++s);

            // Starts at the fourth column; an unparsable cell becomes group ID 0 instead of
            // failing, so the list holds one entry per trailing column, blanks included.
            for (int i = ++s; i < row.Length; ++i)
            {
                m_GroupIDs.Add(ReadInt32(row[i],0));
            }
        }
        int ReadInt32(string text, int defVal)
        {
            int result;
            return int.TryParse(text, out result) ? result : defVal;
        }
    }

    public class SurpassDataTable : GUtTable
    {
        private Dictionary<int, SurpassData> m_Data = new Dictionary<int, SurpassData>();

        public SurpassDataTable(string fileName)
            : base(fileName)
        {
            OnEntryUpdate = new FnUpdateEntry(_ParseData);
        }

        private bool _ParseData(string[] row)
        {
            try
            {
                SurpassData loader = new SurpassData();
                loader.Serialize(row);
                // Dictionary.Add throws on a repeated card ID; the catch logs the row and the
                // first entry stays. Exceptions raised inside Serialize are logged the same way.
                m_Data.Add(loader.CardID, loader);
            }
            catch (System.Exception)
            {
                UnityEngine.Debug.LogError("SurpassDataTable Error " + string.Join(",", row));
            }
            return true;
        }

        public SurpassData GetSurpassData(int infoID)
        {
            // Returns null for card IDs that had no row, so callers must check the result.
            return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
        }

        public Dictionary<int, SurpassData> Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

    }

    public class SurpassGroupTable : GUtTable
    {
        private Dictionary<int, List<int>> m_Data = new Dictionary<int, List<int>>();

        public SurpassGroupTable(string fileName)
            : base(fileName)
        {
            OnEntryUpdate = new FnUpdateEntry(_ParseData);
        }

        private bool _ParseData(string[] row)
        {
            int s = -1;
            // Column 0 is the group ID and column 1 the card ID; a row with fewer than two cells
            // throws out of this parser, which has no try block.
            int groupID = ReadInt32(row[++s], 0);
            int cardID = ReadInt32(row[++s], 0);
            // Rows with group ID 0 are skipped; within a group, card IDs keep row order and
            // repeated IDs are kept.
            if (groupID != 0)
            {
                List<int> list = m_Data.ContainsKey(groupID) ? m_Data[groupID] : new List<int>();
                list.Add(cardID);
                m_Data[groupID] = list;
            }
            return true;
        }

        public Dictionary<int, List<int>> Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

    }
}
