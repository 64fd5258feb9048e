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
        [Fact]
        public void NewGuestCreatesAPlayerAndReachesTheLobbyWithItsName()
        {
            EnterLobby("Alice");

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
    }
}
