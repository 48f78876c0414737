using System;
using System.Collections.Generic;
using System.Text;
using LuaInterface;
using SimpleJson;

/// <summary>
/// The game's analytics calls (account, levels, payments, items, events, pages), made from Lua.
/// The analytics SDK here (TalkingDataGA) sends nothing, so each call is logged and the open
/// levels, events and pages are tracked, so that an end reports how long it was open.
/// </summary>
public class DataTrackHelper
{
    private static string account;
    private static string accountProvider;
    private static int userLevel;
    private static Dictionary<string, float> openLevels = new Dictionary<string, float>();
    private static Dictionary<string, float> openEvents = new Dictionary<string, float>();
    private static Dictionary<string, float> openPages = new Dictionary<string, float>();

    #region Account

    public static void CreateAcount(string gameServer)
    {
        Track("CreateAccount", "server", gameServer);
    }

    public static void OnPlayerInit(string playerId)
    {
        account = playerId;
        Track("PlayerInit", "player", playerId);
    }

    public static void ProfileSignIn(string uniqueId)
    {
        ProfileSignIn(null, uniqueId);
    }

    public static void ProfileSignIn(string provider, string uniqueId)
    {
        account = uniqueId;
        accountProvider = provider;
        Track("SignIn", "account", uniqueId, "provider", provider);
    }

    public static void ProfileSignOff()
    {
        Track("SignOff", "account", account, "provider", accountProvider);
        account = null;
        accountProvider = null;
    }

    public static void SetUserLevel(int level)
    {
        userLevel = level;
        Track("UserLevel", "level", level.ToString());
    }

    #endregion

    #region Levels

    public static void StartLevel(string level)
    {
        openLevels[level ?? string.Empty] = UnityEngine.Time.realtimeSinceStartup;
        Track("StartLevel", "level", level);
    }

    public static void FinishLevel(string level)
    {
        Track("FinishLevel", "level", level, "duration", Close(openLevels, level));
    }

    public static void FailLevel(string level)
    {
        Track("FailLevel", "level", level, "duration", Close(openLevels, level));
    }

    #endregion

    #region Virtual currency and items

    public static void Pay(double cash, int coins, double bonus)
    {
        Track("Pay", "cash", cash.ToString(), "coins", coins.ToString(), "bonus", bonus.ToString());
    }

    public static void Pay(double cash, int coins, string paySource, int goodsQuantity, double virtualCurrencyAmount)
    {
        Track("Pay", "cash", cash.ToString(), "coins", coins.ToString(), "source", paySource,
            "quantity", goodsQuantity.ToString(), "virtualCurrency", virtualCurrencyAmount.ToString());
    }

    public static void Buy(string goodsName, int num, double coins)
    {
        Track("Buy", "goods", goodsName, "num", num.ToString(), "coins", coins.ToString());
    }

    public static void Use(string goodsName, int num, double coins)
    {
        Track("Use", "goods", goodsName, "num", num.ToString(), "coins", coins.ToString());
    }

    public static void Bonus(double virtualAmount, int coins)
    {
        Track("Bonus", "amount", virtualAmount.ToString(), "coins", coins.ToString());
    }

    public static void Bonus(string goodsName, int num, double coins, int driver)
    {
        Track("Bonus", "goods", goodsName, "num", num.ToString(), "coins", coins.ToString(), "driver", driver.ToString());
    }

    #endregion

    #region Events

    public static void Event(string eventId)
    {
        Track("Event", "id", eventId);
    }

    public static void Event(string eventId, Dictionary<string, string> attributes)
    {
        Track("Event", "id", eventId, "attributes", Format(attributes));
    }

    public static void Event(string eventId, string param)
    {
        Track("Event", "id", eventId, "param", param);
    }

    public static void EventWithArgs(string eventId, LuaTable attributes)
    {
        Event(eventId, ToDictionary(attributes));
    }

    public static void EventBegin(string eventId)
    {
        EventBegin(eventId, null);
    }

    public static void EventBegin(string eventId, string uniqueId)
    {
        openEvents[EventKey(eventId, uniqueId)] = UnityEngine.Time.realtimeSinceStartup;
        Track("EventBegin", "id", eventId, "key", uniqueId);
    }

    public static void EventEnd(string eventId)
    {
        EventEnd(eventId, null);
    }

    public static void EventEnd(string eventId, string uniqueId)
    {
        Track("EventEnd", "id", eventId, "key", uniqueId, "duration", Close(openEvents, EventKey(eventId, uniqueId)));
    }

    public static void EventBeginWithPrimarykeyAndAttributes(string eventId, string primarykeyId, Dictionary<string, string> attributes)
    {
        openEvents[EventKey(eventId, primarykeyId)] = UnityEngine.Time.realtimeSinceStartup;
        Track("EventBegin", "id", eventId, "key", primarykeyId, "attributes", Format(attributes));
    }

    public static void EventBeginWithKeyAndArgs(string eventId, string primarykeyId, LuaTable attributes)
    {
        EventBeginWithPrimarykeyAndAttributes(eventId, primarykeyId, ToDictionary(attributes));
    }

    public static void EventEndWithPrimarykey(string eventId, string primarykeyId)
    {
        EventEnd(eventId, primarykeyId);
    }

    public static void EventEndWithKey(string eventId, string primarykeyId)
    {
        EventEnd(eventId, primarykeyId);
    }

    #endregion

    #region Pages

    public static void PageBegin(string pageId)
    {
        openPages[pageId ?? string.Empty] = UnityEngine.Time.realtimeSinceStartup;
        Track("PageBegin", "page", pageId);
    }

    public static void PageEnd(string pageId)
    {
        Track("PageEnd", "page", pageId, "duration", Close(openPages, pageId));
    }

    #endregion

    #region Helpers

    private static string EventKey(string eventId, string key)
    {
        return string.IsNullOrEmpty(key) ? eventId : eventId + "\n" + key;
    }

    /// <summary>
    /// Seconds since the entry was opened, as text; empty when it was never opened.
    /// </summary>
    private static string Close(Dictionary<string, float> open, string key)
    {
        float start;
        key = key ?? string.Empty;
        if (!open.TryGetValue(key, out start))
        {
            return string.Empty;
        }

        open.Remove(key);
        return (UnityEngine.Time.realtimeSinceStartup - start).ToString("0.###");
    }

    /// <summary>
    /// A Lua table of attributes as strings, through its JSON form.
    /// </summary>
    private static Dictionary<string, string> ToDictionary(LuaTable table)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        if (table == null)
        {
            return dict;
        }

        JsonObject jo = SimpleJson.SimpleJson.DeserializeObject(CommonExtern.ToJson(table)) as JsonObject;
        if (jo != null)
        {
            foreach (KeyValuePair<string, object> p in jo)
            {
                dict[p.Key] = p.Value != null ? Convert.ToString(p.Value) : string.Empty;
            }
        }
        return dict;
    }

    private static string Format(Dictionary<string, string> attributes)
    {
        if (attributes == null)
        {
            return string.Empty;
        }

        StringBuilder sb = new StringBuilder("{");
        foreach (KeyValuePair<string, string> p in attributes)
        {
            if (sb.Length > 1)
            {
                sb.Append(", ");
            }
            sb.Append(p.Key).Append('=').Append(p.Value);
        }
        return sb.Append('}').ToString();
    }

    /// <summary>
    /// Logs one call as name followed by its non-empty key=value pairs, with the account and
    /// level it was made under.
    /// </summary>
    private static void Track(string name, params string[] pairs)
    {
        StringBuilder sb = new StringBuilder("[DataTrack] ").Append(name);
        for (int i = 0; i + 1 < pairs.Length; i += 2)
        {
            if (!string.IsNullOrEmpty(pairs[i + 1]))
            {
                sb.Append(' ').Append(pairs[i]).Append('=').Append(pairs[i + 1]);
            }
        }
        if (!string.IsNullOrEmpty(account))
        {
            sb.Append(" (account=").Append(account).Append(", level=").Append(userLevel).Append(')');
        }
        DebugEx.Log(sb.ToString());
    }

    #endregion
}
