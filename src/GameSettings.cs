/*
 * Parses a text table of named settings, each made of a key and a JSON value, and offers typed
 * readers over it. ParseText fills m_Data, and every getter goes through Get, which returns null
 * for an unknown key. Some getters return 0, an empty list or null when their record is missing.
 * Others dereference the record at once, so they expect it to exist. Function.Setting and
 * StaPackageSetting are built from the elements of the FunctionOpen and StaminaPackage arrays.
 */
using System;
using System.Collections.Generic;

public class GameSettings : GUtTable {
    public GameSettings(string fn) : base(fn) {}


    /// <summary>
    /// Built from FunctionOpen on first access and then cached, so later reads return the same
    /// dictionary even if ParseText runs again. A repeated ID replaces the earlier setting.
    /// </summary>
    public Dictionary<string, Function.Setting> Settings {
        get {
            if (m_Settings == null) {
                m_Settings = new Dictionary<string, Function.Setting>();
                List<JSONObject> lstSettings = GetFunctionSettings();
                foreach (var record in lstSettings) {
                    Function.Setting setting = new Function.Setting();
                    setting.Serialize(record);
                    m_Settings[setting.m_ID] = setting;
                }
            }
            return m_Settings;
        }
    }

    public JSONObject Get(string key) {
        JSONObject result;
        return m_Data.TryGetValue(key, out result) ? result : null;
    }

    /// <summary>
    /// Only CRLF separates lines, and only lines that start with a double quote are read. Each line
    /// is split at its first comma into key and value, and both parts are trimmed of commas and
    /// quotes at either end. For example, "Key",123 becomes key Key and value 123, which is then
    /// parsed as JSON. Lines without a comma are skipped. Returns false only for empty text.
    /// </summary>
    public override bool ParseText(string text, bool replace_comma) {
        if (text.Length == 0) return false;

        string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines) {
            if (line.Length == 0 || line[0] != '"') continue;

            string[] buf = line.Split(new char[]{ ',' }, 2);
            if (buf.Length > 1) {
                for (int i=0; i<buf.Length; i++) {
                    buf[i] = buf[i].Trim(new char[] {',', '"'});
                }
                // A duplicate is logged and skipped, so the first value for a key is kept and
                // parsing continues.
                if (m_Data.ContainsKey(buf[0])) {
                    GLib.GUtDebug.Print(string.Format("Duplicate Game Setting ID:{0}", buf[0]), GLib.DebugLevel.Error);
                    continue;
                }

                JSONObject value = new JSONObject(buf[1]);
                m_Data.Add(buf[0], value);
            }
        }
        return true;
    }

    /// <summary>
    /// Needs the MaxHonorValue record to exist. Convert.ToInt32 rounds to the nearest integer (2.7
    /// becomes 3), whereas the (int) casts in the other getters truncate (2.7 becomes 2).
    /// </summary>
    public int GetMaxHonorValue() {
        JSONObject jsValue = Get("MaxHonorValue");
        return Convert.ToInt32(jsValue.n);
    }

    /// <summary>
    /// Reads PVPData.rankRange as a list of numbers, each rounded.
    /// </summary>
    public List<int> GetRankRange() {
        JSONObject data = Get("PVPData");
        JSONObject rankRange = data.GetField("rankRange");
        List<int> result = new List<int>();
        for (int i = 0; i < rankRange.list.Count; ++i) {
            result.Add(Convert.ToInt32((rankRange.list[i] as JSONObject).n));
        }
        return result;
    }

    public int GetVitalityRecoveryPrice() {
        JSONObject jsValue = Get("VitalityRecoveryPrice");
        return Convert.ToInt32(jsValue.n);
    }

    public int GetVitalityCost() {
        JSONObject data = Get("PVPData");
        JSONObject jsValue = data.GetField("vitalityCost");
        return Convert.ToInt32(jsValue.n);
    }

    /// <summary>
    /// Each inner array of PlayerInitialData.card becomes one list, with its values truncated.
    /// </summary>
    public List<List<int>> GetCreatPlayerCards() {
        List<List<int>> result = new List<List<int>>();
        JSONObject data = Get("PlayerInitialData");
        JSONObject cardData = data.GetField("card");
        foreach (JSONObject list in cardData.list) {
            List<int> card = new List<int>();
            foreach (JSONObject item in list.list) {
                card.Add((int)item.n);
            }
            result.Add(card);
        }
        return result;
    }

    /// <summary>
    /// The result is [1.0, good, excellent]. Each bonus chance is the second element of its array,
    /// read as a percentage, so 25 becomes 0.25. Both arrays need at least two elements.
    /// </summary>
    public List<float> GetFeedCardRatio() {
        List<float> result = new List<float>();
        result.Add(1.0f); // 普通
        JSONObject data = Get("FeedingExpBonusChance");
        JSONObject goodJS = data.GetField("Good");
        JSONObject chanceData = (JSONObject)goodJS.list[1];
        result.Add((float)chanceData.n / 100); // 良成功率
        JSONObject excellentJS = data.GetField("Excellent");
        chanceData = (JSONObject)excellentJS.list[1];
        result.Add((float)chanceData.n / 100); // 优成功率
        return result;
    }

    /// <summary>
    /// In this and the next three training getters, dataKey selects which record supplies the
    /// field.
    /// </summary>
    public string GetTrainingTeacherIconName(string dataKey) {
        string iconName;
        JSONObject data = Get(dataKey);
        JSONObject iconData = data.GetField("teacherIcon");
        iconName = iconData.str;
        return iconName;
    }

    public List<int> GetTrainingFightCardData(string dataKey) {
        List<int> outData = new List<int>();
        JSONObject data = Get(dataKey);
        JSONObject fightCrad = data.GetField("trainingCards");
        foreach (JSONObject s in fightCrad.list) {
            outData.Add((int)s.n);
        }
        return outData;
    }

    public List<int> GetTrainingLevelGroupID(string dataKey) {
        List<int> outData = new List<int>();
        JSONObject data = Get(dataKey);
        JSONObject iconData = data.GetField("trainingLevelGroupID");
        foreach (JSONObject s in iconData.list) {
            outData.Add((int)s.n);
        }
        return outData;
    }

    public List<string> GetTrainingMainSteps(string dataKey) {
        List<string> outData = new List<string>();
        JSONObject data = Get(dataKey);
        JSONObject iconData = data.GetField("MainSteps");
        foreach (JSONObject s in iconData.list) {
            outData.Add(s.str);
        }
        return outData;
    }

    /// <summary>
    /// Returns an empty string only when the URL record is missing; the key itself must exist
    /// inside that record.
    /// </summary>
    public string URL(string key) {
        JSONObject value = null;
        if (!m_Data.TryGetValue("URL", out value))
            return string.Empty;
        JSONObject v = value.GetField(key);
        return v.str;
    }

    public int GetAssistReward(string assistType) {
        int value = 0;
        JSONObject jsReward = Get("AssistReward");
        JSONObject jsValue = jsReward.GetField(assistType);
        value = Convert.ToInt32(jsValue.n);
        return value;
    }

    /// <summary>
    /// Walks OperatorPayments, then the operator's enum name, then the platform's enum name. A
    /// missing record or operator entry gives an empty list, but once the operator is found the
    /// platform entry must exist. Each entry is parsed as a PaymentKind name, ignoring case, and
    /// Enum.Parse throws ArgumentException for a name that is not in the enum.
    /// </summary>
    public List<Game.PaymentKind> OperatorPayments(Game.OperatorKind op, Game.PlatformKind pl) {
        List<Game.PaymentKind> payments = new List<Game.PaymentKind>();
        JSONObject jsData = Get("OperatorPayments");
        if (jsData != null) {
            JSONObject opData = jsData.GetField(op.ToString());
            if (opData != null) {
                JSONObject plData = opData.GetField(pl.ToString());
                foreach (JSONObject jsValue in plData.list) {
                    payments.Add((Game.PaymentKind)Enum.Parse(typeof(Game.PaymentKind), jsValue.str, ignoreCase: true));
                }
            }
        }
        return payments;
    }

    /// <summary>
    /// This getter and the similar ones below return 0 when their record is missing.
    /// </summary>
    public int GetSurpassLevelPerTimes() {
        JSONObject jsData = Get("SurpassLevel");
        return (jsData != null) ? Convert.ToInt32(jsData.n) : 0;
    }

    public int GetQuickBattleMaxFreeTimes() {
        JSONObject jsData = Get("QuickBattleMaxFreeTimes");
        return (jsData != null) ? Convert.ToInt32(jsData.n) : 0;
    }

    public int GetQuickBattleSilverCost() {
        JSONObject jsData = Get("QuickBattleCost");
        return (jsData != null) ? Convert.ToInt32(jsData.n) : 0;
    }

    /// <summary>
    /// Returns 0 when QuickBattleData is missing; if the record is present, StartLevel must exist
    /// in it.
    /// </summary>
    public int GetQuickBattleLevelThreshold() {
        int levelThreshold = 0;
        JSONObject data = Get("QuickBattleData");
        if (data != null) {
            JSONObject startLevelData = data.GetField("StartLevel");
            levelThreshold = Convert.ToInt32(startLevelData.n);
        }
        return levelThreshold;
    }

    public int GetReikiLootCost() {
        JSONObject jsData = Get("ReikiLootCost");
        return (jsData != null) ? Convert.ToInt32(jsData.n) : 0;
    }

    /// <summary>
    /// Returns an empty array when ReikiLevel is missing; otherwise one rounded integer per
    /// element, in order.
    /// </summary>
    public int[] GetReikiLevels() {
        JSONObject jsData = Get("ReikiLevel");
        int[] levels = new int[0];
        if (jsData != null) {
            levels = new int[jsData.list.Count];
            for (var i = 0; i < jsData.list.Count; ++i) {
                levels[i] = Convert.ToInt32(((JSONObject)jsData.list[i]).n);
            }
        }
        return levels;
    }

    /// <summary>
    /// Returns an empty list when FunctionOpen is missing.
    /// </summary>
    public List<JSONObject> GetFunctionSettings() {
        JSONObject jsData = Get("FunctionOpen");
        List<JSONObject> settings = new List<JSONObject>();
        if (jsData != null) {
            for (var i = 0; i < jsData.list.Count; ++i) {
                settings.Add(jsData.list[i] as JSONObject);
            }
        }
        return settings;
    }

    public List<StaPackageSetting> GetStaminaPackages() {
        List<StaPackageSetting> settings = new List<StaPackageSetting>();
        JSONObject jsData = Get("StaminaPackage");
        if (jsData != null) {
            for (int i = 0; i < jsData.list.Count; ++i) {
                StaPackageSetting setting = new StaPackageSetting();
                setting.Seralize(jsData.list[i] as JSONObject);
                settings.Add(setting);
            }
        }
        return settings;
    }

    /// <summary>
    /// Returns the first package, in array order, whose window contains the time, or null if none
    /// does. The packages are parsed again on every call.
    /// </summary>
    public StaPackageSetting GetStaminaPackage(DateTimeOffset time) {
        StaPackageSetting result = null;
        JSONObject jsData = Get("StaminaPackage");
        if (jsData != null) {
            for (int i = 0; i < jsData.list.Count; ++i) {
                StaPackageSetting setting = new StaPackageSetting();
                setting.Seralize(jsData.list[i] as JSONObject);
                if (setting.CompareTimeRange(time)) {
                    result = setting;
                    break;
                }
            }
        }
        return result;
    }

    Dictionary<string, Function.Setting> m_Settings;
    Dictionary<string, JSONObject> m_Data = new Dictionary<string, JSONObject>();
}

public sealed class Function {
    public enum Condition {
        Rank = 0,
        Level,
        LevelGroup,
        None,
    }

    public class Setting {
        public Setting() {
            m_ID = string.Empty;
            m_Condition = Condition.None;
            m_Value = 0;
            m_InfoID = 0;
            m_NoteID = 0;
            m_TitleID = 0;
            m_PageEnter = string.Empty;
            m_MarkName = string.Empty;
            m_MarkType = 0;
        }
        /// <summary>
        /// This constructor leaves m_NoteID, m_TitleID and m_MarkType at 0 and the other string
        /// fields null, while the parameterless one sets those strings to empty.
        /// </summary>
        public Setting(string id, Condition confition, int value, int infoID) {
            m_ID = id;
            m_Condition = confition;
            m_Value = value;
            m_InfoID = infoID;
        }

        /// <summary>
        /// Every listed field must be present. Condition is matched to the enum name with case
        /// counted, so "Level" parses but "level" throws. The MarkButton field fills m_MarkName.
        /// </summary>
        public void Serialize(JSONObject data) {
            m_ID = data.GetField("ID").str;
            m_Condition = (Condition)Enum.Parse(typeof(Condition), data.GetField("Condition").str);
            m_Value = Convert.ToInt32(data.GetField("Value").n);
            m_InfoID = Convert.ToInt32(data.GetField("InfoID").n);
            m_TitleID = Convert.ToInt32(data.GetField("TitleID").n);
            m_NoteID = Convert.ToInt32(data.GetField("NoteID").n);
            m_PageEnter = data.GetField("PageEnter").str;
            m_MarkName = data.GetField("MarkButton").str;
            m_MarkType = Convert.ToInt32(data.GetField("MarkType").n);
        }

        public string m_ID;
        public Condition m_Condition;
        public int m_Value;
        public int m_InfoID;
        public int m_NoteID;
        public int m_TitleID;
        public string m_PageEnter;
        public string m_MarkName;
        public int m_MarkType;
    }
}

public sealed class StaPackageSetting {
    public StaPackageSetting() {
        m_Stamina = 0;
        m_StartTime = new Time();
        m_EndTime = new Time();
    }

    public void Seralize(JSONObject data) {
        m_Stamina = Convert.ToInt32(data.GetField("Stamina").n);
        m_StartTime.TimeStr = data.GetField("StartTime").str;
        m_EndTime.TimeStr = data.GetField("EndTime").str;
    }

    /// <summary>
    /// Compares hour and minute only, ignoring the date, the seconds and the offset, and both ends
    /// count as inside. With a 12:00 to 14:30 window, 14:30 matches and 14:31 does not.
    /// </summary>
    public bool CompareTimeRange(DateTimeOffset time) {
        bool bUp = time.Hour > m_StartTime.Hour || (time.Hour == m_StartTime.Hour && time.Minute >= m_StartTime.Minu);
        bool bDown = time.Hour < m_EndTime.Hour || (time.Hour == m_EndTime.Hour && time.Minute <= m_EndTime.Minu);
        return bUp && bDown;
    }

    public class Time {
        private string[] m_SplitStr = null;
        private string m_TimeStr = string.Empty;

        public Time(){ }

        public string TimeStr {
            get { return m_TimeStr; }
            // Splitting on ':' turns "08:30" into Hour 8 and Minu 30. Both are parsed again on
            // every read, so TimeStr must be set before they are used.
            set {
                m_TimeStr = value;
                m_SplitStr = m_TimeStr.Split(new char[] { ':' });
            }
        }

        public int Hour {
            get { return Convert.ToInt32(m_SplitStr[0]); }
        }
        public int Minu {
            get { return Convert.ToInt32(m_SplitStr[1]); }
        }
    }

    public int m_Stamina;
    public Time m_StartTime;
    public Time m_EndTime;
}
