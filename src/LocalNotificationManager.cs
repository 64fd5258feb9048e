/*
 * Schedules and cancels local push notifications built from game data: stamina refill, activity
 * start, online event and timed stamina packages. Each type has a builder that returns
 * NotificationInfo records holding a key, a text and the seconds until firing.
 * PushNotificationByType drops records that fall in the night window and passes the rest to the
 * platform implementation. CancelNotificationByType rebuilds the same records and cancels them by
 * key and text. The implementation is created lazily: AndroidLocalPushNotification on Android, a
 * no-op stub elsewhere. The on/off switch is stored in PlayerPrefs; turning it on reschedules the
 * list and turning it off cancels it.
 */
using Game;
using System.Collections.Generic;
using System;
using UnityEngine;

public class LocalNotificationManager
{
    private static LocalNotificationManager.LocalPushNotification m_Implement;
    private static bool _isSpcTimeNotifyEnable = false;

    #region interface
    /// <summary>
    /// Contract the manager calls: Send takes a key, a text and a delay in seconds, and Cancel
    /// takes the same key and text.
    /// </summary>
    public interface LocalPushNotification
    {
        void Send(int key, string text, int second);
        void Cancel(int key, string text);
        void CancelAll();
    }

    /// <summary>
    /// No-op back end for non-Android platforms, so callers never need a platform check.
    /// </summary>
    public class DummyPushNotification : LocalPushNotification
    {
        public DummyPushNotification() { }

        public void Send(int key, string text, int second)
        {
        }

        public void Cancel(int key, string text)
        {
        }

        public void CancelAll()
        {
        }
    }
    #endregion

    private class NotificationInfo
    {
        public int key;
        public string content;
        public long time; // 当前时间至下次触发时间差（秒）
    }

    #region public members
    /// <summary>
    /// Stamina uses key 0 and the online event key 1. Timed stamina packages take consecutive keys
    /// from StaPackageKey_Min upward, and activity notifications use the activity ID as their key.
    /// </summary>
    public static int StaminaNotifyKey = 0;
    public static int OnlineEventNotifyKey = 1;
    public static int StaPackageKey_Min = 100;
    public static int StaPackageKey_Max = 115;
    #endregion

    #region Property
    /// <summary>
    /// Created on first access and then reused, so the platform test runs only once.
    /// </summary>
    private static LocalNotificationManager.LocalPushNotification Implement
    {
        get
        {
            if (null == m_Implement)
            {
                if (RuntimePlatform.Android == Application.platform)
                {
                    m_Implement = new AndroidLocalPushNotification();
                }
                else
                {
                    m_Implement = new LocalNotificationManager.DummyPushNotification();
                }
            }
            return m_Implement;
        }
    }

    /// <summary>
    /// Stored as 1 or 0 under "SpcTimeNotifyState". Reads as false when that key has never been
    /// written.
    /// </summary>
    public static bool isSpcTimeNotifyEnable
    {
        get
        {
            if (PlayerPrefs.HasKey("SpcTimeNotifyState"))
            {
                return PlayerPrefs.GetInt("SpcTimeNotifyState") == 1 ? true : false;
            }
            else
            {
                return false;
            }
        }

        set
        {
            PlayerPrefs.SetInt("SpcTimeNotifyState", value ? 1 : 0);
        }
    }
    private static bool _isPushNotifyEnable = true;
    /// <summary>
    /// Reads as true when "NotificationState" has never been written. The setter saves the flag
    /// first, then either rebuilds and schedules the list or cancels it, so a change takes effect
    /// at once.
    /// </summary>
    public static bool IsPushNotifyEnable
    {
        get
        {
            if (PlayerPrefs.HasKey("NotificationState"))
            {
                return PlayerPrefs.GetInt("NotificationState") == 1 ? true : false;
            }
            else
            {
                // 没设置的时候默认为开启
                return true;
            }
        }
        set
        {
            PlayerPrefs.SetInt("NotificationState", value ? 1 : 0);
            if (true == value)
            {
                SetCurrentNotificationList();
            }
            else
            {
                CancelAllnotification();
            }
        }
    }
    #endregion

    public enum NotificationType
    {
        Statmina = 0,
        ActBattle = 1,  // 活动开启提示
        OnlineEvent = 2,
        StaPackage = 3  // 定时领取体力礼包
    }

    /// <summary>
    /// 推送某类型的通知
    /// </summary>
    /// <param name="type"> 根据type获取信息并推送</param>
    public static void PushNotificationByType(LocalNotificationManager.NotificationType type)
    {
        // With notifications switched off, nothing is built or sent.
        if (!IsPushNotifyEnable)
        {
            return;
        }

        List<LocalNotificationManager.NotificationInfo> info = new List<LocalNotificationManager.NotificationInfo>();
        if (type == NotificationType.Statmina)
        {
            LocalNotificationManager.NotificationInfo tmpInfo = GetStaminaNotify();
            if (null != tmpInfo)
            {
                info.Add(tmpInfo);
            }
        }
        else if (type == NotificationType.ActBattle)
        {
            // List builders replace the empty list. The stamina builder returns a single item or
            // null, which is why the null check above is needed.
            info = GetActivityNotify();
        }
        else if (type == NotificationType.OnlineEvent)
        {
            info = GetOnlineEventNotify();
        }
        else if (type == NotificationType.StaPackage)
        {
            info = GetStaminaPackageNotify(StaPackageKey_Min, StaPackageKey_Max);
        }

        // 遍历动态列表，移除触发时间落在夜间不允许推送时段内的通知
        DateTime nowTime = DateTime.Now;
        // Example with a night start of 22 and an end of 8: a trigger at 23:10 has hour 23 > 22
        // and is removed. One at 22:50 is kept, and one at 07:30 has hour 7 < 8 and is removed.
        // After RemoveAt, i-- keeps the index on the element that slid into slot i.
        for (int i = 0; i < info.Count; i++)
        {
            // Uses local device time, while the activity and package builders measure their delays
            // against ServerTime.Now.
            DateTime pushTime = nowTime.AddSeconds(info[i].time);
            if (pushTime.Hour > GameApp.Instance.SelfData.NightNotificationStartTime || pushTime.Hour < GameApp.Instance.SelfData.NightNotificationEndTime)
            {
                info.RemoveAt(i);
                i--;
            }
        }

        foreach (var item in info)
        {
            Implement.Send(item.key, item.content, (int)item.time);
        }
    }

    /// <summary>
    /// 取消某类型的通知
    /// </summary>
    /// <param name="type"> 根据type获取信息并取消推送</param>
    public static void CancelNotificationByType(NotificationType type)
    {
        // Records are rebuilt from current game data, so cancellation uses the keys and texts that
        // this data gives now. A stamina record is produced only while StaminaFullRegenSeconds is
        // above zero.
        List<LocalNotificationManager.NotificationInfo> info = new List<LocalNotificationManager.NotificationInfo>();
        if (type == NotificationType.Statmina)
        {
            LocalNotificationManager.NotificationInfo tmpInfo = GetStaminaNotify();
            if (null != tmpInfo)
            {
                info.Add(tmpInfo);
            }
        }
        else if (type == NotificationType.ActBattle)
        {
            info = GetActivityNotify();
        }
        else if (type == NotificationType.OnlineEvent)
        {
            info = GetOnlineEventNotify();
        }
        else if (type == NotificationType.StaPackage)
        {
            info = GetStaminaPackageNotify(StaPackageKey_Min, StaPackageKey_Max);
        }

        foreach (var item in info)
        {
            Implement.Cancel(item.key, item.content);
        }
    }

    /// <summary>
    /// 通过key和content取消通知
    /// </summary>
    /// <param name="key"> 通知的key</param>
    /// <param name="content"> 通知的内容</param>
    public static void CancelNotificationByKey(int key, string content)
    {
        Implement.Cancel(key, content);
    }

    /// <summary>
    /// 取消所有已发通知
    /// </summary>
    public static void CancelAllnotification()
    {
        // Covers stamina, online event and stamina package notifications. Activity notifications
        // are not part of this set.
        CancelNotificationByType(NotificationType.Statmina);
        CancelNotificationByType(NotificationType.OnlineEvent);
        CancelNotificationByType(NotificationType.StaPackage);
    }

    /// <summary>
    /// 设置通知列表：
    /// 取消已有的通知
    /// 按照服务器数据重新初始化通知
    /// </summary>
    public static void SetCurrentNotificationList()
    {
        // Cancels first, then schedules the same three types from current data.
        CancelAllnotification();

        PushNotificationByType(NotificationType.Statmina);
        PushNotificationByType(NotificationType.OnlineEvent);
        PushNotificationByType(NotificationType.StaPackage);
    }

    private static NotificationInfo GetStaminaNotify()
    {
        NotificationInfo info = null;
        // Only UnityException is caught and logged, and the method then returns null.
        try
        {
            if (GameApp.Instance.SelfData.StaminaFullRegenSeconds > 0)
            {
                info = new NotificationInfo();
                info.key = StaminaNotifyKey;
                info.content = MainUIGeneral.FormatString(5007001);
                info.time = GameApp.Instance.SelfData.StaminaFullRegenSeconds ;
            }
        }
        catch (UnityException e)
        {
            Debug.LogException(e);
        }

        return info;
    }

    private static List<NotificationInfo> GetActivityNotify()
    {
        List<NotificationInfo> infoList = new List<NotificationInfo>();
        try
        {
            // A record is made only for LevelGroup activities that start today and are still in
            // the Before state. The delay is NextStartTime minus server now, converted to whole
            // seconds.
            List<Game.Activity> ActBattle = GameApp.Instance.ActivityData.GetTypeOfActivities(ActivityType.LevelGroup);

            foreach (var activity in ActBattle)
            {
                if (activity.IsStartToday && activity.CheckStatus == Game.Activity.StatusKind.Before)
                {
                    TimeSpan timeSpan = activity.NextStartTime - ServerTime.Now;

                    NotificationInfo info = new NotificationInfo();
                    info.key = activity.Info.m_ID;
                    info.content = MainUIGeneral.FormatString(5007002);
                    info.time = Convert.ToInt64(timeSpan.TotalSeconds);

                    infoList.Add(info);
                }
            }
        }
        catch (UnityException e)
        {
            Debug.LogException(e);
        }

        return infoList;
    }

    private static List<NotificationInfo> GetOnlineEventNotify()
    {
        List<NotificationInfo> infoList = new List<NotificationInfo>();
        try
        {
            OnlineEvent tmpEventData = GameApp.Instance.ActivityData.OnlineEvent;
            if (null != tmpEventData)
            {
                if (tmpEventData.SecondsLeft > 0f)
                {
                    // Fires 12 hours (43200 s) after the remaining event time runs out. With
                    // SecondsLeft of 600, the delay is 43800 seconds.
                    float eventLastTime = 12 * 3600f;
                    NotificationInfo info = new NotificationInfo();
                    info.key = OnlineEventNotifyKey;
                    info.content = MainUIGeneral.FormatString(5025105);
                    info.time = Convert.ToInt64(tmpEventData.SecondsLeft + eventLastTime);
                    infoList.Add(info);
                }
            }
        }
        catch (UnityException e)
        {
            Debug.LogException(e);
        }

        return infoList;
    }

    /// <summary>
    /// Builds notifications for the configured stamina package times, repeating them day after day
    /// until the key range is used up.
    /// </summary>
    private static List<NotificationInfo> GetStaminaPackageNotify(int minKey, int maxKey)
    {
        List<NotificationInfo> infoList = new List<NotificationInfo>();
        try
        {
            List<StaPackageSetting> staPackage = CommonData.Instance.GameSettings.GetStaminaPackages();
            int staPackageCount = staPackage.Count;
            int tmpKey = minKey;
            DateTimeOffset now = ServerTime.Now;

            // 记录今日的触发时间
            List<long> timeStamp = new List<long>();
            // Seconds from server now to each package's hour and minute today. The value is zero
            // or negative when that time has already passed.
            for (int i = 0; i < staPackage.Count; i++)
            {
                DateTimeOffset nowTime = new DateTimeOffset(now.Year, now.Month, now.Day, staPackage[i].m_StartTime.Hour, staPackage[i].m_StartTime.Minu, 0, now.Offset);
                TimeSpan nextSpan = nowTime - now;
                timeStamp.Add((long)Convert.ToInt32(nextSpan.TotalSeconds));
            }

            // 按天计算，从今天往后推，直到key用完
            long daySecs = 86400;
            long dayCnt = 0;
            // Each pass adds one more day (86400 s) to every offset, skips offsets that are still
            // not in the future, and numbers the records from minKey. The key limit is checked
            // only between days. With two packages both still ahead today and keys 100 to 115,
            // days 0 to 7 each add two records, so the keys run from 100 to 115. With no packages,
            // the loop does not run.
            while (tmpKey < maxKey && staPackage.Count > 0)
            {
                for (int i = 0; i < staPackage.Count; i++)
                {
                    long tr = timeStamp[i] + dayCnt * daySecs;
                    if (tr <= 0)
                    {
                        continue;
                    }

                    NotificationInfo info = new NotificationInfo();
                    info.key = tmpKey;
                    info.content = MainUIGeneral.FormatString(5025204);
                    info.time = Convert.ToInt64(tr);
                    infoList.Add(info);
                    tmpKey++;
                }
                dayCnt++;
            }
        }
        catch (UnityException e)
        {
            Debug.LogException(e);
        }

        return infoList;
    }
}
