/*
 * Builds the surpass panel's runtime widgets: two card buttons placed at marker transforms, a row
 * of surpass points, and multi-part labels that replace two plain labels. Initialize must run once
 * before other code reads mainCB, matCB, mainPoint, mainLVML or moneyML.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurpassContent : MonoBehaviour
{
    public UILabel mainName, mainLV, mainLVValue, mainExp, mainExpValue, mainSurpassLabel;
    public Transform mainCBPos;
    public RankBar mainRankBar;
    public UILabel[] propertys;
    public SkillInfoBar mainSkillInfo;
    public GameObject mainPointPanel;
    public UILabel mainSKExp;
    public UISlider mainSKBar, mainSKExtraBar;

    public UILabel matName, matLV, matLVValue, matExp, matExpValue;
    public Transform matCBPos;
    public UILabel waring;
    public Transform costPos;
    public GameObject button;

    public CardButton mainCB, matCB;

    public List<SurpassPoint> mainPoint, matPoint;

    public UIMultipleLabel mainLVML;
    public UILabel money;
    public UIMultipleLabel moneyML;

    void Start()
    {
    }

    public void Initialize(int mainPointSize = 4)
    {
        // The same prefab is instantiated twice, each under its marker's parent and moved to the
        // marker's local position, so the markers only supply placement.
        GameObject tmp = Resources.Load("UILocal/Prefabs/CardButton") as GameObject;
        mainCB = NGUITools.AddChild(mainCBPos.parent.gameObject, tmp).GetComponent<CardButton>();
        matCB = NGUITools.AddChild(matCBPos.parent.gameObject, tmp).GetComponent<CardButton>();
        mainCB.transform.localPosition = mainCBPos.localPosition;
        matCB.transform.localPosition = matCBPos.localPosition;

        tmp = Resources.Load("UILocal/Prefabs/SurpassPoint") as GameObject;
        // Each point's x is the summed width of the points before it, measured relative to
        // mainPointPanel; with 30-unit points and the default size of 4 they sit at 0, 30, 60 and
        // 90. Indexing mainPoint[j] assumes the list starts empty, so index j is the point created
        // in pass j.
        for (int i = 0; i < mainPointSize; i++)
        {
            Vector3 pos = new Vector3();

            for (int j = 0; j < i; j++)
                pos.x += NGUIMath.CalculateRelativeWidgetBounds(mainPointPanel.transform, mainPoint[j].transform).size.x;

            SurpassPoint s = NGUITools.AddChild(mainPointPanel, tmp).GetComponent<SurpassPoint>();
            // Only the last point gets true for the second Setup argument.
            s.Setup(SurpassPoint.Type.Empty, i == mainPointSize - 1);
            s.transform.localPosition = pos;
            mainPoint.Add(s);
        }

        // The plain label is hidden and a UIMultipleLabel with its scale and position takes its
        // place; money gets the same treatment below with true instead of false.
        mainLVValue.enabled = false;
        mainLVML = UIMultipleLabel.SetupMultiLabel(
            mainLVValue.transform.parent.gameObject, new Vector3(), 
            mainLVValue.transform.localScale, false, new string[0]);
        mainLVML.transform.localPosition = mainLVValue.transform.localPosition;

        money.enabled = false;
        moneyML = UIMultipleLabel.SetupMultiLabel(
            money.transform.parent.gameObject, new Vector3(), 
            money.transform.localScale, true, new string[0]);
        moneyML.transform.localPosition = money.transform.localPosition;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
