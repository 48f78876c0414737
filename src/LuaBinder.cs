/*
 * Registers every wrapped class with one Lua state, one Register call after another, in
 * alphabetical order of the wrap names. Each Register call, as HttpHelperWrap's shows, hands
 * LuaScriptMgr.RegisterLib a table name, the C# type, and the methods and fields Lua may call.
 */
using System;

/// <summary>
/// The generated list of the game's Lua bindings: LuaScriptMgr.Start calls Bind once on its state,
/// and each Wrap registers its class as a global table.
/// </summary>
public static class LuaBinder
{
	/// <summary>
	/// The calls run in sequence on the same state L. An exception thrown by one Register call
	/// stops all the ones after it, so a class added to Lua needs its own Register line here.
	/// </summary>
	public static void Bind(IntPtr L)
	{
		AdjustHelperWrap.Register(L);
		AutoDeactiveWrap.Register(L);
		BathStateProviderWrap.Register(L);
		BattleManagerWrap.Register(L);
		CharacterHelperWrap.Register(L);
		ConstWrap.Register(L);
		DataManagerWrap.Register(L);
		DataTrackHelperWrap.Register(L);
		DialogueManagerWrap.Register(L);
		GMOrderManagerWrap.Register(L);
		GameCenterManagerWrap.Register(L);
		GameConfigWrap.Register(L);
		GameEventWrap.Register(L);
		GameMainCameraWrap.Register(L);
		GamePageWrap.Register(L);
		GameSettingsWrap.Register(L);
		GuardianPetDataManagerWrap.Register(L);
		GuideBoardDataManagerWrap.Register(L);
		HTMLManagerWrap.Register(L);
		// This registers the "HttpHelper" table with RequestWWW, GetClassType and New. New raises
		// a Lua error because the class has no constructor.
		HttpHelperWrap.Register(L);
		ItemDataManagerWrap.Register(L);
		KTPlayHelperWrap.Register(L);
		LobbyManagerWrap.Register(L);
		LogManagerWrap.Register(L);
		LuaFunctionHelperWrap.Register(L);
		LuaTimeHelperWrap.Register(L);
		MessengerLuaHelperWrap.Register(L);
		MonsterDataManagerWrap.Register(L);
		PaymentManagerWrap.Register(L);
		PetDataManagerWrap.Register(L);
		PomeloClientManagerWrap.Register(L);
		PuppetDataManagerWrap.Register(L);
		PushNotificationManagerWrap.Register(L);
		QueueHelperWrap.Register(L);
		RealTimeVoiceManagerWrap.Register(L);
		ResourceManagerWrap.Register(L);
		ResourceUpdaterHelperWrap.Register(L);
		ResourceWrap.Register(L);
		RewardManagerWrap.Register(L);
		SceneManagerWrap.Register(L);
		SchedulerHelperWrap.Register(L);
		SimpleFramework_LuaHelperWrap.Register(L);
		SimpleFramework_PanelManagerWrap.Register(L);
		SimpleJsonHelperWrap.Register(L);
		Singleton_BattleManagerWrap.Register(L);
		Singleton_GameMainCameraWrap.Register(L);
		SkillDataManagerWrap.Register(L);
		SoundManagerWrap.Register(L);
		StatusEffectDataManagerWrap.Register(L);
		TapjoyHelperWrap.Register(L);
		ThirdPartyManagerWrap.Register(L);
		UICloseMaskWrap.Register(L);
		UIDataManagerWrap.Register(L);
		UILuaHelperWrap.Register(L);
		UIMoveToNpcWrap.Register(L);
		UISkillItemWrap.Register(L);
		UISkillSlotItemWrap.Register(L);
		UITutorialWrap.Register(L);
		UniWebViewManagerWrap.Register(L);
		UtilExWrap.Register(L);
		VoiceChatHelperWrap.Register(L);
		WorldMapWrap.Register(L);
		ZENVOVIO_GameManagerWrap.Register(L);
	}
}
