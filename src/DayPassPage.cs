/*
 * Refreshes server data when the day changes. Show disables the bottom buttons, queues ten server
 * requests and shows a message box. Confirming the box shows a loading box and runs the requests
 * one at a time, with each completion starting the next. After the last one, the loading box is
 * removed and currentDay is reset. A finish box appears 0.35 s later; confirming it resets local
 * notifications, pops to the first page and shows the intro page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DayPassPage : UIPageManager.UIPage
{
    /// <summary>
    /// The server date at the last ResetCurrentDay, which DayPast compares against; before the
    /// first reset it holds the default DateTimeOffset.
    /// </summary>
    private static DateTimeOffset currentDay;

    private GameObject panel;
    private GameObject contents;

    private UIPageManager manager;
    private Queue<Action> updateTasks;

    public static bool Debug
    {
        get { return false; }
    }

    private static bool debug = false;

    public static void ResetCurrentDay()
    {
        currentDay = (DateTimeOffset)ServerTime.Now.Date;
    }

    private static int debug_value = 0;
    /// <summary>
    /// When debug is set, successive reads alternate false, true, false and so on. Otherwise the
    /// result is true when the year or day of year differs from currentDay; for example, day 365
    /// against day 1 of the next year.
    /// </summary>
    public static bool DayPast
    {
        get
        {
            if (debug)
                return debug_value++ % 2 > 0;
            else
            {
                DateTimeOffset now = ServerTime.Now;
                return currentDay.Year != now.Year || currentDay.DayOfYear != now.DayOfYear;
            }
        }
    }

    public override string Name
    {
        get
        {
            return "DayPassPage";
        }
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }


    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.DisabelBottomButton(true);
        SetupTasks();
        SetupUIWidgets(p.PagePanel.gameObject);
    }

    /// <summary>
    /// CleanUp calls Clear on updateTasks, so Hide relies on Show having already built the queue.
    /// </summary>
    public override void Hide()
    {
        GameObject.DestroyImmediate(panel);
        CleanUp();
        Main.Instance.DisabelBottomButton(false);
    }

    private void SetupUIWidgets(GameObject parent)
    {
        // A repeated Show returns here without a second message box, but SetupTasks has already
        // replaced the queue.
        if (contents != null)
        {
            // there is no need to repeat the initialization.
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "DayPassPagePanel";
            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "DayPassPagePanelContents";
        contents.transform.localPosition = Vector3.zero;

        SetupMain();
    }

    void SetupMain()
    {
        // Confirming starts only the first request; OnTaskFinished chains the rest.
        UIMessageBox.Show(PagePanel, 5000031, 5006111, 5000014, () =>
        {
            Main.Instance.ShowUILoadingBox("DayPass", 0f, true);
            ExecuteTask();
        });
    }

    void SetupTasks()
    {
        MessageHandler msgHandler = Game.GameApp.Instance.MsgHandler;

        // The array order is the run order, and each request reports back through OnTaskFinished.
        Action[] actions = new Action[] { 
			        () => msgHandler.GetActivityReward (OnTaskFinished),
			        () => msgHandler.Event_ACupOfCoffee (OnTaskFinished),
			        () => msgHandler.GetBulletins (OnTaskFinished),
					() => msgHandler.GetStoreEvents (OnTaskFinished),
					() => msgHandler.GetPrepaidEvents(OnTaskFinished),
					() => msgHandler.GetSettings (OnTaskFinished),
					() => msgHandler.GetPVPEvents (OnTaskFinished),
					() => msgHandler.GetPVPEventRecords (OnTaskFinished),
			        () => msgHandler.GetActivityPurchases (OnTaskFinished),
                    () => msgHandler.GetOnlineEvent(OnTaskFinished),
		        };

        updateTasks = new Queue<Action>(actions);
    }

    /// <summary>
    /// Returns false once the queue is empty, which OnTaskFinished treats as the end of the run.
    /// </summary>
    private bool ExecuteTask()
    {
        if (updateTasks.Count > 0)
        {
            Action a = updateTasks.Dequeue();
            a();
            return true;
        }
        return false;
    }

    /// <summary>
    /// msg is not inspected; every completion advances the queue.
    /// </summary>
    private void OnTaskFinished(WebMsg msg)
    {
        if (!ExecuteTask())
        {
            Main.Instance.RemoveUILoadingBox("DayPass");
            ResetCurrentDay();
            Invoke("ShowFinishBox", 0.35f);
        }
    }

    private void ShowFinishBox()
    {
        UIMessageBox.Show(PagePanel, 5000031, 5006112, 5000014, () =>
        {
            LocalNotificationManager.SetCurrentNotificationList();
            manager.PopPagesTo(0);
            Main.Instance.IntroPage();
        });
    }

    private void FakeHiding()
    {
        Destroy(contents);
        contents = null;
        updateTasks.Clear();
        updateTasks = null;
    }

    private void CleanUp()
    {
        panel = null;
        contents = null;
        updateTasks.Clear();
        updateTasks = null;
    }

    private void OnDestory()
    {
        this.panel = null;
        this.contents = null;
        this.manager = null;
        this.updateTasks.Clear();
        this.updateTasks = null;
    }
}
