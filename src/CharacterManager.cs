/*
 * Keeps a static registry of battle characters keyed by GameObject name, along with typed lists of
 * fightable characters, players and monsters built from each object's Character component.
 * AddCharacter and RemoveCharacter keep the dictionary and lists in step. A counter of AI locks
 * changes every registered character's AI only when it crosses zero, and AddCharacter locks
 * newcomers' AI while the count is above zero. The local player's ID comes from a Lua-provided
 * function. Clear resets the collections and the lock count.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class CharacterManager
{

    /// <summary>
    /// all characters in the battle, keyed by name
    /// </summary>
    public static Dictionary<string, GameObject> characters = new Dictionary<string, GameObject>();
    /// <summary>
    /// wraps of all players in the battle
    /// </summary>
    public static List<Player> players = new List<Player>();
    /// <summary>
    /// wraps of all monsters in the battle
    /// </summary>
    public static List<Monster> monsters = new List<Monster>();
    /// <summary>
    /// wraps of all fightable characters in the battle
    /// </summary>
    public static List<FightableCharacter> fightableCharacters = new List<FightableCharacter>();

    /// <summary>
    /// singleton holding of self-player
    /// </summary>
    public static Player selfPlayer { get; set; }

    /// <summary>
    /// store append fx for characters
    /// </summary>
    public static List<string> preloadFXCharacters = new List<string>();
    /// <summary>
    /// Holds distinct, non-empty names added through AddPreloadFX.
    /// </summary>
    public static List<string> preloadFXs = new List<string>();

    #region characters logic

    /// <summary>
    /// Null or unnamed objects are ignored. On a name clash with autoRename set, the object is
    /// renamed and checked again. A clash that remains is logged as a duplicate. An object without
    /// a Character component stays in the dictionary but joins no list and triggers no broadcast.
    /// </summary>
    public static void AddCharacter(GameObject character, bool autoRename = false)
    {
        if(character != null && !string.IsNullOrEmpty(character.name))
        {
            if(characters.ContainsKey(character.name) && autoRename)
            {
                character.name = CharacterSyncAgent.MakeUniqueName(character);
            }
        
            if (!characters.ContainsKey(character.name))
            {
                characters[character.name] = character;
                Character comp = character.GetComponent<Character>();
                if (comp == null)
                {
                    return;
                }

                if(IsLockingCharacters())
                {
                    comp.LockCharacterAI(true);
                }

                // One component can join several lists. For example, a Player that is also a
                // FightableCharacter lands in both fightableCharacters and players.
                AddImpl<FightableCharacter>(fightableCharacters, comp);
                AddImpl<Player>(players, comp);
                AddImpl<Monster>(monsters, comp);

                Messenger.Broadcast<string>("OnCharacterAdded", character.name);
            }
            else
            {
                DebugEx.LogErrorFormatted("Trying to add duplicated character [{0}]", character.name);
            }
        }
    }

    /// <summary>
    /// Returns the first player with the ID, or null if there is none.
    /// </summary>
    public static Player GetPlayer(int playerID)
    {
        for(int i=0; i<players.Count; ++i)
        {
            if(players[i].playerID == playerID)
            {
                return players[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Looks the object up by its current name. Each list drops only its first entry whose
    /// gameObject is this object.
    /// </summary>
    public static void RemoveCharacter(GameObject character)
    {
        if (character == null)
        {
            return;
        }
        string key = character.name;
        if (characters.ContainsKey(key))
        {
            characters.Remove(key);

            RemoveImpl<FightableCharacter>(fightableCharacters, character);
            RemoveImpl<Player>(players, character);
            RemoveImpl<Monster>(monsters, character);
        }
    }

    private static void AddImpl<T>(List<T> list, Character element) where T: FightableCharacter
    {
        // The cast goes through object so that a generic "as T" conversion compiles. Components
        // that are not a T are skipped.
        T fc = (object)element as T;
        if (fc != null)
        {
            list.Add(fc);
        }
    }

    private static void RemoveImpl<T>(List<T> list, GameObject element) where T: FightableCharacter
    {
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].gameObject == element)
            {
                list.RemoveAt(i);
                break;
            }
        }
    }

    public static GameObject GetCharacter(string name)
    {
        if (!string.IsNullOrEmpty(name) && characters.ContainsKey(name))
        {
            return characters[name];
        }
        return null;
    }

    /// <summary>
    /// Resetting lockingTimes drops any outstanding AI locks. The components already locked are not
    /// unlocked here, and selfPlayer is left unchanged.
    /// </summary>
    public static void Clear()
    {
        lockingTimes = 0;
        characters.Clear();
        players.Clear();
        monsters.Clear();
        fightableCharacters.Clear();
        preloadFXCharacters.Clear();
        preloadFXs.Clear();
    }

    public static void AddPreloadFX(string fx)
    {
        if (!string.IsNullOrEmpty(fx) && !preloadFXs.Contains(fx))
        {
            preloadFXs.Add(fx);
        }
    }

    /// <summary>
    /// Counts nested AI-lock requests. AI counts as locked while this is above zero.
    /// </summary>
    static int lockingTimes = 0;
    public static bool IsLockingCharacters()
    {
        return lockingTimes > 0;
    }

    public static void LockCharacter(string name, bool value)
    {
        GameObject character = GetCharacter(name);
        LockCharacter(character, value);
    }

    public static void LockCharacter(GameObject character, bool value)
    {
        if (character != null)
        {
            Character comp = character.GetComponent<Character>();
            if (comp != null)
            {
                comp.LockCharacter(value);
            }
        }
    }

    public static void LockCharacterAI(GameObject character, bool value)
    {
        if (character != null)
        {
            Character comp = character.GetComponent<Character>();
            if (comp != null)
            {
                comp.LockCharacterAI(value);
            }
        }
    }

    /// <summary>
    /// Characters are touched only when the count crosses zero. For example, true, true moves it
    /// 0→1 (lock all), then 1→2 (no change). False, false then moves it 2→1 (no change) and 1→0
    /// (unlock all).
    /// </summary>
    public static void LockAllCharactersAI(bool value)
    {
        bool old = lockingTimes > 0;
        if(value)
        {
            IncreaseLockingTimes();
        }
        else
        {
            DecreaseLockingTimes();
        }
        bool now = lockingTimes > 0;
        if (old != now)
        {
            foreach (KeyValuePair<string, GameObject> kv in characters)
            {
                LockCharacterAI(kv.Value, now);
            }
        }
    }

    static void IncreaseLockingTimes()
    {
        lockingTimes++;
    }

    /// <summary>
    /// A decrement at zero is logged and the count stays at 0.
    /// </summary>
    static void DecreaseLockingTimes()
    {
        if (lockingTimes > 0)
        {
            lockingTimes--;
        }
        else
        {
            DebugEx.LogFormatted("Mismatched call of DecreaseLockingTimes");
        }
       
    }

    #endregion

    #region selfInfo

    /// <summary>
    /// Returns 0 when the Lua helper is not set. In that case IsSelfPlayer(int) is true for ID 0.
    /// </summary>
    public static int GetSelfPlayerID()
    {
        int selfPlayerID = 0;
        if(LuaFunctionHelper.GetSelfPlayerID != null)
        {
            selfPlayerID = System.Convert.ToInt32(LuaFunctionHelper.GetSelfPlayerID.Invoke());
        }
        return selfPlayerID;
    }

    public static bool IsSelfPlayer(Player player)
    {
        return player != null && player.playerID == GetSelfPlayerID();
    }

    public static bool IsSelfPlayer(int playerID)
    {
        return playerID == GetSelfPlayerID();
    }

    /// <summary>
    /// A linear search that returns null when no character has the ID.
    /// </summary>
    public static FightableCharacter GetCharacterByNetworkID(int id)
    {
        for (int i = 0; i < fightableCharacters.Count; ++i)
        {
            FightableCharacter fc = fightableCharacters[i];
            if (fc.networkID == id)
            {
                return fc;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns 0 for a null object or one without a Character component.
    /// </summary>
    public static int GetCharacterNetworkID(GameObject character)
    {
        if (character != null)
        {
            Character comp = character.GetComponent<Character>();
            if (comp != null)
            {
                return comp.networkID;
            }
        }
        return 0;
    }

    public static void DumpNetIDs()
    {
        string content = "===============NetIds===============\n";
        for (int i = 0; i < fightableCharacters.Count; ++i)
        {
            FightableCharacter fc = fightableCharacters[i];
            content += string.Format("{0} = {1}\n", fc.name, fc.networkID);
        }
        DebugEx.Log(content);
    }

    #endregion
}
