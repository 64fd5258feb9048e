/*
 * Shows a confirmation panel for one contact. Show instantiates the panel prefab, stores the OK
 * and Cancel callbacks and assigns Info, which places a FriendCheck item under content and fills
 * the ID label. Start runs after Show has returned. It translates the four label text IDs, wires
 * both buttons to OnBtnClicked and plays the enter clip. A click plays the leave clip, and 0.25
 * seconds later LeaveOK or LeaveCancel runs the matching callback and destroys the panel.
 */
using UnityEngine;
using System;

public class FriendAddDialog : MonoBehaviour {
  public AnimationClip[] contentsAni;	
  
  public GameObject content;
  
  public GameObject btnOK;
  public GameObject btnCancel;

  public UILabel btnOKLabel;
  public UILabel btnCancelLabel;

  public UILabel title;
  public UILabel ID;
  public UILabel label;
  
  public enum LabelKind {
    OK,
    Cancel,
    Title,
    Info,
    Total,
  };
  /// <summary>
  /// Indexed by LabelKind cast to int, in the order OK, Cancel, Title, Info; Total equals the array
  /// length and so lies past its end.
  /// </summary>
  private int[] labelsTextID = new int[] { 5000014, 5000023, 5000924, 5000926 };
  
  public void SetLabelTextID(LabelKind kind, int id) {
    labelsTextID[(int)kind] = id;
  }
  
  public int GetLabelTextID(LabelKind kind) {
    return labelsTextID[(int)kind];
  }
  
  Vector3 friendDataPosition = new Vector3(0.0f, 17.0f, 0.0f);
  
  private Game.ContactInfo info;
  public Game.ContactInfo Info {
    // Each assignment instantiates another item under content rather than updating an existing
    // one; the ID label is a translated prefix followed by info.ID.
    set {
      info = value;

      fsi = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/FriendSelectPageItem") as GameObject).GetComponent<FriendSelectItem>();
      fsi.transform.localPosition = friendDataPosition;

      fsi.type = FriendSelectPage.Type.FriendCheck;
      fsi.ContactInfo = info;

      ID.text = CommonData.Instance.TranslatedString(5000912) + info.ID;
    }
    get {
      return info;
    }
  }
  
  public delegate void BtnClicked(FriendAddDialog src);
  
  public BtnClicked Ok;
  public BtnClicked Cancel;
  
  public static FriendAddDialog Show(GameObject parent, Game.ContactInfo info, BtnClicked ok, BtnClicked cancel) {
    FriendAddDialog dialog = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/FriendAddPanel") as GameObject).GetComponent<FriendAddDialog>();
    dialog.transform.localPosition = new Vector3(0.0f, 0.0f, -40.0f);
    dialog.Ok = ok;
    dialog.Cancel = cancel;
    dialog.Info = info;
    return dialog;
  }
  
  private FriendSelectItem fsi;
    
  
  
  void Start() {
    // The IDs are read here rather than in Show, so SetLabelTextID calls made right after Show
    // still take effect. FriendDataDialog.RemoveClicked relies on this.
    btnOKLabel.text = CommonData.Instance.TranslatedString(GetLabelTextID(LabelKind.OK));
    btnCancelLabel.text = CommonData.Instance.TranslatedString(GetLabelTextID(LabelKind.Cancel));

    title.text = CommonData.Instance.TranslatedString(GetLabelTextID(LabelKind.Title));
    label.text = CommonData.Instance.TranslatedString(GetLabelTextID(LabelKind.Info));

    MainUIGeneral.AddCourseButton(btnOK, "friendadddialog", "ok");
    MainUIGeneral.AddUIButtonMessage(btnOK, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
    MainUIGeneral.AddUIButtonSoundPlayer(btnOK, MainUIGeneral.SoundAgree);
    
    MainUIGeneral.AddCourseButton(btnCancel, "friendadddialog", "cancel");
    MainUIGeneral.AddUIButtonMessage(btnCancel, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
    MainUIGeneral.AddUIButtonSoundPlayer(btnCancel, MainUIGeneral.SoundCancel);
    
    KeyBindButton kb = btnCancel.AddComponent<KeyBindButton>();
    kb.Initialize(gameObject, KeyCode.Escape);	

    SetupAnimations();
    
    PlayAnimation("enter", null);
  }
  void SetupAnimations() {
    // Clips are added only when content has no Animation yet; contentsAni needs at least two
    // entries, enter at index 0 and leave at index 1.
    if (content.animation == null) {
      content.AddComponent<Animation>();
			content.animation.AddClip(contentsAni[0], "enter");
			content.animation.AddClip(contentsAni[1], "leave");
    }
  }
  void PlayAnimation(string clipName, string callback) {
    content.animation.Play(clipName);
    if (callback != null) {
      // The callback fires after a fixed 0.25 seconds, whatever the clip's length.
      Invoke(callback, 0.25f);
    }
  }
  
  
  void OnBtnClicked(GameObject src) {
    // Any source other than btnOK, such as btnCancel, takes the cancel path.
    if (src == btnOK) {
      PlayAnimation("leave", "LeaveOK");
    } else {
      PlayAnimation("leave", "LeaveCancel");
    }
  }
  
  void LeaveOK() {
    // A null callback is allowed; the panel is destroyed either way.
    if (Ok != null) {
      Ok(this);
    }
    Destroy(gameObject);
  }
  
  void LeaveCancel() {
    if (Cancel != null) {
      Cancel(this);
    }
    Destroy(gameObject);
  }
  
  void OnDestroy() {
    btnOK = null;
    btnCancel = null;
    
    btnOKLabel = null;
    btnCancelLabel = null;
    
    title = null;
    ID = null;
    label = null;
    
    labelsTextID = null;
    
    Ok = null;
    Cancel = null;
  }
}
