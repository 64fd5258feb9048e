using System.Reflection;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The first job, as the Player joins it: scene UpdatePage on the engine, the stand-in server in-process, and the
    /// user's taps and typing delivered through UICamera.Notify.
    /// </summary>
    public class BootTests : ServerTest
    {
        /// <summary>A new start of the program: the Config of a data folder that names this server.</summary>
        void StartProgram()
        {
            UseConfig("GameUrl", Server.Url, "PortalUrl", Server.Url);
            typeof(GameApp).GetField("_Initialized", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameApp.Instance, false);
            Application.LoadLevel("UpdatePage");
            Assert.True(RunUntil(delegate() { return GameObject.Find("StartPageStartIn(Clone)") != null; }), "no start page");
            Click("StartPageStartIn(Clone)");
            Assert.True(RunUntil(delegate() { return GameObject.Find("NameInput") != null; }), "no name input");
        }

        static void Click(string path)
        {
            GameObject target = GameObject.Find(path);
            Assert.True(target != null, "no active " + path);
            UICamera.Notify(target, "OnPress", true);
            UICamera.Notify(target, "OnPress", false);
            UICamera.Notify(target, "OnClick", null);
        }

        static void Type(string path, string text)
        {
            GameObject target = GameObject.Find(path);
            Assert.True(target != null, "no active " + path);
            UICamera.Notify(target, "OnSelect", true);
            UICamera.Notify(target, "OnInput", text + "\n");
        }

        [Fact]
        public void NewGuestCreatesAPlayerAndReachesTheLobbyWithItsName()
        {
            StartProgram();
            Type("NameInput", "Alice");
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
            Assert.Equal("Alice", FindLabel("Name"));
            Assert.Equal("Alice", GameApp.Instance.SelfData.Name);
        }

        [Fact]
        public void RefusedNamesShowTheGamesMessageAndTheUserTriesAgain()
        {
            StartProgram();
            Click("OKButton");
            Assert.True(RunUntil(delegate() { return GameObject.Find("MessageBoxOK") != null; }), "no message");
            Run(0.5f);
            Assert.Equal(string.Format(MainUIGeneral.FormatString(5001032), string.Empty), FindLabel("Information"));
            Click("MessageBoxOK");
            Run(1f);
            Assert.Null(GameObject.Find("MessageBoxOK"));

            Type("NameInput", "Bob");
            Click("OKButton");
            Assert.True(RunUntil(delegate() { return GameObject.Find("WeiButton") != null; }), "no camp page after a good name");
        }

        static string FindLabel(string name)
        {
            GameObject go = GameObject.Find(name);
            return go == null ? null : go.GetComponent<UILabel>().text;
        }
    }
}
