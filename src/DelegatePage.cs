/*
 * Shows a title bar and an announcement text loaded from a prefab. Show builds the panel and
 * contents once under the top page, adds the top title and instantiates the prefab, whose
 * WidgetsCollector supplies the widgets by index. It then sizes the announcement's collider and
 * plays the enter clip. OnBackClicked plays the leave clip and pops the page 0.25 s later. Hide
 * destroys the panel and clears the references, so the next Show rebuilds everything.
 */
using UnityEngine;
using System;

public class DelegatePage : UIPageManager.UIPage
{
	#region Exposed Values
	public AnimationClip[] contentsAni;
	#endregion

    #region Private Values
    private GameObject panel;
    private GameObject contents;
    private WidgetsCollector widgetCollector;
    private UIPageManager manager;
    #endregion

    #region Private Accessor
    /// <summary>
    /// The prefab fixes the order of collects: 0 is OK, 1 is back, 2 is the announcement label and
    /// 3 is the title label. These accessors can only be used after SetupMain has set
    /// widgetCollector.
    /// </summary>
    private GameObject OKBtn
    {
        get
        {
            return widgetCollector.collects[0] as GameObject;
        }
    }

    private GameObject BackBtn
    {
        get
        {
            return widgetCollector.collects[1] as GameObject;
        }
    }

    private UILabel Title
    {
        get
        {
            return (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel Announcements
    {
        get
        {
            return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>();
        }
    }
    #endregion

    #region Overrided Accessor
    public override string Name
    {

        get
        {
            return "DelegatePage";
        }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        SetupUIWidgets(p.PagePanel.gameObject);
    }

    public override void Hide()
    {
        GameObject.DestroyImmediate(panel);
        CleanUp();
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
    #endregion

    #region Public Interface
    public void OnBackClicked(bool left)
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);

        PlayAnimation("leave", "OnLeaveCompleted");
    }

    public void OnLeaveCompleted()
    {
        manager.PopPage();
    }
    #endregion

    #region Private Interface
    /// <summary>
    /// Order matters: SetupAnnouncements reads widgets that SetupMain creates, and PlayAnimation
    /// needs the Animation that SetupAnimations adds.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
    {
        if (contents != null)
        {
            //there is no need to repeat the initialization.
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "DelegatePagePanel";
            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "DelegatePageContents";
        contents.transform.localPosition = Vector3.zero;

        SetupAniTop();

        SetupMain();

        SetupAnnouncements();

        SetupAnimations();

        PlayAnimation("enter", null);
    }

    private void PlayAnimation(string clipName, string callback)
    {
        contents.animation.Play(clipName);

        if (callback != null)
            base.Invoke(callback, 0.25f);

    }

    private void SetupAniTop()
    {
        // Only a title is passed; the back text and all callbacks are null.
        UIGeneralTopTitle topTitle = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000401), null, null, null, null);

        (topTitle.gameObject).name = "Ani_Top";
    }

    private void SetupMain()
    {
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/DelegatePageContents") as GameObject).GetComponent<WidgetsCollector>();
    }

    /// <summary>
    /// The collider keeps the text's height and vertical center but gets a fixed width of 32
    /// centered at x 16, so it spans x 0 to 32 in the label's space.
    /// </summary>
    private void SetupAnnouncements()
    {
        Announcements.text = CommonData.Instance.TranslatedString(5000404);

        Bounds textBounds = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);

        BoxCollider collider = Announcements.collider as BoxCollider;

        Vector2 size = textBounds.size;
        size.x = 32;

        Vector2 center = textBounds.center;
        center.x = 16;

        collider.size = size;
        collider.center = center;
    }
	
	void SetupBtn (GameObject button, String text, String courseNumber) {
		(button.transform.FindChild ("Label")).GetComponent <UILabel> ().text = text;
		MainUIGeneral.AddCourseButton (button, "delegatepage", courseNumber);
		MainUIGeneral.AddUIButtonMessage (button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer (button, MainUIGeneral.SoundAgree);
		
	}
	
	void SetupBtn (GameObject button, int textID, String courseNumber) {
		SetupBtn (button, CommonData.Instance.TranslatedString (textID), courseNumber);
	}

    /// <summary>
    /// Clips are added only when contents has no Animation, with index 0 as "enter" and index 1 as
    /// "leave".
    /// </summary>
    private void SetupAnimations()
    {
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(contentsAni[0], "enter");
            contents.animation.AddClip(contentsAni[1], "leave");

        }
    }
    private void FakeHiding()
    {
        GameObject.Destroy(contents);
        CleanPart();
    }


    /// <summary>
    /// CleanPart clears only the references at the contents level; CleanUp also clears panel.
    /// </summary>
    private void CleanPart()
    {
        contents = null;
        widgetCollector = null;
    }
    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

	void OnDestroy(){
		MRelease.ClearAllObjectPoint (this);
	}
    #endregion
}
