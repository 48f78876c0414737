// Stand-in for the KTPlay SDK's data types (KTUser, KTPlayReward, KTAccountManagerCallbackParams, KTLeaderboardCallbackParams), read from the SDK's JSON callback strings.
using System.Collections;
using LitJson;

/// <summary>
/// A KTPlay user as a callback carries it.
/// </summary>
public class KTUser
{
    public string userId;
    public string nickname;

    public KTUser(Hashtable param)
    {
        userId = param["userId"] as string;
        nickname = param["nickname"] as string;
    }
}

/// <summary>
/// Rewards the KTPlay community hands out; the game only passes them on.
/// </summary>
public class KTPlayReward
{
}

/// <summary>
/// Turns a callback string into the Hashtable form KTError and KTUser read: objects become
/// Hashtables, arrays ArrayLists, and every number a double.
/// </summary>
internal static class KTCallbackJson
{
    public static Hashtable Parse(string json)
    {
        if (string.IsNullOrEmpty(json))
            return new Hashtable();
        try
        {
            return Convert(JsonMapper.ToObject(json)) as Hashtable ?? new Hashtable();
        }
        catch (JsonException)
        {
            UnityEngine.Debug.LogWarning("KTPlay: bad callback data: " + json);
            return new Hashtable();
        }
    }

    private static object Convert(JsonData data)
    {
        if (data == null)
            return null;
        if (data.IsObject)
        {
            var table = new Hashtable();
            foreach (string key in data.Keys)
                table[key] = Convert(data[key]);
            return table;
        }
        if (data.IsArray)
        {
            var list = new ArrayList();
            for (int i = 0; i < data.Count; i++)
                list.Add(Convert(data[i]));
            return list;
        }
        if (data.IsString)
            return (string)data;
        if (data.IsBoolean)
            return (bool)data;
        if (data.IsInt)
            return (double)(int)data;
        if (data.IsLong)
            return (double)(long)data;
        if (data.IsDouble)
            return (double)data;
        return null;
    }

    public static KTError Error(Hashtable param)
    {
        var error = param["error"] as Hashtable;
        return error != null ? new KTError(error) : null;
    }

    public static KTUser User(Hashtable param, string key)
    {
        var user = param[key] as Hashtable;
        return user != null ? new KTUser(user) : null;
    }

    public static bool Bool(Hashtable param, string key)
    {
        object value = param[key];
        if (value is bool)
            return (bool)value;
        if (value is double)
            return (double)value != 0;
        return false;
    }

    // The event names either by its enum name or by its number.
    public static T Event<T>(Hashtable param) where T : struct
    {
        object value = param["event"];
        T result;
        if (value is string && System.Enum.TryParse((string)value, out result))
            return result;
        if (value is double)
            return (T)System.Enum.ToObject(typeof(T), (int)(double)value);
        return default(T);
    }
}

/// <summary>
/// An account callback: {"event": name or number, "user": {...}, "isLogin": bool, "isSuccess": bool,
/// "error": {"error_code": n, "error_msg": s}}. The error and user land in the fields of the event's kind.
/// </summary>
public class KTAccountManagerCallbackParams
{
    public enum KTAccountManagerEvent
    {
        KTPlayAccountEventUserProfile,
        KTPlayAccountEventStatusChange,
        KTPlayAccountEventLoginViewLogin,
        KTPlayAccountEventLoginWhithGameUser,
        KTPlayAccountEventUpdateProfile,
    }

    public KTAccountManagerEvent accountManagerEventResult;
    public KTUser oneUser;
    public KTUser statusUser;
    public KTUser profileUser;
    public bool isLogin;
    public bool isSuccess;
    public KTError userProfileError;
    public KTError loginViewError;
    public KTError loginWhithGameUserError;
    public KTError accountEventUpdateProfileError;

    public KTAccountManagerCallbackParams(string param)
    {
        Hashtable table = KTCallbackJson.Parse(param);
        accountManagerEventResult = KTCallbackJson.Event<KTAccountManagerEvent>(table);
        KTUser user = KTCallbackJson.User(table, "user");
        KTError error = KTCallbackJson.Error(table);
        switch (accountManagerEventResult)
        {
            case KTAccountManagerEvent.KTPlayAccountEventUserProfile:
                oneUser = user;
                userProfileError = error;
                break;
            case KTAccountManagerEvent.KTPlayAccountEventStatusChange:
                statusUser = user;
                isLogin = KTCallbackJson.Bool(table, "isLogin");
                break;
            case KTAccountManagerEvent.KTPlayAccountEventLoginViewLogin:
                oneUser = user;
                loginViewError = error;
                break;
            case KTAccountManagerEvent.KTPlayAccountEventLoginWhithGameUser:
                oneUser = user;
                loginWhithGameUserError = error;
                break;
            case KTAccountManagerEvent.KTPlayAccountEventUpdateProfile:
                profileUser = user;
                isSuccess = KTCallbackJson.Bool(table, "isSuccess");
                accountEventUpdateProfileError = error;
                break;
        }
    }
}

/// <summary>
/// A leaderboard callback: {"event": name or number, "leaderboardId": s, "error": {...}}.
/// </summary>
public class KTLeaderboardCallbackParams
{
    public enum KTLeaderboardEvent
    {
        KTPlayLeaderboardEventReportScore,
    }

    public KTLeaderboardEvent leaderboardEventResult;
    public string leaderboardId;
    public KTError reportScoreLeaderboardError;

    public KTLeaderboardCallbackParams(string param)
    {
        Hashtable table = KTCallbackJson.Parse(param);
        leaderboardEventResult = KTCallbackJson.Event<KTLeaderboardEvent>(table);
        leaderboardId = table["leaderboardId"] as string;
        reportScoreLeaderboardError = KTCallbackJson.Error(table);
    }
}
