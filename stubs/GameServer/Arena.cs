// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// Arena (shared/protocol.md §2.2 PvP / arena): one arena event a day, opponents taken from the other
// players this server holds with their arena deck (or made up from the card table when there are
// none), battles that
// spend vitality (GameSetting PVPData.vitalityCost) and give score and honor, and the ranking of
// the day's event. The event has no rank rewards.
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
            return "pvp" + Wire.UtcNow().ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        private int _PvpSetting(string field, int def)
        {
            return m_Data.SettingInt("PVPData", field, def);
        }

        /// <summary>
        /// Today's event, from 00:00 to 24:00 UTC; one rank group per GameSetting PVPData.rankRange
        /// entry, each without reward (-1).
        /// </summary>
        private JsonNode _GetPvpEvents(Request request, Account account)
        {
            JsonObject ev = new JsonObject();
            ev["eventID"] = _TodayEventID();
            ev["start_time"] = Wire.Iso(Wire.Today());
            ev["end_time"] = Wire.Iso(Wire.Today().AddDays(1));
            JsonArray rankGroups = new JsonArray();
            JsonObject pvp = m_Data.Setting("PVPData") as JsonObject;
            JsonArray ranges = pvp != null ? pvp["rankRange"] as JsonArray : null;
            for (int i = 0; ranges != null && i < ranges.Count; i++)
            {
                rankGroups.Add(-1);
            }
            ev["rankRewardGroups"] = rankGroups;
            ev["topRewardGroups"] = new JsonArray();
            ev["rewardDatas"] = new JsonObject();
            JsonArray events = new JsonArray();
            events.Add(ev);
            return events;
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

        private static JsonObject _RewardRecordJson(string eventID)
        {
            JsonObject json = new JsonObject();
            json["eventID"] = eventID;
            json["type"] = 0;
            json["rewardIndexs"] = new JsonArray();
            return json;
        }

        private JsonNode _GetPvpRecords(Request request, Account account)
        {
            JsonArray scores = new JsonArray();
            foreach (string eventID in account.Player.PvpRecords.Keys)
            {
                scores.Add(_PlayerGladiatorJson(account, eventID));
            }
            JsonObject reply = Wire.Ok();
            reply["ScoreRecord"] = scores;
            reply["RewardRecord"] = new JsonArray();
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
        /// (honor up to GameSetting "MaxHonorValue"); a cheat report gives nothing.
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

            JsonObject reply = Wire.Ok();
            reply["result"] = !cheat;
            reply["levelID"] = instance.LevelID;
            reply["pvpResult"] = win;
            reply["honorPoint"] = honor;
            reply["rankScore"] = score;
            reply["eventID"] = instance.EventID;
            reply["rank"] = _Rank(account, instance.EventID);
            reply["eventState"] = instance.EventID == _TodayEventID();
            reply["record"] = _RewardRecordJson(instance.EventID);
            reply["mailCount"] = 0;
            reply["detail"] = _PlayerJson(account);
            return reply;
        }

        /// <summary>
        /// The events have no rank rewards.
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
