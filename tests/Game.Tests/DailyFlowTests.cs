/*
 * Checks the lobby's day-based features through the user's taps. After a new guest reaches the
 * lobby, every action the server answers is recorded, and the tests compare that log and the
 * client's state with what is expected. A new server day is simulated by adding to
 * Wire.ClockShift; PauseAndResume drives the engine's pause and resume and waits for the time
 * sync. Because ClockShift is static, Dispose resets it to zero so that later tests start from the
 * unshifted clock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The lobby's daily flow as the Player joins it: the daily gift on entering the lobby, the day's
    /// rollover once the server's clock has moved, and the time sync when the application comes back
    /// from the background.
    /// </summary>
    public class DailyFlowTests : ServerTest
    {
        /// <summary>
        /// Collects the server's log lines and is read back by Requests. Its buffer is cleared
        /// directly when a test wants only the requests from a later point.
        /// </summary>
        readonly StringWriter m_Requests = new StringWriter();

        /// <summary>
        /// A new guest in the lobby, the server logging the actions it answers from now on.
        /// </summary>
        void EnterLobbyLogged()
        {
            EnterLobby("Alice", "SkipTraining");
            Assert.True(RunUntil(delegate() { return GameObject.Find("DailyRewardBox(Clone)") != null; }), "no daily reward page");
            // Logging starts only once the daily reward page is up, so the log-in requests are
            // left out. The writer is wrapped so that concurrent writes do not interleave.
            Server.Log = TextWriter.Synchronized(m_Requests);
        }

        /// <summary>
        /// The actions the server answered since the lobby was entered, in order.
        /// </summary>
        List<string> Requests()
        {
            List<string> actions = new List<string>();
            // The second space-separated token of each line is taken as the action; a line of the
            // form "X player/getTimeNow" yields "player/getTimeNow". Lines with fewer than two
            // tokens, such as the empty line after the last '\n', are skipped.
            foreach (string line in m_Requests.ToString().Split('\n'))
            {
                string[] parts = line.Split(' ');
                if (parts.Length > 1) actions.Add(parts[1]);
            }
            return actions;
        }

        /// <summary>
        /// The application to the background and back; true once the server's time came back.
        /// </summary>
        bool PauseAndResume()
        {
            Engine.ApplicationPause(true);
            Run(0.5f);
            Engine.ApplicationPause(false);
            // Both conditions are needed. The sync request must have been answered, and ServerTime
            // must be within one minute of Wire.UtcNow, which already includes ClockShift.
            return RunUntil(delegate() { return Requests().Contains("player/getTimeNow") && Math.Abs((ServerTime.Now - Wire.UtcNow()).TotalMinutes) < 1; });
        }

        [Fact]
        public void TheDailyGiftIsGrantedOnANewServerDayAndNotTwice()
        {
            EnterLobbyLogged();
            Assert.True(GameApp.Instance.SelfData.OnlineGiftNewGot);
            Assert.Equal(0, GameApp.Instance.SelfData.OnlineGiftIndex);
            Assert.Equal("DAY 1", GameObject.Find("DailyRewardBox(Clone)").transform.Find("day").GetComponent<UILabel>().text);
            Assert.False(DailyRewardPage.Expired);

            // A second claim on the same day must report nothing new and leave the index at 0.
            GetOnlineGiftMsg again = null;
            GameApp.Instance.MsgHandler.GetOnlineGift(delegate(WebMsg msg) { again = (GetOnlineGiftMsg)msg; });
            Assert.True(RunUntil(delegate() { return again != null; }), "no reply to a second claim");
            Assert.False(again.m_NewGot);
            Assert.Equal(0, again.m_Index);

            // One shifted day later the claim is new again and the index moves to 1.
            Wire.ClockShift += TimeSpan.FromDays(1);
            GetOnlineGiftMsg next = null;
            GameApp.Instance.MsgHandler.GetOnlineGift(delegate(WebMsg msg) { next = (GetOnlineGiftMsg)msg; });
            Assert.True(RunUntil(delegate() { return next != null; }), "no reply on the next day");
            Assert.True(next.m_NewGot);
            Assert.Equal(1, next.m_Index);
        }

        [Fact]
        public void TheBulletinsShowOneATapWithTheirPictureAndTheLastOnesPageLinkOpensThatPage()
        {
            EnterLobbyLogged();
            Click("button");
            Run(1f);
            Click("button");
            Assert.True(RunUntil(delegate() { return FindLabel("Text") != null; }), "no bulletins");
            Assert.Equal("Welcome back, general! Your daily gift is in the mail box.", FindLabel("Text"));
            Click("OKButton");
            Assert.True(RunUntil(delegate() { return GameObject.Find("SimpleTexture(Clone)") != null; }), "no picture");
            // The picture comes from its own request, which is why it appears in the log.
            Assert.Contains("bulletin/pic/1", Requests());
            Click("OKButton");
            Run(1f);
            Assert.Equal("Activity stages are open today.", FindLabel("Text"));
            // The last bulletin's button is labelled "Go" and opens a page instead of going on to
            // the next bulletin.
            Assert.Equal("Go", GameObject.Find("OKButton").GetComponentInChildren<UILabel>().text);
            Click("OKButton");
            Assert.True(RunUntil(delegate() { return Main.Instance.PageManager.GetTopPage().Name == "ActivityPage"; }), "the link opened no page");
        }

        [Fact]
        public void ResumingSyncsTheServersTimeAndSeesTheNewDay()
        {
            EnterLobbyLogged();
            Assert.False(DayPassPage.DayPast);

            // The day is shifted before the pause, so the sync on resume is what lets the client
            // notice it.
            Wire.ClockShift += TimeSpan.FromDays(1);
            Assert.True(PauseAndResume(), "the time was not synced on resume");
            Assert.True(DayPassPage.DayPast);
        }

        [Fact]
        public void ALobbyPageAfterTheDaysChangeRefreshesInOrderAndReturnsToTheIntroPages()
        {
            EnterLobbyLogged();
            Wire.ClockShift += TimeSpan.FromDays(1);
            Assert.True(PauseAndResume(), "the time was not synced on resume");
            // Clearing the log leaves only the requests made by the refresh below.
            m_Requests.GetStringBuilder().Clear();

            Click("BattlePage");
            Assert.True(RunUntil(delegate() { return GameObject.Find("DayPassPagePanel") != null && GameObject.Find("MessageBoxOK") != null; }), "no day pass notice");
            Run(0.5f);
            Click("MessageBoxOK");
            Assert.True(RunUntil(delegate() { return Requests().Contains("promo/getOnlineEvent") && GameObject.Find("MessageBoxOK") != null; }), "the refresh did not finish");
            // The refresh's requests must come in exactly this order, and none may be missing or
            // repeated.
            Assert.Equal(new string[] { "promo/getActivityReward", "activity/event_acupofcoffee", "bulletin/getBulletins", "store/getEvents",
                "store/gatPrepaidEvent", "player/getSettings", "pvp/getTodayPVPEvent", "pvp/getEventRecord",
                "activity/getActivityPurchases", "promo/getOnlineEvent" }, Requests().ToArray());
            // The refresh clears DayPast, so the day is not handled twice.
            Assert.False(DayPassPage.DayPast);

            Run(0.5f);
            Click("MessageBoxOK");
            Assert.True(RunUntil(delegate() { return GameObject.Find("DailyRewardBox(Clone)") != null; }), "no daily reward on the new day");
            Assert.Equal(1, GameApp.Instance.SelfData.OnlineGiftIndex);
        }

        [Fact]
        public void AnUnlockNoticeOfGameSettingShowsOnBattlePageOnceItIsDue()
        {
            EnterLobbyLogged();
            Assert.Empty(SystemNotifyManager.Instance.GetCurrentNotification());

            // Setting this level record is what makes the notice due, so it appears the next time
            // BattlePage is opened.
            GameApp.Instance.SelfData.LevelRecords[10013] = 1;
            Click("BattlePage");
            Assert.True(RunUntil(delegate() { return GameObject.Find("MemoButton0") != null; }), "no notice");
            Assert.Equal(MainUIGeneral.FormatString(5030004), GameObject.Find("UIMemoBox(Clone)").GetComponent<UIMemoBox>().MemoLabels[1].text);
            Click("MemoButton0");
            Assert.True(RunUntil(delegate() { return GameObject.Find("UIMemoBox(Clone)") == null && Main.Instance.PageManager.GetTopPage().Name == "BattlePage"; }), "the notice stayed");
        }

        [Fact]
        public void TheOnlineEventsRewardIsClaimedOnceThePlayerWasOnlineOnItsDays()
        {
            EnterLobbyLogged();
            OnlineEvent due = GameApp.Instance.ActivityData.OnlineEvent;
            // On the first day the event still needs two online days and has time left.
            Assert.Equal(2, due.RequiredDayCount);
            Assert.True(due.SecondsLeft > 0);

            Wire.ClockShift += TimeSpan.FromDays(1);
            WebMsg reply = null;
            GameApp.Instance.MsgHandler.GetOnlineEvent(delegate(WebMsg msg) { reply = msg; });
            Assert.True(RunUntil(delegate() { return reply != null; }), "no online event");
            // After one shifted day the countdown reads zero and the reward can be claimed.
            Assert.Equal(0f, GameApp.Instance.ActivityData.OnlineEvent.SecondsLeft);

            OnlineEventUI.Show(Main.Instance.PageManager.GetTopPage().PagePanel.gameObject, Vector3.zero);
            Run(0.5f);
            Click("OnlineEventUI");
            Assert.True(RunUntil(delegate() { return GameObject.Find("MessageBoxOK") != null; }), "the reward was not given");
            Run(0.5f);
            Assert.Equal(MainUIGeneral.FormatString(5001260), FindLabel("Information"));
            // Once the reward is claimed, the event moves on to a requirement of five days.
            Assert.Equal(5, GameApp.Instance.ActivityData.OnlineEvent.RequiredDayCount);
        }

        public override void Dispose()
        {
            // The static shift is reset before the base cleanup, so it does not carry over into
            // other tests.
            Wire.ClockShift = TimeSpan.Zero;
            base.Dispose();
        }
    }
}
