/*
 * Sends NPC text lookups through the assignable getNPCText delegate. When no delegate is set, the
 * callback receives an empty string at once.
 */
using System;
using UnityEngine;

public class UIDataManager
{
    public delegate void GetTextDelegate(string textID, Action<string> callback);

    public static GetTextDelegate getNPCText;

    public static void GetNPCText(string textID, Action<string> callback)
    {
        if (getNPCText != null)
        {
            getNPCText(textID, callback);
        }
        else
        {
            callback(String.Empty);
        }
    }
    /// <summary>
    /// Passes the text on to the waiting callback.
    /// </summary>
    public static void OnNPCTextCallback(Action<string> callback,string text)
    {
        callback(text);
    }
}
