/*
 * Drives a two-character selection page with a name field. The owner passes a name, a starting
 * index and the candidate cards through ShowCracterSelect before Start. Start localizes and colors
 * the labels, wires buttons by method name and shows the preselected card. Clicking a character
 * swaps the highlight tweens and refreshes the stat and skill rows from that card. The name field
 * is trimmed to ten characters as it is edited, and OK reports the name and index through
 * OnAcceptPlayerInfo before handing OnSelectOK to LeaveFunction.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Game;

public class CharacterSelect : UIPageControl
{
    /// <summary>
    /// Receives the entered name and the chosen index, which is also the index into the card list.
    /// </summary>
    public delegate void ChacterSelectDelegate(string name, int cardID);

    private List<int>   cardInfoIDs;
    private List<Card>  creatCards;

    public GameObject char1Btn;
    public GameObject char2Btn;

    public GameObject char1Sprite;
    public GameObject char1EnableSprite;
    public GameObject char2Sprite;
    public GameObject char2EnableSprite;

    public GameObject propertyTitle;
    public List<GameObject> propertys;
    public List<GameObject> skills;

    public GameObject inputLabel;
    public GameObject inputInfoLabel;
    public GameObject nameInput;
    public GameObject okBtn;

    /// <summary>
    /// Raised from OnOKClick with the raw field text; the two page handlers are passed to
    /// LeaveFunction on OK and on cancel.
    /// </summary>
    public ChacterSelectDelegate OnAcceptPlayerInfo;
    public UIPageEventHandler OnSelectOK;
    public UIPageEventHandler OnBack;

    private string _name = string.Empty;
    /// <summary>
    /// -1 means nothing is chosen, which blocks OnOKClick; 0 and 1 select the first and second
    /// card.
    /// </summary>
    private int _chacterID = -1;

    /// <summary>
    /// Highlight sprites grow from basic to click size when selected and shrink back when
    /// deselected; the alpha-zero color is used to fade them in and out.
    /// </summary>
    private Vector3 basicSize = new Vector3(279, 587, 1);
    private Vector3 clickSize = new Vector3(302, 642, 1);
    private Color basicColor = new Color(1,1,1,1);
    private Color tweenBaseColor = new Color(1, 1, 1, 0);
    private float tweenDuration = 0.2f;

    /// <summary>
    /// These initializers run when the component is created, so CommonData.Instance must already be
    /// usable at that point.
    /// </summary>
    private string properTitleStr = CommonData.Instance.TranslatedString(5001001);
    /// <summary>
    /// Format IDs for the stat rows, in the same order as the values built in UpdateCardInfo
    /// (health, attack, skill, intelligence); propertys must hold no more than four labels, because
    /// index i reads both arrays.
    /// </summary>
    private int[] propertyStrIDs =
    { 5000122,
      5000124,
      5000123,
      5000125
    };
    private string inputTitleStr = CommonData.Instance.TranslatedString(5001002);
    private string inputInfoStr = CommonData.Instance.TranslatedString(5001003);
    private string OKBtnStr = CommonData.Instance.TranslatedString(5000014);
    

    public string Name
    {
        get { return _name; }
    }

    public int ChacterID
    {
        get { return _chacterID; }
    }

    public List<int> CardInfoIDs
    {
        get { return cardInfoIDs; }
        set { cardInfoIDs = value; }
    }

    public List<Card> CreatCards
    {
        get { return creatCards; }
        set { creatCards = value; }
    }

    /// <summary>
    /// Order matters: SetDefaultSelect reads creatCards and _chacterID, so ShowCracterSelect must
    /// have been called first, with an index that is valid in the card list.
    /// </summary>
    void Start()
    {
        ShowStringLabel();
        AddUIBtnMsg();
        InitialLabelColor();
        AddLabelEffect();

        SetDefaultSelect();

        // Zero removes the input's own cap; NameInput trims to ten characters instead, and the
        // input reaches it through the eventReceiver and functionName set below.
        nameInput.GetComponent<UIInput>().maxChars = 0; // NO LIMIT
        nameInput.GetComponent<UIInput>().eventReceiver = this.gameObject;
        nameInput.GetComponent<UIInput>().functionName = "NameInput";
    }

    /// <summary>
    /// Only stores the values; nothing is redrawn here, so calling this after Start leaves the page
    /// showing the earlier data.
    /// </summary>
    public void ShowCracterSelect(string playerName, int id, List<Card> defaultCards)
    {
        _name = playerName;
        _chacterID = id;
        creatCards = defaultCards;
    }

    //Show String for Label
    private void ShowStringLabel()
    {
        if (inputLabel != null && inputLabel.GetComponent<UILabel>() != null)
            inputLabel.GetComponent<UILabel>().text = inputTitleStr;

        if (inputInfoLabel != null && inputInfoLabel.GetComponent<UILabel>() != null)
            inputInfoLabel.GetComponent<UILabel>().text = inputInfoStr;

        if (nameInput != null && nameInput.GetComponent<UIInput>() != null)
        {
            // Clears the placeholder so an empty field shows nothing.
            nameInput.GetComponent<UIInput>().defaultText = string.Empty;
            nameInput.GetComponent<UIInput>().label.text = string.Empty;
        }                

        // A stored name is placed in the field; otherwise the field's child label is set to the
        // empty name, leaving it blank.
        if (Name != string.Empty)
        {
            if(nameInput != null && nameInput.GetComponent<UIInput>() != null)
                nameInput.GetComponent<UIInput>().text = Name;
        }
        else
        {
            if(nameInput != null && nameInput.GetComponentInChildren<UILabel>() != null)
                nameInput.GetComponentInChildren<UILabel>().text = Name;
        }

        if (propertyTitle != null && propertyTitle.GetComponent<UILabel>() != null)
            propertyTitle.GetComponent<UILabel>().text = properTitleStr;

        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
        {
            okBtn.GetComponentInChildren<UILabel>().text = OKBtnStr;
        }
    }

    //Initial Label Color
    private void InitialLabelColor()
    {
        if (inputLabel != null && inputLabel.GetComponent<UILabel>() != null)
            inputLabel.GetComponent<UILabel>().color = MainUIGeneral.InputInfoColor;

        if (inputInfoLabel != null && inputInfoLabel.GetComponent<UILabel>() != null)
            inputInfoLabel.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;

        if (nameInput != null && nameInput.GetComponentInChildren<UILabel>() != null)
            nameInput.GetComponentInChildren<UILabel>().color = MainUIGeneral.ContentTitleColor;

        if (nameInput != null && nameInput.GetComponent<UIInput>() != null)
            nameInput.GetComponent<UIInput>().activeColor = MainUIGeneral.ContentTitleColor;

        if (propertyTitle != null && propertyTitle.GetComponent<UILabel>() != null)
            propertyTitle.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;

        // Each row is null-checked on its own, so a missing entry in the inspector list is skipped
        // and the loop goes on.
        for(int i = 0; i < propertys.Count; i++)
        {
            if (propertys[i] != null && propertys[i].GetComponent<UILabel>())
                propertys[i].GetComponent<UILabel>().color = MainUIGeneral.ContentColor;  
        }

        for(int i = 0; i < skills.Count; i++)
        {
            // Each skill bar's name and level use the title color, and its description uses the
            // content title color.
            if(skills[i] != null && skills[i].GetComponent<SkillInfoBar>() != null)
            {
                SkillInfoBar skillInfo = skills[i].GetComponent<SkillInfoBar>();
                if(skillInfo.skillName != null && skillInfo.skillName.GetComponent<UILabel>() != null)
                {
                    skillInfo.skillName.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
                }

                if(skillInfo.skillLV != null && skillInfo.skillLV.GetComponent<UILabel>() != null)
                {
                    skillInfo.skillLV.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
                }

                if (skillInfo.skillDesc != null && skillInfo.skillDesc.GetComponent<UILabel>() != null)
                {
                    skillInfo.skillDesc.GetComponent<UILabel>().color = MainUIGeneral.ContentTitleColor;
                }
            }
        }

        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
        {
           okBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
        }
    }

    //Label Outline Effect
    private void AddLabelEffect()
    {
        if (inputLabel != null && inputLabel.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(inputLabel);

        if (inputInfoLabel != null && inputInfoLabel.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(inputInfoLabel);

        if (nameInput != null && nameInput.GetComponentInChildren<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(nameInput.GetComponentInChildren<UILabel>().gameObject);

        if (propertyTitle != null && propertyTitle.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(propertyTitle);

        for (int i = 0; i < propertys.Count; i++)
        {
            if (propertys[i] != null && propertys[i].GetComponent<UILabel>())
                MainUIGeneral.AddNomalContentOutline(propertys[i]);
        }

        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(okBtn.GetComponentInChildren<UILabel>().gameObject);
    }

    //Add UI Button Event
    private void AddUIBtnMsg()
    {
        if (okBtn != null)
        {
            // Buttons call back by method name, so renaming OnOKClick, OnChar1Click or
            // OnChar2Click breaks these bindings.
            MainUIGeneral.AddUIButtonMessage(okBtn, this.gameObject, "OnOKClick", UIButtonMessage.Trigger.OnClick);
        }

        if (char1Btn != null)
        {
            MainUIGeneral.AddUIButtonMessage(char1Btn, this.gameObject, "OnChar1Click", UIButtonMessage.Trigger.OnClick);
        }

        if (char2Btn != null)
        {
            MainUIGeneral.AddUIButtonMessage(char2Btn, this.gameObject, "OnChar2Click", UIButtonMessage.Trigger.OnClick);
        }
    }

    #region Char Select

    //Set Default Select Sprite and Card Info
    void SetDefaultSelect()
    {
        // Any index other than 0 highlights the second character, while the card shown is
        // creatCards[_chacterID]; there is no tween-out, since nothing was selected before.
        if(_chacterID == 0)
        {
            EnableChar1Sprite(true);

            EnableChar2Sprite(false);
            TweenScale(char1EnableSprite, basicSize, clickSize, tweenDuration);
        }
        else
        {
            EnableChar1Sprite(false);

            EnableChar2Sprite(true);
            TweenScale(char2EnableSprite, basicSize, clickSize, tweenDuration);
        }

        UpdateCardInfo(creatCards[_chacterID]);
    }

    //Update Select Card Info
    void UpdateCardInfo(Card card)
    {
        //HP, Atkpt, Skillpt, Intpt
        int[] showValue = { card.HealthPoint, card.AttackValue, card.SKillPoint, card.IntPoint };

        // For example, propertys[1] receives format 5000124 filled with the card's AttackValue.
        for(int i=0; i < propertys.Count; i++)
        {
            if (propertys[i] != null && propertys[i].GetComponent<UILabel>() != null)
                propertys[i].GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]),
                showValue[i]);
        }

        // Walks the card's skills but fills only bars that exist, so a card with more skills than
        // bars shows just the first skills.Count of them.
        for (int i = 0; i < card.SkillLevelList.Length; i++)
        {
            if (i < skills.Count && skills[i] != null && skills[i].GetComponent<SkillInfoBar>() != null)
            {
                skills[i].GetComponent<SkillInfoBar>().ShowSkillInfomation(card, i);
            }
        }
    }

    //Tween Scale
    void TweenScale(GameObject target, Vector3 from, Vector3 to, float duration)
    {
        if(target != null)
        {
            // Any existing tween is removed and replaced, so a quick second click restarts from
            // the given values; Reset then Play(true) runs the tween forward from 'from'.
            TweenScale tween = target.GetComponent<TweenScale>();
            if(tween != null)
            {
                Destroy(tween);
            }

            tween = target.AddComponent<TweenScale>();

            tween.from = from;
            tween.to = to;
            tween.duration = duration;

            tween.Reset();
            tween.Play(true);
        }
    }

    //Tween Color
    void TweenColor(GameObject target, Color from, Color to, float duration)
    {
        if (target != null)
        {
            TweenColor tween = target.GetComponent<TweenColor>();
            if (tween != null)
            {
                Destroy(tween);
            }

            tween = target.AddComponent<TweenColor>();

            tween.from = from;
            tween.to = to;
            tween.duration = duration;

            tween.Reset();
            tween.Play(true);
        }
    }

    //Set Card Sprite Animation
    void SetCardSpriteTween(int cardIndex)
    {
        // The newly chosen sprite is enabled at once, grows from 279x587 to 302x642 over 0.2 s and
        // fades from alpha 0 to 1 in 0.1 s. The old one shrinks and fades out, and Invoke turns
        // its texture off after the same 0.1 s so the fade finishes first.
        if(cardIndex == 0)
        {
            EnableChar1Sprite(true);
            // Invoke looks the method up by name, so DisableChar1Sprite and DisableChar2Sprite
            // must keep these names.
            Invoke("DisableChar2Sprite", 0.1f);

            TweenScale(char1EnableSprite, basicSize, clickSize, tweenDuration);
            TweenColor(char1EnableSprite, tweenBaseColor, basicColor, 0.1f);

            TweenScale(char2EnableSprite, clickSize, basicSize, tweenDuration);
            TweenColor(char2EnableSprite, basicColor, tweenBaseColor, 0.1f);
        }
        else
        {
            Invoke("DisableChar1Sprite", 0.1f);
            EnableChar2Sprite(true);          

            TweenScale(char2EnableSprite, basicSize, clickSize, tweenDuration);
            TweenColor(char2EnableSprite, tweenBaseColor, basicColor, 0.1f);

            TweenScale(char1EnableSprite, clickSize, basicSize, tweenDuration);
            TweenColor(char1EnableSprite, basicColor, tweenBaseColor, 0.1f);
        }
    }

    //Enable Character 1 Select Sprite
    private void EnableChar1Sprite(bool enable)
    {
        if(char1EnableSprite != null && char1EnableSprite.GetComponent<UITexture>() != null)
            char1EnableSprite.GetComponent<UITexture>().enabled = enable;
    }

    //Enable Character 2 Select Sprite
    private void EnableChar2Sprite(bool enable)
    {
        if(char2EnableSprite != null && char2EnableSprite.GetComponent<UITexture>() != null)
            char2EnableSprite.GetComponent<UITexture>().enabled = enable;
    }

    //Disable Character 1 Select Sprite
    private void DisableChar1Sprite()
    {
        EnableChar1Sprite(false);
    }

    //Disable Character 2 Select Sprite
    private void DisableChar2Sprite()
    {
        EnableChar2Sprite(false);
    }

    private void NameInput()
    {
        string str = nameInput.GetComponent<UIInput>().text;

        // Example: typing an eleventh character cuts the text back to its first ten.
        if (str.Length > 10)
        {
            nameInput.GetComponent<UIInput>().text = str.Substring(0, 10);
        }
    }
    #endregion

    #region Button Click

    void OnChar1Click()
    {
        // Clicking the character that is already selected does nothing, so its tween is not
        // replayed.
        if (_chacterID != 0)
        {
            _chacterID = 0;
            SetCardSpriteTween(_chacterID);

            UpdateCardInfo(creatCards[_chacterID]);
        }
    }

    void OnChar2Click()
    {
        if (_chacterID != 1)
        {
            _chacterID = 1;
            SetCardSpriteTween(_chacterID);

            UpdateCardInfo(creatCards[_chacterID]);
        }
    }

    void OnOKClick()
    {
        // The name is taken as typed, even if empty; only an unselected character (-1) stops the
        // accept.
        string myName = nameInput.GetComponent<UIInput>().text;

        if(ChacterID != -1)
        {
            if (OnAcceptPlayerInfo != null)
            {
                OnAcceptPlayerInfo(myName, ChacterID);
            }

            LeaveFunction(OnSelectOK);
        }
    }

    /// <summary>
    /// Leaves the page through OnBack without raising OnAcceptPlayerInfo.
    /// </summary>
    void OnCancelClick()
    {
        LeaveFunction(OnBack);
    }
    #endregion
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
