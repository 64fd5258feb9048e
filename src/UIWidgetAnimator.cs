/*
 * Each LateUpdate, in play mode and in the editor, writes the serialized alpha into the color of
 * every non-null widget, leaving red, green and blue unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIWidgetAnimator : MonoBehaviour
{
    public UIWidget[] Widgets;

    [SerializeField]
    private float alpha = 1f;

    void LateUpdate()
    {
        if (Widgets == null) return;

        foreach (var widget in Widgets)
        {
            if (widget == null) continue;
            if(!widget.color.a.Equals(alpha))
            {
                Color color = widget.color;
                color.a = alpha;
                widget.color = color;
            }
        }
    }

    void OnDestroy()
    {
        Widgets = null;
    }
}
