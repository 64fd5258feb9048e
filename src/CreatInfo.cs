/*
 * Shows a character-creation confirmation. ShowCreatChacterInfo stores a player name, an index
 * into charsTexture and a Game.Card. Start then writes the translated labels, wires the OK and
 * Cancel buttons, outlines the labels, and fills the picture, stat lines and skill bars from the
 * card. The OK and Cancel clicks pass OnOK or OnCancel to the inherited LeaveFunction. The values
 * have to be stored before Start runs, because Start is the only place they are shown.
 */
using UnityEngine;
using System.Collections.Generic;



public class CreatInfo : UIPageControl
{
    Game.Card _selectCard = null;
    string _name;
    int _id;
    public GameObject bodyTexture, attriTitle;
    public List<GameObject> propertys;
    public List<GameObject> skills;
    public GameObject chacterName, confirmLabel;
    public GameObject okBtn, cancelBtn;
    public List<Texture> charsTexture;
    public UIPageEventHandler OnOK;
    public UIPageEventHandler OnCancel;

    /// <summary>
    /// The translated texts are read once, when the component is created, through
    /// CommonData.Instance in field initialisers.
    /// </summary>
    string properTitleStr = CommonData.Instance.TranslatedString(5001001);
    /// <summary>
    /// Format ids for the four stat lines, in the same order as proTitle in UpdateCardInfo: health,
    /// attack, skill points, int points.
    /// </summary>
    int[] propertyStrIDs = { 5000122, 5000124, 5000123, 5000125 };
    /// <summary>
    /// Name template; Start replaces each &lt;$t&gt; marker in it with the player name.
    /// </summary>
    string nameInfoStr = CommonData.Instance.TranslatedString(5001004);
    string confirmStr = CommonData.Instance.TranslatedString(5001005);
    string okBtnStr = CommonData.Instance.TranslatedString(5000014);
    string cancelStr = CommonData.Instance.TranslatedString(5000011);


    Game.Card SelectCard { get { return _selectCard; } set { _selectCard = value; } }
    string Name { get { return _name; } set { _name = value; } }

    // Use this for initialization
    void Start()
    {

        ShowStringLabel();
        AddButtonMsg();
        AddLabelEffect();
        // ShowStringLabel has just put the raw template into the label; this overwrites it with
        // the name filled in.
        string nameInfo = nameInfoStr.Replace("<$t>", Name);
        if (chacterName != null && chacterName.GetComponent<UILabel>() != null)
        {
            chacterName.GetComponent<UILabel>().text = nameInfo;
        }
        // Without a card, the picture, stats and skills keep their prefab contents.
        if (SelectCard != null)
        {
            UpdateCardInfo(SelectCard);
        }
    }

    /// <summary>
    /// Only stores the values; nothing is displayed until Start.
    /// </summary>
    public void ShowCreatChacterInfo(string playerName, int id, Game.Card card)
    {

        SelectCard = card;
        Name = playerName;
        _id = id;
    }

    private void ShowStringLabel()
    {

        // Each label is set only when its object and UILabel exist, so unassigned fields are
        // skipped; button labels are looked up among the buttons' children.
        if (attriTitle != null && attriTitle.GetComponent<UILabel>() != null)
        {
            attriTitle.GetComponent<UILabel>().text = properTitleStr;
        }
        if (chacterName != null && chacterName.GetComponent<UILabel>() != null)
        {
            chacterName.GetComponent<UILabel>().text = nameInfoStr;
        }
        if (confirmLabel != null && confirmLabel.GetComponent<UILabel>() != null)
        {
            confirmLabel.GetComponent<UILabel>().text = confirmStr;
        }
        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
        {
            okBtn.GetComponentInChildren<UILabel>().text = okBtnStr;
        }
        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
        {
            cancelBtn.GetComponentInChildren<UILabel>().text = cancelStr;
        }
    }

    private void AddButtonMsg()
    {
        if (okBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(okBtn, gameObject, "OnOKClick", UIButtonMessage.Trigger.OnClick);
        }
        if (cancelBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(cancelBtn, gameObject, "OnCancelClick", UIButtonMessage.Trigger.OnClick);
            // Cancel also gets a KeyBindButton initialised with this object and the Escape key.
            KeyBindButton kbtn = cancelBtn.AddComponent<KeyBindButton>();
            kbtn.Initialize(gameObject, KeyCode.Escape);
        }
    }

    private void InitialLabelColor()
    {
        if (attriTitle != null && attriTitle.GetComponent<UILabel>() != null)
        {
            attriTitle.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
        }
        for (int i = 0; i < propertys.Count; i++)
        {
            if (propertys[i] != null && propertys[i].GetComponent<UILabel>() != null)
            {
                propertys[i].GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
            }
        }
        for (int j = 0; j < skills.Count; j++)
        {
            if (skills[j] != null && skills[j].GetComponent<SkillInfoBar>() != null)
            {
                SkillInfoBar si = skills[j].GetComponent<SkillInfoBar>();

                if (si.skillName != null && si.skillName.GetComponent<UILabel>() != null)
                {
                    si.skillName.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
                }
                if (si.skillLV != null && si.skillLV.GetComponent<UILabel>() != null)
                {
                    si.skillLV.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
                }
                if (si.skillDesc != null && si.skillDesc.GetComponent<UILabel>() != null)
                {
                    si.skillDesc.GetComponent<UILabel>().color = MainUIGeneral.ContentTitleColor;
                }
            }
        }
        if (chacterName != null && chacterName.GetComponent<UILabel>() != null)
        {
            chacterName.GetComponent<UILabel>().color = MainUIGeneral.ContentTitleColor;
        }
        if (confirmLabel != null && confirmLabel.GetComponent<UILabel>() != null)
        {
            confirmLabel.GetComponent<UILabel>().color = MainUIGeneral.InputConfirmColor;
        }
        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
        {
            okBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
        }
        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
        {
            cancelBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
        }
    }

    private void AddLabelEffect()
    {
        if (attriTitle != null && attriTitle.GetComponent<UILabel>() != null)
        {
            // Outlines each label through MainUIGeneral, with the same existence checks as
            // ShowStringLabel.
            MainUIGeneral.AddNomalContentOutline(attriTitle);
        }
        for (int i = 0; i < propertys.Count; i++)
        {
            if (propertys[i] != null && propertys[i].GetComponent<UILabel>() != null)
            {
                MainUIGeneral.AddNomalContentOutline(propertys[i]);
            }
        }
        if (chacterName != null && chacterName.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(chacterName);
        }
        if (confirmLabel != null && confirmLabel.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(confirmLabel);
        }
        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(okBtn.GetComponentInChildren<UILabel>().gameObject);
        }
        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(cancelBtn.GetComponentInChildren<UILabel>().gameObject);

        }

    }

    private void UpdateCardInfo(Game.Card card)
    {
        if (bodyTexture != null && bodyTexture.GetComponent<UITexture>() != null)
        {
            // _id picks the character picture from charsTexture, so it must be a valid index
            // there; MakePixelPerfect then sizes the widget to the texture.
            bodyTexture.GetComponent<UITexture>().mainTexture = charsTexture[_id];
            bodyTexture.GetComponent<UITexture>().MakePixelPerfect();
        }
        // propertys[i] is paired with propertyStrIDs[i] and proTitle[i], so these four-entry
        // arrays bound how many property labels can be filled; for i = 1, the attack value is
        // formatted with the string for id 5000124.
        int[] proTitle = { card.HealthPoint, card.AttackValue, card.SKillPoint, card.IntPoint };
        for (int i = 0; i < propertys.Count; i++)
        {
            if (propertys[i] != null && propertys[i].GetComponent<UILabel>() != null)
            {
                propertys[i].GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), proTitle[i]);
            }
        }
        // Walks the card's skill levels but fills only bars that exist: skills beyond skills.Count
        // are dropped, and extra bars are left untouched.
        for (int j = 0; j < card.SkillLevelList.Length; j++)
        {
            if (j < skills.Count && skills[j] != null && skills[j].GetComponent<SkillInfoBar>() != null)
            {
                skills[j].GetComponent<SkillInfoBar>().ShowSkillInfomation(card, j);
            }

        }
    }

    private void OnOKClick()
    {

        // Hands the OK handler to LeaveFunction from UIPageControl.
        LeaveFunction(OnOK);
    }

    private void OnCancelClick()
    {

        LeaveFunction(OnCancel);
    }

    void OnDestroy()
    {

        // Calls MRelease.ClearAllObjectPoint with this component when it is destroyed.
        MRelease.ClearAllObjectPoint(this);
    }
}
