// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// Mail, friends and contacts (shared/protocol.md §2.2 Mail and Contacts): the inbox with its
// attachments, mail between players, and friends, invitations and helpers among the accounts this
// server holds. Texts are sent as hex of UTF-8.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        private const int c_HelperCount = 10;

        private void _RegisterSocial()
        {
            _Route("mail/inbox", Need.Player, _Inbox);
            _Route("mail/read", Need.Player, _ReadMail);
            _Route("mail/attachment", Need.Player, _GetAttachment);
            _Route("mail/delete", Need.Player, _DeleteMail);
            _Route("mail/sendMail", Need.Player, _SendMail);
            _Route("contact/contactList", Need.Player, _ContactList);
            _Route("contact/helperList", Need.Player, _HelperList);
            _Route("contact/getInfo", Need.Player, _GetContactInfo);
            _Route("contact/invite", Need.Player, _Invite);
            _Route("contact/reply", Need.Player, _ReplyInvitation);
            _Route("contact/remove", Need.Player, _RemoveFriend);
        }

        // Mail

        private static JsonObject _MailJson(MailState mail)
        {
            JsonObject json = new JsonObject();
            json["index"] = mail.Index;
            json["senderid"] = mail.SenderID;
            json["sender"] = Wire.Hex(mail.Sender);
            json["receiver"] = Wire.Hex(mail.Receiver);
            json["title"] = Wire.Hex(mail.Title);
            json["context"] = Wire.Hex(mail.Content);
            json["timeSend"] = mail.TimeSend;
            json["timeRead"] = mail.TimeRead;
            json["isattachmentgot"] = mail.AttachmentGot;
            json["attachmenttype"] = mail.AttachmentType;
            json["attachmentid"] = mail.AttachmentID;
            json["attachment"] = mail.Attachment;
            return json;
        }

        private static JsonArray _MailsJson(List<MailState> mails)
        {
            JsonArray array = new JsonArray();
            foreach (MailState mail in mails)
            {
                array.Add(_MailJson(mail));
            }
            return array;
        }

        /// <summary>
        /// A system mail (sender id -1) carrying an attachment; the client fills the amount (and
        /// card name) into the content's "&lt;$t&gt;" marks.
        /// </summary>
        private static MailState _AddSystemMail(Player player, string title, int kind, int id, int amount)
        {
            MailState mail = new MailState();
            mail.Index = player.NextMailIndex++;
            mail.SenderID = -1;
            mail.Sender = "System";
            mail.Receiver = player.Name;
            mail.Title = title;
            mail.Content = kind == AttachmentKind.Card ? "<$t> x<$t>" : "x<$t>";
            mail.TimeSend = Wire.Now();
            mail.AttachmentType = kind;
            mail.AttachmentID = id;
            mail.Attachment = amount;
            player.Mails.Add(mail);
            return mail;
        }

        private static MailState _FindMail(Player player, int index)
        {
            foreach (MailState mail in player.Mails)
            {
                if (mail.Index == index)
                {
                    return mail;
                }
            }
            return null;
        }

        private JsonNode _Inbox(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["maillist"] = _MailsJson(account.Player.Mails);
            return reply;
        }

        private JsonNode _ReadMail(Request request, Account account)
        {
            MailState mail = _FindMail(account.Player, request.Int("index", 0));
            if (mail == null)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            if (mail.TimeRead == 0)
            {
                mail.TimeRead = Wire.Now();
            }
            JsonObject reply = Wire.Ok();
            reply["index"] = mail.Index;
            reply["time"] = mail.TimeRead;
            return reply;
        }

        /// <summary>
        /// Gives the mail's attachment once: currencies to the player, cards as new cards.
        /// </summary>
        private JsonNode _GetAttachment(Request request, Account account)
        {
            Player player = account.Player;
            MailState mail = _FindMail(player, request.Int("index", 0));
            if (mail == null)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            List<CardState> cards = new List<CardState>();
            List<ReikiState> reikis = new List<ReikiState>();
            int result = AttachmentResult.GotSuccess;
            if (mail.AttachmentGot)
            {
                result = AttachmentResult.OtherFault;
            }
            else if (mail.AttachmentType == AttachmentKind.Card && m_Data.IsCard(mail.AttachmentID))
            {
                for (int i = 0; i < mail.Attachment; i++)
                {
                    cards.Add(_NewCard(player, mail.AttachmentID, 1, reikis));
                }
            }
            else if (!_GiveCurrency(player, mail.AttachmentType, mail.Attachment))
            {
                result = AttachmentResult.OtherFault;
            }
            if (result == AttachmentResult.GotSuccess)
            {
                mail.AttachmentGot = true;
            }
            if (mail.TimeRead == 0)
            {
                mail.TimeRead = Wire.Now();
            }
            JsonObject reply = Wire.Ok();
            reply["index"] = mail.Index;
            reply["result"] = result;
            reply["readTime"] = mail.TimeRead;
            reply["cards"] = _CardsJson(cards);
            reply["reikies"] = _ReikisJson(reikis);
            return reply;
        }

        /// <summary>
        /// Adds an amount of a currency attachment kind; false for another kind.
        /// </summary>
        private static bool _GiveCurrency(Player player, int kind, int amount)
        {
            switch (kind)
            {
                case AttachmentKind.SilverCoin:
                    player.SilverCoin += amount;
                    return true;
                case AttachmentKind.GoldCoin:
                    player.GoldCoin += amount;
                    return true;
                case AttachmentKind.FriendshipValue:
                    player.FriendshipValue += amount;
                    return true;
                case AttachmentKind.HonorValue:
                    player.HonorValue += amount;
                    return true;
                case AttachmentKind.SpiritPower:
                    player.SpiritPower += amount;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A mail from one player to another, without attachment.
        /// </summary>
        private static void _AddPlayerMail(Account sender, Player receiver, string title, string content)
        {
            MailState mail = new MailState();
            mail.Index = receiver.NextMailIndex++;
            mail.SenderID = sender.Id;
            mail.Sender = sender.Player.Name;
            mail.Receiver = receiver.Name;
            mail.Title = title;
            mail.Content = content;
            mail.TimeSend = Wire.Now();
            receiver.Mails.Add(mail);
        }

        private JsonNode _DeleteMail(Request request, Account account)
        {
            MailState mail = _FindMail(account.Player, request.Int("index", 0));
            if (mail == null)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            account.Player.Mails.Remove(mail);
            JsonObject reply = Wire.Ok();
            reply["index"] = mail.Index;
            reply["result"] = true;
            return reply;
        }

        /// <summary>
        /// A mail to another player, by "receiverID" (account id) or else "receiverName".
        /// </summary>
        private JsonNode _SendMail(Request request, Account account)
        {
            Account receiver = _FindAccount(request.Int("receiverID", 0));
            string name = request.Str("receiverName", string.Empty);
            if (receiver == null)
            {
                foreach (Account other in m_Accounts.Values)
                {
                    if (other.Player != null && other.Player.Name == name)
                    {
                        receiver = other;
                    }
                }
            }
            if (receiver == null || receiver.Player == null)
            {
                return Wire.Fail(ErrorCode.Logical);
            }
            _AddPlayerMail(account, receiver.Player, string.Empty, request.Str("content", string.Empty));
            return Wire.Ok();
        }

        // Contacts

        /// <summary>
        /// The first card of the player's current deck, else its first card; null without cards.
        /// </summary>
        private static CardState _LeaderCard(Player player)
        {
            CardState card;
            string id = player.Groups.Count > player.CardGroupID ? player.Groups[player.CardGroupID][0] : null;
            if (id != null && player.Cards.TryGetValue(id, out card))
            {
                return card;
            }
            foreach (CardState first in player.Cards.Values)
            {
                return first;
            }
            return null;
        }

        /// <summary>
        /// The ContactInfo of another account's player.
        /// </summary>
        private static JsonObject _ContactJson(Account other, int type)
        {
            JsonObject json = new JsonObject();
            json["ContactID"] = other.Id;
            json["ContactLevel"] = other.Player.Level;
            json["ContactName"] = Wire.Hex(other.Player.Name);
            json["IsNew"] = false;
            json["AliveTime"] = other.LastLogin;
            json["LastHireTime"] = 0;
            json["LastValueGotTime"] = 0;
            json["ContactType"] = type;
            CardState card = _LeaderCard(other.Player);
            json["CardInfo"] = card != null ? _CardJson(card) : new JsonObject();
            return json;
        }

        /// <summary>
        /// One collection of a ContactPack: the accounts of ids with a player and a card.
        /// </summary>
        private JsonObject _ContactCollection(int type, List<int> ids)
        {
            JsonArray list = new JsonArray();
            foreach (int id in ids)
            {
                Account other = _FindAccount(id);
                if (other != null && other.Player != null && _LeaderCard(other.Player) != null)
                {
                    list.Add(_ContactJson(other, type));
                }
            }
            JsonObject json = new JsonObject();
            json["TypeID"] = type;
            json["List"] = list;
            return json;
        }

        private static JsonObject _ContactPack(JsonObject first, JsonObject second)
        {
            JsonArray data = new JsonArray();
            data.Add(first);
            data.Add(second);
            JsonObject reply = Wire.Ok();
            reply["TypeCount"] = data.Count;
            reply["PackData"] = data;
            return reply;
        }

        private JsonNode _ContactList(Request request, Account account)
        {
            return _ContactPack(_ContactCollection(ContactType.Friend, account.Player.Friends),
                                _ContactCollection(ContactType.Inviter, account.Player.Inviters));
        }

        /// <summary>
        /// Friends, and up to c_HelperCount other players as strangers.
        /// </summary>
        private JsonNode _HelperList(Request request, Account account)
        {
            List<int> strangers = new List<int>();
            foreach (Account other in m_Accounts.Values)
            {
                if (other != account && other.Player != null && !account.Player.Friends.Contains(other.Id) && strangers.Count < c_HelperCount)
                {
                    strangers.Add(other.Id);
                }
            }
            return _ContactPack(_ContactCollection(ContactType.Friend, account.Player.Friends),
                                _ContactCollection(ContactType.Stranger, strangers));
        }

        /// <summary>
        /// Looks a player up by account id ("param").
        /// </summary>
        private JsonNode _GetContactInfo(Request request, Account account)
        {
            int id;
            int.TryParse(request.Str("param", string.Empty), out id);
            Account other = _FindAccount(id);
            JsonObject reply = Wire.Ok();
            bool found = other != null && other != account && other.Player != null && _LeaderCard(other.Player) != null;
            reply["found"] = found;
            if (found)
            {
                reply["contactinfo"] = _ContactJson(other, account.Player.Friends.Contains(id) ? ContactType.Friend : ContactType.Stranger);
            }
            return reply;
        }

        private int _MaxFriends(Player player)
        {
            return m_Data.PlayerLevelInt(player.Level, "FriendNum", 10) + m_Data.SettingInt("FriendCapacityExtension", null, 0) * player.FriendNumExtension;
        }

        /// <summary>
        /// Invites the account "invitee" (an id): the inviter is listed among its inviters.
        /// </summary>
        private JsonNode _Invite(Request request, Account account)
        {
            int id;
            int.TryParse(request.Str("invitee", string.Empty), out id);
            Account other = _FindAccount(id);
            int result = InviteResult.Success;
            if (other == null || other == account || other.Player == null)
            {
                result = InviteResult.Failed;
            }
            else if (account.Player.Friends.Contains(id))
            {
                result = InviteResult.IsFriend;
            }
            else if (account.Player.Friends.Count >= _MaxFriends(account.Player))
            {
                result = InviteResult.InviterTooManyFriend;
            }
            else if (other.Player.Friends.Count >= _MaxFriends(other.Player))
            {
                result = InviteResult.InviteeTooManyFriend;
            }
            else if (!other.Player.Inviters.Contains(account.Id))
            {
                other.Player.Inviters.Add(account.Id);
                _AddPlayerMail(account, other.Player, "Friend request", account.Player.Name + " wants to be your friend.");
            }
            JsonObject reply = Wire.Ok();
            reply["result"] = result;
            return reply;
        }

        /// <summary>
        /// Accepts or declines the invitation of "inviter" (an id); accepting makes both friends.
        /// </summary>
        private JsonNode _ReplyInvitation(Request request, Account account)
        {
            int id;
            int.TryParse(request.Str("inviter", string.Empty), out id);
            bool accept = request.Bool("accept", false);
            Account other = _FindAccount(id);
            int result = ReplyResult.Failed;
            if (other != null && other.Player != null && account.Player.Inviters.Remove(id))
            {
                result = ReplyResult.OK;
                if (accept && !account.Player.Friends.Contains(id))
                {
                    account.Player.Friends.Add(id);
                    other.Player.Friends.Add(account.Id);
                }
            }
            JsonObject reply = Wire.Ok();
            reply["result"] = result;
            reply["inviter"] = id;
            reply["accept"] = accept;
            return reply;
        }

        private JsonNode _RemoveFriend(Request request, Account account)
        {
            string contactID = request.Str("contactid", string.Empty);
            int id;
            int.TryParse(contactID, out id);
            bool success = account.Player.Friends.Remove(id);
            Account other = _FindAccount(id);
            if (success && other != null && other.Player != null)
            {
                other.Player.Friends.Remove(account.Id);
            }
            JsonObject reply = Wire.Ok();
            reply["contactid"] = contactID;
            reply["success"] = success;
            return reply;
        }
    }
}
