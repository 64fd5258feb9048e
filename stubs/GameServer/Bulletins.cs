// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// Bulletins and the online event (shared/protocol.md, bulletin/getBulletins, promo/getOnlineEvent,
// promo/getOnlineReward): the bulletins are the rows of Bulletins.txt beside the server that match the
// request's language and platform and have not ended on the server's clock; a bulletin's picture is
// served at its "pic" path (a blank image: there is no art). The online event is the first row of
// OnlineEvents.txt whose reward the player has not taken: it is due once the player was online on
// that many server days.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// A blank 1x1 PNG, the picture of every bulletin.
        /// </summary>
        private static readonly byte[] s_BlankPicture = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private readonly Table m_Bulletins = Table.Load(AppContext.BaseDirectory, "Bulletins");
        private readonly Table m_OnlineEvents = Table.Load(AppContext.BaseDirectory, "OnlineEvents");

        /// <summary>
        /// Rows: kind, start, end, language (empty: all), platform (ALL: all), message, url, pic path,
        /// button text.
        /// </summary>
        private JsonNode _GetBulletins(Request request, Account account)
        {
            string language = request.Str("language", string.Empty);
            string platform = request.Str("platform", "ALL");
            long now = Wire.Now();
            JsonArray list = new JsonArray();
            foreach (string[] row in m_Bulletins.Rows)
            {
                long start = _BulletinTime(row, 1);
                long end = _BulletinTime(row, 2);
                bool forLanguage = _Cell(row, 3).Length == 0 || string.Equals(_Cell(row, 3), language, StringComparison.OrdinalIgnoreCase);
                bool forPlatform = _Cell(row, 4) == "ALL" || platform == "ALL" || string.Equals(_Cell(row, 4), platform, StringComparison.OrdinalIgnoreCase);
                if (!forLanguage || !forPlatform || now >= end)
                {
                    continue;
                }
                JsonObject bulletin = new JsonObject();
                bulletin["message"] = _Cell(row, 5);
                bulletin["url"] = _Cell(row, 6);
                bulletin["pic"] = _Cell(row, 7).Length == 0 ? string.Empty : "http://" + request.Host + "/" + _Cell(row, 7);
                bulletin["button_text"] = _Cell(row, 8);
                bulletin["kind"] = Table.Cell(row, 0, 0);
                bulletin["StartTime"] = start;
                bulletin["EndTime"] = end;
                list.Add(bulletin);
            }
            return list;
        }

        /// <summary>
        /// Answers a GET of a bulletin's picture; false for any other request.
        /// </summary>
        private bool _AnswerPicture(HttpListenerContext context, string action)
        {
            if (!action.StartsWith("bulletin/pic/", StringComparison.Ordinal))
            {
                return false;
            }
            HttpListenerResponse response = context.Response;
            response.ContentType = "image/png";
            response.ContentLength64 = s_BlankPicture.Length;
            response.OutputStream.Write(s_BlankPicture, 0, s_BlankPicture.Length);
            response.Close();
            if (Log != null)
            {
                Log.WriteLine(context.Request.HttpMethod + " " + action + " -> " + response.StatusCode + " image/png");
            }
            return true;
        }

        private static string _Cell(string[] row, int column)
        {
            return column < row.Length ? row[column] : string.Empty;
        }

        private static long _BulletinTime(string[] row, int column)
        {
            DateTimeOffset time;
            if (DateTimeOffset.TryParse(_Cell(row, column), CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return time.ToUnixTimeSeconds();
            }
            return column == 1 ? 0 : long.MaxValue;
        }

        /// <summary>
        /// The days the player was online and the online event, if one is left.
        /// </summary>
        private JsonNode _GetOnlineEvent(Request request, Account account)
        {
            _CountOnlineDay(account.Player);
            JsonObject reply = Wire.Ok();
            reply["day"] = account.Player.OnlineDays;
            JsonObject onlineEvent = _OnlineEvent(account.Player);
            if (onlineEvent != null)
            {
                reply["event"] = onlineEvent;
            }
            return reply;
        }

        /// <summary>
        /// Mails the reward of the event of day_count once it is due, and answers the next event.
        /// </summary>
        private JsonNode _GetOnlineReward(Request request, Account account)
        {
            Player player = account.Player;
            _CountOnlineDay(player);
            int dayCount = request.Int("day_count", 0);
            JsonObject reply = Wire.Ok();
            string[] row = _OnlineEventRow(player);
            if (row == null || Table.Cell(row, 0, 0) != dayCount || player.OnlineDays < dayCount)
            {
                reply["result"] = false;
                reply["msg"] = row == null ? "no online event" : "the reward is not due";
                return reply;
            }
            player.OnlineRewards.Add(dayCount);
            _AddSystemMail(player, "Online event", Table.Cell(row, 1, 0), Table.Cell(row, 2, 0), Table.Cell(row, 3, 0));
            reply["result"] = true;
            reply["msg"] = string.Empty;
            reply["day"] = player.OnlineDays;
            JsonObject next = _OnlineEvent(player);
            if (next != null)
            {
                reply["event"] = next;
            }
            return reply;
        }

        private string[] _OnlineEventRow(Player player)
        {
            foreach (string[] row in m_OnlineEvents.Rows)
            {
                if (!player.OnlineRewards.Contains(Table.Cell(row, 0, 0)))
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// The event's seconds_left: none once the player was online on enough days, else the time to
        /// the server day on which the count is reached.
        /// </summary>
        private JsonObject _OnlineEvent(Player player)
        {
            string[] row = _OnlineEventRow(player);
            if (row == null)
            {
                return null;
            }
            int required = Table.Cell(row, 0, 0);
            long secondsLeft = 0;
            if (player.OnlineDays < required)
            {
                secondsLeft = (Wire.Day(Wire.Now()) + required - player.OnlineDays) * 86400 - Wire.Now();
            }
            JsonObject onlineEvent = new JsonObject();
            onlineEvent["id"] = "online" + required;
            onlineEvent["reward_type"] = Table.Cell(row, 1, 0);
            onlineEvent["reward_id"] = Table.Cell(row, 2, 0);
            onlineEvent["reward_amount"] = Table.Cell(row, 3, 0);
            onlineEvent["seconds_left"] = secondsLeft;
            onlineEvent["required_day_count"] = required;
            return onlineEvent;
        }
    }
}
