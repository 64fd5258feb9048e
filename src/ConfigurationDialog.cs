/*
 * Builds a settings dialog with on and off buttons for music and sound. Show or ShowV2
 * instantiates one of two prefab variants under a parent and stores the back callback. Unity then
 * calls Start, which wires each button so its click reaches OnBtnClicked, syncs the toggle states
 * and plays the enter clip. A toggle click writes GameAudioManager and calls RefreshBtnState,
 * which recomputes the enabled flag, background scale and label color of all four toggles. Any
 * other click plays the leave clip; 0.25 s later the dialog is destroyed and the stored callback
 * fires.
 */
using UnityEngine;

using System;

public class ConfigurationDialog : MonoBehaviour
{
    #region Public Types

    /// <summary>
    /// Parameterless callback that LeaveComplete fires right after it requests destruction of the
    /// dialog.
    /// </summary>
    public delegate void Callback ();

    #endregion
    
    #region Exposed Properties

    /// <summary>
    /// SetupAnimations registers index 0 as the "enter" clip and index 1 as the "leave" clip, so at
    /// least two entries are needed when the object has no Animation yet.
    /// </summary>
    public AnimationClip[] contentsAni;

    #endregion

    #region Public Static Interfaces

    /// <summary>
    /// Loads the prefab from Resources, adds it as a child of parent, sets local z to -25 and
    /// stores onBack. Button setup waits for Start, so the buttons of the returned dialog are not
    /// yet wired when this returns.
    /// </summary>
    public static ConfigurationDialog Show (GameObject parent, Callback onBack)
    {
        ConfigurationDialog v = NGUITools.AddChild (parent, Resources.Load ("UILocal/Prefabs/ConfigurationDialog") as GameObject).GetComponent<ConfigurationDialog> ();
        v.transform.localPosition = new Vector3 (0, 0, -25);
        v.OnBack = onBack;
        return v;
    }
    
    /// <summary>
    /// Same steps as Show but with the V2 prefab. Initialize chooses between the prefab's own Title
    /// label and a generated top title, depending on whether that prefab assigns Title.
    /// </summary>
    public static ConfigurationDialog ShowV2 (GameObject parent, Callback onBack)
    {
        ConfigurationDialog v = NGUITools.AddChild (parent, Resources.Load ("UILocal/Prefabs/ConfigurationDialogV2") as GameObject).GetComponent<ConfigurationDialog> ();
        v.transform.localPosition = new Vector3 (0, 0, -25);
        v.OnBack = onBack;
        return v;
    }
    
    #endregion

    #region Monobehavior Messages

    void Start ()
    {
        Initialize ();
    }

    #endregion

    #region Private Interfaces
    
    void Initialize ()
    {
        // The int overload translates the text ID before setting the label. Every button sends
        // OnClick to OnBtnClicked on this object, which tells the senders apart by reference.
        SetupBtn (OkBtn, 5000014, "ok");
        SetupBtn (MusicOnBtn, 5001213, "musicon");
        SetupBtn (MusicOffBtn, 5001214, "musicoff");
        SetupBtn (SoundOnBtn, 5001213, "soundon");
        SetupBtn (SoundOffBtn, 5001214, "soundoff");
        // Only the OK button gets the double-click preventer.
        MainUIGeneral.AddDoubleClickPreventer (OkBtn);
        
        // Captures MusicOnBtn's label color before RefreshBtnState runs, because TakeColor applies
        // it to every toggle; without it btnLabelColor stays the default Color, all zero.
        SetupBtnLabelColor (MusicOnBtn);
        
        // Must come before the PlayAnimation call at the end, which expects an Animation component
        // on this object.
        SetupAnimations ();
        
        
        // A prefab that assigns Title uses its own title and back button; otherwise a shared
        // top-title bar is built whose back button calls OnBackClicked.
        if (Title != null) {
            Title.text = CommonData.Instance.TranslatedString (5001205);
            SetupBtn (BackBtn, 5000011, "back");
        } else {
            SetupAniTop ();
        }

        Music.text = CommonData.Instance.TranslatedString (5001211);
        Sound.text = CommonData.Instance.TranslatedString (5001212);

        RefreshBtnState ();
        
        PlayAnimation ("enter", null);
    }
    
    /// <summary>
    /// Expects a child named "Label" that carries a UILabel.
    /// </summary>
    void SetupBtn (GameObject button, String text, String courseNumber) {
        (button.transform.FindChild ("Label")).GetComponent <UILabel> ().text = text;
        MainUIGeneral.AddCourseButton (button, "systempage", courseNumber);
        MainUIGeneral.AddUIButtonMessage (button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer (button, MainUIGeneral.SoundAgree);
        
    }
    
    void SetupBtn (GameObject button, int textID, String courseNumber) {
        SetupBtn (button, CommonData.Instance.TranslatedString (textID), courseNumber);
    }
    
    /// <summary>
    /// Records the color only when the button has a child label; otherwise btnLabelColor keeps its
    /// earlier value.
    /// </summary>
    void SetupBtnLabelColor (GameObject button) {
        if (button.GetComponentInChildren <UILabel> () != null) {
            btnLabelColor = button.GetComponentInChildren <UILabel> ().color;
        }
    }
    
    void SetupAniTop ()
    {
        UIGeneralTopTitle topTitle = UIGeneralTopTitle.ShowTopTitle (this.gameObject,
                                                                     CommonData.Instance.TranslatedString (5001205),
                                                                     CommonData.Instance.TranslatedString (5000011),
                                                                     new UIGeneralTopTitle.BtnCallBack (OnBackClicked),
                                                                     null, null);
        
        (topTitle.gameObject).name = "Ani_Top";
        
    }
    
    /// <summary>
    /// Clips are added only when no Animation exists, so a prefab that already has one must itself
    /// provide clips named "enter" and "leave".
    /// </summary>
    void SetupAnimations ()
    {
        if (gameObject.animation == null) {
            gameObject.AddComponent <Animation> ();
            gameObject.animation.AddClip (contentsAni [0], "enter");
            gameObject.animation.AddClip (contentsAni [1], "leave");
        }
    }
    
    /// <summary>
    /// callback names a method on this MonoBehaviour. It is invoked by name after a fixed 0.25 s,
    /// not when the clip ends; a null callback only plays the clip.
    /// </summary>
    void PlayAnimation (string clipName, string callback)
    {
        gameObject.animation.Play (clipName);
        
        if (callback != null)
            base.Invoke (callback, 0.25f);
        
    }
    
    /// <summary>
    /// left is ignored. The null source matches no toggle, so OnBtnClicked takes its closing
    /// branch.
    /// </summary>
    void OnBackClicked (bool left)
    {
        GameAudioManager.PlaySound (MainUIGeneral.SoundCancel);
        
        OnBtnClicked (null);
    }

    /// <summary>
    /// Each toggle applies its audio setting and re-syncs all four buttons. OkBtn, BackBtn and null
    /// all fall through to the final branch, which closes the dialog.
    /// </summary>
    void OnBtnClicked (GameObject src)
    {
        if (src == MusicOnBtn) {
            GameAudioManager.MusicMuted = false;
            RefreshBtnState ();
        } else if (src == MusicOffBtn) {
            GameAudioManager.MusicMuted = true;
            RefreshBtnState ();
        } else if (src == SoundOnBtn) {           
            GameAudioManager.UnMuteSound ();
            RefreshBtnState ();
        } else if (src == SoundOffBtn) {           
            GameAudioManager.MuteSound ();
            RefreshBtnState ();
        } else {
            PlayAnimation ("leave", "LeaveComplete");
        }

    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so OnBack still runs on a live object;
    /// OnDestroy clears OnBack afterwards.
    /// </summary>
    void LeaveComplete ()
    {
        Destroy (gameObject);
        if (OnBack != null) {
            OnBack ();
        }
    }
    
    /// <summary>
    /// A toggle is enabled when pressing it would change the state. With music muted, MusicOnBtn is
    /// enabled and MusicOffBtn disabled. Sound counts as muted when SoundVolume is 0 or less, so a
    /// volume of 0 enables only SoundOnBtn.
    /// </summary>
    void RefreshBtnState ()
    {
        MusicOnBtn.GetComponent<UIImageButton> ().isEnabled = GameAudioManager.MusicMuted; 
        MusicOffBtn.GetComponent<UIImageButton> ().isEnabled = !GameAudioManager.MusicMuted; 
        
        bool mute = GameAudioManager.SoundVolume <= 0; 
        SoundOnBtn.GetComponent<UIImageButton> ().isEnabled = mute; 
        SoundOffBtn.GetComponent<UIImageButton> ().isEnabled = !mute; 
        
        ResizeSprite (MusicOnBtn);
        ResizeSprite (MusicOffBtn);
        ResizeSprite (SoundOnBtn);
        ResizeSprite (SoundOffBtn);
        
        TakeColor (MusicOnBtn);
        TakeColor (MusicOffBtn);
        TakeColor (SoundOnBtn);
        TakeColor (SoundOffBtn);
    }
    
    void ResizeSprite (GameObject button)
    {
        //缩小尺寸
        Vector3 smallerSize = new Vector3 (124f, 62f);
        
        //缩小后位置
        Vector3 smallerPosition = new Vector3 (1f, -1f, 0f);
        
        //先放大尺寸
        Vector3 largerSize = new Vector3 (110f, 44f, 0f);
        
        //放大后的部分位置
        Vector3 largerPosition = new Vector3 (-1f, 0f, 0f);
        
        // An enabled button's Background gets scale (110, 44, 0) at (-1, 0, 0); a disabled one
        // gets (124, 62) at (1, -1, 0). The button needs a child named "Background".
        if (button.GetComponent<UIImageButton>().isEnabled) {
            button.transform.FindChild ("Background").localScale = largerSize;
            button.transform.FindChild ("Background").localPosition = largerPosition;
        } else {
            button.transform.FindChild ("Background").localScale = smallerSize;
            button.transform.FindChild ("Background").localPosition = smallerPosition;
        }
    }
    
    void TakeColor (GameObject button)
    {
        //顔色
        Color enableColor = btnLabelColor;
        Color unableColor = new Color (0.5f, 0.5f, 0.5f);
          
        // An enabled button's label turns grey (0.5, 0.5, 0.5); a disabled one gets the color
        // captured in SetupBtnLabelColor. A button without a child label is left unchanged.
        if (button.GetComponent<UIImageButton>().isEnabled) {
            UILabel text = button.GetComponentInChildren<UILabel>();
            
            if (text != null) {
                text.color = unableColor;
            }
        } else {
            UILabel text = button.GetComponentInChildren<UILabel>();
            
            if (text != null) {
                text.color = enableColor;
            }                     
        }        
    }
    
    #endregion

    #region Garbages
    /// <summary>
    /// Drops the references to the inspector objects and the back callback when the dialog is
    /// destroyed.
    /// </summary>
    void OnDestroy ()
    {
        OkBtn = null;
        BackBtn = null;
        MusicOnBtn = null;
        MusicOffBtn = null;
        SoundOnBtn = null;
        SoundOffBtn = null;
        Title = null;
        Music = null;
        Sound = null;
        OnBack = null;
    }

    #endregion
    private Color btnLabelColor;

    public GameObject OkBtn;
    public GameObject BackBtn;
    public GameObject MusicOnBtn;
    public GameObject MusicOffBtn;
    public GameObject SoundOnBtn;
    public GameObject SoundOffBtn;
    public UILabel Title;
    public UILabel Music;
    public UILabel Sound;
    private Callback OnBack;
}
