/*
 * Reveals FinalText on a UILabel one character at a time. It uses real time, so it keeps running
 * when the time scale is zero. On the first Update it wraps the text to the label's size, then
 * each due frame shows one more character, pausing longer on punctuation and jumping past color
 * tags. Finalize lets a caller skip to the full text once enough has been shown. When all text is
 * visible, it sends OnTypewriterDone to eventListener and removes itself.
 */
using System;
using UnityEngine;

/// <summary>
/// Attaching this script to a label will make it scroll like old text-based RPGs.
/// </summary>
[RequireComponent(typeof(UILabel))]
[AddComponentMenu("NGUI/Examples/Typewriter Effect")]
public class TypewriterEffectEx : IgnoreTimeScale 
{
	public int charsPerSecond = 40;
    public GameObject eventListener;

    /// <summary>
    /// Characters that get four times the normal delay when they are the next to be shown.
    /// </summary>
    private string delayChars = ".\n!?，！？";

    UILabel mLabel;       
    string mText;         
    int mOffset = 0;
    int finalizingLength = 10;
	float mNextChar = 0f;
    bool finalized;

    /// <summary>
    /// The setter clamps negative values to 0.
    /// </summary>
    public int FinalizingLength
    {
        get{ return this.finalizingLength; }
        set{ this.finalizingLength = Mathf.Max (0, value); }
    }

    public string FinalText
    {
        get;
        set;
    }

    /// <summary>
    /// Ignored unless FinalText is longer than FinalizingLength and at least that many characters
    /// are already shown. With the default of 10 and a 30-character text, a call after 5 characters
    /// does nothing; a call after 12 shows the rest on the next due frame.
    /// </summary>
    public void Finalize()
    {
        if (string.IsNullOrEmpty(FinalText) || FinalText.Length <= FinalizingLength || mOffset < FinalizingLength)
        {
            return;
        }
        finalized = true;
    }

    void Update()
    {
        // FinalText must be set before the first Update, because it is wrapped into mText only
        // once, here.
        if (mLabel == null)
        {
            mLabel = GetComponent<UILabel>();
            mLabel.symbolStyle = UIFont.SymbolStyle.None;
            var localScale = (Vector2)mLabel.cachedTransform.localScale;
            mLabel.font.WrapText(FinalText, out mText, mLabel.lineWidth / localScale.x, mLabel.lineHeight / localScale.y, mLabel.maxLineCount, true, UIFont.SymbolStyle.None);
        }

        if (mOffset < mText.Length)
        {
            if(Time.realtimeSinceStartup >= mNextChar)
            {
                if (finalized)
                {
                    mOffset = mText.Length;
                    mLabel.text = mText;
                }
                else
                {
                    // Clamped so that the division below never divides by zero.
                    charsPerSecond = Mathf.Max(1, charsPerSecond);

                    // Calculate the delay until the next character
                    float delay = 1f / charsPerSecond;

                    // If the current character is a punctuation, extend the delay
                    char ch = mText[mOffset];
                    // At 40 characters per second the delay is 0.025 s, and 0.1 s for a character
                    // in delayChars.
                    if (delayChars.IndexOf(ch) != -1)
                    {
                        delay *= 4f;
                    }
                    
                    // Calculate the next update time
                    mNextChar = Time.realtimeSinceStartup + delay;

                    // Skip over color tags
                    if (mText.Substring(mOffset, 1) == "[")
                    {
                        //不要字体颜色的格式
                        if (mText.Substring(mOffset, 2) == "[-")
                        {
                            mOffset += 3;
                        }
                        else
                        {
                            // Any '[' other than "[-" skips 8 characters, the length of an NGUI
                            // "[RRGGBB]" color tag. "[-" skips the 3 characters of "[-]".
                            mOffset += 8;
                        }
                    }

                    if (mOffset < mText.Length)
                    {
                        // The pre-increment includes the character at mOffset, so after a tag the
                        // first visible character appears together with it.
                        string show = mText.Substring(0, ++mOffset);
                        mLabel.text = show;
                    }
                    else
                    {
                        mOffset = mText.Length;
                        mLabel.text = mText;
                    }
                }
            }
        }
        else
        {
            // Reached on the first due frame after the last character is shown.
            if (eventListener)
            {
                eventListener.SendMessage("OnTypewriterDone", SendMessageOptions.DontRequireReceiver);
            }
            // Remove this component as it's no longer needed
            Destroy(this);
        }
    }
}
