/*
 * Exposes the static methods of ResourceUpdaterHelper to Lua as a library table named
 * ResourceUpdaterHelper. Register binds each Lua name to a callback. Each callback checks how many
 * arguments Lua passed, reads them from stack slots starting at 1, and forwards them to the
 * matching static method. It then returns how many results it pushed back. Lua functions given to
 * CheckBuildInfo, StartDownload and DownloadStorey are passed on as LuaFunction objects for the
 * helper to call later.
 */
using System;
using LuaInterface;

public class ResourceUpdaterHelperWrap
{
	public ResourceUpdaterHelperWrap()
	{
	}

	static Type classType = typeof(ResourceUpdaterHelper);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("SetRemoteUrl", SetRemoteUrl),
			new LuaMethod("CheckBuildInfo", CheckBuildInfo),
			new LuaMethod("StartDownload", StartDownload),
			new LuaMethod("CheckStoreyRes", CheckStoreyRes),
			new LuaMethod("DownloadStorey", DownloadStorey),
			new LuaMethod("New", _CreateResourceUpdaterHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaScriptMgr.RegisterLib(L, "ResourceUpdaterHelper", regs);
	}

	/// <summary>
	/// New is registered only to raise a Lua error, because no instance is built from Lua.
	/// luaL_error does not return, so the 0 below only satisfies the int signature.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateResourceUpdaterHelper(IntPtr L)
	{
		LuaDLL.luaL_error(L, "ResourceUpdaterHelper class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetRemoteUrl(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		ResourceUpdaterHelper.SetRemoteUrl(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CheckBuildInfo(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		ResourceUpdaterHelper.CheckBuildInfo(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int StartDownload(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 1);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		ResourceUpdaterHelper.StartDownload(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CheckStoreyRes(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The int cast truncates the Lua number toward zero, so 2.9 becomes 2.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		bool o = ResourceUpdaterHelper.CheckStoreyRes(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DownloadStorey(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 2);
		int o = ResourceUpdaterHelper.DownloadStorey(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
