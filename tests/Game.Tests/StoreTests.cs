/*
 * Tests of AppStoreManager's payment choice and of a coin purchase that is never paid. UseConfig
 * writes a copied Config with the given Platform and Operator and points the engine at it. Then
 * GameApp.Initialize or StartClient reads that Config, and InitializeStore reloads the tables and
 * makes the store initialize again. The purchase test hooks the connecting-dialog callbacks to
 * record every dialog id that is shown and every one still open. Afterwards it checks that a
 * failed purchase gives no coins on the client or the server, leaves no dialog open and holds no
 * pending order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StoreTests : ServerTest
    {
        /// <summary>
        /// What UIAssetUpdate.OnLoadTableFinish does once the tables are in.
        /// </summary>
        static void InitializeStore()
        {
            LoadTables();
            // Clearing Initialized makes Initialize run again, so each test's Config picks the
            // payment set.
            AppStoreManager.Instance.Initialized = false;
            AppStoreManager.Instance.Initialize();
        }

        [Theory]
        [InlineData("Android", "None", new PaymentKind[] { PaymentKind.AppStore })]
        [InlineData("GooglePlay", "None", new PaymentKind[] { PaymentKind.Google })]
        [InlineData("GooglePlay", "OnNet", new PaymentKind[0])]
        public void ConfigPlatformAndOperatorChooseThePaymentSet(string platform, string op, PaymentKind[] expected)
        {
            UseConfig("Platform", platform, "Operator", op);
            GameApp.Instance.Initialize();

            InitializeStore();

            // Android with None gives AppStore, GooglePlay with None gives Google, and GooglePlay
            // with OnNet gives no payment at all.
            Assert.Equal(expected, AppStoreManager.Instance.PaymentSet.ToArray());
        }

        [Fact]
        public void UnpaidCoinPurchaseGivesNoCoinsAndReleasesTheOrder()
        {
            UseConfig("Platform", "GooglePlay", "Operator", "None");
            StartClient();
            Login("store-" + Guid.NewGuid().ToString("N"));
            MessageHandler handler = GameApp.Instance.MsgHandler;
            bool entered = false;
            handler.Listener.OnPlayerEnter = delegate(WebMsg msg) { entered = true; };
            // The new player is created with born type 0, and the test waits for OnPlayerEnter to
            // read its starting gold.
            handler.CreatePlayer("Buyer", 0, GameApp.Instance.PlayerInitType);
            Assert.True(RunUntil(delegate() { return entered; }));
            int gold = GameApp.Instance.SelfData.GoldCoin;

            List<string> shown = new List<string>();
            List<string> open = new List<string>();
            handler.ShowConnectingDialog = delegate(string id) { shown.Add(id); open.Add(id); };
            handler.HideConnectingDialog = delegate(string id) { open.Remove(id); };

            // As StoreCoinSelectPage: the only payment, the server's products, then a purchase.
            InitializeStore();
            AppStoreManager store = AppStoreManager.Instance;
            // Under this Config the set holds only Google.
            store.SetPaymentMethod(store.PaymentSet[0]);
            string queried = null;
            store.QueryCallback = delegate(string error) { queried = error; };
            store.DownloadProducts();
            Assert.True(RunUntil(delegate() { return queried != null; }));
            // The query callback gets an empty string on success, and null means no answer has
            // come yet.
            Assert.Equal(string.Empty, queried);
            Assert.NotEmpty(store.ProductList);

            string failed = null;
            store.PurchaseCallback = delegate(Dictionary<string, string> map, string error) { failed = error; };
            store.PurchaseItem(store.ProductList[0].ID);
            Assert.True(RunUntil(delegate() { return failed != null; }));
            // The unpaid purchase fails with error id "5000615", and no connecting dialog is left
            // open.
            Assert.Equal("5000615", failed);
            Assert.Empty(open);

            // No coins, on the client nor on the server.
            Assert.Equal(gold, GameApp.Instance.SelfData.GoldCoin);
            entered = false;
            // Fetching the player again checks the server's gold and not only the client's copy.
            handler.GetPlayer(0);
            Assert.True(RunUntil(delegate() { return entered; }));
            Assert.Equal(gold, GameApp.Instance.SelfData.GoldCoin);

            // The failed order is not kept pending: the next purchase goes to the store again.
            failed = null;
            store.PurchaseCallback = delegate(Dictionary<string, string> map, string error) { failed = error; };
            store.PurchaseItem(store.ProductList[0].ID);
            // No frames run between the call and this assert, so this failure has to reach the
            // callback during PurchaseItem itself.
            Assert.Equal("5000615", failed);
            // Both purchases opened the "Googleandroid/purchase" connecting dialog, which means
            // the second one went to the store again.
            Assert.Equal(2, shown.FindAll(delegate(string id) { return id == "Googleandroid/purchase"; }).Count);
            Assert.Empty(open);
        }
    }
}
