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
        /// A data folder holding a copy of Resources whose Config names this platform and operator.
        /// </summary>
        void UseConfig(string platform, string op)
        {
            string folder = Path.Combine(StorageFolder, "data");
            CopyFolder(Path.Combine(AppContext.BaseDirectory, "Resources"), Path.Combine(folder, "Resources"));
            string config = Path.Combine(folder, "Resources", "Config", "Config.txt");
            string text = File.ReadAllText(config).Replace("Platform = Android", "Platform = " + platform).Replace("Operator = None", "Operator = " + op);
            File.WriteAllText(config, text);
            Engine.DataPath = folder;
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }

        /// <summary>
        /// What UIAssetUpdate.OnLoadTableFinish does once the tables are in.
        /// </summary>
        static void InitializeStore()
        {
            LoadTables();
            AppStoreManager.Instance.Initialized = false;
            AppStoreManager.Instance.Initialize();
        }

        [Theory]
        [InlineData("Android", "None", new PaymentKind[] { PaymentKind.AppStore })]
        [InlineData("GooglePlay", "None", new PaymentKind[] { PaymentKind.Google })]
        [InlineData("GooglePlay", "OnNet", new PaymentKind[0])]
        public void ConfigPlatformAndOperatorChooseThePaymentSet(string platform, string op, PaymentKind[] expected)
        {
            UseConfig(platform, op);
            GameApp.Instance.Initialize();

            InitializeStore();

            Assert.Equal(expected, AppStoreManager.Instance.PaymentSet.ToArray());
        }

        [Fact]
        public void UnpaidCoinPurchaseGivesNoCoinsAndReleasesTheOrder()
        {
            UseConfig("GooglePlay", "None");
            StartClient();
            Login("store-" + Guid.NewGuid().ToString("N"));
            MessageHandler handler = GameApp.Instance.MsgHandler;
            bool entered = false;
            handler.Listener.OnPlayerEnter = delegate(WebMsg msg) { entered = true; };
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
            store.SetPaymentMethod(store.PaymentSet[0]);
            string queried = null;
            store.QueryCallback = delegate(string error) { queried = error; };
            store.DownloadProducts();
            Assert.True(RunUntil(delegate() { return queried != null; }));
            Assert.Equal(string.Empty, queried);
            Assert.NotEmpty(store.ProductList);

            string failed = null;
            store.PurchaseCallback = delegate(Dictionary<string, string> map, string error) { failed = error; };
            store.PurchaseItem(store.ProductList[0].ID);
            Assert.True(RunUntil(delegate() { return failed != null; }));
            Assert.Equal("5000615", failed);
            Assert.Empty(open);

            // No coins, on the client nor on the server.
            Assert.Equal(gold, GameApp.Instance.SelfData.GoldCoin);
            entered = false;
            handler.GetPlayer(0);
            Assert.True(RunUntil(delegate() { return entered; }));
            Assert.Equal(gold, GameApp.Instance.SelfData.GoldCoin);

            // The failed order is not kept pending: the next purchase goes to the store again.
            failed = null;
            store.PurchaseCallback = delegate(Dictionary<string, string> map, string error) { failed = error; };
            store.PurchaseItem(store.ProductList[0].ID);
            Assert.Equal("5000615", failed);
            Assert.Equal(2, shown.FindAll(delegate(string id) { return id == "Googleandroid/purchase"; }).Count);
            Assert.Empty(open);
        }
    }
}
