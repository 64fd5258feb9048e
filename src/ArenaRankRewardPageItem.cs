/*
 * Fills one reward-tier item with up to three card buttons, a rank-range label and a text list of
 * reward names with their amounts. Awake creates the three card buttons hidden and sets a fixed
 * caption label. SetupCardBtn then fills and shows one button per reward and hides the rest. It
 * places the visible buttons by count, then writes the rank range and the joined reward text.
 */
using System;
using UnityEngine;
using System.Collections.Generic;// for List<>
using System.Text;

public class ArenaRankRewardPageItem : MonoBehaviour
{
    /// <summary>
    /// Caps rewards per tier; SetupCardBtn indexes both arrays by reward position, so a tier must
    /// hold at most this many rewards.
    /// </summary>
    private const int maxCardButton = 3;
    private const float y = -55.16883f;

    private WidgetsCollector widgetsCollector;
    private GameObject[] cardBtn = new GameObject[maxCardButton];
    private CardButton[] cardBtnC = new CardButton[maxCardButton];

    void Awake()
    {
        GameObject prefabCardBtn = Resources.Load("UILocal/Prefabs/CardButton") as GameObject;
        for(int i = 0; i < cardBtn.Length; ++i)
        {
            cardBtn[i] = NGUITools.AddChild(gameObject, prefabCardBtn);
            cardBtn[i].SetActive(false);
            cardBtnC[i] = cardBtn[i].GetComponent<CardButton>();
        }

        widgetsCollector = gameObject.GetComponent<WidgetsCollector>();
        (widgetsCollector.collects[1] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001573);
    }

    /// <summary>
    /// Fills one button and appends one formatted line to the shared builder.
    /// </summary>
    void SetupReward(CardButton _cardBtn, PVPReward _reward, StringBuilder stringBuilder)
    {
        // A None kind logs a warning and returns without filling the button or adding text.
        if (_reward.attchmentKind == AttachmentKind.None)
        {
            Debug.LogWarning("Reward Kind :" + _reward.attchmentKind + ", Please Check Your Reward Table");
            return;
        }
        CardButton.Property prop = Main.Instance.GenerateMailAttatchmentProp(
            _reward.attchmentKind,
            _reward.attchmentID,
            _reward.attchmentAmount);
        prop.isBottomShow = false;

        int formatString = 5001574;
        // Indexed by the attachment kind's integer value. Value 0 maps to empty text, value 1 to
        // the card's name, and values 2 to 5 to translated strings. The kind value must therefore
        // lie between 0 and 5.
        string[] infoStr = {
                  string.Empty
                , prop.card != null ? prop.card.Info.Name : string.Empty
                , CommonData.Instance.TranslatedString(3)
                , CommonData.Instance.TranslatedString(4)
                , CommonData.Instance.TranslatedString(5)
                , CommonData.Instance.TranslatedString(32)
            };
        stringBuilder.Append(string.Format(
            MainUIGeneral.FormatString(formatString),
            infoStr[(int)_reward.attchmentKind],
            _reward.attchmentAmount
            ));
        _cardBtn.ShowCardButton(prop);
    }

    public void SetupCardBtn(ArenaRankRewardPage.Data data)
    {
        List<PVPReward> rewards = data.rewards;
        var sb = new StringBuilder();
        int i;
        // Every reward except the last is followed by a newline. The last one is set up after the
        // loop, so the text has no trailing line break. The list must hold at least one reward,
        // since rewards[i] is read after the loop even when it never ran.
        for (i = 0; i < rewards.Count - 1; ++i)
        {
            SetupReward(cardBtnC[i], rewards[i], sb);
            cardBtn[i].SetActive(true);
            sb.Append('\n');
        }
        SetupReward(cardBtnC[i], rewards[i], sb);
        cardBtn[i].SetActive(true);
        // Hides buttons beyond the reward count, so buttons left active by an earlier call do not
        // stay visible.
        for(i = rewards.Count; i < maxCardButton; ++i)
        {
            cardBtn[i].SetActive(false);
        }
        // All layouts centre on x = 81.80 with a spacing of about 119.96. One button sits at the
        // centre. Two buttons sit at 21.82 and 141.78. Three buttons sit at -38.16, 81.80 and
        // 201.76.
        switch(rewards.Count)
        {
            case 1:
                SetupOneCardBtn();
                break;
            case 2:
                SetupTwoCardBtn();
                break;
            case 3:
                SetupThreeCardBtn();
                break;
        }

        // A tier spanning a single rank uses the one-number format; otherwise the two-number range
        // format is used.
        if (data.start == data.end)
            (widgetsCollector.collects[0] as GameObject).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001571),data.start);
        else
            (widgetsCollector.collects[0] as GameObject).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001572),data.start, data.end);
        (widgetsCollector.collects[2] as GameObject).GetComponent<UILabel>().text = sb.ToString();
    }

    void SetupOneCardBtn()
    {
        cardBtn[0].transform.localPosition = new Vector3(81.80219f, y, -3);
    }
    void SetupTwoCardBtn()
    {
        cardBtn[0].transform.localPosition = new Vector3(21.82119f, y, -3);
        cardBtn[1].transform.localPosition = new Vector3(141.7832f, y, -3);
    }
    void SetupThreeCardBtn()
    {
        cardBtn[0].transform.localPosition = new Vector3(-38.159817f, y, -3);
        cardBtn[1].transform.localPosition = new Vector3(81.80219f, y, -3);
        cardBtn[2].transform.localPosition = new Vector3(201.7642f, y, -3);
    }
}
