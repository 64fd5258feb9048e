/*
 * Drives the lobby's gacha and store pages through taps and frame stepping, then checks the
 * player's data in GameApp.Instance.SelfData and the labels the pages show. Each test enters the
 * lobby as a new named player, passes the intro pages and records balances before tapping. A tap's
 * effect shows only after frames run, so each Click is followed by RunUntil on an object, a
 * message box or a changed balance, or by Run for a fixed wait. The path constants and
 * OpenStoreItem build object paths by appending an item index to a shared prefix. PassADay moves
 * the server clock forward and dismisses the messages the new day brings.
 */
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The gacha and the store as the user taps them from the lobby's bottom bar, against the stand-in server.
    /// </summary>
    public class GachaStoreTests : ServerTest
    {
        /// <summary>
        /// Prefix of each store item's path: index and child name are appended, so OpenStoreItem(5)
        /// taps ".../Page0/StorePageItem5/Button".
        /// </summary>
        const string StoreItems = "UIRoot/rootPanel/TopFramePanel(Clone)/StorePagePanel/StorePagePanelContents/SimpleScrollPanel(Clone)/Page0/StorePageItem";

        /// <summary>A tap on the store's item (its place in StorePage's list), then the page it opens.</summary>
        static void OpenStoreItem(int index)
        {
            Click("StorePage");
            // Waits until the item exists, then waits half a second more so it has come in and
            // takes taps.
            Assert.True(RunUntil(delegate() { return GameObject.Find(StoreItems + index + "/Button") != null; }), "no store item " + index);
            Run(0.5f);
            Click(StoreItems + index + "/Button");
            Run(1f);
        }

        /// <summary>The label at path on the store's second page.</summary>
        static string FindLabelAfterStore(string path)
        {
            Click("StorePage");
            // The arrow is tapped to move the store's list before the label at path is read.
            string arrow = "UIRoot/rootPanel/TopFramePanel(Clone)/StorePagePanel/StorePagePanelContents/Ani_Arrow/RButton";
            Assert.True(RunUntil(delegate() { return GameObject.Find(arrow) != null; }), "no arrow");
            Run(0.5f);
            Click(arrow);
            Run(1f);
            Assert.True(RunUntil(delegate() { return GameObject.Find(path) != null; }), "no " + path);
            return FindLabel(path);
        }

        /// <summary>
        /// Used as a RunUntil predicate by method group and as a direct check that no message box
        /// is open.
        /// </summary>
        static bool MessageShown()
        {
            return GameObject.Find("MessageBoxOK") != null;
        }

        static PlayerData Self
        {
            // Read anew on each use, so it follows SelfData even after StartProgram restarts the
            // game.
            get { return GameApp.Instance.SelfData; }
        }

        [Fact]
        public void FirstGeneralDrawIsTheNewbieDrawAndItsCardGoesIntoTheBag()
        {
            EnterLobby("Drawer", "SkipTraining");
            PassIntroPages();
            int cards = Self.CardAlbum.Count;
            int gold = Self.GoldCoin;
            BuyGachaMsg bought = null;

            Click("GachaPage");
            Assert.True(RunUntil(delegate() { return GameObject.Find("GeneralGacha") != null; }), "no gacha menu");
            // The page takes taps once it has come in.
            Run(1f);
            Click("GeneralGacha");
            Assert.True(RunUntil(delegate() { return GameObject.Find("Gacha1") != null; }), "no draw page");
            Click("Gacha1");
            // The listener's handler is wrapped to keep the reply for the asserts while still
            // calling the previous handler, so the draw animation still runs; it is in place
            // before RunUntil steps any frame.
            MsgListener.Callback shown = GameApp.Instance.MsgHandler.Listener.OnBuyGacha;
            GameApp.Instance.MsgHandler.Listener.OnBuyGacha = delegate(WebMsg msg) { bought = msg as BuyGachaMsg; shown(msg); };
            Assert.True(RunUntil(delegate() { return GameObject.Find("MapPoint1") != null; }), "no draw animation");

            Assert.Equal((int)GachaType.Newbie, bought.m_GachaType);
            Assert.Single(bought.m_CardList);
            Assert.Equal(CardType.General, bought.m_CardList[0].Info.Type);
            Assert.Equal(cards + 1, Self.CardAlbum.Count);
            Assert.True(Self.CardAlbum.ContainsKey(bought.m_CardList[0].ID));
            // Only the first fee entry of the newbie gacha is expected to be charged for this
            // draw.
            Assert.Equal(gold - CommonData.Instance.GetGachaData(GachaType.Newbie).fees[0].price, Self.GoldCoin);
            Assert.True(Self.NewbieGachaRecord);

            Click("MapPoint1");
            Assert.True(RunUntil(delegate() { return GameObject.Find("care_show") != null; }), "the drawn card is not shown");
            Run(3f);
            Click("Screen");
            Assert.True(RunUntil(delegate() { return GameObject.Find("CardInfoExPagePanel") != null; }), "no card info");
            Assert.Same(Self.CardAlbum[bought.m_CardList[0].ID], Main.Instance.InfoPageCard);
        }

        [Fact]
        public void TenDrawsWithTooFewCoinsAreRefusedAndLeadToTheCoinStore()
        {
            EnterLobby("Poor", "SkipTraining");
            PassIntroPages();
            int cards = Self.CardAlbum.Count;

            Click("GachaPage");
            Assert.True(RunUntil(delegate() { return GameObject.Find("GeneralGacha") != null; }), "no gacha menu");
            // The page takes taps once it has come in.
            Run(1f);
            Click("GeneralGacha");
            Assert.True(RunUntil(delegate() { return GameObject.Find("Gacha10") != null; }), "no draw page");
            Click("Gacha10");
            Run(0.5f);

            // Ten draws are expected to open a message with text 5000726 instead of drawing;
            // cancelling it leads to the coin store, and the card count stays the same.
            Assert.Equal(MainUIGeneral.FormatString(5000726), FindLabel("Information"));
            Click("MessageBoxCancel");
            Assert.True(RunUntil(delegate() { return GameObject.Find("StoreCoinSelectPageItem0") != null; }), "no coin store");
            Assert.Equal(cards, Self.CardAlbum.Count);
        }

        [Fact]
        public void AnUnpaidCoinPurchaseAddsNoCoins()
        {
            // A new process: the boot sets the store up from this Config, not another test's.
            AppStoreManager.Instance.Initialized = false;
            EnterLobby("Buyer", "SkipTraining");
            PassIntroPages();
            int gold = Self.GoldCoin;

            // Store item 0 opens the coin products; tapping the first starts a purchase that the
            // test never pays for.
            OpenStoreItem(0);
            Assert.True(RunUntil(delegate() { return GameObject.Find("StoreCoinSelectPageItem0") != null; }), "no coin products");
            Click("UIRoot/rootPanel/TopFramePanel(Clone)/StorePagePanel/StoreCoinSelectPagePanel/StoreCoinSelectPagePanelContents/SimpleScrollPanel(Clone)/Page0/StoreCoinSelectPageItem0/Button");
            Assert.True(RunUntil(MessageShown), "no answer to the purchase");
            Run(0.5f);

            // The answer is the message with text 5000615, and neither the stored gold nor the
            // Gold label changes.
            Assert.Equal(CommonData.Instance.TranslatedString(5000615), FindLabel("Information"));
            Assert.Equal(gold, Self.GoldCoin);
            Assert.Equal(gold.ToString(), FindLabel("Gold"));
        }

        [Fact]
        public void SilverIsBoughtWithGoldAndRefusedForWantOfGold()
        {
            EnterLobby("Silver", "SkipTraining");
            PassIntroPages();
            int gold = Self.GoldCoin;
            int silver = Self.SilverCoin;
            const string Items = "UIRoot/rootPanel/TopFramePanel(Clone)/StorePagePanel/StoreMoneySelectPagePanel/StoreMoneySelectPagePanelContents/SimpleScrollPanel(Clone)/Page0/StoreMoneySelectPageItem";

            // Store item 2 opens the silver products, each confirmed with MessageBoxOK.
            OpenStoreItem(2);
            Assert.True(RunUntil(delegate() { return GameObject.Find(Items + "0/Button") != null; }), "no silver products");
            Click(Items + "0/Button");
            Run(0.5f);
            Click("MessageBoxOK");
            Assert.True(RunUntil(delegate() { return Self.SilverCoin != silver; }), "no silver");
            // The first product is expected to give exactly 10000 silver for 10 gold.
            Assert.Equal(silver + 10000, Self.SilverCoin);
            Assert.Equal(gold - 10, Self.GoldCoin);
            Run(0.5f);
            // The result message is dismissed before the next product is tapped.
            Click("MessageBoxOK");
            Run(0.5f);

            // The third product is expected to be refused with text 5000624, leaving both balances
            // as they were after the first purchase.
            Click(Items + "2/Button");
            Run(0.5f);
            Click("MessageBoxOK");
            Assert.True(RunUntil(delegate() { return FindLabel("Information") == CommonData.Instance.TranslatedString(5000624); }), "no refusal");
            Assert.Equal(silver + 10000, Self.SilverCoin);
            Assert.Equal(gold - 10, Self.GoldCoin);
        }

        [Fact]
        public void TheCardBoxIsExtendedAtItsPriceUntilTheGoldRunsOut()
        {
            EnterLobby("Boxer", "SkipTraining");
            PassIntroPages();
            int price = CommonData.Instance.ExtendingCardCapacityPrice();
            int step = CommonData.Instance.GetCardExtendingCapacity();
            int gold = Self.GoldCoin;
            int capacity = Self.CardCapacity;

            OpenStoreItem(5);
            // The confirmation text takes the step, the price and the current capacity, in that
            // order.
            Assert.Equal(string.Format(MainUIGeneral.FormatString(5000632), step, price, capacity), FindLabel("Information"));
            Click("MessageBoxOK");
            Assert.True(RunUntil(delegate() { return Self.CardCapacity != capacity; }), "not extended");
            Assert.Equal(capacity + step, Self.CardCapacity);
            Assert.Equal(gold - price, Self.GoldCoin);

            // Each pass dismisses the last result, reopens item 5, confirms and waits for the gold
            // to change; the loop ends only because each purchase lowers the gold. With gold 100
            // and price 30, the first purchase leaves 70, the loop buys twice down to 10, and the
            // try after the loop is refused.
            while (Self.GoldCoin >= price)
            {
                Run(0.5f);
                Click("MessageBoxOK");
                Run(1f);
                OpenStoreItem(5);
                // A purchase in the same second as the one before counts as that one (Duplicated).
                System.Threading.Thread.Sleep(1100);
                Click("MessageBoxOK");
                int left = Self.GoldCoin;
                Assert.True(RunUntil(delegate() { return Self.GoldCoin != left; }), "not extended");
            }
            Run(0.5f);
            Click("MessageBoxOK");
            Run(1f);
            OpenStoreItem(5);
            Assert.Equal(CommonData.Instance.TranslatedString(5000624), FindLabel("Information"));
        }

        [Fact]
        public void TheStoresGiftButtonShowsThePrepaidEventsThresholdsAndGifts()
        {
            EnterLobby("Gifts", "SkipTraining");
            // The button's place is the online event's until the player has taken all of them (the
            // rows of stubs/GameServer/OnlineEvents.txt); the next start finds none left.
            foreach (object account in ((System.Collections.IDictionary)typeof(GameServer.Server)
                .GetField("m_Accounts", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Server)).Values)
                ((GameServer.Account)account).Player.OnlineRewards.AddRange(new int[] { 2, 5, 10 });
            // A new start makes the lobby read the accounts just changed, so the store shows the
            // gift button.
            StartProgram("SkipTraining");
            PassIntroPages();
            // The prepaid event the test expects after that start; its thresholds and rewards are
            // compared with the page.
            PrepaidEvent ev = GameApp.Instance.ActivityData.GetAvailablePrepaidEvent();
            Assert.NotNull(ev);

            Click("StorePage");
            // Waits until the button also carries a BoxCollider, not only until it exists, before
            // tapping it.
            Assert.True(RunUntil(delegate() { return GameObject.Find("PrepaidGiftButton") != null && GameObject.Find("PrepaidGiftButton").GetComponent<BoxCollider>() != null; }), "no gift button");
            Click("PrepaidGiftButton");
            Assert.True(RunUntil(delegate() { return GameObject.Find("Threshold6") != null; }), "no gift page");

            // Threshold labels are numbered from 1, so Threshold6 shows thresholds[5], while
            // GiftInfo formats thresholds[0].
            Assert.Equal(ev.thresholds[5].ToString(), FindLabel("Threshold6"));
            Assert.Equal(string.Format(MainUIGeneral.FormatString(5001254), ev.thresholds[0]), FindLabel("GiftInfo"));
            int gifts = 0;
            // The page is expected to show one CardButton for each reward of each threshold,
            // summed over all of them.
            foreach (System.Collections.Generic.List<PrepaidReward> rewards in ev.rewards) gifts += rewards.Count;
            Assert.Equal(gifts, GameObject.FindObjectsOfType<CardButton>().Length);
        }

        /// <summary>
        /// A day passes: the game's clock is on the next day, as a resume syncs it, and the next
        /// lobby page refreshes the day's events, the coffee among them.
        /// </summary>
        static void PassADay()
        {
            // Moves the game clock one day ahead; the next lobby page tapped reacts to the new day
            // with a message.
            ServerTime.Initialize(ServerTime.Now.AddDays(1));
            Click("GachaPage");
            Assert.True(RunUntil(MessageShown), "no new day");
            Run(0.5f);
            Click("MessageBoxOK");
            // After the first message is confirmed, the refresh is expected to answer with text
            // 5006112 and to set Event_ACupOfCoffee.
            Assert.True(RunUntil(delegate() { return FindLabel("Information") == CommonData.Instance.TranslatedString(5006112); }), "no refresh");
            Assert.True(GameApp.Instance.Event_ACupOfCoffee);
            Click("MessageBoxOK");
            Run(1f);
            PassIntroPages();
        }

        [Fact]
        public void TheCupOfCoffeeIsTakenOnceADay()
        {
            EnterLobby("Coffee", "SkipTraining");
            PassIntroPages();
            PassADay();

            // Store item 1 is expected to be labelled with text 5000607 once the day has passed.
            Assert.Equal(CommonData.Instance.TranslatedString(5000607), FindLabelAfterStore(StoreItems + "1/Label"));
            // The first tap takes the cup with no message; the second is answered with text
            // 5000075.
            Click(StoreItems + "1/Button");
            Run(1f);
            Assert.False(MessageShown());

            Click(StoreItems + "1/Button");
            Assert.True(RunUntil(MessageShown), "a second cup is not refused");
            Run(0.5f);
            Assert.Equal(CommonData.Instance.TranslatedString(5000075), FindLabel("Information"));

            Event_ACupOfCoffee asked = null;
            // Asks the server directly, and its reply must report the event as no longer enabled
            // for today.
            GameApp.Instance.MsgHandler.Event_ACupOfCoffee(delegate(WebMsg msg) { asked = (Event_ACupOfCoffee)msg; });
            Assert.True(RunUntil(delegate() { return asked != null; }));
            Assert.False(asked.EventEnable);
        }

        [Fact]
        public void TheCupOfCoffeeIsListedByAStoreOpenedBeforeTheDayPassed()
        {
            EnterLobby("Early", "SkipTraining");
            PassIntroPages();
            Click("StorePage");
            Assert.True(RunUntil(delegate() { return GameObject.Find(StoreItems + "0/Button") != null; }), "no store");
            Run(0.5f);
            PassADay();

            // The store was first opened before the day passed; opening it again after the day
            // passes is expected to list the cup.
            Assert.Equal(CommonData.Instance.TranslatedString(5000607), FindLabelAfterStore(StoreItems + "1/Label"));
        }
    }
}
