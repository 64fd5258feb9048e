/*
 * Sends the create-player request as soon as the page is shown and reacts to the reply. Show
 * builds a panel and contents, registers CreatPlayerResult on the message handler, then sends the
 * name, a combined camp and character value, and the init type. Three error strings each open a
 * one-button message box whose OK tears this page down and pops back to the previous page.
 */
using UnityEngine;

/// <summary>
/// 玩家创建的界面
/// </summary>
public class UICreatePlayerProcess : UIPageManager.UIPage
{
    /// <summary>
    /// 界面动画
    /// </summary>
    public AnimationClip[] PageContentsAni;

    //界面发布者
    private UIPageManager manager;

    private GameObject panel;

    private GameObject contents;

    /// <summary>
    /// 页面名称
    /// </summary>
    public override string Name
    {
        get { return "UICreatePlayerProcess"; }
    }

    /// <summary>
    /// 显示该界面 
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        if (contents != null)
        {
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.AddComponent<UIPanel>();
            panel.name = "CreateProcessPanel";
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "CreateProcessContents";

        // The handler is registered before the request is sent, so the reply reaches this page.
        Game.GameApp.Instance.MsgHandler.Listener.OnCreatePlayerResult = CreatPlayerResult;
        // The type packs two choices into one number. For example, camp 1 with character 1 gives
        // 1*2+1 = 3.
        Game.GameApp.Instance.MsgHandler.CreatePlayer(UpdatePage.Instance.PlayerName,
                                                      UpdatePage.Instance.Camp*2 + UpdatePage.Instance.Character,
                                                      Game.GameApp.Instance.PlayerInitType);
    }

    /// <summary>
    /// 隐藏该界面
    /// </summary>
    public override void Hide()
    {
        // Destroying the panel removes its contents child as well.
        DestroyImmediate(panel);
        panel = null;
    }

    /// <summary>
    /// 获取界面依托的panel
    /// </summary>
    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="manager">界面管理器</param>
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    void Start()
    {
    }

    private void CreatPlayerResult(WebMsg msg)
    {
        // Only the three error strings below produce a reaction here. Any other m_Error1 value
        // leaves the page as it is.
        Game.CreatePlayerMsg result = msg as Game.CreatePlayerMsg;
        //创建用户重名
        if (result.m_Error1 == "player exist")
        {
            // This is the int overload, so every id is translated, and the single OK button calls
            // BackToCreatplayer.
            UIMessageBox.Show(PagePanel, 5001021, 5001022, 5000014, BackToCreatplayer);
        }
        else if (result.m_Error1 == "invalid characters")
        {
            //创建用户名有不合法的字符
            string errChar = GLib.GUtJsSerializeRead.HexUTF8Decode(result.m_Error2);
            string text = string.Format(MainUIGeneral.FormatString(5001012), errChar);
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5001011), text,
                              MainUIGeneral.FormatString(5000014), BackToCreatplayer);
        }
        else if (result.m_Error1 == "invalid length")
        {
            // m_Error2 is hex-encoded UTF-8. It is decoded and placed into the translated format
            // string.
            string errChar = GLib.GUtJsSerializeRead.HexUTF8Decode(result.m_Error2);
            string text = string.Format(MainUIGeneral.FormatString(5001032), errChar);
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5001031), text,
                              MainUIGeneral.FormatString(5000014), BackToCreatplayer);
        }
    }

    //处理创建角色失败后的回退
    void BackToCreatplayer()
    {
        // Clears contents as well as panel, so a later Show rebuilds the page and sends a new
        // request.
        DestroyImmediate(panel);
        panel = null;
        contents = null;
        manager.PopPage();
    }
}
