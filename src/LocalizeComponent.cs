/*
 * On start, sets the attached UILabel's text from the key, read as an integer, using the local or
 * the general string table. Other widget types are left unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class LocalizeComponent : MonoBehaviour {

    [SerializeField]
    private bool local = false;

    [SerializeField]
    private string key;

    void Start()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget is UILabel)
        {
            var label = widget as UILabel;
            // The key must hold a decimal integer, or Convert.ToInt32 throws; a null key gives 0.
            int keyID = System.Convert.ToInt32(key);
            label.text = local ? CommonData.Instance.TranslatedLocalString(keyID) : CommonData.Instance.TranslatedString(keyID);
        }
        else if (widget is UISprite)
        {
        }
    }
}
