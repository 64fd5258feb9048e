/*
 * Fills one row of the designation reward list. Awake creates a card button and looks up the four
 * labels; then SetupItem, called from the page's MakeItem, writes the designation name, the first
 * reward and whether it has been earned.
 */
using UnityEngine;
using Game;

public class ArenaDesignationRewardPageItem : MonoBehaviour {
    private GameObject cardBtn;
    private CardButton cardBtnC;
    private int rewardIndex;
	private UILabel w_designation;
	private UILabel w_reward;
	private UILabel w_rewardInfo;
    private UILabel w_info;
    void Awake()
    {
        
        GameObject obj = Resources.Load("UILocal/Prefabs/CardButton") as GameObject;
        cardBtn = NGUITools.AddChild(gameObject, obj);
        cardBtn.transform.localPosition = new Vector3(-64.05401f, 20.04277f, -3f);
        cardBtnC = cardBtn.GetComponent<CardButton>();

        WidgetsCollector collector = GetComponent<WidgetsCollector>();
		// Relies on the prefab's WidgetsCollector order: collects 0-3 are the designation, reward
		// title, reward detail and info labels.
		w_designation = (collector.collects[0] as GameObject).GetComponent<UILabel>();
		w_reward = (collector.collects[1] as GameObject).GetComponent<UILabel>();
		w_rewardInfo = (collector.collects[2] as GameObject).GetComponent<UILabel>();
        w_info = (collector.collects[3] as GameObject).GetComponent<UILabel>();
    }

    public void SetupItem(ArenaDesignationRewardPage.Data data)
    {
        this.rewardIndex = data.DesignationIdx;
		string designation = CommonData.Instance.TranslatedString(new Arena().GetDesignationUIContent(data.DesignationIdx));
        w_designation.text = string.Format(MainUIGeneral.FormatString(5001561), designation);
        w_reward.text = CommonData.Instance.TranslatedString(5001573);
        
        // Assuming corrent data provided
        PVPReward rank = data.rewards[0];
        CardButton.Property cProp = Main.Instance.GenerateMailAttatchmentProp(rank.attchmentKind, rank.attchmentID, rank.attchmentAmount);
        cProp.isBottomShow = false;
        // Indexed by attchmentKind cast to int, so the kind must be 0-5. Kind 1 shows the card
        // name, which is empty when the property has no card.
        string[] strs =
		{
            string.Empty,
			cProp.card == null ? string.Empty : cProp.card.Info.Name,
			CommonData.Instance.TranslatedString(3),
			CommonData.Instance.TranslatedString(4),
			CommonData.Instance.TranslatedString(5),
            CommonData.Instance.TranslatedString(32)
		};
        w_rewardInfo.text = string.Format(MainUIGeneral.FormatString(5001574), strs[(int)(rank.attchmentKind)], rank.attchmentAmount);
        cardBtnC.ShowCardButton(cProp);

        // GOT shows a fixed text; otherwise the info line is formatted with rankRange.
        if (data.type == ArenaDesignationRewardPage.Data.TYPE.GOT)
            w_info.text = CommonData.Instance.TranslatedString(5001591);
        else
            w_info.text = string.Format(MainUIGeneral.FormatString(5001592), data.rankRange);
    }
}
