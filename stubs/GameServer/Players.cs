// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// Player, cards, decks and reikis (shared/protocol.md §2.2 Player/account and Cards): the player
// object, naming and creating a player, stamina, settings, the card album, decks, selling, feeding,
// ranking up, surpassing, locking, and the reikis of cards. Costs and card data come from the
// client's tables (CardData, CardLevelData, PlayerLevelData, Composite, CardGoldPrice, CardSurpass,
// ReikiCharge, ReikiUpgrade, GameSetting).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        private const int c_GroupCount = 6;
        private const int c_GroupSlots = 7;
        private const int c_GeneralSlots = 3;
        /// <summary>
        /// Decks 0 to 4 are for levels, deck 5 for the arena.
        /// </summary>
        private const int c_LevelGroupCount = 5;
        private const int c_ReikiSlots = 3;
        private const int c_MaxNameLength = 16;
        private const string c_InvalidNameChars = "<>&'\"\\/%;";
        /// <summary>
        /// Coins of a new player when GameSetting's initial data names none.
        /// </summary>
        private const int c_StartSilverCoin = 10000;
        private const int c_StartGoldCoin = 50;

        private void _RegisterPlayers()
        {
            _Route("player/getPlayer", Need.Account, _GetPlayer);
            _Route("player/validateName", Need.Account, _ValidateName);
            _Route("player/createPlayer", Need.Account, _CreatePlayer);
            _Route("player/getStamina", Need.Player, _Empty);
            _Route("player/getCardReiki", Need.Player, _GetCardReiki);
            _Route("player/getStaminaPackage", Need.Player, _GetStaminaPackage);
            _Route("player/getSettings", Need.Player, _GetSettings);
            _Route("player/getPromotionGift", Need.Player, _Empty);
            _Route("player/getTimeNow", Need.Nothing, _GetTimeNow);
            _Route("player/getCardAlbum", Need.Player, _GetCardAlbum);
            _Route("player/getCardGroup", Need.Player, _GetCardGroup);
            _Route("player/formCardGroup", Need.Player, _FormCardGroup);
            _Route("card/soldCard", Need.Player, _SellCards);
            _Route("card/rankupCard", Need.Player, _RankupCard);
            _Route("card/feedCard", Need.Player, _FeedCard);
            _Route("card/updateValuableCard", Need.Player, _UpdateValuableCards);
            _Route("card/getRecords", Need.Player, _GetCardRecords);
            _Route("card/updateNewCard", Need.Player, _UpdateNewCards);
            _Route("card/surpassCard", Need.Player, _SurpassCard);
            _Route("card/lockCard", Need.Player, _LockCards);
            _Route("card/upgradeReiki", Need.Player, _UpgradeReiki);
            _Route("card/lootReiki", Need.Player, _LootReiki);
            _Route("card/reikiChoose", Need.Player, _ChooseReiki);
        }

        private JsonNode _Empty(Request request, Account account)
        {
            return Wire.Ok();
        }

        // Player

        /// <summary>
        /// The player object PlayerData.SerializeFromJson reads (also the "detail" of rewards).
        /// </summary>
        private JsonObject _PlayerJson(Account account)
        {
            Player player = account.Player;
            _SettleStamina(player);
            _SettleVitality(player);
            JsonObject json = new JsonObject();
            json["level"] = player.Level;
            json["account"] = account.Id;
            json["name"] = Wire.Hex(player.Name);
            json["stamina"] = player.Stamina;
            json["exp"] = player.Exp;
            json["staminaLastUpdateTime"] = player.StaminaTime;
            json["maxFriend"] = player.FriendNumExtension;
            json["silverCoin"] = player.SilverCoin;
            json["maxCard"] = player.CardCapacityExtension;
            json["goldCoin"] = player.GoldCoin;
            json["friendshipValue"] = player.FriendshipValue;
            json["elementType"] = player.ElementType;
            json["promotionTime"] = player.PromotionTime;
            json["cardGroupID"] = player.CardGroupID;
            json["onlineGiftReceiveTime"] = player.OnlineGiftTime;
            json["onlineGiftStep"] = player.OnlineGiftStep;
            json["vitality"] = player.Vitality;
            json["vitalityLastUpdateTime"] = player.VitalityTime;
            json["honorValue"] = player.HonorValue;
            json["quickBattleTimes"] = player.QuickBattleTimes;
            json["quickBattleUpdateTime"] = player.QuickBattleTime;
            json["spiritPower"] = player.SpiritPower;
            json["reikiLootTime"] = player.ReikiLootTime;
            json["staminaPackageTime"] = player.StaminaPackageTime;
            return json;
        }

        private JsonNode _GetPlayer(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["exists"] = account.Player != null;
            if (account.Player != null)
            {
                reply["param"] = _PlayerJson(account);
            }
            else
            {
                reply["param"] = account.Id;
            }
            return reply;
        }

        /// <summary>
        /// "" when the name can be taken, else the error1 text; bad gets what error2 shows.
        /// </summary>
        private string _CheckName(Account account, string name, out string bad)
        {
            bad = name;
            if (name.Trim().Length == 0 || name.Length > c_MaxNameLength)
            {
                return "invalid length";
            }
            string chars = string.Empty;
            foreach (char c in name)
            {
                if ((char.IsControl(c) || c_InvalidNameChars.IndexOf(c) >= 0) && chars.IndexOf(c) < 0)
                {
                    chars += c;
                }
            }
            if (chars.Length > 0)
            {
                bad = chars;
                return "invalid characters";
            }
            foreach (Account other in m_Accounts.Values)
            {
                if (other != account && other.Player != null && string.Equals(other.Player.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return "player exist";
                }
            }
            return string.Empty;
        }

        private JsonNode _ValidateName(Request request, Account account)
        {
            string bad;
            string error = _CheckName(account, request.Str("name", string.Empty), out bad);
            JsonObject reply = Wire.Fail(error.Length == 0 ? ErrorCode.OK : ErrorCode.Logical);
            reply["result"] = error.Length == 0;
            reply["error1"] = error;
            reply["error2"] = error.Length == 0 ? string.Empty : bad;
            return reply;
        }

        /// <summary>
        /// Makes the player: "type" is its element type and picks its row of cards in GameSetting's
        /// initial data ("initType", e.g. PlayerInitialDataV2); the cards form deck 0 and the arena
        /// deck.
        /// </summary>
        private JsonNode _CreatePlayer(Request request, Account account)
        {
            string name = request.Str("name", string.Empty);
            string bad = name;
            string error = account.Player != null ? "player exist" : _CheckName(account, name, out bad);
            if (error.Length > 0)
            {
                JsonObject failed = Wire.Fail(ErrorCode.Logical);
                failed["error1"] = error;
                failed["error2"] = Wire.Hex(bad);
                return failed;
            }
            int type = request.Int("type", 0);
            JsonNode initial = m_Data.Setting(request.Str("initType", string.Empty));
            if (initial == null)
            {
                initial = m_Data.Setting("PlayerInitialDataV2");
            }
            if (initial == null)
            {
                initial = m_Data.Setting("PlayerInitialData");
            }
            List<int> cardIDs = new List<int>();
            JsonArray rows = initial is JsonObject ? initial["card"] as JsonArray : null;
            if (rows != null && rows.Count > 0)
            {
                JsonArray row = type >= 0 && type < rows.Count ? rows[type] as JsonArray : null;
                if (row == null)
                {
                    JsonObject failed = Wire.Fail(ErrorCode.Logical);
                    failed["error1"] = "invalid type";
                    failed["error2"] = string.Empty;
                    return failed;
                }
                foreach (JsonNode cell in row)
                {
                    int id = Wire.ToInt(cell, 0);
                    if (m_Data.IsCard(id) || (cardIDs.Count == 0 && m_Data.CardData.Rows.Count == 0))
                    {
                        cardIDs.Add(id);
                    }
                }
            }
            else if (m_Data.CardData.Rows.Count > 0)
            {
                cardIDs.Add(m_Data.CardIDs()[0]);
            }

            Player player = new Player();
            player.Name = name;
            player.ElementType = type;
            player.SilverCoin = _InitialInt(initial, "silverCoin", c_StartSilverCoin);
            player.GoldCoin = _InitialInt(initial, "goldCoin", c_StartGoldCoin);
            player.FriendshipValue = _InitialInt(initial, "friendshipValue", 0);
            player.HonorValue = _InitialInt(initial, "honorValue", 0);
            player.SpiritPower = _InitialInt(initial, "spiritPower", 0);
            player.Stamina = _MaxStamina(player.Level);
            player.Vitality = _MaxVitality(player.Level);
            player.StaminaTime = Wire.Now();
            player.VitalityTime = Wire.Now();
            player.LastOnlineDay = Wire.Day(Wire.Now());
            player.OnlineDays = 1;
            for (int g = 0; g < c_GroupCount; g++)
            {
                List<string> group = new List<string>();
                for (int s = 0; s < c_GroupSlots; s++)
                {
                    group.Add(null);
                }
                player.Groups.Add(group);
            }
            account.Player = player;
            // Generals take the deck's first c_GeneralSlots slots, the other cards the rest.
            List<ReikiState> reikis = new List<ReikiState>();
            int general = 0;
            int other = c_GeneralSlots;
            foreach (int id in cardIDs)
            {
                CardState card = _NewCard(player, id, 1, reikis);
                card.NewGot = false;
                bool isGeneral = m_Data.CardInt(id, "Type", 3) == TableValues.CardTypeGeneral;
                if (isGeneral && general < c_GeneralSlots)
                {
                    player.Groups[0][general++] = card.Id;
                }
                else if (!isGeneral && other < c_GroupSlots)
                {
                    player.Groups[0][other++] = card.Id;
                }
            }
            // The arena deck starts as deck 0: the client reads its first card.
            for (int s = 0; s < c_GroupSlots; s++)
            {
                player.Groups[c_ArenaGroup][s] = player.Groups[0][s];
            }
            return Wire.Ok();
        }

        private static int _InitialInt(JsonNode initial, string key, int def)
        {
            return initial is JsonObject ? Wire.ToInt(initial[key], def) : def;
        }

        private JsonNode _GetTimeNow(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["now"] = Wire.Iso(Wire.UtcNow());
            return reply;
        }

        // Player level, stamina and vitality (PlayerLevelData)

        private int _MaxStamina(int level)
        {
            return m_Data.PlayerLevelInt(level, "StaminaMax", 30);
        }

        private int _MaxVitality(int level)
        {
            return m_Data.PlayerLevelInt(level, "MaxVitality", 10);
        }

        /// <summary>
        /// Adds the points regained since StaminaTime (one each Common.RegenSecondsPerStamina, up to
        /// the level's maximum), as the client counts them.
        /// </summary>
        private void _SettleStamina(Player player)
        {
            long now = Wire.Now();
            int max = _MaxStamina(player.Level);
            if (player.Stamina >= max || player.StaminaTime <= 0)
            {
                player.StaminaTime = now;
                return;
            }
            long points = (now - player.StaminaTime) / 360;
            if (points <= 0)
            {
                return;
            }
            if (player.Stamina + points >= max)
            {
                player.Stamina = max;
                player.StaminaTime = now;
            }
            else
            {
                player.Stamina += (int)points;
                player.StaminaTime += points * 360;
            }
        }

        private void _SettleVitality(Player player)
        {
            long now = Wire.Now();
            int max = _MaxVitality(player.Level);
            int amount = m_Data.PlayerLevelInt(player.Level, "VitalityRecovery", 1);
            int seconds = m_Data.PlayerLevelInt(player.Level, "VitalityRecoveryTime", 600);
            if (player.Vitality >= max || player.VitalityTime <= 0 || seconds <= 0)
            {
                player.VitalityTime = now;
                return;
            }
            long steps = (now - player.VitalityTime) / seconds;
            if (steps <= 0)
            {
                return;
            }
            if (player.Vitality + steps * amount >= max)
            {
                player.Vitality = max;
                player.VitalityTime = now;
            }
            else
            {
                player.Vitality += (int)(steps * amount);
                player.VitalityTime += steps * seconds;
            }
        }

        /// <summary>
        /// Exp toward the next level; each level reached refills stamina to its maximum.
        /// </summary>
        private void _AddPlayerExp(Player player, int exp)
        {
            player.Exp += exp;
            int maxLevel = m_Data.MaxPlayerLevel();
            while (player.Level < maxLevel)
            {
                int need = m_Data.PlayerLevelInt(player.Level, "RequiredExp", 0);
                if (need <= 0 || player.Exp < need)
                {
                    break;
                }
                player.Exp -= need;
                player.Level++;
                _SettleStamina(player);
                player.Stamina = Math.Max(player.Stamina, _MaxStamina(player.Level));
                player.StaminaTime = Wire.Now();
            }
        }

        private JsonNode _GetStaminaPackage(Request request, Account account)
        {
            Player player = account.Player;
            JsonObject reply = Wire.Ok();
            JsonObject package = _CurrentStaminaPackage(Wire.UtcNow());
            _SettleStamina(player);
            int result = StaminaPackageResult.Success;
            int increase = 0;
            if (package == null || (player.StaminaPackageTime > 0 && Wire.Day(player.StaminaPackageTime) == Wire.Day(Wire.Now())
                && _InWindow(package, DateTimeOffset.FromUnixTimeSeconds(player.StaminaPackageTime))))
            {
                result = StaminaPackageResult.Error;
            }
            else if (player.Stamina >= _MaxStamina(player.Level))
            {
                result = StaminaPackageResult.MaxValue;
            }
            else
            {
                increase = Wire.ToInt(package["Stamina"], 0);
                player.Stamina += increase;
                player.StaminaPackageTime = Wire.Now();
            }
            reply["result"] = result;
            reply["increase"] = increase;
            reply["stamina"] = player.Stamina;
            reply["package_time"] = player.StaminaPackageTime;
            reply["stamina_time"] = player.StaminaTime;
            return reply;
        }

        /// <summary>
        /// The GameSetting "StaminaPackage" entry whose daily "H:M" window holds the time.
        /// </summary>
        private JsonObject _CurrentStaminaPackage(DateTimeOffset time)
        {
            JsonArray packages = m_Data.Setting("StaminaPackage") as JsonArray;
            if (packages != null)
            {
                foreach (JsonNode node in packages)
                {
                    JsonObject package = node as JsonObject;
                    if (package != null && _InWindow(package, time))
                    {
                        return package;
                    }
                }
            }
            return null;
        }

        private static bool _InWindow(JsonObject package, DateTimeOffset time)
        {
            int start = _Minutes(Wire.ToStr(package["StartTime"], "0:0"));
            int end = _Minutes(Wire.ToStr(package["EndTime"], "0:0"));
            int now = time.Hour * 60 + time.Minute;
            return now >= start && now <= end;
        }

        private static int _Minutes(string text)
        {
            string[] parts = text.Split(':');
            int hour;
            int minute = 0;
            int.TryParse(parts[0], out hour);
            if (parts.Length > 1)
            {
                int.TryParse(parts[1], out minute);
            }
            return hour * 60 + minute;
        }

        /// <summary>
        /// The keys player/getSettings asks for: the feature flags of the actions this server
        /// serves (the quick battle, and card/surpassCard: the card menu's surpass item), no night
        /// window, the arena's top rank bands and the feeding fees.
        /// </summary>
        private JsonNode _GetSettings(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["Flags"] = new JsonArray("QuickBattle", "CardSurpass");
            reply["NightNotification"] = new JsonArray(22, 7);
            reply["FBFeedContent"] = string.Empty;
            reply["PVPTopRange"] = _PvpTopRange();
            JsonObject gold = new JsonObject();
            gold["GoldFee"] = _GoldFeedFee();
            JsonObject feed = new JsonObject();
            feed["GoldCoin"] = gold;
            reply["FeedCard"] = feed;
            return reply;
        }

        private int _GoldFeedFee()
        {
            JsonObject setting = m_Data.Setting("FeedCard") as JsonObject;
            JsonObject gold = setting != null ? setting["GoldCoin"] as JsonObject : null;
            return gold != null ? Wire.ToInt(gold["GoldFee"], 5) : 5;
        }

        // Cards

        private static JsonObject _CardJson(CardState card)
        {
            JsonObject json = new JsonObject();
            json["id"] = card.Id;
            json["infoID"] = card.InfoID;
            json["level"] = card.Level;
            json["experience"] = card.Exp;
            json["valuable"] = card.Valuable;
            json["newGot"] = card.NewGot;
            json["gotTime"] = card.GotTime;
            json["surpassTimes"] = card.SurpassTimes;
            json["skillLevel1"] = card.SkillLevels[0];
            json["skillLevel2"] = card.SkillLevels[1];
            json["skillExp1"] = card.SkillExps[0];
            json["skillExp2"] = card.SkillExps[1];
            return json;
        }

        private static JsonArray _CardsJson(List<CardState> cards)
        {
            JsonArray array = new JsonArray();
            foreach (CardState card in cards)
            {
                array.Add(_CardJson(card));
            }
            return array;
        }

        private static JsonObject _ReikiJson(ReikiState reiki)
        {
            JsonObject json = new JsonObject();
            json["id"] = reiki.CardID;
            json["index"] = reiki.Index;
            json["skill_id"] = reiki.SkillID;
            json["level"] = reiki.Level;
            return json;
        }

        private static JsonArray _ReikisJson(List<ReikiState> reikis)
        {
            JsonArray array = new JsonArray();
            foreach (ReikiState reiki in reikis)
            {
                array.Add(_ReikiJson(reiki));
            }
            return array;
        }

        /// <summary>
        /// Gives the player a new card; the reikis its level opens are added to reikis.
        /// </summary>
        private CardState _NewCard(Player player, int infoID, int level, List<ReikiState> reikis)
        {
            CardState card = new CardState();
            card.Id = Guid.NewGuid().ToString();
            card.InfoID = infoID;
            card.Level = Math.Max(1, level);
            card.GotTime = Wire.Now();
            player.Cards.Add(card.Id, card);
            if (!player.CardRecords.Contains(infoID))
            {
                player.CardRecords.Add(infoID);
            }
            _OpenReikis(player, card, reikis);
            return card;
        }

        /// <summary>
        /// A reiki slot opens when the card reaches the level GameSetting "ReikiLevel" gives it; the
        /// reiki gets a skill of the reiki type.
        /// </summary>
        private void _OpenReikis(Player player, CardState card, List<ReikiState> opened)
        {
            JsonArray levels = m_Data.Setting("ReikiLevel") as JsonArray;
            List<int> skills = m_Data.ReikiSkillIDs();
            if (levels == null || skills.Count == 0)
            {
                return;
            }
            for (int i = 0; i < levels.Count && i < c_ReikiSlots; i++)
            {
                string key = card.Id + "#" + i;
                if (card.Level >= Wire.ToInt(levels[i], int.MaxValue) && !player.Reikis.ContainsKey(key))
                {
                    ReikiState reiki = new ReikiState();
                    reiki.CardID = card.Id;
                    reiki.Index = i;
                    reiki.SkillID = skills[_RandomIndex(skills.Count)];
                    player.Reikis.Add(key, reiki);
                    opened.Add(reiki);
                }
            }
        }

        /// <summary>
        /// Removes a card with its reikis and its deck slots.
        /// </summary>
        private static void _RemoveCard(Player player, string id)
        {
            player.Cards.Remove(id);
            for (int i = 0; i < c_ReikiSlots; i++)
            {
                player.Reikis.Remove(id + "#" + i);
                player.LootedReikis.Remove(id + "#" + i);
            }
            foreach (List<string> group in player.Groups)
            {
                for (int s = 0; s < group.Count; s++)
                {
                    if (group[s] == id)
                    {
                        group[s] = null;
                    }
                }
            }
        }

        /// <summary>
        /// The cards of ids, all owned, none twice and none the target; else null.
        /// </summary>
        private static List<CardState> _OwnedCards(Player player, List<string> ids, string targetID)
        {
            List<CardState> cards = new List<CardState>();
            foreach (string id in ids)
            {
                CardState card;
                if (id == targetID || !player.Cards.TryGetValue(id, out card) || cards.Contains(card))
                {
                    return null;
                }
                cards.Add(card);
            }
            return cards;
        }

        private int _CardMaxLevel(CardState card)
        {
            int max = m_Data.CardInt(card.InfoID, "MaxLevel", 10);
            return Math.Max(1, max) + card.SurpassTimes * m_Data.SettingInt("SurpassLevel", null, 0);
        }

        /// <summary>
        /// The factor of the card activity of this type open now (Activity table: the factor in
        /// hundredths), as the client's ActivityData bonuses read it; 1 when none is open.
        /// </summary>
        private double _CardBonus(int activityType)
        {
            string[] row = _OpenActivity(activityType, 0);
            return row != null ? Table.Cell(row, 8, 100) / 100.0 : 1.0;
        }

        /// <summary>
        /// Exp toward the card's next level (CardLevelData by its ExpType), up to its maximum level.
        /// </summary>
        private void _AddCardExp(CardState card, int exp)
        {
            int maxLevel = _CardMaxLevel(card);
            int expType = m_Data.CardInt(card.InfoID, "ExpType", 31);
            card.Exp += exp;
            while (card.Level < maxLevel)
            {
                int need = m_Data.CardRequiredExp(card.Level, expType);
                if (need <= 0 || card.Exp < need)
                {
                    break;
                }
                card.Exp -= need;
                card.Level++;
            }
            if (card.Level >= maxLevel)
            {
                card.Exp = 0;
            }
        }

        private JsonNode _GetCardAlbum(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["total"] = account.Player.Cards.Count;
            reply["cardlist"] = _CardsJson(new List<CardState>(account.Player.Cards.Values));
            return reply;
        }

        private JsonNode _GetCardGroup(Request request, Account account)
        {
            JsonArray groups = new JsonArray();
            foreach (List<string> group in account.Player.Groups)
            {
                JsonArray slots = new JsonArray();
                foreach (string id in group)
                {
                    slots.Add(id);
                }
                groups.Add(slots);
            }
            JsonObject reply = Wire.Ok();
            reply["cardGrouplist"] = groups;
            return reply;
        }

        /// <summary>
        /// Sets the decks of "groupList" ({"groupId": [card ids]}), or deck "groupID" from
        /// "cardlist"; empty slots are "" or null. groupID becomes the current deck.
        /// </summary>
        private JsonNode _FormCardGroup(Request request, Account account)
        {
            Player player = account.Player;
            int groupID = request.Int("groupID", 0);
            if (groupID < 0 || groupID >= c_GroupCount)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            Dictionary<int, List<string>> changes = new Dictionary<int, List<string>>();
            JsonObject groupList = request.Params["groupList"] as JsonObject;
            if (groupList != null)
            {
                foreach (KeyValuePair<string, JsonNode> field in groupList)
                {
                    int id;
                    if (!int.TryParse(field.Key, out id) || id < 0 || id >= c_GroupCount)
                    {
                        return Wire.Fail(ErrorCode.Logical);
                    }
                    changes[id] = Wire.ToStrList(field.Value);
                }
            }
            else if (request.Has("cardlist"))
            {
                changes[groupID] = request.StrList("cardlist");
            }
            foreach (KeyValuePair<int, List<string>> change in changes)
            {
                if (change.Value.Count > c_GroupSlots)
                {
                    return Wire.Fail(ErrorCode.Logical);
                }
                foreach (string id in change.Value)
                {
                    if (!string.IsNullOrEmpty(id) && id != "null" && !player.Cards.ContainsKey(id))
                    {
                        return Wire.Fail(ErrorCode.Logical);
                    }
                }
            }
            foreach (KeyValuePair<int, List<string>> change in changes)
            {
                List<string> group = player.Groups[change.Key];
                for (int s = 0; s < c_GroupSlots; s++)
                {
                    string id = s < change.Value.Count ? change.Value[s] : null;
                    group[s] = string.IsNullOrEmpty(id) || id == "null" ? null : id;
                }
            }
            player.CardGroupID = groupID;
            JsonObject reply = Wire.Ok();
            reply["result"] = FormCardGroupResult.OK;
            return reply;
        }

        /// <summary>
        /// Each card sells for its SalePrice times its level, and gives its SoldSpiritPower.
        /// </summary>
        private JsonNode _SellCards(Request request, Account account)
        {
            Player player = account.Player;
            List<CardState> cards = _OwnedCards(player, request.StrList("cardids"), null);
            if (cards == null || cards.Count == 0)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            // A locked (valuable) card is not sold.
            foreach (CardState card in cards)
            {
                if (card.Valuable)
                {
                    return Wire.Fail(ErrorCode.Logical);
                }
            }
            int price = 0;
            int spirit = 0;
            foreach (CardState card in cards)
            {
                price += m_Data.CardInt(card.InfoID, "SalePrice", 35) * card.Level;
                spirit += m_Data.CardInt(card.InfoID, "SoldSpiritPower", 43);
                _RemoveCard(player, card.Id);
            }
            price = (int)(price * _CardBonus(TableValues.ActivityCardSalePrice));
            player.SilverCoin += price;
            player.SpiritPower += spirit;
            JsonObject reply = Wire.Ok();
            reply["totalprice"] = price;
            reply["totalSpiritPower"] = spirit;
            return reply;
        }

        /// <summary>
        /// The Composite recipe from the card's info id to nextRankInfoID: its silver charge, and
        /// its material card ids; a missing material is paid in gold (CardGoldPrice) when
        /// useGoldCoin is set.
        /// </summary>
        private JsonNode _RankupCard(Request request, Account account)
        {
            Player player = account.Player;
            CardState card;
            int next = request.Int("nextRankInfoID", 0);
            if (!player.Cards.TryGetValue(request.Str("cardID", string.Empty), out card) || !m_Data.CardData.Known(next))
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            List<CardState> materials = _OwnedCards(player, request.StrList("matIDs"), card.Id);
            // The card ranks up at the maximum level of its card data (CardRankupPage's
            // IsBasicMaxLevel).
            if (materials == null || card.Level < m_Data.CardInt(card.InfoID, "MaxLevel", 10))
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            string[] recipe = null;
            foreach (string[] row in m_Data.Composite.Rows)
            {
                if (Table.Cell(row, 0, 0) == card.InfoID && m_Data.Composite.Int(row, "NextRankInfoID", 1, 0) == next)
                {
                    recipe = row;
                    break;
                }
            }
            if (recipe == null && m_Data.Composite.Rows.Count > 0)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            int silverFee = recipe != null ? Convert.ToInt32(_CardBonus(TableValues.ActivityCardRankupFee) * m_Data.Composite.Int(recipe, "Charge", 2, 0)) : 0;
            int goldFee = 0;
            List<int> given = new List<int>();
            foreach (CardState material in materials)
            {
                given.Add(material.InfoID);
            }
            for (int i = 4; recipe != null && i < recipe.Length; i++)
            {
                int needed = Table.Cell(recipe, i, 0);
                if (needed <= 0)
                {
                    continue;
                }
                if (given.Contains(needed))
                {
                    given.Remove(needed);
                }
                else if (request.Bool("useGoldCoin", false))
                {
                    goldFee += m_Data.CardGoldPrice.Value(needed, "Price", 1, 0);
                }
                else
                {
                    return Wire.Fail(ErrorCode.Logical);
                }
            }
            if (player.SilverCoin < silverFee || player.GoldCoin < goldFee)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            foreach (CardState material in materials)
            {
                _RemoveCard(player, material.Id);
            }
            player.SilverCoin -= silverFee;
            player.GoldCoin -= goldFee;
            card.InfoID = next;
            if (!player.CardRecords.Contains(next))
            {
                player.CardRecords.Add(next);
            }
            List<ReikiState> reikis = new List<ReikiState>();
            _OpenReikis(player, card, reikis);
            JsonObject reply = Wire.Ok();
            reply["targetCard"] = _CardJson(card);
            reply["silverFee"] = silverFee;
            reply["goldFee"] = goldFee;
            reply["reikies"] = _ReikisJson(reikis);
            return reply;
        }

        /// <summary>
        /// The exp and silver fee of Card.CalculateFeedExp and Card.CalculateFeedFee; a gold feed
        /// costs FeedCard.GoldCoin.GoldFee instead of silver and is at least a "Good" feed.
        /// </summary>
        private JsonNode _FeedCard(Request request, Account account)
        {
            Player player = account.Player;
            CardState card;
            if (!player.Cards.TryGetValue(request.Str("cardID", string.Empty), out card))
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            List<CardState> materials = _OwnedCards(player, request.StrList("matIDs"), card.Id);
            if (materials == null || materials.Count == 0 || materials.Count > 6)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            bool gold = request.Str("type", "SilverCoin") == "GoldCoin";
            bool general = m_Data.CardInt(card.InfoID, "Type", 3) == TableValues.CardTypeGeneral;
            int camp = m_Data.CardInt(card.InfoID, "Camp", 4);
            int exp = 0;
            foreach (CardState material in materials)
            {
                int feed = general ? m_Data.CardInt(material.InfoID, "FedGeneralExp", 33) : m_Data.CardInt(material.InfoID, "FedEquipmentExp", 34);
                double value = (double)feed * material.Level * (m_Data.CardInt(material.InfoID, "Camp", 4) == camp ? 1.5 : 1.0);
                exp += Convert.ToInt32(value);
            }
            exp = Convert.ToInt32(exp * _CardBonus(TableValues.ActivityCardExp));
            int rank = m_Data.CardInt(card.InfoID, "Rank", 7);
            int quality = m_Data.CardInt(card.InfoID, "Quality", 9);
            int baseFee = (int)Math.Pow(rank + 0.5f, 1.0f + 0.05f * quality) * 25;
            int silverFee = gold ? 0 : Convert.ToInt32(baseFee * card.Level * materials.Count * _CardBonus(TableValues.ActivityCardFeedFee));
            int goldFee = gold ? _GoldFeedFee() : 0;
            if (player.SilverCoin < silverFee || player.GoldCoin < goldFee)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            float ratio = _FeedRatio(gold);
            foreach (CardState material in materials)
            {
                _RemoveCard(player, material.Id);
            }
            player.SilverCoin -= silverFee;
            player.GoldCoin -= goldFee;
            _AddCardExp(card, (int)(exp * ratio));
            _OpenReikis(player, card, new List<ReikiState>());
            JsonObject reply = Wire.Ok();
            reply["silverFee"] = silverFee;
            reply["goldFee"] = goldFee;
            reply["expRatio"] = ratio;
            reply["targetCard"] = _CardJson(card);
            return reply;
        }

        /// <summary>
        /// GameSetting "FeedingExpBonusChance": {"Good": [chance %, ratio %], "Excellent": [...]}; the
        /// client's GameSettings.GetFeedCardRatio reads the ratios from the second places, so the
        /// reply's ratio is 1 or one of those.
        /// </summary>
        private float _FeedRatio(bool gold)
        {
            JsonObject setting = m_Data.Setting("FeedingExpBonusChance") as JsonObject;
            JsonArray good = setting != null ? setting["Good"] as JsonArray : null;
            JsonArray excellent = setting != null ? setting["Excellent"] as JsonArray : null;
            float goodRatio = good != null && good.Count > 1 ? Wire.ToInt(good[1], 150) / 100f : 1.5f;
            float excellentRatio = excellent != null && excellent.Count > 1 ? Wire.ToInt(excellent[1], 200) / 100f : 2.0f;
            int roll = m_Random.Next(100);
            if (excellent != null && excellent.Count > 1 && roll < Wire.ToInt(excellent[0], 0))
            {
                return excellentRatio;
            }
            roll = m_Random.Next(100);
            if (gold || (good != null && good.Count > 1 && roll < Wire.ToInt(good[0], 0)))
            {
                return goodRatio;
            }
            return 1f;
        }

        private JsonNode _UpdateValuableCards(Request request, Account account)
        {
            List<string> ids = request.StrList("cardids");
            JsonArray values = request.Params["values"] as JsonArray;
            JsonArray replyValues = new JsonArray();
            for (int i = 0; i < ids.Count; i++)
            {
                CardState card;
                bool value = values != null && i < values.Count && Wire.ToBool(values[i], false);
                if (account.Player.Cards.TryGetValue(ids[i], out card))
                {
                    card.Valuable = value;
                }
                replyValues.Add(value);
            }
            JsonObject reply = Wire.Ok();
            reply["cardids"] = Wire.StrArray(ids);
            reply["values"] = replyValues;
            return reply;
        }

        private JsonNode _LockCards(Request request, Account account)
        {
            _UpdateValuableCards(request, account);
            return Wire.Ok();
        }

        private JsonNode _GetCardRecords(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["idlist"] = Wire.IntArray(account.Player.CardRecords);
            return reply;
        }

        private JsonNode _UpdateNewCards(Request request, Account account)
        {
            foreach (string id in request.StrList("cardids"))
            {
                CardState card;
                if (account.Player.Cards.TryGetValue(id, out card))
                {
                    card.NewGot = false;
                }
            }
            return Wire.Ok();
        }

        /// <summary>
        /// CardSurpass (card id, max times, silver cost, SurpassGroup ids): the material is a card
        /// of the same info id or of one of the groups.
        /// </summary>
        private JsonNode _SurpassCard(Request request, Account account)
        {
            Player player = account.Player;
            CardState card;
            CardState material;
            if (!player.Cards.TryGetValue(request.Str("cardID", string.Empty), out card)
                || !player.Cards.TryGetValue(request.Str("matID", string.Empty), out material) || card == material)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            string[] row = m_Data.CardSurpass.Row(card.InfoID);
            if (row == null && m_Data.CardSurpass.Rows.Count > 0)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            int maxTimes = row != null ? Table.Cell(row, 1, 0) : int.MaxValue;
            int cost = row != null ? Table.Cell(row, 2, 0) : 0;
            bool fits = material.InfoID == card.InfoID;
            for (int i = 3; row != null && i < row.Length && !fits; i++)
            {
                int group = Table.Cell(row, i, 0);
                foreach (string[] member in m_Data.SurpassGroup.Rows)
                {
                    if (group != 0 && Table.Cell(member, 0, 0) == group && Table.Cell(member, 1, 0) == material.InfoID)
                    {
                        fits = true;
                    }
                }
            }
            if (!fits || card.SurpassTimes >= maxTimes || player.SilverCoin < cost)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            _RemoveCard(player, material.Id);
            player.SilverCoin -= cost;
            card.SurpassTimes++;
            JsonObject reply = Wire.Ok();
            reply["silverFee"] = cost;
            reply["materialID"] = material.Id;
            reply["targetCard"] = _CardJson(card);
            return reply;
        }

        // Reikis

        private JsonNode _GetCardReiki(Request request, Account account)
        {
            return _ReikisJson(new List<ReikiState>(account.Player.Reikis.Values));
        }

        private ReikiState _FindReiki(Request request, Account account)
        {
            ReikiState reiki;
            string key = request.Str("cardID", string.Empty) + "#" + request.Int("index", -1);
            return account.Player.Reikis.TryGetValue(key, out reiki) ? reiki : null;
        }

        /// <summary>
        /// Raises the reiki "level" times, up to the last level ReikiUpgrade has of its skill; each
        /// level costs its ReikiCharge row (silver, spirit).
        /// </summary>
        private JsonNode _UpgradeReiki(Request request, Account account)
        {
            Player player = account.Player;
            ReikiState reiki = _FindReiki(request, account);
            int times = request.Int("level", 1);
            if (reiki == null || times <= 0)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            int silver = 0;
            int spirit = 0;
            for (int i = 0; i < times; i++)
            {
                string[] row = m_Data.ReikiCharge.Row(reiki.Level + i);
                if ((row == null && m_Data.ReikiCharge.Rows.Count > 0) || !m_Data.HasReikiLevel(reiki.SkillID, reiki.Level + i + 1))
                {
                    return Wire.Fail(ErrorCode.Logical);
                }
                silver += m_Data.ReikiCharge.Int(row, "Silver", 1, 0);
                spirit += m_Data.ReikiCharge.Int(row, "Spirit", 2, 0);
            }
            if (player.SilverCoin < silver || player.SpiritPower < spirit)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            player.SilverCoin -= silver;
            player.SpiritPower -= spirit;
            reiki.Level += times;
            JsonObject reply = Wire.Ok();
            reply["sliverCharge"] = silver;
            reply["spiritCharge"] = spirit;
            reply["player"] = _PlayerJson(account);
            reply["reiki"] = _ReikiJson(reiki);
            return reply;
        }

        /// <summary>
        /// Rolls another reiki skill for the slot for GameSetting "ReikiLootCost" gold; the player
        /// keeps the old one or takes the rolled one with card/reikiChoose.
        /// </summary>
        private JsonNode _LootReiki(Request request, Account account)
        {
            Player player = account.Player;
            ReikiState reiki = _FindReiki(request, account);
            int cost = m_Data.SettingInt("ReikiLootCost", null, 0);
            List<int> skills = m_Data.ReikiSkillIDs();
            if (reiki == null || skills.Count == 0 || player.GoldCoin < cost)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            if (skills.Count > 1)
            {
                skills.Remove(reiki.SkillID);
            }
            ReikiState rolled = new ReikiState();
            rolled.CardID = reiki.CardID;
            rolled.Index = reiki.Index;
            rolled.Level = reiki.Level;
            rolled.SkillID = skills[_RandomIndex(skills.Count)];
            player.LootedReikis[reiki.CardID + "#" + reiki.Index] = rolled;
            player.GoldCoin -= cost;
            player.ReikiLootTime = Wire.Now();
            JsonObject reply = Wire.Ok();
            reply["goldCost"] = cost;
            reply["reikiLootTime"] = player.ReikiLootTime;
            reply["reiki"] = _ReikiJson(rolled);
            return reply;
        }

        private JsonNode _ChooseReiki(Request request, Account account)
        {
            Player player = account.Player;
            ReikiState reiki = _FindReiki(request, account);
            if (reiki == null)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            string key = reiki.CardID + "#" + reiki.Index;
            ReikiState rolled;
            // "new" is the client's chooseNew (MessageHandler.ReikiChoose): true takes the rolled
            // reiki (the choice box's OK button), false keeps the slot's own.
            if (request.Bool("new", false) && player.LootedReikis.TryGetValue(key, out rolled))
            {
                reiki.SkillID = rolled.SkillID;
            }
            player.LootedReikis.Remove(key);
            JsonObject reply = Wire.Ok();
            reply["reiki"] = _ReikiJson(reiki);
            return reply;
        }
    }
}
