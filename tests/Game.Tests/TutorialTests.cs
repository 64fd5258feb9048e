using System;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A new player's tutorial (CourseManager, the PlayerTraining table), tapped as the README's run taps it:
    /// the lobby's steps, the training fight, the result, the first gacha and its end.
    /// </summary>
    public class TutorialTests : ServerTest
    {
        const string Lobby = "UIRoot/rootPanel/TopFramePanel(Clone)/";
        const string TipScreen = "UIRoot/rootPanel/TrainingAVGPanel/TrainingAVGContents/New Game Object";
        const string TipText = "UIRoot/rootPanel/TrainingAVGPanel/TrainingAVGContents/AVGDialog(Clone)/Content";

        /// <summary>Waits for the active object at path, then taps it.</summary>
        static void Tap(string path)
        {
            Assert.True(RunUntil(delegate() { return GameObject.Find(path) != null; }), "no " + path);
            Run(0.5f);
            Click(path);
        }

        /// <summary>A finger on a HUD button or the joystick, as the Player's press and drag.</summary>
        static void Hold(string path, int finger, Vector2 delta)
        {
            Assert.True(RunUntil(delegate() { return GameObject.Find(path) != null; }), "no " + path);
            GameObject go = GameObject.Find(path);
            Vector3 at = UICamera.currentCamera.WorldToScreenPoint(go.transform.position);
            UICamera.Notify(go, "OnPress", true);
            Engine.Touch(finger, at, TouchPhase.Began);
            if (delta != Vector2.zero)
            {
                Engine.Touch(finger, new Vector2(at.x, at.y) + delta, TouchPhase.Moved);
                UICamera.Notify(go, "OnDrag", delta);
            }
        }

        static void AssertTip(int id)
        {
            Assert.True(RunUntil(delegate() { return FindLabel(TipText) == MainUIGeneral.FormatString(id); }), "no tip " + id + ", but " + FindLabel(TipText));
        }

        static void AssertMarkOn(string mark, string button)
        {
            Assert.True(RunUntil(delegate()
            {
                GameObject go = GameObject.Find(mark);
                return go != null && go.transform.parent.name == button;
            }), "no mark on " + button);
        }

        [Fact]
        public void NewPlayerWalksTheTutorialToItsEndAndARestartContinuesAtTheSavedStep()
        {
            // Bob, the helper the check page needs; then a new phone.
            EnterLobby("Bob");
            PlayerPrefs.DeleteAll();
            EnterLobby("Alice");

            // The first step: its tip, its mark on the check page's enter button, the other buttons off.
            AssertTip(6002001);
            Assert.Equal("EnterLevel_1", CourseManager.Instance.StepRecord);
            Assert.False(GameObject.Find("GachaPage").collider.enabled, "a button the step has not enabled takes touches");
            Tap(Lobby + "BattlePagePanel/BattlePagePanelContents/SimpleScrollPanel(Clone)/Page0/BattlePageItem0/Button");
            Tap(Lobby + "BattlePagePanel/BattleRoundPagePanel/BattleRoundPagePanelContents/SimpleScrollPanel(Clone)/Page0/BattlePageItem0/Button");
            Tap(Lobby + "BattlePagePanel/BattleRoundPagePanel/FriendSelectPagePanel/FriendSelectPageContents/SimpleScrollPanel(Clone)/Page0/FriendSelectPageItem0/Button");
            AssertMarkOn("TrainingMark(Clone)", "EnterBattle");
            Tap("EnterBattle");

            // The training fight: the fixed cards, the tutorial's tips, then a win.
            Assert.True(RunUntil(delegate() { return Application.loadedLevelName == "FightingPage"; }), "no FightingPage");
            ABFMainController main = GameObject.FindWithTag("main_control").GetComponent<ABFMainController>();
            Assert.Equal(1003, main.BattleData.Characters[2].Info.m_ID);
            Assert.True(RunUntil(delegate() { return main.GetComponent<ABFLoadingState>().BIsLoadingFinish; }), "loading did not finish");
            Tap("LoadingPage");
            for (int i = 0; i < 3; i++)
            {
                Tap("AVG_Button");
            }
            foreach (string button in new string[] { "Btn2_Dodge", "Btn3_MainSkill" })
            {
                AssertMarkOn("TrainingMarkV2(Clone)", button);
                Tap(button);
            }
            Run(1f);
            Hold("Btn1_NormalAttack", 0, Vector2.zero);
            Hold("Joystick", 1, new Vector2(50f, 0f));
            Assert.True(RunUntil(delegate() { return Application.loadedLevelName == "MainPage"; }), "no win");

            // The result, with the mark on its confirm button.
            AssertMarkOn("TrainingMark(Clone)", "ConfirmButton");
            AssertTip(6002002);
            Tap("ConfirmButton");
            AssertTip(6002003);
            Assert.Equal("Step1_1", CourseManager.Instance.StepRecord);

            // A restart continues at the saved step.
            StartProgram();
            Assert.True(RunUntil(delegate() { return Application.loadedLevelName == "MainPage"; }), "no lobby");
            AssertTip(6002003);
            Assert.True(CourseManager.IsTraining);

            // The first gacha, then the last tip, whose tap ends the tutorial.
            Tap("GachaPage");
            Tap("GeneralGacha");
            Tap("Gacha1");
            Tap("MapPoint0");
            Run(2f);
            Tap(Lobby + "GachaPagePanel/GachaGeneralPagePanel/CardTextureDisplay(Clone)/Screen");
            AssertTip(6002006);
            Click(TipScreen);
            Run(0.5f);
            Click(TipScreen);
            Run(1f);
            Assert.False(CourseManager.IsTraining);
            Assert.Equal(String.Empty, CourseManager.Instance.StepRecord);
            Assert.True(GameObject.Find("GachaPage").collider.enabled, "the lobby's buttons are not back");
        }
    }
}
