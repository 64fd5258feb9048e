using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Game;
using UnityEngine;
using WebService;

namespace Game.Tests
{
    /// <summary>
    /// A fresh engine and the stand-in game server in-process: the client is initialized from its
    /// Config and pointed at the server's free port through GameApp.SetGameUrl.
    /// </summary>
    public abstract class ServerTest : EngineTest
    {
        protected readonly GameServer.Server Server;

        protected ServerTest()
        {
            Server = new GameServer.Server(Path.Combine(AppContext.BaseDirectory, "Resources", "Table"));
            Server.Start(0);
        }

        /// <summary>
        /// The start as UpdatePage and UIAssetUpdate run it: no player data yet, the Config (from the
        /// data folder), the tables, the data version the requests carry; then the client points at
        /// the server.
        /// </summary>
        protected void StartClient()
        {
            GameApp.Instance.ResetData();
            GameApp.Instance.Initialize();
            LoadTables();
            GameApp.Instance.SetGameUrl(Server.Url);
        }

        /// <summary>
        /// The tables load once a process, as in the game.
        /// </summary>
        protected static void LoadTables()
        {
            CommonData.Instance.LoadDataFromResource();
            if (!CommonData.Instance.CachedDataLoaded)
            {
                CommonData.Instance.LoadDataFromCache();
            }
            GameApp.Instance.DataVersion = CommonData.Instance.DataVersionTable.Version;
        }

        /// <summary>
        /// A data folder holding copies of Resources and Scenes whose Config sets these keys to these
        /// values (key, value, key, value…).
        /// </summary>
        protected void UseConfig(params string[] keysAndValues)
        {
            string folder = Path.Combine(StorageFolder, "data");
            foreach (string part in new string[] { "Resources", "Scenes" })
                CopyFolder(Path.Combine(AppContext.BaseDirectory, part), Path.Combine(folder, part));
            string config = Path.Combine(folder, "Resources", "Config", "Config.txt");
            string text = File.ReadAllText(config);
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
                text = Regex.Replace(text, "(?m)^" + keysAndValues[i] + " = .*$", keysAndValues[i] + " = " + keysAndValues[i + 1]);
            File.WriteAllText(config, text);
            Engine.DataPath = folder;
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>
        /// Runs frames until done is true or ten seconds of real time have passed; the replies
        /// come over real HTTP.
        /// </summary>
        protected static bool RunUntil(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.ElapsedMilliseconds > 10000) return false;
                Engine.Step(1f / 30f);
                Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>
        /// Signs in as a guest the way LoginPage.AuthByGame does and returns the account id.
        /// </summary>
        protected static int Login(string username)
        {
            CWebServiceResult reply = null;
            CWebService.Request("login/login", Guid.NewGuid().ToString(), new packet.CAuth((int)LoginKind.Guest, username, string.Empty, string.Empty),
                delegate(CWebServiceResult result) { reply = result; });
            Xunit.Assert.True(RunUntil(delegate() { return reply != null; }), "login/login got no reply");
            Xunit.Assert.True(reply.jsonValue.Get<bool>("result", false), "login refused: " + reply.Error);
            return reply.jsonValue.Get<int>("account_id");
        }

        public override void Dispose()
        {
            Server.Dispose();
            base.Dispose();
        }
    }
}
