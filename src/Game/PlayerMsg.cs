/*
 * Holds player and mail messages built on WebMsg; each binds a route in its constructor and, in
 * Serialize, writes request fields in write mode and reads response fields otherwise. Several
 * readers reuse one GUtJsSerializeRead per array, point it at each element, and pass it to
 * MsgHelper.SerializeCard or SerializeReiki. Mail text fields arrive hex-encoded and are decoded
 * with HexUTF8Decode. ValidateNameMsg writes through Serialize but reads through Read on a
 * CJsonValue.
 */
using System;

namespace Game
{
    /// <summary>
    /// Loads the player; the reply's "exists" flag decides how "param" is read.
    /// </summary>
    public class GetPlayerMsg : WebMsg
    {
        public GetPlayerMsg() : base("player/getPlayer") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("detail", ref detail);
            }
            else
            {
                m_Exists = false;
                // If "exists" cannot be read, neither m_Data nor m_ID is touched. When it is true,
                // "param" is kept as a raw JSON object in m_Data; when it is false, "param" is
                // read as an integer into m_ID.
                if (serializer.Serialize("exists", ref m_Exists))
                {
                    if(m_Exists)
                    {
                        m_Data = new JSONObject(JSONObject.Type.OBJECT);
                        serializer.Serialize("param", ref m_Data);
                    }
                    else
                    {
                        m_ID = 0;
                        serializer.Serialize("param", ref m_ID);
                    }
                }
            }
            return true;
        }

        public int detail;
        public bool m_Exists;
        public JSONObject m_Data;
        public int m_ID;

    }

    /// <summary>
    /// Creates a player from a name, type and init-data name, and reads back two error strings.
    /// </summary>
    public class CreatePlayerMsg : WebMsg
    {
        public CreatePlayerMsg() : base("player/createPlayer") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("name", ref m_Username);
                serializer.Serialize("type", ref m_Type);
                serializer.Serialize("initType", ref m_InitType);
            }
            else
            {
                serializer.Serialize("error1", ref m_Error1);
                serializer.Serialize("error2", ref m_Error2);
            }
            return true;
        }
        public string m_Username = string.Empty;
        public int m_Type = 0;
        /// <summary>
        /// Sent as "initType" unless the caller replaces it.
        /// </summary>
        public string m_InitType = "PlayerInitialData";
        public string m_Error1 = string.Empty;
        public string m_Error2 = string.Empty;
    }
    /// <summary>
    /// Overrides nothing, so both directions use the WebMsg base behaviour for this route.
    /// </summary>
    public class GetStaminaMsg : WebMsg
    {
        public GetStaminaMsg() : base("player/getStamina") { }
    }

    public class ValidateNameMsg : WebMsg
    {
        public ValidateNameMsg() : base("player/validateName") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("name", ref m_Username);
            }
            return true;
        }

        /// <summary>
        /// Pairs with the Read override below, which falls back to false and empty strings for
        /// missing keys.
        /// </summary>
        public override bool UseJsonValue
        {
            get
            {
                return true;
            }
        }

        public override bool Read(CJsonValue value)
        {
            m_Result = value.Get<bool>("result", false);
            m_Error1 = value.Get<string>("error1", string.Empty);
            m_Error2 = value.Get<string>("error2", string.Empty);

            return true;
        }

        public bool m_Result = false;
        public string m_Username = string.Empty;
        public string m_Error1 = string.Empty;
        public string m_Error2 = string.Empty;
    }

    /// <summary>
    /// Reads every card's reiki. The reply body is the array itself, and elements for which
    /// SerializeReiki returns null are skipped.
    /// </summary>
    public class GetCardReikiMsg : WebMsg
    {
        public GetCardReikiMsg() : base("player/getCardReiki") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
                m_CardReiki = new System.Collections.Generic.List<Reiki>(serializer.JasonData.list.Count);
                // One reader is reused; each element is assigned to JasonData before
                // SerializeReiki reads it.
                var reader = new GLib.GUtJsSerializeRead();
                foreach (var jsonObj in serializer.JasonData.list)
                {
                    reader.JasonData = jsonObj;
                    var reiki = MsgHelper.SerializeReiki(reader);
                    if (reiki != null)
                    {
                        m_CardReiki.Add(reiki);
                    }
                }
            }
            return true;
        }

        public System.Collections.Generic.List<Reiki> m_CardReiki;
    }

    /// <summary>
    /// 体力包领取返回
    /// </summary>
    public class GetStaminaPackageMsg : WebMsg
    {
        public GetStaminaPackageMsg() : base("player/getStaminaPackage") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
                // Starts at 2, so a reply without "result" is cast from that value. Any integer is
                // cast to StaminaPackageResult with no range check.
                int result = 2;
                serializer.Serialize("result", ref result);
                m_Result = (StaminaPackageResult)result;

                serializer.Serialize("increase", ref m_Increase);
                serializer.Serialize("stamina", ref m_Stamina);
                serializer.Serialize("package_time", ref m_PackageTime);
                serializer.Serialize("stamina_time", ref m_StaminaTime);
            }
            return true;
        }

        public StaminaPackageResult m_Result = StaminaPackageResult.Error;
        public int m_Increase = 0;
        public int m_Stamina = 0;
        public long m_PackageTime = 0;
        public long m_StaminaTime = 0;
    }

    /// <summary>
    /// Reads the inbox from "maillist" and decodes the hex-encoded UTF-8 sender, receiver, title
    /// and content.
    /// </summary>
    public class GetPersonalInboxMsg : WebMsg
    {
        public GetPersonalInboxMsg() : base("mail/inbox") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
                var jsonArray = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("maillist", ref jsonArray);

                m_List = new System.Collections.Generic.List<Mail>(jsonArray.list.Count);
                var reader = new GLib.GUtJsSerializeRead();
                foreach (var item in jsonArray.list)
                {
                    reader.JasonData = item;
                    var mail = new Mail();
                    // str is shared by the text fields. Each decode runs right after its own read,
                    // so every field takes the value just read.
                    String str = string.Empty;
                    reader.Serialize("index", ref mail.m_MailID);
                    reader.Serialize("senderid", ref mail.m_SenderID);
                    reader.Serialize("sender", ref str);
                    mail.m_Sender = GLib.GUtJsSerializeRead.HexUTF8Decode(str);
                    reader.Serialize("receiver", ref str);
                    mail.m_Receiver = GLib.GUtJsSerializeRead.HexUTF8Decode(str);
                    reader.Serialize("title", ref str);
                    mail.m_Title = GLib.GUtJsSerializeRead.HexUTF8Decode(str);
                    reader.Serialize("context", ref str);
                    mail.m_Content = GLib.GUtJsSerializeRead.HexUTF8Decode(str);
                    reader.Serialize("timeSend", ref mail.m_SendTime);
                    reader.Serialize("timeRead", ref mail.m_ReadTime);
                    reader.Serialize("isattachmentgot", ref mail.m_AttachmentGot);
                    reader.Serialize("attachmenttype", ref mail.m_Attachment.m_Type);
                    reader.Serialize("attachmentid", ref mail.m_Attachment.m_ID);
                    reader.Serialize("attachment", ref mail.m_Attachment.m_Amount);
                    mail.m_Content = GLib.GUtJsSerializeRead.HexUTF8Decode(str);
                    m_List.Add(mail);
                }

            }
            return true;
        }

        public System.Collections.Generic.List<Mail> m_List;
    }

    /// <summary>
    /// Marks a mail as read by index and reads back that index and the read time.
    /// </summary>
    public class ReadMailMsg : WebMsg
    {
        public ReadMailMsg() : base("mail/read") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)//客户端发送
            {
                serializer.Serialize("index", ref m_MailID);
            }
            else//服务器返回
            {
                m_MailID = 0;
                serializer.Serialize("index", ref m_MailID);
                m_Time = 0;
                serializer.Serialize("time", ref m_Time);
            }
            return true;
        }

        public int m_MailID = 0;
        public long m_Time = 0;
    }

	/// <summary>
	/// Takes a mail's attachment and reads back the result, the read time, and the card and reiki
	/// lists.
	/// </summary>
	public class GetAttachmentMsg : WebMsg
    {
        public GetAttachmentMsg() : base("mail/attachment") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)//客户端发送
            {
                serializer.Serialize("index", ref m_MailID);
            }
            else//服务器返回
            {
                m_MailID = 0;
                serializer.Serialize("index", ref m_MailID);
                // Falls back to OtherFault when ReadEnum cannot give a result.
                m_Result = MsgHelper.ReadEnum<AttachmentResult>(serializer, "result", AttachmentResult.OtherFault);
                m_ReadTime = 0;
                serializer.Serialize("readTime", ref m_ReadTime);

                var jsonArray = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("cards", ref jsonArray);

                m_CardList = new System.Collections.Generic.List<Card>(jsonArray.list.Count);
                var reader = new GLib.GUtJsSerializeRead();
                foreach (var item in jsonArray.list)
                {
                    reader.JasonData = item;
                    // Cards for which SerializeCard returns null are left out of m_CardList.
                    var card = MsgHelper.SerializeCard(reader);
                    if(card != null)
                    {    
                        m_CardList.Add(card);
                    }
                }

                // Like "cards", this node is created with the ARRAY type, so it has a list to
                // iterate even when "reikies" is missing.
                var jsonArrayReiki = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("reikies", ref jsonArrayReiki);

                m_CardReikis = new System.Collections.Generic.List<Reiki>();
                foreach (var item in jsonArrayReiki.list)
                {
                    reader.JasonData = item;
                    // Each reiki element adds exactly one entry, in array order, holding whatever
                    // SerializeReiki returns.
                    m_CardReikis.Add(MsgHelper.SerializeReiki(reader));
                }

            }
            return true;
        }

        public int m_MailID = 0;
        public AttachmentResult m_Result = AttachmentResult.OtherFault;
        public System.Collections.Generic.List<Card> m_CardList;
        public System.Collections.Generic.List<Reiki> m_CardReikis;
        public long m_ReadTime = 0;
    }

    /// <summary>
    /// Deletes a mail by index. The reply echoes the index and a success flag, and both are reset
    /// before reading.
    /// </summary>
    public class DeleteMailMsg : WebMsg
    {
        public DeleteMailMsg() : base("mail/delete") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)//客户端发送
            {
                serializer.Serialize("index", ref m_MailID);
            }
            else//服务器返回
            {
                m_MailID = 0;
                serializer.Serialize("index", ref m_MailID);
                m_Result = false;
                serializer.Serialize("result", ref m_Result);
            }
            return true;
        }

        public int m_MailID = 0;
        public bool m_Result = false;
    }

    /// <summary>
    /// Sends the receiver ID, name and content; nothing is read from the reply.
    /// </summary>
    public class SendMailMsg : WebMsg
    {
        public SendMailMsg() : base("mail/sendMail") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)//客户端发送
            {
                serializer.Serialize("receiverID", ref m_ReceiverID);
                serializer.Serialize("receiverName", ref m_ReceiverName);
                serializer.Serialize("content", ref m_Content);
            }
            else
            {

            }
            return true;
        }
        
        public int m_ReceiverID = 0;
        public String m_ReceiverName = string.Empty;
        public System.String m_Content = string.Empty;
    }
}
