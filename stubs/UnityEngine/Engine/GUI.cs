// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIContent, GUISkin, GUIStyle, GUIStyleState, TextAnchor): nothing is drawn or clicked.
using System;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public partial class GUIContent
    {
        public string text;

        public GUIContent()
        {
            text = string.Empty;
        }

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public partial class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public partial class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
        public int fontSize;
        public bool wordWrap;

        // Estimated from the text: characters about half the font size wide, lines 1.2 times its height.
        public float CalcHeight(GUIContent content, float width)
        {
            float size = fontSize > 0 ? fontSize : 13f;
            float lineHeight = Mathf.Ceil(size * 1.2f);
            string text = content != null && content.text != null ? content.text : string.Empty;
            int lines = 0;
            foreach (string line in text.Split('\n'))
            {
                if (wordWrap && width > 0f)
                {
                    lines += Math.Max(1, (int)Math.Ceiling(line.Length * size * 0.5f / width));
                }
                else
                {
                    lines += 1;
                }
            }
            return lines * lineHeight;
        }
    }

    public partial class GUISkin : ScriptableObject
    {
    }

    public static partial class GUI
    {
        public static GUISkin skin;

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
        }

        // Nobody clicks.
        public static bool Button(Rect position, string text)
        {
            return false;
        }

        /// <summary>
        /// Returns the value unchanged, whereas Unity returns it flipped on the frame the toggle is
        /// clicked.
        /// </summary>
        public static bool Toggle(Rect position, bool value, string text)
        {
            return value;
        }

        /// <summary>
        /// Returns the text as given, whereas Unity returns it with the user's typed edits.
        /// </summary>
        public static string TextField(Rect position, string text)
        {
            return text;
        }

        // Nobody scrolls.
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }
    }
}
