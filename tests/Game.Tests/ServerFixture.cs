using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Game;
using UnityEngine;
using WebService;
using Xunit;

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
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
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

        /// <summary>
        /// A new start of the program as the Player makes it: the Config of a data folder that names this
        /// server (plus these flags), scene UpdatePage, a tap on the title, up to the name input of a new
        /// guest, the lobby of a known one, or the battle its server still holds unfinished.
        /// </summary>
        protected void StartProgram(params string[] flags)
        {
            TapStart(flags);
            Assert.True(RunUntil(delegate() { return GameObject.Find("NameInput") != null || Application.loadedLevelName == "MainPage" || Application.loadedLevelName == "FightingPage"; }), "no name input, lobby nor battle");
        }

        /// <summary>
        /// The start of StartProgram up to the tap on the title.
        /// </summary>
        protected void TapStart(params string[] flags)
        {
            UseConfig("GameUrl", Server.Url, "PortalUrl", Server.Url, "AssetsURL", Server.Url + "assets/", "Flags", "GuestLogin " + string.Join(" ", flags));
            // A new process: not initialized, and none of an earlier start's Config flags or player data.
            typeof(GameApp).GetField("_Initialized", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameApp.Instance, false);
            GameApp.Instance.Flags.Clear();
            GameApp.Instance.ResetData();
            Application.LoadLevel("UpdatePage");
            Assert.True(RunUntil(delegate() { return GameObject.Find("StartPageStartIn(Clone)") != null; }), "no start page");
            Click("StartPageStartIn(Clone)");
        }

        /// <summary>
        /// A new guest named name, made through the creation pages as the README's first run taps them, in the lobby.
        /// </summary>
        protected void EnterLobby(string name, params string[] flags)
        {
            StartProgram(flags);
            Type("NameInput", name);
            Click("OKButton");
            Assert.True(RunUntil(delegate() { return GameObject.Find("WeiButton") != null; }), "no camp page");
            Run(1f);
            Click("WeiButton");
            Run(2f);
            Click("Char2Button");
            Run(1f);
            Click("OKButton");
            Run(2f);
            Click("OKButton");
            Assert.True(RunUntil(delegate() { return Application.loadedLevelName == "MainPage" && GameObject.Find("Name") != null; }), "no lobby");
            // With no tutorial, a new player's lobby opens on the day's gift, once its reply is in.
            if (System.Array.IndexOf(flags, "SkipTraining") >= 0)
            {
                Assert.True(RunUntil(delegate() { return GameObject.Find("DailyRewardBox(Clone)") != null; }), "no daily reward page");
            }
        }

        /// <summary>
        /// The day's first lobby pages passed as a user taps them: the gift page's button takes the gift and
        /// goes on, then each bulletin's OK until the news closes and the last one's page opens.
        /// </summary>
        protected static void PassIntroPages()
        {
            if (GameObject.Find("DailyRewardBox(Clone)") != null)
            {
                Click("button");
                Run(1f);
                Click("button");
            }
            Assert.True(RunUntil(delegate() { return GameObject.Find("OnlineAnnouncementContents") != null; }), "no news");
            while (GameObject.Find("OnlineAnnouncementContents") != null)
            {
                Click("OKButton");
                Run(1f);
            }
            // The last bulletin's link opens its page once the news closes.
            Assert.True(RunUntil(delegate() { return Main.Instance.PageManager.GetTopPage().Name == "ActivityPage"; }), "the news opened no page");
        }

        /// <summary>A tap on the active object at path, as the Player's click once the object shows (a reply may bring it).</summary>
        protected static void Click(string path)
        {
            Assert.True(RunUntil(delegate() { return GameObject.Find(path) != null; }), "no active " + path);
            GameObject target = GameObject.Find(path);
            UICamera.Notify(target, "OnPress", true);
            UICamera.Notify(target, "OnPress", false);
            UICamera.Notify(target, "OnClick", null);
        }

        /// <summary>Text typed into the input at path and submitted, as the Player's type.</summary>
        protected static void Type(string path, string text)
        {
            Assert.True(RunUntil(delegate() { return GameObject.Find(path) != null; }), "no active " + path);
            GameObject target = GameObject.Find(path);
            UICamera.Notify(target, "OnSelect", true);
            UICamera.Notify(target, "OnInput", text + "\n");
        }

        /// <summary>The text of the label on the active object named name, or null.</summary>
        protected static string FindLabel(string name)
        {
            GameObject go = GameObject.Find(name);
            return go == null ? null : go.GetComponent<UILabel>().text;
        }

        public override void Dispose()
        {
            Server.Dispose();
            base.Dispose();
        }
    }
}
