// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// Levels and instances (shared/protocol.md §2.2 Levels): entering a level spends its stamina and
// makes the instance with its drops (Round and CardDrop tables); leaving it with "completed" gives
// the level's exp and silver, the picked drops and the level record (and the pass of a level group
// activity). Level ids are those of the Level table.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        private void _RegisterLevels()
        {
            _Route("player/getInstance", Need.Player, _GetInstance);
            _Route("level/enterLevel", Need.Player, _EnterLevel);
            _Route("level/leaveLevel", Need.Player, _LeaveLevel);
            _Route("level/quickBattle", Need.Player, _QuickBattle);
            _Route("player/getlevelRecords", Need.Player, _GetLevelRecords);
            _Route("activity/getactivityRecords", Need.Player, _GetActivityRecords);
        }

        /// <summary>
        /// The instance object of MsgHelper.SerializeLevel.
        /// </summary>
        private JsonObject _InstanceJson(LevelInstance instance)
        {
            JsonObject json = new JsonObject();
            json["pvp"] = instance.Pvp;
            json["levelID"] = instance.LevelID;
            JsonArray rounds = new JsonArray();
            foreach (List<int[]> round in instance.Drops)
            {
                JsonArray drops = new JsonArray();
                foreach (int[] drop in round)
                {
                    JsonArray item = new JsonArray();
                    item.Add(drop[0]);
                    item.Add(drop[1]);
                    item.Add(drop[2]);
                    drops.Add(item);
                }
                rounds.Add(drops);
            }
            json["dropList"] = rounds;
            json["helperID"] = instance.HelperID;
            if (instance.Helper != null)
            {
                json["helpCard"] = _CardJson(instance.HelperCard);
            }
            if (instance.Gladiator != null)
            {
                json["helpCard"] = _CardJson(instance.Gladiator.Card);
                json["equipmentCards"] = _CardsJson(instance.Gladiator.Equipments);
            }
            json["expRatio"] = 1.0;
            json["coinRatio"] = 1.0;
            json["randomMobID"] = 0;
            json["eventID"] = instance.EventID;
            return json;
        }

        /// <summary>
        /// Adds "instance", "helper" and "code" of a level in progress to a reply.
        /// </summary>
        private void _AddInstance(JsonObject reply, LevelInstance instance)
        {
            reply["instance"] = _InstanceJson(instance);
            if (instance.Helper != null)
            {
                JsonObject helper = _ContactJson(instance.Helper, instance.HelperType);
                helper["CardInfo"] = _CardJson(instance.HelperCard);
                reply["helper"] = helper;
            }
            if (instance.Gladiator != null)
            {
                reply["helper"] = _GladiatorContactJson(instance.Gladiator);
            }
            reply["code"] = instance.Code;
        }

        private JsonNode _GetInstance(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            if (account.Player.Instance == null)
            {
                reply["instance"] = null;
            }
            else
            {
                _AddInstance(reply, account.Player.Instance);
            }
            return reply;
        }

        /// <summary>
        /// The drops of the level's rounds: mobs from each Round's DropID/DropNum, chests from its
        /// ChestDropID/ChestDropNum, picked from CardDrop (group, card info id, level, chance).
        /// </summary>
        private void _MakeDrops(LevelInstance instance)
        {
            for (int i = 0; i < 3; i++)
            {
                instance.Drops.Add(new List<int[]>());
            }
            foreach (string[] round in m_Data.Round.Rows)
            {
                int roundID = Table.Cell(round, 0, 0);
                if (roundID / 100 != instance.LevelID)
                {
                    continue;
                }
                _PickDrops(instance.Drops[0], m_Data.Round.Int(round, "DropID", 5, 0), m_Data.Round.Int(round, "DropNum", 6, 0), roundID);
                _PickDrops(instance.Drops[1], m_Data.Round.Int(round, "ChestDropID", 3, 0), m_Data.Round.Int(round, "ChestDropNum", 4, 0), roundID);
            }
        }

        private void _PickDrops(List<int[]> drops, int groupID, int count, int roundID)
        {
            List<string[]> rows = new List<string[]>();
            int total = 0;
            foreach (string[] row in m_Data.CardDrop.Rows)
            {
                if (groupID > 0 && Table.Cell(row, 0, 0) == groupID && m_Data.IsCard(Table.Cell(row, 1, 0)))
                {
                    rows.Add(row);
                    total += Math.Max(1, Table.Cell(row, 3, 1));
                }
            }
            for (int n = 0; n < count && rows.Count > 0; n++)
            {
                int roll = m_Random.Next(total);
                foreach (string[] row in rows)
                {
                    roll -= Math.Max(1, Table.Cell(row, 3, 1));
                    if (roll < 0)
                    {
                        drops.Add(new int[] { Table.Cell(row, 1, 0), Math.Max(1, Table.Cell(row, 2, 1)), roundID });
                        break;
                    }
                }
            }
        }

        private static CardState _CopyCard(CardState card)
        {
            CardState copy = new CardState();
            copy.Id = card.Id;
            copy.InfoID = card.InfoID;
            copy.Level = card.Level;
            copy.Exp = card.Exp;
            copy.GotTime = card.GotTime;
            copy.SurpassTimes = card.SurpassTimes;
            copy.NewGot = false;
            copy.SkillLevels = (int[])card.SkillLevels.Clone();
            copy.SkillExps = (int[])card.SkillExps.Clone();
            return copy;
        }

        /// <summary>
        /// The level's code (RijndaelManagedEncryption): the cards the level is entered with, each
        /// "cardID:infoID:level", separated by ','; the deck's cards and the helper's card.
        /// </summary>
        private static string _LevelCode(Player player, int groupID, CardState helperCard)
        {
            List<string> entries = new List<string>();
            foreach (string id in player.Groups[groupID])
            {
                CardState card;
                if (id != null && player.Cards.TryGetValue(id, out card))
                {
                    entries.Add(card.Id + ":" + card.InfoID + ":" + card.Level);
                }
            }
            if (helperCard != null)
            {
                entries.Add(helperCard.Id + ":" + helperCard.InfoID + ":" + helperCard.Level);
            }
            return string.Join(",", entries);
        }

        /// <summary>
        /// The level's StaminaCost, times the factor of an open LevelStaminaCost activity of its
        /// level group.
        /// </summary>
        private int _StaminaCost(int levelID)
        {
            int cost = m_Data.Level.Value(levelID, "StaminaCost", 2, 0);
            string[] cheaper = _OpenActivity(TableValues.ActivityLevelStaminaCost, levelID / 10);
            if (cheaper != null)
            {
                // Rounded half away from zero, as the client shows it: 5 at 50% costs 3.
                cost = (int)Math.Round(cost * Table.Cell(cheaper, 8, 100) / 100.0, MidpointRounding.AwayFromZero);
            }
            return cost;
        }

        /// <summary>
        /// A level is fought by a card group with a card in its leader slot.
        /// </summary>
        private static bool _HasLeader(Player player, int groupID)
        {
            return groupID >= 0 && groupID < c_LevelGroupCount && player.Groups[groupID][0] != null;
        }

        /// <summary>
        /// Spends the level's stamina cost; helperID names a friend or another player whose leader
        /// card helps.
        /// </summary>
        private JsonNode _EnterLevel(Request request, Account account)
        {
            Player player = account.Player;
            int levelID = request.Int("levelID", 0);
            int groupID = request.Int("cardGroupID", 0);
            if (levelID <= 0 || !m_Data.Level.Known(levelID) || !_HasLeader(player, groupID))
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            Account helper = null;
            string helperID = request.Str("helperID", string.Empty);
            if (helperID.Length > 0)
            {
                int id;
                int.TryParse(helperID, out id);
                helper = _FindAccount(id);
                if (helper == null || helper == account || helper.Player == null || _LeaderCard(helper.Player) == null)
                {
                    return Wire.Fail(ErrorCode.Logical);
                }
            }
            int cost = _StaminaCost(levelID);
            _SettleStamina(player);
            if (player.Stamina < cost)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            player.Stamina -= cost;
            player.CardGroupID = groupID;

            LevelInstance instance = new LevelInstance();
            instance.LevelID = levelID;
            instance.CardGroupID = groupID;
            instance.Helper = helper;
            instance.HelperID = helper != null ? helper.Id : 0;
            instance.HelperCard = helper != null ? _CopyCard(_LeaderCard(helper.Player)) : null;
            instance.HelperType = helper != null && player.Friends.Contains(helper.Id) ? ContactType.Friend : ContactType.Stranger;
            string[] activity = _OpenActivity(TableValues.ActivityLevelGroup, levelID / 10);
            instance.ActivityID = activity != null ? Table.Cell(activity, 0, 0) : 0;
            instance.Code = _LevelCode(player, groupID, instance.HelperCard);
            _MakeDrops(instance);
            player.Instance = instance;

            JsonObject reply = Wire.Ok();
            reply["stamina"] = player.Stamina;
            reply["updatetime"] = player.StaminaTime;
            reply["cardGroupID"] = groupID;
            _AddInstance(reply, instance);
            return reply;
        }

        /// <summary>
        /// "dropList" holds, per round kind, the indexes of the instance's drops the player picked
        /// up; "dropMoney" the silver picked up (up to the level's TotalDropMoneyMax). A cheat
        /// report gives nothing.
        /// </summary>
        private JsonNode _LeaveLevel(Request request, Account account)
        {
            Player player = account.Player;
            LevelInstance instance = player.Instance;
            if (instance == null || instance.Pvp)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            player.Instance = null;
            bool completed = request.Bool("completed", false) && !request.Bool("cheat", false);
            List<CardState> cards = new List<CardState>();
            List<ReikiState> reikis = new List<ReikiState>();
            if (completed)
            {
                JsonArray picked = request.Params["dropList"] as JsonArray;
                for (int r = 0; picked != null && r < picked.Count && r < instance.Drops.Count; r++)
                {
                    List<int> used = new List<int>();
                    JsonArray indexes = picked[r] as JsonArray;
                    for (int i = 0; indexes != null && i < indexes.Count; i++)
                    {
                        int index = Wire.ToInt(indexes[i], -1);
                        if (index >= 0 && index < instance.Drops[r].Count && !used.Contains(index))
                        {
                            used.Add(index);
                            int[] drop = instance.Drops[r][index];
                            cards.Add(_NewCard(player, drop[0], drop[1], reikis));
                        }
                    }
                }
                int dropMoney = Math.Max(0, request.Int("dropMoney", 0));
                int maxDropMoney = m_Data.Level.Value(instance.LevelID, "TotalDropMoneyMax", 8, 0);
                if (maxDropMoney > 0)
                {
                    dropMoney = Math.Min(dropMoney, maxDropMoney);
                }
                player.SilverCoin += m_Data.Level.Value(instance.LevelID, "Money", 5, 0) + dropMoney;
                _AddPlayerExp(player, m_Data.Level.Value(instance.LevelID, "Exp", 4, 0));
            }
            int status;
            if (!player.LevelRecords.TryGetValue(instance.LevelID, out status))
            {
                status = 0;
            }
            int passes = 0;
            if (completed)
            {
                status = Math.Max(status, 1);
                if (instance.ActivityID > 0)
                {
                    string key = instance.ActivityID + "#" + instance.LevelID;
                    player.ActivityPasses.TryGetValue(key, out passes);
                    player.ActivityPasses[key] = ++passes;
                }
            }
            player.LevelRecords[instance.LevelID] = status;

            JsonObject reply = Wire.Ok();
            reply["result"] = true;
            reply["levelID"] = instance.LevelID;
            reply["status"] = status;
            reply["activityID"] = instance.ActivityID;
            reply["passTimes"] = passes;
            reply["cardList"] = _CardsJson(cards);
            reply["reikies"] = _ReikisJson(reikis);
            reply["detail"] = _PlayerJson(account);
            return reply;
        }

        /// <summary>
        /// Clears a level already cleared, by a card group with a leader, without playing it: its
        /// stamina, then its exp, silver and drops; past GameSetting "QuickBattleMaxFreeTimes" a day
        /// it also costs "QuickBattleCost" silver.
        /// </summary>
        private JsonNode _QuickBattle(Request request, Account account)
        {
            Player player = account.Player;
            int levelID = request.Int("levelID", 0);
            int status;
            if (!player.LevelRecords.TryGetValue(levelID, out status) || status <= 0 || !_HasLeader(player, request.Int("groupID", 0)))
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            if (Wire.Day(player.QuickBattleTime) != Wire.Day(Wire.Now()))
            {
                player.QuickBattleTimes = 0;
            }
            int silverCost = player.QuickBattleTimes >= m_Data.SettingInt("QuickBattleMaxFreeTimes", null, 0)
                ? m_Data.SettingInt("QuickBattleCost", null, 0) : 0;
            int cost = _StaminaCost(levelID);
            _SettleStamina(player);
            if (player.Stamina < cost || player.SilverCoin < silverCost)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            int money = m_Data.Level.Value(levelID, "Money", 5, 0);
            int exp = m_Data.Level.Value(levelID, "Exp", 4, 0);
            player.Stamina -= cost;
            player.SilverCoin += money - silverCost;
            player.QuickBattleTimes++;
            player.QuickBattleTime = Wire.Now();
            _AddPlayerExp(player, exp);
            // The cards its enemies and chests drop, as in a battle where all are picked up.
            LevelInstance drops = new LevelInstance();
            drops.LevelID = levelID;
            _MakeDrops(drops);
            List<CardState> cards = new List<CardState>();
            List<ReikiState> reikis = new List<ReikiState>();
            for (int r = 0; r < 2; r++)
            {
                foreach (int[] drop in drops.Drops[r])
                {
                    cards.Add(_NewCard(player, drop[0], drop[1], reikis));
                }
            }

            JsonObject reply = Wire.Ok();
            reply["result"] = true;
            reply["bonusType"] = 0;
            reply["bonusratio"] = 100;
            reply["money"] = money;
            reply["exp"] = exp;
            reply["cardList"] = _CardsJson(cards);
            reply["reikies"] = _ReikisJson(reikis);
            reply["detail"] = _PlayerJson(account);
            return reply;
        }

        private JsonNode _GetLevelRecords(Request request, Account account)
        {
            JsonArray records = new JsonArray();
            foreach (KeyValuePair<int, int> record in account.Player.LevelRecords)
            {
                JsonObject item = new JsonObject();
                item["id"] = record.Key;
                item["status"] = record.Value;
                records.Add(item);
            }
            JsonObject reply = Wire.Ok();
            reply["records"] = records;
            return reply;
        }

        /// <summary>
        /// The passes of the levels of level group activities.
        /// </summary>
        private JsonNode _GetActivityRecords(Request request, Account account)
        {
            JsonArray records = new JsonArray();
            foreach (KeyValuePair<string, int> pass in account.Player.ActivityPasses)
            {
                string[] ids = pass.Key.Split('#');
                JsonObject item = new JsonObject();
                item["ActivityID"] = int.Parse(ids[0]);
                item["LevelID"] = int.Parse(ids[1]);
                item["PassTimes"] = pass.Value;
                records.Add(item);
            }
            return records;
        }
    }
}
