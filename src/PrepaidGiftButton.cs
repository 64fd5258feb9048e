/*
 * Creates a gift button whose effect, label and collider appear only after the effect asset has
 * loaded through ABAssetModel. Show creates an empty child and stores the text. Start begins the
 * load, and OnLoadComplete builds the widgets, showing the stored text or, when empty, the default
 * gold label.
 */
#region

using System.Collections.Generic;
using UnityEngine;
using Resources = UnityEngine.Resources;

#endregion

public class PrepaidGiftButton : MonoBehaviour
{
    private GameObject _giftSFX;
    private UILabel _label;
    private BoxCollider _collider;
    private ABAssetModel assetModel;

    public string text = string.Empty;

    public UILabel Label
    {
        // Null until OnLoadComplete has run.
        get { return _label; }
    }

    /// <summary>
    /// Text passed here replaces the default gold label.
    /// </summary>
    public static PrepaidGiftButton Show(GameObject parent, Vector3 localPosition,string text="")
    {
        GameObject gift = NGUITools.AddChild(parent);
        gift.name = "PrepaidGiftButton";
        gift.transform.localPosition = localPosition;
        PrepaidGiftButton displayer = gift.AddComponent<PrepaidGiftButton>();
        displayer.text = text;
        return displayer;
    }

    private void Start()
    {
        SetupItems();
        // _label is created in OnLoadComplete, so if loading is still pending here the text is
        // applied there instead.
        if (!string.IsNullOrEmpty(text) && _label != null)
        {
            _label.text = text;
        }
    }

    private void SetupItems()
    {
        List<string> pathList = new List<string>();
        pathList.Add(@"UILocal/SFX/gift_shing");

        assetModel = new ABAssetModel();
        ABAssetModel.Listener dispatcher = new ABAssetModel.Listener();
        dispatcher.onLoadError = OnLoadError;
        dispatcher.onLoadComplete = OnLoadComplete;
        assetModel.InceptTask(pathList, dispatcher);
    }

    private void OnLoadError(int index, string error)
    {
        // Only a warning is logged: the label and collider are never created, so the button shows
        // no text, cannot be clicked, and Label stays null.
        Debug.LogWarning("PrepaidGiftButton Load SFX Error!");
    }

    void OnLoadComplete(int index)
    {
        _giftSFX = NGUITools.AddChild(gameObject, assetModel.GetAsset(@"UILocal/SFX/gift_shing") as GameObject);
        _label = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject).GetComponent<UILabel>();
        _label.pivot = UIWidget.Pivot.Center;
        _label.transform.localScale = new Vector3(22, 22, 1);
        _label.transform.localPosition = new Vector3(0, -35, -3);
        // The text stored by Show wins; an empty string falls back to the translated gold label.
        _label.text = string.IsNullOrEmpty(text) ? MainUIGeneral.FormatString(5001263) : text; // ＧＯＬＤ數目

        _collider = NGUITools.AddWidgetCollider(gameObject);
        // The collider size is fixed at 198 by 55, whatever the label's length.
        _collider.size = new Vector3(198, 55, 1);

        // The model is dropped once the effect has been instantiated.
        assetModel = null;
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
