// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// Store, gacha and events (shared/protocol.md §2.2 Store / payment, Activity / promo / bulletin):
// products bought with gold (capacity, stamina, vitality, revive, silver) and gacha work from the
// player's coins and GameSetting's prices. Purchases of gold through a store receipt (App Store,
// Google Play, TStore, CHT, TWM, UC, Baidu, the payment gateway) are answered unpaid: no receipt is
// verified and no gold is granted. Activities are the rows of the Activity table, prepaid events
// those of the PrepaidEvent table; there are no store events: their list is empty. The cup of
// coffee is one a day. The promo codes are the rows of PromoCodes.txt beside the server and the codes it
// issued. Bulletins and the online event are in Bulletins.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// Gold products of store/itemlist: number of gold coins, price.
        /// </summary>
        private static readonly int[,] s_GoldProducts = { { 60, 30 }, { 300, 150 }, { 980, 450 } };
        /// <summary>
        /// Silver products of store/itemListPurchaseMoney: number of silver coins, price in gold.
        /// </summary>
        private static readonly int[,] s_SilverProducts = { { 10000, 10 }, { 60000, 50 }, { 130000, 100 } };
        /// <summary>
        /// Gold a promotion reward (promo/getPromoReward, promo/redeemReward) mails.
        /// </summary>
        private const int c_PromoRewardGold = 10;
        /// <summary>
        /// Price of one draw when GameSetting's GachaSetting has no entry for the gacha.
        /// </summary>
        private const int c_GachaPrice = 30;
        private const int c_FriendshipGachaPrice = 200;
        private static readonly string[] s_PromoActivities = { "facebooklike", "appraiseScore" };
        private readonly Table m_PromoCodes = Table.Load(AppContext.BaseDirectory, "PromoCodes");

        private void _RegisterStore()
        {
            _Route("store/itemlist", Need.Player, _GoldProductList);
            _Route("store/verify", Need.Player, _VerifyReceipt);
            _Route("store/verifyFeedback", Need.Player, _VerifyFeedback);
            _Route("store/purchaseProduct", Need.Player, _PurchaseProduct);
            _Route("store/itemListPurchaseMoney", Need.Player, _SilverProductList);
            _Route("store/purchaseMoney", Need.Player, _PurchaseSilver);
            _Route("store/getEvents", Need.Player, _EmptyList);
            _Route("store/gatewayFlush", Need.Player, _GatewayFlush);
            _Route("store/gatewayOrderPage", Need.Player, _GatewayOrderPage);
            _Route("store/gatPrepaidEvent", Need.Player, _GetPrepaidEvents);
            _Route("store/getPrepaidRecord", Need.Player, _GetPrepaidRecords);
            _Route("store/getPrepaidGift", Need.Player, _NoSuchEvent);
            _Route("card/getGacha", Need.Player, _BuyGacha);
            _Route("card/newbieGachaRecord", Need.Player, _NewbieGachaRecord);
            _Route("activity/getEvents", Need.Player, _GetActivityEvents);
            _Route("activity/getActivityPurchases", Need.Player, _GetActivityPurchases);
            _Route("activity/purchaseActivity", Need.Player, _PurchaseActivity);
            _Route("activity/event_acupofcoffee", Need.Player, _CoffeeEvent);
            _Route("activity/receive_acupofcoffee", Need.Player, _ReceiveCoffee);
            _Route("promo/getActivityReward", Need.Player, _GetActivityReward);
            _Route("promo/getOnlineEvent", Need.Player, _GetOnlineEvent);
            _Route("promo/getOnlineReward", Need.Player, _GetOnlineReward);
            _Route("promo/getPromoteCode", Need.Player, _GetPromoCode);
            _Route("promo/redeemReward", Need.Player, _RedeemPromoCode);
            _Route("promo/getPromoReward", Need.Player, _GetPromoReward);
            _Route("bulletin/getBulletins", Need.Player, _GetBulletins);
            _Route("player/getOnlineGift", Need.Player, _GetOnlineGift);
        }

        private JsonNode _EmptyList(Request request, Account account)
        {
            return new JsonArray();
        }

        private JsonNode _NoSuchEvent(Request request, Account account)
        {
            return Wire.Fail(ErrorCode.Logical);
        }

        // Store

        private JsonNode _GoldProductList(Request request, Account account)
        {
            JsonArray list = new JsonArray();
            for (int kind = PaymentKind.First; kind <= PaymentKind.Last; kind++)
            {
                for (int i = 0; i < s_GoldProducts.GetLength(0); i++)
                {
                    JsonObject product = new JsonObject();
                    product["ProductID"] = "gold_" + s_GoldProducts[i, 0];
                    product["number"] = s_GoldProducts[i, 0];
                    product["price"] = s_GoldProducts[i, 1];
                    product["type"] = kind;
                    product["icon"] = string.Empty;
                    list.Add(product);
                }
            }
            JsonObject reply = Wire.Ok();
            reply["list"] = list;
            return reply;
        }

        /// <summary>
        /// A store receipt is not verified: unpaid ("success" false, nothing granted).
        /// </summary>
        private JsonNode _VerifyReceipt(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["success"] = false;
            reply["number"] = 0;
            reply["productID"] = string.Empty;
            reply["basicNum"] = 0;
            return reply;
        }

        /// <summary>
        /// A UC or Baidu order is not verified: status Wait (not paid), nothing granted.
        /// </summary>
        private JsonNode _VerifyFeedback(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["status"] = VerifyFeedbackResult.Wait;
            reply["number"] = 0;
            reply["goldcoins"] = 0;
            reply["productID"] = string.Empty;
            reply["basicNum"] = 0;
            reply["payWayId"] = -1;
            return reply;
        }

        /// <summary>
        /// The payment gateway is not served: nothing paid, the gold balance as it is.
        /// </summary>
        private JsonNode _GatewayFlush(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["result"] = false;
            reply["totalCoin"] = account.Player.GoldCoin;
            return reply;
        }

        private JsonNode _GatewayOrderPage(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["result"] = false;
            reply["url"] = string.Empty;
            return reply;
        }

        /// <summary>
        /// Buys a product with gold at its GameSetting price. The same type and timestamp again is
        /// answered Duplicated without a second charge.
        /// </summary>
        private JsonNode _PurchaseProduct(Request request, Account account)
        {
            Player player = account.Player;
            int type = request.Int("type", ProductType.None);
            long timestamp = request.Long("timestamp", 0);
            long last;
            int result = timestamp != 0 && player.ProductTimestamps.TryGetValue(type, out last) && last == timestamp
                ? PurchaseProductResult.Duplicated : PurchaseProductResult.OK;
            int price = 0;
            long param1 = 0;
            long param2 = 0;
            _SettleStamina(player);
            _SettleVitality(player);
            switch (type)
            {
                case ProductType.ExtendCardCapacity:
                    price = m_Data.SettingInt("CardCapacityPrice", null, 10);
                    int cards = m_Data.PlayerLevelInt(player.Level, "CardCapacity", 50)
                        + m_Data.SettingInt("CardCapacityExtension", null, 5) * (player.CardCapacityExtension + 1);
                    if (result == PurchaseProductResult.OK && cards > m_Data.SettingInt("MaxCardCapacity", null, 200))
                    {
                        result = PurchaseProductResult.MaxCapacity;
                    }
                    result = _Pay(player, price, result);
                    if (result == PurchaseProductResult.OK)
                    {
                        player.CardCapacityExtension++;
                    }
                    param1 = player.CardCapacityExtension;
                    break;
                case ProductType.ExtendFriendNum:
                    price = m_Data.SettingInt("FriendCapacityPrice", null, 10);
                    int friends = m_Data.PlayerLevelInt(player.Level, "FriendNum", 10)
                        + m_Data.SettingInt("FriendCapacityExtension", null, 5) * (player.FriendNumExtension + 1);
                    if (result == PurchaseProductResult.OK && friends > m_Data.SettingInt("MaxFriendCapacity", null, 50))
                    {
                        result = PurchaseProductResult.MaxCapacity;
                    }
                    result = _Pay(player, price, result);
                    if (result == PurchaseProductResult.OK)
                    {
                        player.FriendNumExtension++;
                    }
                    param1 = player.FriendNumExtension;
                    break;
                case ProductType.RecoverStamina:
                    price = m_Data.SettingInt("StaminaRecoveryPrice", null, 10);
                    // As StoreSimplePage offers it: the level's maximum (at least the lower bound), up to StaminaMax.
                    int stamina = Math.Max(_MaxStamina(player.Level), m_Data.SettingInt("StaminaRecoveryLowerBound", null, 0));
                    if (result == PurchaseProductResult.OK && player.Stamina + stamina > m_Data.SettingInt("StaminaMax", null, int.MaxValue))
                    {
                        result = PurchaseProductResult.MaxCapacity;
                    }
                    result = _Pay(player, price, result);
                    if (result == PurchaseProductResult.OK)
                    {
                        player.Stamina += stamina;
                        player.StaminaTime = Wire.Now();
                    }
                    param1 = player.StaminaTime;
                    param2 = player.Stamina;
                    break;
                case ProductType.Revive:
                    price = m_Data.SettingInt("ReviveFee", null, 10);
                    result = _Pay(player, price, result);
                    break;
                case ProductType.RecoverAllVitality:
                    price = m_Data.SettingInt("VitalityRecoveryPrice", null, 10);
                    if (result == PurchaseProductResult.OK && player.Vitality >= _MaxVitality(player.Level))
                    {
                        result = PurchaseProductResult.MaxCapacity;
                    }
                    result = _Pay(player, price, result);
                    if (result == PurchaseProductResult.OK)
                    {
                        player.Vitality = Math.Max(player.Vitality, _MaxVitality(player.Level));
                        player.VitalityTime = Wire.Now();
                    }
                    break;
                default:
                    result = PurchaseProductResult.Error;
                    break;
            }
            if (result == PurchaseProductResult.OK)
            {
                player.ProductTimestamps[type] = timestamp;
            }
            JsonObject reply = Wire.Ok();
            reply["result"] = result;
            reply["type"] = type;
            reply["price"] = price;
            reply["param1"] = param1;
            reply["param2"] = param2;
            reply["coin"] = player.GoldCoin;
            return reply;
        }

        /// <summary>
        /// Takes the price in gold when result is still OK: NotEnoughtCoin when the player has not
        /// enough.
        /// </summary>
        private static int _Pay(Player player, int price, int result)
        {
            if (result != PurchaseProductResult.OK)
            {
                return result;
            }
            return _Pay(player, price) ? PurchaseProductResult.OK : PurchaseProductResult.NotEnoughtCoin;
        }

        /// <summary>
        /// Takes the price in gold; false when the player has not enough.
        /// </summary>
        private static bool _Pay(Player player, int price)
        {
            if (player.GoldCoin < price)
            {
                return false;
            }
            player.GoldCoin -= price;
            return true;
        }

        private JsonNode _SilverProductList(Request request, Account account)
        {
            JsonArray list = new JsonArray();
            for (int i = 0; i < s_SilverProducts.GetLength(0); i++)
            {
                JsonObject product = new JsonObject();
                product["ProductID"] = "silver_" + s_SilverProducts[i, 0];
                product["number"] = s_SilverProducts[i, 0];
                product["price"] = s_SilverProducts[i, 1];
                product["icon"] = string.Empty;
                list.Add(product);
            }
            JsonObject reply = Wire.Ok();
            reply["list"] = list;
            return reply;
        }

        /// <summary>
        /// Buys silver coins with gold.
        /// </summary>
        private JsonNode _PurchaseSilver(Request request, Account account)
        {
            Player player = account.Player;
            string id = request.Str("productId", string.Empty);
            JsonObject reply = Wire.Ok();
            reply["result"] = PurchaseMoneyResult.Error;
            reply["productId"] = id;
            reply["type"] = 0;
            reply["number"] = 0;
            reply["price"] = 0;
            for (int i = 0; i < s_SilverProducts.GetLength(0); i++)
            {
                if (id != "silver_" + s_SilverProducts[i, 0])
                {
                    continue;
                }
                int number = s_SilverProducts[i, 0];
                int price = s_SilverProducts[i, 1];
                if (!_Pay(player, price))
                {
                    reply["result"] = PurchaseMoneyResult.NotEnoughtCoin;
                    break;
                }
                player.SilverCoin += number;
                reply["result"] = PurchaseMoneyResult.OK;
                reply["number"] = number;
                reply["price"] = price;
                break;
            }
            return reply;
        }

        // Prepaid gifts (PrepaidEvent table: ID, StartTime, EndTime, Threshold1-6; PrepaidReward
        // table: EventID, Threshold 1-6, AttachmentType, AttachmentID, AttachmentAmount, Title)

        /// <summary>
        /// The prepaid events of the table with the gifts of each threshold.
        /// </summary>
        private JsonNode _GetPrepaidEvents(Request request, Account account)
        {
            JsonArray list = new JsonArray();
            foreach (string[] row in m_Data.PrepaidEvent.Rows)
            {
                JsonObject ev = _PrepaidEventJson(row, "threshold", 3);
                ev["start_time"] = Wire.Iso(_ActivityTime(row, 1, DateTimeOffset.MinValue));
                ev["end_time"] = Wire.Iso(_ActivityTime(row, 2, DateTimeOffset.MaxValue));
                JsonArray rewards = new JsonArray();
                foreach (string[] gift in m_Data.PrepaidReward.Rows)
                {
                    if (gift[0] != row[0])
                    {
                        continue;
                    }
                    JsonObject reward = new JsonObject();
                    reward["BelongThresholdIndex"] = Table.Cell(gift, 1, 0);
                    reward["SenderID"] = -1;
                    reward["ReceiverID"] = account.Id;
                    reward["Title"] = gift.Length > 5 ? gift[5] : string.Empty;
                    reward["Context"] = string.Empty;
                    reward["AttachmentType"] = Table.Cell(gift, 2, AttachmentKind.None);
                    reward["AttachmentID"] = Table.Cell(gift, 3, 0);
                    reward["AttachmentAmount"] = Table.Cell(gift, 4, 0);
                    rewards.Add(reward);
                }
                ev["rewards"] = rewards;
                list.Add(ev);
            }
            return list;
        }

        /// <summary>
        /// The player's gold prepaid in each event and the gifts taken: none, as no purchase of gold
        /// is ever paid here.
        /// </summary>
        private JsonNode _GetPrepaidRecords(Request request, Account account)
        {
            JsonArray list = new JsonArray();
            foreach (string[] row in m_Data.PrepaidEvent.Rows)
            {
                JsonObject record = _PrepaidEventJson(row, "giftRecord", -1);
                record["goldPrepaid"] = 0;
                list.Add(record);
            }
            return list;
        }

        /// <summary>
        /// The event's id and six numbers named name1 to name6: the row's cells from column on, or
        /// zeros when column is -1.
        /// </summary>
        private static JsonObject _PrepaidEventJson(string[] row, string name, int column)
        {
            JsonObject json = new JsonObject();
            json["eventID"] = row[0];
            for (int i = 1; i <= 6; i++)
            {
                json[name + i] = column < 0 ? 0 : Table.Cell(row, column + i - 1, 0);
            }
            return json;
        }

        // Gacha

        /// <summary>
        /// The GameSetting "GachaSetting" entry whose "Type" names the gacha, or null.
        /// </summary>
        private JsonObject _GachaSetting(int type)
        {
            JsonArray entries = m_Data.Setting("GachaSetting") as JsonArray;
            if (entries != null)
            {
                foreach (JsonNode node in entries)
                {
                    JsonObject entry = node as JsonObject;
                    if (entry != null && Wire.ToStr(entry["Type"], string.Empty) == GachaType.Names[type])
                    {
                        return entry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Draws "num" cards of the card table. The price is the entry's fee for that count (else
        /// its fee for one, times the count); it is paid in the currency the client takes it from:
        /// friendship, honor, or gold.
        /// </summary>
        private JsonNode _BuyGacha(Request request, Account account)
        {
            Player player = account.Player;
            int type = request.Int("gachatype", -1);
            int num = request.Int("num", 1);
            List<int> pool = _GachaPool(type);
            if (type < 0 || type >= GachaType.Names.Length || num <= 0 || pool.Count == 0 || (type == GachaType.Newbie && player.NewbieGacha))
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            JsonObject entry = _GachaSetting(type);
            JsonObject fees = entry != null ? entry["Fees"] as JsonObject : null;
            int price = type == GachaType.Friendship ? c_FriendshipGachaPrice * num : c_GachaPrice * num;
            if (fees != null && fees[num.ToString(CultureInfo.InvariantCulture)] != null)
            {
                price = Wire.ToInt(fees[num.ToString(CultureInfo.InvariantCulture)], price);
            }
            else if (fees != null && fees["1"] != null)
            {
                price = Wire.ToInt(fees["1"], 0) * num;
            }
            if (type == GachaType.Friendship)
            {
                if (player.FriendshipValue < price)
                {
                    return Wire.Fail(ErrorCode.Logical);
                }
                player.FriendshipValue -= price;
            }
            else if (type == GachaType.Honor)
            {
                if (player.HonorValue < price)
                {
                    return Wire.Fail(ErrorCode.Logical);
                }
                player.HonorValue -= price;
            }
            else
            {
                if (!_Pay(player, price))
                {
                    return Wire.Fail(ErrorCode.Logical);
                }
                if (type != GachaType.Normal && type != GachaType.Activity)
                {
                    player.NewbieGacha = true;
                }
            }
            List<CardState> cards = new List<CardState>();
            List<ReikiState> reikis = new List<ReikiState>();
            for (int i = 0; i < num; i++)
            {
                cards.Add(_NewCard(player, pool[_RandomIndex(pool.Count)], 1, reikis));
            }
            JsonObject reply = Wire.Ok();
            reply["charge"] = price;
            reply["cardlist"] = _CardsJson(cards);
            reply["reikies"] = _ReikisJson(reikis);
            return reply;
        }

        /// <summary>
        /// The cards a gacha draws from: generals for the general and newbie draws, equipment for the
        /// equipment draw, any card for the others.
        /// </summary>
        private List<int> _GachaPool(int type)
        {
            List<int> pool = m_Data.CardIDs();
            if (type != GachaType.General && type != GachaType.Newbie && type != GachaType.Equipment)
            {
                return pool;
            }
            bool general = type != GachaType.Equipment;
            List<int> kind = new List<int>();
            foreach (int id in pool)
            {
                if ((m_Data.CardInt(id, "Type", 3) == TableValues.CardTypeGeneral) == general)
                {
                    kind.Add(id);
                }
            }
            return kind;
        }

        private JsonNode _NewbieGachaRecord(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["record"] = account.Player.NewbieGacha;
            return reply;
        }

        // Events and promotions

        // Activities (Activity table: ID, Type, StartTime, EndTime, CycleDay, DayStart, DayEnd, then
        // five parameters: the level group, the factor in hundredths or the limit, the silver cost,
        // the unlock seconds, the store kind)

        private static DateTimeOffset _ActivityTime(string[] row, int column, DateTimeOffset def)
        {
            DateTimeOffset time;
            if (column < row.Length && DateTimeOffset.TryParse(row[column], CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return time;
            }
            return def;
        }

        private static TimeSpan _ActivityHour(string[] row, int column)
        {
            TimeSpan time;
            if (column < row.Length && TimeSpan.TryParse(row[column], CultureInfo.InvariantCulture, out time))
            {
                return time;
            }
            return TimeSpan.Zero;
        }

        /// <summary>
        /// Between its start and end time.
        /// </summary>
        private static bool _ActivityRunning(string[] row, DateTimeOffset now)
        {
            return _ActivityTime(row, 2, DateTimeOffset.MinValue) <= now && now < _ActivityTime(row, 3, DateTimeOffset.MaxValue);
        }

        /// <summary>
        /// Open now, as Game.Activity.IsAvailable judges it: running, on a day of its weekly cycle
        /// (any day without one), in its daily hours, in the time zone of its start time.
        /// </summary>
        private static bool _ActivityOpen(string[] row, DateTimeOffset now)
        {
            if (!_ActivityRunning(row, now))
            {
                return false;
            }
            DateTimeOffset local = now.ToOffset(_ActivityTime(row, 2, DateTimeOffset.MinValue).Offset);
            string cycle = row.Length > 4 ? row[4] : string.Empty;
            int day = (int)local.DayOfWeek;
            if (cycle.IndexOf('1') >= 0 && (day >= cycle.Length || cycle[day] != '1'))
            {
                return false;
            }
            TimeSpan dayEnd = _ActivityHour(row, 6);
            if (dayEnd <= TimeSpan.Zero)
            {
                dayEnd = TimeSpan.FromDays(1);
            }
            return local.TimeOfDay >= _ActivityHour(row, 5) && local.TimeOfDay < dayEnd;
        }

        /// <summary>
        /// An activity of the type open now for the level group, or null.
        /// </summary>
        private string[] _OpenActivity(int type, int levelGroupID)
        {
            foreach (string[] row in m_Data.Activity.Rows)
            {
                if (Table.Cell(row, 1, 0) == type && Table.Cell(row, 7, 0) == levelGroupID && _ActivityOpen(row, Wire.UtcNow()))
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// The Activity table as text, the running activities and their end times.
        /// </summary>
        private JsonNode _GetActivityEvents(Request request, Account account)
        {
            JsonArray ids = new JsonArray();
            JsonArray times = new JsonArray();
            foreach (string[] row in m_Data.Activity.Rows)
            {
                if (_ActivityRunning(row, Wire.UtcNow()))
                {
                    ids.Add(Table.Cell(row, 0, 0));
                    times.Add(_ActivityTime(row, 3, DateTimeOffset.MaxValue).ToUnixTimeSeconds());
                }
            }
            JsonObject reply = Wire.Ok();
            reply["table"] = m_Data.ActivityText;
            reply["activityIDs"] = ids;
            reply["times"] = times;
            return reply;
        }

        private static JsonObject _ActivityPurchaseJson(int id, long[] purchase)
        {
            JsonObject json = new JsonObject();
            json["activity_id"] = id;
            json["purchase_time"] = purchase[0];
            json["end_time"] = purchase[1];
            json["purchase_count"] = purchase[2];
            return json;
        }

        private JsonNode _GetActivityPurchases(Request request, Account account)
        {
            JsonArray list = new JsonArray();
            foreach (KeyValuePair<int, long[]> purchase in account.Player.ActivityPurchases)
            {
                list.Add(_ActivityPurchaseJson(purchase.Key, purchase.Value));
            }
            return list;
        }

        /// <summary>
        /// Buys an open purchase activity for its silver cost (parameter 3); it opens the level
        /// group for its unlock seconds (parameter 4, else until the activity ends), up to its
        /// limit (parameter 2; counted per day for a weekly cycle).
        /// </summary>
        private JsonNode _PurchaseActivity(Request request, Account account)
        {
            Player player = account.Player;
            int id = request.Int("activity_id", 0);
            string[] row = m_Data.Activity.Row(id);
            if (row == null || Table.Cell(row, 1, 0) != TableValues.ActivityPurchase || !_ActivityOpen(row, Wire.UtcNow()))
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            long now = Wire.Now();
            long[] purchase;
            if (!player.ActivityPurchases.TryGetValue(id, out purchase))
            {
                purchase = new long[3];
                player.ActivityPurchases.Add(id, purchase);
            }
            bool cycle = row.Length > 4 && row[4].IndexOf('1') >= 0;
            if (cycle && Wire.Day(purchase[0]) != Wire.Day(now))
            {
                purchase[2] = 0;
            }
            int limit = Table.Cell(row, 8, 0);
            int cost = Table.Cell(row, 9, 0);
            if ((limit > 0 && purchase[2] >= limit) || player.SilverCoin < cost)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            int seconds = Table.Cell(row, 10, 0);
            player.SilverCoin -= cost;
            purchase[0] = now;
            purchase[1] = seconds > 0 ? now + seconds : _ActivityTime(row, 3, DateTimeOffset.MaxValue).ToUnixTimeSeconds();
            purchase[2]++;
            JsonObject reply = Wire.Ok();
            reply["purchase"] = _ActivityPurchaseJson(id, purchase);
            reply["cost"] = cost;
            return reply;
        }

        /// <summary>
        /// The cup of coffee is open while the player has not taken the day's cup.
        /// </summary>
        private JsonNode _CoffeeEvent(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["eventEnable"] = account.Player.CoffeeDay != Wire.Day(Wire.Now());
            return reply;
        }

        /// <summary>
        /// Takes the day's cup once: the reply names the page of its coupon (the player and the
        /// day); a second cup the same day is refused.
        /// </summary>
        private JsonNode _ReceiveCoffee(Request request, Account account)
        {
            long today = Wire.Day(Wire.Now());
            if (account.Player.CoffeeDay == today)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            account.Player.CoffeeDay = today;
            JsonObject reply = Wire.Ok();
            reply["resultURl"] = Url + "coffee/" + account.Id.ToString(CultureInfo.InvariantCulture) + "-" + today.ToString(CultureInfo.InvariantCulture);
            return reply;
        }

        private JsonNode _GetActivityReward(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["maillist"] = new JsonArray();
            return reply;
        }

        private static void _CountOnlineDay(Player player)
        {
            long today = Wire.Day(Wire.Now());
            if (player.LastOnlineDay != today)
            {
                player.LastOnlineDay = today;
                player.OnlineDays++;
            }
        }

        /// <summary>
        /// The player's code for the activity, which another player can redeem.
        /// </summary>
        private JsonNode _GetPromoCode(Request request, Account account)
        {
            string code = request.Str("activity", string.Empty) + "-" + account.Id;
            if (!account.Player.PromoCodes.Contains(code))
            {
                account.Player.PromoCodes.Add(code);
            }
            JsonObject reply = Wire.Ok();
            reply["promocode"] = code;
            return reply;
        }

        /// <summary>
        /// A code of PromoCodes.txt (code, reward kind, id, amount, end time) mails its reward once a
        /// player until its end on the server's clock; a code the server issued (promo/getPromoteCode)
        /// mails the redeeming player a reward once.
        /// </summary>
        private JsonNode _RedeemPromoCode(Request request, Account account)
        {
            string code = request.Str("promotecode", string.Empty);
            string[] listed = null;
            foreach (string[] row in m_PromoCodes.Rows)
            {
                if (row[0] == code)
                {
                    listed = row;
                }
            }
            bool issued = listed != null;
            foreach (Account other in m_Accounts.Values)
            {
                if (other.Player != null && other.Player.PromoCodes.Contains(code))
                {
                    issued = true;
                }
            }
            int result = PromoCodeRedeemResult.OK;
            if (!issued)
            {
                result = PromoCodeRedeemResult.Unknown;
            }
            else if (listed != null && Wire.Now() >= _BulletinTime(listed, 4))
            {
                result = PromoCodeRedeemResult.Expired;
            }
            else if (account.Player.RedeemedCodes.Contains(code))
            {
                result = PromoCodeRedeemResult.Redeemed;
            }
            else
            {
                account.Player.RedeemedCodes.Add(code);
                _AddSystemMail(account.Player, "Promotion", Table.Cell(listed, 1, AttachmentKind.GoldCoin), Table.Cell(listed, 2, 0), Table.Cell(listed, 3, c_PromoRewardGold));
            }
            JsonObject reply = Wire.Ok();
            reply["result"] = result;
            return reply;
        }

        /// <summary>
        /// The reward of a promotion ("facebooklike", "appraiseScore"), mailed once.
        /// </summary>
        private JsonNode _GetPromoReward(Request request, Account account)
        {
            string activity = request.Str("activityID", string.Empty);
            int result = PromoRewardResult.NoActivity;
            if (Array.IndexOf(s_PromoActivities, activity) >= 0)
            {
                if (account.Player.PromoRewards.Contains(activity))
                {
                    result = PromoRewardResult.Already;
                }
                else
                {
                    account.Player.PromoRewards.Add(activity);
                    _AddSystemMail(account.Player, "Promotion", AttachmentKind.GoldCoin, 0, c_PromoRewardGold);
                    result = PromoRewardResult.Succeed;
                }
            }
            JsonObject reply = Wire.Ok();
            reply["result"] = result;
            return reply;
        }

        /// <summary>
        /// The daily gifts: the OnlineGift table (day, attachment kind, id, amount). The first request
        /// of a server day moves to the next gift and mails it; a second one that day gets none.
        /// </summary>
        private JsonNode _GetOnlineGift(Request request, Account account)
        {
            Player player = account.Player;
            List<int[]> gifts = new List<int[]>();
            foreach (string[] row in m_Data.OnlineGift.Rows)
            {
                gifts.Add(new int[] { Table.Cell(row, 0, 0), Table.Cell(row, 1, 0), Table.Cell(row, 2, 0), Table.Cell(row, 3, 0) });
            }
            bool newGot = gifts.Count > 0 && (player.OnlineGiftTime == 0 || Wire.Day(player.OnlineGiftTime) < Wire.Day(Wire.Now()));
            if (newGot)
            {
                player.OnlineGiftStep = (player.OnlineGiftStep + 1) % gifts.Count;
                player.OnlineGiftTime = Wire.Now();
                int[] gift = gifts[player.OnlineGiftStep];
                _AddSystemMail(player, "Daily gift", gift[1], gift[2], gift[3]);
            }
            JsonArray rewards = new JsonArray();
            foreach (int[] gift in gifts)
            {
                JsonArray row = new JsonArray();
                foreach (int cell in gift)
                {
                    row.Add(cell.ToString(CultureInfo.InvariantCulture));
                }
                rewards.Add(row);
            }
            DateTimeOffset start = Wire.Today().AddDays(-player.OnlineGiftStep);
            JsonObject reply = Wire.Ok();
            reply["rewards"] = rewards;
            reply["newGot"] = newGot;
            reply["index"] = player.OnlineGiftStep;
            reply["timestamp"] = player.OnlineGiftTime;
            reply["period"] = start.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) + " - "
                + start.AddDays(gifts.Count - 1).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            return reply;
        }
    }
}
