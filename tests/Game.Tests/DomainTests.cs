/*
 * Tests client-side parsing and rules on the engine alone, without server traffic. Player JSON is
 * read into PlayerData in full or as attributes only, activity schedules are checked against
 * ServerTime, skill levels and group attributes are computed from the loaded tables, and training
 * steps are checked to persist through PlayerPrefs. Tests that read the level or skill tables must
 * call LoadTables first. Reader wraps a JSON string in the serializer reader that the message and
 * card parsers take.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Game;
using GLib;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DomainTests : EngineTest
    {
        /// <summary>The tables of Resources, as UIAssetUpdate leaves them before login.</summary>
        static void LoadTables()
        {
            CommonData.Instance.LoadDataFromResource();
            // The cache is loaded only when loading from Resources has not marked the cached data
            // as loaded.
            if (!CommonData.Instance.CachedDataLoaded)
            {
                CommonData.Instance.LoadDataFromCache();
            }
        }

        static GUtJsSerializeRead Reader(string json)
        {
            return new GUtJsSerializeRead(new JSONObject(json));
        }

        static Card CardFromReply(string json)
        {
            return MsgHelper.SerializeCard(Reader(json));
        }

        [Fact]
        public void PlayerIsReadInFullFromGetPlayerThenRefreshedByItsAttributes()
        {
            LoadTables();
            GetPlayerMsg msg = new GetPlayerMsg();
            // The name is hex-encoded as a reply carries it, so the round trip also covers
            // non-ASCII text.
            msg.Serialize(Reader("{\"exists\":true,\"param\":{\"account\":77,\"level\":3,\"name\":\""
                + GUtJsSerializeRead.UTF8HexEncode("Zhao 趙雲") + "\",\"stamina\":10,\"exp\":40,\"goldCoin\":50}}"));
            PlayerData player = new PlayerData();

            player.SerializeFromJson(msg.m_Data, Data.SerializeType.Detail);

            Assert.Equal("Zhao 趙雲", player.Name);
            Assert.Equal(77, player.Account);
            Assert.Equal(3, player.Level);
            Assert.Equal(10, player.Stamina);
            Assert.Equal(40, player.Exp);
            Assert.Equal(50, player.GoldCoin);
            // Level 3 of Table/PlayerLevelData.
            Assert.Equal(26, player.MaxStamina);
            Assert.Equal(500, player.NextLvExp);

            // The "detail" of a level's end: the name and the account are not part of it.
            player.SerializeFromJson(new JSONObject("{\"level\":4,\"goldCoin\":70,\"stamina\":28,\"account\":1,\"name\":\"41\"}"),
                Data.SerializeType.Attribute);

            Assert.Equal("Zhao 趙雲", player.Name);
            Assert.Equal(77, player.Account);
            Assert.Equal(4, player.Level);
            Assert.Equal(70, player.GoldCoin);
            Assert.Equal(28, player.MaxStamina);
            // After the attribute refresh, MaxStamina shows the reply's stamina of 28 and
            // NextLvExp follows the new level 4.
            Assert.Equal(850, player.NextLvExp);
        }

        [Fact]
        public void ActivityStatusFollowsTheServerTimeInTheActivitysOwnTimeZone()
        {
            // Saturdays and Sundays from 12:00 to 14:00 at +08:00, until the end of 2030.
            GetActivityEventsMsg msg = new GetActivityEventsMsg();
            msg.Serialize(Reader(JsonSerializer.Serialize(new
            {
                table = "ID\tType\tStartTime\tEndTime\tCycleDay\tDayStart\tDayEnd\tParam1\tParam2\tParam3\tParam4\tParam5\n"
                    + "1\t5\t2014-01-01T00:00:00+08:00\t2030-12-31T00:00:00+08:00\t1000001\t12:00\t14:00\t2001\t0\t0\t0\t0\n",
                activityIDs = new int[] { 1 },
                times = new long[] { 0 },
            })));
            Activity activity = new Activity(msg.m_ActivityInfoList[0]);
            TimeSpan east8 = TimeSpan.FromHours(8);

            // ServerTime is restored in finally, so a failed assertion cannot leave other tests in
            // 2024.
            try
            {
                ServerTime.Initialize(new DateTimeOffset(2024, 6, 1, 13, 0, 0, east8));
                Assert.Equal(Activity.StatusKind.Available, activity.CheckStatus);
                // The end time is the same day's 14:00 at the activity's own offset, not the close
                // of the whole schedule.
                Assert.Equal(new DateTimeOffset(2024, 6, 1, 14, 0, 0, east8), activity.EndTime);

                // A server clock at UTC: Friday 20:00 there is already Saturday 04:00 at +08:00.
                ServerTime.Initialize(new DateTimeOffset(2024, 5, 31, 20, 0, 0, TimeSpan.Zero));
                Assert.True(activity.IsStartToday);
                Assert.Equal(Activity.StatusKind.Before, activity.CheckStatus);
                Assert.Equal(new DateTimeOffset(2024, 6, 1, 12, 0, 0, east8), activity.NextStartTime);

                // The end of the hours is out, and the next opening skips the weekdays.
                ServerTime.Initialize(new DateTimeOffset(2024, 6, 2, 14, 0, 0, east8));
                Assert.Equal(Activity.StatusKind.Before, activity.CheckStatus);
                // From Sunday at 14:00, the next opening is the following Saturday at 12:00.
                Assert.Equal(new DateTimeOffset(2024, 6, 8, 12, 0, 0, east8), activity.NextStartTime);

                ServerTime.Initialize(new DateTimeOffset(2024, 6, 3, 13, 0, 0, east8));
                Assert.False(activity.IsStartToday);

                // The last weekend's Sunday after its hours: no opening is left before the end.
                ServerTime.Initialize(new DateTimeOffset(2030, 12, 29, 15, 0, 0, east8));
                // After the last weekend's hours, CheckStatus reports Closed rather than Before.
                Assert.Equal(Activity.StatusKind.Closed, activity.CheckStatus);
            }
            finally
            {
                ServerTime.Initialize(DateTimeOffset.Now);
            }
        }

        [Fact]
        public void CardSkillLevelFromTheSkillTableRaisesTheGroupsGeneralsOnly()
        {
            LoadTables();
            // Random ids keep the three cards apart in any lookup keyed by id.
            Card leader = CardFromReply("{\"id\":\"" + Guid.NewGuid() + "\",\"infoID\":1001,\"level\":1,\"skillLevel1\":2,\"skillExp1\":50}");
            Card general = CardFromReply("{\"id\":\"" + Guid.NewGuid() + "\",\"infoID\":1003,\"level\":1,\"skillLevel1\":5}");
            Card equipment = CardFromReply("{\"id\":\"" + Guid.NewGuid() + "\",\"infoID\":2001,\"level\":1}");

            // Skill 101 of Table/Skill: five levels, 200 exp from level 2 to 3, +6% attack value at level 2.
            Assert.Equal(2, leader.GetSkillLevelInfo(0).m_Level);
            Assert.Equal(5, leader.GetMaxSkillLevel(0));
            // 150 is the 200 exp from level 2 to 3 minus the 50 already in skillExp1.
            Assert.Equal(150, leader.GetSkillExpToNextLV(0));
            Assert.False(leader.IsSkillMaxLevel(0));
            // At skill level 5 the general is at the maximum, so no exp is required.
            Assert.True(general.IsSkillMaxLevel(0));
            Assert.Equal(0, general.GetSkillRequiredExp(0));

            CalculateAttr.Attr[] attrs = MainUIGeneral.CalculateGroupsValueAttr(new List<Card> { leader, general, equipment });

            // The leader's attack is 150 plus 6% of 150, which is 9.
            Assert.Equal(150 + 9, attrs[0].AttackValue);
            Assert.Equal(900, attrs[0].HealthPoint);
            // HP is 900 plus half of the 159 attack, which is 79.5 and truncates to 979.
            Assert.Equal((int)(900 + 159 * 0.5f), attrs[0].HP);
            Assert.Equal(140 + 8, attrs[1].AttackValue);
            // The equipment's attack stays as its own value, so the skill bonus does not reach it.
            Assert.Equal(equipment.AttackValue, attrs[2].AttackValue);
        }

        [Fact]
        public void TrainingStepsSurviveARestartAndAnEmptyStepDeletesTheKey()
        {
            UpdatePage page = new GameObject("UpdatePage").AddComponent<UpdatePage>();
            CourseManager.TrainingBattleIndex = 2;
            page.StepRecord = page.TrainingStartStep;

            // Reloading PlayerPrefs stands for a restart, so both values must come back from
            // storage.
            PlayerPrefs.Reload();

            Assert.Equal(2, CourseManager.TrainingBattleIndex);
            Assert.Equal("EnterLevel_1", page.StepRecord);

            // Setting an empty step must remove the "TrainingStep" key rather than store an empty
            // value.
            page.StepRecord = string.Empty;
            PlayerPrefs.Reload();

            Assert.False(UserSaves.HasKey("TrainingStep"));
            Assert.Equal(string.Empty, page.StepRecord);
        }
    }
}
