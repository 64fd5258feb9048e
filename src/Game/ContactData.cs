/*
 * Models contacts and moves them to and from JSON. Each ContactInfo holds one contact's ID, name,
 * level, type, card and timestamps; ContactCollection keys them by ID; ContactCollectionPack keys
 * collections by the integer value of ContactType. Reading runs pack, then each type entry, then
 * its collection, then each contact. Once a collection is read, the pack stamps the entry's TypeID
 * onto every contact, replacing the ContactType each contact read for itself. Writing follows the
 * same nesting, with PackData and TypeCount fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public enum ContactType
    {
        /// <summary>
        /// Helper is given the same value as Stranger, so the two names are interchangeable: a
        /// comparison with either matches both, and both map to pack key 2.
        /// </summary>
        undefined = -1,
        Friend,
        InvitedFriend,
        Stranger,
        Inviter,
        Helper = Stranger
    }

    public class ContactInfo
    {
        public ContactInfo()
        {
        }

        public ContactType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public bool IsFriend
        {
            get { return m_Type == ContactType.Friend; }
        }

        /// <summary>
        /// Writes the ID, level, hex-encoded name, new flag, card and type, but not the timestamps
        /// that SerializeFromJSON reads. CardInfo must be set, because the card is written through
        /// m_Card directly. Returns false only when the target is null.
        /// </summary>
        public bool SerializeToJSON(ref JSONObject jsObj)
        {
            if(jsObj == null)
                return (false);

            // A non-numeric ID leaves iID at 0, so an ID of "abc" is written as ContactID 0.
            int iID = 0;
            int.TryParse(m_ID, out iID);

            jsObj.AddField("ContactID", iID);
            jsObj.AddField("ContactLevel", m_Level);
            string encodedName = GLib.GUtJsSerializeRead.UTF8HexEncode(m_Name);
            jsObj.AddField("ContactName", encodedName);

            jsObj.AddField("IsNew", m_New);
            jsObj.AddField("CardInfo", m_Card.ToJSONObject());

            jsObj.AddField("ContactType", (int)m_Type);

            return (true);
        }

        public bool SerializeFromJSON(JSONObject _data)
        {
            if (_data == null)
                return (false);

            GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead(_data);

            // The ID travels as an integer and is kept in its string form, so 42 becomes "42",
            // which is the key ContactCollection uses.
            int ID = 0;
            reader.Serialize("ContactID", ref ID);
            m_ID = ID.ToString();
            reader.Serialize("ContactLevel", ref m_Level);

            string hexUTF8Name = string.Empty;
            reader.Serialize("ContactName", ref hexUTF8Name);
            // The name arrives as hex-encoded UTF-8, the reverse of UTF8HexEncode in
            // SerializeToJSON.
            m_Name = GLib.GUtJsSerializeRead.HexUTF8Decode(hexUTF8Name);

            reader.Serialize("IsNew", ref m_New);
            reader.Serialize("AliveTime", ref m_LastAliveTime);
            reader.Serialize("LastHireTime", ref m_LastHireTime);
            reader.Serialize("LastValueGotTime", ref m_LastValueGotTime);

            // Starts at -1, the value of ContactType.undefined. The integer that is read is cast
            // without a range check, so any number becomes a ContactType value.
            int ContactType = -1;
            reader.Serialize("ContactType", ref ContactType);
            m_Type = (ContactType)ContactType;

            // The card is a nested object, so it gets its own reader before
            // MsgHelper.SerializeCard builds the Card.
            JSONObject jsObj = new JSONObject();
            reader.Serialize("CardInfo", ref jsObj);

            GLib.GUtJsSerializeRead reader2 = new GLib.GUtJsSerializeRead(jsObj);
            m_Card = MsgHelper.SerializeCard(reader2);

            return (true);
        }

        public string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int Level
        {
            get { return m_Level; }
            set { m_Level = value; }
        }

        public long LastAliveTime
        {
            get { return m_LastAliveTime; }
            set { m_LastAliveTime = value; }
        }

        public Card CardInfo
        {
            get { return m_Card; }
            set { m_Card = value; }
        }

        public bool IsNew
        {
            get { return m_New; }
            set { m_New = value; }
        }

        public long LastHireTime
        {
            get { return m_LastHireTime; }
            set { m_LastHireTime = value; }
        }

        public bool IsAlived
        {
            get { return AliveTimeLeft > 0; }
        }

        /// <summary>
        /// Seconds left before the contact stops counting as alive, never below 0.
        /// </summary>
        public long AliveTimeLeft
        {
            get
            {
                // ValidAliveTime is in minutes, so a setting of 30 gives 1800 seconds.
                long iValidAliveSeconds = (long)CommonData.Instance.GameSettings.Get("ValidAliveTime").n * 60;
                // With LastAliveTime 1000 and server time 2500, 1000 + 1800 − 2500 leaves 300
                // seconds. Once the window has passed, the result is clamped to 0 and IsAlived
                // turns false.
                long iLeftTime = LastAliveTime + iValidAliveSeconds - ServerTime.TimeStamp;

                return iLeftTime > 0 ? iLeftTime : 0;
            }
        }

        /// <summary>
        /// Backed by m_LastValueGotTime, which IsValueGotToday reads.
        /// </summary>
        public long ValueGotTime
        {
            get { return m_LastValueGotTime; }
            set { m_LastValueGotTime = value; }
        }

        /// <summary>
        /// True when the server's current time and m_LastValueGotTime fall on the same calendar
        /// date. The hour plays no part, so a value got at 23:59 stops counting one minute later.
        /// </summary>
        public bool IsValueGotToday
        {
            get
            {
                DateTimeOffset TimeNow = ServerTime.Now;
                DateTimeOffset gotTime = ServerTime.ConvertUnixTime(m_LastValueGotTime);
                return (TimeNow.Date == gotTime.Date);
            }
        }

        private string m_ID = string.Empty;
        private string m_Name = string.Empty;
        private int m_Level = 0;
        private ContactType m_Type = ContactType.undefined;
        private Card m_Card = null;
        private bool m_New = false;
        private long m_LastHireTime = 0;
        private long m_LastAliveTime = 0;
        private long m_LastValueGotTime = 0;
    };

    /// <summary>
    /// Maps each contact ID to its ContactInfo, so an ID appears at most once.
    /// </summary>
    public class ContactCollection
    {
        public ContactCollection()
        {
            m_Contacts = new System.Collections.Generic.Dictionary<string, ContactInfo>();
        }

        /// <summary>
        /// Copies the entries, not the contacts. Both collections then share the same ContactInfo
        /// objects, so a change made through either one is seen by both.
        /// </summary>
        public ContactCollection(ContactCollection rhs)
        {
            this.m_Contacts = new System.Collections.Generic.Dictionary<string, ContactInfo>();
            foreach (KeyValuePair<string, ContactInfo> kvp in rhs.m_Contacts)
            {
                this.m_Contacts.Add(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Replaces this collection's contents with those of rhs and shares its ContactInfo
        /// objects. A null rhs leaves the collection unchanged.
        /// </summary>
        public void Assign(ContactCollection rhs)
        {
            if(rhs == null)
                return;

            this.m_Contacts.Clear();
            foreach (KeyValuePair<string, ContactInfo> kvp in rhs.m_Contacts)
            {
                this.m_Contacts.Add(kvp.Key, kvp.Value);
            }
        }

        public void Clear()
        {
            m_Contacts.Clear();
        }

        /// <summary>
        /// Adds a contact or replaces the one with the same ID, so the last contact inserted for an
        /// ID wins. A null contact is ignored.
        /// </summary>
        public void Insert(ContactInfo info)
        {
            if(info == null)
                return;

            if(m_Contacts.ContainsKey(info.ID))
            {
                m_Contacts[info.ID] = info;
            }
            else
            {
                m_Contacts.Add(info.ID, info);
            }
        }

        public void Remove(string id)
        {
            m_Contacts.Remove(id);
        }

        public ContactInfo Find(string id)
        {
            ContactInfo info = null;
            return m_Contacts.TryGetValue(id, out info) ? info : null;
        }

        /// <summary>
        /// Returns a new list, so changing the list does not change the collection.
        /// </summary>
        public List<ContactInfo> ToList()
        {
            return m_Contacts.Values.ToList<ContactInfo>();
        }

        /// <summary>
        /// Turns jsObj into an array and appends one object per contact, in dictionary order. A
        /// contact whose own serialization fails is left out.
        /// </summary>
        public bool SerializeToJSON(ref JSONObject jsObj)
        {
            if(jsObj == null)
                return (false);

            jsObj.type = JSONObject.Type.ARRAY;
            foreach (KeyValuePair<string, ContactInfo> kvPair in m_Contacts)
            {
                JSONObject jsInfo = new JSONObject();
                if(!kvPair.Value.SerializeToJSON(ref jsInfo))
                    continue;

                jsObj.Add(jsInfo);
            }

            return (true);
        }

        /// <summary>
        /// Clears the collection first, then reads every array item. On a duplicate ID the first
        /// one read is kept, unlike Insert, where the last one wins.
        /// </summary>
        public bool SerializeFromJSON(JSONObject jsObj)
        {
            if(jsObj == null)
                return (false);

            m_Contacts.Clear();
            foreach(JSONObject item in jsObj.list)
            {
                ContactInfo contactInfo = new ContactInfo();
                if(!contactInfo.SerializeFromJSON(item))
                    continue;

                if(!m_Contacts.ContainsKey(contactInfo.ID))
                    m_Contacts.Add(contactInfo.ID, contactInfo);
            }

            return (true);
        }

        public bool IsEmpty
        {
            get { return m_Contacts.Count == 0; }
        }

        /// <summary>
        /// Overwrites the type of every contact. The pack calls this after reading so that all
        /// members match their type entry.
        /// </summary>
        public void SetType(ContactType type)
        {
            foreach(ContactInfo info in m_Contacts.Values)
            {
                info.Type = type;
            }
        }

        private System.Collections.Generic.Dictionary<string, ContactInfo> m_Contacts;
    };

    public class ContactCollectionPack
    {
        public ContactCollectionPack()
        {
            m_Collections = new System.Collections.Generic.Dictionary<int, ContactCollection>();
        }

        public void Clear()
        {
            m_Collections.Clear();
        }

        public ContactCollection FindCollection(ContactType eType)
        {
            ContactCollection collection = null;
            return m_Collections.TryGetValue((int)eType, out collection) ? collection : null;
        }

        /// <summary>
        /// Writes a PackData array of TypeID and List entries, each List filled by
        /// ContactCollection.SerializeToJSON, plus TypeCount, which is the number of collections.
        /// </summary>
        public bool SerializeToJSON(ref JSONObject jsObj)
        {
            if(jsObj == null)
                return (false);

            JSONObject jsInfoArray = new JSONObject(JSONObject.Type.ARRAY);

            foreach(KeyValuePair<int, ContactCollection> kvp in m_Collections)
            {
                JSONObject jsType = new JSONObject(JSONObject.Type.OBJECT);

                ContactCollection info = kvp.Value;
                jsType.AddField("TypeID", kvp.Key);

                JSONObject jsList = new JSONObject(JSONObject.Type.ARRAY);
                info.SerializeToJSON(ref jsList);

                jsType.AddField("List", jsList);

                jsInfoArray.Add(jsType);
            }
            
            jsObj.AddField("PackData", jsInfoArray);
            jsObj.AddField("TypeCount", m_Collections.Count);

            return (true);
        }

        /// <summary>
        /// Clears the pack, then builds one collection per PackData entry. If two entries share a
        /// TypeID, the later one replaces the earlier.
        /// </summary>
        public bool SerializeFromJSON(JSONObject jsObj)
        {
            if(jsObj == null)
                return (false);

            Clear();

            GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead(jsObj);

            int iTypeCount = 0;
            reader.Serialize("TypeCount", ref iTypeCount);

            JSONObject jsInfoArray = new JSONObject();
            reader.Serialize("PackData", ref jsInfoArray);

            foreach(JSONObject item in jsInfoArray.list)
            {
                GLib.GUtJsSerializeRead reader2 = new GLib.GUtJsSerializeRead(item);

                int iTypeID = 0;
                reader2.Serialize("TypeID", ref iTypeID);

                JSONObject jsType = new JSONObject();
                reader2.Serialize("List", ref jsType);

                ContactCollection info = new ContactCollection();
                if(!info.SerializeFromJSON(jsType))
                    continue;

                // A contact read with ContactType 0 inside a TypeID 1 entry ends up as
                // InvitedFriend.
                info.SetType((ContactType)iTypeID);

                if(m_Collections.ContainsKey(iTypeID))
                {
                    m_Collections[iTypeID] = info;
                }
                else
                {
                    m_Collections.Add(iTypeID, info);
                }
            }

            return (true);
        }

        public bool IsEmpty
        {
            get { return m_Collections.Count == 0; }
        }

        private System.Collections.Generic.Dictionary<int, ContactCollection> m_Collections;
    }
}
