// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// The server: an HttpListener on 127.0.0.1 that answers each action URL of shared/protocol.md from
// the state it keeps in memory. Requests are answered one at a time. The areas (accounts, players
// and cards, levels, mail and contacts, arena, store and events) are the other parts of this
// partial class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// The stand-in game server. Start(0) listens on a free loopback port, for tests.
    /// </summary>
    public sealed partial class Server : IDisposable
    {
        private delegate JsonNode Handler(Request request, Account account);

        /// <summary>
        /// What an action needs before its handler runs.
        /// </summary>
        private enum Need
        {
            Nothing,
            Account,
            Player,
        }

        private sealed class Route
        {
            public Handler Handler;
            public Need Need;
        }

        private readonly object m_Lock = new object();
        private readonly Dictionary<string, Route> m_Routes = new Dictionary<string, Route>();
        private readonly Dictionary<int, Account> m_Accounts = new Dictionary<int, Account>();
        private readonly Dictionary<string, Account> m_AccountsByUser = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> m_AccountsByToken = new Dictionary<string, Account>();
        private Account m_LastLogin;
        private int m_NextAccountID = 10001;
        private readonly GameData m_Data;
        private readonly Random m_Random = new Random();
        /// <summary>
        /// Replies keep their characters as they are ("+", "<"), not as \u escapes.
        /// </summary>
        private static readonly JsonSerializerOptions s_JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private HttpListener m_Listener;
        private Thread m_Thread;
        private int m_Port;

        /// <summary>
        /// Where each answered request is logged (one line each); null logs nothing.
        /// </summary>
        public TextWriter Log;

        public Server() : this(FindTablesFolder())
        {
        }

        /// <summary>
        /// A server reading the client's tables from tablesFolder (e.g. src/Resources/Table).
        /// </summary>
        public Server(string tablesFolder)
        {
            m_Data = new GameData(tablesFolder);
            _RegisterAccounts();
            _RegisterPlayers();
            _RegisterLevels();
            _RegisterSocial();
            _RegisterArena();
            _RegisterStore();
        }

        public int Port
        {
            get { return m_Port; }
        }

        /// <summary>
        /// The base URL the client's GameUrl and PortalUrl take, e.g. "http://127.0.0.1:8080/".
        /// </summary>
        public string Url
        {
            get { return "http://127.0.0.1:" + m_Port + "/"; }
        }

        /// <summary>
        /// Listens on 127.0.0.1:port (also named localhost); 0 picks a free port.
        /// </summary>
        public void Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            m_Port = port;
            m_Listener = new HttpListener();
            m_Listener.Prefixes.Add(Url);
            m_Listener.Prefixes.Add("http://localhost:" + m_Port + "/");
            m_Listener.Start();
            m_Thread = new Thread(_Serve);
            m_Thread.IsBackground = true;
            m_Thread.Name = "GameServer";
            m_Thread.Start();
        }

        public void Dispose()
        {
            if (m_Listener != null)
            {
                m_Listener.Close();
                m_Listener = null;
            }
        }

        /// <summary>
        /// src/Resources/Table, found by walking up from the current folder, then from the
        /// program's folder.
        /// </summary>
        public static string FindTablesFolder()
        {
            string[] starts = { Directory.GetCurrentDirectory(), AppContext.BaseDirectory };
            foreach (string start in starts)
            {
                DirectoryInfo dir = new DirectoryInfo(start);
                while (dir != null)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj")))
                    {
                        return Path.Combine(dir.FullName, "src", "Resources", "Table");
                    }
                    dir = dir.Parent;
                }
            }
            return Path.Combine("src", "Resources", "Table");
        }

        private void _Serve()
        {
            HttpListener listener = m_Listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    _Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GameServer: " + e);
                    try
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void _Answer(HttpListenerContext context)
        {
            if (_AnswerAsset(context))
            {
                return;
            }
            HttpListenerRequest http = context.Request;
            string action = http.Url.AbsolutePath.Trim('/');
            if (_AnswerPicture(context, action))
            {
                return;
            }
            string form;
            if (http.HttpMethod == "GET")
            {
                form = http.Url.Query.TrimStart('?');
            }
            else
            {
                using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8))
                {
                    form = reader.ReadToEnd();
                }
            }
            Request request = Request.Decode(action, form);
            request.Host = http.Url.Authority;
            string token = http.Headers["AUTH_TOKEN"];
            Cookie cookie = http.Cookies["session"];
            request.Token = !string.IsNullOrEmpty(token) ? token : cookie != null ? cookie.Value : string.Empty;

            JsonNode reply;
            lock (m_Lock)
            {
                reply = _Dispatch(request);
            }

            HttpListenerResponse response = context.Response;
            if (reply == null)
            {
                response.StatusCode = 404;
                reply = Wire.Fail(ErrorCode.Unknown);
            }
            if (request.NewToken != null)
            {
                response.Headers["TOKEN"] = request.NewToken;
                response.Headers.Add("Set-Cookie", "session=" + request.NewToken + "; Path=/");
            }
            byte[] body = Encoding.UTF8.GetBytes(reply.ToJsonString(s_JsonOptions));
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();

            if (Log != null)
            {
                JsonObject obj = reply as JsonObject;
                string code = obj != null && obj["errorcode"] != null ? obj["errorcode"].ToJsonString() : "0";
                Log.WriteLine(http.HttpMethod + " " + action + " -> " + response.StatusCode + " errorcode " + code);
            }
        }

        /// <summary>
        /// The reply of one request, or null for an action the server does not know.
        /// </summary>
        private JsonNode _Dispatch(Request request)
        {
            Route route;
            if (!m_Routes.TryGetValue(request.Action, out route))
            {
                Console.Error.WriteLine("GameServer: unknown action " + request.Action);
                return null;
            }
            Account account = null;
            if (route.Need != Need.Nothing)
            {
                if (request.Token.Length == 0)
                {
                    // A client that sends neither header nor cookie means the latest login.
                    account = m_LastLogin;
                }
                else
                {
                    m_AccountsByToken.TryGetValue(request.Token, out account);
                }
                if (account == null)
                {
                    return Wire.Fail(ErrorCode.Session);
                }
                if (route.Need == Need.Player && account.Player == null)
                {
                    return Wire.Fail(ErrorCode.Logical);
                }
            }
            return route.Handler(request, account);
        }

        private void _Route(string action, Need need, Handler handler)
        {
            Route route = new Route();
            route.Handler = handler;
            route.Need = need;
            m_Routes[action] = route;
        }

        private Account _FindAccount(int id)
        {
            Account account;
            return m_Accounts.TryGetValue(id, out account) ? account : null;
        }

        private int _RandomIndex(int count)
        {
            return m_Random.Next(count);
        }
    }
}
