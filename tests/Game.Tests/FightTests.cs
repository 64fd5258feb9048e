using System.Collections.Generic;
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
        /// FightingPage's loading, tapped away once done, and the round's story, each line tapped
        /// away once written out; returns the battle's controller with the fight begun.
        /// </summary>
        static ABFMainController StartFight()
        {
            ABFMainController main = GameObject.FindWithTag("main_control").GetComponent<ABFMainController>();
            Assert.True(RunUntil(delegate() { return main.GetComponent<ABFLoadingState>().BIsLoadingFinish; }), "loading did not finish");
            Click("LoadingPage");
            Assert.True(RunUntil(delegate() { return main.GameState != 0; }), "loading did not hand on");
            Assert.True(RunUntil(delegate()
            {
                if (GameObject.Find("AVG_Button") != null) Click("AVG_Button");
                return main.GameState == GameState.InGame;
            }), "the story did not end");
            return main;
        }

        /// <summary>
        /// Bob, a player of his own with his leader card, as the helper list offers him; then the
        /// phone's storage is wiped and a new guest, Alice, enters the lobby.
        /// </summary>
        void EnterLobbyWithHelper()
        {
            EnterLobby("Bob", "SkipTraining");
            m_Helper = new ContactInfo();
            m_Helper.ID = GameApp.Instance.SelfData.AccountID;
            m_Helper.Name = "Bob";
            m_Helper.CardInfo = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID][0];
            PlayerPrefs.DeleteAll();
            EnterLobby("Alice", "SkipTraining");
        }

        ContactInfo m_Helper;

        /// <summary>A tap on the object named name once it is shown and has started, as a user waits for it.</summary>
        static void TapWhenShown(string name, string failure)
        {
            Assert.True(RunUntil(delegate() { return GameObject.Find(name) != null; }), failure);
            Run(0.5f);
            Click(name);
        }

        /// <summary>A finger down on the object at path, held, as the Player's press.</summary>
        static void Press(string path, int finger)
        {
            GameObject go = GameObject.Find(path);
            UICamera.Notify(go, "OnPress", true);
            Engine.Touch(finger, UICamera.currentCamera.WorldToScreenPoint(go.transform.position), TouchPhase.Began);
        }

        /// <summary>The held finger lifted from the object at path, as the Player's release but without its tap.</summary>
        static void Release(string path, int finger)
        {
            GameObject go = GameObject.Find(path);
            Engine.Touch(finger, UICamera.currentCamera.WorldToScreenPoint(go.transform.position), TouchPhase.Ended);
            UICamera.Notify(go, "OnPress", false);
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
        /// The fight played by FightStep for up to three minutes of the game's time, however fast the
        /// machine runs it; true once it has left for the lobby.
        /// </summary>
        bool FightToTheLobby(ABFMainController main)
        {
            for (int frame = 0; frame < 30 * 180; frame++)
            {
                if (FightStep(main)) return true;
                Engine.Step(1f / 30f);
            }
            return false;
        }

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
            EnterLobbyWithHelper();
            int exp = GameApp.Instance.SelfData.Exp;
            int coins = GameApp.Instance.SelfData.SilverCoin;
            EnterStage(10011, m_Helper);
            ABFMainController main = StartFight();

            Assert.True(FightToTheLobby(main), "no win");

            // Back in the lobby the result goes to the server and the result pages show what it applied.
            Assert.True(RunUntil(delegate() { return GameObject.Find("BattleResultPage(Clone)") != null; }), "no result page");
            Run(1f);
            Assert.True(RunUntil(delegate()
            {
                // A dropped card the player never had before opens its picture, tapped away.
                if (GameObject.Find("Screen") != null) Click("Screen");
                else if (GameObject.Find("ScreenButton") != null) Click("ScreenButton");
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
            TapWhenShown("MessageBoxOK", "no answer to the invitation");
            // The first stage asks once to rate the game; its first button goes on to the lobby.
            Run(1f);
            Assert.NotNull(GameObject.Find("MessageBoxOK"));
            Click("MessageBoxOK");
            Assert.True(RunUntil(delegate() { return GameObject.Find("BattleResultManager(Clone)") == null; }), "the result pages stay");
        }

        /// <summary>Whether the bag holds a card of the card info id that is not among the ids before.</summary>
        static bool HasNewCard(List<string> before, int cardInfoID)
        {
            foreach (Card card in GameApp.Instance.SelfData.CardAlbum.Values)
                if (!before.Contains(card.ID) && card.Info.ID == cardInfoID) return true;
            return false;
        }

        [Fact]
        public void TheBossesCardAndTheFirstRoundsChestsCardAreInTheBagAfterTheWin()
        {
            EnterLobbyWithHelper();
            List<string> before = new List<string>(GameApp.Instance.SelfData.CardAlbum.Keys);
            EnterStage(10013, m_Helper);
            ABFMainController main = StartFight();
            // The first round's chest (Round ChestDropID, CardDrop) is left when the round is won.
            Instance.DropInfo drop = main.BattleInstance.ChestDropList.Find(delegate(Instance.DropInfo d) { return d.m_RoundID == 1001301; });
            Assert.NotNull(drop);
            // The boss round's drop (Round DropID, CardDrop) is carried by its boss, the round's target.
            Instance.DropInfo bossDrop = main.BattleInstance.MobDropList.Find(delegate(Instance.DropInfo d) { return d.m_RoundID == 1001302; });
            Assert.NotNull(bossDrop);
            GameObject chest = null;
            for (int frame = 0; chest == null && frame < 30 * 120; frame++)
            {
                FightStep(main);
                Engine.Step(1f / 30f);
                chest = GameObject.Find("SIT_destroy_box02(Clone)");
            }
            Assert.NotNull(chest);

            // The attack let go, the fighter walks up to the chest; within a unit of it the joystick is let
            // go, so he stops facing it, and the attack is held till the chest breaks and goes. Knocked
            // away, he walks back. A finger pressed on the joystick drags from the next frame, once the
            // joystick has taken it.
            Release("Btn1_NormalAttack", 1);
            bool attacking = false;
            for (int frame = 0; chest != null && frame < 30 * 30; frame++)
            {
                Vector3 to = chest.transform.position - main.MainPC.transform.position;
                bool near = to.magnitude < 1.2f;
                if (near != attacking)
                {
                    Release(near ? "Joystick" : "Btn1_NormalAttack", near ? 0 : 1);
                    Press(near ? "Btn1_NormalAttack" : "Joystick", near ? 1 : 0);
                    attacking = near;
                }
                else if (!near) Drag("Joystick", 0, new Vector2(to.x, to.z).normalized * 50f);
                Engine.Step(1f / 30f);
            }
            Assert.True(chest == null, "the chest was not opened");
            // FightStep holds the joystick and the attack again, as from its first frame, for the rest of the fight.
            m_Frame = 0;
            Assert.True(FightToTheLobby(main), "no win");
            Assert.True(RunUntil(delegate() { return GameApp.Instance.SelfData.LevelInstance == null; }), "the level was not left");
            Assert.True(HasNewCard(before, drop.m_CardID), "the chest's card is not in the bag");
            Assert.True(HasNewCard(before, bossDrop.m_CardID), "the boss's card is not in the bag");
        }

        [Fact]
        public void GivingUpThroughTheOptionsIsALossThatGivesNothing()
        {
            EnterLobbyWithHelper();
            int exp = GameApp.Instance.SelfData.Exp;
            int coins = GameApp.Instance.SelfData.SilverCoin;
            EnterStage(10011, m_Helper);
            StartFight();

            Click("HUD_LevelOption");
            TapWhenShown("GiveUpButton", "no options");
            TapWhenShown("QuitOKButton", "no check");

            // The lobby reports the loss; the server ends the level and gives nothing.
            Assert.True(RunUntil(delegate() { return Application.loadedLevelName == "MainPage"; }), "no lobby");
            Assert.True(RunUntil(delegate() { return GameApp.Instance.SelfData.LevelInstance == null; }), "the level was not left");
            Assert.Null(GameObject.Find("BattleResultPage(Clone)"));
            Assert.Equal(exp, GameApp.Instance.SelfData.Exp);
            Assert.Equal(coins, GameApp.Instance.SelfData.SilverCoin);
        }

        [Fact]
        public void AStartWhoseServerHoldsTheLevelResumesTheSavedFight()
        {
            EnterLobbyWithHelper();
            int exp = GameApp.Instance.SelfData.Exp;
            EnterStage(10011, m_Helper);
            ABFMainController main = StartFight();
            Run(2f);
            // The phone closes the app mid-fight: the battle is saved on the phone.
            Engine.Quit();
            Assert.True(UserSaves.HasKey("FG_SaveGame_V2"));

            // The next start finds the level unfinished on the server and goes straight back to it.
            StartProgram("SkipTraining");
            Assert.Equal("FightingPage", Application.loadedLevelName);
            Assert.True(RunUntil(delegate() { return GameObject.FindWithTag("main_control") != null; }), "no battle");
            main = GameObject.FindWithTag("main_control").GetComponent<ABFMainController>();
            Assert.True(main.IsLoadGame);
            Assert.Equal(10011, main.BattleData.LevelID);
            Assert.True(RunUntil(delegate() { return main.GetComponent<ABFLoadingState>().BIsLoadingFinish; }), "loading did not finish");
            Click("LoadingPage");
            Assert.True(RunUntil(delegate()
            {
                if (GameObject.Find("AVG_Button") != null) Click("AVG_Button");
                return main.IsLoadGameCompleted && main.GameState == GameState.InGame;
            }), "the saved fight did not resume");

            Assert.True(FightToTheLobby(main), "no win");
            Assert.True(RunUntil(delegate() { return GameObject.Find("BattleResultPage(Clone)") != null; }), "no result page");
            Assert.Equal(exp + CommonData.Instance.LevelTable.Data[10011].m_Exp, GameApp.Instance.SelfData.Exp);
        }

        [Fact]
        public void AFallenTeamIsRevivedForGoldOnceAndThenLosesTheLevel()
        {
            EnterLobbyWithHelper();
            int gold = GameApp.Instance.SelfData.GoldCoin;
            EnterStage(10011, m_Helper);
            ABFMainController main = StartFight();

            // The leader falls: the continue dialog offers a revive for ReviveFee gold.
            main.MainPC.SendMessage("OnKillOneself");
            TapWhenShown("ReviveButton", "no continue dialog");
            Assert.True(RunUntil(delegate() { return GameObject.Find("HUD_ContinueGame") == null && main.MainPC.GetComponent<CharacterAttribute>().HP > 0; }), "no revive");
            Assert.Equal(gold - CommonData.Instance.GetRevivePrice(), GameApp.Instance.SelfData.GoldCoin);

            // Falling again and refusing the revive loses the level.
            Run(1f);
            main.MainPC.SendMessage("OnKillOneself");
            TapWhenShown("NoReviveButton", "no second continue dialog");
            Assert.True(RunUntil(delegate() { return Application.loadedLevelName == "MainPage" && GameApp.Instance.SelfData.LevelInstance == null; }), "the level was not left");
            Assert.Null(GameObject.Find("BattleResultPage(Clone)"));
        }
    }
}
