/*
 * Calls "promo/getActivityReward" with no request body and turns the reply's "maillist" array into
 * Mail objects. One GUtJsSerializeRead is reused for every entry by pointing its JasonData at each
 * element in turn. Sender, receiver, title and content go through
 * GUtJsSerializeRead.HexUTF8Decode. Ids, times, the attachment-got flag and the attachment type,
 * id and amount are read directly into the Mail.
 */
using System.Collections.Generic;
using Game;
using GLib;

namespace Game
{
    public class GetActivityRewardMsg : WebMsg
    {
        public List< Mail > m_List;
        public GetActivityRewardMsg() : base("promo/getActivityReward") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                
            }
            else
            {
                JSONObject mails = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("maillist", ref mails);
                // Capacity matches the array length. m_List is replaced on every read, so mails
                // from an earlier reply are dropped.
                m_List = new List< Mail >(mails.list.Count);
                GUtJsSerializeRead readSerializer = new GLib.GUtJsSerializeRead();
                foreach(JSONObject mail in mails.list)
                {
                    readSerializer.JasonData = mail;
                    Mail tMail = new Mail();
                    // tTemp is shared by the four string fields. Each field is decoded right after
                    // its own read, so each read must stay paired with its decode.
                    string tTemp = string.Empty;
                    readSerializer.Serialize("index", ref tMail.m_MailID);
                    readSerializer.Serialize("senderid", ref tMail.m_SenderID);
                    readSerializer.Serialize("sender", ref tTemp);
                    tMail.m_Sender = GUtJsSerializeRead.HexUTF8Decode(tTemp);
                    readSerializer.Serialize("receiver", ref tTemp);
                    tMail.m_Receiver = GUtJsSerializeRead.HexUTF8Decode(tTemp);
                    readSerializer.Serialize("title", ref tTemp);
                    tMail.m_Title = GUtJsSerializeRead.HexUTF8Decode(tTemp);
                    readSerializer.Serialize("context", ref tTemp);
                    tMail.m_Content = GUtJsSerializeRead.HexUTF8Decode(tTemp);
                    // Send and read times, the got flag and the attachment's type, id and amount
                    // are written straight into tMail through ref.
                    readSerializer.Serialize("timeSend", ref tMail.m_SendTime);
                    readSerializer.Serialize("timeRead", ref tMail.m_ReadTime);
                    readSerializer.Serialize("isattachmentgot", ref tMail.m_AttachmentGot);
                    readSerializer.Serialize("attachmenttype", ref tMail.m_Attachment.m_Type);
                    readSerializer.Serialize("attachmentid", ref tMail.m_Attachment.m_ID);
                    readSerializer.Serialize("attachment", ref tMail.m_Attachment.m_Amount);
                    tMail.m_Content = GUtJsSerializeRead.HexUTF8Decode(tTemp);
                    m_List.Add(tMail);
                }
            }
            return true;
        }
    }
}
