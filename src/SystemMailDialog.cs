/*
 * Shows a mail-writing dialog, created from a Resources prefab under a given parent, that exposes
 * the typed subject and body and reports the player's choice through the Ok or Cancel callbacks.
 * On Start it fills the labels and button texts from translated strings, wires both buttons to
 * send OnBtnClicked to this object with a sound and course tag each, binds Escape on the cancel
 * button, and plays the enter clip. Either button plays the leave clip, and 0.25 s later the
 * matching callback is called with the dialog itself. This class never destroys itself, so the
 * callback's owner has to read the text and remove it.
 */
using UnityEngine;

public class SystemMailDialog : MonoBehaviour
{
    /// <summary>
    /// Handlers get the dialog itself so they can read SubjectText and ContextText.
    /// </summary>
    public delegate void BtnClicked(SystemMailDialog src);

    [SerializeField]
    private AnimationClip[] contentsAni;
    [SerializeField]
    private GameObject btnOK = null;
    [SerializeField]
    private GameObject btnCancel = null;
    [SerializeField]
    private UILabel btnOKLabel = null;
    [SerializeField]
    private UILabel btnCancelLabel = null;
    [SerializeField]
    private UILabel subjectLabel = null;
    [SerializeField]
    private UILabel contextLabel = null;
    [SerializeField]
    private UIInput subjectInput = null;
    [SerializeField]
    private UIInput contextInput = null;
    [SerializeField]
    private GameObject content = null;

    public BtnClicked Ok;
    public BtnClicked Cancel;

    public string SubjectText
    {
        // Gives an empty string when no input field is assigned in the prefab.
        get { return subjectInput!=null?subjectInput.text:string.Empty; }
    }

    public string ContextText
    {
        get { return contextInput != null ? contextInput.text : string.Empty; }
    }

    public UIPanel Panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    public static SystemMailDialog Show(GameObject parent, BtnClicked ok, BtnClicked cancel)
    {
        GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/SystemMailPanel") as GameObject);
        // The prefab must carry a SystemMailDialog component, which is fetched right after the
        // instance is added under parent.
        SystemMailDialog page = go.GetComponent<SystemMailDialog>();
        page.transform.localPosition = new Vector3(0, 0, -710);
        // Callbacks are set here, before Start runs, so they are already in place when the buttons
        // are wired.
        page.Ok = ok;
        page.Cancel = cancel;
        return page;
    }

    // Use this for initialization
    void Start()
    {
        subjectLabel.text = CommonData.Instance.TranslatedString(5001222);
        contextLabel.text = CommonData.Instance.TranslatedString(5001223);

        btnOKLabel.text = CommonData.Instance.TranslatedString(5001225);
        btnCancelLabel.text = CommonData.Instance.TranslatedString(5000023);

        MainUIGeneral.AddCourseButton(btnOK, "systemmaildialog", "ok");
        // Both buttons send the same OnBtnClicked message to this object; the handler tells them
        // apart by comparing the source with btnOK.
        MainUIGeneral.AddUIButtonMessage(btnOK, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(btnOK, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(btnCancel, "systemmaildialog", "cancel");
        MainUIGeneral.AddUIButtonMessage(btnCancel, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(btnCancel, MainUIGeneral.SoundCancel);
        // KeyBindButton goes on the cancel button, set up with this object and the Escape key.
        KeyBindButton kbBtn = btnCancel.AddComponent<KeyBindButton>();
        kbBtn.Initialize(this.gameObject, KeyCode.Escape);

        SetupAnimations();
        PlayAnimation("enter", null);
    }

    private void SetupAnimations()
    {
        // Needs at least two clips, with index 0 registered as enter and index 1 as leave;
        // otherwise no clip plays and only callbacks run.
        if (content.animation == null && contentsAni != null && contentsAni.Length > 1)
        {
            content.AddComponent<Animation>();
            content.animation.AddClip(contentsAni[0], "enter");
            content.animation.AddClip(contentsAni[1], "leave");
        }
    }

    private void PlayAnimation(string clipName, string callback)
    {
        if (content.animation != null)
        {
            content.animation.Play(clipName);
        }
        if (callback != null)
        {
            // The callback runs by method name after a fixed 0.25 s, so the names passed in must
            // match LeaveOK and LeaveCancel exactly.
            Invoke(callback, 0.25f);
        }
    }

    private void OnBtnClicked(GameObject src)
    {
        // Any source other than btnOK is treated as cancel.
        if (src == btnOK)
        {
            PlayAnimation("leave", "LeaveOK");
        }
        else
        {
            PlayAnimation("leave", "LeaveCancel");
        }
    }

    private void LeaveOK()
    {
        // With no callback set, leaving only plays the clip and the dialog stays in place.
        if (Ok != null)
        {
            Ok(this);
        }
    }

    private void LeaveCancel()
    {
        if (Cancel != null)
        {
            Cancel(this);
        }
    }

    private void OnDestroy()
    {
        btnOK = null;
        btnCancel = null;
        btnOKLabel = null;
        btnCancelLabel = null;
        subjectLabel = null;
        contextLabel = null;
        subjectInput = null;
        contextInput = null;
        Ok = null;
        Cancel = null;
        content = null;
    }
}
