using System.Collections.Generic;

using UnityEngine;

using Game;
/// <summary>
/// Confirmation page for selling cards: shows the chosen cards in a grid and the money and spirit
/// points the sale yields, and forwards Back, OK and Cancel to the callbacks the caller assigns.
/// </summary>
public class SaleCardConfirm : UIPageControl
{

 private UIGridEx _uiGridEx;
 private List<Card> _cardsOnSelect;

 /// <summary>
 /// Format string with two slots, filled in order with the price and the spirit points by
 /// UpdateSalePriceInfo.
 /// </summary>
 private string infoStr =
 CommonData.Instance.TranslatedString(5000234);		//'{0}'円＆'{1}'ＳＰ取得してよろしいですか
 /// <summary>
 /// Both totals are set by ShowSaleCardConfirm and shown once in Start, so that call must come
 /// before the first frame for the label to show real numbers.
 /// </summary>
 private int soldPrice;
 private int soldSpiritPower;

 private string catagory = "CardSaleConfirm";
 /// <summary>
 /// Course button names indexed by button: 0 Back, 1 Confirm, 2 Cancel.
 /// </summary>
 private string[] names = new string[3] { "Back", "Confirm", "Camcel" };
 public GameObject cardButtonPref;

 public GameObject uiGridObj;
 public GameObject titleLabel;
 public GameObject infoLabel;
 public GameObject backbtn;
 public GameObject okBtn;
 public GameObject cancelBtn;

 public System.Action OnConfirmFunction;
 public System.Action OnCancelFunction;
 public System.Action OnBackFunction;

 public AnimationClip pageIn;
 public AnimationClip pageOut;
 private string pageInName = "PageIn";
 private string pageOutName = "PageOut";
 private float animationDuration = 0.25f;

 /// <summary>
 /// Looks up the grid component on first use and caches it; stays null while uiGridObj is unset.
 /// </summary>
 private UIGridEx UiGridEx {
  get {
   if (_uiGridEx == null && uiGridObj != null) {
    _uiGridEx = uiGridObj.GetComponent<UIGridEx>();
   }

   return _uiGridEx;
  }

  set {
   _uiGridEx = value;
  }
 }

 private List<Card> CardsOnSelect {
  get { return _cardsOnSelect; }
  set { _cardsOnSelect = value; }
 }

 // Consume unity basic function
 void Start()
 {
  // 1.Show string content
  ShowStringContent();

  // 2.Add Buttom message
  AddButtonMessage();

  // 3.Initialize sting label color
  InitializeLabelColor();

  // 4.Add content outline for label
  AddLabelEffect();

  // 5.Add ButtonMessage Sound Player
  AddButtonSoundPlayer();

  // 6.Add page animation
  AddPageAnimation();

  // 7.Update sale price display
  UpdateSalePriceInfo(soldPrice, soldSpiritPower);

  // R.Auto play start animation
  StartFunction(null, animationDuration);
 }
 
 // 2.Bind string content
 void ShowStringContent()
 {
  // Title content
	if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null){
   titleLabel.GetComponent<UILabel>().text = 
	CommonData.Instance.TranslatedString(5000231);  }//カード売却確認

  // Info content
  if (infoLabel != null && infoLabel.GetComponent<UILabel>() != null){
   // Left empty here; the real text is written by UpdateSalePriceInfo at the end of Start.
   infoLabel.GetComponent<UILabel>().text = string.Empty;  }//'{0}'円＆'{1}'ＳＰ取得してよろしいですか

  // Back button content
  if (backbtn != null && backbtn.GetComponentInChildren<UILabel>() != null) {
   backbtn.GetComponentInChildren<UILabel>().text = 
	 CommonData.Instance.TranslatedString(5000011);  }//Ｂａｃｋ

  // OK Button content
  if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null){
   okBtn.GetComponentInChildren<UILabel>().text = 
	 CommonData.Instance.TranslatedString(5000014);  }//ＯＫ

  // Cancel button content
  if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null){
   cancelBtn.GetComponentInChildren<UILabel>().text = 
	 CommonData.Instance.TranslatedString(5000023);  }//Ｃａｎｃｅｌ
 }

 // 3.Add ButtonMessage component into buttom
 void AddButtonMessage()
 {
  // Back button
  if (backbtn != null)
   {
    MainUIGeneral.AddUIButtonMessage(backbtn, gameObject, "OnBackClick", UIButtonMessage.Trigger.OnClick);

    // Add course button
    MainUIGeneral.AddCourseButton(backbtn, catagory, names[0]);

    // Add DoubleClickPreventer
    MainUIGeneral.AddDoubleClickPreventer(backbtn);

    // Add KeyBindButton
    KeyBindButton back = backbtn.AddComponent<KeyBindButton>();
    // Back and Cancel both bind Escape, so one key press can reach both buttons when both exist.
    back.Initialize(gameObject, KeyCode.Escape);
   }

  // OK button
  if (okBtn != null)
   {
    MainUIGeneral.AddUIButtonMessage(okBtn, gameObject, "OnConfirmClick", UIButtonMessage.Trigger.OnClick);

    // Add course button
    MainUIGeneral.AddCourseButton(okBtn, catagory, names[1]);

    // Add DoubleClickPreventer
    MainUIGeneral.AddDoubleClickPreventer(okBtn);
   }

  // Cancel button
  if (cancelBtn != null)
   {
    MainUIGeneral.AddUIButtonMessage(cancelBtn, gameObject, "OnCancelClick", UIButtonMessage.Trigger.OnClick);

    // Add course button
    MainUIGeneral.AddCourseButton(cancelBtn, catagory, names[2]);

    // Add DoubleClickPreventer
    MainUIGeneral.AddDoubleClickPreventer(cancelBtn);

    // Add KeyBindButton
    KeyBindButton cancel = cancelBtn.AddComponent<KeyBindButton>();
    cancel.Initialize(gameObject, KeyCode.Escape);

   }
 }

 // 5.Add ButtonMessage Sound Player
 void AddButtonSoundPlayer()
 {
  // Back button
  if (backbtn != null)
  {
   MainUIGeneral.AddUIButtonSoundPlayer(backbtn, MainUIGeneral.SoundCancel);
  }

  // OK button
  if (okBtn != null)
  {
   MainUIGeneral.AddUIButtonSoundPlayer(okBtn, MainUIGeneral.SoundAgree);
  }

  // Cancel button
  if (cancelBtn != null)
  {
   MainUIGeneral.AddUIButtonSoundPlayer(cancelBtn, MainUIGeneral.SoundCancel);
  }
 }

 // 3.Set specific string color
 void InitializeLabelColor()
 {
  // Set title color
	if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null){
   titleLabel.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;  }

  // Set info color
  if (infoLabel != null && infoLabel.GetComponent<UILabel>() != null){
   infoLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;  }

  // Set backbtn color
  if (backbtn != null && backbtn.GetComponentInChildren<UILabel>() != null){
   backbtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.ButtonColor;  }

  // Set okBtn color
  if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null){
   okBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;  }

  // Set cancelBtn color
  if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null){
   cancelBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;  }
 }

 // 4.Add contentOutline effects for label
 void AddLabelEffect()
 {
  // Add effect for general label
	if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null){
   MainUIGeneral.AddNomalContentOutline(titleLabel);  }

	if (infoLabel != null && infoLabel.GetComponent<UILabel>() != null){
   MainUIGeneral.AddNomalContentOutline(infoLabel);  }

  if (backbtn != null && backbtn.GetComponentInChildren<UILabel>() != null){
   MainUIGeneral.AddNomalContentOutline(backbtn.GetComponentInChildren<UILabel>().gameObject);  }

  if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null){
   MainUIGeneral.AddNomalContentOutline(okBtn.GetComponentInChildren<UILabel>().gameObject);  }

  if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null){
   MainUIGeneral.AddNomalContentOutline(cancelBtn.GetComponentInChildren<UILabel>().gameObject);  }
 }

 // 6.Add page animation
 void AddPageAnimation()
 {
  // Add page animation
  if (gameObject.animation == null && pageIn != null && pageOut != null)
   {
    // Clips are added only when the object has no Animation yet and both clips are set; otherwise
    // Start and Leave play nothing.
    Animation aniComp = gameObject.AddComponent<Animation>();
    aniComp.AddClip(pageIn, pageInName);
    aniComp.AddClip(pageOut, pageOutName);
   }
 }

 // Public function, Call from unit who want to show sale card page
 public void ShowSaleCardConfirm(List<Card> cardOnSelect)
 {
  // The list is kept by reference and enumerated straight away; an empty list gives an empty grid
  // and zero totals, a null list throws.
  CardsOnSelect = cardOnSelect;
  // Each call adds new card buttons without clearing the grid, so a second call stacks on top of
  // the first.
  AddCardButtonIntoGrid(CardsOnSelect);
  // Makes the grid lay out the newly added children.
  UiGridEx.repositionNow = true;

  // Calculate card sale price
  int price = 0;
  // Spirit points are summed as they are; only the money total gets the bonus below.
  soldSpiritPower = 0;
  foreach (Card card in CardsOnSelect)
  {
   price += card.SoldPrice;
   soldSpiritPower += card.SoldSpiritPower;
 }

  // Add ActivityData CardPriceBonus mumber
  soldPrice = (int)(price * GameApp.Instance.ActivityData.CardPriceBonus);
 }

 // Add card button
 void AddCardButtonIntoGrid(List<Card> cards)
 {
  foreach (Card card in cards)
   {
    GameObject cardObj = NGUITools.AddChild(uiGridObj, cardButtonPref);
    // A small negative z puts the card button a little in front of the grid plane.
    cardObj.transform.localPosition = new Vector3(0, 0, -0.01f);
    cardObj.GetComponent<CardButton>().ShowNonLabelButton(card, string.Empty, false);
   }
 }

 // Set All Btn state
 public void EnableAllBtnState(bool enable)
 {
  // Disable all buttons
  if (backbtn != null && backbtn.GetComponent<UIImageButton>() != null){
   backbtn.GetComponent<UIImageButton>().isEnabled = enable;  }

  if (okBtn != null && okBtn.GetComponent<UIImageButton>() != null){
   okBtn.GetComponent<UIImageButton>().isEnabled = enable;  }

  if (cancelBtn != null && cancelBtn.GetComponent<UIImageButton>() != null){
   cancelBtn.GetComponent<UIImageButton>().isEnabled = enable;  }
 }

 // Update sale price
 void UpdateSalePriceInfo(int price, int sp)
 {
  if (infoLabel != null && infoLabel.GetComponent<UILabel>() != null)
   {
    UILabel label = infoLabel.GetComponent<UILabel>();
    if (label != null)
     {
      // FormatString is applied before the numbers are inserted.
      label.text = string.Format(MainUIGeneral.FormatString(infoStr), price, sp);
     }
   }
 }

 // Override startfunction
 public override void StartFunction(UIPageEventHandler fn, float durationTime)
 {
  // The page-in clip plays only if AddPageAnimation added it; the base timing runs either way.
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
 /// <summary>
 /// The single-argument leave uses this page's own 0.25 s duration.
 /// </summary>
 public override void LeaveFunction(UIPageEventHandler fn)
 {
  LeaveFunction(fn, animationDuration);
 }

 // For OK button click message
 void OnConfirmClick()
 {
  if (OnConfirmFunction != null)
   {
    OnConfirmFunction();
  }
 }

 // For Cancel button click message
 void OnCancelClick()
 {
  if (OnCancelFunction != null)
   {
    OnCancelFunction();
   }
 }

 // For Back button click message
 void OnBackClick()
 {
  if (OnBackFunction != null)
   {
    OnBackFunction();
  }
 }

 void OnDestroy()
 {
  // Clears the object references held by this page when it is destroyed.
  MRelease.ClearAllObjectPoint(this);
 }

}
