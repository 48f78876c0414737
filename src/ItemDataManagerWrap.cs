/// <summary>
/// Exposes ItemDataManager to Lua. Register pairs each Lua name with a callback and publishes them
/// under "ItemDataManager", with object as the base type. Each callback reads its arguments from
/// the Lua stack, calls the manager, and returns how many values it pushed back.
/// </summary>
public class ItemDataManagerWrap {
	public ItemDataManagerWrap() {

	}

	static System.Type classType = typeof(ItemDataManager);

	public static void Register(System.IntPtr L) {
		LuaMethod[] regs = new LuaMethod[]{
			new LuaMethod("Init", new LuaInterface.LuaCSFunction(Init)),
			new LuaMethod("GetItemData", new LuaInterface.LuaCSFunction(GetItemData)),
			new LuaMethod("New", new LuaInterface.LuaCSFunction(_CreateItemDataManager)),
			new LuaMethod("GetClassType", new LuaInterface.LuaCSFunction(GetClassType))
		};

		LuaField[] fields = new LuaField[]{

		};

		LuaScriptMgr.RegisterLib(L, "ItemDataManager", typeof(ItemDataManager), regs, fields, typeof(object));
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateItemDataManager(System.IntPtr L) {
		int count = LuaInterface.LuaDLL.lua_gettop(L);

		// New accepts only an empty argument list; any argument raises a Lua error.
		if(count == 0) {
			ItemDataManager obj = new ItemDataManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else {
			LuaInterface.LuaDLL.luaL_error(L, "invalid arguments to method: ItemDataManager.New");
			return 0;
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetClassType(System.IntPtr L) {
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Init(System.IntPtr L) {
		// Exactly one argument is required, and it is read as a Lua table.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaInterface.LuaTable dict = LuaScriptMgr.GetLuaTable(L, 1);
		ItemDataManager.Init(dict);
		// Zero results, so the call returns nothing to Lua.
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetItemData(System.IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The cast truncates the Lua number, so 3.7 looks up item 3.
		int item = (int)LuaScriptMgr.GetNumber(L, 1);
		ItemData obj = ItemDataManager.GetItemData(item);
		LuaScriptMgr.PushObject(L, obj);
		return 1;
	}
}
