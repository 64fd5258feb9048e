using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pop-up grid of sort buttons; reports the index of the picked button through OnListBtnSelect, and
/// a click on the page itself closes it.
/// </summary>
public class SortButtonPage : UIPageControl 
{
  private int _currentIndex;

  private string titleStr = CommonData.Instance.TranslatedString(5000012);//並び替え
  private string sortBtnStr;
  private List<string> listBtnStrs;

  private string btnName = "SortBtn";
  // Course button name
  private string catagory = "SortBtnPage";
  private string[] names = new string[1] { "Sort" };

  public delegate void ListBtnsDelegate(int btnIndex);

  /// <summary>
  /// Grid spacing: buttons sit horiDis apart across and verDis apart down, starting at
  /// firstBtnPos.y.
  /// </summary>
  private Vector3 basicBGScale = new Vector3(520, 113, 1);
  private Vector3 firstBtnPos = new Vector3(-106, 81, 0);
  private float verDis = 82;
  private float horiDis = 223;
  private int btnCol = 3;

  public GameObject title;
  public GameObject background;
  public GameObject clickPreventer;
  public List<GameObject> listBtns;

  public System.Action OnBackBtnSelect;
  public ListBtnsDelegate OnListBtnSelect; 

  public AnimationClip pageIn;
  public AnimationClip pageOut;
  private string pageInName = "PageIn";
  private string pageOutName = "PageOut";
  private float animationDuration = 0.25f;
  
  // sort button prefabs
  public GameObject[] sortButton;
  public int usingButonID;

  /// <summary>
  /// Returns the prefab at usingButonID, or null when the index is out of range or the slot is
  /// empty, which stops any buttons being built.
  /// </summary>
  public GameObject usingSortButton
  {
	get{
      if (sortButton.Length > usingButonID && sortButton[usingButonID] != null)
		{
		return sortButton[usingButonID];
	    }
		return null;
	}
  }

  // Special method for UI factory, show sort button page
  public static SortButtonPage Show(GameObject parent, Vector3 localPosition, string sortStr, 
	  List<string> listStr, int currentIndex, ListBtnsDelegate OnBtnClick)
  {
   GameObject sortBtnPageObj = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/SortButtonPage") as GameObject);
   SortButtonPage sortBtnPage = sortBtnPageObj.GetComponent<SortButtonPage>();

   sortBtnPage.transform.localPosition = localPosition;
   sortBtnPage.ShowSortButtonPage(sortStr, listStr, currentIndex);
   // Assigned after the buttons are built; clicks can only arrive after Start, so the callback is
   // ready in time.
   sortBtnPage.OnListBtnSelect = OnBtnClick; 
   return sortBtnPage;
  }

  // sort button extend
  public static SortButtonPage Show(GameObject parent, Vector3 localPosition, string title,
	  int sortColumn, int buttonPrefabID, List<string> listStr, int currentIndex, ListBtnsDelegate OnBtnClick)
  {
   GameObject sortBtnPageObj = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/SortButtonPage") as GameObject);
   SortButtonPage sortBtnPage = sortBtnPageObj.GetComponent<SortButtonPage>();

   sortBtnPage.transform.localPosition = localPosition;
   sortBtnPage.OnListBtnSelect = OnBtnClick;
   // Column count and prefab must be set before ShowSortButtonPage, which lays out the grid with
   // them.
   sortBtnPage.btnCol = sortColumn;
   sortBtnPage.usingButonID = buttonPrefabID;
   sortBtnPage.ShowSortButtonPage(title, listStr, currentIndex);
   return sortBtnPage;
  }

  // Add a keyboard for click sort button page and itself 
  public void AddKeyBind(KeyCode code)
  {
   KeyBindButton keyCancel = gameObject.AddComponent<KeyBindButton>();
   keyCancel.Initialize(gameObject, code);
  }

  public void RemoveKeyBind()
  {
   KeyBindButton keyCancel = gameObject.GetComponent<KeyBindButton>();
   Destroy(keyCancel);
   // Also safe with no KeyBindButton present, as Destroy on null does nothing.
   keyCancel = null;
  }

  // Test message for click sort button page background itself
  void OnClick()
  {
   // Clicking the page background closes the page.
   LeaveFunction(null);
  }

  

   // Unity Start
  void Start()
   {
    // 0.Show string content
    ShowStringContent();
   
    // 1.Add Buttom message
    AddButtonMessage();

    // 2.Initialize sting label color
    InitializeLabelColor();

    // 3.Add content outline for label
    AddLabelEffect();

    // 4.Add ButtonMessage Sound Player
    AddButtonSoundPlayer();

    // 5.Add page animation
    AddPageAnimation();

    // 6.Auto play start animation
    StartFunction(null, animationDuration);
   }


  // 0.Bind string content
  void ShowStringContent()
   {
    // Title content
	if (title != null && title.GetComponent<UILabel>() != null){
     title.GetComponentInChildren<UILabel>().text = titleStr;  }

    // Sorting list button content
    if (listBtnStrs != null)
     {
      // Prebuilt buttons beyond the number of strings are hidden.
      for (int i = 0; i < listBtns.Count; i++)
       {
        if (i < listBtnStrs.Count)
         {
          if (listBtns[i] != null && listBtns[i].GetComponentInChildren<UILabel>() != null){
           listBtns[i].GetComponentInChildren<UILabel>().text = listBtnStrs[i];  }
         }
        else
         {
          if (listBtns[i] != null){
           NGUITools.SetActive(listBtns[i], false);  }
          }
       }
     }
   }

  // 1.Add ButtonMessage component into buttom
  void AddButtonMessage()
   {
    // List button
    for (int i = 0; i < listBtns.Count; i++)
     {
      if (listBtns[i] != null)
       {
        MainUIGeneral.AddUIButtonMessage(listBtns[i], gameObject, "OnListBtnClick", UIButtonMessage.Trigger.OnClick);
        // Course button names are the button index as a string.
        MainUIGeneral.AddCourseButton(listBtns[i], catagory, i.ToString());
      }
     }

   }

  // 3.Add ButtonMessage Sound Player
  void AddButtonSoundPlayer()
  {
    // List button
    for (int i = 0; i < listBtns.Count; i++)
    {
     if (listBtns[i] != null)
     {
      MainUIGeneral.AddUIButtonSoundPlayer(listBtns[i], MainUIGeneral.SoundAgree);
     }
    }
  }

  // 2.Set specific string color
  void InitializeLabelColor()
   {
    // Set title color
	if (title != null && title.GetComponent<UILabel>() != null){
     title.GetComponentInChildren<UILabel>().color = MainUIGeneral.TitleColor;  }

    if (listBtnStrs != null)
     {
      for (int i = 0; i < listBtns.Count; i++)
       {
        if (i < listBtnStrs.Count)
         {
          if (listBtns[i] != null && listBtns[i].GetComponentInChildren<UILabel>() != null){
           listBtns[i].GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;  }
         }
       }
     }
   }

  // 3.Add contentOutline effects for label
  void AddLabelEffect()
   {
    // Add effect for general label
	if (title != null && title.GetComponent<UILabel>() != null){
     MainUIGeneral.AddNomalContentOutline(title);  }

	if (listBtnStrs != null)
     {
      for (int i = 0; i < listBtns.Count; i++)
       {
        if (i < listBtnStrs.Count)
         {
          if (listBtns[i] != null && listBtns[i].GetComponentInChildren<UILabel>() != null){
           MainUIGeneral.AddNomalContentOutline(listBtns[i].GetComponentInChildren<UILabel>().gameObject);  }
         }
       }
     }
   }

  // 5.Add page animation
  void AddPageAnimation()
   {
    // Add page animation
    if (gameObject.animation == null && pageIn != null && pageOut != null)
     {
      Animation aniComp = gameObject.AddComponent<Animation>();
      aniComp.AddClip(pageIn, pageInName);
      aniComp.AddClip(pageOut, pageOutName);
     }
   }

  // Public function, Call from unit who want to show sort button page
  public void ShowSortButtonPage(string title, List<string> listStr)
   {
    titleStr = title;
    listBtnStrs = listStr;
	
    AddSortButtons();
    ChangeBackgroundSize();
   }

  public void ShowSortButtonPage(string title, List<string> listStr, int currentIndex)
   {
    titleStr = title;
    listBtnStrs = listStr;
    _currentIndex = currentIndex;

    AddSortButtons();
    ChangeBackgroundSize();
    ShowCurrentSortButton(_currentIndex);
   }
  public void LeaveSortButtonPage(UIPageEventHandler fn)
   {
    LeaveFunction(fn);
   }

  // Set All Btn state
  void DisableAllBtn()
   {
	  foreach (GameObject obj in listBtns)
		{
		if (null != obj)
		{
	 		UIButton btn = obj.GetComponent<UIButton>();
	 		if (null != btn)
				{
		  		  btn.isEnabled = false;
				}
	 		}
		}
    // Set icon btn
    for (int i = 0; i < listBtns.Count; i++)
     {
      if (listBtns[i] != null && listBtns[i].GetComponent<UIButton>() != null){
       listBtns[i].GetComponent<UIButton>().isEnabled = false;  }
     }
   }

  // Add sort button
  void AddSortButtons()
      {
        // Existing list buttons are dropped from the list but not destroyed.
        if (null != usingSortButton && listBtnStrs != null)
       {
        listBtns.Clear();
        // Calculate row number 
        int rows = (int)Math.Ceiling((float)listBtnStrs.Count / (float)btnCol);
        // Calculate fix btnRow place, keep number start from, -0.5.0.5.1...
        float fixCol = btnCol / 2;
        // Centres the row on x = 0: 3 columns give offsets -1, 0, 1; 4 columns give -1.5, -0.5,
        // 0.5, 1.5.
        fixCol = btnCol % 2 == 0 ? fixCol - 0.5f : fixCol;

        for (int i = 0; i < rows; i++)
         {
          for (int j = 0; j < btnCol; j++)
           {
            if (btnCol * i + j < listBtnStrs.Count)
             {
              // Add btn into sortBtnPage
              GameObject tabBtn = NGUITools.AddChild(gameObject, usingSortButton);
              Vector3 btnPos = firstBtnPos;
              float posX = j - fixCol;
              // x comes only from the column offset, so firstBtnPos.x is unused.
              btnPos.x = horiDis * posX;
              btnPos.y -= verDis * i;
              tabBtn.transform.localPosition = btnPos;
              listBtns.Add(tabBtn);
              // Names are 1-based: SortBtn1, SortBtn2, ...
              tabBtn.name = btnName + listBtns.Count.ToString();
             }
           }
        }
      }
      }

  // Change background size
  void ChangeBackgroundSize()
  {
   if (background != null)
   {
      // Measures all widgets under this page, buttons included, so it must run after
      // AddSortButtons.
      Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.transform);
      // Pads the background by half a column gap across and half a row gap down.
      background.transform.localScale = new Vector3(bounds.size.x + horiDis / 2, bounds.size.y + verDis / 2, 1);
    }
  }

  // Show current sort button by specific
  void ShowCurrentSortButton(int index)
  {
   // An out-of-range index leaves every button in its normal look.
   if (index >= 0 && index < listBtns.Count)
   {
   if (listBtns != null && listBtns[index] != null)
       {
        UIImageButton imageButton = listBtns[index].GetComponent<UIImageButton>();

        if (imageButton != null)
        {
         imageButton.normalSprite = "k02_p6_normal_b";
         imageButton.disabledSprite = "k02_p6_normal_b";
         imageButton.hoverSprite = "k02_p6_normal_b";
         imageButton.pressedSprite = "k02_p6_press_b";
         imageButton.target.spriteName = imageButton.normalSprite;
        }
       }
     }
   }

    // Override startfunction
  public override void StartFunction(UIPageEventHandler fn, float durationTime)
  {
   if (gameObject.animation != null)
   {
    gameObject.animation.Play(pageInName);
    }

    base.StartFunction(fn, durationTime);
   }

    // Override leavedfunction
  public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
   {
    if (gameObject.animation != null)
     {
     gameObject.animation.Play(pageOutName);
    }

    base.LeaveFunction(fn, durationTime);
   }
  public override void LeaveFunction(UIPageEventHandler fn)
   {
    LeaveFunction(fn, animationDuration);
   }

    // For sort button click message
  void OnSortBtnClick(GameObject go)
   {
    // Next step of course manager
    if (CourseManager.Instance != null)
     {
      CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
     }

    // Disable all button when action is playing
    DisableAllBtn();

    // Call back to page assigned by other page
    if (OnBackBtnSelect != null)
     {
      OnBackBtnSelect();
     }
   }

    // For list button click message
  void OnListBtnClick(GameObject go)
   {
    // Next step of course manager
    if (CourseManager.Instance != null)
     {
      CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
     }
        
    // Disable all button when action is playing
    DisableAllBtn();

    // The 0-based position in listBtns; -1 if the clicked object is not one of the list buttons.
    int btnIndex = listBtns.IndexOf(go);

    // Call back to page assigned by other page
    if (OnListBtnSelect != null)
     {
      OnListBtnSelect(btnIndex);
      }
   }
   
  void OnDestroy()
  {
   MRelease.ClearAllObjectPoint(this);
  }
}
