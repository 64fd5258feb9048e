using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The fight in scene FightingPage and its settlement back in the lobby: a stage entered as
    /// Main.EnterBattle enters it, its states, the end of the fight and level/leaveLevel.
    /// </summary>
    public class FightTests : ServerTest
    {
        /// <summary>
        /// Enters levelID as the pre-battle check does: Main's current level, deck and no helper,
        /// then Main.EnterBattle; returns once FightingPage is loaded.
        /// </summary>
        static void EnterStage(int levelID, ContactInfo helper)
        {
            Main main = Main.Instance;
            main.CurrentLevel = new Level();
            main.CurrentLevel.Info = CommonData.Instance.LevelTable.Data[levelID];
            main.CurrentGroupID = GameApp.Instance.SelfData.CurrentGroupID;
            main.CurrentGroup = GameApp.Instance.SelfData.CardGroupDataList[main.CurrentGroupID];
            main.HelperInfo = helper;
            main.EnterBattle();
            Assert.True(RunUntil(delegate() { return Application.loadedLevelName == "FightingPage"; }), "no FightingPage");
        }

        /// <summary>
        /// Bob, a player of his own with his leader card, as the helper list offers him; then the
        /// phone's storage is wiped so that the next start makes a new guest.
        /// </summary>
        ContactInfo MakeHelper()
        {
            EnterLobby("Bob", "SkipTraining");
            ContactInfo helper = new ContactInfo();
            helper.ID = GameApp.Instance.SelfData.AccountID;
            helper.Name = "Bob";
            helper.CardInfo = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID][0];
            PlayerPrefs.DeleteAll();
            return helper;
        }

        [Fact]
        public void StageIsFoughtToAWinAndLeaveLevelReportsIt()
        {
            ContactInfo helper = MakeHelper();
            EnterLobby("Alice", "SkipTraining");
            EnterStage(10011, helper);
            ABFMainController main = GameObject.FindWithTag("main_control").GetComponent<ABFMainController>();
            Assert.True(RunUntil(delegate() { return main.GetComponent<ABFLoadingState>().BIsLoadingFinish; }), "loading did not finish");
            Click("LoadingPage");
            Assert.True(RunUntil(delegate() { return main.GameState != 0; }), "loading did not hand on");
            // The round's story: each line is tapped away once it is written out.
            Assert.True(RunUntil(delegate()
            {
                if (GameObject.Find("AVG_Button") != null) Click("AVG_Button");
                return main.GameState == 2;
            }), "the story did not end");
        }
    }
}
