/*
 * Handles two card requests that send a card ID and slot index. In read mode, each copies the
 * response's "reiki" node into a fresh JSON node and passes it to MsgHelper.SerializeReiki through
 * a separate reader. LootReikiMsg also reads a gold cost and a loot time, and ReikiChooseMsg sends
 * a boolean "new" flag.
 */
namespace Game
{
    //点石
    public class LootReikiMsg : WebMsg
    {
        public LootReikiMsg() : base("card/lootReiki") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if(serializer.WriteMode)
            {
                serializer.Serialize("cardID", ref m_CardID);
                serializer.Serialize("index", ref m_Index);
            }
            else
            {
                // Gold and time are reset before each read, so their values never depend on an
                // earlier response held by this same instance.
                m_Gold = 0;
                serializer.Serialize("goldCost", ref m_Gold);
                m_ReikiLootTime = 0;
                serializer.Serialize("reikiLootTime", ref m_ReikiLootTime);
                var reikiJson = new JSONObject();
                serializer.Serialize("reiki", ref reikiJson);
                // The second reader covers only the "reiki" node, so SerializeReiki finds that
                // node's keys at top level rather than inside the outer response.
                var reader = new GLib.GUtJsSerializeRead();
                reader.JasonData = reikiJson;
                m_ReikiLoot = MsgHelper.SerializeReiki(reader);
            }
            return true;
        }
    	
        public string m_CardID = string.Empty;
        public int m_Index = 0;
        public Reiki m_ReikiLoot = null;
        public int m_Gold = 0;
        public long m_ReikiLootTime = 0;
    }

    //新增或者改变灵力
    public class ReikiChooseMsg : WebMsg
    {
        public ReikiChooseMsg() : base("card/reikiChoose") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if(serializer.WriteMode)
            {
                serializer.Serialize("cardID", ref m_CardID);
                serializer.Serialize("index", ref m_Index);
                serializer.Serialize("new", ref m_ChooseNew);
            }
            else
            {
                var reikiJson = new JSONObject();
                serializer.Serialize("reiki", ref reikiJson);
                var reader = new GLib.GUtJsSerializeRead();
                reader.JasonData = reikiJson;
                 
                m_Reiki= MsgHelper.SerializeReiki(reader);
            }
            return true;
        }
    	
        public string m_CardID = string.Empty;
        public int m_Index = 0;
        public bool m_ChooseNew = false;
        public Reiki m_Reiki = null;
    } 
}
