/*
 * Creates a row of four card buttons from prefabs under this object and exposes them as CardBtns.
 * Show instantiates the TeamEquipment prefab, positions it and calls Initialize, which builds the
 * cards.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeamEquipment : MonoBehaviour
{
    List<CardButton> _cardBtns;
    public UILabel titleLabel;

    private float yShift = -11;
    /// <summary>
    /// One x offset per card; SetupUIWidget reads exactly four entries, so the array must keep at
    /// least four.
    /// </summary>
    private float[] xShift = { -189, -64, 62, 187 };
    private float zShift = -1f;



    public List<CardButton> CardBtns
    {
        get { return _cardBtns; }
    }

    public static TeamEquipment Show(GameObject parent, Vector3 localPosition)
    {
        TeamEquipment page = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/TeamEquipment") as GameObject).GetComponent<TeamEquipment>();
        page.transform.localPosition = localPosition;
        page.Initialize();
        return page;
    }


    void Start()
    {

    }

    public void Initialize()
    {
        SetupUIWidget();
    }

    void SetupUIWidget()
    {
        // Each call creates a new list and four new cards at the fixed y and z offsets.
        _cardBtns = new List<CardButton>();
        for (int i = 0; i < 4; i++)
        {
            CardButton card = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
            card.transform.localPosition = new Vector3(xShift[i], yShift, zShift);

            _cardBtns.Add(card);
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
