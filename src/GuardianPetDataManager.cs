/*
 * A static lookup of guardian pet local data by pet ID. InitPetLocalData fills it from the array
 * part of a Lua table, and GetPetLocalData queries it.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class GuardianPetDataManager
{
    private static Dictionary<int, GuardianPetLocalData> petLocalDataMap = new Dictionary<int, GuardianPetLocalData>();

    public static void InitPetLocalData(LuaTable lt)
    {
        foreach (LuaTable ltData in lt.GetArrayEnumerator<LuaTable>())
        {
            GuardianPetLocalData localData = new GuardianPetLocalData();
            localData.From(ltData);
            // The first record for an ID wins; later duplicates are logged and dropped. Calling
            // Init again keeps the entries already loaded.
            if(!petLocalDataMap.ContainsKey(localData.petID))
            {
                petLocalDataMap[localData.petID] = localData;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated guardian pet local data for guardian pet [{0}]", localData.petID);
            }
        }
    }

    public static GuardianPetLocalData GetPetLocalData(int petID)
    {
        if (petLocalDataMap.ContainsKey(petID))
        {
            return petLocalDataMap[petID];
        }
        // An unknown ID returns null, so callers must check the result.
        return null;
    }
}
