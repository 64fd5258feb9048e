// Replacement of NGUI's UILabel (a Unity plug-in no registry serves): keeps the text and wraps it with its font's metrics; draws nothing.
using UnityEngine;

/// <summary>
/// A text widget. The text is wrapped to lineWidth, lineHeight and maxLineCount as NGUI 2.x does
/// (pixel limits divided by the label's scale, 0 meaning no limit); the wrapped text's printed size
/// is the label's relativeSize, which the widget bounds are measured from.
/// </summary>
public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mMaxLineWidth = 0;
	[SerializeField] int mMaxLineHeight = 0;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] bool mEncoding = true;
	[SerializeField] UIFont.SymbolStyle mSymbols = UIFont.SymbolStyle.Uncolored;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Vector2 mEffectDistance = Vector2.one;

	[System.NonSerialized] string mProcessedText;
	[System.NonSerialized] Vector2 mSize = Vector2.one;
	[System.NonSerialized] bool mProcessed;
	[System.NonSerialized] Vector3 mLastScale;

	/// <summary>The label's font; a label the view gave none measures with a default 20-pixel font.</summary>
	public UIFont font
	{
		get { return mFont != null ? mFont : UIFont.Default; }
		set { mFont = value; mProcessed = false; }
	}

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			mText = value;
			mProcessed = false;
		}
	}

	/// <summary>Maximum width of a line in pixels, 0 for none.</summary>
	public int lineWidth
	{
		get { return mMaxLineWidth; }
		set { mMaxLineWidth = value; mProcessed = false; }
	}

	/// <summary>Maximum height of the text in pixels, 0 for none.</summary>
	public int lineHeight
	{
		get { return mMaxLineHeight; }
		set { mMaxLineHeight = value; mProcessed = false; }
	}

	/// <summary>Maximum number of lines, 0 for any number.</summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { mMaxLineCount = value; mProcessed = false; }
	}

	/// <summary>Whether "[rrggbb]" and "[-]" colour tags are read as colours (and take no room).</summary>
	public bool supportEncoding
	{
		get { return mEncoding; }
		set { mEncoding = value; mProcessed = false; }
	}

	public UIFont.SymbolStyle symbolStyle
	{
		get { return mSymbols; }
		set { mSymbols = value; mProcessed = false; }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { mEffectStyle = value; }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { mEffectColor = value; }
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set { mEffectDistance = value; }
	}

	/// <summary>The text as it would be printed: wrapped and cut to the label's limits.</summary>
	internal string processedText { get { Process(); return mProcessedText; } }

	internal override Vector2 relativeSize { get { Process(); return mSize; } }

	void Process()
	{
		Vector3 scale = cachedTransform.localScale;
		if (mProcessed && scale.x == mLastScale.x && scale.y == mLastScale.y) return;
		mProcessed = true;
		mLastScale = scale;
		UIFont f = font;
		float sx = Mathf.Abs(scale.x), sy = Mathf.Abs(scale.y);
		if (mMaxLineWidth > 0 || mMaxLineHeight > 0 || mMaxLineCount > 0)
		{
			float width = (mMaxLineWidth > 0 && sx > 0f) ? mMaxLineWidth / sx : 0f;
			float height = (mMaxLineHeight > 0 && sy > 0f) ? mMaxLineHeight / sy : 0f;
			f.WrapText(mText, out mProcessedText, width, height, mMaxLineCount, mEncoding, mSymbols);
		}
		else mProcessedText = mText;
		mSize = string.IsNullOrEmpty(mProcessedText) ? Vector2.one : f.CalculatePrintedSize(mProcessedText, mEncoding, mSymbols);
	}
}
