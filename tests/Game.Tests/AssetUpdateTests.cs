/*
 * Runs the program's start against a test server that serves bundle files from a folder under the
 * test storage, and captures the server's request log in m_Log. Each StartAgain clears the static
 * flag that ABAssetModel keeps for the host's tables, empties the log and starts the program, so
 * the log holds only that start's requests. The tests then check which bundles were fetched, which
 * versions the cache holds, that assets load from the cache, and that a host with no tables shows
 * a retry message whose OK repeats the check.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The asset update of the start (UIAssetUpdate): the host's tables against the bundles the cache holds, the download
    /// of the expired ones.
    /// </summary>
    public class AssetUpdateTests : ServerTest
    {
        readonly StringWriter m_Log = new StringWriter();

        public AssetUpdateTests()
        {
            // The folder is set before WriteBundle runs, because WriteBundle builds its file paths
            // from it.
            Server.BundlesFolder = Path.Combine(StorageFolder, "bundles");
            Directory.CreateDirectory(Server.BundlesFolder);
            WriteBundle("k02_p70", 1, "Texture/Figure/k02_p70");
            WriteBundle("illust_01", 1, "Texture/Illustration/illust_01\nTexture/Illustration/illust_02");
            // The synchronized wrapper serializes writes to m_Log, so the server can write to it
            // while a test reads it.
            Server.Log = TextWriter.Synchronized(m_Log);
        }

        void WriteBundle(string name, int version, string paths)
        {
            // For example, WriteBundle("k02_p70", 1, "Texture/Figure/k02_p70") writes
            // k02_p70.unity3d with "# version 1", then that path, each on its own line. The first
            // test expects the cache to hold the version written here.
            File.WriteAllText(Path.Combine(Server.BundlesFolder, name + ".unity3d"), "# version " + version + "\n" + paths + "\n");
        }

        /// <summary>A start of the program that checks the host again, as a new process does.</summary>
        void StartAgain()
        {
            ForgetHostTables();
            StartProgram();
        }

        void ForgetHostTables()
        {
            // If the field is renamed, GetField returns null and SetValue throws a
            // NullReferenceException, so the rename shows up here instead of as a start that skips
            // the host.
            typeof(ABAssetModel).GetField("_Initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            m_Log.GetStringBuilder().Clear();
        }

        [Fact]
        public void AStartDownloadsTheBundlesTheCacheLacksAtTheHostsVersion()
        {
            StartAgain();
            Assert.Contains("GET assets/Android/k02_p70.unity3d -> 200", m_Log.ToString());
            Assert.Contains("GET assets/Android/illust_01.unity3d -> 200", m_Log.ToString());
            Assert.True(Caching.IsVersionCached("k02_p70.unity3d", 1));

            // Only illust_01 moves to version 2, so the next start must fetch it again. k02_p70 is
            // still cached at version 1, so it must not be requested.
            WriteBundle("illust_01", 2, "Texture/Illustration/illust_01\nTexture/Illustration/illust_02");
            StartAgain();

            Assert.Contains("GET assets/Android/illust_01.unity3d -> 200", m_Log.ToString());
            Assert.DoesNotContain("k02_p70.unity3d", m_Log.ToString());
            Assert.True(Caching.IsVersionCached("illust_01.unity3d", 2));

            // An asset of a bundle comes from the cache, as the bundle lists it.
            m_Log.GetStringBuilder().Clear();
            Object asset = null;
            // The log was cleared just before, so the DoesNotContain check below proves that no
            // bundle was requested for this load.
            new ABAssetModel().GetAsset("Texture/Illustration/illust_02", delegate(Object loaded) { asset = loaded; });
            Assert.True(RunUntil(delegate() { return asset != null; }), "no asset");
            Assert.IsType<Texture2D>(asset);
            Assert.Equal("illust_02", asset.name);
            Assert.DoesNotContain("unity3d", m_Log.ToString());

            // Two assets of one bundle asked for at once are both loaded.
            ABAssetModel model = new ABAssetModel();
            ABAssetModel.Listener listener = new ABAssetModel.Listener();
            bool complete = false;
            listener.onLoadComplete = delegate(int count) { complete = true; };
            // Both paths are listed in illust_01, so the two loads share one bundle.
            model.InceptTask(new List<string> { "Texture/Illustration/illust_01", "Texture/Illustration/illust_02" }, listener);
            Assert.True(RunUntil(delegate() { return complete; }), "the load did not complete");
            Assert.Equal("illust_01", model.GetAsset("Texture/Illustration/illust_01").name);
            Assert.Equal("illust_02", model.GetAsset("Texture/Illustration/illust_02").name);
        }

        [Fact]
        public void AHostWithoutTablesShowsTheRetryMessageWhoseOKAsksAgain()
        {
            // Without the folder the host has no assetMap.txt and answers it with 404.
            Directory.Delete(Server.BundlesFolder, true);
            ForgetHostTables();
            TapStart();

            Assert.True(RunUntil(delegate() { return GameObject.Find("MessageBoxOK") != null; }), "no retry message");
            Run(0.5f);
            Assert.Equal(MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(10)), FindLabel("Information"));
            Assert.Contains("GET assets/Android/assetMap.txt -> 404", m_Log.ToString());

            // The bundle is written back before OK is clicked, so the retry finds the tables and
            // the start can go on to the name input.
            Directory.CreateDirectory(Server.BundlesFolder);
            WriteBundle("k02_p70", 1, "Texture/Figure/k02_p70");
            Click("MessageBoxOK");
            Assert.True(RunUntil(delegate() { return GameObject.Find("NameInput") != null; }), "no name input after the retry");
            Assert.Contains("GET assets/Android/k02_p70.unity3d -> 200", m_Log.ToString());
        }
    }
}
