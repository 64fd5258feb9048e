/*
 * Fills one row of an arena ranking list from one gladiator entry. Awake loads a card button
 * prefab and adds it as a child once. SetupItem then passes the gladiator's card to that button
 * and writes rank, name, designation, victories and score into five labels found through the row's
 * WidgetsCollector. SetupItem needs Awake to have run first, because it uses cardBtnC.
 */
using UnityEngine;

public class ArenaRankPageItem : MonoBehaviour
{
    GameObject cardBtn;
    CardButton cardBtnC;

    void Awake()
    {
        GameObject prefabCardBtn = (GameObject)UnityEngine.Resources.Load("UILocal/Prefabs/CardButton");
        cardBtn = NGUITools.AddChild(gameObject, prefabCardBtn);
        cardBtn.transform.localPosition = new Vector3(194.765f, -12.80937f, -3);
        cardBtnC = cardBtn.GetComponent<CardButton>();
    }
    public void SetupItem(Game.GladiatorInfo info)
    {
        // A null entry deactivates the row and returns before the card button or any label is
        // touched.
        if(info == null)
        {
            gameObject.SetActive(false);
            return;
        }
        CardButton.Property prop = new CardButton.Property();
        prop.card = info.Card;
        prop.enableState = CardEnable.Normal;
        prop.isUsing = false;
        prop.sortType = SortType.Rank;
        prop.isLockShow = false;
        cardBtnC.ShowCardButton(prop);

        // collects[0] to collects[4] must each be a GameObject with a UILabel, in the order rank,
        // name, designation, victories, score.
        WidgetsCollector collector = gameObject.GetComponent<WidgetsCollector>();
        // Rank 0 gets its own translated text instead of the formatted rank number.
        if(info.Rank == 0)
        {
            ((collector.collects[0] as GameObject)).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001575);
        }
        else
        {
            ((collector.collects[0] as GameObject)).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001571),info.Rank);
        }
        ((collector.collects[1] as GameObject)).GetComponent<UILabel>().text = info.Name;

        Arena arena = new Arena();
        int score = info.Score;
        int rewardIndex = -1;
        // The score goes into a local because it is passed by ref, so info.Score keeps its value
        // whatever the call does with it; the returned index selects the designation text.
        int index = arena.GetDesignationIdx(ref score, out rewardIndex);
        ((collector.collects[2] as GameObject)).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001561),CommonData.Instance.TranslatedString(arena.GetDesignationUIContent(index)));
        ((collector.collects[3] as GameObject)).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001562) + " " + string.Format(MainUIGeneral.FormatString(5001533), info.Victory);
        ((collector.collects[4] as GameObject)).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001564), info.Score);
    }
}
