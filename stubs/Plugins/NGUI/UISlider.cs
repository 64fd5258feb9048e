// Replacement of NGUI's UISlider (a Unity plug-in no registry serves): a 0–1 value that sizes the foreground and places the thumb.
using UnityEngine;

/// <summary>
/// A slider. Setting sliderValue scales the foreground to that share of its full size (or sets the
/// fill amount of a filled-sprite foreground), moves the thumb to its end, and sends functionName
/// ("OnSliderChange") with the value to eventReceiver, as NGUI 2.x does.
/// </summary>
public class UISlider : MonoBehaviour
{
	public enum Direction { Horizontal, Vertical }

	public Transform foreground;
	public Transform thumb;
	public Direction direction = Direction.Horizontal;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public int numberOfSteps = 0;
	[SerializeField] float rawValue = 1f;
	[SerializeField] Vector2 fullSize = Vector2.zero;

	[System.NonSerialized] bool mInitDone;
	[System.NonSerialized] UIWidget mFGWidget;
	[System.NonSerialized] UIFilledSprite mFGFilled;

	public float sliderValue
	{
		get
		{
			float val = rawValue;
			if (numberOfSteps > 1) val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return val;
		}
		set { Set(value, false); }
	}

	void Init()
	{
		mInitDone = true;
		if (foreground == null) return;
		mFGWidget = foreground.GetComponent<UIWidget>();
		mFGFilled = mFGWidget as UIFilledSprite;
		if (fullSize == Vector2.zero) fullSize = foreground.localScale;
	}

	void Start() { Set(rawValue, true); }

	void Set(float input, bool force)
	{
		if (!mInitDone) Init();
		float val = Mathf.Clamp01(input);
		if (val < 0.001f) val = 0f;
		float before = sliderValue;
		rawValue = val;
		float after = sliderValue;
		if (!force && before == after) return;

		Vector3 scale = new Vector3(fullSize.x, fullSize.y, 1f);
		if (direction == Direction.Horizontal) scale.x *= after;
		else scale.y *= after;

		if (mFGFilled != null) mFGFilled.fillAmount = after;
		else if (foreground != null)
		{
			foreground.localScale = scale;
			if (mFGWidget != null) mFGWidget.MarkAsChanged();
		}
		if (thumb != null)
		{
			Vector3 pos = thumb.localPosition;
			if (direction == Direction.Horizontal) pos.x = fullSize.x * after;
			else pos.y = fullSize.y * after;
			thumb.localPosition = pos;
		}
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
	}
}
