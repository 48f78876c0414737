/*
 * Exposes the static VoiceChatHelper API to Lua as a library named "VoiceChatHelper". Register
 * builds a table that maps Lua names to callbacks and passes it to LuaScriptMgr.RegisterLib. Each
 * callback checks the exact Lua argument count and reads the arguments by stack index, starting at
 * 1. It then forwards them to the matching static method and returns how many values it pushed
 * back to Lua. Register must run on a Lua state before scripts can call Init, Login or the other
 * entries.
 */
using System;
using LuaInterface;

public class VoiceChatHelperWrap
{
	public static void Register(IntPtr L)
	{
		// Lua scripts must use these exact names. For example, "New" reaches the constructor
		// wrapper and "DownLoadFile" keeps its capital L.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Init", new LuaCSFunction(VoiceChatHelperWrap.Init)),
			new LuaMethod("Login", new LuaCSFunction(VoiceChatHelperWrap.Login)),
			new LuaMethod("Logout", new LuaCSFunction(VoiceChatHelperWrap.Logout)),
			new LuaMethod("Record", new LuaCSFunction(VoiceChatHelperWrap.Record)),
			new LuaMethod("StopRecord", new LuaCSFunction(VoiceChatHelperWrap.StopRecord)),
			new LuaMethod("RecordPlay", new LuaCSFunction(VoiceChatHelperWrap.RecordPlay)),
			new LuaMethod("StopRecordPlay", new LuaCSFunction(VoiceChatHelperWrap.StopRecordPlay)),
			new LuaMethod("SpeechStart", new LuaCSFunction(VoiceChatHelperWrap.SpeechStart)),
			new LuaMethod("UploadFile", new LuaCSFunction(VoiceChatHelperWrap.UploadFile)),
			new LuaMethod("DownLoadFile", new LuaCSFunction(VoiceChatHelperWrap.DownLoadFile)),
			new LuaMethod("New", new LuaCSFunction(VoiceChatHelperWrap._CreateVoiceChatHelper)),
			new LuaMethod("GetClassType", new LuaCSFunction(VoiceChatHelperWrap.GetClassType))
		};
		// The array is empty, so the library exposes only the methods listed above and no fields
		// or properties.
		LuaField[] fields = new LuaField[0];
		// typeof(object) is passed as the base type of the registered library.
		LuaScriptMgr.RegisterLib(L, "VoiceChatHelper", typeof(VoiceChatHelper), regs, fields, typeof(object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateVoiceChatHelper(IntPtr L)
	{
		int result;
		// lua_gettop gives the number of arguments passed. New accepts none, so a call such as
		// VoiceChatHelper.New(1) takes the error branch.
		int num = LuaDLL.lua_gettop(L);
		if (num == 0)
		{
			VoiceChatHelper o = new VoiceChatHelper();
			LuaScriptMgr.PushObject(L, o);
			result = 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: VoiceChatHelper.New");
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetClassType(IntPtr L)
	{
		// Pushes the cached classType field, so Lua receives the System.Type of VoiceChatHelper.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Init(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The app id arrives from Lua as a number and is cast to uint before it is forwarded.
		uint _voiceChatAppId = (uint)LuaScriptMgr.GetNumber(L, 1);
		bool _needShowError = LuaScriptMgr.GetBoolean(L, 2);
		VoiceChatHelper.Init(_voiceChatAppId, _needShowError);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Login(IntPtr L)
	{
		// Login takes exactly five strings in this order: user name, password, account type,
		// account app id and key.
		LuaScriptMgr.CheckArgsCount(L, 5);
		string userName = LuaScriptMgr.GetLuaString(L, 1);
		string userPassword = LuaScriptMgr.GetLuaString(L, 2);
		string _accountType = LuaScriptMgr.GetLuaString(L, 3);
		string _accountAppId = LuaScriptMgr.GetLuaString(L, 4);
		string key = LuaScriptMgr.GetLuaString(L, 5);
		VoiceChatHelper.Login(userName, userPassword, _accountType, _accountAppId, key);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Logout(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		VoiceChatHelper.Logout();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Record(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// Record is the only wrapper here that returns a value. It pushes the file name returned
		// by VoiceChatHelper.Record, and the count 1 tells Lua that one result is waiting.
		string recordFileName = VoiceChatHelper.Record();
		LuaScriptMgr.Push(L, recordFileName);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StopRecord(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The Lua function at index 1 is read as a LuaFunction and handed to
		// VoiceChatHelper.StopRecord as its callback.
		LuaFunction callBack = LuaScriptMgr.GetLuaFunction(L, 1);
		VoiceChatHelper.StopRecord(callBack);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RecordPlay(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string _recordFile = LuaScriptMgr.GetLuaString(L, 1);
		LuaFunction callBack = LuaScriptMgr.GetLuaFunction(L, 2);
		VoiceChatHelper.RecordPlay(_recordFile, callBack);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StopRecordPlay(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		VoiceChatHelper.StopRecordPlay();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SpeechStart(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string _recordFile = LuaScriptMgr.GetLuaString(L, 1);
		string _token = LuaScriptMgr.GetLuaString(L, 2);
		// SpeechStart takes three arguments in order: the file, the token, then the listener
		// function.
		LuaFunction recordListener = LuaScriptMgr.GetLuaFunction(L, 3);
		VoiceChatHelper.SpeechStart(_recordFile, _token, recordListener);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int UploadFile(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string _recordFile = LuaScriptMgr.GetLuaString(L, 1);
		LuaFunction listener = LuaScriptMgr.GetLuaFunction(L, 2);
		VoiceChatHelper.UploadFile(_recordFile, listener);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int DownLoadFile(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// DownLoadFile has the same two-argument shape as UploadFile, a string followed by a Lua
		// function.
		string _fileName = LuaScriptMgr.GetLuaString(L, 1);
		LuaFunction listener = LuaScriptMgr.GetLuaFunction(L, 2);
		VoiceChatHelper.DownLoadFile(_fileName, listener);
		return 0;
	}

	/// <summary>
	/// This field is set once, when the class is initialised, and is read by GetClassType.
	/// </summary>
	private static Type classType = typeof(VoiceChatHelper);
}
