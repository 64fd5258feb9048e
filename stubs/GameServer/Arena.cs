// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// Arena (shared/protocol.md §2.2 PvP / arena): one arena event a day, opponents taken from the other
// players this server holds with their arena deck (or made up from the card table when there are
// none), battles that
// spend vitality (GameSetting PVPData.vitalityCost) and give score and honor, and the ranking of
// the day's event. The event's rewards, for a rank of the ranking and for a title (a PVPData.rankRange
// threshold of the score), are the rows of ArenaRewards.txt beside the server; a title's reward is
// mailed when a fight's score crosses its threshold.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        private const int c_TopRankCount = 10;
        private const int c_MadeUpGladiatorID = 900000;

        /// <summary>
        /// The deck the player fights the arena with (Common.ArenaGroupIndex).
        /// </summary>
        private const int c_ArenaGroup = 5;

        private readonly Table m_ArenaRewards = Table.Load(AppContext.BaseDirectory, "ArenaRewards");

        private void _RegisterArena()
        {
            _Route("pvp/getTodayPVPEvent", Need.Player, _GetPvpEvents);
            _Route("pvp/getEventRecord", Need.Player, _GetPvpRecords);
            _Route("pvp/getGladiator", Need.Player, _GetGladiator);
            _Route("pvp/enterPVPLevel", Need.Player, _EnterPvpLevel);
            _Route("pvp/leavePVPLevel", Need.Player, _LeavePvpLevel);
            _Route("pvp/getRankReward", Need.Player, _GetRankReward);
            _Route("pvp/getTopRank", Need.Player, _GetTopRank);
        }

        private static string _TodayEventID()
        {
            return _PvpEventID(Wire.Today());
        }

        private static string _PvpEventID(DateTimeOffset day)
        {
            return "pvp" + day.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        private int _PvpSetting(string field, int def)
        {
            return m_Data.SettingInt("PVPData", field, def);
        }

        /// <summary>
        /// Yesterday's event, which ended with its ranking, and today's.
        /// </summary>
        private JsonNode _GetPvpEvents(Request request, Account account)
        {
            JsonArray events = new JsonArray();
            events.Add(_PvpEventJson(Wire.Today().AddDays(-1)));
            events.Add(_PvpEventJson(Wire.Today()));
            return events;
        }

        /// <summary>
        /// The event of a day, from 00:00 to 24:00 UTC: one rank group per GameSetting
        /// PVPData.rankRange entry (its title's reward group, or -1 for none), the reward groups of
        /// the top rank bands (player/getSettings' PVPTopRange) and the rewards of each group.
        /// </summary>
        private JsonObject _PvpEventJson(DateTimeOffset day)
        {
            Dictionary<int, List<string[]>> groups = _ArenaRewardGroups();
            JsonObject ev = new JsonObject();
            ev["eventID"] = _PvpEventID(day);
            ev["start_time"] = Wire.Iso(day);
            ev["end_time"] = Wire.Iso(day.AddDays(1));
            JsonArray rankGroups = new JsonArray();
            JsonArray ranges = _RankRanges();
            for (int i = 0; ranges != null && i < ranges.Count; i++)
            {
                rankGroups.Add(_TitleRewardGroup(groups, i));
            }
            JsonArray topGroups = new JsonArray();
            JsonObject rewardDatas = new JsonObject();
            foreach (KeyValuePair<int, List<string[]>> group in groups)
            {
                if (group.Value[0][0] == "Rank")
                {
                    topGroups.Add(group.Key);
                }
                JsonArray rewards = new JsonArray();
                foreach (string[] row in group.Value)
                {
                    JsonObject reward = new JsonObject();
                    reward["GroupID"] = group.Key;
                    reward["AttachmentType"] = Table.Cell(row, 3, 0);
                    reward["AttachmentID"] = Table.Cell(row, 4, 0);
                    reward["AttachmentAmount"] = Table.Cell(row, 5, 0);
                    rewards.Add(reward);
                }
                rewardDatas[group.Key.ToString(CultureInfo.InvariantCulture)] = rewards;
            }
            ev["rankRewardGroups"] = rankGroups;
            ev["topRewardGroups"] = topGroups;
            ev["rewardDatas"] = rewardDatas;
            return ev;
        }

        private JsonArray _RankRanges()
        {
            JsonObject pvp = m_Data.Setting("PVPData") as JsonObject;
            return pvp != null ? pvp["rankRange"] as JsonArray : null;
        }

        /// <summary>
        /// The reward groups of ArenaRewards.txt: a group for each run of rows of one Kind ("Rank"
        /// for the ranks From to To, "Title" for the title of rankRange index From), numbered from 1
        /// in the table's order.
        /// </summary>
        private Dictionary<int, List<string[]>> _ArenaRewardGroups()
        {
            Dictionary<int, List<string[]>> groups = new Dictionary<int, List<string[]>>();
            string[] last = null;
            foreach (string[] row in m_ArenaRewards.Rows)
            {
                if (last == null || row[0] != last[0] || row[1] != last[1])
                {
                    groups.Add(groups.Count + 1, new List<string[]>());
                }
                groups[groups.Count].Add(row);
                last = row;
            }
            return groups;
        }

        private static int _TitleRewardGroup(Dictionary<int, List<string[]>> groups, int title)
        {
            foreach (KeyValuePair<int, List<string[]>> group in groups)
            {
                if (group.Value[0][0] == "Title" && Table.Cell(group.Value[0], 1, -1) == title)
                {
                    return group.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// The first rank of each top rank band, then the one after the last band's.
        /// </summary>
        private JsonArray _PvpTopRange()
        {
            JsonArray topRange = new JsonArray();
            int end = 1;
            foreach (List<string[]> group in _ArenaRewardGroups().Values)
            {
                if (group[0][0] == "Rank")
                {
                    topRange.Add(Table.Cell(group[0], 1, 0));
                    end = Table.Cell(group[0], 2, 0) + 1;
                }
            }
            topRange.Add(end);
            return topRange;
        }

        private static PvpRecord _PvpRecord(Player player, string eventID)
        {
            PvpRecord record;
            if (!player.PvpRecords.TryGetValue(eventID, out record))
            {
                record = new PvpRecord();
                record.EventID = eventID;
                player.PvpRecords.Add(eventID, record);
            }
            return record;
        }

        /// <summary>
        /// The players with a record in the event, best score first.
        /// </summary>
        private List<Account> _Ranking(string eventID)
        {
            List<Account> ranking = new List<Account>();
            foreach (Account other in m_Accounts.Values)
            {
                if (other.Player != null && other.Player.PvpRecords.ContainsKey(eventID) && _LeaderCard(other.Player) != null)
                {
                    ranking.Add(other);
                }
            }
            ranking.Sort(delegate(Account a, Account b)
            {
                return b.Player.PvpRecords[eventID].Score - a.Player.PvpRecords[eventID].Score;
            });
            return ranking;
        }

        private int _Rank(Account account, string eventID)
        {
            PvpRecord record;
            if (!account.Player.PvpRecords.TryGetValue(eventID, out record))
            {
                return 0;
            }
            int rank = 1;
            foreach (Account other in m_Accounts.Values)
            {
                PvpRecord otherRecord;
                if (other.Player != null && other.Player.PvpRecords.TryGetValue(eventID, out otherRecord) && otherRecord.Score > record.Score)
                {
                    rank++;
                }
            }
            return rank;
        }

        /// <summary>
        /// A player's GladiatorInfo in an event.
        /// </summary>
        private JsonObject _PlayerGladiatorJson(Account account, string eventID)
        {
            PvpRecord record;
            account.Player.PvpRecords.TryGetValue(eventID, out record);
            CardState card = _LeaderCard(account.Player);
            JsonObject json = new JsonObject();
            json["EventID"] = eventID;
            json["GladiatorID"] = account.Id;
            json["GladiatorLevel"] = account.Player.Level;
            json["GladiatorName"] = Wire.Hex(account.Player.Name);
            json["Score"] = record != null ? record.Score : 0;
            json["BattleCount"] = record != null ? record.BattleCount : 0;
            json["Victory"] = record != null ? record.Victory : 0;
            json["Rank"] = _Rank(account, eventID);
            json["CardInfo"] = card != null ? _CardJson(card) : new JsonObject();
            return json;
        }

        /// <summary>
        /// The titles whose rewards the player got in the event (rankRange indexes).
        /// </summary>
        private static JsonObject _RewardRecordJson(PvpRecord record)
        {
            JsonObject json = new JsonObject();
            json["eventID"] = record.EventID;
            json["type"] = 0;
            JsonArray indexes = new JsonArray();
            foreach (int index in record.RewardIndexes)
            {
                indexes.Add(index);
            }
            json["rewardIndexs"] = indexes;
            return json;
        }

        /// <summary>
        /// The player's records, today's event's among them (a zero record before the day's first
        /// fight, without a rank).
        /// </summary>
        private JsonNode _GetPvpRecords(Request request, Account account)
        {
            JsonArray scores = new JsonArray();
            JsonArray rewards = new JsonArray();
            foreach (PvpRecord record in account.Player.PvpRecords.Values)
            {
                scores.Add(_PlayerGladiatorJson(account, record.EventID));
                rewards.Add(_RewardRecordJson(record));
            }
            if (!account.Player.PvpRecords.ContainsKey(_TodayEventID()))
            {
                scores.Add(_PlayerGladiatorJson(account, _TodayEventID()));
            }
            JsonObject reply = Wire.Ok();
            reply["ScoreRecord"] = scores;
            reply["RewardRecord"] = rewards;
            return reply;
        }

        /// <summary>
        /// Another player with a card at random, or one made up from a card of the card table at
        /// the player's level.
        /// </summary>
        private JsonNode _GetGladiator(Request request, Account account)
        {
            string eventID = _TodayEventID();
            List<Account> others = new List<Account>();
            foreach (Account other in m_Accounts.Values)
            {
                if (other != account && other.Player != null && _LeaderCard(other.Player) != null)
                {
                    others.Add(other);
                }
            }
            Gladiator gladiator = new Gladiator();
            JsonObject reply;
            if (others.Count > 0)
            {
                Account other = others[_RandomIndex(others.Count)];
                gladiator.Id = other.Id;
                gladiator.Name = other.Player.Name;
                gladiator.Level = other.Player.Level;
                List<string> group = other.Player.Groups[c_ArenaGroup];
                CardState leader;
                gladiator.Card = group[0] != null && other.Player.Cards.TryGetValue(group[0], out leader) ? leader : _LeaderCard(other.Player);
                for (int s = c_GeneralSlots; s < group.Count; s++)
                {
                    CardState equipment;
                    if (group[s] != null && other.Player.Cards.TryGetValue(group[s], out equipment))
                    {
                        gladiator.Equipments.Add(equipment);
                    }
                }
                reply = _PlayerGladiatorJson(other, eventID);
            }
            else
            {
                List<int> cards = m_Data.CardIDs();
                if (cards.Count == 0)
                {
                    return Wire.Fail(ErrorCode.Logical);
                }
                gladiator.Id = c_MadeUpGladiatorID + _RandomIndex(100000);
                gladiator.Name = "Gladiator " + gladiator.Id;
                gladiator.Level = account.Player.Level;
                gladiator.Card = new CardState();
                gladiator.Card.Id = Guid.NewGuid().ToString();
                gladiator.Card.InfoID = cards[_RandomIndex(cards.Count)];
                gladiator.Card.Level = Math.Min(account.Player.Level, _CardMaxLevel(gladiator.Card));
                reply = new JsonObject();
                reply["EventID"] = eventID;
                reply["GladiatorID"] = gladiator.Id;
                reply["GladiatorLevel"] = gladiator.Level;
                reply["GladiatorName"] = Wire.Hex(gladiator.Name);
                reply["Score"] = 0;
                reply["BattleCount"] = 0;
                reply["Victory"] = 0;
                reply["Rank"] = 0;
                reply["CardInfo"] = _CardJson(gladiator.Card);
            }
            account.Player.OfferedGladiator = gladiator;
            return reply;
        }

        /// <summary>
        /// The gladiator as the "helper" ContactInfo of an arena instance.
        /// </summary>
        private static JsonObject _GladiatorContactJson(Gladiator gladiator)
        {
            JsonObject json = new JsonObject();
            json["ContactID"] = gladiator.Id;
            json["ContactLevel"] = gladiator.Level;
            json["ContactName"] = Wire.Hex(gladiator.Name);
            json["IsNew"] = false;
            json["AliveTime"] = 0;
            json["LastHireTime"] = 0;
            json["LastValueGotTime"] = 0;
            json["ContactType"] = ContactType.Stranger;
            json["CardInfo"] = _CardJson(gladiator.Card);
            return json;
        }

        /// <summary>
        /// Fights the gladiator pvp/getGladiator offered last, in today's event.
        /// </summary>
        private JsonNode _EnterPvpLevel(Request request, Account account)
        {
            Player player = account.Player;
            Gladiator gladiator = player.OfferedGladiator;
            int levelID = request.Int("levelID", 0);
            int gladiatorID;
            int.TryParse(request.Str("gladiatorID", string.Empty), out gladiatorID);
            if (gladiator == null || gladiator.Id != gladiatorID || request.Str("eventID", string.Empty) != _TodayEventID()
                || levelID <= 0 || !m_Data.Level.Known(levelID))
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            int cost = _PvpSetting("vitalityCost", 1);
            _SettleVitality(player);
            if (player.Vitality < cost)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            player.Vitality -= cost;
            LevelInstance instance = new LevelInstance();
            instance.Pvp = true;
            instance.LevelID = levelID;
            instance.CardGroupID = request.Int("cardGroupID", 0);
            instance.HelperID = gladiator.Id;
            instance.Gladiator = gladiator;
            instance.EventID = _TodayEventID();
            instance.Code = _LevelCode(player, c_ArenaGroup, null);
            for (int i = 0; i < 3; i++)
            {
                instance.Drops.Add(new List<int[]>());
            }
            player.Instance = instance;

            JsonObject reply = Wire.Ok();
            reply["vitality"] = player.Vitality;
            reply["updatetime"] = player.VitalityTime;
            reply["cardGroupID"] = instance.CardGroupID;
            _AddInstance(reply, instance);
            return reply;
        }

        /// <summary>
        /// A win gives PVPData "winScore" score and "winHonor" honor, a loss "loseHonor" honor
        /// (honor up to GameSetting "MaxHonorValue"); a cheat report gives nothing. A score that
        /// reaches a title's threshold mails the title's rewards.
        /// </summary>
        private JsonNode _LeavePvpLevel(Request request, Account account)
        {
            Player player = account.Player;
            LevelInstance instance = player.Instance;
            if (instance == null || !instance.Pvp)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            player.Instance = null;
            player.OfferedGladiator = null;
            bool cheat = request.Bool("cheat", false);
            bool win = request.Bool("win", false) && !cheat;
            int score = win ? _PvpSetting("winScore", 10) : 0;
            int honor = cheat ? 0 : win ? _PvpSetting("winHonor", 10) : _PvpSetting("loseHonor", 2);
            int maxHonor = m_Data.SettingInt("MaxHonorValue", null, 0);
            if (maxHonor > 0)
            {
                honor = Math.Max(0, Math.Min(honor, maxHonor - player.HonorValue));
            }
            player.HonorValue += honor;
            PvpRecord record = _PvpRecord(player, instance.EventID);
            record.Score += score;
            record.BattleCount++;
            if (win)
            {
                record.Victory++;
            }
            int mailCount = 0;
            JsonArray ranges = _RankRanges();
            Dictionary<int, List<string[]>> groups = _ArenaRewardGroups();
            for (int i = 0; ranges != null && i < ranges.Count; i++)
            {
                int threshold = Wire.ToInt(ranges[i], 0);
                int group = _TitleRewardGroup(groups, i);
                if (group > 0 && record.Score - score < threshold && record.Score >= threshold)
                {
                    record.RewardIndexes.Add(i);
                    foreach (string[] row in groups[group])
                    {
                        _AddSystemMail(player, "Arena title", Table.Cell(row, 3, 0), Table.Cell(row, 4, 0), Table.Cell(row, 5, 0));
                        mailCount++;
                    }
                }
            }

            JsonObject reply = Wire.Ok();
            reply["result"] = !cheat;
            reply["levelID"] = instance.LevelID;
            reply["pvpResult"] = win;
            reply["honorPoint"] = honor;
            reply["rankScore"] = score;
            reply["eventID"] = instance.EventID;
            reply["rank"] = _Rank(account, instance.EventID);
            reply["eventState"] = instance.EventID == _TodayEventID();
            reply["record"] = _RewardRecordJson(record);
            reply["mailCount"] = mailCount;
            reply["detail"] = _PlayerJson(account);
            return reply;
        }

        /// <summary>
        /// No reward is claimed by hand: a title's is mailed as the score reaches it.
        /// </summary>
        private JsonNode _GetRankReward(Request request, Account account)
        {
            return Wire.Fail(ErrorCode.Logical);
        }

        private JsonNode _GetTopRank(Request request, Account account)
        {
            string eventID = _TodayEventID();
            JsonArray top = new JsonArray();
            List<Account> ranking = _Ranking(eventID);
            for (int i = 0; i < ranking.Count && i < c_TopRankCount; i++)
            {
                top.Add(_PlayerGladiatorJson(ranking[i], eventID));
            }
            JsonObject reply = Wire.Ok();
            reply["playerRecord"] = _PlayerGladiatorJson(account, eventID);
            reply["topRecord"] = top;
            reply["thresholdRecord"] = new JsonArray();
            return reply;
        }
    }
}
