// Replacement of NGUI's TweenAlpha (a Unity plug-in no registry serves): tweens the alpha of a panel or widget.
using UnityEngine;

/// <summary>Tweens the alpha of the object's UIPanel, or else of the first UIWidget on it or below it.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[System.NonSerialized] UIWidget mWidget;
	[System.NonSerialized] UIPanel mPanel;

	void Cache()
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		if (mPanel == null && mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
	}

	float alpha
	{
		get
		{
			Cache();
			if (mPanel != null) return mPanel.alpha;
			return mWidget != null ? mWidget.alpha : 0f;
		}
		set
		{
			Cache();
			if (mPanel != null) mPanel.alpha = value;
			else if (mWidget != null) mWidget.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

	/// <summary>Tweens go's alpha from its current value to alpha over duration.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
