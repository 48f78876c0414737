/*
 * Exposes the static delegate members of LuaFunctionHelper to Lua as a library table, so scripts
 * can read each delegate or replace it with their own function. Register builds a method table and
 * a field table and passes both to LuaScriptMgr.RegisterLib; each field pairs a getter and a
 * setter defined below. A getter pushes the member's current delegate and returns one result. A
 * setter reads the assigned value from stack slot 3. A .NET delegate is cast and stored, while a
 * Lua function is wrapped in a C# lambda that forwards the arguments to Lua and returns its first
 * result. C# code that later invokes one of these members therefore runs Lua code on the state
 * that was captured when the value was assigned.
 */
using System;
using LuaInterface;
using UnityEngine;

/// <summary>
/// Holds no state of its own besides classType; every callback works on the state pointer L that
/// Lua passes in.
/// </summary>
public class LuaFunctionHelperWrap
{
    /// <summary>
    /// Read only by GetClassType, which hands this Type to Lua scripts that ask for it.
    /// </summary>
    static Type classType = typeof(LuaFunctionHelper);

    /// <summary>
    /// Lua scripts can use the LuaFunctionHelper table only after this has run on their state L.
    /// Adding a new delegate needs three edits: an entry in the fields array, a get_ method and a
    /// set_ method.
    /// </summary>
    public static void Register(IntPtr L)
    {
        // Callable entries of the library: New always raises a Lua error, and GetClassType returns
        // the Type, so scripts cannot create instances.
        LuaMethod[] functions = new LuaMethod[]
        {
            new LuaMethod("New", _CreateLuaFunctionHelper),
            new LuaMethod("GetClassType", GetClassType),
        };

        // Each string is the key Lua indexes, so renaming it breaks scripts even if the C# member
        // keeps its name. The 26 entries map one to one onto LuaFunctionHelper members of the same
        // name; a getter and setter that are not listed here stay unreachable from Lua.
        LuaField[] fields = new LuaField[]
        {
            new LuaField("Logout", get_Logout, set_Logout),
            new LuaField("GetSelfPlayerID", get_GetSelfPlayerID, set_GetSelfPlayerID),
            new LuaField("GetSelfPlayerName", get_GetSelfPlayerName, set_GetSelfPlayerName),
            new LuaField("GetSkillLevel", get_GetSkillLevel, set_GetSkillLevel),
            new LuaField("GetEquippedSkillInfo", get_GetEquippedSkillInfo, set_GetEquippedSkillInfo),
            new LuaField("GetPassiveSkillsInfo", get_GetPassiveSkillsInfo, set_GetPassiveSkillsInfo),
            new LuaField("GetMaxSPRequirementOfEquippedSkills", get_GetMaxSPRequirementOfEquippedSkills, set_GetMaxSPRequirementOfEquippedSkills),
            new LuaField("GetCurrentPetInfo", get_GetCurrentPetInfo, set_GetCurrentPetInfo),
            new LuaField("GetCurrentGuardianPetInfo", get_GetCurrentGuardianPetInfo, set_GetCurrentGuardianPetInfo),
            new LuaField("GetMainWeaponType", get_GetMainWeaponType, set_GetMainWeaponType),
            new LuaField("GetWeaponClassType", get_GetWeaponClassType, set_GetWeaponClassType),
            new LuaField("ContainInventoryItem", get_ContainInventoryItem, set_ContainInventoryItem),
            new LuaField("SetupCustomizationByCharacter", get_SetupCustomizationByCharacter, set_SetupCustomizationByCharacter),
            new LuaField("OpenRuleUI", get_OpenRuleUI, set_OpenRuleUI),
            new LuaField("CloseUI", get_CloseUI, set_CloseUI),
            new LuaField("OpenGameTipUI", get_OpenGameTipUI, set_OpenGameTipUI),
            new LuaField("OpenTaskAimUI", get_OpenTaskAimUI, set_OpenTaskAimUI),
            new LuaField("GetLoadedUIObjects", get_GetLoadedUIObjects, set_GetLoadedUIObjects),
            new LuaField("GetFormattedLevel", get_GetFormattedLevel, set_GetFormattedLevel),
            new LuaField("GetAllEquipedSkillStateNames", get_GetAllEquipedSkillStateNames, set_GetAllEquipedSkillStateNames),
            new LuaField("FadeInBlackScreen", get_FadeInBlackScreen, set_FadeInBlackScreen),
            new LuaField("FadeOutBlackScreen", get_FadeOutBlackScreen, set_FadeOutBlackScreen),
            new LuaField("GetWeaponStarLevel", get_GetWeaponStarLevel, set_GetWeaponStarLevel),
            new LuaField("IsWeaponAwaked", get_IsWeaponAwaked, set_IsWeaponAwaked),
            new LuaField("GetWeaponNextSkillEnhancment", get_GetWeaponNextSkillEnhancment, set_GetWeaponNextSkillEnhancment),
            new LuaField("IsSkillIgnoredByAI", get_IsSkillIgnoredByAI, set_IsSkillIgnoredByAI),
        };

        // Both arrays are registered together under the name LuaFunctionHelper, along with the C#
        // type they belong to.
        LuaScriptMgr.RegisterLib(L, "LuaFunctionHelper", typeof(LuaFunctionHelper), functions, fields, null);
    }

    /// <summary>
    /// MonoPInvokeCallback lets native Lua call this static method under ahead-of-time compilation
    /// such as IL2CPP, where a managed method is otherwise not callable from native code; every
    /// callback in this class carries it.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _CreateLuaFunctionHelper(IntPtr L)
    {
        // A script calling LuaFunctionHelper.New() gets this error, so the class is reachable only
        // through its static members.
        LuaDLL.luaL_error(L, "LuaFunctionHelper class does not have a constructor function");
        // luaL_error raises a Lua error and does not return normally, so this return only
        // satisfies the C# signature.
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetClassType(IntPtr L)
    {
        // The return value tells Lua how many values were pushed; here that is one, the Type.
        LuaScriptMgr.Push(L, classType);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_Logout(IntPtr L)
    {
        // Pushes the delegate object itself, not the result of calling it, so a script that reads
        // LuaFunctionHelper.Logout gets a value it can call or store and assign back later.
        LuaScriptMgr.Push(L, LuaFunctionHelper.Logout);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetSelfPlayerID(IntPtr L)
    {
        // Like every getter here, it pushes one value and returns 1 regardless of what the member
        // currently holds.
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetSelfPlayerID);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetSelfPlayerName(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetSelfPlayerName);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetSkillLevel(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetSkillLevel);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetEquippedSkillInfo(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetEquippedSkillInfo);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetPassiveSkillsInfo(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetPassiveSkillsInfo);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetMaxSPRequirementOfEquippedSkills(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetMaxSPRequirementOfEquippedSkills);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetCurrentPetInfo(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetCurrentPetInfo);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetCurrentGuardianPetInfo(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetCurrentGuardianPetInfo);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetMainWeaponType(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetMainWeaponType);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetWeaponClassType(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetWeaponClassType);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_ContainInventoryItem(IntPtr L)
    {
        // Reads the member that set_ContainInventoryItem fills; its delegate type is spelled
        // differently from the key.
        LuaScriptMgr.Push(L, LuaFunctionHelper.ContainInventoryItem);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_SetupCustomizationByCharacter(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.SetupCustomizationByCharacter);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_OpenRuleUI(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.OpenRuleUI);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_CloseUI(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.CloseUI);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_OpenGameTipUI(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.OpenGameTipUI);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_OpenTaskAimUI(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.OpenTaskAimUI);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetLoadedUIObjects(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetLoadedUIObjects);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetFormattedLevel(IntPtr L)
    {
        // A script that reads this after assigning its own Lua function gets back the wrapping C#
        // lambda, not the original Lua function.
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetFormattedLevel);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetAllEquipedSkillStateNames(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetAllEquipedSkillStateNames);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_FadeInBlackScreen(IntPtr L)
    {
        // FadeInBlackScreen and FadeOutBlackScreen share one delegate type, but each getter reads
        // its own member, so assigning one never changes the other.
        LuaScriptMgr.Push(L, LuaFunctionHelper.FadeInBlackScreen);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_FadeOutBlackScreen(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.FadeOutBlackScreen);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetWeaponStarLevel(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetWeaponStarLevel);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_IsWeaponAwaked(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.IsWeaponAwaked);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GetWeaponNextSkillEnhancment(IntPtr L)
    {
        LuaScriptMgr.Push(L, LuaFunctionHelper.GetWeaponNextSkillEnhancment);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_IsSkillIgnoredByAI(IntPtr L)
    {
        // This is the last getter; the list of getters must stay in step with the fields array in
        // Register.
        LuaScriptMgr.Push(L, LuaFunctionHelper.IsSkillIgnoredByAI);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_Logout(IntPtr L)
    {
        // In a field assignment the stack holds the table at 1, the key at 2 and the new value at
        // 3, so every setter inspects slot 3 only.
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        // Anything that is not a Lua function, such as a delegate obtained earlier from a getter,
        // is fetched as a .NET object and cast directly, so a value of an unrelated type makes the
        // cast throw InvalidCastException.
        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.Logout = (System.Action)LuaScriptMgr.GetNetObject(L, 3, typeof(System.Action));
        }
        else
        {
            // The LuaFunction reference is captured by the lambda below, so the Lua function
            // remains callable for as long as the C# member holds the lambda.
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            LuaFunctionHelper.Logout = () =>
            {
                // Call passes no arguments; any values the Lua function returns are discarded,
                // because Action returns nothing.
                func.Call();
            };

        }
        // Zero results, because an assignment gives nothing back to Lua.
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetSelfPlayerID(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetSelfPlayerID = (LuaFunctionHelper.GetSelfPlayerIDDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetSelfPlayerIDDelegate));
        }
        else
        {
            // No-argument delegates use the short Call path instead of the BeginPCall sequence
            // used by delegates with parameters.
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            LuaFunctionHelper.GetSelfPlayerID = () =>
            {
                // Call returns the Lua results as an array; only the first element is handed back,
                // with no cast, so its C# type is whatever the bridge produced for that Lua value.
                var lua_ret = func.Call();
                return lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetSelfPlayerName(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetSelfPlayerName = (LuaFunctionHelper.GetSelfPlayerNameDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetSelfPlayerNameDelegate));
        }
        else
        {
            // Same shape as GetSelfPlayerID: no arguments, and the first Lua result is returned
            // without a cast.
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            LuaFunctionHelper.GetSelfPlayerName = () =>
            {
                var lua_ret = func.Call();
                return lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetSkillLevel(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetSkillLevel = (LuaFunctionHelper.GetSkillLevelDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetSkillLevelDelegate));
        }
        else
        {
            // The delegate signature is fixed by GetSkillLevelDelegate, so the Lua function always
            // receives exactly three arguments in this order.
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            LuaFunctionHelper.GetSkillLevel = (int param0,int param1, LuaTable param2) =>
            {
                // BeginPCall returns the stack height before the function and its arguments go on.
                // PopValues and EndPCall use this mark to find and clear exactly what this call
                // added, even if the stack already held other values.
                int top = func.BeginPCall();
                // Arguments become the Lua function's first, second and third parameters in this
                // order. They are pushed onto L, the state captured when the setter ran, not onto
                // any state the C# caller might have.
                LuaScriptMgr.Push(L, param0);LuaScriptMgr.Push(L, param1);LuaScriptMgr.Push(L, param2);
                // The count must equal the number of values just pushed, here 3 for param0, param1
                // and param2; a mismatched count shifts which stack values Lua treats as
                // arguments.
                func.PCall(top, 3);
                // Collects the results left above top into an array. For example, a Lua return of
                // 2, 7 gives an array whose first element is the 2, and the 7 is then ignored.
                var lua_ret = func.PopValues(top);
                // Must follow PopValues, because it resets the stack to top and discards
                // everything above that mark, including the results.
                func.EndPCall(top);
                return lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetEquippedSkillInfo(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetEquippedSkillInfo = (LuaFunctionHelper.GetEquippedSkillInfoDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetEquippedSkillInfoDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // Two values are pushed here, an int and then the table, so PCall is given a count of
            // 2.
            LuaFunctionHelper.GetEquippedSkillInfo = (int param0, LuaTable param1) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);LuaScriptMgr.Push(L, param1);
                func.PCall(top, 2);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                // The direct cast throws InvalidCastException if the first result is a non-table
                // value, so the Lua function must return a table, or nil if the bridge maps nil to
                // null.
                return (LuaTable)lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetPassiveSkillsInfo(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetPassiveSkillsInfo = (LuaFunctionHelper.GetPassiveSkillsInfoDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetPassiveSkillsInfoDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // Single-argument form: one push, a count of 1 and a table result, matching
            // GetPassiveSkillsInfoDelegate.
            LuaFunctionHelper.GetPassiveSkillsInfo = (LuaTable param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                return (LuaTable)lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetMaxSPRequirementOfEquippedSkills(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetMaxSPRequirementOfEquippedSkills = (LuaFunctionHelper.GetMaxSPRequirementOfEquippedSkillsDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetMaxSPRequirementOfEquippedSkillsDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // Takes a table and returns the first Lua result with no cast, unlike the
            // table-returning setters around it.
            LuaFunctionHelper.GetMaxSPRequirementOfEquippedSkills = (LuaTable param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                // With no cast, a Lua number arrives in whatever numeric type the bridge uses, so
                // callers must convert it themselves.
                return lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetCurrentPetInfo(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetCurrentPetInfo = (LuaFunctionHelper.GetCurrentPetInfoDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetCurrentPetInfoDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // GetCurrentPetInfo and GetCurrentGuardianPetInfo have matching shapes, but each
            // setter wraps only its own assigned function.
            LuaFunctionHelper.GetCurrentPetInfo = (LuaTable param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                return (LuaTable)lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetCurrentGuardianPetInfo(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetCurrentGuardianPetInfo = (LuaFunctionHelper.GetCurrentGuardianPetInfoDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetCurrentGuardianPetInfoDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            LuaFunctionHelper.GetCurrentGuardianPetInfo = (LuaTable param0) =>
            {
                int top = func.BeginPCall();
                // The table argument is pushed as a Lua table reference, so the Lua function sees
                // the same table rather than a copy made here.
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                return (LuaTable)lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetMainWeaponType(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetMainWeaponType = (LuaFunctionHelper.GetMainWeaponTypeDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetMainWeaponTypeDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // Returns the first result without a cast, just as GetMaxSPRequirementOfEquippedSkills
            // does, even though the name suggests a type value.
            LuaFunctionHelper.GetMainWeaponType = (LuaTable param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                return lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetWeaponClassType(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetWeaponClassType = (LuaFunctionHelper.GetWeaponClassTypeDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetWeaponClassTypeDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // The int comes first and the table second; the Lua function's parameter order must
            // match this push order.
            LuaFunctionHelper.GetWeaponClassType = (int param0, LuaTable param1) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);LuaScriptMgr.Push(L, param1);
                func.PCall(top, 2);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                return lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_ContainInventoryItem(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             // The delegate type is ContainsInventoryItemDelegate, with an s, even though the
             // member and the Lua key are ContainInventoryItem; both the cast and the typeof must
             // use that spelling.
             LuaFunctionHelper.ContainInventoryItem = (LuaFunctionHelper.ContainsInventoryItemDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.ContainsInventoryItemDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            LuaFunctionHelper.ContainInventoryItem = (int param0) =>
            {
                int top = func.BeginPCall();
                // One int is pushed, so the count is 1; the first result comes back uncast,
                // whatever Lua value type it is.
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                return lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_SetupCustomizationByCharacter(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.SetupCustomizationByCharacter = (LuaFunctionHelper.SetupCustomizationByCharacterDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.SetupCustomizationByCharacterDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // This delegate returns nothing, so it is built without a return statement.
            LuaFunctionHelper.SetupCustomizationByCharacter = (GameObject param0, LuaTable param1) =>
            {
                int top = func.BeginPCall();
                // The GameObject is pushed as a .NET object, so the Lua function receives a
                // reference to the same scene object.
                LuaScriptMgr.Push(L, param0);LuaScriptMgr.Push(L, param1);
                func.PCall(top, 2);
                // Because no result is wanted, PopValues is skipped and EndPCall alone clears the
                // call's leftovers down to top.
                func.EndPCall(top);
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_OpenRuleUI(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.OpenRuleUI = (LuaFunctionHelper.OpenRuleUIDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.OpenRuleUIDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // A void, single-string form: push, PCall with 1, then EndPCall. Any Lua return values
            // are dropped.
            LuaFunctionHelper.OpenRuleUI = (string param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                func.EndPCall(top);
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_CloseUI(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.CloseUI = (LuaFunctionHelper.CloseUIDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.CloseUIDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // Shares OpenRuleUI's shape but wraps a separately assigned Lua function.
            LuaFunctionHelper.CloseUI = (string param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                func.EndPCall(top);
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_OpenGameTipUI(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.OpenGameTipUI = (LuaFunctionHelper.OpenGameTipUIDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.OpenGameTipUIDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // The float is pushed as a Lua number, so the Lua function receives a string and a
            // number, and the count is 2.
            LuaFunctionHelper.OpenGameTipUI = (string param0, float param1) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);LuaScriptMgr.Push(L, param1);
                func.PCall(top, 2);
                func.EndPCall(top);
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_OpenTaskAimUI(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.OpenTaskAimUI = (LuaFunctionHelper.OpenTaskAimUIDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.OpenTaskAimUIDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // Same two-argument void shape as OpenGameTipUI, with a different delegate type and
            // member.
            LuaFunctionHelper.OpenTaskAimUI = (string param0, float param1) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);LuaScriptMgr.Push(L, param1);
                func.PCall(top, 2);
                func.EndPCall(top);
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetLoadedUIObjects(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetLoadedUIObjects = (LuaFunctionHelper.GetLoadedUIObjectsDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetLoadedUIObjectsDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // No arguments, so Call is used. Unlike GetSelfPlayerID, the first result is cast to
            // LuaTable, which throws if Lua returns some other non-table value.
            LuaFunctionHelper.GetLoadedUIObjects = () =>
            {
                var lua_ret = func.Call();
                return (LuaTable)lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetFormattedLevel(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetFormattedLevel = (LuaFunctionHelper.GetFormattedLevelDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetFormattedLevelDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // One int in and a string out, with the same push, call, pop and end order as the
            // other value-returning setters.
            LuaFunctionHelper.GetFormattedLevel = (int param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                // The direct cast accepts only a string, so the Lua function should return
                // something like tostring(level); if it returns a number, the cast throws rather
                // than converting it.
                return (string)lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetAllEquipedSkillStateNames(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetAllEquipedSkillStateNames = (LuaFunctionHelper.GetAllEquipedSkillStateNamesDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetAllEquipedSkillStateNamesDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // One table in and a table out; the cast makes a non-table first result throw
            // InvalidCastException.
            LuaFunctionHelper.GetAllEquipedSkillStateNames = (LuaTable param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                return (LuaTable)lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_FadeInBlackScreen(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.FadeInBlackScreen = (LuaFunctionHelper.BlackScreenDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.BlackScreenDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // Here param0 is itself a C# Action, pushed as a value, so the Lua function receives a
            // callable it can invoke.
            LuaFunctionHelper.FadeInBlackScreen = (Action param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                // No results are read, so the stack is reset right after the call.
                func.EndPCall(top);
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_FadeOutBlackScreen(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.FadeOutBlackScreen = (LuaFunctionHelper.BlackScreenDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.BlackScreenDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // Mirrors set_FadeInBlackScreen with the same BlackScreenDelegate type, but stores
            // into FadeOutBlackScreen only.
            LuaFunctionHelper.FadeOutBlackScreen = (Action param0) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);
                func.PCall(top, 1);
                func.EndPCall(top);
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetWeaponStarLevel(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetWeaponStarLevel = (LuaFunctionHelper.GetWeaponStarLevelDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetWeaponStarLevelDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // The int and table arguments are pushed in that order with a count of 2, and the
            // first result comes back with no cast.
            LuaFunctionHelper.GetWeaponStarLevel = (int param0, LuaTable param1) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);LuaScriptMgr.Push(L, param1);
                func.PCall(top, 2);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                return lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_IsWeaponAwaked(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.IsWeaponAwaked = (LuaFunctionHelper.IsWeaponAwakedDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.IsWeaponAwakedDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // The result is returned uncast, so a Lua boolean arrives as whatever object the
            // bridge produces for it, and the callers of the delegate must handle that type.
            LuaFunctionHelper.IsWeaponAwaked = (int param0, LuaTable param1) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);LuaScriptMgr.Push(L, param1);
                func.PCall(top, 2);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                return lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_GetWeaponNextSkillEnhancment(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.GetWeaponNextSkillEnhancment = (LuaFunctionHelper.GetWeaponNextSkillEnhancmentDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.GetWeaponNextSkillEnhancmentDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // Same inputs as the star-level and awakening setters, but the first result is cast to
            // LuaTable, so it must be a table.
            LuaFunctionHelper.GetWeaponNextSkillEnhancment = (int param0, LuaTable param1) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);LuaScriptMgr.Push(L, param1);
                func.PCall(top, 2);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                return (LuaTable)lua_ret[0];
            };

        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_IsSkillIgnoredByAI(IntPtr L)
    {
        LuaTypes funcType = LuaDLL.lua_type(L, 3);

        if (funcType != LuaTypes.LUA_TFUNCTION)
        {
             LuaFunctionHelper.IsSkillIgnoredByAI = (LuaFunctionHelper.IsSkillIgnoredByAIDelegate)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaFunctionHelper.IsSkillIgnoredByAIDelegate));
        }
        else
        {
            var func = LuaScriptMgr.ToLuaFunction(L, 3);
            // The last setter follows the same int-then-table pattern, and it keeps the push count
            // and the PCall count in step at 2.
            LuaFunctionHelper.IsSkillIgnoredByAI = (int param0, LuaTable param1) =>
            {
                int top = func.BeginPCall();
                LuaScriptMgr.Push(L, param0);LuaScriptMgr.Push(L, param1);
                func.PCall(top, 2);
                var lua_ret = func.PopValues(top);
                func.EndPCall(top);
                return lua_ret[0];
            };

        }
        // Returns zero like every setter, because nothing is pushed back to Lua.
        return 0;
    }
}
