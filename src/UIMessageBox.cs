/*
 * Shows modal message boxes built from the UIMessageBox prefab. UIMessageBoxInfo carries the
 * texts. The static Show overloads instantiate the prefab under a parent and choose no-button,
 * single-button or two-button mode from how many callbacks are passed. Each callback is wrapped in
 * a MsgTempObject that runs it and then destroys the box. The Show* setters run right after
 * instantiation, before Unity calls Start. Start then applies texts, button wiring, sounds,
 * colours and animation, and plays the PageIn clip. The int overloads translate ids through
 * CommonData first.
 */
using System;
using UnityEngine;

/// <summary>
/// Plain text holder for one box. Fields left at the empty default produce blank labels, or, for
/// the title, a hidden title object.
/// </summary>
public class UIMessageBoxInfo
{
    public string title = string.Empty;
    public string infomation = string.Empty;
    public UIWidget.Pivot infoPivot = UIWidget.Pivot.Top;
    public string chechInfo = string.Empty;
    public string warningInfo = string.Empty;
    public string okString = string.Empty;
    public string cancelBtnstring = string.Empty;
}

/// <summary>
/// courseModel用的UIMessageBox
/// </summary>
public class UIMessageBox : UIPageControl
{
    //一个内部类，专门用来处理为了匿名函数被取局部变量后在之后re_init的问题。
    private class MsgTempObject
    {
        public Action OK = null;
        public Action Cancel = null;
        public UIMessageBox msgBox = null;

        /// <summary>
        /// The user callback runs first, while the box still exists, and then the box is destroyed.
        /// Clearing msgBox makes a repeated call skip the destroy.
        /// </summary>
        public void OKDelegate()
        {
            if (OK != null)
                OK();
            if (msgBox != null && msgBox.gameObject != null)
                Destroy(msgBox.gameObject);
            msgBox = null;
        }

        public void CancelDelegate()
        {
            if (Cancel != null)
                Cancel();
            if (msgBox != null && msgBox.gameObject != null)
                Destroy(msgBox.gameObject);
            msgBox = null;
        }
    }

    //设置NGUI的UI面板
    //单按钮的位置
    public GameObject sBtnPoint;
    //双按钮点击OK的位置
    public GameObject dBtnOKPoint;
    //双按钮点击Cancel的位置
    public GameObject dBtnCancelPoint;
    //标题
    public GameObject title;
    //标题
    public GameObject titleLabel;
    //内容
    public GameObject infomationLabel;
    //内容（可选）
    public GameObject checkInfoLabel;
    //内容（可选）
    public GameObject warningInfoLabel;
    //确认按钮
    public GameObject okButton;
    //确认按钮文字信息
    public GameObject okLabel;
    //取消按钮（Single模式时勿用）
    public GameObject cancelButton;
    //取消按钮文字信息
    public GameObject cancelLabel;
    //内容背景
    public GameObject contentBG;
    //内容可选背景
    public GameObject contentBottomBG;
    //需要播放动画的控件
    public GameObject tweenObject;

    /// <summary>
    /// Only one set is used. Two-button mode fills OKFunction and CancelFunction, and single mode
    /// fills SingleBtnFunction.
    /// </summary>
    public Action OKFunction = null;
    public Action CancelFunction = null;
    public Action SingleBtnFunction = null;

    public AnimationClip pageIn;
    public AnimationClip pageOut;

    /// <summary>
    /// Set by a Show* setter before Start. If it is still null, Start writes no texts.
    /// </summary>
    UIMessageBoxInfo info = null;
    /// <summary>
    /// Set together by the Show* setters. They decide in SetButtonProperty which buttons are shown
    /// and which handlers they call.
    /// </summary>
    bool hasBtn = true;
    bool isSingle = false;

    /// <summary>
    /// Category and button names passed to AddCourseButton. Index 0 is the OK button and index 1
    /// the Cancel button.
    /// </summary>
    string catagory = "UIMsgBox";
    string[] names = new string[] { "OK", "Cancel" };
    /// <summary>
    /// Applied to the background's y scale in no-button mode. For example, a scale of 200 becomes
    /// 160.
    /// </summary>
    float nonBtnBGSizeAdd = -40f;

    string pageInName = "PageIn";
    string pageOutName = "PageOut";
    /// <summary>
    /// Delay used by StartFunction in Start and by the one-argument LeaveFunction.
    /// </summary>
    float animationDuration = 0.25f;

    /// <summary>
    /// 静态的消息盒显示方法，设置为静态的，可以通过类名直接调用
    ///
    /// messageInfo    表头信息，设置消息盒的主体信息
    /// parentPanel    该消息盒所依附的Panel，用该方法可以使得消息盒实例称为parentPanel的孩子
    /// okCancelDelegate   消息盒实例可以携带的回调函数，最多可带两层回调函数（确定，取消）
    /// 实际使用中通常只用一个
    /// return 新创建的消息盒实例
    /// </summary>
    public static UIMessageBox Show(UIMessageBoxInfo info, UIPanel parentPanel, params Action[] okCancelDelegate)
    {
        // The prefab is loaded from Resources and parented to the given panel.
        GameObject msgObj = NGUITools.AddChild(parentPanel.gameObject,
                                               Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        //添加UIPanel到该面板
        msgObj.AddComponent<UIPanel>();
        //改变相对位置
        msgObj.transform.localPosition = new Vector3(0, 0, -49);

        MsgTempObject tempObj = new MsgTempObject();
        //给对应的tempObj赋值留言板
        tempObj.msgBox = msgObj.GetComponent<UIMessageBox>();
        //如果没有回调，则显示无按钮消息盒
        if (okCancelDelegate == null || okCancelDelegate.Length == 0)
            tempObj.msgBox.ShowNonBtnMesageBox(info);
        else if (okCancelDelegate.Length == 1)
        {
            tempObj.OK = okCancelDelegate[0];
            tempObj.msgBox.ShowSingleBtnMesageBox(info, tempObj.OKDelegate);
        }
            //存在两个回调，一个OK，一个Cancell，则是两个回调同开
        else
        {
            tempObj.OK = okCancelDelegate[0];
            tempObj.Cancel = okCancelDelegate[1];
            tempObj.msgBox.ShowDoubleBtnMesageBox(info, tempObj.OKDelegate, tempObj.CancelDelegate);
        }

        return tempObj.msgBox;
    }

    /// <summary>
    /// 静态的消息盒显示方法，设置为静态的，可以通过类名直接调用
    ///
    /// messageInfo    表头信息，设置消息盒的主体信息
    /// parentPanel    该消息盒所依附的Panel，用该方法可以使得消息盒实例称为parentPanel的孩子
    /// okCancelDelegate   消息盒实例可以携带的回调函数，最多可带两层回调函数（确定，取消）
    /// 实际使用中通常只用一个
    /// return 新创建的消息盒实例
    /// </summary>
    public static UIMessageBox Show(UIMessageBoxInfo info, GameObject parent, params Action[] okCancelDelegate)
    {
        // Same flow as the UIPanel overload, but the box is parented to any GameObject.
        GameObject msgObj = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);

        msgObj.AddComponent<UIPanel>();
        msgObj.transform.localPosition = new Vector3(0, 0, -49);

        MsgTempObject tempObj = new MsgTempObject();

        tempObj.msgBox = msgObj.GetComponent<UIMessageBox>();
        if (okCancelDelegate == null || okCancelDelegate.Length == 0)
            tempObj.msgBox.ShowNonBtnMesageBox(info);
        else if (okCancelDelegate.Length == 1)
        {
            tempObj.OK = okCancelDelegate[0];
            tempObj.msgBox.ShowSingleBtnMesageBox(info, tempObj.OKDelegate);
        }
        else
        {
            tempObj.OK = okCancelDelegate[0];
            tempObj.Cancel = okCancelDelegate[1];
            tempObj.msgBox.ShowDoubleBtnMesageBox(info, tempObj.OKDelegate, tempObj.CancelDelegate);
        }

        return tempObj.msgBox;
    }

    public static UIMessageBox Show(UIPanel parentPanel, string title, string information, string okBtn, Action ok = null)
    {
        // ok is passed as one params element even when null, so the array length is 1 and the box
        // still gets a single button. OKDelegate skips the null callback and just closes the box.
        UIMessageBox objMsgBox =
            Show(new UIMessageBoxInfo() { title = title, infomation = information, okString = okBtn }, parentPanel, ok);
        return objMsgBox;
    }

    public static UIMessageBox Show(UIPanel parentPanel, string title, string information, string okBtn, Action ok,
                                    string cancellBtn, Action cancel = null)
    {
        // Always passes two elements, so this overload gives a two-button box even when both
        // callbacks are null.
        UIMessageBox objMsgBox = Show(new UIMessageBoxInfo()
                                          {
                                              title = title,
                                              infomation = information,
                                              okString = okBtn,
                                              cancelBtnstring = cancellBtn
                                          }, parentPanel, ok,
                                      cancel);

        return objMsgBox;
    }

    public static UIMessageBox Show(UIPanel parentPanel, int title, int information, int okBtn, Action ok)
    {
        // A title id of 0 gives an empty title, which hides the title object. Information and
        // button ids are always translated.
        string str = title == 0 ? string.Empty : CommonData.Instance.TranslatedString(title);

        return Show(parentPanel, (str), (CommonData.Instance.TranslatedString(information)),
                    (CommonData.Instance.TranslatedString(okBtn)), ok);
    }

    public static UIMessageBox Show(UIPanel parentPanel, int title, int information, int okBtn, Action ok,
                                    int cancelBtn, Action cancel)
    {
        string str = title == 0 ? string.Empty : CommonData.Instance.TranslatedString(title);

        return Show(parentPanel, (str), (CommonData.Instance.TranslatedString(information)),
                    (CommonData.Instance.TranslatedString(okBtn)), ok,
                    (CommonData.Instance.TranslatedString(cancelBtn)), cancel);
    }

    void Start()
    {
        // Runs after the Show* setters, so the mode flags and info are already set. Texts are
        // written before the colours are applied.
        ShowStringContent();
        SetButtonProperty();
        ShowStringInfo();
        SetButtonSoundPlayer();
        InitializeLabelColor();
        AddPageAnimation();
        // Plays the PageIn clip and starts the base entry timing with no completion handler.
        StartFunction(null, animationDuration);
    }

    void ShowStringContent()
    {
        if (info != null)
        {
            // Button captions are set only when the button and a child label exist.
            if (okButton != null && okButton.GetComponentInChildren<UILabel>() != null)
            {
                //设置ok的文字
                okButton.GetComponentInChildren<UILabel>().text = info.okString;
            }

            if (cancelButton != null && cancelButton.GetComponentInChildren<UILabel>() != null)
            {
                cancelButton.GetComponentInChildren<UILabel>().text = info.cancelBtnstring;
            }
        }
    }

    /// <summary>
    /// 设置按钮属性，两个UIMessageBox（单按钮和双按钮）唯一不同的地方
    /// </summary>
    void SetButtonProperty()
    {
        // No-button mode deactivates both buttons, so the box can only be closed from code.
        if (!hasBtn)
        {
            NGUITools.SetActive(okButton, false);
            NGUITools.SetActive(cancelButton, false);
        }
        else if (isSingle)
        {
            MainUIGeneral.AddUIButtonMessage(okButton, gameObject, "OnSingleBtnClick",
                                             UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(okButton);
            // In single mode the OK button moves to the single slot, Escape also triggers it, and
            // Cancel is hidden.
            okButton.transform.localPosition = sBtnPoint.transform.localPosition;
            //courseModel          
            MainUIGeneral.AddCourseButton(okButton, catagory, names[0]);
            KeyBindButton keyBindOk = okButton.AddComponent<KeyBindButton>();
            keyBindOk.Initialize(gameObject, KeyCode.Escape);
            NGUITools.SetActive(cancelButton, false);
        }
        else
        {
            MainUIGeneral.AddUIButtonMessage(okButton, gameObject, "OnOKClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonMessage(cancelButton, gameObject, "OnCancelClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(okButton);
            MainUIGeneral.AddDoubleClickPreventer(cancelButton);
            //courseModel          
            MainUIGeneral.AddCourseButton(okButton, catagory, names[0]);
            MainUIGeneral.AddCourseButton(cancelButton, catagory, names[1]);
            // In two-button mode Escape is bound to Cancel, not OK.
            KeyBindButton keyBindCancel = cancelButton.AddComponent<KeyBindButton>();
            keyBindCancel.Initialize(gameObject, KeyCode.Escape);
            okButton.transform.localPosition = dBtnOKPoint.transform.localPosition;
            cancelButton.transform.localPosition = dBtnCancelPoint.transform.localPosition;
        }
    }

    /// <summary>
    /// 设置按钮音效
    /// </summary>
    void SetButtonSoundPlayer()
    {
        if (okButton != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(okButton, MainUIGeneral.SoundAgree);
        }

        if (cancelButton != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(cancelButton, MainUIGeneral.SoundCancel);
        }
    }

    /// <summary>
    /// 设置消息盒的面板详细信息（title,infomation等）
    /// </summary>
    void ShowStringInfo()
    {
        if (info != null)
        {
            // A null or empty title hides the whole title object, not just its label text.
            if (info.title == null || info.title == string.Empty)
            {
                //隐藏物件
                NGUITools.SetActive(title, false);
            }
            else if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
            {
                titleLabel.GetComponent<UILabel>().text = info.title;
            }

            if (infomationLabel != null)
            {
                UILabel infoLabel = infomationLabel.GetComponent<UILabel>();

                if (infoLabel != null)
                {
                    // The pivot is applied before the text, from info.infoPivot, which defaults to
                    // Top.
                    infoLabel.pivot = info.infoPivot;
                    infoLabel.text = info.infomation;
                }
            }

            if (checkInfoLabel != null && checkInfoLabel.GetComponent<UILabel>() != null)
            {
                checkInfoLabel.GetComponent<UILabel>().text = info.chechInfo;
            }

            if (warningInfoLabel != null && warningInfoLabel.GetComponent<UILabel>() != null)
            {
                warningInfoLabel.GetComponent<UILabel>().text = info.warningInfo;
            }
        }
    }

    /// <summary>
    /// 初始化文字颜色。文字颜色可根据UISetter改动。
    /// </summary>
    void InitializeLabelColor()
    {
        //初始化标题字体
        if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
        {
            // Colours come from MainUIGeneral and overwrite any colours set in the prefab.
            titleLabel.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
        }

        if (infomationLabel != null && infomationLabel.GetComponent<UILabel>() != null)
        {
            infomationLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }

        if (checkInfoLabel != null && checkInfoLabel.GetComponent<UILabel>() != null)
        {
            checkInfoLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }

        if (warningInfoLabel != null && warningInfoLabel.GetComponent<UILabel>() != null)
        {
            warningInfoLabel.GetComponent<UILabel>().color = MainUIGeneral.WarningColor;
        }

        if (okButton != null && okButton.GetComponentInChildren<UILabel>() != null)
        {
            okButton.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
        }

        if (cancelButton != null && cancelButton.GetComponentInChildren<UILabel>() != null)
        {
            cancelButton.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
        }
    }

    /// <summary>
    /// 添加动画
    /// </summary>
    void AddPageAnimation()
    {
        // Both clips must be assigned. They are added to tweenObject, which StartFunction and
        // LeaveFunction play.
        if (gameObject.animation == null && pageIn != null && pageOut != null)
        {
            Animation anim = tweenObject.AddComponent<Animation>();
            anim.AddClip(pageIn, pageInName);
            anim.AddClip(pageOut, pageOutName);
        }
    }

    /// <summary>
    /// 设置无按钮的消息盒
    /// </summary>
    public void ShowNonBtnMesageBox(UIMessageBoxInfo boxInfo)
    {
        // No-button mode also shrinks the background and moves the information label to y = 0, so
        // the text sits in the smaller box.
        info = boxInfo;
        hasBtn = false;

        if (contentBG != null)
        {
            Vector3 v3 = contentBG.transform.localScale;
            v3.y += nonBtnBGSizeAdd;
            contentBG.transform.localScale = v3;
        }

        if (contentBottomBG != null)
        {
            Vector3 localV3 = contentBG.transform.localPosition;
            localV3.y += nonBtnBGSizeAdd;
            contentBG.transform.localPosition = localV3;
        }

        if (infomationLabel != null)
        {
            Vector3 infomationV3 = infomationLabel.transform.localPosition;
            infomationV3.y = 0;
            infomationLabel.transform.localPosition = infomationV3;
        }
    }

    /// <summary>
    /// 设置单按钮的消息盒
    /// </summary>
    public void ShowSingleBtnMesageBox(UIMessageBoxInfo boxInfo, Action okBtnFn)
    {
        info = boxInfo;
        SingleBtnFunction = okBtnFn;
        hasBtn = true;
        isSingle = true;
    }

    /// <summary>
    /// 设置双按钮的消息盒
    /// </summary>
    public void ShowDoubleBtnMesageBox(UIMessageBoxInfo boxInfo, Action okBtnFn, Action cancelBtnFn)
    {
        info = boxInfo;
        OKFunction = okBtnFn;
        CancelFunction = cancelBtnFn;
        hasBtn = true;
        isSingle = false;
    }

    /// <summary>
    /// Only buttons that carry a UIImageButton are affected. Others are left unchanged.
    /// </summary>
    public void EnableAllButton(bool enable)
    {
        if (okButton != null && okButton.GetComponent<UIImageButton>() != null)
        {
            okButton.GetComponent<UIImageButton>().isEnabled = enable;
        }

        if (cancelButton != null && cancelButton.GetComponent<UIImageButton>() != null)
        {
            cancelButton.GetComponent<UIImageButton>().isEnabled = enable;
        }
    }

    /// <summary>
    /// A call made before Start is overwritten when ShowStringInfo applies info.infoPivot. The
    /// label must carry a UILabel.
    /// </summary>
    public void SetContentPivot(UIWidget.Pivot pivot)
    {
        if (infomationLabel != null)
        {
            UILabel infoLabel = infomationLabel.GetComponent<UILabel>();
            infoLabel.pivot = pivot;
        }
    }

    /// <summary>
    /// The PageIn clip plays only if AddPageAnimation added the Animation component. The base
    /// timing runs either way.
    /// </summary>
    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {
        if (tweenObject.animation != null)
        {
            tweenObject.animation.Play(pageInName);
        }

        base.StartFunction(fn, durationTime);
    }

    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
        if (tweenObject.animation != null)
        {
            tweenObject.animation.Play(pageOutName);
        }

        base.LeaveFunction(fn,durationTime);
    }

    /// <summary>
    /// Uses the box's own 0.25 second duration.
    /// </summary>
    public override void LeaveFunction(UIPageEventHandler fn)
    {
        LeaveFunction(fn, animationDuration);
    }

    /// <summary>
    /// Reached by name through UIButtonMessage in two-button mode. It calls the wrapped OKDelegate,
    /// which also closes the box.
    /// </summary>
    void OnOKClick()
    {
        if (OKFunction != null)
        {
            OKFunction();
        }
    }

    void OnCancelClick()
    {
        if (CancelFunction != null)
        {
            CancelFunction();
        }
    }

    /// <summary>
    /// Single-mode handler. Through OKDelegate it runs the caller's callback, then destroys the
    /// box.
    /// </summary>
    void OnSingleBtnClick()
    {
        if (SingleBtnFunction != null)
        {
            SingleBtnFunction();
        }
    }

    //释放
    void OnDestroy()
    {
        // Clears this component's object references through the shared release helper.
        MRelease.ClearAllObjectPoint(this);
    }
}
