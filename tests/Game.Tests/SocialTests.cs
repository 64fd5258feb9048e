/*
 * UI-driven tests of the rate-app reward, promo codes, mail attachments, friend invitations and
 * arena fights, run against the in-process server. Each test builds its players through EnterLobby
 * and moves between pages with Tap, which waits for the target object and then runs one more
 * second of frames. A second player is made by dropping the stored guest name so the next start
 * creates a new guest. SwitchTo restores an earlier name and starts the program again as that
 * player. Results are read both from GameApp's SelfData and from labels on screen, and server
 * messages are compared against CommonData.TranslatedString of their ids.
 */
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Mail, friends, the system menu and the arena as the Player taps them, against the stand-in
    /// server in-process; a second player is a second guest on the same server.
    /// </summary>
    public class SocialTests : ServerTest
    {
        /// <summary>
        /// RateApp appends an index and a child to this path; item 4's button is the one it taps.
        /// </summary>
        const string SystemItems = "UIRoot/rootPanel/TopFramePanel(Clone)/SystemPagePanel/SystemPageContents/SimpleScrollPanel(Clone)/Page0/SystemPageItem";

        /// <summary>A tap, then a second for the page's leave and enter.</summary>
        static void Tap(string path)
        {
            Click(path);
            Run(1f);
        }

        /// <summary>
        /// Another guest on the same server: the phone's guest account is forgotten, a new one
        /// made; returns the first guest's account name, for SwitchTo.
        /// </summary>
        string NewGuest(string name)
        {
            // The start flow logs in with the guest name stored under this key, so deleting it
            // makes the next EnterLobby create a new account; the returned name lets SwitchTo log
            // back in as the first guest.
            string first = PlayerPrefs.GetString("Username_Guest");
            PlayerPrefs.DeleteKey("Username_Guest");
            EnterLobby(name, "SkipTraining");
            return first;
        }

        void SwitchTo(string guest)
        {
            PlayerPrefs.SetString("Username_Guest", guest);
            // The restored name belongs to a player who already exists, so StartProgram stops at
            // the lobby and not at the name input.
            StartProgram("SkipTraining");
            Assert.True(RunUntil(delegate() { return Application.loadedLevelName == "MainPage" && GameObject.Find("Name") != null; }), "no lobby");
            Run(1f);
            // A returning player's lobby opens on the day's gift and news pages, which have to be
            // cleared before other taps.
            PassIntroPages();
        }

        /// <summary>The mail list's item whose label child reads text (mails of one second come in any order), or null.</summary>
        static string MailItem(string child, string text)
        {
            // Items are probed from MailPageItem0 upward and the scan stops at the first missing
            // index, so only a contiguous run from 0 is searched.
            for (int i = 0; GameObject.Find("MailPageItem" + i) != null; i++)
            {
                if (Label("MailPageItem" + i, child) == text) return "MailPageItem" + i;
            }
            return null;
        }

        static string Label(string item, string child)
        {
            // Requires the item to exist and to have a child with a UILabel under that name.
            return GameObject.Find(item).transform.Find(child).GetComponent<UILabel>().text;
        }

        void RateApp()
        {
            Tap(SystemItems + "4/Button");
            Assert.True(RunUntil(delegate() { return GameObject.Find("MessageBoxOK") != null; }), "no answer to the rating");
            // The extra half second lets the message box fill its Information label before the
            // caller reads it.
            Run(0.5f);
        }

        [Fact]
        public void TheRateAppRewardIsMailedOnceAndRefusedTheSecondTime()
        {
            EnterLobby("Alice", "SkipTraining");
            Tap("SystemPage");
            RateApp();
            // The first rating gets message 5001209 and the second gets 5001210.
            Assert.Equal(CommonData.Instance.TranslatedString(5001209), FindLabel("Information"));
            Tap("MessageBoxOK");
            RateApp();
            Assert.Equal(CommonData.Instance.TranslatedString(5001210), FindLabel("Information"));
            Tap("MessageBoxOK");

            // A single promotion mail means the refused second rating mailed nothing.
            Assert.Equal(1, PromotionMails());
        }

        /// <summary>The inbox opened from the lobby: how many of its mails are the server's promotions.</summary>
        static int PromotionMails()
        {
            Tap("MailListPage");
            Assert.True(RunUntil(delegate() { return GameObject.Find("MailPageItem0") != null; }), "no mail");
            int promotions = 0;
            // Mails are counted from SelfData.Inbox; opening the list only serves to wait until
            // the inbox has been fetched.
            foreach (Mail mail in GameApp.Instance.SelfData.Inbox.Values)
            {
                if (mail.Title == "Promotion") promotions++;
            }
            return promotions;
        }

        /// <summary>The server's result of promo/redeemReward for the code, sent through MessageHandler.</summary>
        static int Redeem(string code)
        {
            // Starting from -1 makes RunUntil wait for the reply, because the wait ends once the
            // result is 0 or more.
            int result = -1;
            GameApp.Instance.MsgHandler.Listener.OnRedeemReward = delegate(WebMsg msg) { result = (msg as PromoCodeRedeemMsg).m_iResult; };
            GameApp.Instance.MsgHandler.GetPromoCodeReward(code);
            Assert.True(RunUntil(delegate() { return result >= 0; }), "no answer to the code");
            return result;
        }

        [Fact]
        public void AListedPromoCodeIsMailedOnceAndRefusedTheSecondTime()
        {
            EnterLobby("Alice", "SkipTraining");
            Assert.Equal((int)PromoCodeRedeemKind.OK, Redeem("WELCOME"));
            Assert.Equal((int)PromoCodeRedeemKind.Redeemed, Redeem("WELCOME"));

            // The mail list asks the server again only 30 s after the log-in's inbox.
            Run(30f);
            Assert.Equal(1, PromotionMails());
        }

        [Fact]
        public void AMailsGoldIsTakenOnceIntoThePlayersGold()
        {
            EnterLobby("Alice", "SkipTraining");
            // The gold is read before the reward, so after it the expected total is this plus the
            // attachment; for example, 100 gold and a 50-gold attachment should give 150 in both
            // SelfData and the Gold label.
            int gold = GameApp.Instance.SelfData.GoldCoin;
            Tap("SystemPage");
            RateApp();
            Tap("MessageBoxOK");
            Tap("MailListPage");
            Assert.True(RunUntil(delegate() { return GameObject.Find("MailPageItem0") != null; }), "no mail");
            Tap(MailItem("Subject", "Promotion"));
            Assert.Equal("Promotion", Main.Instance.CurrentMail.Title);
            Click("GetButton");
            // The GetButton disappearing is the sign that the attachment was taken.
            Assert.True(RunUntil(delegate() { return GameObject.Find("GetButton") == null; }), "the attachment was not taken");

            int amount = Main.Instance.CurrentMail.m_Attachment.m_Amount;
            Assert.True(amount > 0);
            Assert.Equal(gold + amount, GameApp.Instance.SelfData.GoldCoin);
            Assert.Equal((gold + amount).ToString(), FindLabel("Gold"));
            Assert.True(Main.Instance.CurrentMail.AttachmentGot);
        }

        [Fact]
        public void APlayerFoundByIdIsInvitedAndAcceptsAndBothAreFriends()
        {
            EnterLobby("Alice", "SkipTraining");
            string aliceID = GameApp.Instance.SelfData.Account.ToString();
            // After this call Bob is the one logged in, and alice holds Alice's stored guest name.
            string alice = NewGuest("Bob");
            string bobID = GameApp.Instance.SelfData.Account.ToString();

            Tap("FriendPage");
            Tap("SearchButton");
            // The test expects no player to hold this id, so the search answers with message
            // 5000942.
            Type("IDInput", "999999");
            Click("SearchButton");
            Assert.True(RunUntil(delegate() { return GameObject.Find("MessageBoxOK") != null; }), "no answer to the search");
            Run(0.5f);
            Assert.Equal(CommonData.Instance.TranslatedString(5000942), FindLabel("Information"));
            Tap("MessageBoxOK");

            // The text is set without being submitted, and the click on SearchButton then sends
            // the search for Alice's id.
            GameObject.Find("IDInput").GetComponent<UIInput>().text = aliceID;
            Click("SearchButton");
            Assert.True(RunUntil(delegate() { return GameObject.Find("OKButton") != null; }), "no invitation dialog");
            Run(0.5f);
            Tap("OKButton");
            Assert.True(RunUntil(delegate() { return GameObject.Find("MessageBoxOK") != null; }), "no answer to the invitation");
            Run(0.5f);
            Assert.Equal(CommonData.Instance.TranslatedString(5000927), FindLabel("Information"));

            SwitchTo(alice);
            // Bob's invitation reaches Alice's Inviters through her login.
            Assert.Equal(bobID, GameApp.Instance.SelfData.Inviters.ToList()[0].ID);
            Tap("FriendPage");
            Tap("RequestButton");
            Assert.Equal("Bob", Label("FriendSelectPageItem0", "Title"));
            Click("Accept");
            // Accepting moves Bob out of Inviters and into Friends, which the next two asserts
            // check.
            Assert.True(RunUntil(delegate() { return GameApp.Instance.SelfData.Friends.ToList().Count == 1; }), "not accepted");
            Assert.Empty(GameApp.Instance.SelfData.Inviters.ToList());
            Assert.Equal(bobID, GameApp.Instance.SelfData.Friends.ToList()[0].ID);

            Tap("MailListPage");
            Assert.True(RunUntil(delegate() { return GameObject.Find("MailPageItem0") != null; }), "no mail of the request");
            // Alice also gets a mail about the request, found by its Name label reading Bob.
            Assert.NotNull(MailItem("Name", "Bob"));
        }
        /// <summary>From the lobby, the arena's opponent (another player) fought: up to scene FightingPage.</summary>
        static void EnterArenaFight()
        {
            Tap("ArenaPage");
            Tap("ArenaPageButton_3");
            Assert.True(RunUntil(delegate() { return GameObject.Find("EnterButton") != null; }), "no opponent");
            Click("EnterButton");
            Assert.True(RunUntil(delegate() { return Application.loadedLevelName == "FightingPage"; }), "no fight");
        }

        /// <summary>The arena fight entered, won, up to its result page.</summary>
        static void WinArenaFight()
        {
            // The fight scene's controller is found through the "main_control" tag.
            ABFMainController main = GameObject.FindWithTag("main_control").GetComponent<ABFMainController>();
            Assert.True(RunUntil(delegate() { return main.GetComponent<ABFLoadingState>().BIsLoadingFinish; }), "loading did not finish");
            Click("LoadingPage");
            // QuitFighting(true) is only called once GameState has reached 2.
            Assert.True(RunUntil(delegate() { return main.GameState == 2; }), "the fight did not start");
            main.QuitFighting(true);
            Assert.True(RunUntil(delegate() { return GameObject.Find("ArenaBattleResultPageContents(Clone)") != null; }), "no arena result");
        }

        [Fact]
        public void AnArenaFightAgainstAnotherPlayerSpendsVitalityAndItsWinAddsHonor()
        {
            EnterLobby("Bob", "SkipTraining");
            // Bob is the only other player on this server, so Alice's arena opponent is Bob.
            NewGuest("Alice");
            int vitality = GameApp.Instance.SelfData.Vitality;
            int honor = GameApp.Instance.SelfData.HonorValue;
            EnterArenaFight();
            Assert.Equal("Bob", GameApp.Instance.SelfData.EnemyGladiator.Name);
            // Entering the fight takes the vitality cost from GameSettings.
            Assert.Equal(vitality - CommonData.Instance.GameSettings.GetVitalityCost(), GameApp.Instance.SelfData.Vitality);

            WinArenaFight();
            // The day's event is on the record from the log-in, so its first fight is counted.
            GladiatorInfo record = GameApp.Instance.SelfData.GetPVPScoreRecord(GameApp.Instance.ActivityData.GetAvailablePVPEvent().m_EventID);
            Assert.Equal(1, record.BattleCount);
            Assert.Equal(1, record.Victory);
            Run(0.5f);
            Assert.True(GameApp.Instance.SelfData.HonorValue > honor);
            // The Honor label shows the honor gained, formatted through string 5001542.
            Assert.Equal(string.Format(MainUIGeneral.FormatString(5001542), GameApp.Instance.SelfData.HonorValue - honor), FindLabel("Honor"));
            Assert.Null(GameApp.Instance.SelfData.LevelInstance);
        }
    }
}
