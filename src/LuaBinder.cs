using System;

/// <summary>
/// The generated list of the game's Lua bindings: LuaScriptMgr.Start calls Bind once on its state,
/// and each Wrap registers its class as a global table. A Wrap joins this list when its class builds.
/// </summary>
public static class LuaBinder
{
	public static void Bind(IntPtr L)
	{
		AutoDeactiveWrap.Register(L);
		BathStateProviderWrap.Register(L);
		GameCenterManagerWrap.Register(L);
		GameEventWrap.Register(L);
		GamePageWrap.Register(L);
		LuaFunctionHelperWrap.Register(L);
		LuaTimeHelperWrap.Register(L);
		QueueHelperWrap.Register(L);
	}
}
