/*
 * Keeps a lazily created single list of pending notifications and hands each one out once the
 * player's data meets its condition. Initialize creates the list and drops the cached comparison
 * so it is bound again on next use. RegisterNotification keeps only entries whose condition is not
 * yet met. GetCurrentNotification returns the entries that are met now and removes them from the
 * pending list.
 */
using UnityEngine;
using System.Collections.Generic;
using static Function;

public class SystemNotifyManager
{
    public class Notification
    {
        /// <summary>
        /// Passed with value to PlayerData.ConditionCompare; a true result means the notification
        /// is due.
        /// </summary>
        public Condition condition;
        public int value;
        public int titleID;
        public int messageID;
        /// <summary>
        /// The page to open after the notification; SystemNotifyPage keeps it on the last entry
        /// shown only.
        /// </summary>
        public string enterPage;
        public string markName;
        /// <summary>
        /// Cast to TrainingMarkManager.MarkTpye when SystemNotifyPage sets up the mark.
        /// </summary>
        public int markType;
    }

    private delegate bool CompareFunction(Condition condition, int value);
    /// <summary>
    /// The cached bound delegate, null until first use after Initialize.
    /// </summary>
    private CompareFunction m_ConditionCompare;
    private List<Notification> m_Notifications;

    private static SystemNotifyManager m_Instance = null;

    public static SystemNotifyManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new SystemNotifyManager();
            }
            return m_Instance;
        }
    }

    private CompareFunction ConditionCompare
    {
        get
        {
            if (m_ConditionCompare == null)
            {
                // Binds to the SelfData instance present at first use, so a later change of
                // SelfData needs Initialize to reset it.
                m_ConditionCompare = new CompareFunction(Game.GameApp.Instance.SelfData.ConditionCompare);
            }
            return m_ConditionCompare;
        }
    }

    private Game.PlayerData playerData
    {
        get { return Game.GameApp.Instance.SelfData; }
    }

    /// <summary>
    /// Must run before RegisterNotification or GetCurrentNotification, which use the list. Each
    /// log-in makes new player data, so the comparison is bound again to the current one.
    /// </summary>
    public void Initialize()
    {
        m_Notifications = new List<Notification>();
        m_ConditionCompare = null;
    }

    public void RegisterNotification(params Notification[] notifications)
    {
        for (int i = 0; i < notifications.Length; ++i)
        {
            // Entries whose condition is already met are dropped here and never shown.
            if (!ConditionCompare(notifications[i].condition, notifications[i].value))
            {
                m_Notifications.Add(notifications[i]);
            }
        }
    }

    public List<Notification> GetCurrentNotification()
    {
        List<Notification> ret = new List<Notification>();
        foreach (Notification notification in m_Notifications)
        {
            if (ConditionCompare(notification.condition, notification.value))
            {
                ret.Add(notification);
            }
        }

        // Removal happens in a second loop because changing m_Notifications inside its own foreach
        // would throw.
        foreach (Notification notification in ret)
        {
            m_Notifications.Remove(notification);
        }
        return ret;
    }

}
