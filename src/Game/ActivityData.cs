using System;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// The events the server announces (activities, purchases, store, prepaid and PVP events,
    /// bulletins, online gifts), kept by GameApp and judged against the server time.
    /// </summary>
    public class ActivityData
    {
        public ActivityData()
        {
        }

        /// <summary>
        /// Running activities by activity id, rebuilt by MessageHandler.GetActivityEvents.
        /// </summary>
        public Dictionary<int, Activity> Activities
        {
            get { return m_Activities; }
        }

        public List<Activity> GetTypeOfActivities(ActivityType type)
        {
            List<Activity> result = new List<Activity>();
            foreach (Activity activity in m_Activities.Values)
            {
                if (activity.Type == type)
                {
                    result.Add(activity);
                }
            }
            return result;
        }

        /// <summary>
        /// The first available activity of any of the types, or null.
        /// </summary>
        public Activity GetFirstTypeOfActivity(List<ActivityType> types)
        {
            foreach (Activity activity in m_Activities.Values)
            {
                if (types.Contains(activity.Type) && activity.IsAvailable)
                {
                    return activity;
                }
            }
            return null;
        }

        /// <summary>
        /// The bonuses of the card activities as factors (1 without an available activity), e.g.
        /// 1.5 for an activity whose factor is 150.
        /// </summary>
        public float CardExpBonus { get { return _GetBonus(ActivityType.CardExp); } }
        public float FeedFeeBonus { get { return _GetBonus(ActivityType.CardFeedFee); } }
        public float RankupFeeBonus { get { return _GetBonus(ActivityType.CardRankupFee); } }
        public float CardPriceBonus { get { return _GetBonus(ActivityType.CardSalePrice); } }
        public float SkillupBonus { get { return _GetBonus(ActivityType.CardSkill); } }

        private float _GetBonus(ActivityType type)
        {
            foreach (Activity activity in m_Activities.Values)
            {
                if (activity.Type == type && activity.IsAvailable)
                {
                    return activity.BonusFactor / 100f;
                }
            }
            return 1f;
        }

        /// <summary>
        /// True once the server time reaches the next change of any activity (a start or an end),
        /// so the activities have to be fetched again; true before the first fetch.
        /// </summary>
        public bool Expired
        {
            get { return ServerTime.Now >= m_ExpiredTime; }
        }

        public void UpdateExpiredTime()
        {
            m_ExpiredTime = DateTimeOffset.MaxValue;
            foreach (Activity activity in m_Activities.Values)
            {
                DateTimeOffset change = activity.IsAvailable ? activity.EndTime : activity.NextStartTime;
                if (change < m_ExpiredTime)
                {
                    m_ExpiredTime = change;
                }
            }
        }

        public ActivityPurchase GetActivityPurchase(int activityID)
        {
            ActivityPurchase purchase = null;
            m_Purchases.TryGetValue(activityID, out purchase);
            return purchase;
        }

        /// <summary>
        /// Purchases whose level group is still open.
        /// </summary>
        public List<ActivityPurchase> GetAvaliablePurchases()
        {
            List<ActivityPurchase> result = new List<ActivityPurchase>();
            foreach (ActivityPurchase purchase in m_Purchases.Values)
            {
                if (purchase.IsOpen)
                {
                    result.Add(purchase);
                }
            }
            return result;
        }

        /// <summary>
        /// Each purchase replaces the one held for its activity.
        /// </summary>
        public void UpdateActivityPurchase(List<ActivityPurchase> purchases)
        {
            foreach (ActivityPurchase purchase in purchases)
            {
                m_Purchases[purchase.m_ActivityID] = purchase;
            }
        }

        public List<StoreEvent> StoreEvents
        {
            set { m_StoreEvents = value; }
        }

        public StoreEvent GetAvailableStoreEvent()
        {
            DateTimeOffset now = ServerTime.Now;
            foreach (StoreEvent ev in m_StoreEvents)
            {
                if (ev.startTime <= now && now < ev.endTime)
                {
                    return ev;
                }
            }
            return null;
        }

        public List<PrepaidEvent> PrepaidEvents
        {
            set { m_PrepaidEvents = value; }
        }

        public PrepaidEvent GetAvailablePrepaidEvent()
        {
            DateTimeOffset now = ServerTime.Now;
            foreach (PrepaidEvent ev in m_PrepaidEvents)
            {
                if (ev.startTime <= now && now < ev.endTime)
                {
                    return ev;
                }
            }
            return null;
        }

        public List<PVPEvent> PVPEvents
        {
            set { m_PVPEvents = value; }
        }

        public bool PVPEventsIsEmpty()
        {
            return m_PVPEvents.Count == 0;
        }

        public PVPEvent GetAvailablePVPEvent()
        {
            DateTimeOffset now = ServerTime.Now;
            foreach (PVPEvent ev in m_PVPEvents)
            {
                if (ev.m_StartTime <= now && now < ev.m_EndTime)
                {
                    return ev;
                }
            }
            return null;
        }

        /// <summary>
        /// The event that ended last before the server time (last week's), or null.
        /// </summary>
        public PVPEvent GetLastPVPEvent()
        {
            DateTimeOffset now = ServerTime.Now;
            PVPEvent last = null;
            foreach (PVPEvent ev in m_PVPEvents)
            {
                if (ev.m_EndTime <= now && (last == null || ev.m_EndTime > last.m_EndTime))
                {
                    last = ev;
                }
            }
            return last;
        }

        public List<Bulletin> Bulletins
        {
            get { return m_Bulletins; }
            set { m_Bulletins = value; }
        }

        /// <summary>
        /// Set when new bulletins arrive, so the lobby shows them once.
        /// </summary>
        public bool BulletinsDirty
        {
            get { return m_BulletinsDirty; }
            set { m_BulletinsDirty = value; }
        }

        /// <summary>
        /// Bulletins of a kind in effect at the server time; with includeUpcoming also those that
        /// have not started yet.
        /// </summary>
        public List<Bulletin> GetKindOfBulletins(Bulletin.Kind kind, bool includeUpcoming)
        {
            long now = ServerTime.Now.ToUnixTimeSeconds();
            List<Bulletin> result = new List<Bulletin>();
            foreach (Bulletin bulletin in m_Bulletins)
            {
                if (bulletin.m_Kind == kind && now < bulletin.m_EndUnixTime
                    && (includeUpcoming || bulletin.m_StartUnixTime <= now))
                {
                    result.Add(bulletin);
                }
            }
            return result;
        }

        public OnlineEvent OnlineEvent
        {
            get { return m_OnlineEvent; }
            set { m_OnlineEvent = value; }
        }

        public List<OnlineGift> OnlineGifts
        {
            get { return m_OnlineGifts; }
            set { m_OnlineGifts = value; }
        }

        public string OnlieGiftPeriod
        {
            get { return m_OnlineGiftPeriod; }
            set { m_OnlineGiftPeriod = value; }
        }

        public string FBFeedContent
        {
            get { return m_FBFeedContent; }
            set { m_FBFeedContent = value; }
        }

        private Dictionary<int, Activity> m_Activities = new Dictionary<int, Activity>();
        private Dictionary<int, ActivityPurchase> m_Purchases = new Dictionary<int, ActivityPurchase>();
        private DateTimeOffset m_ExpiredTime = DateTimeOffset.MinValue;
        private List<StoreEvent> m_StoreEvents = new List<StoreEvent>();
        private List<PrepaidEvent> m_PrepaidEvents = new List<PrepaidEvent>();
        private List<PVPEvent> m_PVPEvents = new List<PVPEvent>();
        private List<Bulletin> m_Bulletins = new List<Bulletin>();
        private bool m_BulletinsDirty = false;
        private OnlineEvent m_OnlineEvent = null;
        private List<OnlineGift> m_OnlineGifts = new List<OnlineGift>();
        private string m_OnlineGiftPeriod = string.Empty;
        private string m_FBFeedContent = string.Empty;
    }
}
