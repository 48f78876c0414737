/*
 * Turns each analytics call from Lua into one debug log line. Every public method passes its own
 * name and its arguments, unchanged and in order, to Track. Track formats each argument with Text,
 * joins them as "[DataTrack] name(a, b)" and hands the line to DebugEx.Log. No state is kept
 * between calls, so they may come in any order. DebugEx.Log writes only when logging is enabled at
 * LogLevel.Normal, so these lines vanish at the Warning or Error level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using LuaInterface;

/// <summary>
/// The game's analytics calls (account, levels, payments, items, events, pages), made from Lua.
/// The analytics SDK behind them is not here, so each call logs one line of what it was given.
/// </summary>
public class DataTrackHelper
{
    #region Account

    public static void CreateAcount(string gameServer)
    {
        Track("CreateAcount", gameServer);
    }

    public static void OnPlayerInit(string playerId)
    {
        Track("OnPlayerInit", playerId);
    }

    public static void ProfileSignIn(string uniqueId)
    {
        Track("ProfileSignIn", uniqueId);
    }

    /// <summary>
    /// Both overloads log the same name, so only the argument count tells them apart:
    /// ProfileSignIn("u1") logs "ProfileSignIn(u1)", while ProfileSignIn("p", "u1") logs
    /// "ProfileSignIn(p, u1)".
    /// </summary>
    public static void ProfileSignIn(string provider, string uniqueId)
    {
        Track("ProfileSignIn", provider, uniqueId);
    }

    public static void ProfileSignOff()
    {
        // With no arguments, Track's loop never runs, so the line is "[DataTrack]
        // ProfileSignOff()".
        Track("ProfileSignOff");
    }

    public static void SetUserLevel(int level)
    {
        Track("SetUserLevel", level);
    }

    #endregion

    #region Levels

    public static void StartLevel(string level)
    {
        Track("StartLevel", level);
    }

    public static void FinishLevel(string level)
    {
        Track("FinishLevel", level);
    }

    public static void FailLevel(string level)
    {
        Track("FailLevel", level);
    }

    #endregion

    #region Virtual currency and items

    public static void Pay(double cash, int coins, double bonus)
    {
        Track("Pay", cash, coins, bonus);
    }

    /// <summary>
    /// Both Pay overloads log under "Pay". For example, Pay(9.99, 100, 0.5) logs "[DataTrack]
    /// Pay(9.99, 100, 0.5)". This overload adds paySource and the two counts after coins.
    /// </summary>
    public static void Pay(double cash, int coins, string paySource, int goodsQuantity, double virtualCurrencyAmount)
    {
        Track("Pay", cash, coins, paySource, goodsQuantity, virtualCurrencyAmount);
    }

    public static void Buy(string goodsName, int num, double coins)
    {
        Track("Buy", goodsName, num, coins);
    }

    public static void Use(string goodsName, int num, double coins)
    {
        Track("Use", goodsName, num, coins);
    }

    public static void Bonus(double virtualAmount, int coins)
    {
        Track("Bonus", virtualAmount, coins);
    }

    public static void Bonus(string goodsName, int num, double coins, int driver)
    {
        Track("Bonus", goodsName, num, coins, driver);
    }

    #endregion

    #region Events

    public static void Event(string eventId)
    {
        Track("Event", eventId);
    }

    public static void Event(string eventId, Dictionary<string, string> attributes)
    {
        // The dictionary reaches Track as one argument, and Text prints it as {key=value, ...} in
        // the dictionary's enumeration order.
        Track("Event", eventId, attributes);
    }

    public static void Event(string eventId, string param)
    {
        Track("Event", eventId, param);
    }

    public static void EventWithArgs(string eventId, LuaTable attributes)
    {
        // The Lua table is printed through its ToJson, not as a dictionary.
        Track("EventWithArgs", eventId, attributes);
    }

    public static void EventBegin(string eventId)
    {
        Track("EventBegin", eventId);
    }

    public static void EventBegin(string eventId, string uniqueId)
    {
        Track("EventBegin", eventId, uniqueId);
    }

    public static void EventEnd(string eventId)
    {
        Track("EventEnd", eventId);
    }

    public static void EventEnd(string eventId, string uniqueId)
    {
        Track("EventEnd", eventId, uniqueId);
    }

    public static void EventBeginWithPrimarykeyAndAttributes(string eventId, string primarykeyId, Dictionary<string, string> attributes)
    {
        Track("EventBeginWithPrimarykeyAndAttributes", eventId, primarykeyId, attributes);
    }

    public static void EventBeginWithKeyAndArgs(string eventId, string primarykeyId, LuaTable attributes)
    {
        Track("EventBeginWithKeyAndArgs", eventId, primarykeyId, attributes);
    }

    public static void EventEndWithPrimarykey(string eventId, string primarykeyId)
    {
        Track("EventEndWithPrimarykey", eventId, primarykeyId);
    }

    public static void EventEndWithKey(string eventId, string primarykeyId)
    {
        Track("EventEndWithKey", eventId, primarykeyId);
    }

    #endregion

    #region Pages

    public static void PageBegin(string pageId)
    {
        Track("PageBegin", pageId);
    }

    public static void PageEnd(string pageId)
    {
        Track("PageEnd", pageId);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Logs one call as its name and arguments: "[DataTrack] name(a, b)". A Lua table shows as
    /// its JSON, a dictionary as {key=value, ...}, null as nil.
    /// </summary>
    private static void Track(string name, params object[] args)
    {
        // The builder starts as "[DataTrack] name(", and each argument's text is appended in order
        // before the closing parenthesis.
        StringBuilder sb = new StringBuilder("[DataTrack] ").Append(name).Append('(');
        for (int i = 0; i < args.Length; i++)
        {
            // A separator goes only between arguments, so one argument gives "name(a)" with no
            // trailing comma.
            if (i > 0)
            {
                sb.Append(", ");
            }
            sb.Append(Text(args[i]));
        }
        DebugEx.Log(sb.Append(')').ToString());
    }

    private static string Text(object arg)
    {
        // Lua tables are tested first. A null argument of any type fails both casts and falls
        // through to "nil".
        LuaTable table = arg as LuaTable;
        if (table != null)
        {
            return table.ToJson();
        }

        Dictionary<string, string> attributes = arg as Dictionary<string, string>;
        if (attributes != null)
        {
            StringBuilder sb = new StringBuilder("{");
            foreach (KeyValuePair<string, string> p in attributes)
            {
                // A length above 1 means a pair already follows the "{", so the first pair gets no
                // separator. An empty dictionary gives "{}", and a null value appends nothing,
                // giving "key=".
                if (sb.Length > 1)
                {
                    sb.Append(", ");
                }
                sb.Append(p.Key).Append('=').Append(p.Value);
            }
            return sb.Append('}').ToString();
        }
        // The invariant culture keeps "." as the decimal mark whatever the device's culture, so
        // 0.5 prints as "0.5". Ints such as 100 print as "100".
        return arg == null ? "nil" : Convert.ToString(arg, CultureInfo.InvariantCulture);
    }

    #endregion
}
