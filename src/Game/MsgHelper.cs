/*
 * Turns the JSON bodies of the game's web calls into game objects and back. Every message class
 * here passes its endpoint path to the WebMsg base constructor and overrides Serialize, which
 * checks serializer.WriteMode: in write mode it puts the request fields, otherwise it reads the
 * response fields into public members for the caller to pick up. MsgHelper holds the shared
 * readers. SerializeCard builds a Card through CommonData.Instance.CardInfoTable, SerializeReiki
 * builds a Reiki through SkillTable, and SerializeLevel builds an Instance, calling SerializeCard
 * for helper and gladiator cards. Nested JSON is read either by wrapping a sub-object in a new
 * GUtJsSerializeRead or by setting JasonData on one reader that is reused across a loop.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Game
{
    public static class MsgHelper
    {
        /// <summary>
        /// Boxes defaultVal and unboxes it as int, which works for an enum whose underlying type is
        /// int; an enum with another underlying type throws InvalidCastException here. The read
        /// value is turned back into T only when Serialize reports success; otherwise the caller's
        /// default is returned. For example, FormCardGroupMsg gets FormCardGroupResult.Unknown back
        /// when no "result" value is read.
        /// </summary>
        public static T ReadEnum<T>(GLib.GUtJsSerializer stream, string name, T defaultVal)
        {
            int val = (int)(object)defaultVal;
            return stream.Serialize(name, ref val) ? (T)(object)val : defaultVal;
        }

        /// <summary>
        /// Reads the creation fields into a CreateCardInfo and the other fields into locals,
        /// because the Card object only exists after CreateCard returns. The locals' starting
        /// values (0, false) are what the card gets when the serializer leaves a value untouched.
        /// Callers wrap each card JSON object in its own reader, or point a shared reader at it,
        /// before calling this.
        /// </summary>
        public static Card SerializeCard(GLib.GUtJsSerializer stream)
        {
            CreateCardInfo cardInfo = new CreateCardInfo();
            int n_Experience = 0;
            bool Valuable = false;
            bool newGot = false;
            long got = 0;
            int surpass = 0;
            stream.Serialize("id", ref cardInfo.CardID);
            stream.Serialize("infoID", ref cardInfo.InfoID);
            stream.Serialize("level", ref cardInfo.Level);
            stream.Serialize("experience", ref n_Experience);
            stream.Serialize("valuable", ref Valuable);
            stream.Serialize("newGot", ref newGot);
            stream.Serialize("gotTime", ref got);
            stream.Serialize("surpassTimes", ref surpass);

            // Only the ID, info ID and level go into creation; experience, flags, got time and
            // surpass count are applied afterwards, once a card exists.
            Card card = CommonData.Instance.CardInfoTable.CreateCard(cardInfo);
            // When CreateCard returns null the skill keys are never read and null is returned, so
            // callers must handle a null card; most of them skip it.
            if (card != null)
            {
                card.Exp = n_Experience;
                // Skill levels and skill experience are read straight into slots 0 and 1 of the
                // card's own collections, so those collections must already hold at least two
                // entries when CreateCard returns.
                stream.Serialize("skillLevel1", ref card.SkillLevelList[0]);
                stream.Serialize("skillLevel2", ref card.SkillLevelList[1]);
                card.Valuable = Valuable;
                card.NewGot = newGot;
                stream.Serialize("skillExp1", ref card.SkillExpList[0]);
                stream.Serialize("skillExp2", ref card.SkillExpList[1]);
                card.GotTime = got;
                card.SurpassTimes = surpass;
            }
            return card;
        }

        /// <summary>
        /// Builds a level Instance from an "instance" object: the pvp flag, level ID, per-round
        /// drop lists, the helper or gladiator card, the reward ratios and the event ID, then calls
        /// InitializeStaticData. Both GetInstanceMsg and EnterLevelMsg go through here.
        /// </summary>
        public static Instance SerializeLevel(GLib.GUtJsSerializeRead stream)
        {
            Instance ret = new Instance();
            List<List<Instance.DropInfo>> drop_list = new List<List<Instance.DropInfo>>();

            stream.Serialize("pvp", ref ret.m_PVP);
            stream.Serialize("levelID", ref ret.m_InfoID);
            // Starts as an empty array, so a drop list left untouched by the serializer gives zero
            // rounds, which the padding below then fills.
            JSONObject drop_array = new JSONObject(JSONObject.Type.ARRAY);
            stream.Serialize("dropList", ref drop_array);

            foreach (JSONObject round_info in drop_array.list)
            {
                // The capacity is only a hint taken from the number of rounds; the list still
                // grows to fit every item in the round.
                List<Instance.DropInfo> single_drop_list = new List<Instance.DropInfo>(drop_array.list.Count);
                foreach (JSONObject item in round_info.list)
                {
                    Instance.DropInfo info = new Instance.DropInfo();
                    // Each drop entry is a positional array read as [card ID, card level, round
                    // ID]. JSONObject keeps numbers in n, and the int cast truncates them; [301,
                    // 5, 2] gives card 301 at level 5 in round 2.
                    info.m_CardID = (int)(item.list[0] as JSONObject).n;
                    info.m_CardLv = (int)(item.list[1] as JSONObject).n;
                    info.m_RoundID = (int)(item.list[2] as JSONObject).n;
                    single_drop_list.Add(info);
                }
                drop_list.Add(single_drop_list);
            }

            // Pads the list to at least three rounds with empty lists. One round read gives max =
            // 2 and adds two empty rounds for a total of three. With three or more rounds, max is
            // zero or negative and nothing is added.
            for (int i = 0, max = 3 - drop_list.Count; i < max; ++i)
                drop_list.Add(new List<Instance.DropInfo>(0));
            ret.m_DropList = drop_list;

            int helperID = 0;
            stream.Serialize("helperID", ref helperID);
            // A helper card is only read for a positive helperID; zero, a negative value or an
            // absent key leaves every helper and gladiator field unset.
            if (helperID > 0)
            {
                JSONObject helper_desc = new JSONObject();
                stream.Serialize("helpCard", ref helper_desc);

                // "helpCard" is a nested object, so it gets its own reader and SerializeCard looks
                // up its keys inside that object rather than at the level's top.
                GLib.GUtJsSerializer readstream = new GLib.GUtJsSerializeRead(helper_desc);

                // The same helperID and helpCard fields mean the helper in normal levels and the
                // opponent gladiator in PVP levels; the IDs are stored as strings in separate
                // members.
                if (!ret.m_PVP)
                {
                    ret.m_HelperID = helperID.ToString();
                    ret.m_HelpCard = SerializeCard(readstream);
                }
                else
                {
                    ret.m_GladiatorID = helperID.ToString();
                    ret.m_GladiatorCard = SerializeCard(readstream);
                    ret.m_GladiatorEquis = new List<Card>();
                    JSONObject equiList = new JSONObject();
                    // Equipment cards are read from the level object, not from the nested helpCard
                    // object.
                    stream.Serialize("equipmentCards", ref equiList);
                    // When the equipment value is not an array, m_GladiatorEquis stays an empty
                    // list. Entries are appended whatever SerializeCard returns, a null card
                    // included.
                    if (equiList.type == JSONObject.Type.ARRAY)
                    {
                        foreach (JSONObject item in equiList.list)
                        {
                            // Each equipment object gets a fresh reader, which replaces the one
                            // used for the gladiator card.
                            readstream = new GLib.GUtJsSerializeRead(item);
                            ret.m_GladiatorEquis.Add(SerializeCard(readstream));
                        }
                    }
                }
            }
            stream.Serialize("expRatio", ref ret.m_expRatio);
            stream.Serialize("coinRatio", ref ret.m_coinRatio);
            stream.Serialize("randomMobID", ref ret.m_randomMobID);

            // The level's "eventID" key is stored as the PVP event ID.
            stream.Serialize("eventID", ref ret.m_PVPEventID);
            // Called last, after every field of the level has been read.
            ret.InitializeStaticData();
            return ret;
        }

        /// <summary>
        /// Reads a reiki object into the four arguments CreateReiki takes: id (string), index,
        /// skill_id and level (ints). The three int keys are read in one loop through a dictionary
        /// of boxed values, and each starts at 0 in case the serializer leaves it untouched.
        /// </summary>
        public static Reiki SerializeReiki(GLib.GUtJsSerializeRead stream)
        {
            Dictionary<string, object> reikidata = new Dictionary<string, object>();
            reikidata.Add("index", 0);
            reikidata.Add("skill_id", 0);
            reikidata.Add("level", 0);
            // The keys are copied to a list first because assigning into a Dictionary while
            // enumerating its Keys can throw InvalidOperationException.
            List<string> keylist = reikidata.Keys.ToList();
            foreach (string key in keylist)
            {
                int val = 0;
                stream.Serialize(key, ref val);
                reikidata[key] = val;
            }

            string strID = string.Empty;
            stream.Serialize("id", ref strID);
            reikidata.Add("id", strID);
            // The boxed values go back to int through Convert.ToInt32. With index 1, skill_id 40
            // and level 3 read, the call becomes CreateReiki(id, 1, 40, 3).
            Reiki ret = CommonData.Instance.SkillTable.CreateReiki(reikidata["id"].ToString(),
                    System.Convert.ToInt32(reikidata["index"]), System.Convert.ToInt32(reikidata["skill_id"]),
                        System.Convert.ToInt32(reikidata["level"]));
            return ret;
        }
    }


    /// <summary>
    /// Fetches the player's current level. The request has no body; the response carries
    /// "instance", an optional "helper" contact and a "code" string.
    /// </summary>
    public class GetInstanceMsg : WebMsg
    {
        public Instance m_Level;

        public GetInstanceMsg()
            : base("player/getInstance")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            // Nothing is written for this request.
            if (serializer.WriteMode) {
                return true;
            }
            JSONObject json_level = new JSONObject();
            serializer.Serialize("instance", ref json_level);
            // A null instance leaves m_Level null, so callers must check it before use.
            if (!json_level.IsNull()) {
                GLib.GUtJsSerializeRead readstream = new GLib.GUtJsSerializeRead(json_level);

                m_Level = MsgHelper.SerializeLevel(readstream);

                JSONObject json_helper = new JSONObject();
                // The helper contact is only looked at when SerializeLevel set a helper ID, which
                // it does for a non-PVP level with a positive helperID. Short-circuiting means
                // IsNull is only checked after the "helper" read succeeds. The contact then takes
                // the helper card read from the level.
                if (!String.IsNullOrEmpty(m_Level.m_HelperID) &&
                        serializer.Serialize("helper", ref json_helper) &&
                        !json_helper.IsNull()) {
                    m_Level.m_Helper = new ContactInfo();
                    m_Level.m_Helper.SerializeFromJSON(json_helper);
                    m_Level.m_Helper.CardInfo = m_Level.m_HelpCard;
                }

                // The gladiator contact comes from the same "helper" key. Which branch applies
                // depends on which ID SerializeLevel filled in, and that depends on the level's
                // pvp flag.
                if (!string.IsNullOrEmpty(m_Level.m_GladiatorID) && 
                        serializer.Serialize("helper", ref json_helper) && !json_helper.IsNull()) {
                    m_Level.m_Gladiator = new ContactInfo();
                    m_Level.m_Gladiator.SerializeFromJSON(json_helper);
                    m_Level.m_Gladiator.CardInfo = m_Level.m_GladiatorCard;
                }

                string strID = string.Empty;
                serializer.Serialize("code", ref strID);
                // The code is stored only after passing through GetEncryptStringByID, not as read.
                m_Level.m_Code = RijndaelManagedEncryption.GetEncryptStringByID(strID);
            } else {
                m_Level = null;
            }
            return true;
        }
    }

    /// <summary>
    /// Enters a level. The request sends the level, card group and helper IDs. The response
    /// refreshes stamina, its update time and the card group, then reads the level the same way
    /// GetInstanceMsg does, minus the gladiator contact.
    /// </summary>
    public class EnterLevelMsg : WebMsg
    {
        public int m_LevelID;
        public int m_CardGroupID;
        public string m_HelperID = string.Empty;
        
        public Instance m_Level;
        public EnterLevelResult m_Result;

        public long m_LastStaminaUpdateTime;
        public int m_Stamina;

        public EnterLevelMsg()
            : base("level/enterLevel")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                // The helper ID goes out as a string; an empty string is sent when no helper is
                // chosen.
                serializer.Serialize("levelID", ref m_LevelID);
                serializer.Serialize("cardGroupID", ref m_CardGroupID);
                serializer.Serialize("helperID", ref m_HelperID);
            }
            else
            {
                // Stamina and its update time are read before the instance, so they are filled
                // even when the instance is null.
                serializer.Serialize("stamina", ref m_Stamina);
                serializer.Serialize("updatetime", ref m_LastStaminaUpdateTime);
                serializer.Serialize("cardGroupID", ref m_CardGroupID);
                JSONObject json = new JSONObject();
                serializer.Serialize("instance", ref json);
                if (!json.IsNull())
                {
                    GLib.GUtJsSerializeRead readstream = new GLib.GUtJsSerializeRead(json);

                    m_Level = MsgHelper.SerializeLevel(readstream);
                    if (m_Level != null)
                    {
                        JSONObject json_helper = new JSONObject();
                        if (!String.IsNullOrEmpty(m_Level.m_HelperID) &&
                                serializer.Serialize("helper", ref json_helper) &&
                                !json_helper.IsNull()) {
                            m_Level.m_Helper = new ContactInfo();
                            m_Level.m_Helper.SerializeFromJSON(json_helper);
                            m_Level.m_Helper.CardInfo = m_Level.m_HelpCard;
                        }

                        // m_Result is set to OK only here, after a level was read; with a null
                        // instance it is not assigned in this method.
                        m_Result = EnterLevelResult.OK;
                        string strID = string.Empty;
                        serializer.Serialize("code", ref strID);
                        m_Level.m_Code = RijndaelManagedEncryption.GetEncryptStringByID(strID);
                    }
                }
                else
                {
                    m_Level = null;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reports the end of a level and reads the rewards. The request sends the completion flag,
    /// drop money, the drop indexes picked per round and the cheat flag. The response gives the
    /// result, record data and, on success, the reward cards, reikies and a "detail" object.
    /// </summary>
    public class LeaveLevelMsg : WebMsg
    {
        public bool m_Completed;
        public List<List<int>> m_DropIndexList;
        public int m_DropMoney;
        public bool m_Cheat;

        public List<Card> m_CardList;
        public int m_LevelID;
        public int m_Status;
        public int m_ActivityID;
        public int m_PassTime;
        public JSONObject m_Attributes;
        public List<Reiki> m_Reikies;

        public LeaveLevelResult m_Result = LeaveLevelResult.Unknown;

        public LeaveLevelMsg()
            : base("level/leaveLevel")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("completed", ref m_Completed);
                serializer.Serialize("dropMoney", ref m_DropMoney);
                // m_DropIndexList must be non-null in write mode, because the foreach over it
                // throws otherwise. Each inner list becomes a nested array, so [[0, 2], [], [1]]
                // is sent as three arrays of ints.
                JSONObject json_array = new JSONObject(JSONObject.Type.ARRAY);
                foreach (List<int> item in m_DropIndexList)
                {
                    JSONObject round = new JSONObject(JSONObject.Type.ARRAY);
                    foreach (int idx in item)
                    {
                        round.AddField(idx);
                    }
                    json_array.list.Add(round);
                }
                serializer.Serialize("dropList", ref json_array);
                serializer.Serialize("cheat", ref m_Cheat);
            }
            else
            {
                bool suc = false;
                serializer.Serialize("result", ref suc);
                // Only a true result counts as success; false or an absent value maps to Unknown.
                m_Result = (suc) ? LeaveLevelResult.OK : LeaveLevelResult.Unknown;

                // Level ID and status are reset before reading so that absent keys give 0.
                // Activity ID and pass time are not reset and keep their earlier values when
                // absent.
                m_Status = m_LevelID = 0;
                serializer.Serialize("levelID", ref m_LevelID);
                serializer.Serialize("status", ref m_Status);
                serializer.Serialize("activityID", ref m_ActivityID);
                serializer.Serialize("passTimes", ref m_PassTime);

                // Cards, reikies and details are only read on success. On failure the card list
                // and details are set empty, and m_Reikies is not assigned in this branch.
                if (suc)
                {
                    JSONObject json_array = new JSONObject();
                    serializer.Serialize("cardList", ref json_array);

                    m_CardList = new List<Card>(json_array.list.Count);

                    foreach (JSONObject card in json_array.list)
                    {
                        GLib.GUtJsSerializer readstream = new GLib.GUtJsSerializeRead(card);
                        // Cards for which SerializeCard returns null are left out, so m_CardList
                        // can be shorter than the JSON array.
                        Card cd = MsgHelper.SerializeCard(readstream);
                        if (cd != null)
                            m_CardList.Add(cd);
                    }

                    JSONObject reikies = new JSONObject(JSONObject.Type.ARRAY);
                    serializer.Serialize("reikies", ref reikies);
                    // One reader is reused for every reiki by swapping its JasonData. This works
                    // because SerializeReiki finishes reading before the next swap and returns a
                    // new object each time.
                    GLib.GUtJsSerializeRead readstream_reiki = new GLib.GUtJsSerializeRead();
                    m_Reikies = new List<Reiki>();
                    foreach (JSONObject item in reikies.list)
                    {
                        readstream_reiki.JasonData = item;
                        m_Reikies.Add(MsgHelper.SerializeReiki(readstream_reiki));
                    }

                    m_Attributes = new JSONObject();
                    serializer.Serialize("detail", ref m_Attributes);
                }
                else
                {
                    m_CardList = new List<Card>();
                    m_Attributes = new JSONObject(JSONObject.Type.OBJECT);
                }
            }
            return true;
        }
    }

    public class GetLevelRecordsMsg : WebMsg
    {
        /// <summary>
        /// Each record's "id" and "status" become one entry. Dictionary.Add throws
        /// ArgumentException if the response repeats a level ID.
        /// </summary>
        public Dictionary<int, int> m_Records;  //levelid - status

        public GetLevelRecordsMsg()
            : base("player/getlevelRecords")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                JSONObject array = new JSONObject();
                serializer.Serialize("records", ref array);
                m_Records = new Dictionary<int, int>(array.list.Count);
                GLib.GUtJsSerializer readstream = new GLib.GUtJsSerializeRead();
                foreach (JSONObject item in array.list)
                {
                    readstream.JasonData = item;
                    int id = 0;
                    int status = 0;
                    readstream.Serialize("id", ref id);
                    readstream.Serialize("status", ref status);
                    m_Records.Add(id, status);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Groups per-level pass counts under their activity. The response root itself is the array,
    /// taken from serializer.JasonData, not a named key. Entries (A 5, L 1, P 2) and (A 5, L 3, P
    /// 0) give one ActivityRecord for activity 5 holding {1: 2, 3: 0}.
    /// </summary>
    public class GetActivityRecordsMsg : WebMsg   //activity --> level
    {
        public Dictionary<int, ActivityRecord> m_Records;

        public GetActivityRecordsMsg()
            : base("activity/getactivityRecords")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                JSONObject array = serializer.JasonData;
                m_Records = new Dictionary<int, ActivityRecord>(array.list.Count);
                GLib.GUtJsSerializer readstream = new GLib.GUtJsSerializeRead();
                foreach (JSONObject item in array.list)
                {
                    readstream.JasonData = item;
                    // A new record is built for every item but kept only when its activity is seen
                    // for the first time.
                    ActivityRecord record = new ActivityRecord();
                    int activityid = 0;
                    int levelid = 0;
                    int passtimes = 0;
                    readstream.Serialize("ActivityID", ref activityid);
                    readstream.Serialize("LevelID", ref levelid);
                    readstream.Serialize("PassTimes", ref passtimes);

                    if (!m_Records.ContainsKey(activityid))
                    {
                        record.activityID = activityid;
                        record.m_RecordList = new Dictionary<int, int>();
                        // Pass counts are set through the indexer, so a repeated activity and
                        // level pair keeps the later count instead of throwing.
                        record.m_RecordList[levelid] = passtimes;
                        m_Records[activityid] = record;
                    }
                    else
                    {
                        m_Records[activityid].m_RecordList[levelid] = passtimes;
                    }
                }
            }
            return true;
        }
    }
    
    /// <summary>
    /// Runs an instant battle for a level. The request sends the level, helper and group IDs; note
    /// that the group goes under "groupID". The response carries the bonus, money, experience,
    /// reward cards, reikies and details.
    /// </summary>
    public class QuickBattleMsg : WebMsg
    {
        public int m_LevelID;
        public int m_CardGroupID;
		public string m_helperID = string.Empty;

        public int m_BounsType;
        public float m_BounsRatio;
        public int m_Money;
        public int m_Exp;
        public List<Card> m_CardList;
        public JSONObject m_Attributes;
        public List<Reiki> m_Reikies;

        public QuickBattleMsg()
            : base("level/quickBattle")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("levelID", ref m_LevelID);
                serializer.Serialize("helperID", ref m_helperID);
                serializer.Serialize("groupID", ref m_CardGroupID);
            }
            else
            {
                bool n_suc = false;
                serializer.Serialize("result", ref n_suc);

                serializer.Serialize("bonusType", ref m_BounsType);
                int ratio = 0;
                serializer.Serialize("bonusratio", ref ratio);

                // The server sends the bonus ratio as an integer percent. Dividing by 100.0f keeps
                // the fraction: 150 gives 1.5f, where integer division would give 1.
                m_BounsRatio = ratio / 100.0f;
                serializer.Serialize("money", ref m_Money);
                serializer.Serialize("exp", ref m_Exp);

                JSONObject json_array = new JSONObject();
                serializer.Serialize("cardList", ref json_array);

                m_CardList = new List<Card>(json_array.list.Count);

                foreach (JSONObject card in json_array.list)
                {
                    GLib.GUtJsSerializer readstream = new GLib.GUtJsSerializeRead(card);
                    // Null cards are skipped, as in LeaveLevelMsg.
                    Card cd = MsgHelper.SerializeCard(readstream);
                    if (cd != null)
                        m_CardList.Add(cd);
                }

                JSONObject reikies = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("reikies", ref reikies);
                // One reader serves every reiki through JasonData, the same pattern as
                // LeaveLevelMsg.
                GLib.GUtJsSerializeRead readstream_reiki = new GLib.GUtJsSerializeRead();
                m_Reikies = new List<Reiki>();
                foreach (JSONObject item in reikies.list)
                {
                    readstream_reiki.JasonData = item;
                    m_Reikies.Add(MsgHelper.SerializeReiki(readstream_reiki));
                }

                m_Attributes = new JSONObject();
                serializer.Serialize("detail", ref m_Attributes);
            }
            return true;
        }
    }

    /// <summary>
    /// Reads the player's card album. The request has no body.
    /// </summary>
    public class GetCardAlbumMsg : WebMsg
    {
        public List<Card> m_CardList;
        public int m_TotalSize;

        public GetCardAlbumMsg()
            : base("player/getCardAlbum")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
                return true;

            // m_TotalSize is the server's figure and is not checked against the list. The list can
            // be shorter, since null cards are skipped below.
            m_TotalSize = 0;
            serializer.Serialize("total", ref m_TotalSize);

            JSONObject json_card_list = new JSONObject();
            serializer.Serialize("cardlist", ref json_card_list);
            m_CardList = new List<Card>(json_card_list.list.Count);

            // A single reader is pointed at each card object in turn.
            GLib.GUtJsSerializer reader = new GLib.GUtJsSerializeRead();
            foreach (JSONObject js in json_card_list.list)
            {
                reader.JasonData = js;
                Card card = MsgHelper.SerializeCard(reader);
                if (card != null)
                    m_CardList.Add(card);
            }
            return true;
        }
    }

    /// <summary>
    /// Saves card groups. Write mode always sends groupID, then either every group in m_GroupData
    /// or the single m_CardIDs list. m_GroupData wins when both are set, and neither is sent when
    /// both are null. The response is read into m_Result.
    /// </summary>
    public class FormCardGroupMsg : WebMsg
    {
        public int m_GroupID;
        public List<string> m_CardIDs;
        public Dictionary<int, List<string>> m_GroupData;
        public FormCardGroupResult m_Result = FormCardGroupResult.Unknown;

        public FormCardGroupMsg() : base("player/formCardGroup")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("groupID", ref m_GroupID);
                if (m_GroupData != null)
                {
                    // Groups go out as an object keyed by the group number as a string. For
                    // example, {2: ["a", "b"]} is sent as "groupList": {"2": ["a", "b"]}.
                    JSONObject cardGroupList = new JSONObject(JSONObject.Type.OBJECT);
                    foreach (var kv in m_GroupData)
                    {
                        JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                        kv.Value.ForEach(x => jsIDList.AddField(x));
                        cardGroupList.AddField(kv.Key.ToString(), jsIDList);
                    }
                    serializer.Serialize("groupList", ref cardGroupList);
                }
                else if (m_CardIDs != null)
                {
                    JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                    if (m_CardIDs != null)
                        m_CardIDs.ForEach(x => jsIDList.AddField(x));
                    serializer.Serialize("cardlist", ref jsIDList);
                }
            }
            else
            {
                // A missing result leaves m_Result at Unknown through ReadEnum's default.
                m_Result = MsgHelper.ReadEnum(serializer, "result", FormCardGroupResult.Unknown);
            }
            return true;
        }
    }

    /// <summary>
    /// Sells cards by ID through the "card/soldCard" endpoint and reads back the total coin and
    /// spirit power gained.
    /// </summary>
    public class SellCardMsg : WebMsg
    {
        public List<string> m_CardIDs;

        public int m_Coin;
        public int m_SpiritPower;

        public SellCardMsg()
            : base("card/soldCard")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                // A null ID list still sends an empty "cardids" array.
                if (m_CardIDs != null)
                    m_CardIDs.ForEach(x => jsIDList.AddField(x));
                serializer.Serialize("cardids", ref jsIDList);
            }
            else
            {
                // Both totals are reset to 0 before reading, so absent keys give 0 rather than a
                // value from an earlier response.
                m_Coin = 0;
                serializer.Serialize("totalprice", ref m_Coin);

                m_SpiritPower = 0;
                serializer.Serialize("totalSpiritPower", ref m_SpiritPower);
            }

            return true;
        }
    }

    /// <summary>
    /// Reads every card group as a list of card ID strings. The number of groups and the number of
    /// slots per group come from the response; the Common constants are only capacity hints.
    /// </summary>
    public class GetCardGroupMsg : WebMsg
    {
        public List<List<string>> m_CardGroupList;

        public GetCardGroupMsg()
            : base("player/getCardGroup")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
                return true;

            JSONObject cardGroupList = new JSONObject();
            serializer.Serialize("cardGrouplist", ref cardGroupList);

            m_CardGroupList = new List<List<string>>(Common.MaxCardGroupNum);
            foreach (JSONObject group in cardGroupList.list)
            {
                List<string> cardGroup = new List<string>(Common.MaxCardGroupMemberNum);
                foreach (JSONObject card in group.list)
                {
                    // A non-string entry, such as a JSON null, becomes an empty string, so slot
                    // positions are kept. ["x", null, "y"] gives ["x", "", "y"].
                    if (card.type == JSONObject.Type.STRING)
                        cardGroup.Add(card.str);
                    else
                        cardGroup.Add(string.Empty);
                }
                m_CardGroupList.Add(cardGroup);
            }
            return true;
        }
    }

    /// <summary>
    /// Ranks a card up using material cards, optionally paying in gold coin. The response returns
    /// the new card, the silver and gold fees, and any reikies.
    /// </summary>
    public class CardRankupMsg : WebMsg
    {
        public string m_RankupCardID = string.Empty;
        public List<string> m_MaterialIDs;
        public bool m_UseGoldCoin = false;
        public int m_NextRankInfoID;

        public CardRankupResult m_Result;
        public Card m_RankupCard;

        public int m_SilverFee;
        public int m_GoldFee;
        public List<Reiki> m_Reikies;

        public CardRankupMsg()
            : base("card/rankupCard")
        {

        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("cardID", ref m_RankupCardID);
                serializer.Serialize("nextRankInfoID", ref m_NextRankInfoID);
                JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                if (m_MaterialIDs != null)
                    m_MaterialIDs.ForEach(x => jsIDList.AddField(x));

                serializer.Serialize("matIDs", ref jsIDList);
                serializer.Serialize("useGoldCoin", ref m_UseGoldCoin);
            }
            else
            {
                m_RankupCard = null;
                JSONObject jsCard = new JSONObject();
                // m_RankupCard stays null unless the "targetCard" read succeeds; even then
                // SerializeCard can return null.
                if (serializer.Serialize("targetCard", ref jsCard))
                {
                    GLib.GUtJsSerializer readstream = new GLib.GUtJsSerializeRead(jsCard);
                    m_RankupCard = MsgHelper.SerializeCard(readstream);
                }

                // Fees are zeroed first so absent keys give 0.
                m_SilverFee = 0;
                serializer.Serialize("silverFee", ref m_SilverFee);

                m_GoldFee = 0;
                serializer.Serialize("goldFee", ref m_GoldFee);

                JSONObject reikies = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("reikies", ref reikies);
                m_Reikies = new List<Reiki>();
                GLib.GUtJsSerializeRead readstream_reiki = new GLib.GUtJsSerializeRead();
                foreach (JSONObject item in reikies.list)
                {
                    readstream_reiki.JasonData = item;
                    m_Reikies.Add(MsgHelper.SerializeReiki(readstream_reiki));
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Feeds material cards into a target card. m_Type is sent as "type" and defaults to
    /// "SilverCoin". The response gives fees, an experience ratio and the updated card.
    /// </summary>
    public class FeedCardMsg : WebMsg
    {
        public string m_TargetCardID = string.Empty;
        public List<string> m_FeedCardIDs;

        public string m_Type = "SilverCoin";

        public Card m_TargetCard;

        public int m_SilverFee;
        public int m_GoldFee;
        public float m_ExpRatio = 1f;

        public FeedCardMsg()
            : base("card/feedCard")
        {

        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("cardID", ref m_TargetCardID);
                JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                if (m_FeedCardIDs != null)
                    m_FeedCardIDs.ForEach(x => jsIDList.AddField(x));

                serializer.Serialize("matIDs", ref jsIDList);
                serializer.Serialize("type", ref m_Type);
            }
            else
            {
                m_SilverFee = 0;
                serializer.Serialize("silverFee", ref m_SilverFee);

                m_GoldFee = 0;
                serializer.Serialize("goldFee", ref m_GoldFee);
                // The ratio is reset to 1 before reading, so an absent "expRatio" means no change
                // to experience.
                m_ExpRatio = 1;
                serializer.Serialize("expRatio", ref m_ExpRatio);

                JSONObject jsCard = new JSONObject(JSONObject.Type.OBJECT);
                m_TargetCard = null;
                // As in CardRankupMsg, the target card is null unless the read succeeds and
                // SerializeCard builds a card.
                if (serializer.Serialize("targetCard", ref jsCard))
                {
                    GLib.GUtJsSerializer readstream = new GLib.GUtJsSerializeRead(jsCard);
                    m_TargetCard = MsgHelper.SerializeCard(readstream);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Sends the valuable flag for a batch of cards as two parallel arrays: ID at position i and
    /// flag at position i belong to the same card.
    /// </summary>
    public class UpdateValuableCardsMsg : WebMsg
    {
        public List<string> m_CardIDs;
        public List<bool> m_Values;

        public UpdateValuableCardsMsg()
            : base("card/updateValuableCard")
        {
            // Both lists are created here so AddCard can be called straight after construction.
            m_CardIDs = new List<string>();
            m_Values = new List<bool>();
        }

        /// <summary>
        /// Takes a snapshot of the card's ID and current Valuable flag. Once
        /// Common.MaxUpdateCardPropertyNum cards are queued, it returns false and adds to neither
        /// list, which keeps the two lists the same length.
        /// </summary>
        public bool AddCard(Card card)
        {
            if (m_CardIDs.Count < Common.MaxUpdateCardPropertyNum)
            {
                m_CardIDs.Add(card.ID);
                m_Values.Add(card.Valuable);
                return true;
            }
            return false;
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                JSONObject jsCardID = new JSONObject();
                m_CardIDs.ForEach(i => jsCardID.AddField(i));
                serializer.Serialize("cardids", ref jsCardID);
                JSONObject jsValuse = new JSONObject();
                m_Values.ForEach(i => jsValuse.AddField(i));
                serializer.Serialize("values", ref jsValuse);
            }
            else
            {
                JSONObject json_cardids = new JSONObject();
                serializer.Serialize("cardids", ref json_cardids);
                // Reading appends to the existing lists without clearing them, so anything queued
                // with AddCard stays in front of the values read.
                foreach (JSONObject item in json_cardids.list)
                {
                    m_CardIDs.Add(item.str);
                }
                JSONObject json_valuses = new JSONObject();
                serializer.Serialize("values", ref json_valuses);
                foreach (JSONObject item in json_valuses.list)
                {
                    m_Values.Add(item.b);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads the IDs of cards the player has owned. Each ID maps to 1, so the dictionary serves as
    /// a set.
    /// </summary>
    public class GetCardRecordsMsg : WebMsg
    {
        public Dictionary<int, int> m_Records;

        public GetCardRecordsMsg()
            : base("card/getRecords")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                JSONObject json_array = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("idlist", ref json_array);
                m_Records = new Dictionary<int, int>(json_array.list.Count);
                foreach (JSONObject item in json_array.list)
                {
                    // Numbers are truncated to int. Dictionary.Add throws ArgumentException if an
                    // ID repeats.
                    m_Records.Add((int)item.n, 1);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Sends card IDs to the "card/updateNewCard" endpoint; an empty array is sent when the list is
    /// null, and nothing is read back.
    /// </summary>
    public class RemoveNewCardState : WebMsg
    {
        public List<string> m_CardIDs;

        public RemoveNewCardState()
            : base("card/updateNewCard")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                if (m_CardIDs != null)
                    m_CardIDs.ForEach(x => jsIDList.AddField(x));

                serializer.Serialize("cardids", ref jsIDList);
            }
            else
            {
            }
            return true;
        }
    }

    /// <summary>
    /// Buys gacha draws. The request sends the gacha type and count; the response gives the charge,
    /// the drawn cards and any reikies.
    /// </summary>
    public class BuyGachaMsg : WebMsg
    {
        public int m_Num;
        public int m_GachaType;
        public int m_Charge;
        public List<Card> m_CardList;
        public List<Reiki> m_Reikis;
        public BuyGachaMsg()
            : base("card/getGacha")
        {
            m_Num = 0;
            m_GachaType = 0;
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("gachatype", ref m_GachaType);
                serializer.Serialize("num", ref m_Num);
            }
            else
            {
                m_Charge = 0;
                serializer.Serialize("charge", ref m_Charge);
                JSONObject json_card_list = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("cardlist", ref json_card_list);

                m_CardList = new List<Card>(json_card_list.list.Count);

                // The same reader is pointed first at each card and then at each reiki object.
                // Null cards are skipped.
                GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead();
                foreach (JSONObject js in json_card_list.list)
                {
                    reader.JasonData = js;
                    Card card = MsgHelper.SerializeCard(reader);
                    if (card != null)
                        m_CardList.Add(card);
                }

                JSONObject reikies = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("reikies", ref reikies);
                m_Reikis = new List<Reiki>();
                foreach (JSONObject item in reikies.list)
                {
                    reader.JasonData = item;
                    m_Reikis.Add(MsgHelper.SerializeReiki(reader));
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Asks whether a newbie gacha record exists. The request has no body, and m_HasData stays
    /// false unless "record" reads true.
    /// </summary>
    public class NewbieGachaRecord : WebMsg
    {
        public bool m_HasData;

        public NewbieGachaRecord()
            : base("card/newbieGachaRecord")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
                return true;

            m_HasData = false;
            serializer.Serialize("record", ref m_HasData);

            return true;
        }
    }

    /// <summary>
    /// Surpasses a target card with one material card. In read mode m_MaterialID is overwritten
    /// with the response's "materialID", so the same field holds the sent ID before the call and
    /// the returned one after.
    /// </summary>
    public class SurpassCardMsg : WebMsg
    {
        public string m_TargetCardID = string.Empty;
        public string m_MaterialID = string.Empty;

        public Card m_TargetCard;

        public int m_SilverFee;

        public SurpassCardMsg()
            : base("card/surpassCard")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("cardID", ref m_TargetCardID);

                serializer.Serialize("matID", ref m_MaterialID);
            }
            else
            {
                m_SilverFee = 0;
                serializer.Serialize("silverFee", ref m_SilverFee);

                m_MaterialID = string.Empty;
                serializer.Serialize("materialID", ref m_MaterialID);

                // m_TargetCard is null unless "targetCard" is read and SerializeCard builds a
                // card.
                JSONObject jsCard = new JSONObject(JSONObject.Type.OBJECT);
                m_TargetCard = null;
                if (serializer.Serialize("targetCard", ref jsCard))
                {
                    GLib.GUtJsSerializer readstream = new GLib.GUtJsSerializeRead(jsCard);
                    m_TargetCard = MsgHelper.SerializeCard(readstream);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Sends lock flags for cards as two separate arrays, so each flag pairs with its ID only by
    /// position. An array is sent empty when its list is null, and nothing is read back.
    /// </summary>
    public class LockCardMsg : WebMsg
    {
        public List<string> m_CardIDList;
        public List<bool> m_CardValueList;

        public LockCardMsg()
            : base("card/lockCard")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                if (m_CardIDList != null)
                    m_CardIDList.ForEach(x => jsIDList.AddField(x));

                serializer.Serialize("cardids", ref jsIDList);

                JSONObject jsValueList = new JSONObject(JSONObject.Type.ARRAY);
                if (m_CardValueList != null)
                    m_CardValueList.ForEach(x => jsValueList.AddField(x));

                serializer.Serialize("values", ref jsValueList);
            }
            return true;
        }
    }

    /// <summary>
    /// Upgrades one reiki slot of a card. The request sends the card ID, slot index and target
    /// level; the response gives the silver and spirit charges, player data and the updated reiki.
    /// </summary>
    public class UpgradeReikiMsg : WebMsg
    {
        //req
        public string m_CardID = string.Empty;
        public int m_Index;
        public int m_Uplevel;
        
        //rsp
        public Reiki m_Reiki;
        public int m_Silver;
        public int m_Spirit;
        public JSONObject m_PlayerData;

        public UpgradeReikiMsg()
            : base("card/upgradeReiki")
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("cardID", ref m_CardID);
                serializer.Serialize("index", ref m_Index);
                serializer.Serialize("level", ref m_Uplevel);
            }
            else
            {
                m_Silver = 0;
                // The silver charge arrives under the "sliverCharge" key, and both charges are
                // zeroed first so absent keys give 0.
                serializer.Serialize("sliverCharge", ref m_Silver);
                m_Spirit = 0;
                serializer.Serialize("spiritCharge", ref m_Spirit);
                serializer.Serialize("player", ref m_PlayerData);

                JSONObject node = new JSONObject();
                serializer.Serialize("reiki", ref node);
                // The reader is declared as the base type and cast to GUtJsSerializeRead, because
                // SerializeReiki takes the read type.
                GLib.GUtJsSerializer reader_reiki = new GLib.GUtJsSerializeRead();
                (reader_reiki as GLib.GUtJsSerializeRead).JasonData = node;
                m_Reiki = MsgHelper.SerializeReiki(reader_reiki as GLib.GUtJsSerializeRead);
            }
            return true;
        }
    }
}
