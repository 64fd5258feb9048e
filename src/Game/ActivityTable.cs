using System;
using System.Collections.Generic;
using System.Globalization;

namespace Game
{
    /// <summary>
    /// The definition of one activity: a row of Table/Activity, or an entry that
    /// activity/getEvents writes over the table (MessageHandler.GetActivityEvents).
    /// Columns: ID, Type (ActivityType), StartTime, EndTime (DateTimeOffset text, e.g.
    /// 2014-01-01T00:00:00+08:00), CycleDay (seven 0/1 flags, Sunday first; empty = no weekly
    /// cycle), DayStart, DayEnd (HH:mm of the daily opening hours; both empty = the whole day),
    /// then the parameters, whose meaning depends on the type: [0] the level group,
    /// [1] the bonus factor in hundredths (the pass or purchase limit for LevelGroup and
    /// Purchase), [2] the silver cost, [3] the unlock time in seconds, [4] the store kind; the
    /// PVP types keep their factor in [0].
    /// </summary>
    public class ActivityInfo : GUtEntry
    {
        public static int MAX_PARAMETER_NUM = 5;
        public static int DAYS_OF_WEEK = 7;

        public ActivityInfo()
        {
            m_CycleDay = new bool[DAYS_OF_WEEK];
            m_Parameters = new int[MAX_PARAMETER_NUM];
        }

        public override void Serialize(string[] row)
        {
            int col = -1;
            m_ID = _ToInt32(row, ++col, 0);
            m_Type = (ActivityType)_ToInt32(row, ++col, 0);
            m_StartTime = _ToTime(row, ++col, DateTimeOffset.MinValue);
            m_EndTime = _ToTime(row, ++col, DateTimeOffset.MaxValue);
            string cycle = ++col < row.Length ? row[col] : string.Empty;
            for (int i = 0; i < m_CycleDay.Length; i++)
            {
                m_CycleDay[i] = i < cycle.Length && cycle[i] == '1';
            }
            m_DayStart = _ToTimeOfDay(row, ++col);
            m_DayEnd = _ToTimeOfDay(row, ++col);
            for (int i = 0; i < m_Parameters.Length; i++)
            {
                m_Parameters[i] = _ToInt32(row, ++col, 0);
            }
        }

        private static DateTimeOffset _ToTime(string[] row, int index, DateTimeOffset defaultValue)
        {
            DateTimeOffset value;
            if (index < row.Length && DateTimeOffset.TryParse(row[index], CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                return value;
            }
            return defaultValue;
        }

        private static TimeSpan _ToTimeOfDay(string[] row, int index)
        {
            TimeSpan value;
            if (index < row.Length && TimeSpan.TryParse(row[index], CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return TimeSpan.Zero;
        }

        public int m_ID;
        public ActivityType m_Type;
        public DateTimeOffset m_StartTime;
        public DateTimeOffset m_EndTime;
        /// <summary>
        /// Indexed by DayOfWeek (Sunday = 0); all false means the activity runs every day.
        /// </summary>
        public bool[] m_CycleDay;
        /// <summary>
        /// Opening hours of each day; an end of zero stands for midnight at the day's end.
        /// </summary>
        public TimeSpan m_DayStart;
        public TimeSpan m_DayEnd;
        public int[] m_Parameters;
    }

    public class ActivityTable : GUtTable
    {
        public ActivityTable(string fn) : base(fn)
        {
        }

        protected override GUtEntry _MakeEntry(int iKey)
        {
            if (m_Data.ContainsKey(iKey))
            {
                return null;
            }

            ActivityInfo entry = new ActivityInfo();

            m_Data.Add(iKey, entry);
            return entry;
        }

        public Dictionary<int, ActivityInfo> Data
        {
            get { return m_Data; }
        }

        public ActivityInfo GetInfo(int id)
        {
            ActivityInfo info = null;
            m_Data.TryGetValue(id, out info);
            return info;
        }

        private Dictionary<int, ActivityInfo> m_Data = new Dictionary<int, ActivityInfo>();
    }
}
