/*
 * Reads card appearance rows into CardAppearance entries keyed by card ID. CardAppearanceTable
 * makes one entry per new key through _MakeEntry, and that entry stores the row exactly as given.
 * The named properties then read cells by fixed column index.
 */
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// How a card looks: a row of Table/CardDetail, kept whole in Data (one cell a column, the
    /// card ID first). Columns: ID, ModelName, MotionID, HeadIcon, HUDHeadIcon, BodyName,
    /// WeaponSfx, DragSfx, SkillDragSfx.
    /// </summary>
    public class CardAppearance : GUtEntry
    {
        /// <summary>
        /// These are indexes into m_Data. Cell 0 holds the card ID, so the named columns start at
        /// 1.
        /// </summary>
        private const int COLUMN_MODEL_NAME = 1;
        private const int COLUMN_MOTION_ID = 2;
        private const int COLUMN_HEAD_ICON = 3;
        private const int COLUMN_HUD_HEAD_ICON = 4;
        private const int COLUMN_BODY_NAME = 5;
        private const int COLUMN_WEAPON_SFX = 6;
        private const int COLUMN_DRAG_SFX = 7;
        private const int COLUMN_SKILL_DRAG_SFX = 8;

        public CardAppearance()
        {
        }

        public override void Serialize(string[] row)
        {
            // AddRange appends cells. A second Serialize call on the same entry would add its
            // cells after the first row's, and the column indexes would still read the first row.
            m_Data.AddRange(row);
        }

        public List<string> Data
        {
            get { return m_Data; }
        }

        public string ModelName { get { return _Get(COLUMN_MODEL_NAME); } }
        /// <summary>
        /// A cell missing from a short row reaches ReadInt32 as an empty string, with 0 passed as
        /// its default.
        /// </summary>
        public int MotionID { get { return GUtTable.ReadInt32(_Get(COLUMN_MOTION_ID), 0); } }
        public string HeadIcon { get { return _Get(COLUMN_HEAD_ICON); } }
        public string HUDHeadIcon { get { return _Get(COLUMN_HUD_HEAD_ICON); } }
        public string BodyName { get { return _Get(COLUMN_BODY_NAME); } }
        public string WeaponSfx { get { return _Get(COLUMN_WEAPON_SFX); } }
        public string DragSfx { get { return _Get(COLUMN_DRAG_SFX); } }
        public string SkillDragSfx { get { return _Get(COLUMN_SKILL_DRAG_SFX); } }

        /// <summary>
        /// A cell missing from a short row reads as an empty string.
        /// </summary>
        private string _Get(int column)
        {
            return column < m_Data.Count ? m_Data[column] : string.Empty;
        }

        private List<string> m_Data = new List<string>();
    }

    public class CardAppearanceTable : GUtTable
    {
        public CardAppearanceTable(string fn) : base(fn)
        {
        }

        protected override GUtEntry _MakeEntry(int iKey)
        {
            // A key that is already held gets null rather than a new entry, so the first entry for
            // that key stays in place.
            if (m_Data.ContainsKey(iKey))
            {
                return null;
            }

            CardAppearance entry = new CardAppearance();

            m_Data.Add(iKey, entry);
            return entry;
        }

        public Dictionary<int, CardAppearance> Data
        {
            // This returns the live dictionary, not a copy, so any change a caller makes alters
            // the table itself.
            get { return m_Data; }
        }

        private Dictionary<int, CardAppearance> m_Data = new Dictionary<int, CardAppearance>();
    }
}
