/*
 * Shows a terms of use window from a prefab and plays an enter clip; either button plays a leave
 * clip, then calls the matching agree or disagree callback and destroys the window.
 */
using UnityEngine;

public class TermsOfUseWindow : MonoBehaviour {
    
    [SerializeField] private AnimationClip[] contentsAni;

    [SerializeField] private GameObject content;
    [SerializeField] private GameObject btnAgree;
    [SerializeField] private GameObject btnDisagree;
    
    [SerializeField] private UILabel labelAgree;
    [SerializeField] private UILabel labelDisagree;
    [SerializeField] private UILabel labelTitle;
    [SerializeField] private UILabel labelText;

    public delegate void BtnClicked();
    BtnClicked agreeClicked;
    BtnClicked disagreeClicked;

    /// <summary>
    /// Callbacks are set right after instantiation, before Unity calls Start on the new window;
    /// either may be null.
    /// </summary>
    public static TermsOfUseWindow Show(GameObject parent, BtnClicked fnAgree, BtnClicked fnDisAgree)
    {
        GameObject r = Resources.Load("UILocal/Prefabs/TermsOfUsePanel") as GameObject;
        TermsOfUseWindow window = NGUITools.AddChild(parent, r).GetComponent<TermsOfUseWindow>();
        window.transform.localPosition = Vector3.zero;
        window.agreeClicked = fnAgree;
        window.disagreeClicked = fnDisAgree;

        return window;
    }

    void Start() 
    {
        labelTitle.text = CommonData.Instance.TranslatedLocalString(23);
        labelAgree.text = CommonData.Instance.TranslatedLocalString(24);
        labelDisagree.text = CommonData.Instance.TranslatedLocalString(25);
        
        // The body comes from a localized resource path; a missing asset leaves the body empty.
        string path = CommonData.Instance.GetLocalizedFile("Table/TermsOfUse");
        TextAsset textAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        labelText.text = (textAsset != null) ? textAsset.text : string.Empty;
        // The text has already been copied into the label, so the asset can be unloaded at once.
        Resources.UnloadAsset(textAsset);

        MainUIGeneral.AddUIButtonMessage(btnAgree, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(btnAgree, MainUIGeneral.SoundAgree);

        MainUIGeneral.AddUIButtonMessage(btnDisagree, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(btnDisagree, MainUIGeneral.SoundCancel);

        gameObject.AddComponent<KeyBindEmpty>();

        SetupAnimations();
        PlayAnimation("enter", null);
    }

    void SetupAnimations()
    {
        // Clips are added only when content has no Animation yet and at least two clips are set:
        // index 0 becomes "enter" and index 1 "leave".
        if (content != null && content.animation == null && contentsAni != null && contentsAni.Length > 1) {
            content.AddComponent<Animation>();
            content.animation.AddClip(contentsAni[0], "enter");
            content.animation.AddClip(contentsAni[1], "leave");
        }
    }

    void PlayAnimation(string clipName, System.Action callback)
    {
        // Without an Animation on content the callback still runs at once, so the button handlers
        // fire even when no clips were set up.
        if (content != null && content.animation != null) {
            if (callback != null) {
                StartCoroutine(content.animation.PlayWithOptions(clipName, callback));
            } else {
                content.animation.Play(clipName);
            }
        } else if (callback != null) {
            callback();
        }
    }

    void OnBtnClicked(GameObject src)
    {
        // Any source other than btnAgree counts as disagreement, including the call from OnClick.
        if (src == btnAgree) {
            PlayAnimation("leave", LeaveAgree);
        } else {
            PlayAnimation("leave", LeaveDisagree);
        }
    }

    void LeaveAgree()
    {
        if (agreeClicked != null) {
            agreeClicked();
        }

        Destroy(gameObject);
    }

    void LeaveDisagree()
    {
        if (disagreeClicked != null) {
            disagreeClicked();
        }

        Destroy(gameObject);
    }

    void Leave()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// A click that reaches the window object itself is handled as a disagree click.
    /// </summary>
    void OnClick()
    {
        OnBtnClicked(btnDisagree);
    }

    void OnDestory()
    {
        contentsAni = null;

        content = null;
        btnAgree = null;
        btnDisagree = null;

        labelAgree = null;
        labelDisagree = null;
        labelTitle = null;
        labelText = null;
    }

}
