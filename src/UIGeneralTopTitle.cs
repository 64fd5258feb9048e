/*
 * Builds a title bar from a prefab and routes its button clicks to callbacks supplied by the
 * caller. Each static builder instantiates the prefab under a parent and sets the title. A side
 * button whose text is null is hidden. Otherwise it is labelled and its clicks go to UTTBtnClicked
 * on the new object, which passes the button's CourseButton to CourseManager.Instance.NextStep and
 * then calls the stored callback. The battle builder instead always hides the right button and
 * fills four tab buttons, whose clicks go to OnForBtnClick. Callbacks are stored per instance, so
 * each bar calls only its own.
 */
using UnityEngine;
using System;

public class UIGeneralTopTitle : MonoBehaviour
{
    public UIImageButton leftButton;
    public UIImageButton rightButton;
    public UILabel title;
    public UILabel leftBtnLabel;
    public UILabel rightBtnLabel;
    public UILabel leftSmallLabel;
    public UILabel rightSmallLabel;
    public BattlePageTag HanBtn;
    public BattlePageTag WeiBtn;
    public BattlePageTag SuBtn;
    public BattlePageTag WuBtn;
    public UISprite seperate;
    /// <summary>
    /// Callbacks for the two side buttons. A null callback makes a click do nothing beyond the
    /// CourseManager step.
    /// </summary>
    BtnCallBack left;
    BtnCallBack right;
    /// <summary>
    /// Tab callbacks for the battle builder. They are set only when it receives at least four.
    /// </summary>
    BtnCallBack OnPressHan;
    BtnCallBack OnPressWei;
    BtnCallBack OnPressSu;
    BtnCallBack OnPressWu;
    /// <summary>
    /// UTTBtnClicked passes true for the left button and false for the right one. OnForBtnClick
    /// always passes false.
    /// </summary>
    public delegate void BtnCallBack(bool left);
    //typePath:"UILocal/Prefabs/Top_Ani"
    public static UIGeneralTopTitle ShowTopTitle(GameObject parent,
        string szTitle, string szBackBtnText = null, BtnCallBack onClickedBack = null, string rightBtn = null,
        BtnCallBack rightMsg = null
        )
    {
        // The prefab path is fixed here, so SetUpButton below always picks the UIPageTop category
        // for this builder.
        GameObject topTitle = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/Top_Ani") as GameObject);

        UIGeneralTopTitle manager = topTitle.GetComponent<UIGeneralTopTitle>();
        manager.title.text = szTitle;

        // Null text hides the left button. Any string, even an empty one, shows it with a click
        // handler.
        if (szBackBtnText == null)
        {
            manager.ActiveBtn(true, false);
        }
        else
        {
            manager.leftBtnLabel.text = szBackBtnText;
            MainUIGeneral.AddUIButtonMessage(manager.leftButton.gameObject, topTitle, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(manager.leftButton.gameObject);

            // Only the left button gets a KeyBindButton tied to Escape. The right button never
            // does.
            KeyBindButton leftKey = manager.leftButton.gameObject.AddComponent<KeyBindButton>();
            leftKey.Initialize(topTitle, KeyCode.Escape);

            manager.left = onClickedBack;
           
        }

        if (rightBtn == null)
        {
            manager.ActiveBtn(false, false);
        }
        else
        {
            manager.rightBtnLabel.text = rightBtn;
            MainUIGeneral.AddUIButtonMessage(manager.rightButton.gameObject, topTitle, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(manager.rightButton.gameObject);

            manager.right = rightMsg;
        }
       
        // Runs for both buttons, including one hidden above.
        manager.SetUpButton(manager.leftButton.gameObject, "UILocal/Prefabs/Top_Ani");
        manager.SetUpButton(manager.rightButton.gameObject, "UILocal/Prefabs/Top_Ani");

        return manager;
    }

    public static UIGeneralTopTitle ShowCustomTopTitle(GameObject parent,string prefabPath,
        string title, string leftBtn, BtnCallBack leftMsg, string rightBtn,
        BtnCallBack rightMsg
        )
    {
        GameObject topTitle = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);

        UIGeneralTopTitle manager = topTitle.GetComponent<UIGeneralTopTitle>();
        manager.title.text = title;

        if (leftBtn == null)
        {
            manager.ActiveBtn(true, false);
        }
        else
        {
            manager.leftBtnLabel.text = leftBtn;
            MainUIGeneral.AddUIButtonMessage(manager.leftButton.gameObject, topTitle, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(manager.leftButton.gameObject);
            // Prefabs whose path contains Bottom_Ani get no Escape binding. SetUpButton uses the
            // same test to pick the UIPageBottom category.
            if (!prefabPath.Contains("Bottom_Ani"))
            {
                KeyBindButton leftKey = manager.leftButton.gameObject.AddComponent<KeyBindButton>();
                leftKey.Initialize(topTitle, KeyCode.Escape);
            }
            manager.left = leftMsg;

        }

        if (rightBtn == null)
        {
            manager.ActiveBtn(false, false);
        }
        else
        {
            manager.rightBtnLabel.text = rightBtn;
            MainUIGeneral.AddUIButtonMessage(manager.rightButton.gameObject, topTitle, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(manager.rightButton.gameObject);

            manager.right = rightMsg;
        }

        manager.SetUpButton(manager.leftButton.gameObject, prefabPath);
        manager.SetUpButton(manager.rightButton.gameObject, prefabPath);
        return manager;
    }


    //custom battle top title
    public static UIGeneralTopTitle ShowCustomBattleTopTitle(GameObject parent, string prefabPath,
        string title, string leftBtn, BtnCallBack leftMsg,string[] Btns,
        BtnCallBack[] BtnMsgs)
    {
        GameObject topTitle = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);

        UIGeneralTopTitle manager = topTitle.GetComponent<UIGeneralTopTitle>();
        manager.title.text = title;
        // This fixed local position replaces whatever position the prefab gives the title.
        manager.title.transform.localPosition = new Vector3(-135, 190, -1);
        if (leftBtn == null)
        {
            manager.ActiveBtn(true, false);
        }
        else
        {
            manager.leftBtnLabel.text = leftBtn;
            MainUIGeneral.AddUIButtonMessage(manager.leftButton.gameObject, topTitle, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(manager.leftButton.gameObject);
            if (!prefabPath.Contains("Bottom_Ani"))
            {
                KeyBindButton leftKey = manager.leftButton.gameObject.AddComponent<KeyBindButton>();
                leftKey.Initialize(topTitle, KeyCode.Escape);
            }
            manager.left = leftMsg;

        }
        // The right button is hidden in this builder whatever Btns holds, and the separator is
        // shown.
        manager.ActiveBtn(false, false);
        manager.seperate.gameObject.SetActive(true);

        // Tabs are filled only when Btns has at least four entries. Extra entries are ignored, and
        // with fewer the tabs keep their prefab state. Btns[0] to Btns[3] go to Wei, Su, Wu and
        // Han with Camp values 1, 2, 3 and 0, so Han is index 3 but camp 0. Both arrays must be
        // non-null, since Length is read without a check.
        if (Btns.Length>3)
        {
            manager.WeiBtn.gameObject.SetActive(true);
            manager.WeiBtn.label.text = Btns[0];
            manager.WeiBtn.Camp = 1;
            MainUIGeneral.AddUIButtonMessage(manager.WeiBtn.gameObject, topTitle, "OnForBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(manager.WeiBtn.gameObject);
            MainUIGeneral.AddCourseButton(manager.WeiBtn.gameObject, "UIPageTop", "WeiBtn");

            manager.SuBtn.gameObject.SetActive(true);
            manager.SuBtn.label.text = Btns[1];
            manager.SuBtn.Camp = 2;
            MainUIGeneral.AddUIButtonMessage(manager.SuBtn.gameObject, topTitle, "OnForBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(manager.SuBtn.gameObject);
            MainUIGeneral.AddCourseButton(manager.SuBtn.gameObject, "UIPageTop", "SuBtn");


            manager.WuBtn.gameObject.SetActive(true);
            manager.WuBtn.label.text = Btns[2];
            manager.WuBtn.Camp = 3;
            MainUIGeneral.AddUIButtonMessage(manager.WuBtn.gameObject, topTitle, "OnForBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(manager.WuBtn.gameObject);
            MainUIGeneral.AddCourseButton(manager.WuBtn.gameObject, "UIPageTop", "WuBtn");


            manager.HanBtn.gameObject.SetActive(true);            
            manager.HanBtn.label.text = Btns[3];
            manager.HanBtn.Camp = 0;
            MainUIGeneral.AddUIButtonMessage(manager.HanBtn.gameObject, topTitle, "OnForBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(manager.HanBtn.gameObject);
            MainUIGeneral.AddCourseButton(manager.HanBtn.gameObject, "UIPageTop", "HanBtn");

        }
        // Callbacks follow the same index order as the labels but are checked separately. With
        // four labels and only three callbacks, no tab gets a callback and every tab click does
        // nothing.
        if (BtnMsgs.Length > 3)
        {
            manager.OnPressWei = BtnMsgs[0];
            manager.OnPressSu = BtnMsgs[1];
            manager.OnPressWu = BtnMsgs[2];
            manager.OnPressHan = BtnMsgs[3];
        }
       
        // Unlike the other two builders, this one never calls SetUpButton, so its side buttons get
        // no course-button registration here.
        return manager;
    }

    void OnForBtnClick(GameObject go)
    {
        // A click does nothing unless that tab has a callback. Only the clicked tab is then set
        // selected, and the callback gets false.
        if (go == WeiBtn.gameObject && OnPressWei != null)
        {
            WeiBtn.Selected = true;
            SuBtn.Selected = false;
            WuBtn.Selected = false;
            HanBtn.Selected = false;
            OnPressWei(false);
        }
        else if (go == SuBtn.gameObject && OnPressSu != null)
        {
            WeiBtn.Selected = false;
            SuBtn.Selected = true;
            WuBtn.Selected = false;
            HanBtn.Selected = false;
            OnPressSu(false);
        }
        else if (go == WuBtn.gameObject && OnPressWu != null)
        {
            WeiBtn.Selected = false;
            SuBtn.Selected = false;
            WuBtn.Selected = true;
            HanBtn.Selected = false;
            OnPressWu(false);

        }
        else if (go == HanBtn.gameObject && OnPressHan != null)
        {
            WeiBtn.Selected = false;
            SuBtn.Selected = false;
            WuBtn.Selected = false;
            HanBtn.Selected = true;
            OnPressHan(false);
        }
    }

    public void ActiveBtn(bool left,bool active)
    {
        // The builders call this with active false to hide a side button whose text was null.
        UIImageButton btn = left == true ? leftButton : rightButton;
        btn.gameObject.SetActive(active);
    }

    

    public void UTTBtnClicked(GameObject src)
    {
        // The CourseManager step runs on every click and before the callback, even when no
        // callback is set.
        if(CourseManager.Instance!=null)
        {
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        }
      
        // Any source other than the left button is treated as the right one.
        if (src == leftButton.gameObject)
        {
            if (left != null)
            {
                left(true);
            }
        }
        else
        {
            if (right != null)
            {
                right(false);
            }
        }
    }

    public void SetUpButton(GameObject button,string path)
    {
        // A path containing Bottom_Ani gives UIPageBottom, and any other path gives UIPageTop. For
        // example, Top_Ani registers the left button as UIPageTop with name LeftBtn.
        string catagory = "UIPageTop";
        if (path.Contains("Bottom_Ani"))
        {
            catagory = "UIPageBottom";
          
        }

        if (button == leftButton.gameObject)
        {
            MainUIGeneral.AddCourseButton(button, catagory, "LeftBtn");
        }
        else
        {
            MainUIGeneral.AddCourseButton(button, catagory, "RightBtn");
            // Only the non-left button is renamed.
            button.name = "Image Button02";
        }
    }

    void OnDestroy()
    {
        leftButton = null;
        rightButton = null;
        title = null;
        leftBtnLabel = null;
        rightBtnLabel = null;
        leftSmallLabel = null;
        rightSmallLabel = null;
        // The inspector references above are dropped before MRelease.ClearAllObjectPoint is given
        // this component.
        MRelease.ClearAllObjectPoint(this);
    }

}
