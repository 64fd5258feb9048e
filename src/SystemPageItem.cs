/*
 * Menu entry component that holds one SystemPage.ItemData and shows its translated label whenever
 * the data is set.
 */
using UnityEngine;

public class SystemPageItem : MonoBehaviour
{
    private SystemPage.ItemData itemData;

    [SerializeField]
    private UILabel label;

    [SerializeField]
    private UIImageButton button;

    public UIImageButton Button { get { return button; } set { button = value; } }

    public SystemPage.ItemData Data
    {
        get { return itemData; }
        set
        {
            // The value must be non-null and label assigned, because the label text is rewritten
            // from labelID here.
            this.itemData = value;
            label.text = CommonData.Instance.TranslatedString(itemData.labelID);
        }
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        itemData = null;

        label = null;
        button = null;
    }
}
