/*
 * Maps guide board IDs to display text. The map is loaded from each record in a Lua table's array
 * part and read back by ID.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class GuideBoardDataManager
{
    private static Dictionary<string, string> textMap = new Dictionary<string, string>();

    public static void Init(LuaTable lt)
    {
        foreach (LuaTable ltData in lt.GetArrayEnumerator<LuaTable>())
        {
            string guidBoardID = ltData.GetString("guideBoardID");
            // A repeated ID keeps its first text and logs an error.
            if(!textMap.ContainsKey(guidBoardID))
            {
                string text = ltData.GetString("text");
                textMap[guidBoardID] = text;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated guide board data for [{0}]", guidBoardID);
            }
        }
    }

    public static string GetGuideBoardText(string id)
    {
        if (textMap.ContainsKey(id))
        {
            return textMap[id];
        }
        // A missing ID returns an empty string rather than null.
        return string.Empty;
    }
}
