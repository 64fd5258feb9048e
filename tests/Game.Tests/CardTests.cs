/*
 * Drives the card features through the lobby's pages the way a user taps them. Each test logs in a
 * new player, then makes cards directly on the server by calling its private card factory through
 * reflection, and refetches the album and reikis so the client can show them. It then opens a menu
 * page, taps card buttons and named buttons, and waits until the server's player and the client's
 * SelfData agree. m_Player is the shared handle on the server's copy of the player, so
 * EnterLobbyWithCards must run before Give or any assertion on m_Player. Fees and prices are
 * worked out with the client's own formulas and activity bonuses, then compared with the server's
 * coin balance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The card jobs as the Player taps them, from the lobby's card menu and deck page, against the
    /// stand-in server: each page's request and its reply on the player, and the refusals.
    /// </summary>
    public class CardTests : ServerTest
    {
        /// <summary>
        /// The server's own record of the player, read directly rather than through replies, so a
        /// test can check the server side apart from the client's copy. It stays null until
        /// EnterLobbyWithCards has run.
        /// </summary>
        GameServer.Player m_Player;

        /// <summary>
        /// A new player in the lobby who also got cards of these info ids (at level 1), as cards won
        /// since, with the album and reikis fetched again as the log-in fetches them.
        /// </summary>
        List<string> EnterLobbyWithCards(params int[] infoIDs)
        {
            // No cards of an earlier test's player: the data a new log-in starts from.
            GameApp.Instance.ResetData();
            EnterLobby("Alice", "SkipTraining");
            // Reads the server's private m_Accounts dictionary and keeps the player of the last
            // account enumerated. If more than one account were present, which player is kept
            // would depend on the dictionary's order.
            foreach (object account in ((System.Collections.IDictionary)typeof(GameServer.Server)
                .GetField("m_Accounts", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Server)).Values)
                m_Player = ((GameServer.Account)account).Player;
            // The ids come back in the order of infoIDs, so callers index them as ids[0], ids[1].
            // A repeated info id, as in (3002, 3002), gives two separate cards with different ids.
            List<string> ids = new List<string>();
            foreach (int infoID in infoIDs)
                ids.Add(Give(infoID, 1));
            // Cards made on the server reach the client only through these fetches, so without
            // this step the pages would not show them.
            Fetch();
            return ids;
        }

        /// <summary>A card the server gives the player through its own _NewCard.</summary>
        string Give(int infoID, int level)
        {
            // The server method is given the player, the info id, the level and an empty reiki
            // list. The returned CardState's Id is the value the client later exposes as Card.ID.
            MethodInfo newCard = typeof(GameServer.Server).GetMethod("_NewCard", BindingFlags.Instance | BindingFlags.NonPublic);
            GameServer.CardState card = (GameServer.CardState)newCard.Invoke(Server, new object[] { m_Player, infoID, level, new List<GameServer.ReikiState>() });
            return card.Id;
        }

        static void Fetch()
        {
            // Both requests are sent before either is waited on, and the counter reaches 2 only
            // once both callbacks have run. A false result from RunUntil fails the test with "no
            // album".
            int replies = 0;
            GameApp.Instance.MsgHandler.GetCardAlbum(delegate(WebMsg msg) { replies++; });
            GameApp.Instance.MsgHandler.GetCardReiki(delegate(WebMsg msg) { replies++; });
            Assert.True(RunUntil(delegate() { return replies == 2; }), "no album");
        }

        /// <summary>A tap on the shown card button of the card with this id.</summary>
        static void ClickCard(string id)
        {
            // Only active buttons are matched, because hidden pages can still hold a CardButton
            // for the same card. The first match is tapped, and the short run lets the page react
            // before the next step.
            foreach (CardButton button in UnityEngine.Object.FindObjectsOfType<CardButton>())
            {
                if (button.gameObject.activeInHierarchy && button.ButtonCard != null && button.ButtonCard.ID == id)
                {
                    UICamera.Notify(button.gameObject, "OnClick", null);
                    Run(0.3f);
                    return;
                }
            }
            // Reached only when no visible button shows this card, for example when it is on a
            // selector page that is not currently shown.
            Assert.Fail("no button of card " + id);
        }

        /// <summary>A card picked in a selector and confirmed on its sample page.</summary>
        static void Choose(string id)
        {
            // Picking a card opens its sample page, and that page's OKButton confirms the pick.
            ClickCard(id);
            Click("OKButton");
            Run(1.5f);
        }

        /// <summary>Cards picked in a selector of several and the selector's OK.</summary>
        static void ChooseSeveral(params string[] ids)
        {
            // Every card is tapped before the selector's single Button_OK, so the selection is
            // sent as one group.
            foreach (string id in ids)
                ClickCard(id);
            Click("Button_OK");
            Run(1f);
        }

        /// <summary>
        /// The lobby's card menu has to be opened before any of its items can be tapped, and each
        /// step gets time for its page to appear.
        /// </summary>
        static void Open(string menuItem)
        {
            Click("CardSystemPage");
            Run(1f);
            Click(menuItem);
            Run(1.5f);
        }

        /// <summary>The cards the selector's first page shows, in their order.</summary>
        static List<Card> ShownCards()
        {
            // The key is the number after "CardButton" in the button's name, so the
            // SortedDictionary gives slot order. For example, CardButton2 sorts before
            // CardButton10, which a string sort would reverse. Only buttons whose parent is
            // "Page0" count, and int.Parse throws if a name's suffix is not a number.
            SortedDictionary<int, Card> shown = new SortedDictionary<int, Card>();
            foreach (CardButton button in UnityEngine.Object.FindObjectsOfType<CardButton>())
                if (button.gameObject.activeInHierarchy && button.ButtonCard != null && button.transform.parent.name == "Page0")
                    shown[int.Parse(button.name.Substring("CardButton".Length))] = button.ButtonCard;
            return new List<Card>(shown.Values);
        }

        [Fact]
        public void EachSortButtonOrdersTheBagByTheSortTypeOfItsPlace()
        {
            EnterLobbyWithCards(1001, 1004, 3001, 3003);
            Open("ListButton2");
            // SortBtn1 is SortType.HP, the first; 6 to 8 (camp, generals, equipment) order by kind.
            int[] buttons = { 1, 2, 3, 4, 5, 9 };
            // values[i] is the sort key checked for buttons[i]. For example, SortBtn5 is paired
            // with Info.Cost and SortBtn9 with Info.Rank.
            Func<Card, int>[] values = { c => c.HealthPoint, c => c.SKillPoint, c => c.AttackValue, c => c.IntPoint, c => c.Info.Cost, c => c.Info.Rank };
            for (int i = 0; i < buttons.Length; i++)
            {
                // The sort menu is opened again in each round because picking a sort closes it.
                Click("Button_Sort");
                Run(1f);
                Click("SortBtn" + buttons[i]);
                Run(1.5f);
                List<Card> shown = ShownCards();
                // Every card in the album is expected on the first page, which holds for these
                // four cards.
                Assert.Equal(GameApp.Instance.SelfData.CardAlbum.Count, shown.Count);
                // Ties pass because the check uses >=, so only a strictly larger value after a
                // smaller one fails.
                for (int j = 1; j < shown.Count; j++)
                    Assert.True(values[i](shown[j - 1]) >= values[i](shown[j]), "SortBtn" + buttons[i] + ": " + shown[j - 1].Info.Name + " before " + shown[j].Info.Name);
            }
        }

        [Fact]
        public void FeedTakesTwoCardsIntoOneAndRaisesItsLevelAndExp()
        {
            List<string> ids = EnterLobbyWithCards(1003, 3001, 3001);
            int silver = m_Player.SilverCoin;
            Card target = GameApp.Instance.SelfData.CardAlbum[ids[0]];
            // The expected fee is the client's formula times FeedFeeBonus. Convert.ToInt32 rounds
            // a fractional product to the nearest integer, with halves going to even, while the
            // sale test below truncates with a cast. Each must match how the server rounds its
            // charge.
            int fee = Convert.ToInt32(Card.CalculateFeedFee(target, new List<Card> { GameApp.Instance.SelfData.CardAlbum[ids[1]], GameApp.Instance.SelfData.CardAlbum[ids[2]] })
                * GameApp.Instance.ActivityData.FeedFeeBonus);

            Open("ListButton0");
            Choose(ids[0]);
            Click("FeedCardBtn0");
            Run(1f);
            // The two material cards are chosen in the selector that FeedCardBtn0 opens.
            ChooseSeveral(ids[1], ids[2]);
            Click("StartFeedButton");

            // Waiting on the client's level also means the reply has arrived, so the comparisons
            // with the server after it are not racing.
            Assert.True(RunUntil(delegate() { return GameApp.Instance.SelfData.CardAlbum[ids[0]].Level > 1; }), "the card got no level");
            Assert.Equal(m_Player.Cards[ids[0]].Level, GameApp.Instance.SelfData.CardAlbum[ids[0]].Level);
            Assert.Equal(m_Player.Cards[ids[0]].Exp, GameApp.Instance.SelfData.CardAlbum[ids[0]].Exp);
            // The materials must be gone from both the server and the client album.
            Assert.False(m_Player.Cards.ContainsKey(ids[1]) || m_Player.Cards.ContainsKey(ids[2]));
            Assert.False(GameApp.Instance.SelfData.CardAlbum.ContainsKey(ids[1]));
            Assert.Equal(silver - fee, m_Player.SilverCoin);
            Assert.Equal(m_Player.SilverCoin, GameApp.Instance.SelfData.SilverCoin);
        }

        [Fact]
        public void LockedCardIsKeptOutOfTheSaleAndTheOtherSellsForItsPrice()
        {
            List<string> ids = EnterLobbyWithCards(3002, 3002);
            Open("ListButton2");
            Choose(ids[0]);
            Click("Button_Back");
            // The lock has to reach the server before the sale. Otherwise the server could sell
            // both cards, and the check that ids[0] survives would fail.
            Assert.True(RunUntil(delegate() { return m_Player.Cards[ids[0]].Valuable; }), "the lock was not sent");
            Run(1f);
            int silver = m_Player.SilverCoin;
            // The expected price is truncated by the int cast after the bonus is applied.
            int price = (int)(GameApp.Instance.SelfData.CardAlbum[ids[1]].SoldPrice * GameApp.Instance.ActivityData.CardPriceBonus);

            Click("ListButton3");
            Run(1.5f);
            // Both cards are picked, including the locked one, so the test shows the sale keeps
            // the locked card out.
            ChooseSeveral(ids[0], ids[1]);
            Click("ConfirmButton");

            Assert.True(RunUntil(delegate() { return !m_Player.Cards.ContainsKey(ids[1]); }), "nothing sold");
            Assert.True(m_Player.Cards.ContainsKey(ids[0]));
            Assert.Equal(silver + price, m_Player.SilverCoin);
            // The client's coin count is updated by a later reply than the server's, so it is
            // waited for separately.
            Assert.True(RunUntil(delegate() { return GameApp.Instance.SelfData.SilverCoin == silver + price; }));
        }

        [Fact]
        public void RankUpAtMaxLevelTurnsTheCardIntoTheNextRankForItsMaterialsAndFee()
        {
            // The two 3002 cards are the materials; the test later expects both to be consumed.
            List<string> ids = EnterLobbyWithCards(3002, 3002);
            // Level 20 is taken as this card's max level, the precondition that the refusal test
            // breaks by using level 1.
            string spear = Give(2001, 20);
            Fetch();
            int silver = m_Player.SilverCoin;

            Open("ListButton1");
            Choose(spear);
            Click("StartButton");

            Assert.True(RunUntil(delegate() { return m_Player.Cards[spear].InfoID == 2011; }), "no rank up");
            Assert.False(m_Player.Cards.ContainsKey(ids[0]) || m_Player.Cards.ContainsKey(ids[1]));
            // The fee checked is the first rank-up entry's Charge for info id 2001.
            Assert.Equal(silver - CommonData.Instance.RankupDataTable.GetFirstRankupData(2001).Charge, m_Player.SilverCoin);
            Assert.True(RunUntil(delegate() { return GameApp.Instance.SelfData.CardAlbum[spear].InfoID == 2011; }));
        }

        [Fact]
        public void RankUpIsRefusedBelowMaxLevelAndWithoutItsMaterials()
        {
            // The materials are present here, so the first refusal can only be about the card's
            // level.
            EnterLobbyWithCards(3002, 3002);
            string low = Give(2001, 1);
            // This card is at a high level but has no rank-up materials, so its refusal should
            // come from the second check, with a different message.
            string bare = Give(1001, 40);
            Fetch();

            Open("ListButton1");
            Choose(low);
            Click("StartButton");
            Run(1f);
            Assert.Equal(MainUIGeneral.FormatString(5006002), FindLabel("Information"));
            Click("MessageBoxOK");
            Run(1f);
            // The message box and the sample page are dismissed first, so the rank-up selector is
            // back on top for the next pick.
            Click("BackButton");
            Run(1.5f);
            Choose(bare);
            Click("StartButton");
            Run(1f);

            Assert.Equal(MainUIGeneral.FormatString(5006004), FindLabel("Information"));
            // A refused rank-up must leave both cards' info ids unchanged on the server.
            Assert.Equal(2001, m_Player.Cards[low].InfoID);
            Assert.Equal(1001, m_Player.Cards[bare].InfoID);
        }

        [Fact]
        public void SurpassSpendsTheSameCardAndCountsOneTime()
        {
            List<string> ids = EnterLobbyWithCards(1003, 1003);
            int silver = m_Player.SilverCoin;

            Open("ListButton4");
            Choose(ids[0]);
            // The material slot is tapped through SurpassContent's matCB object, which opens a
            // second selector for the copy to spend.
            UICamera.Notify(UnityEngine.Object.FindObjectOfType<SurpassContent>().matCB.gameObject, "OnClick", null);
            Run(1.5f);
            Choose(ids[1]);
            Click("StartButton");

            Assert.True(RunUntil(delegate() { return m_Player.Cards[ids[0]].SurpassTimes == 1; }), "no surpass");
            Assert.False(m_Player.Cards.ContainsKey(ids[1]));
            // The cost comes from the surpass table entry of the card's info id, 1003.
            Assert.Equal(silver - CommonData.Instance.SurpassDataTable.GetSurpassData(1003).Cost, m_Player.SilverCoin);
        }

        [Fact]
        public void ReikiUpgradesTwiceInOneRequestAndTakesTheRolledReiki()
        {
            EnterLobbyWithCards();
            // The server's and the client's balances are both set, so each side sees the same
            // amounts.
            m_Player.SpiritPower = 1000;
            m_Player.GoldCoin = 500;
            GameApp.Instance.SelfData.SpiritPower = 1000;
            GameApp.Instance.SelfData.GoldCoin = 500;
            string card = Give(1003, 8);
            Fetch();
            // The server's reiki object is held directly, so the waits below read its live Level
            // and SkillID. A reiki's key is the card id followed by "#0".
            GameServer.ReikiState reiki = m_Player.Reikis[card + "#0"];

            Open("ListButton5");
            Choose(card);
            // The info page drops taps closer than a quarter second of real time.
            ReikiInfoBar bar = GameObject.Find("reiki_1").GetComponent<ReikiInfoBar>();
            // Taps for i = 0 and 1 go to buttons[1], and the tap for i = 2 goes to buttons[0]. The
            // 600 ms real-time sleep keeps each tap outside the quarter-second filter, which Run's
            // engine time does not advance.
            for (int i = 0; i < 3; i++)
            {
                System.Threading.Thread.Sleep(600);
                UICamera.Notify(bar.buttons[i < 2 ? 1 : 0], "OnClick", null);
                Run(0.1f);
            }
            Assert.True(RunUntil(delegate() { return reiki.Level == 3; }), "no upgrade");
            Run(1f);
            Click("MessageBoxOK");
            Assert.True(RunUntil(delegate() { return m_Player.LootedReikis.ContainsKey(card + "#0"); }), "no loot");
            // The rolled skill is read from the server's LootedReikis, so it can be compared after
            // ChooseOK accepts the roll.
            int rolled = m_Player.LootedReikis[card + "#0"].SkillID;
            Run(1f);
            Click("ChooseOK");

            Assert.True(RunUntil(delegate() { return reiki.SkillID == rolled; }), "the rolled reiki was not taken");
            // The client sees the taken skill only after its album reply, so this is a separate
            // wait.
            Assert.True(RunUntil(delegate() { return GameApp.Instance.SelfData.CardAlbum[card].ReikiList[0].m_skill_id == rolled; }));
        }

        [Fact]
        public void DeckResetIsKeptByTheServerAndComesBackWithTheDecks()
        {
            EnterLobbyWithCards();
            Click("CardGroupPage");
            Run(1.5f);
            Click("ResetButton");
            // The reset is checked by slots 1 and 3 of deck 0 being cleared on the server.
            Assert.True(RunUntil(delegate() { return m_Player.Groups[0][1] == null && m_Player.Groups[0][3] == null; }), "the deck was not sent");

            // The client copy is overwritten so that an empty slot after the fetch can only have
            // come from the server's reply.
            GameApp.Instance.SelfData.AllCardGroupList[0][3] = "stale";
            bool fetched = false;
            GameApp.Instance.MsgHandler.GetCardGroup(delegate(WebMsg msg) { fetched = true; });
            Assert.True(RunUntil(delegate() { return fetched; }));
            // Either null or an empty string counts as an empty slot.
            Assert.True(string.IsNullOrEmpty(GameApp.Instance.SelfData.AllCardGroupList[0][3]));
            Assert.Equal(m_Player.Groups[0][0], GameApp.Instance.SelfData.AllCardGroupList[0][0]);
        }
    }
}
