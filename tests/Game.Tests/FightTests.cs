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

        /// <summary>A finger down on the object at path, held, as the Player's press.</summary>
        static void Press(string path, int finger)
        {
            GameObject go = GameObject.Find(path);
            UICamera.Notify(go, "OnPress", true);
            Engine.Touch(finger, UICamera.currentCamera.WorldToScreenPoint(go.transform.position), TouchPhase.Began);
        }

        /// <summary>The held finger moved by delta pixels from the object at path, as the Player's drag.</summary>
        static void Drag(string path, int finger, Vector2 delta)
        {
            GameObject go = GameObject.Find(path);
            Vector3 at = UICamera.currentCamera.WorldToScreenPoint(go.transform.position);
            Engine.Touch(finger, new Vector2(at.x, at.y) + delta, TouchPhase.Moved);
            UICamera.Notify(go, "OnDrag", delta);
        }

        int m_Frame;

        /// <summary>
        /// One frame of a user's fight: the joystick held towards the nearest enemy and the attack
        /// button held down; true once the fight has left for the lobby.
        /// </summary>
        bool FightStep(ABFMainController main)
        {
            if (Application.loadedLevelName == "MainPage") return true;
            if (main == null || main.MainPC == null) return false;
            if (m_Frame++ == 0)
            {
                Press("Joystick", 0);
                Press("Btn1_NormalAttack", 1);
            }
            if (m_Frame % 15 == 0)
            {
                GameObject nearest = null;
                foreach (GameObject e in GameObject.FindGameObjectsWithTag("enemy"))
                    if (nearest == null || Vector3.Distance(e.transform.position, main.MainPC.transform.position) < Vector3.Distance(nearest.transform.position, main.MainPC.transform.position))
                        nearest = e;
                if (nearest != null)
                {
                    Vector3 to = nearest.transform.position - main.MainPC.transform.position;
                    Drag("Joystick", 0, to.magnitude < 0.6f ? Vector2.zero : new Vector2(to.x, to.z).normalized * 50f);
                }
            }
            return false;
        }

        [Fact]
        public void StageIsFoughtToAWinAndLeaveLevelReportsIt()
        {
            ContactInfo helper = MakeHelper();
            EnterLobby("Alice", "SkipTraining");
            int exp = GameApp.Instance.SelfData.Exp;
            int coins = GameApp.Instance.SelfData.SilverCoin;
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

            Assert.True(RunUntil(delegate() { return FightStep(main); }), "no win");

            // Back in the lobby the result goes to the server and the result pages show what it applied.
            Assert.True(RunUntil(delegate() { return GameObject.Find("BattleResultPage(Clone)") != null; }), "no result page");
            Run(1f);
            Assert.True(RunUntil(delegate()
            {
                if (GameObject.Find("ScreenButton") != null) Click("ScreenButton");
                return GameObject.Find("ConfirmButton") != null;
            }), "no confirm");
            LevelInfo level = CommonData.Instance.LevelTable.Data[10011];
            Assert.Equal(exp + level.m_Exp, GameApp.Instance.SelfData.Exp);
            Assert.True(GameApp.Instance.SelfData.SilverCoin >= coins + level.m_Money, "the level's money not given");
            Assert.Equal(level.m_Exp.ToString(), FindLabel("ExpValue"));
            Assert.Equal(GameApp.Instance.SelfData.SilverCoin.ToString(), FindLabel("Coin"));
            Click("ConfirmButton");

            // The helper, not a friend yet, is offered as one: contact/invite.
            Assert.True(RunUntil(delegate() { return GameObject.Find("HelperOKButton") != null; }), "no helper page");
            Run(1f);
            Assert.Equal("Bob", FindLabel("PlayerName"));
            Click("HelperOKButton");
            Assert.True(RunUntil(delegate() { return GameObject.Find("MessageBoxOK") != null; }), "no answer to the invitation");
            Run(1f);
            Click("MessageBoxOK");
            // The first stage asks once to rate the game; its first button goes on to the lobby.
            Run(1f);
            Assert.NotNull(GameObject.Find("MessageBoxOK"));
            Click("MessageBoxOK");
            Assert.True(RunUntil(delegate() { return GameObject.Find("BattleResultManager(Clone)") == null; }), "the result pages stay");
        }
    }
}
