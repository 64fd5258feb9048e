/*
 * Fills one inbox row for a mail. Assigning Mail rebuilds the attachment icon. For a non-null mail
 * it also sets the sender and title labels, each cut to one line, a relative send time, and a read
 * or collected status sprite. MailListPage's MakeItem assigns Mail to each row it fills.
 */
using UnityEngine;
using System;

public class MailPageItem : MonoBehaviour {
    [SerializeField]
    private Vector2 iconPosition;
    [SerializeField]
    private UISprite statusSprite;
    [SerializeField]
    private UISprite bgSprite;
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private UILabel subjectLabel;
    [SerializeField]
    private UILabel timeLabel;
    [SerializeField]
    private UITexture icon;
    [SerializeField]
    private UISprite iconBG;
    [SerializeField]
    private Color gotColor;
    [SerializeField]
    private string gotSpriteName;
    [SerializeField]
    private string notyetSpriteName;
    private Game.Mail mail;
    private bool isSetup;
    /// <summary>
    /// Indexed directly by attachment type, so a type 1 mail whose card is not found falls back to
    /// entry 1.
    /// </summary>
    private string[] symbols = new string[] { 
    "operatot_icon", 
    "ICON_unknow_1_1", 
    "ICON_friend",
    "ICON_money01",
    "ICON_gold",
    "Icon_pvp",
    "ICON_SpiritPower02" };

    public Game.Mail Mail
    {
        get
        {
            return mail;
        }
        set
        {
            mail = value;
            // Clearing isSetup makes SetupIcon rebuild the icon for the new mail.
            isSetup = false;
            SetupIcon();
            if (mail != null)
            {
                SetItem(mail);
            }
        }
    }

    private static int[] timeStringIDs = new int[]{
        5000816,
        5000817,
        5000818
    };

    private int NameWidth
    {
        get
        {
            return 160;
        }
    }
    private int SubjectWidth
    {
        get
        {
            return 195;
        }
    }

    private void SetupIcon()
    {
        // The icon is built once per assigned mail; assigning another mail builds it again.
        if (isSetup)
        {
            return;
        }

        string path = string.Empty;
        // Type 1 uses the card's head icon at 94 units, and other types use the symbol icon at 96.
        // MakePixelPerfect runs first, but the fixed scale then replaces its size.
        if (mail.m_Attachment.m_Type == 1)
        {
            Game.CardInfo cardInfo = CommonData.Instance.FindCardInfo(mail.m_Attachment.m_ID);
            if (cardInfo != null)
            {
                path = "Texture/Icon/" + cardInfo.Appearance.HeadIcon;
            }
            else
            {
                path = "Texture/Icon/" + symbols[mail.m_Attachment.m_Type];
            }
            icon.mainTexture = Resources.Load(path) as Texture2D;
            icon.MakePixelPerfect();
            icon.transform.localScale = new Vector3(94, 94, 1);
        }
        else
        {
            path = "Texture/Icon/" + symbols[mail.m_Attachment.m_Type];
            icon.mainTexture = Resources.Load(path) as Texture2D;
            icon.MakePixelPerfect();
            icon.transform.localScale = new Vector3(96, 96, 1);
        }
        isSetup = true;
    }

    private void SetItem(Game.Mail mail)
    {
        SetShrinkingString(nameLabel, mail.Sender, NameWidth);
        SetShrinkingString(subjectLabel, mail.Title, SubjectWidth);

        // Shows the largest whole unit: 2 days 5 hours shows days with 2, 1 hour 30 minutes shows
        // hours with 1, and 45 minutes shows minutes with 45. A send time in the future leaves
        // Days and Hours non-positive, so the minutes branch runs.
        TimeSpan timeDiff = DateTime.Now - mail.SendTime;
        if (timeDiff.Days > 0)
        {
            timeLabel.text = string.Format(MainUIGeneral.FormatString(timeStringIDs[0]), timeDiff.Days);
        }
        else if (timeDiff.Hours > 0)
        {
            timeLabel.text = string.Format(MainUIGeneral.FormatString(timeStringIDs[1]), timeDiff.Hours);
        }
        else
        {
            timeLabel.text = string.Format(MainUIGeneral.FormatString(timeStringIDs[2]), timeDiff.Minutes);
        }

        UpdateStatus(mail);
    }

    private void SetShrinkingString(UILabel label, string content, float width)
    {
        string final = string.Empty;
        // The width is divided by the label's scale to get font units; with scale 20, a width of
        // 160 allows 8 units. WrapText keeps one line, and if characters were dropped the kept
        // text ends with "...".
        Vector2 scale = (Vector2)label.cachedTransform.localScale;
        label.font.WrapText(content, out final, width / scale.x, label.lineHeight / scale.y, 1, false, UIFont.SymbolStyle.None);

        label.text = (content.Length > final.Length) ? final + "..." : content;
    }

    private void UpdateStatus(Game.Mail mail)
    {
        // Attached mail shows the got sprite once its attachment is taken, and plain mail shows it
        // once read.
        if (mail.IsAttached)
        {
            //attached
            statusSprite.spriteName = mail.AttachmentGot ? gotSpriteName : notyetSpriteName;
        }
        else
        {
            //normal
            statusSprite.spriteName = mail.IsReaded ? gotSpriteName : notyetSpriteName;
        }
        statusSprite.MakePixelPerfect();
        Vector3 scale = statusSprite.transform.localScale;
        // Shrinks the pixel-perfect size to 80% and rounds it, so a 50 by 40 sprite becomes 40 by
        // 32.
        statusSprite.transform.localScale = new Vector3(Mathf.RoundToInt(scale.x * 0.8f), Mathf.RoundToInt(scale.y * 0.8f), 1);
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
