/*
 * Exposes the static CharacterHelper API to Lua as a global library named "CharacterHelper",
 * through one native-callable entry per exposed method. Register builds the name-to-function table
 * once and hands it to LuaScriptMgr.RegisterLib. Every entry follows the same path: read its
 * arguments from the Lua stack by position starting at 1, convert each to the C# parameter type,
 * call the matching CharacterHelper member, push any result, and return the number of values
 * pushed. PlayFX and MoveToNPC instead pick an overload from the argument count, or from the count
 * and the argument types. No state is shared between entries apart from the cached class type.
 */
using System;
using LuaInterface;

/// <summary>
/// Holds no instance state; every member is static, and Lua reaches the methods only through the
/// table that Register installs.
/// </summary>
public class CharacterHelperWrap
{
	/// <summary>
	/// Must run against a live Lua state before any Lua script calls CharacterHelper functions,
	/// since the library table does not exist until RegisterLib runs. The string in each LuaMethod
	/// is the key Lua code uses, so renaming a key breaks scripts while renaming the C# method only
	/// needs the delegate reference updated.
	/// </summary>
	public static void Register(IntPtr L)
	{
		// Each LuaMethod pairs a Lua-visible name with a static callback below; the Lua names
		// match the C# names except "New", which points at _CreateCharacterHelper, and
		// "GetClassType", which returns the wrapped type.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("QuerySceneTransforms", QuerySceneTransforms),
			new LuaMethod("QueryTransforms", QueryTransforms),
			new LuaMethod("ScaleCharacter", ScaleCharacter),
			new LuaMethod("SetCharacterScale", SetCharacterScale),
			new LuaMethod("SetPosition", SetPosition),
			new LuaMethod("SetRotation", SetRotation),
			new LuaMethod("SetTransform", SetTransform),
			new LuaMethod("RotateXByCharacter", RotateXByCharacter),
			new LuaMethod("RotateX", RotateX),
			new LuaMethod("SetPlayerPositionSafe", SetPlayerPositionSafe),
			new LuaMethod("SetPlayerPosition", SetPlayerPosition),
			new LuaMethod("GetPlayerPosition", GetPlayerPosition),
			new LuaMethod("SetPlayerRotation", SetPlayerRotation),
			new LuaMethod("GetPlayerRotation", GetPlayerRotation),
			new LuaMethod("EnableGravity", EnableGravity),
			new LuaMethod("RandomPosition", RandomPosition),
			new LuaMethod("GetCharacterObjName", GetCharacterObjName),
			new LuaMethod("SetAttribute", SetAttribute),
			new LuaMethod("GetAttribute", GetAttribute),
			new LuaMethod("SetPlayerState", SetPlayerState),
			new LuaMethod("GetCharacterState", GetCharacterState),
			new LuaMethod("IsDead", IsDead),
			new LuaMethod("ChangeStateByNameByCharacter", ChangeStateByNameByCharacter),
			new LuaMethod("ChangeStateByNameByCharacterOnDiff", ChangeStateByNameByCharacterOnDiff),
			new LuaMethod("ChangeStateByName", ChangeStateByName),
			new LuaMethod("SetInitialStateNameByCharacter", SetInitialStateNameByCharacter),
			new LuaMethod("SetInitialStateName", SetInitialStateName),
			new LuaMethod("SetReplicationRoomRouteID", SetReplicationRoomRouteID),
			new LuaMethod("LoadStatesSetConfig", LoadStatesSetConfig),
			new LuaMethod("ResetCharacterNetworkRole", ResetCharacterNetworkRole),
			new LuaMethod("ResetAllCharacterNetworkRole", ResetAllCharacterNetworkRole),
			new LuaMethod("SetIsHostClient", SetIsHostClient),
			new LuaMethod("EnableCharacterSync", EnableCharacterSync),
			new LuaMethod("RegisterSyncNetEvents", RegisterSyncNetEvents),
			new LuaMethod("SetLatency", SetLatency),
			new LuaMethod("IsMaster", IsMaster),
			new LuaMethod("IsSlave", IsSlave),
			new LuaMethod("ReceiveCustomRoomMessage", ReceiveCustomRoomMessage),
			new LuaMethod("ChangeCharacterHPByRatio", ChangeCharacterHPByRatio),
			new LuaMethod("ChangeCharacterHPByValue", ChangeCharacterHPByValue),
			new LuaMethod("OnAttribChange", OnAttribChange),
			new LuaMethod("GetMonsterType", GetMonsterType),
			new LuaMethod("SetHeadInfo", SetHeadInfo),
			new LuaMethod("SetHeadInfoByCharacter", SetHeadInfoByCharacter),
			new LuaMethod("SetHeadIcon", SetHeadIcon),
			new LuaMethod("SetHeadIconByCharacter", SetHeadIconByCharacter),
			new LuaMethod("GetPlayerID", GetPlayerID),
			new LuaMethod("GetMonsterID", GetMonsterID),
			new LuaMethod("GetPlayerObjNameByID", GetPlayerObjNameByID),
			new LuaMethod("GetPlayerObjByID", GetPlayerObjByID),
			new LuaMethod("SetFloatingTextName", SetFloatingTextName),
			new LuaMethod("SetFloatingTextGuildInfo", SetFloatingTextGuildInfo),
			new LuaMethod("LevelUp", LevelUp),
			new LuaMethod("SetupCustomizationByCharacter", SetupCustomizationByCharacter),
			new LuaMethod("SetupCustomization", SetupCustomization),
			new LuaMethod("GetMainWeaponRootByCharacter", GetMainWeaponRootByCharacter),
			new LuaMethod("LoadExternAI", LoadExternAI),
			new LuaMethod("EnableMainWeaponByCharacter", EnableMainWeaponByCharacter),
			new LuaMethod("OnCurrentPetChanged", OnCurrentPetChanged),
			new LuaMethod("EnableCurrentPet", EnableCurrentPet),
			new LuaMethod("OnCurrentGuardianPetChanged", OnCurrentGuardianPetChanged),
			new LuaMethod("OnCurrentPetLevelUp", OnCurrentPetLevelUp),
			new LuaMethod("OnHealballPicked", OnHealballPicked),
			new LuaMethod("SetCharacterTeam", SetCharacterTeam),
			new LuaMethod("SetCharacterObjcectTeam", SetCharacterObjcectTeam),
			new LuaMethod("GetCharacterTeam", GetCharacterTeam),
			new LuaMethod("GetCharacterObjcectTeam", GetCharacterObjcectTeam),
			new LuaMethod("SetCharacterFactionPK", SetCharacterFactionPK),
			new LuaMethod("SetCharacterObjectFactionPK", SetCharacterObjectFactionPK),
			new LuaMethod("SetCharacterFloatingNameColor", SetCharacterFloatingNameColor),
			new LuaMethod("IsPlayer", IsPlayer),
			new LuaMethod("IsMonster", IsMonster),
			new LuaMethod("IsSelfPlayer", IsSelfPlayer),
			new LuaMethod("IsSelfPlayerOrGPet", IsSelfPlayerOrGPet),
			new LuaMethod("SetAIActive", SetAIActive),
			new LuaMethod("LockCharacter", LockCharacter),
			new LuaMethod("LockCharacterAI", LockCharacterAI),
			new LuaMethod("LockAllCharactersAI", LockAllCharactersAI),
			new LuaMethod("DestroyCharacter", DestroyCharacter),
			new LuaMethod("SetPlayerLuaDataByCharacter", SetPlayerLuaDataByCharacter),
			new LuaMethod("SetPlayerInfoByCharacter", SetPlayerInfoByCharacter),
			new LuaMethod("SetPlayerInfo", SetPlayerInfo),
			new LuaMethod("SetPlayerGenderByCharacter", SetPlayerGenderByCharacter),
			new LuaMethod("TeleportCharacter", TeleportCharacter),
			new LuaMethod("TeleportPlayerAndPet", TeleportPlayerAndPet),
			new LuaMethod("ShowShadowByCharacter", ShowShadowByCharacter),
			new LuaMethod("ShowShadow", ShowShadow),
			new LuaMethod("ShowCharacter", ShowCharacter),
			new LuaMethod("CreateCharacter", CreateCharacter),
			new LuaMethod("CreateUIAvatar", CreateUIAvatar),
			new LuaMethod("BindUIAvatarToRoot", BindUIAvatarToRoot),
			new LuaMethod("PreloadFXs", PreloadFXs),
			new LuaMethod("PreloadStatusEffectsFXs", PreloadStatusEffectsFXs),
			new LuaMethod("PlayFX", PlayFX),
			new LuaMethod("PlaySound", PlaySound),
			new LuaMethod("ModifyMonsterInitDataByFactors", ModifyMonsterInitDataByFactors),
			new LuaMethod("TeleportToNearestPlayer", TeleportToNearestPlayer),
			new LuaMethod("RelivePlayer", RelivePlayer),
			new LuaMethod("ReliveAllPlayers", ReliveAllPlayers),
			new LuaMethod("UpdatePlayerInfo", UpdatePlayerInfo),
			new LuaMethod("SetPlayerHP", SetPlayerHP),
			new LuaMethod("SetPlayerSP", SetPlayerSP),
			new LuaMethod("LockPlayerSP", LockPlayerSP),
			new LuaMethod("SetPlayerHPByRatio", SetPlayerHPByRatio),
			new LuaMethod("SetPlayerSPByRatio", SetPlayerSPByRatio),
			new LuaMethod("SetPlayerFuryRatio", SetPlayerFuryRatio),
			new LuaMethod("SetPlayerFuryValue", SetPlayerFuryValue),
			new LuaMethod("MoveToNPC", MoveToNPC),
			new LuaMethod("EnablePlayerAI", EnablePlayerAI),
			new LuaMethod("EnableSelfPlayerAI", EnableSelfPlayerAI),
			new LuaMethod("SetSelfPlayerMoveSpeedLevel", SetSelfPlayerMoveSpeedLevel),
			new LuaMethod("StopMove", StopMove),
			new LuaMethod("OpenDialogue3D", OpenDialogue3D),
			new LuaMethod("OpenDialogue3DWithText", OpenDialogue3DWithText),
			new LuaMethod("GetSelfPlayerPetObjName", GetSelfPlayerPetObjName),
			new LuaMethod("ShowSelfGoldTips", ShowSelfGoldTips),
			new LuaMethod("HideSelfGoldTips", HideSelfGoldTips),
			new LuaMethod("GetSelfHPRatio", GetSelfHPRatio),
			new LuaMethod("GetSelfHPValue", GetSelfHPValue),
			new LuaMethod("OnSelfHPRatioLower", OnSelfHPRatioLower),
			new LuaMethod("GetStatusEffectNameOfSelfAttackEffect", GetStatusEffectNameOfSelfAttackEffect),
			new LuaMethod("RegisterSelfAttackEnhancement", RegisterSelfAttackEnhancement),
			new LuaMethod("RegisterSelfCritRatioEnhancement", RegisterSelfCritRatioEnhancement),
			new LuaMethod("RegisterSelfDamBonusEnhancement", RegisterSelfDamBonusEnhancement),
			new LuaMethod("UnregisterSelfEnhancement", UnregisterSelfEnhancement),
			new LuaMethod("SetRidingStatus", SetRidingStatus),
			new LuaMethod("SetRidingUIByCharacter", SetRidingUIByCharacter),
			new LuaMethod("GetRidingTimeRemainingRatio", GetRidingTimeRemainingRatio),
			new LuaMethod("ForceSyncState", ForceSyncState),
			new LuaMethod("ChangePlayerStateByID", ChangePlayerStateByID),
			new LuaMethod("GetPlayerByID", GetPlayerByID),
			new LuaMethod("GetOwnerName", GetOwnerName),
			new LuaMethod("SetPlayerBathInfo", SetPlayerBathInfo),
			new LuaMethod("New", _CreateCharacterHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Installs the whole array under the "CharacterHelper" library name, so a Lua call such as
		// CharacterHelper.IsDead(name) lands in the IsDead entry further down.
		LuaScriptMgr.RegisterLib(L, "CharacterHelper", regs);
	}

	/// <summary>
	/// Computed once when the wrapper type is initialised and reused by GetClassType, so each call
	/// pushes the same Type object.
	/// </summary>
	static Type classType = typeof(CharacterHelper);

	/// <summary>
	/// The MonoPInvokeCallback attribute lets this static method be marshalled as a native Lua C
	/// function under ahead-of-time compilation; each entry added to the table needs it.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateCharacterHelper(IntPtr L)
	{
		// CharacterHelper is used only through static members, so a Lua call to
		// CharacterHelper.New() raises a Lua error with this message instead of building an
		// object; luaL_error does not return normally, and the return below only satisfies the
		// compiler.
		LuaDLL.luaL_error(L, "CharacterHelper class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// Pushes the System.Type of CharacterHelper so Lua code can pass it to other
		// reflection-style bridge calls; the 1 returned tells Lua one value was left on the stack.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int QuerySceneTransforms(IntPtr L)
	{
		// The count given to CheckArgsCount matches the number of stack slots read below, so
		// adding a parameter means changing both this number and the reads.
		LuaScriptMgr.CheckArgsCount(L, 1);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		// The LuaTable built by CharacterHelper is pushed back as-is, so the Lua caller receives
		// the same table object and returning 1 reports that one result.
		LuaTable o = CharacterHelper.QuerySceneTransforms(tag);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int QueryTransforms(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Argument 1 is fetched as a Unity object of type Transform and cast; argument 2 is the
		// string passed on with it to the lookup.
		UnityEngine.Transform root = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Transform));
		string tag = LuaScriptMgr.GetLuaString(L, 2);
		LuaTable o = CharacterHelper.QueryTransforms(root, tag);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ScaleCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// Lua numbers arrive as double and are narrowed to float here, so very large or very
		// precise values lose precision before reaching ScaleCharacter.
		float scale = (float)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.ScaleCharacter(target,scale);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCharacterScale(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Same argument layout as ScaleCharacter, a GameObject and a number narrowed to float, but
		// it forwards to a separate CharacterHelper member.
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		float scale = (float)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.SetCharacterScale(target,scale);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPosition(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The second argument is a string, not a vector; it is forwarded unchanged and
		// CharacterHelper decides how it is used to place the target.
		string name = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.SetPosition(target,name);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetRotation(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		string name = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.SetRotation(target,name);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetTransform(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// Shares the GameObject-plus-string layout of SetPosition and SetRotation; only the
		// CharacterHelper member called differs.
		string name = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.SetTransform(target,name);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RotateXByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The angle is narrowed from Lua's double to float; nothing here clamps or wraps it, so
		// 450 reaches RotateXByCharacter as 450.
		float angle = (float)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.RotateXByCharacter(target,angle);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RotateX(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// String-keyed counterpart of RotateXByCharacter: the target is named by a Lua string
		// instead of being passed as a GameObject.
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		float angle = (float)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.RotateX(obj,angle);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerPositionSafe(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// GetVector3 reads argument 2 as a Unity Vector3 value, which is copied into this struct
		// before the call.
		UnityEngine.Vector3 position = LuaScriptMgr.GetVector3(L, 2);
		CharacterHelper.SetPlayerPositionSafe(obj,position);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerPosition(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// Same arguments as SetPlayerPositionSafe, forwarded to a separate CharacterHelper member.
		UnityEngine.Vector3 position = LuaScriptMgr.GetVector3(L, 2);
		CharacterHelper.SetPlayerPosition(obj,position);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPlayerPosition(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// Vector3 is a struct, so the value pushed to Lua is a copy of the returned position;
		// changing it in Lua does not move the object.
		UnityEngine.Vector3 o = CharacterHelper.GetPlayerPosition(obj);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerRotation(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// GetQuaternion converts argument 2 into a Unity Quaternion struct before the call.
		UnityEngine.Quaternion rotation = LuaScriptMgr.GetQuaternion(L, 2);
		CharacterHelper.SetPlayerRotation(obj,rotation);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPlayerRotation(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// The returned rotation is pushed by value; the 1 returned reports that one value was left
		// on the stack.
		UnityEngine.Quaternion o = CharacterHelper.GetPlayerRotation(obj);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableGravity(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// GetBoolean reads argument 2 as a Lua boolean and passes it through unchanged.
		bool flag = LuaScriptMgr.GetBoolean(L, 2);
		CharacterHelper.EnableGravity(obj,flag);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RandomPosition(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// One string argument and no result; returning 0 tells Lua that nothing was pushed.
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		CharacterHelper.RandomPosition(obj);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetCharacterObjName(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The GameObject goes in and a string comes out, the reverse direction of the string-keyed
		// entries below that take a name and act on it.
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		string o = CharacterHelper.GetCharacterObjName(target);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetAttribute(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		string attrName = LuaScriptMgr.GetLuaString(L, 2);
		// Three arguments: the object name, the attribute name and the value, which is narrowed
		// from double to float.
		float value = (float)LuaScriptMgr.GetNumber(L, 3);
		CharacterHelper.SetAttribute(obj,attrName,value);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetAttribute(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		string attrName = LuaScriptMgr.GetLuaString(L, 2);
		// Mirror of SetAttribute without the value; the float result is pushed back as a Lua
		// number.
		float o = CharacterHelper.GetAttribute(obj, attrName);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerState(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		string stateName = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.SetPlayerState(obj,stateName);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetCharacterState(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// The string returned by CharacterHelper is pushed as the single result.
		string o = CharacterHelper.GetCharacterState(obj);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsDead(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// The boolean result becomes a Lua boolean, so Lua code can test it directly in an if.
		bool o = CharacterHelper.IsDead(obj);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ChangeStateByNameByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		string stateName = LuaScriptMgr.GetLuaString(L, 2);
		// Reads the same GameObject-plus-state-name pair as the OnDiff variant below; the two
		// differ only in which CharacterHelper member receives them.
		CharacterHelper.ChangeStateByNameByCharacter(target,stateName);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ChangeStateByNameByCharacterOnDiff(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		string stateName = LuaScriptMgr.GetLuaString(L, 2);
		// Argument layout matches ChangeStateByNameByCharacter; the choice between the two is made
		// entirely inside CharacterHelper.
		CharacterHelper.ChangeStateByNameByCharacterOnDiff(target,stateName);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ChangeStateByName(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		string stateName = LuaScriptMgr.GetLuaString(L, 2);
		// Name-keyed form of the state change: the target is given as a string rather than a
		// GameObject.
		CharacterHelper.ChangeStateByName(obj,stateName);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetInitialStateNameByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		string stateName = LuaScriptMgr.GetLuaString(L, 2);
		// GameObject-keyed counterpart of SetInitialStateName just below.
		CharacterHelper.SetInitialStateNameByCharacter(target,stateName);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetInitialStateName(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		string stateName = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.SetInitialStateName(obj,stateName);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetReplicationRoomRouteID(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The Lua number is truncated toward zero by the int cast, so 3.9 becomes 3 and -3.9
		// becomes -3 before reaching SetReplicationRoomRouteID.
		int routeID = (int)LuaScriptMgr.GetNumber(L, 1);
		CharacterHelper.SetReplicationRoomRouteID(routeID);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadStatesSetConfig(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Argument 1 is the config name; argument 2 may be either a Lua function or a delegate
		// object, and the branch below turns either into a System.Action.
		string configName = LuaScriptMgr.GetLuaString(L, 1);
		System.Action callback;
		// The raw Lua type of argument 2 picks the conversion path, so both Lua closures and
		// delegates pushed from C# are accepted.
		LuaTypes funcType2 = LuaDLL.lua_type(L, 2);
		if (funcType2 != LuaTypes.LUA_TFUNCTION)
		{
			 // When argument 2 is not a Lua function it is read as a .NET object and cast to
			 // System.Action, so a C# delegate pushed earlier is passed through unwrapped.
			 callback = (System.Action)LuaScriptMgr.GetNetObject(L, 2, typeof(System.Action));
		}
		else
		{
			// A Lua function is wrapped in a LuaFunction reference, which the closure below
			// captures.
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 2);
			// The lambda adapts the LuaFunction to System.Action; each invocation calls the Lua
			// function with no arguments and ignores anything it returns.
			callback = () =>
			{
				func.Call();
			};
		}
		// Receives the callback in whichever of the two forms above was built; the entry itself
		// returns no values.
		CharacterHelper.LoadStatesSetConfig(configName,callback);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ResetCharacterNetworkRole(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// Both arguments are strings, the object name and the role, forwarded as-is.
		string role = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.ResetCharacterNetworkRole(obj,role);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ResetAllCharacterNetworkRole(IntPtr L)
	{
		// Takes no arguments; the count is still checked so stray arguments from Lua are caught
		// here.
		LuaScriptMgr.CheckArgsCount(L, 0);
		CharacterHelper.ResetAllCharacterNetworkRole();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetIsHostClient(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// A single boolean is forwarded to SetIsHostClient.
		bool isHost = LuaScriptMgr.GetBoolean(L, 1);
		CharacterHelper.SetIsHostClient(isHost);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableCharacterSync(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Both booleans are read in stack order, so the Lua call's first argument becomes
		// firstFlag and its second becomes secondFlag.
		bool firstFlag = LuaScriptMgr.GetBoolean(L, 1);
		bool secondFlag = LuaScriptMgr.GetBoolean(L, 2);
		CharacterHelper.EnableCharacterSync(firstFlag,secondFlag);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RegisterSyncNetEvents(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		CharacterHelper.RegisterSyncNetEvents();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetLatency(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Truncated to int like the route ID, so a latency of 120.7 reaches SetLatency as 120.
		int latency = (int)LuaScriptMgr.GetNumber(L, 1);
		CharacterHelper.SetLatency(latency);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsMaster(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// Same one-string input and boolean output as IsSlave just below.
		bool o = CharacterHelper.IsMaster(obj);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsSlave(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		bool o = CharacterHelper.IsSlave(obj);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReceiveCustomRoomMessage(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The message stays a LuaTable reference; its fields are not read or converted here.
		LuaTable message = LuaScriptMgr.GetLuaTable(L, 1);
		CharacterHelper.ReceiveCustomRoomMessage(message);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ChangeCharacterHPByRatio(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// The ratio is narrowed to float; no range check is made here, so values outside 0 to 1
		// reach ChangeCharacterHPByRatio unchanged.
		float hpRatio = (float)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.ChangeCharacterHPByRatio(obj,hpRatio);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ChangeCharacterHPByValue(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// Value-based counterpart of ChangeCharacterHPByRatio with the same argument layout.
		float value = (float)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.ChangeCharacterHPByValue(obj,value);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnAttribChange(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string attrName = LuaScriptMgr.GetLuaString(L, 1);
		// Unlike LoadStatesSetConfig, the callback stays a LuaFunction and is not wrapped in a
		// System.Action, so CharacterHelper receives the Lua function reference itself.
		LuaFunction callback = LuaScriptMgr.GetLuaFunction(L, 2);
		CharacterHelper.OnAttribChange(attrName,callback);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMonsterType(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		// Takes a string and pushes back the string returned by GetMonsterType.
		string o = CharacterHelper.GetMonsterType(tag);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetHeadInfo(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		// The bone is read as a Transform from argument 2 and the size flag as a boolean from
		// argument 3.
		UnityEngine.Transform boneTransform = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		bool largeType = LuaScriptMgr.GetBoolean(L, 3);
		// The boolean returned by SetHeadInfo is pushed back, so Lua can see the result of the
		// call.
		bool o = CharacterHelper.SetHeadInfo(tag,boneTransform,largeType);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetHeadInfoByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		UnityEngine.Transform boneTransform = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		bool largeType = LuaScriptMgr.GetBoolean(L, 3);
		// GameObject-keyed form of SetHeadInfo with the same bone, flag and boolean result.
		bool o = CharacterHelper.SetHeadInfoByCharacter(target,boneTransform,largeType);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetHeadIcon(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		string head = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.SetHeadIcon(tag,head);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetHeadIconByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The head value is a plain string passed through unchanged.
		string head = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.SetHeadIconByCharacter(target,head);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPlayerID(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// The int result is pushed as a Lua number.
		int o = CharacterHelper.GetPlayerID(obj);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMonsterID(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		int o = CharacterHelper.GetMonsterID(obj);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPlayerObjNameByID(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The id is truncated to int before the lookup, so 7.5 is looked up as 7.
		int id = (int)LuaScriptMgr.GetNumber(L, 1);
		string o = CharacterHelper.GetPlayerObjNameByID(id);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPlayerObjByID(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		int id = (int)LuaScriptMgr.GetNumber(L, 1);
		// Pushes the GameObject returned for the id as the single result.
		UnityEngine.GameObject o = CharacterHelper.GetPlayerObjByID(id);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetFloatingTextName(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		string name = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.SetFloatingTextName(obj,name);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetFloatingTextGuildInfo(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		string guildInfo = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.SetFloatingTextGuildInfo(obj,guildInfo);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LevelUp(IntPtr L)
	{
		// No arguments in and no result out; the call acts only on state held by CharacterHelper.
		LuaScriptMgr.CheckArgsCount(L, 0);
		CharacterHelper.LevelUp();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetupCustomizationByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// Argument 2 must be a table and argument 3 a function; both are forwarded unconverted as
		// LuaTable and LuaFunction references.
		LuaTable indices = LuaScriptMgr.GetLuaTable(L, 2);
		LuaFunction del = LuaScriptMgr.GetLuaFunction(L, 3);
		Resource[] o = CharacterHelper.SetupCustomizationByCharacter(target,indices,del);
		// PushArray sends the returned Resource array to Lua as one value, so the function still
		// reports one result.
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetupCustomization(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		LuaTable indices = LuaScriptMgr.GetLuaTable(L, 2);
		LuaFunction del = LuaScriptMgr.GetLuaFunction(L, 3);
		// String-keyed counterpart of SetupCustomizationByCharacter with the same table, function
		// and array result.
		Resource[] o = CharacterHelper.SetupCustomization(tag,indices,del);
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMainWeaponRootByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The Transform returned for the GameObject is pushed as the single result.
		UnityEngine.Transform o = CharacterHelper.GetMainWeaponRootByCharacter(target);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadExternAI(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The LuaFunction is forwarded as a reference for LoadExternAI; this entry does not call
		// it.
		LuaFunction del = LuaScriptMgr.GetLuaFunction(L, 2);
		CharacterHelper.LoadExternAI(target,del);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableMainWeaponByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject obj = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		bool flag = LuaScriptMgr.GetBoolean(L, 2);
		// The GameObject and boolean are forwarded in stack order.
		CharacterHelper.EnableMainWeaponByCharacter(obj,flag);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnCurrentPetChanged(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string petId = LuaScriptMgr.GetLuaString(L, 1);
		Resource o = CharacterHelper.OnCurrentPetChanged(petId);
		// PushObject is used for the single Resource result, unlike the PushArray calls used for
		// Resource arrays.
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableCurrentPet(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		bool flag = LuaScriptMgr.GetBoolean(L, 2);
		// A string tag and a boolean flag, forwarded in stack order.
		CharacterHelper.EnableCurrentPet(tag,flag);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnCurrentGuardianPetChanged(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string petId = LuaScriptMgr.GetLuaString(L, 1);
		CharacterHelper.OnCurrentGuardianPetChanged(petId);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnCurrentPetLevelUp(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string petId = LuaScriptMgr.GetLuaString(L, 1);
		CharacterHelper.OnCurrentPetLevelUp(petId);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnHealballPicked(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		// Forwards the one string argument and pushes nothing.
		CharacterHelper.OnHealballPicked(tag);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCharacterTeam(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		// The team number is truncated to int, so 2.0 and 2.9 both reach SetCharacterTeam as 2.
		int team = (int)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.SetCharacterTeam(tag,team);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCharacterObjcectTeam(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// GameObject-keyed form of SetCharacterTeam; the spelling of the C# name is kept because
		// the Lua key in Register uses the same spelling.
		int team = (int)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.SetCharacterObjcectTeam(target,team);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetCharacterTeam(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		int o = CharacterHelper.GetCharacterTeam(tag);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetCharacterObjcectTeam(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The int returned for the GameObject is pushed as a Lua number.
		int o = CharacterHelper.GetCharacterObjcectTeam(target);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCharacterFactionPK(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		CharacterHelper.SetCharacterFactionPK(tag);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCharacterObjectFactionPK(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// A single GameObject argument with no result.
		CharacterHelper.SetCharacterObjectFactionPK(target);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCharacterFloatingNameColor(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		// GetColor converts argument 2 into a Unity Color struct before the call.
		UnityEngine.Color color = LuaScriptMgr.GetColor(L, 2);
		CharacterHelper.SetCharacterFloatingNameColor(tag,color);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsPlayer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Argument 1 is fetched as a FightableCharacter component rather than a GameObject or a
		// name, unlike most entries here.
		FightableCharacter target = (FightableCharacter)LuaScriptMgr.GetUnityObject(L, 1, typeof(FightableCharacter));
		bool o = CharacterHelper.IsPlayer(target);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsMonster(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		FightableCharacter target = (FightableCharacter)LuaScriptMgr.GetUnityObject(L, 1, typeof(FightableCharacter));
		bool o = CharacterHelper.IsMonster(target);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsSelfPlayer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		FightableCharacter target = (FightableCharacter)LuaScriptMgr.GetUnityObject(L, 1, typeof(FightableCharacter));
		// Same FightableCharacter input and boolean output as IsPlayer and IsMonster above.
		bool o = CharacterHelper.IsSelfPlayer(target);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsSelfPlayerOrGPet(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		FightableCharacter target = (FightableCharacter)LuaScriptMgr.GetUnityObject(L, 1, typeof(FightableCharacter));
		bool o = CharacterHelper.IsSelfPlayerOrGPet(target);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetAIActive(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		bool act = LuaScriptMgr.GetBoolean(L, 2);
		// The boolean is forwarded as the activity flag for SetAIActive.
		CharacterHelper.SetAIActive(tag,act);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LockCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		bool flag = LuaScriptMgr.GetBoolean(L, 2);
		CharacterHelper.LockCharacter(obj,flag);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LockCharacterAI(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		bool flag = LuaScriptMgr.GetBoolean(L, 2);
		CharacterHelper.LockCharacterAI(obj,flag);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LockAllCharactersAI(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The single boolean is forwarded; no target name is read, unlike LockCharacterAI.
		bool flag = LuaScriptMgr.GetBoolean(L, 1);
		CharacterHelper.LockAllCharactersAI(flag);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DestroyCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The name string is forwarded; nothing is pushed back.
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		CharacterHelper.DestroyCharacter(obj);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerLuaDataByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject obj = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The table is passed to SetPlayerLuaDataByCharacter as a LuaTable reference, without
		// copying its fields.
		LuaTable playerInfo = LuaScriptMgr.GetLuaTable(L, 2);
		CharacterHelper.SetPlayerLuaDataByCharacter(obj,playerInfo);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerInfoByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		UnityEngine.GameObject obj = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		LuaTable playerInfo = LuaScriptMgr.GetLuaTable(L, 2);
		// Both tables are read as references in stack order: player info from argument 2, custom
		// indices from argument 3.
		LuaTable customIndices = LuaScriptMgr.GetLuaTable(L, 3);
		CharacterHelper.SetPlayerInfoByCharacter(obj,playerInfo,customIndices);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerInfo(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		LuaTable playerInfo = LuaScriptMgr.GetLuaTable(L, 2);
		// String-keyed form of SetPlayerInfoByCharacter with the same two tables.
		LuaTable customIndices = LuaScriptMgr.GetLuaTable(L, 3);
		CharacterHelper.SetPlayerInfo(tag,playerInfo,customIndices);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerGenderByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The gender value is truncated to int before the call.
		int gender = (int)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.SetPlayerGenderByCharacter(target,gender);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TeleportCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The destination is read as a Vector3 and passed by value.
		UnityEngine.Vector3 position = LuaScriptMgr.GetVector3(L, 2);
		CharacterHelper.TeleportCharacter(target,position);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TeleportPlayerAndPet(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// Same argument layout as TeleportCharacter, forwarded to a separate CharacterHelper
		// member.
		UnityEngine.Vector3 position = LuaScriptMgr.GetVector3(L, 2);
		CharacterHelper.TeleportPlayerAndPet(target,position);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowShadowByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject character = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The GameObject and boolean are forwarded in stack order.
		bool show = LuaScriptMgr.GetBoolean(L, 2);
		CharacterHelper.ShowShadowByCharacter(character,show);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowShadow(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		bool show = LuaScriptMgr.GetBoolean(L, 2);
		CharacterHelper.ShowShadow(tag,show);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		// String-keyed form taking a name and a visibility flag.
		bool show = LuaScriptMgr.GetBoolean(L, 2);
		CharacterHelper.ShowCharacter(obj,show);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CreateCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		// The function is kept as a LuaFunction reference and forwarded with the tag; this entry
		// pushes nothing, so any result reaches Lua only through that function.
		LuaFunction anim = LuaScriptMgr.GetLuaFunction(L, 2);
		CharacterHelper.CreateCharacter(tag,anim);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CreateUIAvatar(IntPtr L)
	{
		// Four arguments in fixed order: parent Transform, skin string, show flag and the
		// LuaFunction to forward.
		LuaScriptMgr.CheckArgsCount(L, 4);
		UnityEngine.Transform parentTr = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Transform));
		string skin = LuaScriptMgr.GetLuaString(L, 2);
		bool show = LuaScriptMgr.GetBoolean(L, 3);
		LuaFunction del = LuaScriptMgr.GetLuaFunction(L, 4);
		CharacterHelper.CreateUIAvatar(parentTr,skin,show,del);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int BindUIAvatarToRoot(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		UnityEngine.GameObject obj = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The GameObject, the parent Transform and the flag are forwarded in that order.
		UnityEngine.Transform parentTr = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		bool show = LuaScriptMgr.GetBoolean(L, 3);
		CharacterHelper.BindUIAvatarToRoot(obj,parentTr,show);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PreloadFXs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction call = LuaScriptMgr.GetLuaFunction(L, 1);
		// The Resource array is pushed as one Lua value, so returning 1 matches the single push.
		Resource[] o = CharacterHelper.PreloadFXs(call);
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PreloadStatusEffectsFXs(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction call = LuaScriptMgr.GetLuaFunction(L, 1);
		// Same shape as PreloadFXs, forwarded to a separate CharacterHelper member.
		Resource[] o = CharacterHelper.PreloadStatusEffectsFXs(call);
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlayFX(IntPtr L)
	{
		// PlayFX has two C# overloads, so the argument count is read directly with lua_gettop
		// instead of using CheckArgsCount, and the branches below choose the overload from it.
		int count = LuaDLL.lua_gettop(L);

		if (count == 3)
		{
			// The three-argument form takes only the effect name, the source name and the loop
			// flag.
			string effect = LuaScriptMgr.GetLuaString(L, 1);
			string source = LuaScriptMgr.GetLuaString(L, 2);
			bool loop = LuaScriptMgr.GetBoolean(L, 3);
			CharacterHelper.PlayFX(effect,source,loop);
			return 0;
		}
		else if (count == 8)
		{
			// The eight-argument form reads the same effect and source strings, then a frame
			// number, a behaviour string, the loop flag and three vectors; its positions differ
			// from the short form, so loop is argument 5 here rather than 3.
			string effect = LuaScriptMgr.GetLuaString(L, 1);
			string source = LuaScriptMgr.GetLuaString(L, 2);
			// The frame number is truncated to int, so 12.6 becomes 12.
			int frame = (int)LuaScriptMgr.GetNumber(L, 3);
			string behavior = LuaScriptMgr.GetLuaString(L, 4);
			bool loop = LuaScriptMgr.GetBoolean(L, 5);
			// Position, rotation and scale are each read as a Vector3; rotation arrives as a
			// vector rather than a Quaternion and is forwarded in that form.
			UnityEngine.Vector3 pos = LuaScriptMgr.GetVector3(L, 6);
			UnityEngine.Vector3 rot = LuaScriptMgr.GetVector3(L, 7);
			UnityEngine.Vector3 scale = LuaScriptMgr.GetVector3(L, 8);
			CharacterHelper.PlayFX(effect,source,frame,behavior,loop,pos,rot,scale);
			return 0;
		}
		else
		{
			// Any count other than 3 or 8, including 0, raises a Lua error naming the method
			// instead of calling either overload.
			LuaDLL.luaL_error(L, "invalid arguments to method: CharacterHelper.PlayFX");
		}
		// Reached only by the compiler's path analysis, because luaL_error does not return
		// normally; each successful branch has already returned 0.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlaySound(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string obj = LuaScriptMgr.GetLuaString(L, 1);
		string sound = LuaScriptMgr.GetLuaString(L, 2);
		// The third argument is narrowed to float and forwarded after the two strings.
		float value = (float)LuaScriptMgr.GetNumber(L, 3);
		CharacterHelper.PlaySound(obj,sound,value);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ModifyMonsterInitDataByFactors(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		// The init data stays a LuaTable reference forwarded with the tag.
		LuaTable initData = LuaScriptMgr.GetLuaTable(L, 2);
		CharacterHelper.ModifyMonsterInitDataByFactors(tag,initData);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TeleportToNearestPlayer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The avatar id is truncated to int before the call.
		int targetAvatarID = (int)LuaScriptMgr.GetNumber(L, 1);
		CharacterHelper.TeleportToNearestPlayer(targetAvatarID);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RelivePlayer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Unlike the other id arguments in this file, this one keeps the full double with no int
		// cast, so a fractional value such as 4.5 reaches RelivePlayer unchanged.
		double id = LuaScriptMgr.GetNumber(L, 1);
		CharacterHelper.RelivePlayer(id);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReliveAllPlayers(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// Takes no arguments and pushes nothing.
		CharacterHelper.ReliveAllPlayers();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UpdatePlayerInfo(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The id is truncated to int and the info table is forwarded as a reference.
		int id = (int)LuaScriptMgr.GetNumber(L, 1);
		LuaTable info = LuaScriptMgr.GetLuaTable(L, 2);
		CharacterHelper.UpdatePlayerInfo(id,info);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerHP(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The single number is narrowed to float; it names no target, unlike the string-keyed HP
		// changes above.
		float value = (float)LuaScriptMgr.GetNumber(L, 1);
		CharacterHelper.SetPlayerHP(value);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerSP(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		float value = (float)LuaScriptMgr.GetNumber(L, 1);
		CharacterHelper.SetPlayerSP(value);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LockPlayerSP(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// A single boolean forwarded to LockPlayerSP.
		bool flag = LuaScriptMgr.GetBoolean(L, 1);
		CharacterHelper.LockPlayerSP(flag);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerHPByRatio(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The ratio is narrowed to float without clamping before the call.
		float ratio = (float)LuaScriptMgr.GetNumber(L, 1);
		CharacterHelper.SetPlayerHPByRatio(ratio);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerSPByRatio(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		float ratio = (float)LuaScriptMgr.GetNumber(L, 1);
		CharacterHelper.SetPlayerSPByRatio(ratio);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerFuryRatio(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		float ratio = (float)LuaScriptMgr.GetNumber(L, 1);
		CharacterHelper.SetPlayerFuryRatio(ratio);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerFuryValue(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Value-based counterpart of SetPlayerFuryRatio with one float argument.
		float value = (float)LuaScriptMgr.GetNumber(L, 1);
		CharacterHelper.SetPlayerFuryValue(value);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int MoveToNPC(IntPtr L)
	{
		// MoveToNPC has two C# overloads that differ only in the callback type, so the entry reads
		// the count and then checks the argument types to pick one.
		int count = LuaDLL.lua_gettop(L);

		// CheckTypes tests arguments 1 to 3 against string, string and LuaFunction; this test is
		// tried first, so an argument that passes it is handled here and not by the System.Action
		// branch.
		if (count == 3 && LuaScriptMgr.CheckTypes(L, 1, typeof(string), typeof(string), typeof(LuaInterface.LuaFunction)))
		{
			string obj = LuaScriptMgr.GetString(L, 1);
			string npc = LuaScriptMgr.GetString(L, 2);
			// The third argument is forwarded as a LuaFunction, choosing the LuaFunction overload
			// of MoveToNPC.
			LuaInterface.LuaFunction callback = LuaScriptMgr.ToLuaFunction(L, 3);
			CharacterHelper.MoveToNPC(obj, npc, callback);
			return 0;
		}
		else if (count == 3 && LuaScriptMgr.CheckTypes(L, 1, typeof(string), typeof(string), typeof(System.Action)))
		{
			// This branch runs when the third argument matches System.Action instead of
			// LuaFunction, and it builds an Action before calling the other overload.
			string obj = LuaScriptMgr.GetString(L, 1);
			string npc = LuaScriptMgr.GetString(L, 2);
			// Starts as null and is assigned on both paths below before the call.
			System.Action callback = null;
			LuaTypes funcType3 = LuaDLL.lua_type(L, 3);
			// As in LoadStatesSetConfig, the raw Lua type decides whether the value is read as an
			// object or wrapped from a Lua function.
			if (funcType3 != LuaTypes.LUA_TFUNCTION)
			{
				 // Here the object is fetched with GetLuaObject and cast, while
				 // LoadStatesSetConfig uses GetNetObject with an explicit type for the same
				 // purpose.
				 callback = (System.Action)LuaScriptMgr.GetLuaObject(L, 3);
			}
			else
			{
				LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 3);
				// The closure captures the LuaFunction and calls it with no arguments each time
				// the Action runs, ignoring any Lua return values.
				callback = () =>
				{
					func.Call();
				};
			}
			// Because callback is typed System.Action, this call binds to the Action overload of
			// MoveToNPC.
			CharacterHelper.MoveToNPC(obj, npc, callback);
			return 0;
		}
		else
		{
			// Raised for any count other than 3 and for three arguments whose types match neither
			// check.
			LuaDLL.luaL_error(L, "invalid arguments to method: CharacterHelper.MoveToNPC");
		}
		// Only the compiler needs this return; luaL_error does not return normally.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnablePlayerAI(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string tag = LuaScriptMgr.GetLuaString(L, 1);
		// The tag string and enabled flag are forwarded in stack order.
		bool enabled = LuaScriptMgr.GetBoolean(L, 2);
		CharacterHelper.EnablePlayerAI(tag,enabled);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableSelfPlayerAI(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Self-player form with no target name, only the flag.
		bool enabled = LuaScriptMgr.GetBoolean(L, 1);
		CharacterHelper.EnableSelfPlayerAI(enabled);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetSelfPlayerMoveSpeedLevel(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The speed level is truncated to int, so 2.9 reaches the call as 2.
		int level = (int)LuaScriptMgr.GetNumber(L, 1);
		CharacterHelper.SetSelfPlayerMoveSpeedLevel(level);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int StopMove(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The single string argument is forwarded as the player to stop.
		string player = LuaScriptMgr.GetLuaString(L, 1);
		CharacterHelper.StopMove(player);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OpenDialogue3D(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The id is truncated to int and forwarded with the dialogue string.
		int id = (int)LuaScriptMgr.GetNumber(L, 1);
		string dialogue = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.OpenDialogue3D(id,dialogue);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OpenDialogue3DWithText(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		int id = (int)LuaScriptMgr.GetNumber(L, 1);
		string txt = LuaScriptMgr.GetLuaString(L, 2);
		// The third argument is a boolean forwarded as the force flag after the id and text.
		bool force = LuaScriptMgr.GetBoolean(L, 3);
		CharacterHelper.OpenDialogue3DWithText(id,txt,force);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetSelfPlayerPetObjName(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// Takes no arguments and pushes the returned string as the one result.
		string o = CharacterHelper.GetSelfPlayerPetObjName();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowSelfGoldTips(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string title = LuaScriptMgr.GetLuaString(L, 1);
		// Title and content strings are forwarded in stack order; HideSelfGoldTips below takes no
		// arguments.
		string content = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.ShowSelfGoldTips(title,content);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int HideSelfGoldTips(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		CharacterHelper.HideSelfGoldTips();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetSelfHPRatio(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// The float result is pushed as a Lua number; no arguments are read.
		float o = CharacterHelper.GetSelfHPRatio();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetSelfHPValue(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// Same no-argument, one-float-result shape as GetSelfHPRatio.
		float o = CharacterHelper.GetSelfHPValue();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnSelfHPRatioLower(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The threshold is narrowed to float and the LuaFunction is forwarded as a reference for
		// OnSelfHPRatioLower.
		float ratio = (float)LuaScriptMgr.GetNumber(L, 1);
		LuaFunction call = LuaScriptMgr.GetLuaFunction(L, 2);
		CharacterHelper.OnSelfHPRatioLower(ratio,call);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetStatusEffectNameOfSelfAttackEffect(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The type code is truncated to int, and the string returned for it is pushed as the one
		// result.
		int type = (int)LuaScriptMgr.GetNumber(L, 1);
		string o = CharacterHelper.GetStatusEffectNameOfSelfAttackEffect(type);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RegisterSelfAttackEnhancement(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Key and value are forwarded in stack order, with the value narrowed to float; the two
		// entries below share this layout.
		string key = LuaScriptMgr.GetLuaString(L, 1);
		float value = (float)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.RegisterSelfAttackEnhancement(key,value);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RegisterSelfCritRatioEnhancement(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string key = LuaScriptMgr.GetLuaString(L, 1);
		float value = (float)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.RegisterSelfCritRatioEnhancement(key,value);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RegisterSelfDamBonusEnhancement(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string key = LuaScriptMgr.GetLuaString(L, 1);
		float value = (float)LuaScriptMgr.GetNumber(L, 2);
		CharacterHelper.RegisterSelfDamBonusEnhancement(key,value);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UnregisterSelfEnhancement(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Takes only the key string, matching the keys passed to the three Register entries above.
		string key = LuaScriptMgr.GetLuaString(L, 1);
		CharacterHelper.UnregisterSelfEnhancement(key);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetRidingStatus(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		bool isRiding = LuaScriptMgr.GetBoolean(L, 1);
		// The boolean and the LuaFunction reference are forwarded in stack order.
		LuaFunction call = LuaScriptMgr.GetLuaFunction(L, 2);
		CharacterHelper.SetRidingStatus(isRiding,call);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetRidingUIByCharacter(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.GameObject obj = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		// The riding value is read as a string, not a boolean, and forwarded with the GameObject.
		string riding = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.SetRidingUIByCharacter(obj,riding);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetRidingTimeRemainingRatio(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// No arguments; the float ratio is pushed as the single result.
		float o = CharacterHelper.GetRidingTimeRemainingRatio();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ForceSyncState(IntPtr L)
	{
		// Takes no arguments and pushes nothing.
		LuaScriptMgr.CheckArgsCount(L, 0);
		CharacterHelper.ForceSyncState();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ChangePlayerStateByID(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The id is truncated to int and forwarded with the state name.
		int id = (int)LuaScriptMgr.GetNumber(L, 1);
		string stateName = LuaScriptMgr.GetLuaString(L, 2);
		CharacterHelper.ChangePlayerStateByID(id,stateName);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetPlayerByID(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		int id = (int)LuaScriptMgr.GetNumber(L, 1);
		// The Player returned for the id is pushed with the general Push overload as the one
		// result.
		Player o = CharacterHelper.GetPlayerByID(id);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetOwnerName(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string pet = LuaScriptMgr.GetLuaString(L, 1);
		// Takes one string and pushes the string returned by GetOwnerName.
		string o = CharacterHelper.GetOwnerName(pet);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetPlayerBathInfo(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		// Three Unity objects are read by position: the target GameObject from argument 1 and the
		// left and right hand Transforms from arguments 2 and 3.
		UnityEngine.GameObject target = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		UnityEngine.Transform leftHand = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		UnityEngine.Transform rightHand = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Transform));
		CharacterHelper.SetPlayerBathInfo(target,leftHand,rightHand);
		return 0;
	}
}
