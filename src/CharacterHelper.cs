/*
 * Static helpers that let Lua code drive characters by name or by GameObject, taking LuaTable and
 * LuaFunction arguments. Most methods resolve a character through CharacterManager.GetCharacter,
 * fetch one component (Player, Character, FightableCharacter, Monster or AIBehaviors) and forward
 * the call; a missing object or component makes them do nothing or return a default such as 0, -1,
 * false or an empty string. Name-based methods often delegate to a matching ...ByCharacter or
 * ...Objcect... variant that works on the GameObject directly. Network sync settings are written
 * on the shared CharacterSyncManager.Instance, and the self* methods act on
 * CharacterManager.selfPlayer. Asset loads and customization finish asynchronously and report back
 * through callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using LuaInterface;
using System.Collections.Generic;

#region Character Related Tools

public static class CharacterHelper {
	/// <summary>
	/// Passes a null start so QueryTransforms resolves the root from the path with GameObject.Find,
	/// or falls back to the current level instance when the path has no slash.
	/// </summary>
	public static LuaTable QuerySceneTransforms(string regex) {
		return QueryTransforms(null, regex);
	}

	/// <summary>
	/// Splits the argument at its last '/': the part before is a root path and the part after is a
	/// regex tested against the name of every descendant of that root, inactive ones included.
	/// Matches go into a Lua table under 1-based integer keys. For "Env/Props/Tree_\d+", the root
	/// is "Env/Props" and the pattern is "Tree_\d+". IsMatch is unanchored, so "Tree_\d+" also
	/// matches "BigTree_12".
	/// </summary>
	public static LuaTable QueryTransforms(Transform fromObj, string regex) {
		// pattern: root/pattern
		var lastSlashUnique = regex.LastIndexOf('/');
		// With no slash, LastIndexOf returns -1, so the root is empty and Substring(0) keeps the
		// whole string as the pattern.
		var rootObjName = lastSlashUnique != -1 ? regex.Substring(0, lastSlashUnique) : string.Empty;
		regex = regex.Substring(lastSlashUnique + 1);

		if(rootObjName.Length > 0) {
			// Without a start transform the root path is searched scene-wide by GameObject.Find;
			// with one, it is resolved relative to that transform by Transform.Find.
			if(fromObj == null) {
				var rootObj = GameObject.Find(rootObjName);
				fromObj = rootObj != null ? rootObj.transform : null;
			} else {
				fromObj = fromObj.Find(rootObjName);
			}
		} else if(fromObj == null) {
			// Neither a root path nor a start transform was given, so the whole current level
			// instance is searched.
			fromObj = SceneManager.GetCurLevelInstance ().transform;
		}

		var transforms = UtilEx.NewLuaTable(0, 0);
		// An unresolved root yields an empty table and a warning rather than an exception.
		if(fromObj == null) {
			DebugEx.LogWarningFormatted("Unable to locate {0}", rootObjName);
			return transforms;
		}

		// GetComponentsInChildren also returns the Transform of fromObj itself, which the loop
		// skips; passing true includes inactive children.
		var comps = fromObj.GetComponentsInChildren<Transform>(true);
		// The Regex constructor throws ArgumentException for an invalid pattern, before any
		// matching starts.
		var rgx = new System.Text.RegularExpressions.Regex(regex);
		
		// Lua sequences start at 1, and index only grows on a match, so the table has no gaps.
		int index = 1;
		foreach(var comp in comps) {
			if(comp == fromObj) {
				continue;
			}
			var name = comp.gameObject.name;
			if(rgx.IsMatch(name)) {
				transforms[index++] = comp;
			}
		}
		
		return transforms;
	}
	
	/// <summary>
	/// Multiplies the current scale, so calls compound: scaling by 2 and then by 0.5 restores the
	/// original size.
	/// </summary>
	public static void ScaleCharacter(GameObject go, float scale)
	{
		go.transform.localScale *= scale;
	}
	
	/// <summary>
	/// Replaces the scale with a uniform one, discarding any non-uniform scale the object had.
	/// </summary>
	public static void SetCharacterScale(GameObject go, float scale)
	{
		go.transform.localScale = Vector3.one * scale;
	}
	
	/// <summary>
	/// Looks up a child named posName under the current level instance and copies only its world
	/// position; rotation is untouched. Nothing is logged when there is no level instance.
	/// </summary>
	public static void SetPosition(GameObject go, string posName)
	{
		GameObject scene = SceneManager.GetCurLevelInstance();
		if (scene != null)
		{
			GameObject pos = CommonExtern.FindChild(scene, posName);
			if (pos != null)
			{
				go.transform.position = pos.transform.position;
			} else
			{
				DebugEx.LogErrorFormatted("Failed to find game object [{0}] in scene [{1}]" , posName, scene.name);
			}
		}
	}
	
	/// <summary>
	/// Same lookup as SetPosition, but copies only the world rotation of the named marker.
	/// </summary>
	public static void SetRotation(GameObject go, string rotationName)
	{
		GameObject scene = SceneManager.GetCurLevelInstance();
		if (scene != null)
		{
			GameObject rot = CommonExtern.FindChild(scene, rotationName);
			if (rot != null)
			{
				go.transform.rotation = rot.transform.rotation;
			}
			else
			{
				DebugEx.LogErrorFormatted("Failed to find game object [{0}] in scene [{1}]" , rotationName, scene.name);
			}
		}
	}
	
	/// <summary>
	/// Unlike SetPosition and SetRotation, finds the target through SceneManager.FindObject and
	/// copies its whole transform with CommonExtern.CopyFrom, passing true as the third argument.
	/// </summary>
	public static void SetTransform(GameObject go, string trName)
	{
		GameObject tr = SceneManager.FindObject(trName);
		// Unity's implicit bool conversion is false for both null and destroyed objects.
		if(tr) {
			CommonExtern.CopyFrom(go.transform, tr.transform, true);
		}
		else
		{
			DebugEx.LogErrorFormatted("Failed to find game object [{0}] in scene [{1}]" , trName, SceneManager.GetCurLevelName());
		}
	}
	
	/// <summary>
	/// Transform.Rotate takes degrees, so x is a yaw of x degrees about the object's own up axis.
	/// </summary>
	public static void RotateXByCharacter(GameObject go, float x)
	{
		go.transform.Rotate(Vector3.up, x, Space.Self);
	}
	
	/// <summary>
	/// Does nothing when no character is registered under the name.
	/// </summary>
	public static void RotateX(string name, float x)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			RotateXByCharacter(go, x);
		}
	}
	
	/// <summary>
	/// Acts only on characters that carry a Player component and forwards to its SetPositionSafe.
	/// </summary>
	public static void SetPlayerPositionSafe(string name, Vector3 pos)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			Player player = go.GetComponent<Player>();
			if (player != null)
			{
				player.SetPositionSafe(pos);
			}
		}		
	}
	
	public static void SetPlayerPosition(string name, Vector3 pos)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			Player player = go.GetComponent<Player>();
			if (player != null)
			{
				player.SetPosition(pos);
			}
		}		
	}
	
	/// <summary>
	/// Returns Vector3.zero for an unknown name, which cannot be told apart from a character
	/// standing at the origin. It does not require a Player component.
	/// </summary>
	public static Vector3 GetPlayerPosition(string name)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			return go.transform.position;
		}
		
		return Vector3.zero;
	}
	
	/// <summary>
	/// Writes the rotation only when a Player component is present, while GetPlayerRotation reads
	/// any registered character.
	/// </summary>
	public static void SetPlayerRotation(string name, Quaternion rot)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			Player player = go.GetComponent<Player>();
			if (player != null)
			{
				player.transform.rotation = rot;
			}
		}		
	}
	
	/// <summary>
	/// Returns the identity rotation for an unknown name.
	/// </summary>
	public static Quaternion GetPlayerRotation(string name)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			return go.transform.rotation;
		}	
		
		return Quaternion.identity;
	}
	
	/// <summary>
	/// Acts only on characters that have a CharacterMoveAgent.
	/// </summary>
	public static void EnableGravity(string name, bool enableGravity)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			CharacterMoveAgent moveAgent = go.GetComponent<CharacterMoveAgent>();
			if (moveAgent != null)
			{
				moveAgent.EnableGravity(enableGravity);
			}
		}	
	}
	
	/// <summary>
	/// Random.Range for floats includes both ends, so x moves by a value in [-1, 1] and y and z
	/// stay the same. With x = 5 and span = -0.3, the new x is 4.7.
	/// </summary>
	public static void RandomPosition(string name)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			float span = UnityEngine.Random.Range(-1.0f, 1.0f);
			Vector3 pos = go.transform.position;
			pos.x += span;
			go.transform.position = pos;
		}
	}
	
	public static string GetCharacterObjName(GameObject go) {
		return go.name;
	}
	
	public static void SetAttribute(string name, string attribName, float amount)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			Character ch = go.GetComponent<Character>();
			if (ch != null)
			{
			}
		}
	}
	
	public static float GetAttribute(string name, string attribName)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		float value = 0;
		if (go != null)
		{
			Character ch = go.GetComponent<Character>();
			if (ch != null)
			{
			}
		}
		
		return value;
	}
	

	
	/// <summary>
	/// Uses the Player's own state change with false as the second argument, not the AIBehaviors
	/// path used by ChangeStateByName.
	/// </summary>
	public static void SetPlayerState(string name, string state)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			Player chPlayer = go.GetComponent<Player>();
			if (chPlayer != null)
			{
				chPlayer.ChangeStateByName(state, false);
			}
		}
	}

	/// <summary>
	/// Returns an empty string when the character or its Character component is missing.
	/// </summary>
	public static string GetCharacterState(string name) {
		GameObject go = CharacterManager.GetCharacter (name);
		string stateName = string.Empty;
		if (go != null) {
			Character ch = go.GetComponent<Character>();
			if (ch != null) {
				stateName = ch.GetCurrentStateName ();
			}
		}
		return stateName;         
	}

	/// <summary>
	/// False covers both a missing character or component and a living one.
	/// </summary>
	public static bool IsDead(string name)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if(go != null){
			var fightCharacter = go.GetComponent<FightableCharacter>();
			if(fightCharacter!=null){
				return fightCharacter.isDead;
			}
		}
		return false;
	}
	
	// change ai state directly
	public static void ChangeStateByNameByCharacter(GameObject character, string stateName)
	{
		// The character must be non-null, because GetComponent is called on it directly. The state
		// change goes through AIBehaviors and passes null as the second argument.
		AIBehavior.AIBehaviors chAI = character.GetComponent<AIBehavior.AIBehaviors>();
		if (chAI != null)
		{
			chAI.ChangeActiveStateByName(stateName, null);
		}
	}
	
	public static void ChangeStateByNameByCharacterOnDiff(GameObject character, string stateName)
	{
		AIBehavior.AIBehaviors chAI = character.GetComponent<AIBehavior.AIBehaviors>();
		if (chAI != null)
		{
			// Switches only when there is no current state or its name differs, so repeated calls
			// with the same name do not re-enter the active state.
			if( chAI.currentState == null || chAI.currentState.name != stateName )
				chAI.ChangeActiveStateByName(stateName, null);
		}
	}
	
    // change ai state directly
    public static void ChangeStateByName(string name, string stateName)
    {
        GameObject go = CharacterManager.GetCharacter(name);
        if (go != null)
        {
			// Reaches AIBehaviors through the GameObject variant, so an unknown name is a silent
			// no-op.
			ChangeStateByNameByCharacter(go, stateName);
        }
    }
    
	/// <summary>
	/// Sets the initial state name on the Character component with false as the second argument.
	/// The character must be non-null.
	/// </summary>
	public static void SetInitialStateNameByCharacter(GameObject character, string stateName)
	{
		Character chCharacter = (Character)character.GetComponent<Character>();
		if (chCharacter != null)
		{
			chCharacter.SetInitialStateName(stateName, false);
		}
		
	}
	
	public static void SetInitialStateName(string name, string stateName)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			SetInitialStateNameByCharacter(go, stateName);
		}		
		
	}
	
	//synchronization

	public static void SetReplicationRoomRouteID(int id)
	{
		// Writes the route id straight into the manager's field; no validation happens here.
		CharacterSyncManager.Instance.__routeID = id;
	}
	
	public static void LoadStatesSetConfig(string configName, System.Action loaded)
	{
		CharacterStatesManager.LoadStatesSetConfig(configName, loaded);
	}
	
	public static void ResetCharacterNetworkRole(string name, string roleStr)
	{
		// Enum.Parse is case-sensitive and throws ArgumentException when roleStr names no Role
		// member, before the manager is touched.
		CharacterSyncAgent.Role role = (CharacterSyncAgent.Role)System.Enum.Parse(typeof(CharacterSyncAgent.Role), roleStr);
		CharacterSyncManager.Instance.ResetCharacterNetworkRole(name, role);
	}
	
	public static void ResetAllCharacterNetworkRole()
	{
		CharacterSyncManager.Instance.ResetAllCharacterNetworkRole();
	}
	
	public static void SetIsHostClient(bool v)
	{
		CharacterSyncManager.Instance.isHostClient = v;
	}
	
	/// <summary>
	/// Both flags are set together, so disabling sync also overwrites enableMandatorySync with the
	/// given value.
	/// </summary>
	public static void EnableCharacterSync(bool v, bool enableMandatorySync)
	{
		CharacterSyncManager.Instance.isEnabled = v;
		CharacterSyncManager.Instance.enableMandatorySync = enableMandatorySync;
	}
	
	public static void RegisterSyncNetEvents()
	{
		CharacterSyncManager.Instance.RegisterNetEvents();
	}
	
	public static void SetLatency(int v)
	{
		CharacterSyncManager.Instance.SetLatency(v);
	}
	
	/// <summary>
	/// A missing character or Character component gives false, so IsMaster and IsSlave can both be
	/// false for the same name.
	/// </summary>
	public static bool IsMaster(string name)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go == null)
		{
			return false;
		}
		
		Character ch = go.GetComponent<Character>();
		if (ch == null)
		{
			return false;
		}
		
		return ch.syncAgent.isMaster;
	}
	
	public static bool IsSlave(string name)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go == null)
		{
			return false;
		}
		
		Character ch = go.GetComponent<Character>();
		if (ch == null)
		{
			return false;
		}
		
		return ch.syncAgent.isSlave;
	}
	
	public static void ReceiveCustomRoomMessage(LuaTable data)
	{
		CharacterSyncManager.Instance.ReceiveCustomRoomMessage(data);
	}
	
	//attribute
	public static void ChangeCharacterHPByRatio(string name,float ratio){
		// The target HP is maxHP * ratio, and the difference from current HP goes to ChangeHP.
		// With maxHP 200, curHP 50 and ratio 0.5, the target is 100 and the difference passed is
		// 50.
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			var character = go.GetComponent<FightableCharacter>();
			if(character!=null){
				float diffHP = (float)character.maxHP * ratio - (float)character.curHP;
				character.ChangeHP(diffHP,null);
			}
		}
	}
	/// <summary>
	/// Passes the value straight to ChangeHP without relating it to max or current HP.
	/// </summary>
	public static void ChangeCharacterHPByValue(string name,float value){
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			var character = go.GetComponent<FightableCharacter>();
			if(character!=null){
				character.ChangeHP(value,null);
			}
		}
	}
	
	/// <summary>
	/// Each call subscribes a further anonymous handler, so calling twice makes func run twice per
	/// change. These handlers cannot be unsubscribed through this class.
	/// </summary>
	public static void OnAttribChange(string name,LuaFunction func)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			var character = go.GetComponent<Character>();
			if(character!=null){
				character.OnAttrChange += delegate(string goName, string attribName,float amount) {
					func.Call(goName,attribName,amount);
				};
			}
		}
	}
	
	/// <summary>
	/// Returns null, not an empty string, when the character or Monster component is missing.
	/// </summary>
	public static string GetMonsterType(string name){
		GameObject go = CharacterManager.GetCharacter (name);
		if (go != null) {
			Monster _monster =  go.GetComponent<Monster>();
			if(_monster!=null){
				return _monster.type;
			}
		}
		return null;
	}
	
	//shortcut methods for UI position
	public static bool SetHeadInfo(string name,Transform headInfo,bool ignoreLvFmt){
		// GetCharacter may return null; SetHeadInfoByCharacter handles that and returns false.
		return SetHeadInfoByCharacter(CharacterManager.GetCharacter(name),headInfo,ignoreLvFmt);
	}

	/// <summary>
	/// True only when a FightableCharacter received the head info.
	/// </summary>
	public static bool SetHeadInfoByCharacter(GameObject character,Transform headInfo,bool ignoreLvFmt){
		if (character != null) {
			FightableCharacter _character = character.GetComponent<FightableCharacter>();
			if(_character!=null){
				_character.SetHeadInfo(headInfo, ignoreLvFmt);	
				return true;
			}
		}
		return false;
	}
	
	public static void SetHeadIcon(string name,string headIcon){
		GameObject go = CharacterManager.GetCharacter (name);
		if (go != null) {
			SetHeadIconByCharacter(go,headIcon);
		}	
	}
	
	/// <summary>
	/// Calls GetComponent on character without a null check, so callers pass a non-null object, as
	/// SetHeadIcon does.
	/// </summary>
	public static void SetHeadIconByCharacter(GameObject character,string headIcon){
		FightableCharacter _character = character.GetComponent<FightableCharacter>();
		if(_character!=null){
			_character.SetHeadIcon(headIcon);
		}	
	}

	/// <summary>
	/// Returns 0 when the character or Player component is missing.
	/// </summary>
	public static int GetPlayerID(string name){
		GameObject go = CharacterManager.GetCharacter (name);
		if(go != null){
			Player chStates = go.GetComponent<Player>();
			if(chStates != null){
				return chStates.playerData.playerID;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns 0 when the character or Monster component is missing.
	/// </summary>
	public static int GetMonsterID(string name){
		GameObject go = CharacterManager.GetCharacter (name);
		if(go != null){
			Monster chStates = go.GetComponent<Monster>();
			if(chStates != null){
				return chStates.monsterID;
			}
		}
		return 0;
	}

	/// <summary>
	/// Scans every registered character and returns the GameObject name of the first Player whose
	/// playerID matches, or an empty string.
	/// </summary>
	public static string GetPlayerObjNameByID(int playerID){
		foreach(var kvp in CharacterManager.characters){
			var obj = kvp.Value;
			var playerData = obj.GetComponent<Player>();
			if(playerData!=null && playerData.playerData.playerID==playerID){
				return playerData.name;
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Same linear scan as GetPlayerObjNameByID, but returns the GameObject, or null when nothing
	/// matches.
	/// </summary>
	public static GameObject GetPlayerObjByID(int playerID){
		foreach(var kvp in CharacterManager.characters){
			var obj = kvp.Value;
			var playerData = obj.GetComponent<Player>();
			if(playerData!=null && playerData.playerData.playerID==playerID){
				return obj;
			}
		}
		return null;
	}

	public static void SetFloatingTextName(string characterName, string playerName) {
		GameObject characterObj = CharacterManager.GetCharacter(characterName);
		if (characterObj != null) {
			HudFloatingText.SetFloatingName(characterObj, playerName);
		}
	}
	
	public static void SetFloatingTextGuildInfo(string characterName, string playerName) {
		GameObject characterObj = CharacterManager.GetCharacter(characterName);
		if (characterObj != null) {
			HudFloatingText.SetFloatingTextGuildInfo(characterObj, playerName);
		}
	}
	
	/// <summary>
	/// Raises the level-up handler on the local player only, if one exists.
	/// </summary>
	public static void LevelUp() {
		if (CharacterManager.selfPlayer != null) {
			CharacterManager.selfPlayer.OnLevelUp();
		}
	}
	
	/// <summary>
	/// Builds a CustomizationConfig from the Lua context and hands it to Player.SetupComstomization
	/// together with itemSetupDone, which calls func. Without a Player component, itemSetupDone
	/// runs right away, so func is still reached.
	/// </summary>
	public static Resource[] SetupCustomizationByCharacter(GameObject character, LuaTable context, LuaFunction func) {
		Resource[] loadingItems = null;

		System.Action itemSetupDone = delegate() {
			if(func != null) {
				func.Call();
			}
		};

		Player player = character.GetComponent<Player>();
		if(player) {
			CustomizationConfig config = new CustomizationConfig();
			
			// GetStringLoosely reads each slot name from the context table by key.
			config.head = CommonExtern.GetStringLoosely (context, "head");
			config.body = CommonExtern.GetStringLoosely (context, "body");
			config.face = CommonExtern.GetStringLoosely (context, "face");
			config.ornament = CommonExtern.GetStringLoosely (context, "ornament");
			// The "weapons" entry is cast to a LuaTable and turned into a string array.
			var weapons = (LuaTable)context["weapons"];
			var weaponArr = weapons.ToArray<string>();
			// The loop is bounded by the config's slot count. Extra Lua entries are ignored and
			// missing ones leave slots untouched: with 2 slots and 3 names the third is dropped,
			// and with 1 name the second slot keeps its value.
			for(int i=0; i<config.weapons.Length; ++i) {
				if(i<weaponArr.Length)
					config.weapons[i] = System.Convert.ToString(weaponArr[i]);
			}
			player.SetupComstomization(config, itemSetupDone);
		} else {
			itemSetupDone.Invoke();
		}
		
		return loadingItems;
	}
	
	/// <summary>
	/// When the character is missing, func is still called so the Lua caller's continuation runs.
	/// </summary>
	public static Resource[] SetupCustomization(string characterName, LuaTable context, LuaFunction func = null) {
		GameObject character = CharacterManager.GetCharacter(characterName);
		if(character != null) {
			return SetupCustomizationByCharacter(character, context, func);
		} else {
			if(func != null) {
				func.Call();
			}
			return null;
		}
	}
	
	/// <summary>
	/// Returns null when there is no CharacterCustomization component.
	/// </summary>
	public static Transform GetMainWeaponRootByCharacter(GameObject character) {
		var chCusto = character.GetComponent<CharacterCustomization>();
		return (chCusto) ? chCusto.mainWeaponRoot : null;
	}

	/// <summary>
	/// func is reached only through ExternalAILoader.Load, so without that component the callback
	/// is never called.
	/// </summary>
	public static void LoadExternAI(GameObject go, LuaFunction func) {
		System.Action onLoaded = delegate() {
			if(func != null) {
				func.Call();
			}
		};

		var chLoader = go.GetComponent<ExternalAILoader>();
		if(chLoader) {
			chLoader.Load(onLoaded);
		}
	}

	public static void EnableMainWeaponByCharacter(GameObject character, bool enableWeapon) {
		var chCusto = character.GetComponent<CharacterCustomization>();
		if(chCusto != null) {
			chCusto.EnableMainWeapon(enableWeapon);
		}
	}

	/// <summary>
	/// Returns whatever Resource the Player's handler yields, or null when the character or Player
	/// is missing.
	/// </summary>
	public static Resource OnCurrentPetChanged(string characterName) {
		GameObject character = CharacterManager.GetCharacter(characterName);
		if(character != null) {
			Player chPlayer = character.GetComponent<Player>();
			if(chPlayer != null) {
				return chPlayer.OnCurrentPetChanged();
			}
		}
		return null;
	}

	/// <summary>
	/// Toggles the pet's whole GameObject; a missing pet is skipped.
	/// </summary>
	public static void EnableCurrentPet(string characterName, bool enabled) {
		var chP = CharacterManager.GetCharacter(characterName);
		if(chP != null) {
			Player chPlayer = chP.GetComponent<Player>();
			if(chPlayer != null) {
				var chPet = chPlayer.GetPet();
				if(chPet) {
					chPet.gameObject.SetActive(enabled);
				}
			}
		}
	}

	/// <summary>
	/// Forwards to the Player handler with false as its argument.
	/// </summary>
	public static void OnCurrentGuardianPetChanged(string characterName) {
		GameObject character = CharacterManager.GetCharacter(characterName);
		if(character != null) {
			Player chPlayer = character.GetComponent<Player>();
			if(chPlayer != null) {
                chPlayer.OnCurrentGuardianPetChanged(false);
			}
		}
	}

	/// <summary>
	/// Forwards to the Player's pet level-up handler when the character has a Player component.
	/// </summary>
	public static void OnCurrentPetLevelUp(string characterName) {
		GameObject character = CharacterManager.GetCharacter(characterName);
		if(character != null) {
			Player chPlayer = character.GetComponent<Player>();
			if(chPlayer != null) {
				chPlayer.OnCurrentPetLevelUp();
			}
		}
	}
	
	/// <summary>
	/// Forwards to the Player's OnHeadballPicked handler.
	/// </summary>
	public static void OnHealballPicked(string characterName) {
		var character = CharacterManager.GetCharacter(characterName);
		if(character != null) {
			var player = character.GetComponent<Player>();
			if(player != null) {
				player.OnHeadballPicked();
			}
		}
	}

	/// <summary>
	/// The team is stored as an int on FightableCharacter; there is no range check.
	/// </summary>
	public static void SetCharacterTeam(string characterName, int characterTeam) {
		GameObject character = CharacterManager.GetCharacter(characterName);
		if(character != null) {
			SetCharacterObjcectTeam(character, characterTeam);
		}
	}
	public static void SetCharacterObjcectTeam(GameObject obj, int characterTeam) {
		if(obj != null) {
			FightableCharacter character = obj.GetComponent<FightableCharacter>();
			if(character != null) {
				character.characterTeam = characterTeam;
			}
		}
	}
	
	/// <summary>
	/// -1 stands for an unknown name or a missing FightableCharacter.
	/// </summary>
	public static int GetCharacterTeam(string characterName) {
		GameObject character = CharacterManager.GetCharacter(characterName);
		if (character != null) {
			return GetCharacterObjcectTeam(character);
		} 
		return -1;
	}
	public static int GetCharacterObjcectTeam(GameObject obj) {
		if(obj != null) {
			FightableCharacter character = obj.GetComponent<FightableCharacter>();
			if(character != null) {
				return character.characterTeam;
			}
		}
		return -1;
	}
	
	public static void SetCharacterFactionPK(string characterName) {
		GameObject character = CharacterManager.GetCharacter(characterName);
		if(character != null) {
			SetCharacterObjectFactionPK(character);
		}
	}
	
	/// <summary>
	/// obj must be non-null; SetCharacterFactionPK checks this first.
	/// </summary>
	public static void SetCharacterObjectFactionPK(GameObject obj) {
		FightableCharacter character = obj.GetComponent<FightableCharacter>();
		if(character != null) {
			character.faction = Faction.PlayerPK;
		}
	}
	
	/// <summary>
	/// Only broadcasts through Messenger; subscribers to this event name apply the color.
	/// </summary>
	public static void SetCharacterFloatingNameColor(string characterName, Color color) {
		GameObject character = CharacterManager.GetCharacter(characterName);
		if(character != null) {
			Messenger.Broadcast<GameObject,Color>("OnSetCharacterFloatingNameColor", character,color);
		}
	}
	
	public static bool IsPlayer(FightableCharacter character)
	{
		return character is Player;
	}
	
	public static bool IsMonster(FightableCharacter character)
	{
		return character is Monster;
	}
	
	/// <summary>
	/// A missing self player gives false, even though comparing character to null would otherwise
	/// match.
	/// </summary>
	public static bool IsSelfPlayer(FightableCharacter character)
	{
		if(CharacterManager.selfPlayer){
			return character == CharacterManager.selfPlayer;
		}			
		return false;
	}
	
	/// <summary>
	/// Also true for the self player's guardian pet.
	/// </summary>
	public static bool IsSelfPlayerOrGPet(FightableCharacter character)
	{
		if(CharacterManager.selfPlayer){
			return character == CharacterManager.selfPlayer || character == CharacterManager.selfPlayer.GetGuardianPet();
		}			
		return false;
	}
	
	/// <summary>
	/// Toggles the AIBehaviors component through its SetActive, not the GameObject.
	/// </summary>
	public static void SetAIActive(string name, bool val)
	{
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null)
		{
			AIBehavior.AIBehaviors ai = go.GetComponent<AIBehavior.AIBehaviors>();
			if (ai != null)
			{
					ai.SetActive(val);
			}
		}
	}

	public static void LockCharacter(string name, bool val) {
		CharacterManager.LockCharacter(name, val);
	}

	/// <summary>
	/// Resolves the name first, because CharacterManager.LockCharacterAI takes the GameObject.
	/// </summary>
	public static void LockCharacterAI(string name, bool val) {
		GameObject character = CharacterManager.GetCharacter(name);
		if(character != null)
			CharacterManager.LockCharacterAI(character, val);
	}

	public static void LockAllCharactersAI(bool lockAllCharacters) {
		CharacterManager.LockAllCharactersAI(lockAllCharacters);
	}

	/// <summary>
	/// The pre-destroy event is broadcast while the object is still valid, then the object is
	/// removed from the registry so name lookups stop returning it, and only then destroyed.
	/// Object.Destroy takes effect at the end of the frame.
	/// </summary>
	public static void DestroyCharacter(string name) {
		GameObject character = CharacterManager.GetCharacter(name);
		if(character != null) {
			Messenger.Broadcast<GameObject>("OnCharacterPreDestroy", character);
			CharacterManager.RemoveCharacter(character);
			UnityEngine.Object.Destroy(character);
		}
	}
	
	public static void SetPlayerLuaDataByCharacter(GameObject character, LuaTable playerInfo) {
		Player player = character.GetComponent<Player>();
		if(player != null) {
			player.SetLuaData(playerInfo);
		}
	}

	/// <summary>
	/// The options table is handed to Player.Initialize along with playerInfo.
	/// </summary>
	public static void SetPlayerInfoByCharacter(GameObject character, LuaTable playerInfo, LuaTable options) {
		Player player = character.GetComponent<Player>();
		if (player != null) {
			bool ignorePet = CommonExtern.GetBooleanLoosely(options, "ignorePet");
			bool ignoreGuardianPet = CommonExtern.GetBooleanLoosely(options, "ignoreGuardianPet");
			player.Initialize(playerInfo, options);
		}
	}

	public static void SetPlayerInfo(string name, LuaTable playerInfo, LuaTable options) {
		GameObject character = CharacterManager.GetCharacter(name);
		if(character != null) {
			SetPlayerInfoByCharacter(character, playerInfo, options);
		}
	}

	/// <summary>
	/// The int is cast to PlayerGender without checking that it names a member.
	/// </summary>
	public static void SetPlayerGenderByCharacter(GameObject character, int gender) {
		Player player = character.GetComponent<Player>();
		if(player != null) {
			player.playerData.gender = (PlayerGender)gender;
		}
	}

	/// <summary>
	/// Only characters with a MoveAgentAI are moved; others are left in place.
	/// </summary>
	public static void TeleportCharacter(GameObject character, Vector3 pos) {
		if(character == null)
			return;
		var chMover = character.GetComponent<MoveAgentAI>();
		if(chMover) {
			chMover.TeleportAnyway(pos);
		}
	}

	/// <summary>
	/// Teleports through the player's moveAgent, then resets the pet and the guardian pet, each
	/// only when present.
	/// </summary>
	public static void TeleportPlayerAndPet(GameObject playerObj, Vector3 pos) {
		if(!playerObj)
			return;
		var player = playerObj.GetComponent<Player>();
		if(!player)
			return;
		player.moveAgent.TeleportAnyway(pos);
		var pet = player.GetPet();
		if(pet) {
			pet.ResetPosition();
		}
		var gp = player.GetGuardianPet();
		if(gp) {
			gp.ResetPosition();
		}
	}

	/// <summary>
	/// Toggles the shadow only when the Character has one.
	/// </summary>
	public static void ShowShadowByCharacter(GameObject character, bool show) {
		var chCharacter = character.GetComponent<Character>();
		if(chCharacter != null && chCharacter.shadow != null) {
			chCharacter.EnableShadow(show);
		}
	}

	public static void ShowShadow(string name, bool show) {
		GameObject character = CharacterManager.GetCharacter(name);
		if(character != null) {
			ShowShadowByCharacter(character, show);
		}
	}
    
    /// <summary>
    /// Toggles the whole GameObject.
    /// </summary>
    public static void ShowCharacter(string name, bool show) {
		GameObject character = CharacterManager.GetCharacter(name);
		if(character != null) {
			
            character.SetActive(show);
		}
	}
    
    /// <summary>
    /// The prefab loads asynchronously; the instance is attached to the scene, and func receives
    /// the instance, or null when no prefab was found.
    /// </summary>
    public static void CreateCharacter(string prefabName, LuaFunction func) {
        var res = ResourceManager.Instance.LoadCharacter(prefabName, delegate(GameObject prefab){
			GameObject ob = null;
			if (prefab != null)
			{
				ob = UnityEngine.Object.Instantiate(prefab) as GameObject;
				
				SceneManager.AttachToScene(ob);
			}
			else
			{
				DebugEx.LogErrorFormatted("No prefab is found of name [{0}]", prefabName);
			}
			
			if(func != null) {
				func.Call(ob);
			}
		});
	}

	/// <summary>
	/// Loads a character prefab, instantiates it under a UI transform and makes it display-only. It
	/// plays its animation and disables external AI loading, pathing and movement components. func
	/// receives the instance, or null on a failed load.
	/// </summary>
	public static void CreateUIAvatar(Transform trans, string prefabName, bool keepSelfScale, LuaFunction func) {
		var res = ResourceManager.Instance.LoadCharacter(prefabName, delegate(GameObject prefab){
			GameObject ob = null;
			if (prefab != null)
			{
				ob = UnityEngine.Object.Instantiate(prefab) as GameObject;
				
				BindUIAvatarToRoot(ob, trans, keepSelfScale);

				var chLegacy = ob.GetComponent<LegacyAnimationCallback>();
				if(chLegacy) {
					chLegacy.ignoreTransTime = true; //ignore transed time
				}

				// Uses the legacy Animation component shortcut; prefabs without one skip this.
				Animation anim = ob.animation;
				if (anim != null) {
					anim.Play();
					anim.playAutomatically = true;
				}

				var chLoader = ob.GetComponent<ExternalAILoader>();
				if(chLoader) {
					chLoader.autoLoad = false; //prevent load
				}
				// These components are disabled, not removed, so the avatar keeps its prefab
				// layout while staying still.
				CommonExtern.DisableCompoenent<SubordinateLoader>(ob);
				CommonExtern.DisableCompoenent<MoveAgentAI>(ob);
				CommonExtern.DisableCompoenent<RichAIEx> (ob);
				CommonExtern.DisableCompoenent<Seeker>(ob);
				CommonExtern.DisableCompoenent<CharacterMoveAgent>(ob);
			} else
			{
				DebugEx.LogErrorFormatted("No prefab is found of name [{0}]", prefabName);
			}
			
			if(func != null) {
				func.Call(ob);
			}
		});
	}
	
	/// <summary>
	/// Cameras cull by layer, so every child takes the root's layer and renders with the UI it is
	/// bound to.
	/// </summary>
	public static void BindUIAvatarToRoot(GameObject go, Transform root, bool keepSelfScale) {
		if(go && root) {
			CommonExtern.AttachToParent(go.transform, root, keepSelfScale);
			CommonExtern.SetLayerIncludeChildren(go, root.gameObject.layer);
		}
	}

	/// <summary>
	/// Loads each effect listed in CharacterManager.preloadFXs, instantiates it once, lets its
	/// EffectSequencer preload nested effects, then destroys the instance. A counter shared by all
	/// load callbacks calls cb when the last one finishes: with 3 effects it goes 3, 2, 1, 0 and cb
	/// runs on the third callback. Failed loads also decrement, so cb still fires.
	/// </summary>
	public static Resource[] PreloadFXs(LuaFunction cb) {
		ArrayList rs = new ArrayList ();
		List<string> preloadFXs = CharacterManager.preloadFXs;

		// An empty list calls cb at once and returns an empty array.
		if (preloadFXs.Count == 0) {
			cb.Call();
		} else {
			// The counter is set to the full count before any load starts, so a callback that
			// completes immediately cannot reach zero early.
			int cntToLoad = preloadFXs.Count;
			for (int i=0; i<preloadFXs.Count; i++) {
				var item = preloadFXs [i];
				var r = ResourceManager.Instance.LoadEffect (item, delegate(GameObject prefab) {
					if (prefab != null) {
						GameObject ob = UnityEngine.Object.Instantiate(prefab) as GameObject;
						EffectSequencer cmp = ob.GetComponent<EffectSequencer>();
						if(cmp) {
							cmp.PreloadFXs();
						}
						UnityEngine.Object.Destroy(ob);
					}
					
					cntToLoad --;
					if(cntToLoad == 0) {
						cb.Call();
					}
				});
				rs.Add (r);
			}
		}

		// Converts the collected load handles into a typed Resource array for the caller.
		var resArr = rs.ToArray (typeof(Resource)) as Resource[];
		return resArr;
	}
	
	/// <summary>
	/// With both effect lists empty, cntToLoad starts at 0 and no callback runs, so cb is called
	/// right away, as PreloadFXs does.
	/// </summary>
	public static Resource[] PreloadStatusEffectsFXs(LuaFunction cb) {
		// Merges the common and player status-effect lists and loads them through
		// LoadGlobalEffect, using the same countdown as PreloadFXs. A name present in both lists
		// is loaded twice and counted twice.
		ArrayList rs = new ArrayList ();
		List<string> preloadFXs = new List<string>();
		preloadFXs.AddRange(StatusEffects.Instance.commonEffectFXs);
		preloadFXs.AddRange(StatusEffects.Instance.playerEffectFXs);
		int cntToLoad = preloadFXs.Count;
		if (cntToLoad == 0) {
			cb.Call();
		}
		
		for (int i=0; i<preloadFXs.Count; i++) {
			var item = preloadFXs[i];
			var r = ResourceManager.Instance.LoadGlobalEffect(item, delegate(GameObject prefab) {
				if (prefab != null) {
					GameObject ob = UnityEngine.Object.Instantiate(prefab) as GameObject;
					EffectSequencer cmp = ob.GetComponent<EffectSequencer>();
					if(cmp) {
						cmp.PreloadFXs();
					}
					UnityEngine.Object.Destroy(ob);
				}
				
				cntToLoad --;
				if(cntToLoad == 0) {
					cb.Call();
				}
			});
			rs.Add (r);
		}
		
		var resArr = rs.ToArray (typeof(Resource)) as Resource[];
		return resArr;
	}

	/// <summary>
	/// Plays the effect through the character's Character component; unknown names do nothing.
	/// </summary>
	public static void PlayFX(string chaName, string fxName, bool bindRotation) { 
		GameObject character = CharacterManager.GetCharacter(chaName);
		if(character != null) {
			Character cha = character.GetComponent<Character>();
			if(cha != null) {
				cha.PlayFX(fxName, bindRotation);
			}
		}
	}
	
	/// <summary>
	/// Same as the shorter overload, with bind type, bone, offset, rotation and scale passed
	/// through unchanged.
	/// </summary>
	public static void PlayFX(string chaName, string fxName, int bindType, string boneName, bool bindRotation, Vector3 offset, Vector3 rotation, Vector3 scale) {
		GameObject character = CharacterManager.GetCharacter(chaName);
		if(character != null) {
			Character cha = character.GetComponent<Character>();
			if(cha != null) {
				cha.PlayFX(fxName, bindType, boneName, bindRotation, offset, rotation, scale);
			}
		}
	}

	/// <summary>
	/// Plays the sound through the character's Character component; unknown names do nothing.
	/// </summary>
	public static void PlaySound(string chaName, string soundName, float volume) { 
		GameObject character = CharacterManager.GetCharacter(chaName);
		if(character != null) {
			Character cha = character.GetComponent<Character>();
			if(cha != null) {
				cha.PlaySound(soundName, volume);
			}
		}
	}

	public static void ModifyMonsterInitDataByFactors(string name, LuaTable data) {
		var character = CharacterManager.GetCharacter(name);
		// The Unity bool test skips GetComponent when the lookup returned null.
		var monster = character ? character.GetComponent<Monster>() : null;
		if(monster) {
			monster.ModifyInitDataByFactors(data);
		}
	}

	/// <summary>
	/// Asks FactionManager for the closest friendly Player with no range limit and teleports the
	/// given player to that character's position. Nothing happens if no target is found.
	/// </summary>
	public static void TeleportToNearestPlayer(int playerID) {
		var playerObj = CharacterHelper.GetPlayerObjByID(playerID);
		if(!playerObj)
			return;
		var player = playerObj.GetComponent<Player>();
		if(!player)
			return;
		var t = FactionManager.Instance.FindFriend(player, delegate (FightableCharacter c) {
			return c is Player;
		}, float.MaxValue, CharacterFindMode.Closest);
		if(!t)
			return;
		player.moveAgent.Teleport(t.transform.position);
	}

	/// <summary>
	/// Scans the players list and revives only the first match.
	/// </summary>
	public static void RelivePlayer(int playerID) {
		for(var i=0; i<CharacterManager.players.Count; ++i) {
			var pd = CharacterManager.players[i].playerData;
			if(pd.playerID == playerID) {
				CharacterManager.players[i].RelivePlayer(false);
				break;
			}
		}
	}

	/// <summary>
	/// Lua numbers arrive as doubles. Convert.ToInt32 rounds halves to even, so 2.5 gives 2 and 3.5
	/// gives 4, and it throws OverflowException outside the int range.
	/// </summary>
	public static void RelivePlayer(double playerID) {
		int id = System.Convert.ToInt32(playerID);
		RelivePlayer(id);
	}

	/// <summary>
	/// Revives only dead entries whose playerData is not flagged as a monster.
	/// </summary>
	public static void ReliveAllPlayers() {
		for(var i=0; i<CharacterManager.players.Count; ++i) {
			var pl = CharacterManager.players[i];
			if(pl.isDead && !pl.playerData.isMonster) {
				pl.RelivePlayer(false);
			}
		}
	}
	
	/// <summary>
	/// Refreshes only the first player whose id matches.
	/// </summary>
	public static void UpdatePlayerInfo(int playerID, LuaTable data) {
		for(var i=0; i<CharacterManager.players.Count; ++i) {
			var pd = CharacterManager.players[i].playerData;
			if(pd.playerID == playerID) {
				pd.RefreshData(data);
				break;
			}
		}
	}

	/// <summary>
	/// Sets the local player's HP to an absolute value by passing the difference: current 80 and hp
	/// 100 give +20.
	/// </summary>
	public static void SetPlayerHP (float hp) {
		var player = CharacterManager.selfPlayer;
		if(player != null) {
			float diff = hp - (float)player.curHP;
			player.ChangeHP(diff);
		}
	}
	
	/// <summary>
	/// Same absolute-to-difference conversion for SP, tagged as ChangeStatus.RecSPCommon.
	/// </summary>
	public static void SetPlayerSP (float sp) {
		var player = CharacterManager.selfPlayer;
		if(player != null) {
			float diff = sp - (float)player.curSP;
			player.ChangeSP(diff, ChangeStatus.RecSPCommon);
		}
	}

	public static void LockPlayerSP(bool locked) {
		var player = CharacterManager.selfPlayer;
		if(player != null) {
			player.LockSP(locked);
		}
	}
	
	/// <summary>
	/// The ratio is applied to current HP, not max HP: current 80 and ratio 0.5 give a value of 40
	/// and a change of -40. A ratio of 1 changes nothing.
	/// </summary>
	public static void SetPlayerHPByRatio (float ratio) {
		var player = CharacterManager.selfPlayer;
		if(player != null) {
			float value = (float)player.curHP * ratio;
			var diff = value - (float)player.curHP;
			player.ChangeHP(diff);
		}
	}
	
	/// <summary>
	/// Ratio of current SP, as with HP: current 60 and ratio 2 give +60.
	/// </summary>
	public static void SetPlayerSPByRatio (float ratio) {
		var player = CharacterManager.selfPlayer;
		if(player != null) {
			float value = (float)player.curSP * ratio;
			var diff = value - (float)player.curSP;
			player.ChangeSP(diff, ChangeStatus.RecSPCommon);
		}
	}
	
	public static void SetPlayerFuryRatio (float ratio) {
		var player = CharacterManager.selfPlayer;
		if(player != null) {
			player.SetFuryRatio(ratio);
		}
	}
	
	public static void SetPlayerFuryValue (float value) {
		var player = CharacterManager.selfPlayer;
		if(player != null) {
			player.SetFuryValue(value);
		}
	}

	/// <summary>
	/// Sends the player toward a named NPC in the current level and calls func when done. Each
	/// lookup failure calls func and returns. If the player is already within the move state's
	/// distance threshold, func is called right away instead of entering the move state.
	/// </summary>
	public static void MoveToNPC(string characterName, string npcName, System.Action func) {
		// character
		GameObject character = CharacterManager.GetCharacter(characterName);
		if(!character) {
			func();
			return;
		}
		// npc
		GameObject scene = SceneManager.GetCurLevelInstance();
		if (!scene) {
			func();
			return;
		}
		GameObject npc = CommonExtern.FindChild(scene, npcName);
		if (!npc) {
			func();
			return;
		}
		// player
		Player player = character.GetComponent<Player>();
		if(!player) {
			func();
			return;
		}
		PlayerMoveToState moveTo = player.GetMoveToState();
		if(!moveTo) {
			func();
			return;
		}
		// The move state receives func here, so a completed walk can report back through it.
		moveTo.Setup(character.transform, npc.transform, func);

		// The distance is measured after Setup, because the threshold read next is the move
		// state's adjusted value.
		var dist = Vector3.Distance(npc.transform.position, character.transform.position);
		if(dist <= moveTo.adjustedDistanceThresholdToTarget) {
			func();
		} else {
			player.ChangeActiveState(moveTo);
		}
	}

	/// <summary>
	/// Wraps the Lua function in an Action; func must be non-null or the wrapper throws when
	/// invoked.
	/// </summary>
	public static void MoveToNPC(string characterName, string npcName, LuaFunction func) {
		MoveToNPC(characterName, npcName, delegate {
			func.Call();
		});
	}
	
	public static void EnablePlayerAI(string characterName, bool enabled) {
		GameObject character = CharacterManager.GetCharacter(characterName);
		if(character != null) {
			var player = character.GetComponent<Player>();
			if(player != null) {
				player.EnableAI(enabled);
			}
		}
	}
	
	public static void EnableSelfPlayerAI(bool enabled) {
		Player player = CharacterManager.selfPlayer;
		if(player) {
			player.EnableAI(enabled);
		}
	}
	
	/// <summary>
	/// Level 2 gives a 0.5 bonus; level 1 and any other value leave the bonus at 0.
	/// </summary>
	public static void SetSelfPlayerMoveSpeedLevel(int level) {
		var bonus = 0.0f;
		if(level == 1) {
			bonus = 0.0f;
		} else if(level == 2) {
			bonus = 0.5f;
		}
		PlayerController.Instance.SetMoveSpeedBonus(bonus);
	}
	
	/// <summary>
	/// Switches to idle only when the character is alive.
	/// </summary>
	public static void StopMove(string characterName) {
		GameObject character = CharacterManager.GetCharacter(characterName);
		if(character != null) {
			var fC = character.GetComponent<FightableCharacter>();
			if(fC && !fC.isDead) {
				fC.ChangeToIdleState(false);
			}
		}
	}
	
	public static void OpenDialogue3D(int playerID, string dialogueID) {
		var player = CharacterManager.GetPlayer(playerID);
		if(player) {
			player.OpenDiagloue3D(dialogueID, null);
		}
	}
	
	public static void OpenDialogue3DWithText(int playerID, string text, bool isRichText) {
		var player = CharacterManager.GetPlayer(playerID);
		if(player) {
			player.OpenDialogue3DWithText(text, isRichText);
		}
	}
	
	public static string GetSelfPlayerPetObjName() {
		var player = CharacterManager.selfPlayer;
		if(player) {
			var pet = player.GetPet();
			if(pet) {
				return pet.gameObject.name;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Assumes a self player exists; the event carries its GameObject, sprite name and amount.
	/// </summary>
	public static void ShowSelfGoldTips(string spriteName, string goldAmount) {
		Messenger.Broadcast<GameObject,string,string>("OnShowFloatingCharGoldTips", CharacterManager.selfPlayer.gameObject, spriteName, goldAmount);
	}
	
	public static void HideSelfGoldTips() {
		Messenger.Broadcast<GameObject>("OnHideFloatingCharGoldTips", CharacterManager.selfPlayer.gameObject);
	}
	
	/// <summary>
	/// Outside a battle stage this reports full health (1.0); inside, it is curHP / maxHP, so 30 of
	/// 120 gives 0.25.
	/// </summary>
	public static float GetSelfHPRatio() {
		if(!Singleton<BattleManager>.Instance.IsInBattleStage()) {
			return 1.0f;
		}

		return (float)CharacterManager.selfPlayer.curHP / (float)CharacterManager.selfPlayer.maxHP;
	}
	
	/// <summary>
	/// Outside a battle stage this reports maxHP, matching the 1.0 ratio above.
	/// </summary>
	public static float GetSelfHPValue() {
		if(!Singleton<BattleManager>.Instance.IsInBattleStage()) {
			return (float)CharacterManager.selfPlayer.maxHP;
		}
		return (float)CharacterManager.selfPlayer.curHP;
	}

	/// <summary>
	/// The assignment replaces any earlier delegate, so only the latest registration is active.
	/// func fires on crossings only, with true when the ratio first drops below hpRatio and false
	/// when it returns to or above it. With threshold 0.3, the sequence 0.5, 0.2, 0.1, 0.35 gives
	/// no call, then true, no call, then false.
	/// </summary>
	public static void OnSelfHPRatioLower(float hpRatio, LuaFunction func) {
		bool hpLower = false;
		CharacterManager.selfPlayer.selfHPRatioDelegate = delegate(float _hpRatio) {
			if(!hpLower && _hpRatio < hpRatio) {
				hpLower = true;
				if(func != null) {
					func.Call(hpLower);
				}
			}
			if(hpLower && _hpRatio >= hpRatio) {
				hpLower = false;
				if(func != null) {
					func.Call(hpLower);
				}
			}
		};
	}
	
	/// <summary>
	/// Returns an empty string when there is no self player.
	/// </summary>
	public static string GetStatusEffectNameOfSelfAttackEffect(int effectID) {
		var player = CharacterManager.selfPlayer;
		if(player) {
			var ae = player.attackController.GetAttackEffect(effectID);
			return ae.statusEffectName;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Each registration builds a fresh CharacterEnhancement with only the attack bonus set and
	/// files it under key; UnregisterSelfEnhancement removes it by the same key.
	/// </summary>
	public static void RegisterSelfAttackEnhancement(string key, float attackBonus) {
		var player = CharacterManager.selfPlayer;
		if(player) {
			var enaChar = new CharacterEnhancement();
			enaChar.attackEnhancement = attackBonus;
			player.RegisterEnhancement(key, enaChar);
		}
	}
	
	/// <summary>
	/// Like the attack version, but only critRatioEnhancement is set.
	/// </summary>
	public static void RegisterSelfCritRatioEnhancement(string key, float critRatioBonus) {
		var player = CharacterManager.selfPlayer;
		if(player) {
			var enaChar = new CharacterEnhancement();
			enaChar.critRatioEnhancement = critRatioBonus;
			player.RegisterEnhancement(key, enaChar);
		}
	}

	/// <summary>
	/// Like the attack version, but only damBonusEnhancement is set.
	/// </summary>
	public static void RegisterSelfDamBonusEnhancement(string key, float damBonus) {
		var player = CharacterManager.selfPlayer;
		if(player) {
			var enaChar = new CharacterEnhancement();
			enaChar.damBonusEnhancement = damBonus;
			player.RegisterEnhancement(key, enaChar);
		}
	}
	
	public static void UnregisterSelfEnhancement(string key) {
		var player = CharacterManager.selfPlayer;
		if(player) {
			player.UnregisterEnhancement(key);
		}
	}
	
	/// <summary>
	/// Passes three false flags and relays the success flag to the Lua callback; nothing is called
	/// when there is no self player.
	/// </summary>
	public static void SetRidingStatus(bool riding, LuaFunction callback) {
		var player = CharacterManager.selfPlayer;
		if(player) {
			player.SetRidingStatus(riding, false, false, false, delegate(bool success) {
				if(callback != null) {
					callback.Call(success);
				}
			});
		}
	}

	public static void SetRidingUIByCharacter(GameObject go, string gpRidePrefab) {
		var player = go.GetComponent<Player>();
		if(player) {
			player.RideForUI(gpRidePrefab);
		}
	}

	/// <summary>
	/// Returns 0 when there is no self player.
	/// </summary>
	public static float GetRidingTimeRemainingRatio() {
		var player = CharacterManager.selfPlayer;
		return (player) ? player.GetRidingTimeRemainingRatio() : 0f;
	}
	
	public static void ForceSyncState() {
		var player = CharacterManager.selfPlayer;
		if(player) {
			player.syncAgent.ForceSync();
		}
	}
	
	/// <summary>
	/// Uses the Player's own state change with false as the second argument.
	/// </summary>
	public static void ChangePlayerStateByID(int playerID, string stateName) {
		var player = CharacterManager.GetPlayer(playerID);
		if(player) {
			player.ChangeStateByName(stateName, false);
		}
	}
	
	public static Player GetPlayerByID(int playerID) {
		return CharacterManager.GetPlayer(playerID);
	}
	
	/// <summary>
	/// Returns the owner's name for a Puppet, and an empty string for a missing character or a
	/// non-puppet.
	/// </summary>
	public static string GetOwnerName(string name) {
		GameObject go = CharacterManager.GetCharacter(name);
		if (go != null) {
			Puppet puppet = go.GetComponent<Puppet>();
			if(puppet) {
				return puppet.GetOwner().name;
			}
			return string.Empty;
		}
		return string.Empty;
	}

	/// <summary>
	/// Forwards both transforms to Player.SetBathInfo when the object has a Player component.
	/// </summary>
	public static void SetPlayerBathInfo(GameObject playerObj, Transform floatingPivotProvider, Transform colliderProvider) {
		if(playerObj) {
			var player = playerObj.GetComponent<Player>();
			if(player) {
				player.SetBathInfo(floatingPivotProvider, colliderProvider);
			}
		}
	}
}

#endregion
