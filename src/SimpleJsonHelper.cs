/*
 * Lets Lua build, iterate and query SimpleJson objects and arrays, calling Lua functions as
 * predicates, mappers, reducers and comparators. CallLua takes the first value a Lua function
 * returns and falls back to a given default when it returns none, which is how a missing return
 * becomes false, null or 0.
 */
using UnityEngine;
using LuaInterface;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using System;

public static class SimpleJsonHelper {

    private static T CallLua <T>(T defualtRet, LuaFunction f, params object[] args) {
        object[] ret = f.Call(args);
        // The first return value is cast straight to T, so a Lua predicate must return a boolean
        // and a comparator a number.
        return ret.Length > 0 ? (T)ret[0] : defualtRet;
    }

    // JsonObject
    public static JsonObject NewJsonObject() {
        JsonObject obj = new JsonObject();
        return obj;
    }

    public static bool ContainsKey(JsonObject jsObj, string key) {
        return jsObj.ContainsKey(key);
    }

    /// <summary>
    /// Lua steps through the returned enumerator with MoveNext, since it cannot use foreach.
    /// </summary>
    public static object GetEnumerator(JsonObject jsObj) {
        return jsObj.GetEnumerator();
    }

    public static bool MoveNext(object enumerator) {
        return (enumerator as IEnumerator).MoveNext();
    }

    /// <summary>
    /// Each entry becomes a two-item array of key then value.
    /// </summary>
    public static JsonArray ObjectPairs(JsonObject o) {
        JsonArray ret = new JsonArray();
        foreach (var e in o) {
            JsonArray ele = new JsonArray();
            ele.Add(e.Key);
            ele.Add(e.Value);
            ret.Add(ele);
        }
        return ret;
    }

    public static JsonArray ObjectValues(JsonObject o) {
        JsonArray ret = new JsonArray();
        foreach (var v in o.Values) {
            ret.Add(v);
        }
        return ret;
    }

    /// <summary>
    /// The index counts entries from 0 in enumeration order.
    /// </summary>
    public static void ObjectEach(JsonObject o, LuaFunction f) {
        int idx = 0;
        foreach (var e in o) {
            CallLua<object>(null, f, e.Key, e.Value, idx);
            ++idx;
        }
    }

    /// <summary>
    /// Entries whose mapper returns nil are left out, so the result can be shorter than the object.
    /// </summary>
    public static JsonArray ObjectMap(JsonObject o, LuaFunction f) {
        JsonArray ret = new JsonArray();
        int idx = 0;
        foreach (var e in o) {
            object r = CallLua<object>(null, f, e.Key, e.Value, idx);
            if (r != null) {
                ret.Add(r);
            }
            ++idx;
        }
        return ret;
    }

    /// <summary>
    /// A nil from the reducer stops the fold early and that null is returned.
    /// </summary>
    public static object ObjectReduce(JsonObject o, object memo, LuaFunction f) {
        foreach (var e in o) {
            memo = CallLua<object>(null, f, memo, e.Key, e.Value);
            if (memo == null) {
                break;
            }
        }
        return memo;
    }

    // JsonArray
    public static JsonArray NewJsonArray() {
        JsonArray a = new JsonArray();
        return a;
    }

    /// <summary>
    /// Gives the first element for which f returns true, or null when none matches or the match is
    /// not a JsonObject.
    /// </summary>
    public static JsonObject ArrayFindIf(JsonArray a, LuaFunction f) {
        return a.Find((e) => CallLua(false, f, e)) as JsonObject;
    }

    public static void ArrayRemove(JsonArray a, object o) {
        a.Remove(o);
    }

    public static void ArrayInsert(JsonArray a, object o) {
        a.Add(o);
    }

    /// <summary>
    /// Removes only the first matching element.
    /// </summary>
    public static void ArrayRemoveIf(JsonArray a, LuaFunction f) {
        JsonObject e = ArrayFindIf(a, f);
        if (e != null) {
            a.Remove(e);
        }
    }

    /// <summary>
    /// Indexes passed to Lua start at 0.
    /// </summary>
    public static void ArrayEach(JsonArray a, LuaFunction f) {
        for (int i = 0; i < a.Count; ++i) {
            f.Call(a[i], i);
        }
    }
    
    public static bool ArrayAllOf(JsonArray a, LuaFunction f) {
        foreach (var o in a) {
            if (!CallLua(false, f, o)) {
                return false;
            }
        }
        return true;
    }

    public static bool ArrayAnyOf(JsonArray a, LuaFunction f) {
        foreach (var o in a) {
            if (CallLua(false, f, o)) {
                return true;
            }
        }
        return false;
    }

    public static int ArrayIndexOf(JsonArray a, object o) {
        return a.IndexOf(o);
    }
    
    /// <summary>
    /// As with ObjectMap, nil results are skipped and the index still advances.
    /// </summary>
    public static JsonArray ArrayMap(JsonArray a, LuaFunction f) {
        JsonArray ret = new JsonArray();
        int idx = 0;
        foreach (var o in a) {
            object r = CallLua<object>(null, f, o, idx);
            if (r != null) {
                ret.Add(r);
            }
            ++idx;
        }
        return ret;
    }

    public static object ArrayReduce(JsonArray a, object memo, LuaFunction f) {
        foreach (var o in a) {
            memo = CallLua<object>(null, f, memo, o);
            if (memo == null) {
                break;
            }
        }
        return memo;
    }

    /// <summary>
    /// The comparator's Lua number arrives as a double and is truncated to int, so a result like
    /// 0.5 counts as equal.
    /// </summary>
    public static void ArraySortBy(JsonArray a, LuaFunction f) {
        a.Sort((l, r) => (int)CallLua(0.0, f, l, r));
    }
}
