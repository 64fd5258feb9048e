/*
 * Turns Table/Announcement rows into AnnouncementInfo entries keyed by their id, keeping the first
 * row for each id. GetTypeOfAnnouncements then filters them by kind and by start time against
 * ServerTime.Now.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public enum AnnouncementKind
{
    Common = 0,
}

/// <summary>
/// One announcement of Table/Announcement. Columns: ID, Kind (AnnouncementKind), StartTime
/// (DateTimeOffset text), Announcement (the text; "&lt;br&gt;" marks a line break).
/// </summary>
public class AnnouncementInfo : GUtEntry
{
    public AnnouncementInfo()
    {
    }

    public override void Serialize(string[] row)
    {
        int col = -1;
        m_ID = _ToInt32(row, ++col, 0);
        m_Kind = (AnnouncementKind)_ToInt32(row, ++col, 0);
        // A missing or unreadable StartTime cell leaves m_StartTime at its default,
        // DateTimeOffset.MinValue, so the announcement counts as already started.
        ++col;
        if (col < row.Length)
        {
            DateTimeOffset.TryParse(row[col], CultureInfo.InvariantCulture, DateTimeStyles.None, out m_StartTime);
        }
        // The pre-increment moves to the text column, and a short row gets empty text instead of
        // an index error.
        m_Announcement = ++col < row.Length ? row[col] : string.Empty;
    }

    public DateTimeOffset StartTime
    {
        get { return m_StartTime; }
    }

    public int m_ID;
    public AnnouncementKind m_Kind;
    private DateTimeOffset m_StartTime;
    public string m_Announcement = string.Empty;
}

public class AnnouncementTable : GUtTable
{
    public AnnouncementTable(string fn) : base(fn)
    {
    }

    protected override GUtEntry _MakeEntry(int iKey)
    {
        // A duplicate key returns null, so only the first row for an id is kept.
        if (m_Data.ContainsKey(iKey))
        {
            return null;
        }

        AnnouncementInfo entry = new AnnouncementInfo();

        m_Data.Add(iKey, entry);
        return entry;
    }

    /// <summary>
    /// The announcements of a kind that have started by the server time, in table order.
    /// </summary>
    public List<AnnouncementInfo> GetTypeOfAnnouncements(AnnouncementKind kind)
    {
        DateTimeOffset now = ServerTime.Now;
        List<AnnouncementInfo> result = new List<AnnouncementInfo>();
        foreach (AnnouncementInfo info in m_Data.Values)
        {
            // The comparison is <=, so an announcement whose start equals now is included.
            if (info.m_Kind == kind && info.StartTime <= now)
            {
                result.Add(info);
            }
        }
        return result;
    }

    private Dictionary<int, AnnouncementInfo> m_Data = new Dictionary<int, AnnouncementInfo>();
}
