/*
 * Builds the confirmation page shown after a player name is entered and drives it until the player
 * confirms or backs out. Show creates a panel under the caller's panel and a contents child,
 * instantiates the content prefab into it, wires the buttons and plays the "enter" clip. Widgets
 * are reached by fixed indices into the prefab's WidgetsCollector, so the prefab's collect order
 * must match the accessors. The flag, camp label and portrait stay hidden until an ABAssetModel
 * finishes loading eight assets; then the camp and character from UpdatePage are shown. OK pushes
 * the process page and Back pops this one, each after a timed Invoke.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 输入完用户名点下一步后出现的确认界面
/// </summary>
public class UICreateConfirmPage : UIPageManager.UIPage
{
    /// <summary>
    /// 界面动画
    /// </summary>
    public AnimationClip[] PageContentsAni;

    //各国家旗帜纹理的列表
    public List<Texture> CampList;

    //玩家头像的列表
    public List<Texture> CharacterList;

    //界面发布者
    private UIPageManager manager;

    /// <summary>
    /// Created once by Show as a child of the calling page's panel. FakeHiding leaves it alive;
    /// only Hide destroys it.
    /// </summary>
    private GameObject panel;

    /// <summary>
    /// Non-null while the page is built, which makes Show return early. FakeHiding destroys it and
    /// clears it, so a later Show rebuilds only the contents under the existing panel.
    /// </summary>
    private GameObject contents;

    //几个主要的组件（按照Prefab组件的顺序初始化）
    //通用物件
    private WidgetsCollector widgets;

    /// <summary>
    /// Holds the assets loaded for the current contents. A new one replaces it on each
    /// SetupUIWidgets call, and OnDestroy releases it.
    /// </summary>
    private ABAssetModel assetmodel;

    /// <summary>
    /// 页面名称
    /// </summary>
    public override string Name
    {
        get { return "UICreateConfirmPage"; }
    }

    /// <summary>
    /// 显示该界面 
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        // A second Show while the contents exist does nothing, so widgets and loads are not
        // duplicated.
        if (contents != null)
        {
            return;
        }

        if (panel == null)
        {
            // The panel gets its own UIPanel, which is what PagePanel returns to pages stacked on
            // top of this one.
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.AddComponent<UIPanel>();
            panel.name = "CreateConfirmPanel";
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "CreateConfirmContents";

        // The order matters: SetupUIWidgets needs contents, and PlayAnimation needs the Animation
        // component that SetupAnimations adds to contents.
        SetupUIWidgets();
        SetupAnimations();
        PlayAnimation("enter", null);
    }

    /// <summary>
    /// 隐藏该界面
    /// </summary>
    public override void Hide()
    {
        // Destroying the panel also removes contents, its child. CleanUp then clears both
        // references so the next Show starts from a new panel.
        DestroyImmediate(panel);
        CleanUp();
    }

    /// <summary>
    /// 获取界面依托的panel
    /// </summary>
    public override UIPanel PagePanel
    {
        // Only valid after Show has created the panel. After Hide the field is null.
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

    /// <summary>
    /// 按钮点击响应
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        //点《确定》按钮
        if (src == OKButton)
        {
            // The OK path passes no callback name, so the 0.25 second delay is skipped and
            // OnLeaveCompleted runs 0.7 seconds after the clip starts.
            PlayAnimation("leaveEnter", null);
            Invoke("OnLeaveCompleted", 0.7f);
        }
        else if (src == BackButton)
        {
            // The Back path hands the callback name to PlayAnimation, so OnLeaveCompleted2 runs
            // 0.25 seconds later.
            PlayAnimation("leaveBack", "OnLeaveCompleted2");
        }
    }

    private void PlayLeave(string callBack)
    {
        PlayAnimation("leave");
        Invoke(callBack, 0.25f);
    }

    /// <summary>
    /// 播放指定动画
    /// </summary>
    /// <param name="clipName">Name of the clip.</param>
    private void PlayAnimation(string clipName)
    {
    }

    //确定退出回调
    public void OnLeaveCompleted()
    {
        // Only the contents are removed. The panel stays, so PagePanel still returns a component
        // while the next page is pushed.
        FakeHiding();
        manager.PushPage("UICreatePlayerProcess");
    }

    //关闭退出回调
    public void OnLeaveCompleted2()
    {
        manager.PopPage();
    }

    //在这里获取内部所有组件的方便引用
    private GameObject Background
    {
        // Entries 0 to 6 and 10 to 11 are GameObjects, and entries 7 to 9 are Textures. An entry
        // of another type casts to null, and the GetComponent accessors then fail.
        get { return widgets.collects[0] as GameObject; }
    }

    private UITexture PlayerCharacter
    {
        get { return (widgets.collects[1] as GameObject).GetComponent<UITexture>(); }
    }

    private GameObject BackButton
    {
        get { return widgets.collects[2] as GameObject; }
    }

    private GameObject OKButton
    {
        get { return widgets.collects[3] as GameObject; }
    }

    private UILabel ConfirmInfo
    {
        get { return (widgets.collects[4] as GameObject).GetComponent<UILabel>(); }
    }

    private UILabel TopTitle
    {
        get { return (widgets.collects[5] as GameObject).GetComponent<UILabel>(); }
    }

    private GameObject Camp1
    {
        get { return widgets.collects[6] as GameObject; }
    }

    private Texture waiLabelTex
    {
        get { return widgets.collects[7] as Texture; }
    }

    private Texture suLabelTex
    {
        get { return widgets.collects[8] as Texture; }
    }

    private Texture wuLabelTex
    {
        get { return widgets.collects[9] as Texture; }
    }

    private UITexture CampFlag
    {
        get { return (widgets.collects[10] as GameObject).GetComponent<UITexture>(); }
    }

    private UITexture CampLabelTex
    {
        get { return (widgets.collects[11] as GameObject).GetComponent<UITexture>(); }
    }

    void Start()
    {
    }

    private void SetupUIWidgets()
    {
        // Must run before any widget accessor, because each accessor reads widgets.collects.
        widgets = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/CharacterConfirmContent") as GameObject)
            .GetComponent<WidgetsCollector>();
        SetupButton(BackButton, MainUIGeneral.FormatString(5000011));
        SetupButton(OKButton, MainUIGeneral.FormatString(5000014));
        ConfirmInfo.text = MainUIGeneral.FormatString(5001005);
        // The page title is the name the player entered, not a translated string.
        TopTitle.text = UpdatePage.Instance.PlayerName;
        //初始化时隐藏头像和阵营
        CampFlag.enabled = false;
        CampLabelTex.enabled = false;
        PlayerCharacter.enabled = false;

        // These paths also serve as lookup keys for GetAsset later: three flags, three camp sound
        // prefabs and two portraits.
        List<string> names = new List<string>();
        names.Add("Texture/UI/flag01");
        names.Add("Texture/UI/flag02");
        names.Add("Texture/UI/flag03");
        names.Add("UILocal/SFX/WeiLabelSFX");
        names.Add("UILocal/SFX/SuLabelSFX");
        names.Add("UILocal/SFX/WuLabelSFX");
        names.Add("Texture/UI/k02_p44");
        names.Add("Texture/UI/k02_p44_2");
        ABAssetModel.Listener listenter = new ABAssetModel.Listener();
        // The loaded index is ignored. A Character of 0 selects k02_p44, and any other value
        // selects k02_p44_2.
        listenter.onLoadComplete = delegate(int index)
        {
            //显示阵营
            EnableCampObj(UpdatePage.Instance.Camp);
            PlayerCharacter.enabled = true;
            if (UpdatePage.Instance.Character == 0)
            {
                PlayerCharacter.mainTexture = assetmodel.GetAsset("Texture/UI/k02_p44") as Texture;
            }
            else
            {
                PlayerCharacter.mainTexture = assetmodel.GetAsset("Texture/UI/k02_p44_2") as Texture;
            }
        };
        // Any earlier model is released before a new load starts, so a rebuilt page does not keep
        // two asset sets.
        if (assetmodel != null)
            assetmodel.ReleaseAssetMap();
        assetmodel = new ABAssetModel();
        // Starts the load. The listener runs later, which is why the flag, label and portrait were
        // disabled above.
        assetmodel.InceptTask(names, listenter);
    }

    private void SetupButton(GameObject button, string text)
    {
        // The label is optional, so a button without a child label keeps its prefab text.
        if (button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = text;
        }

        // The click reaches OnBtnClicked by message name on this page's GameObject, and
        // OnBtnClicked then tells the two buttons apart by reference.
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void SetupAnimations()
    {
        // The clips are added only once per contents object. PageContentsAni needs at least three
        // entries, mapped in order to "enter", "leaveEnter" and "leaveBack".
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(PageContentsAni[0], "enter");
            contents.animation.AddClip(PageContentsAni[1], "leaveEnter");
            contents.animation.AddClip(PageContentsAni[2], "leaveBack");
        }
    }

    //播放指定动画
    private void PlayAnimation(string clipName, string callback)
    {
        // The callback fires after a fixed 0.25 seconds, whatever the clip's length.
        contents.animation.Play(clipName);
        if (callback != null)
        {
            Invoke(callback, 0.25f);
        }
    }

    //显示该界面对应的阵营旗帜
    private void EnableCampObj(int index)
    {
        //显示阵营旗帜
        CampFlag.enabled = true;
        CampLabelTex.enabled = true;

        string pathFlag = string.Empty;
        string pathSFX = string.Empty;
        // Camp 0 and camp 1 each select their own flag, sound and label. Any other value falls to
        // the third set, so a camp of 2 or of -1 both show flag03.
        if (UpdatePage.Instance.Camp == 0)
        {
            pathFlag = "Texture/UI/flag01";
            pathSFX = "UILocal/SFX/WeiLabelSFX";
            CampLabelTex.mainTexture = waiLabelTex;
        }
        else if (UpdatePage.Instance.Camp == 1)
        {
            pathFlag = "Texture/UI/flag02";
            pathSFX = "UILocal/SFX/SuLabelSFX";
            CampLabelTex.mainTexture = suLabelTex;
        }
        else
        {
            pathFlag = "Texture/UI/flag03";
            // This sound path is requested in the load list above along with the other two.
            pathSFX = "UILocal/SFX/WuLabelSFX";
            CampLabelTex.mainTexture = wuLabelTex;
        }
        // The texture is taken from the finished load by the same path string used in the load
        // list.
        CampFlag.mainTexture = assetmodel.GetAsset(pathFlag) as Texture;

        //当前界面上启动显示该阵营的音效
        NGUITools.AddChild(Camp1, assetmodel.GetAsset(pathSFX) as GameObject);
    }

    /// <summary>
    /// 将对UI的引用置空，准备Panel的隐藏或销毁
    /// </summary>
    private void CleanPart()
    {
        // Only the reference is cleared. Callers destroy the object first.
        contents = null;
    }

    private void CleanUp()
    {
        CleanPart();
        // After this both references are null, so Show builds a new panel and new contents.
        panel = null;
    }

    /// <summary>
    /// 伪装的隐藏，实际移除当前界面
    /// </summary>
    private void FakeHiding()
    {
        // Destroy is deferred to the end of the frame, but contents is cleared at once, so Show
        // can run again immediately.
        Destroy(contents);
        CleanPart();
    }

    private void OnDestroy()
    {
        if (assetmodel != null)
        {
            // Frees the loaded assets when the page object itself is destroyed, not when it is
            // only hidden.
            assetmodel.ReleaseAssetMap();
        }
        assetmodel = null;
        // Clears this component's object references through the shared release helper.
        MRelease.ClearAllObjectPoint(this);
    }
}
