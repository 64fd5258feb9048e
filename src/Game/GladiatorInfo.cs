/*
 * Holds one gladiator's ranking entry and converts it to and from a JSON object. SerializeToJSON
 * writes each field under a fixed key, and SerializeFromJSON reads the same keys back, so the two
 * key lists must change together. The string ID is sent as an integer. The name is sent through
 * UTF8HexEncode and read back through HexUTF8Decode, so those two calls must stay paired.
 */
namespace Game {
#region 剑闯
    public class GladiatorInfo {
        public GladiatorInfo() { }

        /// <summary>
        /// Returns false only when jsObj is null; otherwise the fields are appended to it in place.
        /// The constructor does not set m_Card, so Card must be assigned, or SerializeFromJSON run,
        /// before this call.
        /// </summary>
        public bool SerializeToJSON(ref JSONObject jsObj) {
            if (jsObj == null) {
                return false;
            }

            int intID = 0;
            // TryParse leaves intID at 0 when m_ID is empty or not a number, so such an ID is
            // written as 0.
            int.TryParse(m_ID, out intID);
            jsObj.AddField("EventID",m_EventID);
            jsObj.AddField("GladiatorID",intID);
            jsObj.AddField("GladiatorLevel",m_Level);
            string encodingName = GLib.GUtJsSerializeRead.UTF8HexEncode(m_Name);
            jsObj.AddField("GladiatorName",encodingName);
            jsObj.AddField("Score",m_Score);
            jsObj.AddField("BattleCount",m_BattleCount);
            jsObj.AddField("Victory",m_Victory);
            jsObj.AddField("CardInfo",m_Card.ToJSONObject());
            jsObj.AddField("Rank",m_Rank);
            return true;
        }

        public bool SerializeFromJSON(JSONObject _data) {
            if (_data == null) {
                return false;
            }

            var serialize = new GLib.GUtJsSerializeRead(_data);

            serialize.Serialize("EventID",ref m_EventID);

            int intID = 0;
            serialize.Serialize("GladiatorID",ref intID);
            // The ID is rebuilt from the integer, so an ID of "007" that was written out comes
            // back as "7".
            m_ID = intID.ToString();

            serialize.Serialize("GladiatorLevel", ref m_Level);
            string encodingName = string.Empty;
            serialize.Serialize("GladiatorName",ref encodingName);
            m_Name = GLib.GUtJsSerializeRead.HexUTF8Decode(encodingName);

            serialize.Serialize("Score", ref m_Score);

            serialize.Serialize("BattleCount",ref m_BattleCount);
            serialize.Serialize("Victory", ref m_Victory);

            serialize.Serialize("Rank",ref m_Rank);

            // CardInfo is a nested object, so it is copied out first and given its own reader
            // before MsgHelper.SerializeCard builds the Card from it.
            JSONObject jsCardInfo = new JSONObject();
            serialize.Serialize("CardInfo", ref jsCardInfo);
            GLib.GUtJsSerializeRead read = new GLib.GUtJsSerializeRead(jsCardInfo);
            m_Card = MsgHelper.SerializeCard(read);

            return true;
        }

        public string EventID {
            get { return m_EventID; }
            set {m_EventID = value;}
        }

        public string ID {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public string Name {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int Level {
            get { return m_Level; }
            set { m_Level = value; }
        }

        public int Score {
            get { return m_Score; }
            set { m_Score = value; }
        }

        public Card Card {
            get { return m_Card; }
            set { m_Card = value; }
        }

        public int BattleCount {
            get { return m_BattleCount; }
            set { m_BattleCount = value; }
        }

        public int Victory {
            get { return m_Victory; }
            set { m_Victory = value; }
        }

        public int Rank {
            get { return m_Rank; }
            set { m_Rank = value; }
        }

        private int m_Level = 0;
        private Card m_Card;
        private int m_Score = 0;
        private int m_BattleCount = 0;
        private int m_Victory = 0;
        private int m_Rank = 0;

        private string m_ID = string.Empty;
        private string m_Name = string.Empty;
        private string m_EventID = string.Empty;
    }
#endregion
}
