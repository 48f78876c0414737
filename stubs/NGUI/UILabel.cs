// Stand-in for NGUI's UILabel (Tasharen): holds its text and font size, finds [url=...] links by
// an estimated glyph layout; nothing draws.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] int mSpacingY = 0;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = Mathf.Clamp(value, 0, 256); }
    }

    /// <summary>
    /// The link under a world position: the glyphs are laid out from the top-left corner, half the
    /// font size wide for Latin letters and the full size for wide (CJK) ones, wrapping at the
    /// widget's width. Null when no [url=...] covers that glyph.
    /// </summary>
    public string GetUrlAtPosition(Vector3 worldPos)
    {
        return GetUrlAtCharacterIndex(GetCharacterIndex(cachedTransform.InverseTransformPoint(worldPos)));
    }

    int GetCharacterIndex(Vector3 local)
    {
        if (string.IsNullOrEmpty(mText)) return -1;
        Vector2 offset = pivotOffset;
        float left = -offset.x * mWidth;
        float top = -offset.y * mHeight + mHeight;
        float lineHeight = mFontSize + mSpacingY;
        if (lineHeight <= 0f) return -1;

        float x = 0f;
        int line = 0;
        int i = 0;
        while (i < mText.Length)
        {
            int skip = NGUITextSymbol.Length(mText, i);
            if (skip > 0)
            {
                i += skip;
                continue;
            }
            char c = mText[i];
            if (c == '\n')
            {
                x = 0f;
                ++line;
                ++i;
                continue;
            }
            float gw = (c < 0x1100) ? mFontSize * 0.5f : mFontSize;
            if (x > 0f && x + gw > mWidth)
            {
                x = 0f;
                ++line;
            }
            float gx = left + x;
            float gy = top - line * lineHeight;
            if (local.x >= gx && local.x < gx + gw && local.y <= gy && local.y > gy - lineHeight) return i;
            x += gw;
            ++i;
        }
        return -1;
    }

    string GetUrlAtCharacterIndex(int characterIndex)
    {
        if (characterIndex < 0 || characterIndex >= mText.Length) return null;
        int linkStart = mText.LastIndexOf("[url=", characterIndex, System.StringComparison.Ordinal);
        if (linkStart == -1) return null;
        linkStart += 5;
        int linkEnd = mText.IndexOf("]", linkStart, System.StringComparison.Ordinal);
        if (linkEnd == -1) return null;
        int closed = mText.LastIndexOf("[/url]", characterIndex, System.StringComparison.Ordinal);
        if (closed > linkStart) return null;
        return mText.Substring(linkStart, linkEnd - linkStart);
    }
}

/// <summary>NGUI's inline BBCode symbols ([b], [-], [ff0000], [url=...] ...), which print nothing.</summary>
static class NGUITextSymbol
{
    static readonly HashSet<string> mTags = new HashSet<string>
    {
        "-", "b", "/b", "i", "/i", "u", "/u", "s", "/s", "sub", "/sub", "sup", "/sup", "c", "/c", "/url",
    };

    /// <summary>Length of the symbol starting at index, or 0 when none starts there.</summary>
    public static int Length(string text, int index)
    {
        if (text[index] != '[') return 0;
        int end = text.IndexOf(']', index + 1);
        if (end == -1) return 0;
        string tag = text.Substring(index + 1, end - index - 1);
        if (mTags.Contains(tag) || tag.StartsWith("url=", System.StringComparison.Ordinal) || IsColor(tag)) return end - index + 1;
        return 0;
    }

    static bool IsColor(string tag)
    {
        if (tag.Length != 6 && tag.Length != 8) return false;
        foreach (char c in tag)
        {
            if (!System.Uri.IsHexDigit(c)) return false;
        }
        return true;
    }
}
