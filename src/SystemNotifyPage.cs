/*
 * Shows due system notifications one at a time in a memo box, then leaves. Show builds the panel
 * and contents, takes the due list from SystemNotifyManager, disables the bottom buttons, sorts
 * the entries by whether they carry an enterPage, clears enterPage on all but the last, and sets
 * up every entry's mark. Each OK click records the front entry's enterPage, drops that entry and
 * shows the next. After the last entry the page enables the bottom buttons again and either pops
 * itself or pops down to index 0 and pushes the recorded page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SystemNotifyPage : UIPageManager.UIPage
{
    public AnimationClip[] contentsAni;

    private GameObject panel = null;
    private GameObject contents = null;
    private WidgetsCollector widgets;
    private UIPageManager manager = null;
    private List<SystemNotifyManager.Notification> notifications;

    /// <summary>
    /// Set from the entry being dismissed and read when leaving to decide whether to open a page.
    /// </summary>
    private string enterPage = string.Empty;



    public override string Name
    {
        get { return "SystemNotifyPage"; }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // A second Show while contents exist is ignored.
        if (contents != null)
        {
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "SystemNotifyPagePanel";
            panel.AddComponent<UIPanel>();
            panel.transform.localPosition = new Vector3(0, 0, -50);
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "SystemNotifyPageContents";
        contents.transform.localPosition = new Vector3(0, 0, -50);

        notifications = SystemNotifyManager.Instance.GetCurrentNotification();

        // With nothing due the page leaves at once; enterPage is still empty, so it only pops
        // itself.
        if (notifications.Count <= 0)
        {
            Leave();
            return;
        }

        Main.Instance.DisabelBottomButton(true);

        // The sort key is 1 for an entry with an enterPage and 0 otherwise.
        Algorithms.SortList.Sort<SystemNotifyManager.Notification, int>(notifications, x =>
        {
            int ret = 0;
            if (!string.IsNullOrEmpty(x.enterPage))
            {
                ret = 1;
            }
            return ret;
        });
        //只有排序靠后的可以跳转新页面
        for (int i = notifications.Count - 2; i >= 0; i--)
        {
            // Every entry but the last loses its enterPage; with three entries, indices 1 and 0
            // are cleared, so at most one page jump can follow.
            notifications[i].enterPage = string.Empty;
        }
        foreach (SystemNotifyManager.Notification _mk in notifications)
        {
            // Marks are set up for all entries at once, not as each one is shown.
            CourseManager.Instance.SetupMark(_mk.markName, (TrainingMarkManager.MarkTpye)_mk.markType);
        }

        // Only the first entry is shown now; the rest follow one by one through OnBtnClicked.
        PushRemainMemo(notifications[0]);
    }

    public override void Hide()
    {
        GameObject.DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public void OnBtnClicked(GameObject src)
    {
        // Earlier entries carry an empty enterPage, so this ends up non-empty only when the last
        // entry is dismissed.
        enterPage = notifications[0].enterPage;
        notifications.RemoveAt(0);

        if (notifications.Count <= 0)
        {
            Leave();
            return;
        }
        else
        {
            PushRemainMemo(notifications[0]);
        }

    }



    public void Leave()
    {
        // OnLeaveCompleted runs by method name after 0.1 s.
        Invoke("OnLeaveCompleted", 0.1f);
    }

    public void OnLeaveCompleted()
    {
        Main.Instance.DisabelBottomButton(false);
        if (string.IsNullOrEmpty(enterPage))
        {
            manager.PopPage();
        }
        else
        {
            // Pops down to index 0 before pushing, so the target page opens there rather than
            // above this page.
            manager.PopPagesTo(0);
            manager.PushPage(enterPage);
            // Cleared so that a later leave with no page only pops.
            enterPage = string.Empty;
        }
    }

    private void CleanPart()
    {
        contents = null;
    }

    private void CleanUp()
    {
        CleanPart();
        panel = null;
        notifications = null;
    }

    private void FakeHiding()
    {
        // Unlike Hide, this uses the deferred Destroy, so the object lasts until the end of the
        // frame while the field is already null.
        GameObject.Destroy(contents);
        CleanPart();
    }

    // Use this for initialization
    void Start()
    {

    }

    private void PushRemainMemo(SystemNotifyManager.Notification note)
    {
        string[] message = new string[]{
            MainUIGeneral.FormatString(note.titleID),
            MainUIGeneral.FormatString(note.messageID)
        };
        // An 855 by 365 memo box holds the title and message, with one translated button that
        // calls OnBtnClicked.
        UIMemoBox memo = UIMemoBox.Show(contents,
            Vector3.zero,
            new Vector2(855f, 365f),
            message,
            new UIMemoBox.ButtonData[] { new UIMemoBox.ButtonData(MainUIGeneral.FormatString(5000014), OnBtnClicked) });

        // A 1200 by 1200 box collider is added to the memo box's object, and the label at index 1
        // is set to top-left alignment.
        BoxCollider bc = memo.gameObject.AddComponent<BoxCollider>();
        bc.size = new Vector3(1200f, 1200f, 1f);
        memo.MemoLabels[1].pivot = UIWidget.Pivot.TopLeft;
        memo.HideSpliter = true;
    }
}
