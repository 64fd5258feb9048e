/*
 * Shows the camp selection page by building a panel and a contents holder under the caller's
 * panel, then instantiating the CreatPlayerManager prefab and starting it. All selection logic
 * lives in that prefab. Hide destroys the panel and clears both references so a later Show
 * rebuilds from scratch.
 */
using UnityEngine;

/// <summary>
/// 玩家创建选择阵营界面
/// </summary>
public class UICreatePlayer : UIPageManager.UIPage
{
    //界面发布者
    private UIPageManager manager;

    private GameObject panel;

    /// <summary>
    /// 页面名称
    /// </summary>
    public override string Name
    {
        get { return "UICreatePlayer"; }
    }

    private GameObject contents;

    /// <summary>
    /// 获取界面依托的panel
    /// </summary>
    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    void Start()
    {
    }

    /// <summary>
    /// 显示该界面
    /// </summary>
    /// <param name="topPage">当前顶层界面</param>
    public override void Show(UIPageManager.UIPage topPage)
    {
        // Repeated Show calls while the contents exist are ignored.
        if (contents != null)
        {
            return;
        }

        if (panel == null)
        {
            // The panel is created once and nested under the page that was on top when this one
            // was shown.
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.name = "CreatPlayerPanel";

            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "CreatPlayerContents";
        // Pins the contents at the panel's origin before the prefab is added.
        contents.transform.localPosition = Vector3.zero;
        SetupUIWidget();
    }

    /// <summary>
    /// 隐藏该界面
    /// </summary>
    public override void Hide()
    {
        // The null check lets Hide run twice, or before any Show.
        if (panel != null)
        {
            DestroyImmediate(panel);
        }

        CleanUp();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="manager">界面管理器</param>
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    private void SetupUIWidget()
    {
        CreatPlayerManager player = NGUITools.AddChild(contents,
                                                       Resources.Load("UILocal/Prefabs/CreatPlayerManager") as
                                                       GameObject).GetComponent<CreatPlayerManager>();
        // Hands control to the manager component, which drives the rest of the selection.
        player.StartCreatPlayer();
    }

   
    private void CleanUp()
    {
        panel = null;
        contents = null;
    }

    /// <summary>
    /// 伪装的隐藏，实际移除当前界面
    /// </summary>
    private void FakeHiding()
    {
        // Only the contents go, and the field keeps its reference.
        Destroy(contents);
    }
}
