// Stand-in for NGUI's Localization (Tasharen): loads the text handed in through loadFunction,
// NGUI's CSV ("KEY,English,...") or "key = value" lines, and looks keys up in the chosen language.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    public delegate byte[] LoadFunction(string path);

    /// <summary>Supplies the localization bytes by name; without it Resources is asked for a TextAsset.</summary>
    public static LoadFunction loadFunction;

    /// <summary>False until data is loaded; clearing it makes the next language change or lookup load again.</summary>
    public static bool localizationHasBeenSet = false;

    static string[] mLanguages = null;
    static Dictionary<string, string> mOldDictionary = new Dictionary<string, string>();
    static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
    static int mLanguageIndex = -1;
    static string mLanguage;

    public static string language
    {
        get
        {
            if (string.IsNullOrEmpty(mLanguage))
            {
                mLanguage = PlayerPrefs.GetString("Language", "English");
                LoadAndSelect(mLanguage);
            }
            return mLanguage;
        }
        set
        {
            if (mLanguage != value)
            {
                mLanguage = value;
                LoadAndSelect(value);
            }
        }
    }

    static bool LoadAndSelect(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            if ((!localizationHasBeenSet || mDictionary.Count == 0) && !LoadDictionary(value)) return false;
            if (SelectLanguage(value)) return true;
            // A CSV without this language column reads the first language (NGUI would drop the data).
            if (mDictionary.Count > 0)
            {
                mLanguageIndex = 0;
                return true;
            }
        }
        if (mOldDictionary.Count > 0) return true;
        mOldDictionary.Clear();
        mDictionary.Clear();
        return false;
    }

    static byte[] LoadBytes(string name)
    {
        if (loadFunction != null) return loadFunction(name);
        TextAsset asset = Resources.Load(name, typeof(TextAsset)) as TextAsset;
        return asset != null ? asset.bytes : null;
    }

    /// <summary>
    /// Loads "Localization" as CSV; when it is not CSV, loads the language's own file as
    /// "key = value" lines.
    /// </summary>
    static bool LoadDictionary(string value)
    {
        byte[] bytes = null;
        if (!localizationHasBeenSet)
        {
            bytes = LoadBytes("Localization");
            localizationHasBeenSet = true;
        }
        if (LoadCSV(bytes)) return true;
        if (string.IsNullOrEmpty(value)) value = mLanguage;
        if (string.IsNullOrEmpty(value)) return false;
        bytes = LoadBytes(value);
        if (bytes != null)
        {
            Set(value, ReadDictionary(Decode(bytes)));
            return true;
        }
        return false;
    }

    static bool SelectLanguage(string language)
    {
        mLanguageIndex = -1;
        if (mDictionary.Count == 0) return false;
        for (int i = 0; mLanguages != null && i < mLanguages.Length; ++i)
        {
            if (mLanguages[i] == language)
            {
                mOldDictionary.Clear();
                mLanguageIndex = i;
                mLanguage = language;
                PlayerPrefs.SetString("Language", mLanguage);
                return true;
            }
        }
        return false;
    }

    static void Set(string languageName, Dictionary<string, string> dictionary)
    {
        mLanguage = languageName;
        PlayerPrefs.SetString("Language", mLanguage);
        mOldDictionary = dictionary;
        localizationHasBeenSet = true;
        mLanguageIndex = -1;
        mLanguages = new string[] { languageName };
        mDictionary.Clear();
    }

    static string Decode(byte[] bytes)
    {
        string text = Encoding.UTF8.GetString(bytes);
        return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
    }

    /// <summary>"key = value" lines; "//" lines are comments and "\n" in a value is a line break.</summary>
    static Dictionary<string, string> ReadDictionary(string text)
    {
        var dict = new Dictionary<string, string>();
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.TrimEnd('\r', ' ', '\t');
            if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal)) continue;
            string[] split = line.Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length == 2) dict[split[0].Trim()] = split[1].Trim().Replace("\\n", "\n");
        }
        return dict;
    }

    /// <summary>
    /// NGUI's CSV: a "KEY,Language1,Language2..." header, then one key a row; fields may be
    /// quoted (with "" for a quote, and commas or line breaks inside).
    /// </summary>
    static bool LoadCSV(byte[] bytes)
    {
        if (bytes == null) return false;
        string text = Decode(bytes);
        int pos = 0;
        List<string> header = ReadCSV(text, ref pos);
        if (header == null || header.Count < 2 || !string.Equals(header[0].Trim(), "KEY", StringComparison.OrdinalIgnoreCase)) return false;

        mDictionary.Clear();
        mOldDictionary.Clear();
        mLanguages = header.GetRange(1, header.Count - 1).ToArray();
        mLanguageIndex = -1;
        if (string.IsNullOrEmpty(mLanguage)) mLanguage = PlayerPrefs.GetString("Language", mLanguages[0]);
        for (int i = 0; i < mLanguages.Length; ++i)
        {
            if (mLanguages[i] == mLanguage) mLanguageIndex = i;
        }

        for (List<string> row = ReadCSV(text, ref pos); row != null; row = ReadCSV(text, ref pos))
        {
            if (row.Count < 2 || string.IsNullOrEmpty(row[0])) continue;
            string[] values = new string[mLanguages.Length];
            for (int i = 0; i < values.Length; ++i) values[i] = i + 1 < row.Count ? row[i + 1] : "";
            mDictionary[row[0]] = values;
        }
        return true;
    }

    /// <summary>The next non-empty CSV row from pos, or null at the end.</summary>
    static List<string> ReadCSV(string text, ref int pos)
    {
        while (pos < text.Length)
        {
            var fields = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            bool any = false;
            while (pos < text.Length)
            {
                char c = text[pos++];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (pos < text.Length && text[pos] == '"') { sb.Append('"'); ++pos; }
                        else quoted = false;
                    }
                    else sb.Append(c);
                    continue;
                }
                if (c == '"' && sb.Length == 0) { quoted = true; any = true; }
                else if (c == ',') { fields.Add(sb.ToString()); sb.Length = 0; any = true; }
                else if (c == '\n') break;
                else if (c != '\r') { sb.Append(c); any = true; }
            }
            if (!any) continue;
            fields.Add(sb.ToString());
            for (int i = 0; i < fields.Count; ++i) fields[i] = fields[i].Replace("\\n", "\n");
            return fields;
        }
        return null;
    }

    /// <summary>
    /// The text for the key in the current language (the first language's text when that one is
    /// empty or the language is not in the data); the key itself when it is missing.
    /// </summary>
    public static string Get(string key)
    {
        if (string.IsNullOrEmpty(key)) return null;
        if (!localizationHasBeenSet) LoadDictionary(mLanguage ?? PlayerPrefs.GetString("Language", "English"));

        if (mLanguages == null)
        {
            Debug.LogError("No localization data present");
            return key;
        }

        string lang = language;
        if (mLanguageIndex == -1)
        {
            for (int i = 0; i < mLanguages.Length; ++i)
            {
                if (mLanguages[i] == lang)
                {
                    mLanguageIndex = i;
                    break;
                }
            }
        }
        if (mLanguageIndex == -1) mLanguageIndex = 0;

        string[] vals;
        if (mDictionary.TryGetValue(key, out vals))
        {
            if (mLanguageIndex < vals.Length)
            {
                string s = vals[mLanguageIndex];
                return string.IsNullOrEmpty(s) ? vals[0] : s;
            }
            return vals[0];
        }
        string val;
        if (mOldDictionary.TryGetValue(key, out val)) return val;
        return key;
    }

    public static bool Exists(string key)
    {
        if (!localizationHasBeenSet) language = PlayerPrefs.GetString("Language", "English");
        return mDictionary.ContainsKey(key) || mOldDictionary.ContainsKey(key);
    }
}
