// Replacement of NGUI's UIFont (a Unity plug-in no registry serves): measures and wraps text with fixed glyph widths; holds no glyphs.
using System.Text;
using UnityEngine;

/// <summary>
/// A bitmap font without its bitmap. Glyphs are measured, not looked up: a wide (CJK, kana, Hangul,
/// full-width) character is <see cref="size"/> pixels wide, any other character half that.
/// Sizes given to and returned by the text methods are in units of the font size (mSize pixels), as NGUI 2.x's are.
/// </summary>
public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }

	[SerializeField] int mSize = 20;
	[SerializeField] int mSpacingX = 0;
	[SerializeField] int mSpacingY = 0;

	static UIFont s_Default;

	/// <summary>The font a label without one measures with (a label always has a font in the game's views).</summary>
	internal static UIFont Default
	{
		get { if (ReferenceEquals(s_Default, null)) s_Default = new UIFont(); return s_Default; }
	}

	static bool IsWide(char c)
	{
		return (c >= '\u1100' && c <= '\u115F') || (c >= '\u2E80' && c <= '\uA4CF') || (c >= '\uAC00' && c <= '\uD7A3')
			|| (c >= '\uF900' && c <= '\uFAFF') || (c >= '\uFE30' && c <= '\uFE4F') || (c >= '\uFF00' && c <= '\uFF60')
			|| (c >= '\uFFE0' && c <= '\uFFE6');
	}

	float GlyphWidth(char c) { return (IsWide(c) ? mSize : mSize * 0.5f) + mSpacingX; }

	/// <summary>Length of the colour tag ("[rrggbb]" or "[-]") starting at index, or 0 if there is none.</summary>
	static int ParseSymbol(string text, int index)
	{
		int length = text.Length;
		if (text[index] != '[' || index + 2 >= length) return 0;
		if (text[index + 1] == '-' && text[index + 2] == ']') return 3;
		if (index + 7 < length && text[index + 7] == ']')
		{
			for (int i = 1; i < 7; i++)
				if (!System.Uri.IsHexDigit(text[index + i])) return 0;
			return 8;
		}
		return 0;
	}

	/// <summary>Width and height of the printed text, in units of the font size.</summary>
	internal Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		float x = 0f, maxX = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '\n') { lines++; x = 0f; continue; }
			if (encoding)
			{
				int tag = ParseSymbol(text, i);
				if (tag > 0) { i += tag - 1; continue; }
			}
			x += GlyphWidth(c);
			if (x > maxX) maxX = x;
		}
		float height = lines * mSize + (lines - 1) * mSpacingY;
		return new Vector2(maxX / mSize, height / mSize);
	}

	/// <summary>
	/// Breaks the text into lines no wider than width, at spaces where a line has one and anywhere
	/// in wide text; keeps at most lines lines (0: any number) that fit into height (0: any height).
	/// finalText is what fits; returns false if some of the text did not.
	/// </summary>
	public bool WrapText(string text, out string finalText, float width, float height, int lines, bool encoding, SymbolStyle symbolStyle)
	{
		finalText = string.Empty;
		if (string.IsNullOrEmpty(text)) return true;
		float maxWidth = width > 0f ? width * mSize : float.MaxValue;
		int maxLines = lines > 0 ? lines : int.MaxValue;
		if (height > 0f)
		{
			int byHeight = Mathf.FloorToInt(height * mSize / (mSize + mSpacingY) + 0.001f);
			if (byHeight < maxLines) maxLines = byHeight;
			if (maxLines <= 0) return false;
		}

		StringBuilder sb = new StringBuilder();
		int lineCount = 1, lastSpace = -1;
		float x = 0f;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '\n')
			{
				if (lineCount == maxLines) { finalText = sb.ToString(); return false; }
				sb.Append('\n');
				lineCount++;
				x = 0f;
				lastSpace = -1;
				continue;
			}
			if (encoding)
			{
				int tag = ParseSymbol(text, i);
				if (tag > 0) { sb.Append(text, i, tag); i += tag - 1; continue; }
			}
			float w = GlyphWidth(c);
			if (x > 0f && x + w > maxWidth)
			{
				if (lineCount == maxLines) { finalText = sb.ToString(); return false; }
				lineCount++;
				if (c == ' ') { sb.Append('\n'); x = 0f; lastSpace = -1; continue; }
				if (lastSpace >= 0 && !IsWide(c))
				{
					sb[lastSpace] = '\n';
					x = Measure(sb, lastSpace + 1, encoding);
				}
				else
				{
					sb.Append('\n');
					x = 0f;
				}
				lastSpace = -1;
			}
			if (c == ' ') lastSpace = sb.Length;
			sb.Append(c);
			x += w;
		}
		finalText = sb.ToString();
		return true;
	}

	float Measure(StringBuilder sb, int start, bool encoding)
	{
		string s = sb.ToString(start, sb.Length - start);
		float x = 0f;
		for (int i = 0; i < s.Length; i++)
		{
			if (encoding)
			{
				int tag = ParseSymbol(s, i);
				if (tag > 0) { i += tag - 1; continue; }
			}
			x += GlyphWidth(s[i]);
		}
		return x;
	}
}
