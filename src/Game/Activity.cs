using System;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// Kinds of activity (ActivityInfo.m_Type). The values start at 1: BattlePageItem reads its
    /// bonus texts at (type - 1), ListButtonProperty the card texts from CardExp on, and ArenaPage
    /// the PVP texts from PVPHonorValue on. The values between them are level bonuses that no
    /// code names.
    /// </summary>
    public enum ActivityType
    {
        LevelStaminaCost = 3,
        LevelGroup = 5,
        Purchase = 6,
        CardExp = 7,
        CardFeedFee = 8,
        CardRankupFee = 9,
        CardSalePrice = 10,
        CardSkill = 11,
        PVPHonorValue = 13,
        PVPScore = 14,
    }

    /// <summary>
    /// A running activity, judged against the server time: it is open on the days of its weekly
    /// cycle (every day without one), in its daily hours, between its start and end time. Times
    /// of day are taken in the time zone of the activity's start time.
    /// </summary>
    public class Activity
    {
        public enum StatusKind
        {
            Before,
            Available,
            Closed,
        }

        /// <summary>
        /// Days searched ahead for the next opening: one week and the day it starts on.
        /// </summary>
        private const int SEARCH_DAYS = 8;

        public Activity(ActivityInfo info)
        {
            m_Info = info;
        }

        public ActivityInfo Info { get { return m_Info; } }

        public ActivityType Type { get { return m_Info.m_Type; } }

        /// <summary>
        /// The bonus in hundredths, e.g. 150 for one and a half times.
        /// </summary>
        public int BonusFactor { get { return m_Info.m_Parameters[1]; } }

        public bool IsBonusLevelGroup(int levelGroupID)
        {
            return m_Info.m_Parameters[0] == levelGroupID;
        }

        public bool IsCycleDay
        {
            get
            {
                foreach (bool day in m_Info.m_CycleDay)
                {
                    if (day)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsEveryDay
        {
            get
            {
                foreach (bool day in m_Info.m_CycleDay)
                {
                    if (!day)
                    {
                        return !IsCycleDay;
                    }
                }
                return true;
            }
        }

        public bool IsWholeDay
        {
            get { return m_Info.m_DayStart == TimeSpan.Zero && _DayEnd >= TimeSpan.FromDays(1); }
        }

        public bool IsAvailable
        {
            get
            {
                DateTimeOffset now = _Now;
                DateTimeOffset start;
                DateTimeOffset end;
                return _GetOpening(now.Date, out start, out end) && start <= now && now < end;
            }
        }

        /// <summary>
        /// The end of the current opening while the activity is available, otherwise the end of
        /// the whole activity.
        /// </summary>
        public DateTimeOffset EndTime
        {
            get
            {
                DateTimeOffset now = _Now;
                DateTimeOffset start;
                DateTimeOffset end;
                if (_GetOpening(now.Date, out start, out end) && start <= now && now < end)
                {
                    return end;
                }
                return m_Info.m_EndTime;
            }
        }

        /// <summary>
        /// The start of the next opening after the server time; DateTimeOffset.MaxValue when none
        /// is left before the end.
        /// </summary>
        public DateTimeOffset NextStartTime
        {
            get
            {
                DateTimeOffset now = _Now;
                DateTime day = now.Date > m_Info.m_StartTime.Date ? now.Date : m_Info.m_StartTime.Date;
                for (int i = 0; i < SEARCH_DAYS; i++)
                {
                    DateTimeOffset start;
                    DateTimeOffset end;
                    if (_GetOpening(day.AddDays(i), out start, out end) && start > now)
                    {
                        return start;
                    }
                }
                return DateTimeOffset.MaxValue;
            }
        }

        public bool IsStartToday
        {
            get
            {
                DateTimeOffset start;
                DateTimeOffset end;
                return _GetOpening(_Now.Date, out start, out end);
            }
        }

        public StatusKind CheckStatus
        {
            get
            {
                if (IsAvailable)
                {
                    return StatusKind.Available;
                }
                return NextStartTime < m_Info.m_EndTime ? StatusKind.Before : StatusKind.Closed;
            }
        }

        private DateTimeOffset _Now
        {
            get { return ServerTime.Now.ToOffset(m_Info.m_StartTime.Offset); }
        }

        private TimeSpan _DayEnd
        {
            get { return m_Info.m_DayEnd > TimeSpan.Zero ? m_Info.m_DayEnd : TimeSpan.FromDays(1); }
        }

        /// <summary>
        /// The opening on a day, cut to the activity's start and end; false when the day has none.
        /// </summary>
        private bool _GetOpening(DateTime day, out DateTimeOffset start, out DateTimeOffset end)
        {
            start = DateTimeOffset.MinValue;
            end = DateTimeOffset.MinValue;
            if (IsCycleDay && !m_Info.m_CycleDay[(int)day.DayOfWeek])
            {
                return false;
            }
            TimeSpan offset = m_Info.m_StartTime.Offset;
            start = new DateTimeOffset(day.Date + m_Info.m_DayStart, offset);
            end = new DateTimeOffset(day.Date + _DayEnd, offset);
            if (start < m_Info.m_StartTime)
            {
                start = m_Info.m_StartTime;
            }
            if (end > m_Info.m_EndTime)
            {
                end = m_Info.m_EndTime;
            }
            return start < end;
        }

        private ActivityInfo m_Info;
    }

    /// <summary>
    /// What the player bought of a purchase activity: how many times, and until when the level
    /// group it opens stays open (activity/getActivityPurchases, Unix seconds).
    /// </summary>
    public class ActivityPurchase
    {
        public ActivityPurchase(int activityID, long purchaseTime, long endTime, int count)
        {
            m_ActivityID = activityID;
            m_PurchaseTime = purchaseTime;
            m_EndTime = endTime;
            m_Count = count;
        }

        public DateTimeOffset EndTime
        {
            get { return DateTimeOffset.FromUnixTimeSeconds(m_EndTime); }
        }

        public bool IsOpen
        {
            get { return ServerTime.Now < EndTime; }
        }

        /// <summary>
        /// Purchases that count against the limit. An activity of a weekly cycle counts only the
        /// purchases of the current day: a purchase made on an earlier day counts as none.
        /// </summary>
        public int GetCount(bool isCycleDay)
        {
            if (isCycleDay)
            {
                DateTimeOffset now = ServerTime.Now;
                if (DateTimeOffset.FromUnixTimeSeconds(m_PurchaseTime).ToOffset(now.Offset).Date != now.Date)
                {
                    return 0;
                }
            }
            return m_Count;
        }

        public int m_ActivityID;
        public long m_PurchaseTime;
        public long m_EndTime;
        public int m_Count;
    }

    /// <summary>
    /// Times each level of an activity was passed (activity/getactivityRecords).
    /// </summary>
    public class ActivityRecord
    {
        public int activityID;
        /// <summary>
        /// Key: level id; value: pass times.
        /// </summary>
        public Dictionary<int, int> m_RecordList;
    }
}
