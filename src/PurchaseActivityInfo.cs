/*
 * Shows a prefab popup that describes a purchase activity for a level group and reports whether
 * the player confirmed. Show instantiates the prefab under a parent and places it. SetupInfoWidget
 * fills the title, a multi-line body built from activity parameters and the player's purchase
 * record, and the footer, then wires both buttons and plays "enter". Either button plays "leave";
 * 0.25 s later OnLeaveComplete passes true for OK or false for Cancel to the stored callback and
 * destroys the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Game;

public class PurchaseActivityInfo : MonoBehaviour {
    public AnimationClip[] contentsAni;
    public GameObject content;

    public UILabel info_Title;
    public UILabel info_Content;
    public UILabel info_Bottom;

    public GameObject info_ok;
    public GameObject info_cancel;

    private Action<bool> btnClick_act;
    private Action ok_act;
    private Action cancel_act;

    private string catagory = "PurchaseActivityInfo";
    private GameObject button;
    static Action<bool> md;



    // Use this for initialization
    void Start() {

    }
    /// <summary>
    /// Returns the component so the caller keeps a handle; the prefab must carry
    /// PurchaseActivityInfo on its root.
    /// </summary>
    public static PurchaseActivityInfo Show(GameObject parent, Vector3 localPos, Game.Activity activity, LevelGroup levelGroup, Action<bool> btnClick) {
        PurchaseActivityInfo info = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/PurchaseInfo") as GameObject).GetComponent<PurchaseActivityInfo>();
        info.transform.localPosition = localPos;
        info.SetupInfoWidget(activity, levelGroup, btnClick);
        return info;
    }


    public void SetupInfoWidget(Game.Activity activity, LevelGroup levelGroup, Action<bool> btnClick) {
        btnClick_act = btnClick;
        // GetCountStr treats a null purchase as zero past purchases.
        ActivityPurchase purchase = GameApp.Instance.ActivityData.GetActivityPurchase(activity.Info.m_ID);
        info_Title.text = String.Format(MainUIGeneral.FormatString(5024008), levelGroup.Info.Title, levelGroup.Info.Name);
        /* 活动生效时间 */
        string actTime = String.Format(MainUIGeneral.FormatString(5024009), GetActivityOpenTimeStr(activity));
        /* 活动次数 */
        string count = GetCountStr(activity, purchase);
        // m_Parameters must hold at least four entries, since index 1 is read in GetCountStr,
        // index 2 here and index 3 below.
        int success = activity.Info.m_Parameters[2];
        string successString = String.Format(MainUIGeneral.FormatString(5024022), success);
        /* 全服购买次数	*/
        string buyCount = MainUIGeneral.FormatString(5024003);
        /* 解锁时间 */
        int unlocktime = activity.Info.m_Parameters[3];
        // Only the largest whole unit is shown. For example, 7200 becomes 120 then 2 and takes the
        // hour text; 90 becomes 1 then 0 and takes the minute text; 45 gives 0 and shows 45
        // unchanged.
        int time_minute = unlocktime / 60;
        int time_hour = time_minute / 60;
        if (time_hour > 0) {
            buyCount += String.Format(MainUIGeneral.FormatString(5024006), time_hour);
        }
        else if (time_minute > 0) {
            buyCount += String.Format(MainUIGeneral.FormatString(5024005), time_minute);
        }
        else {
            buyCount += String.Format(MainUIGeneral.FormatString(5024004), unlocktime);
        }

        // Empty entries become blank lines between groups, and AppendLine also leaves a newline
        // after the last line.
        string[] lines = new string[] {
            actTime, string.Empty, successString, string.Empty, count,buyCount
        };
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < lines.Length; i++) {
            sb.AppendLine(lines[i]);
        }
        info_Content.text = sb.ToString();
        info_Bottom.text = MainUIGeneral.FormatString(5024023);

        SetupAnimations();
        // Both buttons route to OnBtnClicked, and only OK plays the agree sound.
        SetupBtn(info_ok, MainUIGeneral.FormatString(5000014), "OK", true); //确定按钮
        SetupBtn(info_cancel, MainUIGeneral.FormatString(5000023), "Cancel", false);
        PlayAnimation("enter", null);
    }
    string GetActivityOpenTimeStr(Game.Activity activity) {
        var result = new StringBuilder();

        int[] day = new int[]{
            5024017,
            5024011,
            5024012,
            5024013,
            5024014,
            5024015,
            5024016
        };
        var split = MainUIGeneral.FormatString(5024010);
        var space = MainUIGeneral.FormatString(5024018);
        var format = "yyyy/M/d HH:mm";
        //活动按星期循环
        if (activity.IsCycleDay) {
            for (int i = 0; i < activity.Info.m_CycleDay.Length; i++) {
                // day is indexed by the same position as m_CycleDay, and each enabled day adds its
                // name plus the separator. The Remove after the loop then drops one character, the
                // separator after the last day.
                result.Append(activity.Info.m_CycleDay[i] ? MainUIGeneral.FormatString(day[i]) + split : string.Empty);
            }
            // ","卸载最后一个
            result.Remove(result.Length - 1, 1);
        }
        //活动不需要周期性，直接判断时间
        else {
            // The 5024018 text is a format with two slots, filled with the start and end written
            // as year/month/day hour:minute.
            result.Append(String.Format(space,
            activity.Info.m_StartTime.ToString(format),
            activity.Info.m_EndTime.ToString(format)));
        }
        return result.ToString();
    }
    string GetCountStr(Game.Activity activity, ActivityPurchase purchase) {
        string format = MainUIGeneral.FormatString(5024019);

        int totalCount = activity.Info.m_Parameters[1];
        // Example: 2 past purchases and a total of 5 fill the 5024020 text with 2 and 5, while a
        // total of 0 or less shows the 5024021 text instead.
        int oldCount = (purchase != null ? purchase.GetCount(activity.IsCycleDay): 0);

        if (totalCount > 0) {
            string count = String.Format(MainUIGeneral.FormatString(5024020), oldCount, totalCount);
            format = String.Format(format, count);
        }
        else {
            format = String.Format(format, MainUIGeneral.FormatString(5024021));
        }

        return format;
    }

    private void SetupBtn(GameObject button, string text, string courseNumber, bool agreeSound = true) {
        //设置字符
        if (button.GetComponentInChildren<UILabel>() != null) {
            // The label is set only when the button has a UILabel child.
            button.GetComponentInChildren<UILabel>().text = text;
        }
        //设置CourseButton
        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);
        //设置MSG
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked",
            UIButtonMessage.Trigger.OnClick);
        //设置声音
        MainUIGeneral.AddUIButtonSoundPlayer(button, agreeSound ? MainUIGeneral.SoundAgree : MainUIGeneral.SoundCancel);
    }
    void OnBtnClicked(GameObject src) {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        // The clicked object is stored so that OnLeaveComplete, run later by name, can tell OK
        // from Cancel.
        button = src;

        // play ani
        PlayAnimation("leave", "OnLeaveComplete");
    }
    void OnLeaveComplete() {
        // A null callback is replaced by a no-op, so the calls below need no check.
        if (btnClick_act == null) {
            btnClick_act = (result) => { };
        }
        if (button == info_ok) {
            btnClick_act(true);
        }
        else if (button == info_cancel) {
            btnClick_act(false);
        }
        // The popup destroys itself whichever button was pressed; a button that matches neither
        // calls nothing.
        Destroy(gameObject);
    }

    private void SetupAnimations() {
        // Clips are added only when the component is missing: index 0 becomes "enter" and index 1
        // becomes "leave".
        if (content.animation == null) {
            content.AddComponent<Animation>();
            content.animation.AddClip(contentsAni[0], "enter");
            content.animation.AddClip(contentsAni[1], "leave");
        }
    }

    //动画相关的桥梁函数, 隐藏了具体的底层动画系统的API调用, 转而提供一个一致性的调用方式
    //这样, 在本类内部可以保证内部不会将具体的底层动画系统的调用写得处处都是, 而不得不在换用
    //底层系统时也要重写每一处具体的动画调用了, 只需修改PlayAnimation里的实现即可
    private void PlayAnimation(string clipName, string callback) {
        content.animation.Play(clipName);
        if (callback != null) {
            // Invoke runs the named method on this component after a fixed 0.25 s, regardless of
            // the clip's length.
            Invoke(callback, 0.25f);
        }
    }
}
