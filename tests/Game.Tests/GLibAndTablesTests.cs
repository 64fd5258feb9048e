/*
 * Checks the game's lower layers without a scene: message classes read from and written to JSON as
 * the client's reply and request paths do, GameApp's start-up reading of a Config file, and
 * CommonData's loading of the Resources tables. ReadReply and WriteRequest mirror the two
 * directions. A reply string is parsed into a JSONObject and pulled through the message's
 * Serialize. A request is serialized, then reparsed with System.Text.Json, so the body is judged
 * by an independent parser. The config test builds a private GameApp, while the table test reads
 * and reloads the shared GameApp and CommonData instances.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Game;
using GLib;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GLibAndTablesTests : EngineTest
    {
        /// <summary>Reads a reply the way MessageHandler does: the message's own Serialize, then "errorcode".</summary>
        static ErrorCode ReadReply(WebMsg msg, string reply)
        {
            // The message's own Serialize picks its fields from the parsed reply first;
            // "errorcode" is read afterwards from the same object.
            GUtJsSerializeRead reader = new GUtJsSerializeRead(new JSONObject(reply));
            msg.Serialize(reader);
            // Starting at 0 means a reply without "errorcode" yields (ErrorCode)0 if the key is
            // left unread, which the missing-player case below expects to be OK.
            int code = 0;
            reader.Serialize("errorcode", ref code);
            return (ErrorCode)code;
        }

        /// <summary>Writes a request the way WebAPI does and parses the body as a server would.</summary>
        static JsonElement WriteRequest(WebMsg msg)
        {
            GUtJsSerializeWrite writer = new GUtJsSerializeWrite();
            msg.Serialize(writer);
            // JsonDocument.Parse throws on malformed text, so a bad escape in the writer's output
            // fails here rather than passing unnoticed.
            return JsonDocument.Parse(writer.JasonData.print()).RootElement;
        }

        [Fact]
        public void GetPlayerReplyReadsThePlayerOrTheNewAccountId()
        {
            GetPlayerMsg found = new GetPlayerMsg();
            // When "exists" is true, "param" is kept whole as a JSON object in m_Data; its name is
            // compared as the stored string, unconverted.
            Assert.Equal(ErrorCode.OK, ReadReply(found,
                "{\"errorcode\":0,\"exists\":true,\"param\":{\"account\":42,\"level\":3,\"name\":\"5A68616F\"}}"));
            Assert.True(found.m_Exists);
            Assert.Equal(42, (int)found.m_Data.GetField("account").n);
            Assert.Equal("5A68616F", found.m_Data.GetField("name").str);

            GetPlayerMsg missing = new GetPlayerMsg();
            // When no player exists, "param" is a bare number and becomes m_ID, the new account
            // id.
            Assert.Equal(ErrorCode.OK, ReadReply(missing, "{\"exists\":false,\"param\":1234}"));
            Assert.False(missing.m_Exists);
            Assert.Equal(1234, missing.m_ID);

            GetPlayerMsg failed = new GetPlayerMsg();
            // The preset id checks that a failed reply without "param" leaves m_ID alone and
            // m_Exists false.
            failed.m_ID = 7;
            Assert.NotEqual(ErrorCode.OK, ReadReply(failed, "{\"errorcode\":2}"));
            Assert.False(failed.m_Exists);
            Assert.Equal(7, failed.m_ID);
        }

        [Fact]
        public void RequestBodyHoldsTheMessageFieldsAsJson()
        {
            GetPlayerMsg getPlayer = new GetPlayerMsg();
            getPlayer.detail = 0;
            Assert.Equal(0, WriteRequest(getPlayer).GetProperty("detail").GetInt32());

            CreatePlayerMsg create = new CreatePlayerMsg();
            // A quote, a backslash and non-ASCII characters check the writer's escaping through
            // the round trip.
            create.m_Username = "Zhao \"Yun\" \\ 趙雲";
            create.m_Type = 3;
            create.m_InitType = "PlayerInitialDataV2";
            JsonElement body = WriteRequest(create);
            Assert.Equal("Zhao \"Yun\" \\ 趙雲", body.GetProperty("name").GetString());
            Assert.Equal(3, body.GetProperty("type").GetInt32());
            Assert.Equal("PlayerInitialDataV2", body.GetProperty("initType").GetString());

            // Even a message with no fields must give an object body, not empty text.
            Assert.Equal(JsonValueKind.Object, WriteRequest(new GetStaminaMsg()).ValueKind);
        }

        [Fact]
        public void InitializeReadsTheConfigOfResources()
        {
            // Reads the Config shipped under Resources, found through the DataPath set in the base
            // constructor.
            GameApp.Instance.Initialize();

            Assert.True(GameApp.Instance.Initialized);
            Assert.NotNull(GameApp.Instance.MsgHandler);
            Assert.Equal("Local", GameApp.Instance.Mode);
            Assert.True(GameApp.Instance.CheckFlag("GuestLogin"));
            Assert.Equal("http://127.0.0.1:8080/", GameApp.Instance.GameURL);
            Assert.Equal("http://127.0.0.1:8080/", GameApp.Instance.PortalURL);
            Assert.Equal("http://127.0.0.1:8080/", WebService.CWebService.BaseURL);
            Assert.True(GameApp.Instance.IsDebug);
            Assert.True(WebService.CWebService.DebugParam);
            Assert.Equal(PlatformKind.GooglePlay, GameApp.Instance.Platform);
            Assert.Equal(OperatorKind.None, GameApp.Instance.Operator);
            Assert.Equal("http://127.0.0.1:8080/assets/Android/", GameApp.Instance.AssetURL);
        }

        [Fact]
        public void ModeBlockComesFirstThenGlobalSettingsAndBothFlagListsApply()
        {
            // Under the test's own storage folder, so Dispose deletes it with the rest.
            string dataPath = Path.Combine(StorageFolder, "data");
            Directory.CreateDirectory(Path.Combine(dataPath, "Resources", "Config"));
            // Global settings come before any bracketed block; Mode selects [Test], so [Other]
            // must be ignored. Test's PortalUrl overrides the global one, while the global
            // SurveyURL survives because Test sets none.
            File.WriteAllText(Path.Combine(dataPath, "Resources", "Config", "Config.txt"),
                "# test config\r\n" +
                "Mode = Test\r\n" +
                "Flags = GuestLogin, SkipLogo\r\n" +
                "PortalUrl = http://global/\r\n" +
                "SurveyURL = http://survey/\r\n" +
                "\r\n" +
                "[Other]\r\n" +
                "GameUrl = http://other/\r\n" +
                "Flags = PortalLogin\r\n" +
                "[Test]\r\n" +
                "PortalUrl = http://portal/\r\n" +
                "Flags = DevLogin\r\n" +
                "AssetsURL = http://assets/\r\n" +
                "Platform = UC\r\n" +
                "Operator = NoSuchOperator\r\n");
            // Must be set before Initialize, which reads the config from this folder.
            Engine.DataPath = dataPath;
            // A GameApp of its own, so the shared one keeps the Config of Resources.
            GameApp app = (GameApp)Activator.CreateInstance(typeof(GameApp), true);

            app.Initialize();

            Assert.Equal("Test", app.Mode);
            Assert.Equal("http://portal/", app.PortalURL);
            Assert.Equal("http://survey/", app.SurveyURL);
            // The platform's folder is appended to AssetsURL, giving Android here as with the
            // shipped config.
            Assert.Equal("http://assets/Android/", app.AssetURL);
            Assert.True(app.IsAssetBundleEnabled);
            // An Operator name with no match falls back to None instead of failing the start.
            Assert.True(app.IsUC);
            Assert.Equal(OperatorKind.None, app.Operator);
            // The global and Test flag lists are combined; Other's PortalLogin is not.
            Assert.True(app.CheckFlag("GuestLogin"));
            Assert.True(app.CheckFlag("SkipLogo"));
            Assert.True(app.CheckFlag("DevLogin"));
            Assert.False(app.CheckFlag("PortalLogin"));
            // The GameUrl of another block is not the selected mode's: the app does not start.
            Assert.Equal(string.Empty, app.GameURL);
            // Without a GameURL, Initialize stops before marking itself done or creating the
            // message handler.
            Assert.False(app.Initialized);
            Assert.Null(app.MsgHandler);
        }

        [Fact]
        public void CommonDataLoadsEveryTableOfResourcesWithoutAnErrorAlsoAfterAReturnToLogin()
        {
            // Counts OnLoadTableFinish calls: one per LoadDataFromCache, so two are expected.
            int finished = 0;
            CardInfo firstLoad = null;
            StringWriter log = new StringWriter();
            TextWriter stdout = Console.Out;
            TextWriter stderr = Console.Error;
            // Captures all console output of both loads so each line can be searched; the finally
            // restores the streams even if a load throws.
            Console.SetOut(log);
            Console.SetError(log);
            try
            {
                GameApp.Instance.Initialize();
                CommonData.Instance.OnLoadTableFinish = delegate { finished++; };
                CommonData.Instance.LoadDataFromResource();
                CommonData.Instance.LoadDataFromCache();
                firstLoad = CommonData.Instance.FindCardInfo(1001);
                // UIAssetUpdate loads the tables again each time the player is sent back to login.
                CommonData.Instance.LoadDataFromCache();
            }
            finally
            {
                // Unhooked so later uses of the shared CommonData do not call into this test's
                // counter.
                CommonData.Instance.OnLoadTableFinish = null;
                Console.SetOut(stdout);
                Console.SetError(stderr);
            }

            // Split on line feeds, so a line that ends in a carriage return still matches the
            // words it holds.
            Assert.Equal(2, finished);
            foreach (string line in log.ToString().Split('\n'))
            {
                // A reload parses the battle scripts (BSC) into a new parser, so none is a duplicate.
                Assert.DoesNotContain("Failed", line);
                Assert.DoesNotContain("Error", line);
                Assert.DoesNotContain("Warning", line);
                Assert.DoesNotContain("Exception", line);
            }

            CardInfo card = CommonData.Instance.FindCardInfo(1001);
            // The reload's cards come from the new table, not the first load's.
            Assert.NotSame(firstLoad, card);
            // The reloaded card must still carry the table's values, not just be a new object.
            Assert.Equal("Zhao Yun", card.Name);
            Assert.Equal(CardType.General, card.Type);
            Assert.Equal(40, card.MaxLevel);
            Assert.Equal(101, card.GetSkillID(0));
            Assert.Same(CommonData.Instance.CardAppearanceTable.Data[1001], card.Appearance);
            Assert.NotNull(CommonData.Instance.SkillTable.GetLvInfo(card.GetSkillID(0), 1));

            LevelInfo level = CommonData.Instance.LevelTable.Data[10013];
            Assert.Equal("Village Outskirts", CommonData.Instance.LevelTable.Data[10011].Name);
            Assert.Equal(5, level.m_StaminaCost);
            // Rounds are kept in table order: round 1001301 first, then 1001302.
            Assert.Equal(new int[] { 1001301, 1001302 }, level.m_Rounds.ConvertAll(r => r.m_ID).ToArray());
            Assert.Equal(new int[] { 10011, 10012, 10013 },
                CommonData.Instance.LevelGroupTable.Data[1001].m_Levels.ConvertAll(l => l.m_ID).ToArray());
            // LevelMapping: group 2002 is a copy of group 2001 under its own ids.
            LevelGroupInfo mapped = CommonData.Instance.LevelGroupTable.Data[2002];
            Assert.Equal(new int[] { 20021, 20022 }, mapped.m_Levels.ConvertAll(l => l.m_ID).ToArray());
            // The mapped group's first level has its own round id, 2002101, in place of the source
            // group's.
            Assert.Equal(2002101, mapped.m_Levels[0].m_Rounds[0].m_ID);

            // The battle scripts read their decimals with a point, also where the phone's locale writes a comma.
            BscDataParser bsc = new BscDataParser();
            CultureInfo culture = CultureInfo.CurrentCulture;
            // A comma decimal separator with a point for grouping, so a parser using the current
            // culture would misread "0.2".
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            // Set for this thread and restored in the finally; the assembly disables parallel
            // tests, so no other test runs under it.
            CultureInfo.CurrentCulture = comma;
            try
            {
                Assert.True(bsc.Parse(((TextAsset)Resources.Load("Table/Bsc/Common")).text));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // The third entry of the attack's data list and its first frame, whose decimals must
            // read back exactly.
            BscFrameData hit = bsc.mFullDataList["P1_ATTACK_01"].mDataList[2].mFrameDataList[0];
            Assert.Equal(0.2f, hit.Frame);
            Assert.Equal(0.5f, hit.FP1);
            Assert.Equal(2.0f, hit.FP5);
        }
    }
}
