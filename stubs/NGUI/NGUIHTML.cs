// Stand-in for the NGUI HTML component NGUIHTML: holds the html text, estimates its laid-out size
// and calls onUpdated after each update; nothing draws.
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class NGUIHTML : MonoBehaviour
{
    public int fontSize = 20;
    public int lineSpacing = 0;

    /// <summary>Width at which lines wrap; 0 for no wrapping.</summary>
    public int maxLineWidth = 0;

    /// <summary>Called after the html has been laid out (UpdateHTML, or the next frame after html changes).</summary>
    public Action onUpdated;

    [SerializeField] string mHtml = "";
    bool mDirty;
    Vector2 mTextSize = Vector2.zero;

    public string html
    {
        get { return mHtml; }
        set
        {
            value = value ?? "";
            if (mHtml == value) return;
            mHtml = value;
            mDirty = true;
        }
    }

    protected void LateUpdate()
    {
        if (mDirty) UpdateHTML();
    }

    /// <summary>Lays the html out now and calls onUpdated.</summary>
    public void UpdateHTML()
    {
        mDirty = false;
        mTextSize = Measure(mHtml);
        if (onUpdated != null) onUpdated();
    }

    /// <summary>The laid-out text's width and height from the last update.</summary>
    public Vector2 GetTextSize()
    {
        return mTextSize;
    }

    static readonly Regex mBreaks = new Regex(@"<\s*(br|/p|/div)\s*/?\s*>", RegexOptions.IgnoreCase);
    static readonly Regex mTags = new Regex(@"<[^>]*>");

    /// <summary>
    /// Glyphs are half the font size wide for Latin letters and the full size for wide (CJK)
    /// ones; lines are the font size plus the spacing high.
    /// </summary>
    Vector2 Measure(string text)
    {
        if (string.IsNullOrEmpty(text)) return Vector2.zero;
        string plain = mBreaks.Replace(text, "\n");
        plain = mTags.Replace(plain, "");
        plain = plain.Replace("&nbsp;", " ").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&amp;", "&");
        plain = plain.Replace("\r", "").TrimEnd('\n');

        float lineHeight = fontSize + lineSpacing;
        float widest = 0f;
        float x = 0f;
        int lines = 1;
        foreach (char c in plain)
        {
            if (c == '\n')
            {
                x = 0f;
                ++lines;
                continue;
            }
            float gw = (c < 0x1100) ? fontSize * 0.5f : fontSize;
            if (maxLineWidth > 0 && x > 0f && x + gw > maxLineWidth)
            {
                x = 0f;
                ++lines;
            }
            x += gw;
            widest = Mathf.Max(widest, x);
        }
        return new Vector2(widest, lines * lineHeight);
    }
}
