// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// Accounts and login (shared/protocol.md §2.3, §3): status/publicInfo, login/login (by user name, or
// with the code of login/select_server), login/select_server, login/logout. Accounts are kept by
// login user; a login answers a session token (TOKEN header and cookie) that later requests send
// back. Logins through outside services (pelvoNo relogin, account binding, Facebook) are refused.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        private static readonly string[] s_UserKeys = { "username", "user", "userName", "user_name", "account", "name", "uid", "id" };
        private static readonly string[] s_PasswordKeys = { "password", "pass", "pwd" };

        private void _RegisterAccounts()
        {
            _Route("status/publicInfo", Need.Nothing, _PublicInfo);
            _Route("login/login", Need.Nothing, _Login);
            _Route("login/select_server", Need.Account, _SelectServer);
            _Route("login/logout", Need.Nothing, _Logout);
            _Route("login/pelvoNoUrl", Need.Nothing, _PelvoNoUrl);
            _Route("login/bindUser", Need.Account, _BindUser);
            _Route("login/bindFbUser", Need.Account, _BindFbUser);
        }

        /// <summary>
        /// No maintenance; empty URLs keep the client's configured ones.
        /// </summary>
        private JsonNode _PublicInfo(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["maintain"] = false;
            reply["maintain_info"] = string.Empty;
            reply["maintain_time"] = string.Empty;
            reply["maintain_url"] = string.Empty;
            reply["asset_url"] = string.Empty;
            reply["game_url"] = string.Empty;
            reply["portal_url"] = string.Empty;
            return reply;
        }

        /// <summary>
        /// packet.CAuth (kind, user, password, user data) signs in by user and password, making the
        /// account on first use; packet.CLoginGameServer signs in the account whose select_server
        /// code it carries.
        /// </summary>
        private JsonNode _Login(Request request, Account account)
        {
            Account found = null;
            foreach (KeyValuePair<string, JsonNode> field in request.Params)
            {
                string text = Wire.ToStr(field.Value, string.Empty);
                if (text.Length == 0)
                {
                    continue;
                }
                foreach (Account known in m_Accounts.Values)
                {
                    if (known.ServerCode == text)
                    {
                        found = known;
                        break;
                    }
                }
            }
            if (found == null)
            {
                string user = _FindString(request.Params, s_UserKeys);
                if (user.Length == 0)
                {
                    user = _FirstString(request.Params);
                }
                if (user.Length == 0)
                {
                    JsonObject refused = Wire.Ok();
                    refused["result"] = false;
                    refused["msg"] = "no user";
                    return refused;
                }
                string key = user + "\n" + _FindString(request.Params, s_PasswordKeys);
                if (!m_AccountsByUser.TryGetValue(key, out found))
                {
                    found = new Account();
                    found.Id = m_NextAccountID++;
                    found.User = user;
                    m_Accounts.Add(found.Id, found);
                    m_AccountsByUser.Add(key, found);
                }
            }
            found.ServerCode = string.Empty;
            if (found.Token.Length > 0)
            {
                m_AccountsByToken.Remove(found.Token);
            }
            found.Token = Guid.NewGuid().ToString("N");
            found.LastLogin = Wire.Now();
            m_AccountsByToken[found.Token] = found;
            m_LastLogin = found;
            request.NewToken = found.Token;

            JsonObject reply = Wire.Ok();
            reply["result"] = true;
            reply["msg"] = string.Empty;
            reply["account_id"] = found.Id;
            JsonObject server = new JsonObject();
            server["server_id"] = 1;
            server["group"] = 1;
            server["name"] = "Local";
            server["url"] = "http://" + request.Host + "/";
            server["status"] = 2;
            server["option"] = string.Empty;
            JsonArray servers = new JsonArray();
            servers.Add(server);
            reply["server_list"] = servers;
            reply["now"] = Wire.Iso(Wire.UtcNow());
            reply["utcOffset"] = 0;
            reply["pelvono_uid"] = found.Id.ToString();
            reply["pelvono_key"] = found.Token;
            reply["isbind"] = false;
            return reply;
        }

        /// <summary>
        /// This server is the only game server: its URL, and a code for the login that follows.
        /// </summary>
        private JsonNode _SelectServer(Request request, Account account)
        {
            account.ServerCode = Guid.NewGuid().ToString("N");
            JsonObject reply = Wire.Ok();
            reply["result"] = true;
            reply["msg"] = string.Empty;
            reply["url"] = "http://" + request.Host + "/";
            reply["code"] = account.ServerCode;
            return reply;
        }

        private JsonNode _Logout(Request request, Account account)
        {
            Account known;
            if (m_AccountsByToken.TryGetValue(request.Token, out known))
            {
                m_AccountsByToken.Remove(request.Token);
                known.Token = string.Empty;
                if (m_LastLogin == known)
                {
                    m_LastLogin = null;
                }
            }
            return Wire.Ok();
        }

        /// <summary>
        /// The pelvoNo relogin page is an outside service: no URL is given.
        /// </summary>
        private JsonNode _PelvoNoUrl(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["url"] = string.Empty;
            return reply;
        }

        private JsonNode _BindUser(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["result"] = false;
            reply["data"] = string.Empty;
            reply["url"] = string.Empty;
            return reply;
        }

        private JsonNode _BindFbUser(Request request, Account account)
        {
            JsonObject reply = Wire.Ok();
            reply["result"] = false;
            reply["msg"] = "not available";
            return reply;
        }

        /// <summary>
        /// The string value of the first of keys present (compared without case), or "".
        /// </summary>
        private static string _FindString(JsonObject obj, string[] keys)
        {
            foreach (string key in keys)
            {
                foreach (KeyValuePair<string, JsonNode> field in obj)
                {
                    if (string.Equals(field.Key, key, StringComparison.OrdinalIgnoreCase))
                    {
                        string text = Wire.ToStr(field.Value, string.Empty);
                        if (text.Length > 0)
                        {
                            return text;
                        }
                    }
                }
            }
            return string.Empty;
        }

        private static string _FirstString(JsonObject obj)
        {
            foreach (KeyValuePair<string, JsonNode> field in obj)
            {
                JsonValue value = field.Value as JsonValue;
                if (value != null && value.GetValueKind() == System.Text.Json.JsonValueKind.String && value.GetValue<string>().Length > 0)
                {
                    return value.GetValue<string>();
                }
            }
            return string.Empty;
        }
    }
}
