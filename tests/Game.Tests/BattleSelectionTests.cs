/*
 * Drives the battle selection through the UI against a test server and checks the client's state
 * and the server's replies. MakeHelper creates a second player over HTTP, whose player then shows
 * as the first helper, and Play reports one battle through the MessageHandler without loading the
 * fighting scene. The tests click through pages by GameObject path, and after each click they run
 * frames or wait until a target object appears. OpenCheckPage chains the clicks from the lobby to
 * the check page. The tests then compare labels, sprites and player values with the game's tables
 * and the server's results.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The battle selection as the Player taps it: the lobby's BattlePage, a chapter's stages, a
    /// helper, the check page, and from there the battle or the quick battle.
    /// </summary>
    public class BattleSelectionTests : ServerTest
    {
        /// <summary>
        /// All paths below start from this frame. An index is appended to the list paths, so
        /// Chapters + 0 + "/Button" gives ".../Page0/BattlePageItem0/Button".
        /// </summary>
        const string Frame = "UIRoot/rootPanel/TopFramePanel(Clone)/BattlePagePanel/";
        const string Chapters = Frame + "BattlePagePanelContents/SimpleScrollPanel(Clone)/Page0/BattlePageItem";
        const string Stages = Frame + "BattleRoundPagePanel/BattleRoundPagePanelContents/SimpleScrollPanel(Clone)/Page0/BattlePageItem";
        const string Helpers = Frame + "BattleRoundPagePanel/FriendSelectPagePanel/FriendSelectPageContents/SimpleScrollPanel(Clone)/Page0/FriendSelectPageItem";
        const string Check = Frame + "BattleRoundPagePanel/FriendSelectPagePanel/BattleCheckPanel/BattleCheckPanelContents/BattleCheckPanelContents(Clone)/";

        /// <summary>
        /// Another player, who shows in the helper list: signed in and made on the server as the
        /// client's login and creation pages make a player.
        /// </summary>
        void MakeHelper(string name)
        {
            using (HttpClient http = new HttpClient())
            {
                // The "N" format gives 32 hex digits with no dashes, so each call signs in as a
                // new user. This lets a test call MakeHelper more than once.
                string user = "{\"username\":\"helper-" + System.Guid.NewGuid().ToString("N") + "\"}";
                HttpResponseMessage login = http.PostAsync(Server.Url + "login/login", Form(user)).Result;
                // GetValues throws if the login reply has no TOKEN header. Every later request of
                // this client sends that token as AUTH_TOKEN.
                http.DefaultRequestHeaders.Add("AUTH_TOKEN", login.Headers.GetValues("TOKEN").First());
                string player = "{\"name\":\"" + name + "\",\"type\":2,\"initType\":\"" + GameApp.Instance.PlayerInitType + "\"}";
                // An errorcode other than 0 means the server refused the player, and the helper
                // list would then be empty.
                Assert.Contains("\"errorcode\":0", http.PostAsync(Server.Url + "player/createPlayer", Form(player)).Result.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>A new guest in the lobby, past the day's gift and news that the lobby shows first.</summary>
        void EnterLobbyPastIntro()
        {
            EnterLobby("Alice", "SkipTraining");
            PassIntroPages();
        }

        static FormUrlEncodedContent Form(string json)
        {
            // Each request sends the JSON under "params" and a fixed qid of "1".
            return new FormUrlEncodedContent(new Dictionary<string, string> { { "params", json }, { "qid", "1" } });
        }

        /// <summary>
        /// A battle of the level, won or lost, reported as the fighting scene reports it.
        /// </summary>
        static void Play(int levelID, bool won)
        {
            MessageHandler handler = GameApp.Instance.MsgHandler;
            bool done = false;
            // The listener is set before EnterLevel is sent, so a fast reply is not missed.
            // Assigning with = replaces any handler set earlier.
            handler.Listener.OnEnterLevel = delegate(WebMsg msg) { done = true; };
            handler.EnterLevel(levelID, 0, string.Empty);
            Assert.True(RunUntil(delegate() { return done; }), "level not entered");
            // The flag is reset before the second wait; otherwise it would pass at once on the
            // value left by the enter step.
            done = false;
            handler.Listener.OnLeaveLevel = delegate(WebMsg msg) { done = true; };
            // Three empty lists are sent as the battle's extra data, so the result depends only on
            // won.
            handler.LeaveLevel(won, new List<List<int>> { new List<int>(), new List<int>(), new List<int>() }, 0, false);
            Assert.True(RunUntil(delegate() { return done; }), "level not left");
        }

        /// <summary>
        /// From the lobby: the chapter, its stage, the first helper, up to the check page.
        /// </summary>
        static void OpenCheckPage(int chapter, int stage)
        {
            // Each Run(1f) gives the page time to open before the next path is searched.
            Click("BattlePage");
            Run(1f);
            // A function the won stages opened is told first, in a memo over the page.
            if (GameObject.Find("MemoButton0") != null)
            {
                Click("MemoButton0");
                Run(1f);
            }
            Click(Chapters + chapter + "/Button");
            Run(1f);
            Click(Stages + stage + "/Button");
            // The helper list comes from the server, so this waits for it instead of running a
            // fixed time.
            Assert.True(RunUntil(delegate() { return GameObject.Find(Helpers + "0/Button") != null; }), "no helper list");
            Click(Helpers + "0/Button");
            Assert.True(RunUntil(delegate() { return GameObject.Find(Check + "EnterBattle") != null; }), "no check page");
        }

        static UILabel Label(string path)
        {
            // If the path is missing, Find returns null and GetComponent throws, so the test fails
            // here.
            return GameObject.Find(path).GetComponent<UILabel>();
        }

        [Fact]
        public void AChaptersStagesComeFromTheLevelTableWithThePlayersRecords()
        {
            EnterLobbyPastIntro();
            // Winning 10011 makes it the cleared stage and opens 10012, which is the state the
            // sprite checks below expect.
            Play(10011, true);

            Click("BattlePage");
            Run(1f);
            // Chapter 0 is level group 1001 and chapter 1 is level group 1002.
            Assert.Equal(CommonData.Instance.LevelGroupTable.Data[1001].Name, Label(Chapters + "0/Title").text);
            Assert.Equal(CommonData.Instance.LevelGroupTable.Data[1002].Name, Label(Chapters + "1/Title").text);
            Click(Chapters + "0/Button");
            Run(1f);

            // The won stage is marked clear, the next one is open and new, the one after stays locked.
            Assert.Equal(CommonData.Instance.LevelTable.FindLevelInfo(10011).Name, Label(Stages + "0/Title").text);
            Assert.Equal("k02_p63", GameObject.Find(Stages + "0/ClearNew").GetComponent<UISprite>().spriteName);
            Assert.Equal(CommonData.Instance.LevelTable.FindLevelInfo(10012).Name, Label(Stages + "1/Title").text);
            Assert.Equal("k02_p64", GameObject.Find(Stages + "1/ClearNew").GetComponent<UISprite>().spriteName);
            // A locked stage has no list item at all, so Find returns null.
            Assert.Null(GameObject.Find(Stages + "2"));
        }

        [Fact]
        public void EnterBattleSendsTheStageGroupAndHelperAndStartsTheFightingScene()
        {
            MakeHelper("Helper");
            EnterLobbyPastIntro();
            int stamina = GameApp.Instance.SelfData.StaminaTotal;
            // Both keys are removed first, so the wait below and the checks after it see only the
            // values this entry sets.
            CrossSceneDataModel.Instance.objectTable.Remove("BattleInstance");
            CrossSceneDataModel.Instance.intTable.Remove("BattleState");
            OpenCheckPage(0, 0);
            Assert.Equal("Helper", Label(Check + "Helper/HelperName").text);
            // The helper is read before the click, to compare against what the battle was sent.
            ContactInfo helper = Main.Instance.HelperInfo;

            Click(Check + "EnterBattle");
            Assert.True(RunUntil(delegate() { return CrossSceneDataModel.Instance.intTable.ContainsKey("BattleState"); }), "no battle");

            Instance instance = GameApp.Instance.SelfData.LevelInstance;
            Assert.Same(instance, CrossSceneDataModel.Instance.objectTable["BattleInstance"]);
            Assert.Equal(10011, instance.m_InfoID);
            Assert.Equal(helper.ID, instance.m_HelperID);
            BattleInputData input = (BattleInputData)CrossSceneDataModel.Instance.objectTable["BattleData"];
            Assert.Equal(10011, input.LevelID);
            Assert.Equal(GameApp.Instance.SelfData.CardGroupDataList[0][0], input.Characters[0]);
            // The helper's card is expected in slot Common.MaxGeneralCardNum, the slot after the
            // player's own cards, with slot 0 holding the group's first card.
            Assert.Equal(helper.CardInfo, input.Characters[Common.MaxGeneralCardNum]);
            Assert.Equal(0, CrossSceneDataModel.Instance.intTable["BattleState"]);
            // The server takes the stage's stamina when the level is entered.
            Assert.True(GameApp.Instance.SelfData.StaminaTotal < stamina);
        }

        [Fact]
        public void AGroupWithNoLeaderIsRefusedOnACampStageWithTheCampMessage()
        {
            MakeHelper("Helper");
            EnterLobbyPastIntro();
            Click("BattlePage");
            Run(1f);
            // Selecting camp 1 changes which chapters the list shows, as the m_Camp check below
            // confirms.
            Click(Frame + "BattlePagePanelContents/Ani_Top/Camps/Camp1");
            Run(1f);
            Click(Chapters + "0/Button");
            Run(1f);
            Assert.Equal(1, Main.Instance.CurrentLevelGroup.Info.m_Camp);
            Click(Stages + "0/Button");
            Assert.True(RunUntil(delegate() { return GameObject.Find(Helpers + "0/Button") != null; }), "no helper list");
            Click(Helpers + "0/Button");
            Assert.True(RunUntil(delegate() { return GameObject.Find(Check + "EnterBattle") != null; }), "no check page");

            // RightButton moves to the next card group, which the test expects to have no leader.
            Click(Check + "MyGroup/ScrollPanel/RightButton");
            Run(1f);
            Click(Check + "EnterBattle");
            Run(1f);
            // Message 5000337 is filled in with string 5000338.
            string message = string.Format(MainUIGeneral.FormatString(5000337), MainUIGeneral.FormatString(5000338));
            Assert.Equal(message, FindLabel("Information"));
            // The refusal happens before any level is entered, so the player has no level
            // instance.
            Assert.Null(GameApp.Instance.SelfData.LevelInstance);
        }

        [Fact]
        public void AQuickBattlesMoneyExpAndStaminaAreAppliedToThePlayer()
        {
            MakeHelper("Helper");
            EnterLobbyPastIntro();
            Play(10011, true);
            Play(10012, true);
            Play(10013, true);
            PlayerData player = GameApp.Instance.SelfData;
            // Silver, exp and stamina are recorded after the three wins, so the checks below
            // measure only the quick battle.
            int silver = player.SilverCoin;
            int exp = player.Exp;
            int stamina = player.StaminaTotal;
            OpenCheckPage(0, 0);

            // With the server's QuickBattle flag the report button starts the quick battle.
            Click(Check + "Report");
            string page = Frame + "BattleRoundPagePanel/FriendSelectPagePanel/BattleCheckPanel/QuickBattlePagePanel/QuickBattlePageContents/";
            Assert.True(RunUntil(delegate() { return GameObject.Find(page + "OKButton") != null; }), "no quick battle result");

            LevelInfo level = CommonData.Instance.LevelTable.FindLevelInfo(10011);
            // For example, if level 10011 gives 100 money, the label reads string 5000052 followed
            // by " +100".
            Assert.Equal(CommonData.Instance.TranslatedString(5000052) + " +" + level.m_Money, Label(page + "Money").text);
            Assert.Equal(silver + level.m_Money, player.SilverCoin);
            Assert.Equal(exp + level.m_Exp, player.Exp);
            Assert.Equal(1, player.QuickBattleTimes);
            Assert.True(player.StaminaTotal < stamina);

            // After OK the check page returns, and it can be used again.
            Click(page + "OKButton");
            Assert.True(RunUntil(delegate() { return GameObject.Find(Check + "EnterBattle") != null; }), "not back on the check page");
        }

        [Fact]
        public void AStageTheStaminaDoesNotCoverOffersTheRecoveryForGold()
        {
            EnterLobbyPastIntro();
            PlayerData player = GameApp.Instance.SelfData;
            Level stage = player.GetAvaliableLevels(0, 0)[0].LevelList[0];
            // Lost battles spend the stamina as the server counts it, and give no exp.
            for (int i = 0; i < 30 && player.StaminaTotal >= stage.StaminaCost; i++)
            {
                Play(stage.Info.m_ID, false);
            }
            int stamina = player.StaminaTotal;
            int gold = player.GoldCoin;
            Assert.True(stamina < stage.StaminaCost);

            Click("BattlePage");
            Run(1f);
            Click(Chapters + "0/Button");
            Run(1f);
            Click(Stages + "0/Button");
            Run(0.5f);
            // For example, a MaxStamina of 60 with a lower bound of 100 gives a recovery of 100.
            int recovered = System.Math.Max(player.MaxStamina, CommonData.Instance.StaminaRecoveryLowerBound());
            Assert.Equal(string.Format(MainUIGeneral.FormatString(5000039), CommonData.Instance.StaminaPrice(), recovered), FindLabel("Information"));
            Click("MessageBoxOK");
            // Gold is only deducted once the server confirms the purchase, so the test waits for
            // that change.
            Assert.True(RunUntil(delegate() { return player.GoldCoin < gold; }), "no recovery bought");

            Assert.Equal(gold - CommonData.Instance.StaminaPrice(), player.GoldCoin);
            Assert.Equal(stamina + recovered, player.StaminaTotal);
            // The stage click only offered the recovery, so the helper list did not open.
            Assert.Null(GameObject.Find(Helpers + "0"));
        }

        [Fact]
        public void AnEventStagesEntryShowsItsPriceAndOpenTimeAndIsBoughtForItsPrice()
        {
            EnterLobbyPastIntro();
            PlayerData player = GameApp.Instance.SelfData;
            int money = player.SilverCoin;
            // ActivityPage's second item is Activity 4: bought for 500 money, open for 3600 s once bought.
            Click(Frame + "BattlePagePanelContents/SimpleScrollPanel(Clone)/Page0/ActivityPageItem1/Button");
            // The purchase box is built after the click, so the test waits for its label.
            Assert.True(RunUntil(delegate() { return GameObject.Find(Frame + "PurchaseInfo(Clone)/Content/Info") != null; }), "no purchase box");
            string info = Label(Frame + "PurchaseInfo(Clone)/Content/Info").text;
            // Message 5024022 is checked with the price 500. The next line checks the open time:
            // string 5024003 followed by message 5024006 formatted with 1.
            Assert.Contains(string.Format(MainUIGeneral.FormatString(5024022), 500), info);
            Assert.Contains(MainUIGeneral.FormatString(5024003) + string.Format(MainUIGeneral.FormatString(5024006), 1), info);

            Click(Frame + "PurchaseInfo(Clone)/Content/OKButton");
            // The test waits for the server to take the money, then checks the exact price was
            // deducted.
            Assert.True(RunUntil(delegate() { return player.SilverCoin < money; }), "the entry was not bought");
            Assert.Equal(money - 500, player.SilverCoin);
        }
    }
}
