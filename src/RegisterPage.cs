/*
 * Fills a registration form's labels, input placeholders and button captions with fixed English
 * text when the form starts. Clicks on OK and Cancel pass the OnOK or OnCancel handler to
 * LeaveFunction from the UIPageControl base.
 */
using UnityEngine;

public class RegisterPage : UIPageControl {
    /// <summary>
    /// Object references assigned in the inspector. Any that are left unassigned are skipped by the
    /// checks in ShowRegisterPageLabel instead of raising an error.
    /// </summary>
    public GameObject titleLabel;
    public GameObject accountLabel;
    public GameObject passwordLabel;
    public GameObject passCofLabel;
    public GameObject mailLabel;
    public GameObject warningLabel;
    public GameObject accountInput;
    public GameObject passwordInput;
    public GameObject passCodInput;
    public GameObject mailInput;
    public GameObject contractBtn;
    public GameObject ruleBtn;
    public GameObject okBtn;
    public GameObject cancelBtn;

    /// <summary>
    /// Handlers passed to LeaveFunction when the matching button is clicked. Only OnOK and OnCancel
    /// are passed anywhere in this class.
    /// </summary>
    public UIPageEventHandler OnContract;
    public UIPageEventHandler OnRule;
	public UIPageEventHandler OnOK;
	public UIPageEventHandler OnCancel;
	// Use this for initialization
	
	void Start () {
	    ShowRegisterPageLabel();
	}
	
	public void ShowRegisterPage()
	{
	}
	
	private void ShowRegisterPageLabel()
	{
	    // Each block checks both the object and its UILabel, so a missing reference or a missing
	    // label leaves that text unchanged.
	    if(titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
	    {
	            titleLabel.GetComponent<UILabel>().text = "Account";;
	    }
        if (accountLabel != null && accountLabel.GetComponent<UILabel>() != null)
        {
            accountLabel.GetComponent<UILabel>().text = "Account";
        }
        if (passwordLabel != null && passwordLabel.GetComponent<UILabel>() != null)
        {
            passwordLabel.GetComponent<UILabel>().text = "Password";
        }
        if (passCofLabel != null && passCofLabel.GetComponent<UILabel>() != null)
        {
            passCofLabel.GetComponent<UILabel>().text = "PassConfirm";
        }
        if (mailLabel != null && mailLabel.GetComponent<UILabel>() != null)
        {
            mailLabel.GetComponent<UILabel>().text = "Mail";
        }

        // On input objects, the first UILabel found in the object or its children receives the
        // placeholder text and is drawn gray. Every lookup on the same object returns that same
        // label.
        if (accountInput != null && accountInput.GetComponentInChildren<UILabel>() != null)
        {
            accountInput.GetComponentInChildren<UILabel>().text = "Account Input";
            accountInput.GetComponentInChildren<UILabel>().color = Color.gray;
        }
        if (passwordInput != null && passwordInput.GetComponentInChildren<UILabel>() != null)
        {
            passwordInput.GetComponentInChildren<UILabel>().text = "Password Input";
            passwordInput.GetComponentInChildren<UILabel>().color = Color.gray;

        }
        if (passCodInput != null && passCodInput.GetComponentInChildren<UILabel>() != null)
        {
            passCodInput.GetComponentInChildren<UILabel>().text = "Pass Confirm Input";
            passCodInput.GetComponentInChildren<UILabel>().color = Color.gray;
        }
        if (mailInput != null && mailInput.GetComponentInChildren<UILabel>() != null)
        {
            mailInput.GetComponentInChildren<UILabel>().text = "Mail Input";
            mailInput.GetComponentInChildren<UILabel>().color = Color.gray;
        }
        // Buttons use the same child lookup, so each caption goes on the first UILabel under that
        // button.
        if (contractBtn != null && contractBtn.GetComponentInChildren<UILabel>() != null)
        {
            contractBtn.GetComponentInChildren<UILabel>().text = "Contract";
        }
        if (ruleBtn != null && ruleBtn.GetComponentInChildren<UILabel>() != null)
        {
            ruleBtn.GetComponentInChildren<UILabel>().text = "Rule";
        }
        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
        {
            okBtn.GetComponentInChildren<UILabel>().text = "Register";
        }
        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
        {
            cancelBtn.GetComponentInChildren<UILabel>().text = "Back";
        }
	}
	
	void OnContractBtnClick()
    {
    }

    void OnRuleBtnClick()
    {
	}
	
	void OnOKBtnClick() {
    	LeaveFunction(OnOK);
	}
	
	void OnCancelBtnClick() {
    	LeaveFunction(OnCancel);
	}
}
