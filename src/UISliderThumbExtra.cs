using UnityEngine;

/// <summary>
/// Keeps its object on the moving end of a slider's foreground, like a second thumb (a glow or an
/// effect at the tip of a progress bar). anchor picks the point of the foreground's rectangle to
/// follow, from (0,0) its bottom left to (1,1) its top right; offset is added to it, in the space of
/// this object's parent.
/// </summary>
public class UISliderThumbExtra : MonoBehaviour
{
	private UISlider m_Slider;
	private Vector2 m_Anchor;
	private Vector2 m_Offset;

	public void Initialize(UISlider slider, Vector2 anchor, Vector2 offset)
	{
		m_Slider = slider;
		m_Anchor = anchor;
		m_Offset = offset;
		Follow();
	}

	void LateUpdate()
	{
		Follow();
	}

	void Follow()
	{
		if (m_Slider == null || m_Slider.foreground == null)
		{
			return;
		}
		Transform space = transform.parent != null ? transform.parent : transform;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(space, m_Slider.foreground);
		Vector3 pos = transform.localPosition;
		pos.x = b.min.x + b.size.x * m_Anchor.x + m_Offset.x;
		pos.y = b.min.y + b.size.y * m_Anchor.y + m_Offset.y;
		transform.localPosition = pos;
	}
}
