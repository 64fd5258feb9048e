/*
 * Shows a friend's profile panel. Show instantiates the prefab and assigns Info, and then stores
 * the remove callback. The Info setter at once fills the name, level, stat and skill labels and
 * builds a card button and rank bar from info.CardInfo. Start later sets the title and wires the
 * info, remove and cancel buttons. Info pushes the card detail page, Cancel destroys the panel,
 * and Remove opens a FriendAddDialog as a confirmation child; confirming runs the stored callback
 * and destroys this panel along with that child.
 */
using UnityEngine;


public class FriendDataDialog : MonoBehaviour {
  public GameObject btnInfo;
  public GameObject btnRemove;
  public GameObject btnCancel;
  
  public UILabel infoLabel;
  public UILabel removeLabel;
  public UILabel cancelLabel;
  
  public UILabel title;
  public UILabel playerName;
  public UILabel ID;
  public UILabel cardName;
  public UILabel cardLV;
  
  public UILabel STA;
  public UILabel STR;
  public UILabel INT;
  public UILabel MUSOU;
  
  public UILabel skill;
  public UILabel skillLV;
  
  public UILabel captainSkill;
  public UILabel captainSkillLV;
  
  public GameObject cardBtnParent;
  public GameObject starParent;
  
  public GameObject cardButtonPrefab;
  public GameObject starPrefab;
  public GameObject cardInfoPrefab;
  
  /// <summary>
  /// The callback receives the confirmation dialog that triggered the removal, not this panel.
  /// </summary>
  public delegate void RemoveFriend(FriendAddDialog src);
  
  private RemoveFriend rfCallback;
  
  private Game.ContactInfo info;
  public Game.ContactInfo Info { 
    get {
      return info;
    }
    // Setting Info runs both setup methods immediately, so the serialized label and prefab
    // references must already be in place; each assignment adds another card button and rank bar.
    set {
      info = value;
      
      SetupLabels();
      SetupCardButton();
    }
  }
  
  public static FriendDataDialog Show(GameObject parent, Game.ContactInfo info, RemoveFriend removeFriendClicked) { 
		FriendDataDialog dialog = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/FriendDataPanel") as GameObject).GetComponent<FriendDataDialog>();
    dialog.transform.localPosition = new Vector3(0.0f, 0.0f, -25.0f);
    // Info is assigned before rfCallback, which is only read later, once the remove flow finishes.
    dialog.Info = info;
    dialog.rfCallback = removeFriendClicked;
    return dialog;
  }
  
  void Start() {
    title.text = CommonData.Instance.TranslatedString(5000902);
    
    SetupButtons();
  }
  
  void SetupButtons() {
    MainUIGeneral.AddCourseButton(btnInfo, "frienddatadialog", "info");
    MainUIGeneral.AddUIButtonMessage(btnInfo, gameObject, "InfoClicked", UIButtonMessage.Trigger.OnClick);
    MainUIGeneral.AddUIButtonSoundPlayer(btnInfo, MainUIGeneral.SoundAgree);
    
    infoLabel.text = CommonData.Instance.TranslatedString(5000021);
    
    MainUIGeneral.AddCourseButton(btnRemove, "frienddatadialog", "remove");
    MainUIGeneral.AddUIButtonMessage(btnRemove, gameObject, "RemoveClicked", UIButtonMessage.Trigger.OnClick);
    MainUIGeneral.AddUIButtonSoundPlayer(btnRemove, MainUIGeneral.SoundAgree);
    
    removeLabel.text = CommonData.Instance.TranslatedString(5000913);
    
    MainUIGeneral.AddCourseButton(btnCancel, "frienddatadialog", "cancel");
    MainUIGeneral.AddUIButtonMessage(btnCancel, gameObject, "CancelClicked", UIButtonMessage.Trigger.OnClick);
    MainUIGeneral.AddUIButtonSoundPlayer(btnCancel, MainUIGeneral.SoundCancel);
    
    cancelLabel.text = CommonData.Instance.TranslatedString(5000023);
  }
  
  void InfoClicked() {
    // The card and view type are placed on Main.Instance before the page is pushed; the returned
    // page is not used further.
    Main.Instance.InfoPageCard = info.CardInfo;
    Main.Instance.InfoPageType = CardInfoExPage.WidgetType.BigPic;
    
    CardInfoExPage page = Main.Instance.PageManager.PushPage("CardInfoExPage") as CardInfoExPage;
  }
  
  void RemoveClicked() {
    // Cancel is null, so declining only closes the confirmation. The title and info IDs are
    // overridden here, before the child's Start reads them.
    FriendAddDialog dialog = FriendAddDialog.Show(gameObject, info, RemoveCommit, null);
    dialog.SetLabelTextID(FriendAddDialog.LabelKind.Title, 5000913);
    dialog.SetLabelTextID(FriendAddDialog.LabelKind.Info, 5000914);
  }
  
  void RemoveCommit(FriendAddDialog src) {
	  // src is the confirmation dialog, passed on unchanged.
	  if (rfCallback != null)
		  rfCallback(src);
	  
	  // Destroying this panel also removes the confirmation dialog, which was created as its
	  // child.
	  GameObject.Destroy(gameObject);
  }
  
  void CancelClicked() {
    Destroy(gameObject);
  }
  
  void SetupLabels() {
    // Every value except the player name and ID comes from info.CardInfo; each stat label is a
    // translated format template filled with one argument.
    ID.text = CommonData.Instance.TranslatedString(5000912) + info.ID;
    
    playerName.text = info.Name;
    
    cardName.text = info.CardInfo.Info.Name;
    
    cardLV.text = CommonData.Instance.TranslatedString(5000214) + info.CardInfo.Level.ToString();

    STA.text = string.Format(MainUIGeneral.FormatString(5000122), info.CardInfo.HealthPoint);
    STR.text = string.Format(MainUIGeneral.FormatString(5000124), info.CardInfo.AttackValue);
    INT.text = string.Format(MainUIGeneral.FormatString(5000125), info.CardInfo.IntPoint);
    MUSOU.text = string.Format(MainUIGeneral.FormatString(5000123), info.CardInfo.SKillPoint);
    
    // Skill slot 1 feeds the skill labels and slot 0, below, the captain skill labels. A null
    // level info shows a fallback text and an empty level.
    Game.SkillLvInfo skillLvInfo = info.CardInfo.GetSkillLevelInfo(1);
    if (skillLvInfo != null) {
      skill.text = string.Format(MainUIGeneral.FormatString(5000220), CommonData.Instance.TranslatedString(skillLvInfo.m_NameID));
      skillLV.text = CommonData.Instance.TranslatedString(5000214) + info.CardInfo.GetSkillLevel(1).ToString();
    } else {
      skill.text = CommonData.Instance.TranslatedString(5000224);
      skillLV.text = string.Empty;
    }
    
    skillLvInfo = info.CardInfo.GetSkillLevelInfo(0);
    if (skillLvInfo != null) {
      captainSkill.text = string.Format(MainUIGeneral.FormatString(5000219), CommonData.Instance.TranslatedString(skillLvInfo.m_NameID));
      captainSkillLV.text = CommonData.Instance.TranslatedString(5000214) + info.CardInfo.GetSkillLevel(0).ToString();
    } else {
      captainSkill.text = CommonData.Instance.TranslatedString(5000224);
      captainSkillLV.text = string.Empty;
    }
  }
  
  void SetupCardButton() {
    // The card button is built only to display the card, so the using, lock and bottom overlays
    // are all turned off.
    CardButton cardButton = NGUITools.AddChild(cardBtnParent, cardButtonPrefab).GetComponent<CardButton>();
    cardButton.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);

    CardButton.Property p = new CardButton.Property();
    p.card = info.CardInfo;
    p.enableState = CardEnable.Normal;
    p.isUsing = false;
    p.sortType = SortType.Rank;
    p.isLockShow = false;
    p.isBottomShow = false;
    
    cardButton.ShowCardButton(p);
    
    RankBar star = NGUITools.AddChild(starParent, starPrefab).GetComponent<RankBar>();
    star.transform.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
    star.Set(info.CardInfo.Info.Rank, info.CardInfo.Info.MaxRank, 5);
    
    
  }
  
  void OnDestroy() {
    btnInfo = null;
    btnRemove  = null;	
    btnCancel  = null;	
    
    infoLabel = null;
    removeLabel = null;
    cancelLabel = null;
    
    title = null;
    playerName = null;
    ID = null;
    cardName = null;
    cardLV = null;
    
    STA = null;
    STR = null;
    INT = null;
    MUSOU = null;
    
    skill = null;
    skillLV = null;
    
    captainSkill = null;
    captainSkillLV = null;
    
    cardBtnParent = null;
    starParent = null;
    
    cardButtonPrefab = null;
    starPrefab = null;
    cardInfoPrefab = null;
    
    rfCallback = null;
    
    info = null;
  }
}
