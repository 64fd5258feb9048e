// Stand-in of the Unity engine (UnityEngine.GUI, GUILayout, GUIStyle, GUIContent, GUISkin, TextAnchor, TextEditor): immediate-mode GUI that draws nothing and is never clicked.
using System;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class GUIContent
    {
        public string text;

        public GUIContent() : this(string.Empty) { }

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public RectOffset padding = new RectOffset();
        public RectOffset margin = new RectOffset();
        public Vector2 contentOffset;
        public bool wordWrap;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
            contentOffset = other.contentOffset;
            wordWrap = other.wordWrap;
        }

        public static GUIStyle none { get { return new GUIStyle(); } }

        /// <summary>A fixed 8x16 pixels a character, plus the padding.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int length = content == null || content.text == null ? 0 : content.text.Length;
            return new Vector2(length * 8 + padding.left + padding.right, 16 + padding.top + padding.bottom);
        }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle window = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        static GUISkin s_Skin;
        static string s_Focused = string.Empty;

        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static bool enabled = true;
        public static int depth;

        public static GUISkin skin
        {
            get
            {
                if (s_Skin == null) s_Skin = new GUISkin();
                return s_Skin;
            }
        }

        /// <summary>
        /// Never reports a click, so code behind a button never runs here, unlike Unity, which
        /// returns true in the frame the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static void BeginGroup(Rect position, GUIStyle style) { }
        public static void EndGroup() { }
        public static void DrawTexture(Rect position, Texture image) { }

        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { s_Focused = name ?? string.Empty; }

        /// <summary>
        /// Returns the last name passed to FocusControl, though SetNextControlName names no control
        /// in this stub; Unity gives the name of the control that actually holds keyboard focus.
        /// </summary>
        public static string GetNameOfFocusedControl() { return s_Focused; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return false; }
        /// <summary>
        /// Gives the value back unchanged, where Unity flips it when the toggle is clicked; the
        /// slider and text field below likewise return what they were given.
        /// </summary>
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
    }

    /// <summary>Used for the clipboard: Copy puts the selected text (after SelectAll, all of content) on a clipboard kept in memory, Paste replaces the content with it.</summary>
    public class TextEditor
    {
        static string s_Clipboard = string.Empty;

        public GUIContent content = new GUIContent();
        bool m_AllSelected;

        public void SelectAll() { m_AllSelected = true; }

        public void Copy()
        {
            if (m_AllSelected) s_Clipboard = content.text ?? string.Empty;
        }

        public void Paste()
        {
            content.text = s_Clipboard;
        }
    }
}
