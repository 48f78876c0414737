/*
 * Keeps static lookup tables filled from Lua arrays: local data keyed by pet ID, and skill data
 * keyed by the pair of pet ID and skill ID. On duplicates the first entry is kept and an error is
 * logged. Lookups return null when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using Debuger;

public class PetDataManager
{
    private static Dictionary<int, PetLocalData> petLocalDataMap = new Dictionary<int, PetLocalData>();
    private static Dictionary<PetSkillKey, PetSkillData> petSkillDataMap = new Dictionary<PetSkillKey, PetSkillData>(new PetSkillKey.Comparer());

    /// <summary>
    /// GetPetSkillData reuses this one key to look up without allocating, so each lookup overwrites
    /// shared static fields.
    /// </summary>
    private static PetSkillKey key = new PetSkillKey();

    public class PetSkillKey
    {
        public class Comparer : IEqualityComparer<PetSkillKey>
        {
            public bool Equals(PetSkillKey x, PetSkillKey y)
            {
                return x.petID == y.petID && x.skillID == y.skillID;
            }

            public int GetHashCode(PetSkillKey obj)
            {
                // XOR makes (1,2) and (2,1) share a hash; Equals still tells them apart.
                return obj.petID.GetHashCode() ^ obj.skillID.GetHashCode();
            }
        }

        public int petID;
        public int skillID;
    }

    public static void InitPetLocalData(LuaTable lt)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            PetLocalData data = new PetLocalData();
            data.From(t);
            if (!petLocalDataMap.ContainsKey(data.petID))
            {
                petLocalDataMap[data.petID] = data;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated pet local data for pet [{0}]", data.petID);
            }
        }
    }

    public static void InitPetSkillData(LuaTable lt)
    {
        foreach (LuaTable t in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            PetSkillData data = new PetSkillData();
            data.From(t);
            // Each stored entry needs its own key object; storing the shared static key would let
            // later lookups change keys already in the map.
            PetSkillKey k = new PetSkillKey();
            k.petID = data.petID;
            k.skillID = data.skillID;
            if (!petSkillDataMap.ContainsKey(k))
            {
                petSkillDataMap[k] = data;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated pet skill data [{0}] for pet [{1}]", data.skillID, data.petID);
            }
        }
    }

    public static PetLocalData GetPetLocalData(int petID)
    {
        if (petLocalDataMap.ContainsKey(petID))
        {
            return petLocalDataMap[petID];
        }

        return null;
    }

    public static PetSkillData GetPetSkillData(int petID, int skillID)
    {
        key.petID = petID;
        key.skillID = skillID;
        if (petSkillDataMap.ContainsKey(key))
        {
            return petSkillDataMap[key];
        }

        return null;
    }
}
