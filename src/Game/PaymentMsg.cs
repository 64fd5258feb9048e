/*
 * Holds message classes for the store, prepaid, activity and clock routes, each tied to its route
 * string through the WebMsg base constructor. Most override Serialize: in write mode it sends
 * request fields, and otherwise it reads the response into public fields. The event lists and the
 * clock message instead return true from UseJsonValue and parse a CJsonValue in Read. VerifyIAPMsg
 * and VerifyFeedbackMsg each have one Setup method per store. Each Setup method sets the store
 * name and packs that store's receipt fields into m_Data as Base64 of UTF-8 JSON; without one,
 * m_Data stays empty.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Game
{
	/// <summary>
	/// Reads the product catalogue and groups it by payment route; the request carries no fields.
	/// </summary>
	public class AppStoreProductsMsg : WebMsg
	{
		public AppStoreProductsMsg() : base("store/itemlist") {}
        /// <summary>
        /// Rebuilt on every read and keyed by each product's "type" value cast to PaymentKind.
        /// </summary>
        public Dictionary<PaymentKind, List<AppStore.Product>> m_mapProductList;
		
		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if(serializer.WriteMode)
			{	
			}
			else
			{
                var jsonArray = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("list", ref jsonArray);
                m_mapProductList = new Dictionary<PaymentKind, List<AppStore.Product>>();
                // Every kind from AppStore up to the value below 9 gets an empty list first, so
                // callers can index those kinds without a missing-key check even when no product
                // uses them.
                for (PaymentKind key = PaymentKind.AppStore; (int)key < 9; ++key)
                {
                    m_mapProductList.Add(key, new List<AppStore.Product>());
                }
				
                // One reader serves every item; only its JasonData is reassigned each pass.
                var reader = new GLib.GUtJsSerializeRead();
				foreach(var item in jsonArray.list)
				{
                    string id = string.Empty;
                    string icon = string.Empty;
                    int num = 0;
                    int price = 0;
                    int payRouteKey = -1;
                    reader.JasonData = item;
                    // The && chain stops at the first key the reader fails on. A product missing
                    // any of the five fields is therefore dropped with only a warning, and the
                    // logged id is empty when "ProductID" itself was the one missing.
                    if(reader.Serialize("ProductID", ref id) &&
                        reader.Serialize("number", ref num) &&
                        reader.Serialize("price", ref price) &&
                        reader.Serialize("type", ref payRouteKey) &&
                        reader.Serialize("icon", ref icon))
                    {
                        List<AppStore.Product> value;
                        // A route outside the pre-filled range gets its own list the first time it
                        // appears; for example, a type of 12 adds the key (PaymentKind)12.
                        if(!m_mapProductList.TryGetValue((PaymentKind)payRouteKey, out value))
                        {
                            value = new List<AppStore.Product>();
                            m_mapProductList.Add((PaymentKind)payRouteKey, value);
                        }
                        value.Add(new AppStore.Product(id, num, price, (PaymentKind)payRouteKey, icon));
                    }
                    else UnityEngine.Debug.LogWarning("A product failed to serialize!!! id:" + id);
				}
			}
			return true;
		}
	}
	
	/// <summary>
	/// Sends a store receipt for verification and reads back a success flag, two counts and the
	/// product ID.
	/// </summary>
	public class VerifyIAPMsg : WebMsg
	{
        public VerifyIAPMsg() : base("store/verify") { }
		
		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
            if (serializer.WriteMode)
            {
                // VerifyFeedbackMsg writes the same four keys in the same order.
                serializer.Serialize("timeStamp", ref m_TimeStamp);
                serializer.Serialize("code", ref m_Data);
                serializer.Serialize("storeName", ref m_sStoreName);
                serializer.Serialize("sign", ref m_sign);
            }
			else
			{
                // Success and product ID are reset before reading, so those two never carry over
                // from an earlier response on this instance.
                m_Success = false;
                serializer.Serialize("success", ref m_Success);
                serializer.Serialize("number", ref m_Number);
                m_ProductID = string.Empty;
                serializer.Serialize("productID", ref m_ProductID);
                serializer.Serialize("basicNum", ref m_BasicNum);
            }
			return true;
        }
		
		public long m_TimeStamp;
		public string m_Data = string.Empty;
		/// <summary>
		/// Each Setup method overwrites this store name with its own.
		/// </summary>
		public string m_sStoreName = "apple";
		public string m_sign = string.Empty;

		public bool m_Success;
		public int m_Number;
        public int m_BasicNum;
        public string m_ProductID = string.Empty;

        /// <summary>
        /// Sends the raw purchase data as Base64 of its UTF-8 bytes and passes the signature
        /// through unchanged.
        /// </summary>
        public void SetupGooglePlay(string data, string sign)
        {
            m_sStoreName = "googleplay";
            m_Data = Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
            m_sign = sign;
        }

        /// <summary>
        /// Builds a JSON object with the keys productId and transID and Base64-encodes it. m_sign
        /// keeps whatever value it already had.
        /// </summary>
        public void SetupTWM(string tid, string pid)
        {
            var keys = new System.Collections.Generic.Dictionary<string, string>
            {
                { "productId", pid },
                { "transID", tid }
            };
            string data = MiniJSON.Json.Serialize(keys);
            m_sStoreName = "twm";
            m_Data = Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Works like SetupTWM but adds authReceipt and sandbox; sandbox is sent as a string, and
        /// m_sign is left unchanged.
        /// </summary>
        public void SetupCHT(string tid, string pid, string authReceipt, string sandbox)
        {
            var keys = new System.Collections.Generic.Dictionary<string, string>
            {
                { "productId", pid },
                { "transID", tid },
                { "authReceipt", authReceipt },
                { "sandbox", sandbox }
            };
            string jsonData = MiniJSON.Json.Serialize(keys);
            m_sStoreName = "cht";
            m_Data = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonData));
        }
        
        /// <summary>
        /// Builds the JSON from mode, productId, txid and appid. Unlike the TWM and CHT setups,
        /// this one also sets m_sign.
        /// </summary>
        public void SetupTStore(string txid, string pid, string appid, string sign, string mode)
        {
            var keys = new System.Collections.Generic.Dictionary<string, string>
            {
                { "mode", mode },
                { "productId", pid },
                { "txid", txid },
                { "appid", appid }
            };
            string data = MiniJSON.Json.Serialize(keys);
            m_sStoreName = "tstore";
            m_Data = Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
            m_sign = sign;
        }

        public void SetupEditor(System.Collections.Generic.Dictionary<string, string> data)
        {
            // Works on a copy, so removing "store" leaves the caller's dictionary intact; every
            // other entry is forwarded as given.
            var copy = new System.Collections.Generic.Dictionary<string, string>(data);
            copy.Remove("store");
            m_sStoreName = "editor";
            string content = MiniJSON.Json.Serialize(copy);
            m_Data = Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
        }
	}
	
	/// <summary>
	/// Buys a product by ProductType. The request carries only the type and timestamp, and the
	/// reply fills in the result, type, price, two parameters and coin.
	/// </summary>
	public class PurchaseProductMsg : WebMsg
	{
        public ProductType m_Type;
        public long m_Timestamp;
        public int m_Price;
        public long m_Param1;
        public long m_Param2;
        public int m_Coin;
        public PurchaseProductResult m_Result = PurchaseProductResult.Error;

		public PurchaseProductMsg() : base("store/purchaseProduct") {}
		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if(serializer.WriteMode)
            {
                // The enum goes out as its integer value under "type".
                int code = (int)m_Type;
                serializer.Serialize("type", ref code);
                serializer.Serialize("timestamp", ref m_Timestamp);
			}
			else
			{
                m_Result = MsgHelper.ReadEnum(serializer, "result", PurchaseProductResult.Error);
                m_Type = MsgHelper.ReadEnum(serializer, "type", ProductType.None);
                m_Price = 0;
                m_Param1 = 0;
                m_Coin = 0;
                serializer.Serialize("price", ref m_Price);
                serializer.Serialize("param1", ref m_Param1);
                serializer.Serialize("param2", ref m_Param2);
                serializer.Serialize("coin", ref m_Coin);
			}
			return true;
		}
	}

    /// <summary>
    /// Reads the money-shop list; these entries have no payment route, so each one is tagged
    /// PaymentKind.None.
    /// </summary>
    public class GetItemListPurchaseMoneyMsg : WebMsg
    {
        public GetItemListPurchaseMoneyMsg() : base("store/itemListPurchaseMoney") { }
        public List<AppStore.Product> m_ProductList;

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                var jsonArray = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("list", ref jsonArray);

                // Capacity matches the array length, but entries missing any of the four keys are
                // skipped, so the final count can be lower.
                m_ProductList = new List<AppStore.Product>(jsonArray.list.Count);
                var reader = new GLib.GUtJsSerializeRead();
                foreach (var item in jsonArray.list)
                {
                    string id = string.Empty;
                    string icon = string.Empty;
                    int num = 0;
                    int price = 0;
                    reader.JasonData = item;
                    if (reader.Serialize("ProductID", ref id) &&
                        reader.Serialize("number", ref num) &&
                        reader.Serialize("price", ref price) &&
                        reader.Serialize("icon", ref icon))
                    {
                        m_ProductList.Add(new AppStore.Product(id, num, price, PaymentKind.None, icon));
                    }
                    else UnityEngine.Debug.LogWarning("A money shop product failed to serialize!!! id:" + id);
                }
            }
            return true;
        }
    }


	/// <summary>
	/// Sends a product ID and reads back the result, type, number and price; the product ID in the
	/// reply replaces the one that was sent.
	/// </summary>
	public class PurchaseMoneyMsg : WebMsg
	{
		public PurchaseMoneyMsg() : base("store/purchaseMoney") {}
		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if(serializer.WriteMode)
			{
				
				serializer.Serialize("productId", ref m_sProductID);
			}
			else
			{
                m_Result = MsgHelper.ReadEnum(serializer, "result", PurchaseMoneyResult.Error);
                m_sProductID = string.Empty; 
                m_Type = 0;
				m_Number = 0;
				m_Price = 0;
				serializer.Serialize("productId", ref m_sProductID);
				serializer.Serialize("type", ref m_Type);
				serializer.Serialize("number", ref m_Number);
				serializer.Serialize("price", ref m_Price);
				
			}
			return true;
		}

        public PurchaseMoneyResult m_Result = PurchaseMoneyResult.Error;
		public int m_Type;
		public long m_Number;
		public int m_Price;
        public string m_sProductID = string.Empty;
	}

    /// <summary>
    /// Reads store events through CJsonValue. The constructor's empty list means m_Events is never
    /// null before a reply arrives.
    /// </summary>
    public class GetStoreEventsMsg : WebMsg
    {
        public GetStoreEventsMsg() : base("store/getEvents")
        {
            m_Events = new System.Collections.Generic.List<StoreEvent>(0);
        }

        public override bool UseJsonValue
        {
            get
            {
                return true;
            }
        }

        public override bool Read(CJsonValue value)
        {
            var events = value.GetList();
            m_Events = new System.Collections.Generic.List<StoreEvent>(events.Count);
            // Each element is cast to Dictionary<string, object>, so a non-object element throws
            // InvalidCastException. The indexers below throw KeyNotFoundException for any missing
            // key.
            foreach(Dictionary<string, object> item in events)
            {
                var ev = new StoreEvent();
                ev.id = item["eventID"] as string;
                // The kind arrives as a number and is cast to StoreEvent.Kind with no range check.
                ev.kind = (StoreEvent.Kind)Convert.ToInt32(item["kind"]);
                ev.ratio = Convert.ToDouble(item["ratio"]);
                // The "as string" cast turns a non-string into null, which TryParse rejects.
                // Because the TryParse result is ignored, an unparsable time leaves the field at
                // default(DateTimeOffset).
                DateTimeOffset.TryParse(item["start_time"] as string, out ev.startTime);
                DateTimeOffset.TryParse(item["end_time"] as string, out ev.endTime);
                ev.recordExists = Convert.ToBoolean(item["record_exists"]);
                m_Events.Add(ev);
            }
            return true;
        }

        public System.Collections.Generic.List<StoreEvent> m_Events;
    }

    /// <summary>
    /// Sends no fields and reads a result flag and a coin total, both reset to false and 0 before
    /// reading.
    /// </summary>
    public class GatewayFlushMsg : WebMsg
    {
        public GatewayFlushMsg() : base("store/gatewayFlush") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if(serializer.WriteMode)
            {
                
            }
            else
            {
                result = false;
                totalCoin = 0;
                serializer.Serialize("result", ref result);
                serializer.Serialize("totalCoin", ref totalCoin);
            }
            return true;
        }

        public bool result = false;
        public int totalCoin = 0;
    }

    /// <summary>
    /// Reads prepaid events, each with six numbered thresholds and its rewards bucketed by
    /// threshold.
    /// </summary>
    public class GetPrepaidEventsMsg : WebMsg
    {
        public GetPrepaidEventsMsg() : base("store/gatPrepaidEvent")
        {
            m_Events = new System.Collections.Generic.List<PrepaidEvent>(0);
        }

        public override bool UseJsonValue
        {
            get
            {
                return true;
            }
        }

        public override bool Read(CJsonValue value)
        {
            var events = value.GetList();
            m_Events = new System.Collections.Generic.List<PrepaidEvent>(events.Count);

            foreach(Dictionary<string, object> eventItem in events)
            {
                var ev = new PrepaidEvent();
                ev.id = eventItem["eventID"] as string;
                DateTimeOffset.TryParse(eventItem["start_time"] as string, out ev.startTime);
                DateTimeOffset.TryParse(eventItem["end_time"] as string, out ev.endTime);
                string headThreshold = "threshold";
                ev.thresholds = new System.Collections.Generic.List<int>();
                // Reads the keys threshold1 through threshold6, so ev.thresholds holds exactly six
                // values in that order.
                for(int level = 1; level <= 6; ++level)
                {
                    int threshold = Convert.ToInt32(eventItem[headThreshold + level.ToString()]);
                    ev.thresholds.Add(threshold);
                }

                ev.rewards = new System.Collections.Generic.List<System.Collections.Generic.List<PrepaidReward>>();
                // Adds one reward list per threshold, so ev.rewards has six entries aligned with
                // ev.thresholds.
                for(int i = 0; i < ev.thresholds.Count; ++i)
                {
                    ev.rewards.Add(new System.Collections.Generic.List<PrepaidReward>());
                }

                // If "rewards" is not a list, the as-cast gives null and the foreach below throws
                // NullReferenceException.
                var rewards = eventItem["rewards"] as System.Collections.Generic.List<object>;
                foreach(Dictionary<string, object> item in rewards)
                {
                    var reward = new PrepaidReward();
                    reward.thresholdIndex = Convert.ToInt32(item["BelongThresholdIndex"]);
                    reward.senderID = Convert.ToInt32(item["SenderID"]);
                    reward.receiverID = Convert.ToInt32(item["ReceiverID"]);
                    reward.title = item["Title"] as string;
                    reward.context = item["Context"] as string;
                    reward.attchmentKind = (AttachmentKind)Convert.ToInt32(item["AttachmentType"]);
                    reward.attchmentID = Convert.ToInt32(item["AttachmentID"]);
                    reward.attchmentAmount = Convert.ToInt32(item["AttachmentAmount"]);
                    // BelongThresholdIndex is 1-based: 1 maps to ev.rewards[0] and 6 maps to
                    // ev.rewards[5]. Rewards with 0, a negative value or anything above 6 are
                    // dropped without notice.
                    if(reward.thresholdIndex - 1 >= 0 && reward.thresholdIndex - 1 < ev.rewards.Count)
                    {
                        ev.rewards[reward.thresholdIndex - 1].Add(reward);
                    }
                }
                m_Events.Add(ev);
            }  
            return true;
        }

        public System.Collections.Generic.List<PrepaidEvent> m_Events;   
    }

    /// <summary>
    /// Reads per-event prepaid records into a dictionary keyed by event ID.
    /// </summary>
    public class GetPrepaidEventRecordMsg : WebMsg
    {
        public GetPrepaidEventRecordMsg() : base("store/getPrepaidRecord")
        {
            m_Records = new System.Collections.Generic.Dictionary<string, PrepaidEventRecord>();
        }

        public override bool UseJsonValue
        {
            get
            {
                return true;
            }
        }

        public override bool Read(CJsonValue value)
        {
            var records = value.GetList();
            m_Records = new System.Collections.Generic.Dictionary<string, PrepaidEventRecord>();

            foreach(Dictionary<string, object> record in records)
            {
                var eventRecord = new PrepaidEventRecord();
                eventRecord.eventID = record["eventID"] as string;
                eventRecord.goldPrepaid = Convert.ToInt32(record["goldPrepaid"]);

                string headGiftRecord = "giftRecord";
                eventRecord.giftRecords = new System.Collections.Generic.List<int>();
                // The keys giftRecord1 through giftRecord6 fill giftRecords in order, giving six
                // values per record.
                for(int level = 1; level <= 6; ++level)
                {
                    int ackRecord = Convert.ToInt32(record[headGiftRecord + level.ToString()]);
                    eventRecord.giftRecords.Add(ackRecord);
                }

                // Add throws ArgumentException when two records share an eventID, and
                // ArgumentNullException when eventID was not a string.
                m_Records.Add(eventRecord.eventID, eventRecord);
            }
            return true;
        }

        public System.Collections.Generic.Dictionary<string, PrepaidEventRecord> m_Records;
    }

    /// <summary>
    /// Claims a prepaid gift by event, gift index and count, and reads back the record for that
    /// event.
    /// </summary>
    public class GetPrepaidGiftMsg : WebMsg
    {
        public GetPrepaidGiftMsg() : base("store/getPrepaidGift") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if(serializer.WriteMode)
            {
                serializer.Serialize("eventID", ref m_eventID);
                serializer.Serialize("giftIndex", ref m_giftIndex);
                serializer.Serialize("count", ref m_giftCount);
            }
            else
            {
                m_Record = new PrepaidEventRecord();
                serializer.Serialize("eventID", ref m_Record.eventID);
                serializer.Serialize("goldPrepaid", ref m_Record.goldPrepaid);
                var jsonArray = new JSONObject();
                serializer.Serialize("giftRecordList", ref jsonArray);
                // Values are copied only when the array length equals the giftRecords count of the
                // newly constructed record. Any other length, or a missing list, leaves those
                // constructed values as they are.
                if(jsonArray.list != null && jsonArray.list.Count == m_Record.giftRecords.Count)
                {
                    for(int i = 0; i < m_Record.giftRecords.Count; ++i)
                    {
                        // Each element is converted through its string form, so a numeric node of
                        // 3 becomes the integer 3.
                        m_Record.giftRecords[i] = Convert.ToInt32(jsonArray.list[i].ToString());
                    }
                }             
            }
            return true;
        }

        public string m_eventID = string.Empty;
        public int m_giftIndex = -1;
        public int m_giftCount = 0;

        public PrepaidEventRecord m_Record;
    }

    /// <summary>
    /// Reports a payment order for verification and reads back a status, counts, the product ID and
    /// the pay-way ID.
    /// </summary>
    public class VerifyFeedbackMsg : WebMsg
    {
        public enum Result
        { 
            Succeed,                //支付成功
            Wait,                   //未支付
            Failed,                 //支付失败
            Already,                //已经支付过了
            UnknowFault,            //未知错误，等待补单
        }

        public VerifyFeedbackMsg() : base("store/verifyFeedback") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("timeStamp", ref m_TimeStamp);
                serializer.Serialize("code", ref m_Data);
                serializer.Serialize("storeName", ref m_sStoreName);
                serializer.Serialize("sign", ref m_sign);
            }
            else
            {
                // If "status" is absent and the reader leaves status unchanged, the result is
                // UnknowFault. Any integer is cast with no range check, so a value such as 7 gives
                // an unnamed Result.
                int status = (int)Result.UnknowFault;
                serializer.Serialize("status", ref status);
                m_Result = (Result)status;
                serializer.Serialize("number", ref m_Number);
                serializer.Serialize("goldcoins", ref m_GoldCoins);
                m_ProductID = string.Empty;
                serializer.Serialize("productID", ref m_ProductID);
                serializer.Serialize("basicNum", ref m_BasicNum);
                serializer.Serialize("payWayId", ref m_PayWayId);
            }
            return true;
        }

        public long m_TimeStamp;
        public string m_Data = string.Empty;
        public string m_sStoreName = string.Empty;
        public string m_sign = string.Empty;

        public Result m_Result = Result.UnknowFault;
        public int m_Number;
        public int m_GoldCoins;
        public int m_BasicNum;
        public int m_PayWayId = -1;
        public string m_ProductID = string.Empty;

        /// <summary>
        /// Packs the five UC order fields as JSON strings under the store name "uc"; m_sign is left
        /// as it was.
        /// </summary>
        public void SetupUC(string orderId, string orderAmount, string payWayId, string payWayName, string mode)
        {
            var keys = new System.Collections.Generic.Dictionary<string, string>
            {
                { "mode", mode },
                { "orderId", orderId },
                { "orderAmount", orderAmount },
                { "payWayId", payWayId },
                { "payWayName", payWayName }
            };
            string data = MiniJSON.Json.Serialize(keys);
            m_sStoreName = "uc";
            m_Data = Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Does the same packing with mode, orderId and amount under the store name "baidu".
        /// </summary>
        public void SetupBaidu(string orderId, string amount, string mode)
        {
            var keys = new System.Collections.Generic.Dictionary<string, string>
            {
                { "mode", mode },
                { "orderId", orderId },
                { "amount", amount }
            };
            string data = MiniJSON.Json.Serialize(keys);
            m_sStoreName = "baidu";
            m_Data = Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
        }
    }

    /// <summary>
    /// Reads the player's activity purchases. The reply body is itself the array, so the loop walks
    /// serializer.JasonData.list directly, and no request fields are sent.
    /// </summary>
    public class GetActivityPurchasesMsg : WebMsg
    {
        public GetActivityPurchasesMsg() : base("activity/getActivityPurchases") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if(!serializer.WriteMode)
            {
                m_Purchases = new System.Collections.Generic.List<ActivityPurchase>();
                foreach(var item in serializer.JasonData.list)
                {
                    var data = item as JSONObject;
                    int id = Convert.ToInt32(data.GetField("activity_id").n);
                    long ptime = Convert.ToInt32(data.GetField("purchase_time").n);
                    long etime = Convert.ToInt32(data.GetField("end_time").n);
                    int times = Convert.ToInt32(data.GetField("purchase_count").n);
                    m_Purchases.Add(new ActivityPurchase(id, ptime, etime, times));
                }
            }
            return true;
        }

        public System.Collections.Generic.List<ActivityPurchase> m_Purchases;
    }

    /// <summary>
    /// Buys an activity by ID. When the reply's "purchase" node is not null it becomes m_Purchase,
    /// and "cost" is read in every case.
    /// </summary>
    public class PurchaseActivityMsg : WebMsg
    {
        public PurchaseActivityMsg() : base("activity/purchaseActivity") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if(serializer.WriteMode)
            {
                serializer.Serialize("activity_id", ref m_ActivityID);
            }
            else
            {
                var json = new JSONObject();
                serializer.Serialize("purchase", ref json);
                // A null "purchase" node leaves m_Purchase as it was, which is null on a new
                // message.
                if(!json.IsNull())
                {
                    int id = Convert.ToInt32(json.GetField("activity_id").n);
                    long ptime = Convert.ToInt32(json.GetField("purchase_time").n);
                    long etime = Convert.ToInt32(json.GetField("end_time").n);
                    int times = Convert.ToInt32(json.GetField("purchase_count").n);
                    m_Purchase = new ActivityPurchase(id, ptime, etime, times);
                }
                
                serializer.Serialize("cost", ref m_Cost);
            }
            return true;
        }

        public int m_ActivityID;
        public ActivityPurchase m_Purchase;
        public int m_Cost;
    }

    /// <summary>
    /// Sends the target platform string and reads nothing from the reply.
    /// </summary>
    public class GetPromotionGiftMsg : WebMsg
    {
        public GetPromotionGiftMsg() : base("player/getPromotionGift") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if(serializer.WriteMode)
            {
                serializer.Serialize("target_platform", ref m_Platform);
            }
            else
            {

            }
            return true;
        }

        public string m_Platform = string.Empty;
    }

    public class GetTimeNow : WebMsg
    {
        public GetTimeNow() : base("player/getTimeNow") { }

        public override bool Read(CJsonValue value)
        {
            string now = value.Get("now", string.Empty);
            // The TryParse result is ignored, so a missing or unparsable "now" leaves m_Now at
            // default(DateTimeOffset).
            DateTimeOffset.TryParse(now, out m_Now);
            return true;
        }

        public override bool UseJsonValue
        {
            get
            {
                return true;
            }
        }

        public DateTimeOffset m_Now;
    }
}
