/*
 * Keeps Inspector-assigned text assets and clears the array when destroyed.
 */
using UnityEngine;

public class TextAssetCollector : MonoBehaviour
{
    public TextAsset[] textCollects;

    void OnDestroy()
    {
        textCollects = null;
    }
}
