using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// Fetches the activity definitions and the activities running now. The reply's "table" is the
    /// text of the Activity table (the format of Resources/Table files: a header row, then one row
    /// a line, tab-separated, the activity ID first); "activityIDs" lists the running activities and
    /// "times" gives a Unix time (seconds) for each of them, at the same index.
    /// </summary>
    public class GetActivityEventsMsg : WebMsg
    {
        public List<ActivityInfo> m_ActivityInfoList = new List<ActivityInfo>();
        public List<int> m_ActivityIDs = new List<int>();
        public List<long> m_Times = new List<long>();

        public GetActivityEventsMsg() : base("activity/getEvents") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                // The definitions are read by an ActivityTable of their own, the same way the
                // local tables are read; the reply's entries then replace the shared table's.
                m_ActivityInfoList = new List<ActivityInfo>();
                string text = string.Empty;
                serializer.Serialize("table", ref text);
                if (!string.IsNullOrEmpty(text))
                {
                    ActivityTable table = new ActivityTable("Table/Activity");
                    table.ParseText(text);
                    foreach (ActivityInfo info in table.Data.Values)
                    {
                        m_ActivityInfoList.Add(info);
                    }
                }

                m_ActivityIDs = new List<int>();
                JSONObject ids = new JSONObject();
                serializer.Serialize("activityIDs", ref ids);
                foreach (JSONObject id in ids.list)
                {
                    m_ActivityIDs.Add((int)id.n);
                }

                m_Times = new List<long>();
                JSONObject times = new JSONObject();
                serializer.Serialize("times", ref times);
                foreach (JSONObject time in times.list)
                {
                    m_Times.Add((long)time.n);
                }
            }
            return true;
        }
    }
}
