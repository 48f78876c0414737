/*
 * Serves two lookups about character states. Awake parses the JSON TextAsset into named state
 * groups on the instance, which it stores in Instance and keeps across scene loads. Static maps
 * translate state names to indices and back. LoadStatesSetConfig fills them from a config file,
 * and AddStateIndexMap adds names at run time.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStatesManager : MonoBehaviour
{

    public static CharacterStatesManager Instance = null;
    public TextAsset stateGroupJsonData;

    public static Dictionary<int, string> index2StateNameMap = new Dictionary<int, string>();
    public static Dictionary<string, int> stateName2IndexMap = new Dictionary<string, int>();

    public Dictionary<string, List<string>> stateGroups = new Dictionary<string, List<string>>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Instance = this;
        StateGroups stateGroups = LitJson.JsonMapper.ToObject<StateGroups>(stateGroupJsonData.text);
        foreach (StateGroupItem stateGroupItem in stateGroups.stateGroupItems)
        {
            List<string> strs = new List<string>();
            foreach (StateItem stateItem in stateGroupItem.stateItems)
            {
                strs.Add(stateItem.stateName);

            }
            this.stateGroups[stateGroupItem.stateGroupName] = strs;
        }
    }

    /// <summary>
    /// Reads the groups of Instance rather than this object. An unknown group gives false.
    /// </summary>
    public bool IsStateInStateGroup(string stateName, string stateGroupName)
    {
        if(Instance.stateGroups.ContainsKey(stateGroupName))
        {
            List<string> stateNames = Instance.stateGroups[stateGroupName];
            foreach(string name in stateNames)
            {
                if(name == stateName)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Runs on the config loader's callback. A name that is already mapped keeps its index. The
    /// loaded callback is invoked through SafeCall after all states are read.
    /// </summary>
    public static void LoadStatesSetConfig(string configName, System.Action loaded)
    {
        ConfigLoader.Instance.LoadJsonFile(configName, jsobj =>
        {
            SimpleJson.JsonArray states = jsobj["states"] as SimpleJson.JsonArray;
            for (int i = 0; i < states.Count; ++i)
            {
                SimpleJson.JsonObject state = states[i] as SimpleJson.JsonObject;
                string stateName = state["stateName"].ToString();
                int stateIndex = System.Convert.ToInt32(state["stateIndex"]);
                if (!stateName2IndexMap.ContainsKey(stateName))
                {
                    stateName2IndexMap[stateName] = stateIndex;
                    index2StateNameMap[stateIndex] = stateName;
                }
            }
            CommonExtern.SafeCall(loaded);
        });
    }

    public static void AddStateIndexMap(string stateName)
    {
        if (!stateName2IndexMap.ContainsKey(stateName))
        {
            // The new index starts at the current count plus 1. For example, with 5 names loaded the next
            // one gets 6, moving upward past any index already taken, such as one loaded from the config.
            int index = stateName2IndexMap.Count + 1;
            while (index2StateNameMap.ContainsKey(index))
            {
                ++index;
            }
            stateName2IndexMap[stateName] = index;
            index2StateNameMap[index] = stateName;
        }
    }

    /// <summary>
    /// Returns -1 for an unmapped name.
    /// </summary>
    public static int GetStateIndexByName(string stateName)
    {
        if (stateName2IndexMap.ContainsKey(stateName))
        {
            return stateName2IndexMap[stateName];
        }

        return -1;
    }

    /// <summary>
    /// Returns an empty string for an unmapped index.
    /// </summary>
    public static string GetStateNameByIndex(int index)
    {
        if (index2StateNameMap.ContainsKey(index))
        {
            return index2StateNameMap[index];
        }
        return string.Empty;
    }
}
