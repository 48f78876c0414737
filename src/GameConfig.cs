/*
 * Holds the game's channel and language settings in static fields and fills them from the app info
 * text that ResourceManager.LoadAppInfos hands back, then calls onLoaded. Lua sets the single
 * LuaConfig flag through SetLuaConfig.
 */
using System;
using LuaInterface;
using SimpleJson;
using UnityEngine;

/// <summary>
/// The game's channel and language settings. Load reads StreamingAssets/app.dat, a JSON object
/// whose keys name the fields below; a missing file or key keeps the default.
/// </summary>
public class GameConfig
{
    public class GameVersionConfig
    {
    }

    public class LuaConfig
    {
        public bool enableGateSync;
    }

    public static string language = "en";
    public static string channel = string.Empty;
    public static string channelID = string.Empty;
    public static string ellatoChannelID = string.Empty;
    public static string hgodChannelID = string.Empty;
    public static GameVersionConfig gameVersion = new GameVersionConfig();

    private static LuaConfig _luaConfig = new LuaConfig();

    public static LuaConfig luaConfig
    {
        get { return _luaConfig; }
    }

    public static string deviceID
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    public static void SetLuaConfig(LuaTable config)
    {
        object value = config["enableGateSync"];
        // A missing key reads as null and leaves the flag false. Any other value goes through
        // Convert.ToBoolean.
        _luaConfig.enableGateSync = value != null && Convert.ToBoolean(value);
    }

    public static void Load(Action onLoaded)
    {
        // The fields change only inside this callback, so code that reads them should run from
        // onLoaded.
        ResourceManager.Instance.LoadAppInfos((text) =>
        {
            // Empty text, or JSON that is not an object, leaves info null. The defaults then stay
            // and onLoaded is still called.
            JsonObject info = string.IsNullOrEmpty(text) ? null : SimpleJson.SimpleJson.DeserializeObject(text) as JsonObject;
            if (info != null)
            {
                language = Read(info, "language", language);
                channel = Read(info, "channel", channel);
                channelID = Read(info, "channelID", channelID);
                ellatoChannelID = Read(info, "ellatoChannelID", ellatoChannelID);
                hgodChannelID = Read(info, "hgodChannelID", hgodChannelID);
            }
            if (onLoaded != null) onLoaded();
        });
    }

    private static string Read(JsonObject info, string key, string current)
    {
        object value;
        // A key present with a null value keeps the current value. A non-string value becomes its
        // ToString text.
        return info.TryGetValue(key, out value) && value != null ? value.ToString() : current;
    }
}
