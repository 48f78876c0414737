/*
 * Drives a player character on top of FightableCharacter, exposing combat stats from PlayerData
 * and switching maxHP, attack, defence and damage resist to the current guardian pet's data while
 * riding locally. Each frame, Update runs the riding-battle timer, SP/TP regeneration, the
 * slaughter kill-bonus window, AI dodge target selection and input movement, in that order.
 * Network sync uses four reliable user events: the master sends them, and the receiver applies
 * them with sync suppressed so they are not echoed back. Remote states that arrive while building
 * or during a riding switch are buffered in lastSyncedStateOnBuilding and replayed afterwards.
 * SetRidingStatus flips isRidingLocally at once but finishes its model, weapon, UI and state
 * changes in an asynchronous callback, and state changes are refused until that callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

using LuaInterface;

public class Player : FightableCharacter 
{
	const int MAX_DODGE_TARGET_AVAILABLE_FRAME = 10;

	/// <summary>
	/// PlayDeadEffect uses these two values. Because WaitForSeconds counts scaled time, 0.3 scaled
	/// seconds at a 0.2 time scale last about 0.3 / 0.2 = 1.5 real seconds.
	/// </summary>
	private const float TIME_SCALE_ON_DEAD = 0.2f;
	private const float TIME_SCALE_DURATION_ON_DEAD = 0.3f;

	/// <summary>
	/// Flags read from the optional Lua options table passed to Initialize. ignorePet turns the pet
	/// handlers into no-ops, ignoreGuardianPet blocks guardian pet changes and guardian pet buffs,
	/// and forceEnableCharInfo turns on the floating character info even for the self player.
	/// </summary>
	class InitOptions
	{
		public bool ignorePet;
		public bool ignoreGuardianPet;
		public bool forceEnableCharInfo;

		public InitOptions()
		{
		}

		/// <summary>
		/// Called only when Initialize receives an options table; otherwise the flags keep their
		/// earlier values, which are false on a fresh instance.
		/// </summary>
		public void From(LuaTable lt)
		{
			ignorePet = lt.GetBooleanLoosely("ignorePet");
			ignoreGuardianPet = lt.GetBooleanLoosely("ignoreGuardianPet");
			forceEnableCharInfo = lt.GetBooleanLoosely("forceEnableCharInfo");
		}
	}

	InitOptions initOptions = new InitOptions();

	/// <summary>
	/// Holds one buffered remote state and its init parameter. A null or empty name means nothing
	/// is buffered.
	/// </summary>
	public class SyncedStateInfo
	{
		public string stateName;
		public AIBehavior.BaseState.InitParam initParam = new AIBehavior.BaseState.InitParam();

		public SyncedStateInfo()
		{
		}

		public bool IsValid()
		{
			return !string.IsNullOrEmpty(stateName);
		}

		/// <summary>
		/// ApplyLastSyncedStateOnBuilding calls this with no arguments after a replay, which leaves
		/// the name null so IsValid reports empty.
		/// </summary>
		public void Reset(string name = null, AIBehavior.BaseState.InitParam param = null)
		{
			stateName = name;
			initParam.CopyFrom(param);
		}
	}

	/// <summary>
	/// Filled by SyncRemoteState while building or while a riding switch is pending, and consumed
	/// by ApplyLastSyncedStateOnBuilding. Only the latest received state is kept, because each
	/// Reset overwrites the previous one.
	/// </summary>
	protected SyncedStateInfo lastSyncedStateOnBuilding = new SyncedStateInfo();

	public string statusEffectOnRelive;
	public BaseFX fxOnRide;

	Vector3 moveDir = Vector3.zero;
	Vector3 deltaMove = Vector3.zero;

	/// <summary>
	/// Filled by LoadEquipedSkillStateNames. PreloadStateFXs uses it to skip FX preloading for
	/// Skill and Fury states that are not equipped.
	/// </summary>
	List<string> equipedSkillStateNames = new List<string>();

	/// <summary>
	/// Scratch list shared by every Player and reused by the four buff damage methods. Each method
	/// either returns on an empty list or copies the list to an array and clears it, so the list is
	/// empty between calls.
	/// </summary>
	static List<string> buffNames = new List<string>();
	/// <summary>
	/// States that a dismount does not interrupt: when leaving the ride in one of these states,
	/// SetRidingStatus skips the forced change to idle.
	/// </summary>
	static List<string> showStates = new List<string>{ "Intro", "Born", "BornIdle" };

	/// <summary>
	/// Set from the start of SetRidingStatus or RideForUI until their deferred changeStatus runs.
	/// While it is set, ChangeStateHandler blocks every state change and SyncRemoteState buffers
	/// incoming states instead of applying them.
	/// </summary>
	bool isUpdatingRidingStatus;
	bool isRidingBattle;
	/// <summary>
	/// Seconds left in the riding battle, counted down by UpdateRiding. The dismount happens when
	/// it reaches zero.
	/// </summary>
	float ridingBattleTime;
	/// <summary>
	/// HP saved by OnRidingBattleBegin and restored by OnRidingBattleEnd, because curHP is
	/// overwritten with the pet's maximum while riding.
	/// </summary>
	float curHPOnRidingBattleBegin;

	/// <summary>
	/// Gates input-driven movement in MovePlayer. It starts false until SetMovable is called and is
	/// set false again on death.
	/// </summary>
	bool movable;

	/// <summary>
	/// Time.time values before which the matching recover-on-damage or recover-on-block proc in
	/// OnDamaged may not fire again.
	/// </summary>
	float nextHpRecOnDamTime;
	float nextSpRecOnDamTime;
	float nextHpRecOnBloTime;
	float nextSpRecOnBloTime;

	public delegate CharacterSyncAgent.Role CalcNetworkRoleDelegate();
	public delegate void SelfHPRatioDelegate(float hpRatio);

	/// <summary>
	/// Set in degrees, but Awake overwrites it in place with MathHelper.CosDegree of that value,
	/// and IsInLockingDegree compares a dot product of direction vectors against the result.
	/// Changing it after Awake therefore needs the converted value, not degrees.
	/// </summary>
	public float lockingDegreeThreshold = 30.0f;
	/// <summary>
	/// Squared once in Awake into sqrDodgeDetectionRange, so later changes have no effect. For
	/// example, 10 becomes 100.
	/// </summary>
	public float dodgeDetectionRange = 10.0f;
	public SelfHPRatioDelegate selfHPRatioDelegate;

	/// <summary>
	/// Raw AI flag. The aiEnabled property also requires the main camera to be valid. OnDestroy
	/// checks this raw flag because EnableAI adds the attack listener based on it.
	/// </summary>
	bool _aiEnabled;

	/// <summary>
	/// First stage of the dodge pipeline: OnCharacterAttacking sets this together with a random
	/// delay in dodgeResponseFrame, and UpdateDodge later promotes it to targetToDodge, which then
	/// stays for dodgeTargetAvailableFrame frames.
	/// </summary>
	FightableCharacter pendingTargetToDodge;
	bool isDodging;
	Vector3 dodgeDir;
	int dodgeResponseFrame;
	int dodgeTargetAvailableFrame;
	float sqrDodgeDetectionRange;

	/// <summary>
	/// Slaughter window: the first hit by the self player starts a countdown of slaughterTime
	/// seconds, later kills raise slaughterCount, and UpdateSlaghter grants the bonus when the
	/// window expires.
	/// </summary>
	bool slaughterBegan;
	float slaughterTime;
	int slaughterCount;

	public System.Action onDeadStateEnd;
	public System.Action<bool> onEnableBaseFXs;
	public CalcNetworkRoleDelegate onCalcNetworkRole;

	/// <summary>
	/// playerData is created here so the stat properties and isSelf work before Initialize fills
	/// it.
	/// </summary>
	public Player() 
	{
		playerData = new PlayerData();
		faction = Faction.Player;
		ignoreDodgeInAI = false;
	}

    public override int networkID
    {
        get { return playerData.playerID; }
    }

	public override EncryptedInt level
	{
		get { return playerData.level; }
	}

	/// <summary>
	/// maxHP, attack, defence and damResistBonus read curGPData while isRidingLocally is set.
	/// SetRidingStatus flips that flag synchronously, so these stats switch before the ride model
	/// finishes loading.
	/// </summary>
	public override EncryptedFloat maxHP
	{
		get { return isRidingLocally ? curGPData.maxHP : playerData.maxHP; }
	}

	public override EncryptedFloat maxSP
	{
		get { return playerData.maxSP; }
	}

	public override EncryptedFloat maxTP
	{
		get { return playerData.maxTP; }
	}

	public override EncryptedFloat attack
	{
		get { return isRidingLocally ? curGPData.attack : playerData.attack; }
	}

	public override EncryptedFloat defence
	{
		get { return isRidingLocally ? curGPData.defence : playerData.defence; }
	}

	public override EncryptedFloat critRatio
	{
		get { return playerData.critRatio; }
	}

	public override EncryptedFloat critDamageRatio
	{
		get { return playerData.critDamageRatio; }
	}

	public override EncryptedFloat blockRatio
	{
		get { return playerData.blockRatio; }
	}

	public override EncryptedFloat blockDamageRatio
	{
		get { return playerData.blockDamageRatio; }
	}

	public override EncryptedFloat hitBlood
	{
		get { return playerData.hitBlood; }
	}

	public override EncryptedFloat hitBloodHPRatio
	{
		get { return playerData.hitBloodHPRatio; }
	}

	public override EncryptedFloat toughness
	{
		get { return playerData.toughness; }
	}

	public override EncryptedFloat furyToughness
	{
		get { return playerData.furyToughness; }
	}

	public override EncryptedFloat damBonus
	{
		get { return playerData.damBonus; }
	}

	public override EncryptedFloat damResistBonus
	{
		get { return isRidingLocally ? curGPData.playerAttr.ridingDamResistBonus : playerData.damResistBonus; }
	}

	public override EncryptedFloat attackSpeedBonus
	{
		get { return playerData.attackSpeedBonus; }
	}

	public override EncryptedFloat injuryTimeBonus
	{
		get { return playerData.injuryTimeBonus; }
	}

	public override EncryptedFloat damOnHeavyAtt
	{
		get { return playerData.damOnHeavyAtt; }
	}

	public override EncryptedFloat damOnBackAtt
	{
		get { return playerData.damOnBackAtt; }
	}

	public override EncryptedFloat damOnSelfHPGreaterRatio
	{
		get { return playerData.damOnSelfHPGreaterRatio; }
	}

	public override EncryptedFloat damOnSelfHPGreaterValue
	{
		get { return playerData.damOnSelfHPGreaterValue; }
	}

	public override EncryptedFloat damOnSelfHPLessRatio
	{
		get { return playerData.damOnSelfHPLessRatio; }
	}

	public override EncryptedFloat damOnSelfHPLessValue
	{
		get { return playerData.damOnSelfHPLessValue; }
	}

	public override EncryptedFloat damOnTargetHPGreaterRatio
	{
		get { return playerData.damOnTargetHPGreaterRatio; }
	}

	public override EncryptedFloat damOnTargetHPGreaterValue
	{
		get { return playerData.damOnTargetHPGreaterValue; }
	}

	public override EncryptedFloat damOnTargetHPLessRatio
	{
		get { return playerData.damOnTargetHPLessRatio; }
	}

	public override EncryptedFloat damOnTargetHPLessValue
	{
		get { return playerData.damOnTargetHPLessValue; }
	}

	public override EncryptedFloat critDefense
	{
		get { return playerData.critDefense; }
	}

	public override EncryptedFloat critBrokenRate
	{
		get { return playerData.critBrokenRate; }
	}

	public override EncryptedFloat blockDefense
	{
		get { return playerData.blockDefense; }
	}

	public override EncryptedFloat blockBrokenRate
	{
		get { return playerData.blockBrokenRate; }
	}

	public override EncryptedFloat arenaShieldBonus
	{
		get { return playerData.arenaShieldBonus; }
	}

	public override EncryptedFloat arenaHPRecBonus
	{
		get { return playerData.arenaHPRecBonus; }
	}

	public override EncryptedFloat restrainBonus
	{
		get { return playerData.restrainBonus; }
	}

	public override EncryptedFloat sword1HAdditionBonus
	{
		get { return playerData.sword1HAdditionBonus; }
	}

	public override EncryptedFloat sword2HAdditionBonus
	{
		get { return playerData.sword2HAdditionBonus; }
	}

	public override EncryptedFloat hammerAdditionBonus
	{
		get { return playerData.hammerAdditionBonus; }
	}

	public override EncryptedFloat clawAdditionBonus
	{
		get { return playerData.clawAdditionBonus; }
	}

	public override EncryptedFloat doubleSwordAdditionBonus
	{
		get { return playerData.doubleSwordAdditionBonus; }
	}

	public override EncryptedFloat spearAdditionBonus
	{
		get { return playerData.spearAdditionBonus; }
	}

	public override EncryptedFloat magicAdditionBonus
	{
		get { return playerData.magicAdditionBonus; }
	}

	public override EncryptedFloat gloveAdditionBonus
	{
		get { return playerData.gloveAdditionBonus; }
	}

	public override EncryptedFloat spikeAdditionBonus
	{
		get { return playerData.spikeAdditionBonus; }
	}

	public override EncryptedFloat tachiAdditionBonus
	{
		get { return playerData.tachiAdditionBonus; }
	}

	public override EncryptedFloat machineGunAdditionBonus
	{
		get { return playerData.machineGunAdditionBonus; }
	}

	public override EncryptedFloat sickleAdditionBonus
	{
		get { return playerData.sickleAdditionBonus; }
	}

	public override EncryptedFloat hpRecoveryBonus
	{
		get { return playerData.hpRecoveryBonus; }
	}

	public override string skyArenaIcon
	{
		get { return playerData.skyArenaIcon; }
	}

	public override WeaponType weaponType
	{
		get 
		{
			// Unity's object truth test, so a missing or destroyed customization component falls
			// back to playerData. Without customization, weaponType and mainWeaponType return the
			// same playerData main weapon type.
			if (customization)
			{
				return customization.GetAttackingWeaponType();
			}
			else
			{
				return (WeaponType) playerData.GetMainWeaponType();
			}
		}
	}

	public override WeaponType mainWeaponType
	{
		get
		{
			if (customization)
			{
				return customization.GetMainWeaponType();
			}
			else
			{
				return (WeaponType) playerData.GetMainWeaponType();
			}
		}
	}

	public override bool toughnessAffected
	{
		get { return true; }
	}

	public override bool isBuilding
	{
		// Counts as building while either the base character or its customization is still
		// building. SyncRemoteState and SetRidingStatus both check this.
		get { return base.isBuilding || (customization && customization.isBuilding); }
	}

	public override StatusEffectRepositoryFlag effectRepositoryFlag
	{
		get { return StatusEffectRepositoryFlag.Player; }
	}

	public bool isSelf
	{
		// Before Initialize, playerID is 0, so this is true only if CharacterManager also reports
		// 0.
		get { return	CharacterManager.GetSelfPlayerID() == playerID; }
	}

	public bool resourceCacheable
	{
		get { return isSelf || playerData.resourceCacheable; }
	}

	public PlayerData playerData { get; private set; }

    public int playerID
    {
        get { return playerData.playerID; }
    }

	public int strategyLevel
	{
		get { return (int)playerData.strategyLevel; }
	}

	public TreasureBox availableTreasureBox { get; private set; }

	public OrePoint availableOrePoint { get; private set; }

	public Flag availableFlag { get; private set; }

	public GuardianPetData curGPData
	{
		get { return playerData.currentGuardianPetData; }
	}

	public bool isRidingLocally { get; private set; }

	public bool aiEnabled
	{
		// Returns false whenever the main camera is invalid, even if EnableAI(true) was called.
		// The setter writes only the raw flag and does not add or remove the attack listener the
		// way EnableAI does.
		get { return _aiEnabled && Singleton<GameMainCamera>.Instance.isValid; }
		set { _aiEnabled = value; }
	}

	public bool isCastingSkillManually { get; private set; }

	public FightableCharacter targetToDodge { get; private set; }

	public bool ignoreDodgeInAI { get; set; }

	public CharacterCustomization customization { get; private set; }

	protected override void PreloadFXs()
	{
		base.PreloadFXs();
		// Also preloads the mount FX that SetRidingStatus plays.
		CharacterManager.AddPreloadFX(fxOnRide.stateFXName);
	}

	protected override void PreloadStateFXs(AnimationBasedState state)
	{
		// Skill and Fury states are preloaded only if listed in equipedSkillStateNames. If that
		// list is empty, every Skill and Fury state is skipped, while all other states go through
		// the base preload.
		if (state == null)
		{
			return;
		}

		string stateName = state.name;
		if (stateName.StartsWith("Skill") || stateName.StartsWith("Fury"))
		{
			if (!equipedSkillStateNames.Contains(stateName))
			{
				return;
			}
		}
		base.PreloadStateFXs(state);
	}

	void LoadEquipedSkillStateNames()
	{
		// Cleared first so that re-initializing replaces the list. The list stays empty when the
		// Lua helper is missing or returns no table.
		equipedSkillStateNames.Clear();
		if (LuaFunctionHelper.GetAllEquipedSkillStateNames != null)
		{
			var table = LuaFunctionHelper.GetAllEquipedSkillStateNames(playerData.luaData);
			if (table != null)
			{
				foreach (var stateName in CommonExtern.GetArrayEnumerator<string>(table))
				{
					equipedSkillStateNames.Add(stateName);
				}
			}
		}
	}

	/// <summary>
	/// Default stats for a player that has no data, for example one placed directly in a scene;
	/// Start uses this when playerData is not valid. playerID 0 makes IsValidPlayer false, so the
	/// network role is Local and pets, the minimap mark and floating info are skipped.
	/// </summary>
	public void Initialize()
	{
		var playerData = UtilEx.NewLuaTable();
		playerData["playerID"] = 0;
		playerData["maxHP"] = 100f;
		playerData["maxSP"] = 100f;
		playerData["attack"] = 1f;
		playerData["defence"] = 0f;
		playerData["moveSpeed"] = 7.5f;
		playerData["name"] = gameObject.name;
		Initialize(playerData);
	}

	public void Initialize(LuaTable lt, LuaTable options = null)
    {
		// Player data is loaded first, because isSelf, the max values and IsValidPlayer below all
		// read it.
		playerData.From(lt);
		if (options != null)
		{
			initOptions.From(options);
		}

		if (isSelf)
		{
			CharacterManager.selfPlayer = this;
		}

		// Uses the riding-aware maxHP, so a player already riding locally starts at the pet's
		// maximum.
		curHP = maxHP;
		curSP = maxSP;
		curTP = maxTP;
		furyValue = 0f;

		curHPOnRidingBattleBegin = 0.0f;

		// EnableAI adds or removes the attack listener only when the flag actually changes, so
		// repeated Initialize calls do not register it twice.
		EnableAI(playerData.aiEnabled);
		ResetNetworkRole();

		if (IsValidPlayer())
		{
			LoadEquipedSkillStateNames();
			OnCurrentPetChanged();
			// isInitializing skips the riding-status switch and the ChangeGuardianPet send;
			// OnBuildCompleted applies the riding status later.
			OnCurrentGuardianPetChanged(true);
		}

		if (isSelf || aiEnabled)
		{
			OnWeaponTypeChanged();
		}

		if (collider != null)
		{ // For GrabNPC
			collider.enabled = true;
		}

		if (isSelf)
		{
			// The self player starts with the dragon's initial fury, replacing the 0 set above,
			// and the UI is told about SP and fury right away.
			var dragon = SkillDataManager.GetDragonBaseInfo(this);
			furyValue = dragon.initFury;
			Messenger.Broadcast<Player>("OnSelfPlayerSPChanged", this);
			Messenger.Broadcast<Player>("OnSelfPlayerFuryChanged", this);
		}

		// Because && binds tighter than ||, the option alone enables the info. Otherwise it needs
		// a non-self player whose info is not disabled and who is either a real player or an NPC.
		isFloatingCharInfoEnabled = initOptions.forceEnableCharInfo ||
			!isSelf && !playerData.charInfoDisabled && (IsValidPlayer() || playerData.isNPC);
		if (isFloatingCharInfoEnabled)
		{
			InitUI();
		}
	}

	public void SetLuaData(LuaTable lt)
	{
		playerData.SetLuaData(lt);
	}

	protected override void Awake()
	{
		base.Awake();

		lockingDegreeThreshold = MathHelper.CosDegree(lockingDegreeThreshold);
		customization = GetComponent<CharacterCustomization>();

		sqrDodgeDetectionRange = dodgeDetectionRange * dodgeDetectionRange;
	}

	protected override void OnDestroy()
	{
		// The listener exists only if EnableAI turned the raw flag on, so the raw flag decides the
		// removal rather than aiEnabled, which also depends on the camera.
		if (_aiEnabled)
		{
			Messenger.RemoveListener<FightableCharacter>("OnCharacterAttacking", OnCharacterAttacking);
		}

		if (customization != null)
		{
			customization.DestroyPet();
		}

		// Network teardown runs before base.OnDestroy, while syncAgent is still in place.
		UninitNetwork();
		base.OnDestroy();
	}

	protected override void Start()
	{
		// A player spawned without Initialize gets default data here, before base.Start.
		if (!playerData.isValid)
		{
			Initialize();
		}

		base.Start();

		if (IsValidPlayer())
		{
			InitMiniMapMark();
		}

		if (isSelf)
		{
			Messenger.Broadcast("OnEnterScene");
		}

		// In the test scene the player is also registered with CharacterManager, with false as the
		// second argument.
		if (ZENVOVIO.GameManager.Instance.inTestScene)
		{
			CharacterManager.AddCharacter(gameObject, false);
		}

		ListenClick();
	}

	protected override void Update()
	{
		base.Update();

		// The self player's experience bar updates every frame. levelUpXP of 0 or less shows 0 to
		// avoid dividing by zero; for example, xp 50 and levelUpXP 200 show 0.25.
		if (headInfo != null && isSelf)
		{
			if (playerData.levelUpXP > 0)
			{
				headInfo.SetExp((float)playerData.xp / playerData.levelUpXP);
			}
			else
			{
				headInfo.SetExp(0);
			}
		}

		// A locked character skips all per-frame gameplay below, and a dead one skips it as well.
		// UpdateRiding runs before MovePlayer, so a dismount this frame already changes the speed
		// MovePlayer computes.
		if (locked)
		{
			return;
		}

		if (!isDead)
		{
			UpdateRiding();
			UpdateRecovery();
			UpdateSlaghter();
			UpdateDodge();
			MovePlayer();
		}
	}

	void UpdateRecovery()
	{
		// Slaves skip regeneration, so only the master or a local copy regenerates SP and TP.
		if (syncAgent.isSlave)
		{
			return;
		}
		
		// Recovery is a per-second rate scaled by the frame time. For example, spRecovery 2 with a
		// 0.5 enhancement gives 3 per second, which is 0.05 per frame at 60 fps.
		float spToRec = playerData.spRecovery * (1 + enhancement.spRecoveryEnhancement);
		ChangeSP(spToRec * Time.deltaTime);

		float tpToRec = playerData.tpRecovery * (1 + enhancement.tpRecoveryEnhancement);
		ChangeTP(tpToRec * Time.deltaTime);
	}

	void UpdateRiding()
	{
		// The timer runs only in a battle stage, on a non-slave, while riding locally. Outside
		// battle the remaining time is frozen.
		if (isRidingBattle && !syncAgent.isSlave && isRidingLocally && Singleton<BattleManager>.Instance.IsInBattleStage())
		{
			ridingBattleTime -= Time.deltaTime;
			if (ridingBattleTime <= 0.0f)
			{
				EndRidingBattle();
			}
		}
	}

	protected override bool ChangeStateHandler(AIBehavior.BaseState curState, AIBehavior.BaseState newState, out AIBehavior.BaseState finalState)
	{
		// Base gets the first chance to claim the change. After that, true is returned while a
		// riding switch is pending and, while riding and alive, for any new state that is neither
		// a riding state nor named Idle, including a null state or one that is not a
		// CharacterBaseState.
		if (base.ChangeStateHandler(curState, newState, out finalState))
		{
			return true;
		}

		if (isUpdatingRidingStatus)
		{
			return true;
		}

		if (isRidingLocally && !isDead)
		{
			var chaState = newState as CharacterBaseState;
			if (!chaState || (!chaState.isRidingState && chaState.name != "Idle"))
			{
				return true;
			}
		}

		return false;
	}

	protected override void OnStateChanged(AIBehavior.BaseState newState, AIBehavior.BaseState previousState)
	{
		base.OnStateChanged(newState, previousState);
		// Every state change is mirrored to the ride pet's AI when the new state is a riding
		// state.
		SyncRidingState(newState as CharacterBaseState);

		if (isSelf && newState && previousState)
		{
			Messenger.Broadcast<string/* new state */, string/* prev state */>("OnStateChanged", newState.name, previousState.name);
		}
		// Reset on every state change, so a manual cast flag set by OnCastSkill lasts only until
		// the next state change.
		isCastingSkillManually = false;
	}

	public void OnCastSkill(SkillInitiativeData data, bool castManually)
	{
		isCastingSkillManually = castManually;

		if (isSelf)
		{
			Messenger.Broadcast<int, int>("OnSelfPlayerCastSkill", data.skillID, data.level);
		}
	}

	public override void LockCharacterAI(bool locked)
	{
		base.LockCharacterAI(locked);
		if (locked && isSelf)
		{ // This is a rough hack. The behavior can be inconsist with Character.DoAttack(),
		  // but since when locked character cannot attack, it doesn't matter too much.
		  // 
		  // The reason for us to do this is that when attack key is down, Player.Update() is
		  // not called and our StandingChase state may not get the chance to change its state.
		  // Therefore we have to reset the key state manually.
			InputManager.Instance.ClearBattleKeys();
		}
	}

	public override AIBehavior.BaseState GetIdleState()
	{
		// 当骑上守护兽时，进入守护兽骑骑乘Idle状态；否则进入正常的Idle状态。
		// 改自对应的PlayerAI.GetIdleState()修改。
		AIBehavior.BaseState idleState = null;
		// RideIdle is used only while riding and not building. If no state has that name,
		// GetStateByName gives null and ?? falls back to the normal idle state.
		if (isRidingLocally && !isBuilding)
		{ // Never change to RideIdle while building, because it may change animation
		  // to a GuardianPet that is different from the one in PlayerAnimationLoader.
			idleState = GetStateByName("RideIdle");
		}

		return idleState ?? base.GetIdleState();
	}

	public PlayerMoveToState GetMoveToState()
	{
		// 当骑上守护兽时，Seeking状态进入骑乘巡航状态。
		PlayerMoveToState moveSeekState = null;

		if (isRidingLocally && !isBuilding)
		{
			moveSeekState = GetStateByName("RideMoveTo") as PlayerMoveToState;
		}

		// `as` binds tighter than ??, so the fallback is the MoveTo state cast to
		// PlayerMoveToState. A RideMoveTo state of another type also falls back.
		return moveSeekState ?? GetStateByName("MoveTo") as PlayerMoveToState;
	}

	public void ListenClick()
	{
		// Called from Start. A click broadcasts the player's Lua data so listeners can pick this
		// player.
		UIClickableCollider colliser = CommonExtern.AddComponentSafe<UIClickableCollider>(gameObject);
		colliser.onClick = new EventDelegate(() => 
		{
			Messenger.Broadcast<LuaTable>("OnPickPlayer", playerData.luaData);
		});
	}

	public Pet GetPet()
	{
		if (customization != null)
		{
			return customization.GetPet();
		}
		return null;
	}

	public GuardianPet GetGuardianPet()
	{
		if (customization != null)
		{
			return customization.GetGuardianPet();
		}
		return null;
	}

	public int GetPetIDToGainReward()
	{
		Pet pet = GetPet();
		// Returns 0 when there is no pet or the pet is dead, so a dead pet gains no reward.
		if (pet != null && !pet.isDead)
		{
			return pet.petData.petID;
		}
		return 0;
	}

	public bool IsValidPlayer()
	{
		// Real players have positive IDs; the default Initialize uses 0.
		return playerData.playerID > 0;
	}

	public void EnableMainWeapon(bool enabled)
	{
		if (customization)
		{
			customization.EnableMainWeapon(enabled);
		}
	}

	public void EnableAI(bool enabled)
	{
		// Acts only on a real change, so the attack listener is never added twice. Disabling also
		// returns the player to idle.
		if (_aiEnabled != enabled)
		{
			_aiEnabled = enabled;
			if (_aiEnabled)
			{
				Messenger.AddListener<FightableCharacter>("OnCharacterAttacking", OnCharacterAttacking);
			}
			else
			{
				ChangeToIdleState(false);
				Messenger.RemoveListener<FightableCharacter>("OnCharacterAttacking", OnCharacterAttacking);
			}
		}
	}

	void OnCharacterAttacking(FightableCharacter character)
	{
		// Listens to every attacking character. Only an alive, hostile, valid attacker other than
		// this player is considered, and only while neither dodge slot is taken, so at most one
		// dodge target is tracked at a time.
		if (!isDead && UtilEx.IsValid(character) && character != this && !pendingTargetToDodge && !targetToDodge &&
			FactionManager.Instance.IsAgainstFaction(this, character))
		{
			var sqrDistance = (character.transform.position - transform.position).sqrMagnitude;
			// Compares squared distances to avoid a square root. With a range of 10 the limit is
			// 100, so an attacker 8 units away (64) qualifies.
			if (sqrDistance < sqrDodgeDetectionRange)
			{
				var options = GameGlobalSettings.Instance.playerAIOptions;
				pendingTargetToDodge = character;
				// The integer Random.Range excludes its maximum, so the delay is from
				// dodgeResponseFrameMin up to dodgeResponseFrameMax minus 1 frames.
				dodgeResponseFrame = Random.Range(options.dodgeResponseFrameMin, options.dodgeResponseFrameMax);
			}
		}
	}

	void UpdateDodge()
	{
		// Unity's object test, so a destroyed target also counts as gone. A pending target is
		// promoted once its delay runs out; for example, a delay of 3 becomes 2, 1 and then 0 on
		// the third Update, and the promotion happens on that frame.
		if (pendingTargetToDodge)
		{
			if (pendingTargetToDodge.isDead)
			{
				pendingTargetToDodge = null;
			}
			else
			{
				if (dodgeResponseFrame > 0)
				{
					--dodgeResponseFrame;
				}

				if (dodgeResponseFrame <= 0)
				{
					targetToDodge = pendingTargetToDodge;
					dodgeTargetAvailableFrame = GameGlobalSettings.Instance.playerAIOptions.dodgeTargetAvailableFrame;
					pendingTargetToDodge = null;
				}
			}
		}
		else if (targetToDodge)
		{
			if (targetToDodge.isDead)
			{
				targetToDodge = null;
			}
			else
			{
				// After promotion the target stays available for the configured number of frames.
				// SetupDodge consumes it earlier if a Dodge state starts, and it is dropped if the
				// target dies.
				if (dodgeTargetAvailableFrame > 0)
				{
					--dodgeTargetAvailableFrame;
				}
				
				if (dodgeTargetAvailableFrame <= 0)
				{
					targetToDodge = null;
				}
			}
		}
	}

	public Resource[] SetupComstomization(CustomizationConfig config, System.Action onCompleted)
	{
		Resource[] deps = null;
		// With customization, the completion callback is handed to it and Setup returns the
		// resources to load. Only the master broadcasts the new appearance, so a receiver does not
		// re-send.
		if (customization)
		{
			customization.onSetupCompleted = onCompleted;
			deps = customization.Setup(config);

			if (syncAgent.isMaster)
			{
				SendChangeApperance(config);
			}
		}
		else
		{
			// Without customization the callback runs at once and null is returned.
			CommonExtern.SafeCall(onCompleted);
		}

		return deps;
	}

	public void SetBathInfo(Transform floatingPivotProvider, Transform colliderProvider)
	{
		if (floatingPivotProvider)
		{
			GetFloatingPivot("FloatingDialogue3D").CopyFrom(floatingPivotProvider, false);
			GetFloatingPivot("FloatingTextPivot").CopyFrom(floatingPivotProvider, false);
			GetFloatingPivot("FloatingCharInfoPivot").CopyFrom(floatingPivotProvider, false);
		}

		if (colliderProvider && characterController)
		{
			// Controller sizes are given in local units, so the provider's values are divided by
			// the player's x scale. For example, a provider radius of 0.5 at scale 2 becomes 0.25,
			// which the scale brings back to 0.5. Only x is read.
			float scale = cachedTransform.localScale.x;
		
			var copyFrom = colliderProvider.GetComponent<CharacterController>();
			characterController.radius = copyFrom.radius / scale;
			characterController.height = copyFrom.height / scale;
			characterController.center = (colliderProvider.localPosition + copyFrom.center) / scale;
		}
	}

	public override void SetHeadInfo(Transform headInfoTR, bool ignoreLvFmt = false)
	{
		base.SetHeadInfo(headInfoTR, ignoreLvFmt);
		// Filled only if base created a head info.
		if (headInfo)
		{
			headInfo.SetName(playerData.name);
			headInfo.SetLevel((int)playerData.level);
			headInfo.SetTitleName(playerData.titleName);
		}
	}

	public override void InitUI()
	{
		base.InitUI();
		// Adds the gold tips at the floating text pivot; UnintUI removes them again.
		Messenger.Broadcast<GameObject, Transform>("OnAddFloatingCharGoldTips", gameObject, GetFloatingPivot("FloatingTextPivot"));
	}

	public override void UnintUI()
	{
		base.UnintUI();
		Messenger.Broadcast<GameObject>("OnRemoveFloatingCharGoldTips", gameObject);
	}

	bool IsRobot()
	{
		// An AI-driven player on the host client acts as a robot, and CalcNetworkRole makes it
		// master there.
		return playerData.aiEnabled && CharacterSyncManager.Instance.isHostClient;
	}

	protected override void InitNetwork()
	{
		base.InitNetwork();

		// These event names must match the strings the Send methods use, including the spelling
		// "ChangerRidingStatus" on both sides.
		syncAgent.RegisterUserEventCallback("Relive", ReceiveRelive);
		syncAgent.RegisterUserEventCallback("ChangeApperance", ReceiveChangeApperacne);
		syncAgent.RegisterUserEventCallback("ChangeGuardianPet", ReceiveChangeGuardianPet);
		syncAgent.RegisterUserEventCallback("ChangerRidingStatus", ReceiveChagneRidingStatus);
	}

	protected override void UninitNetwork()
	{
		base.UninitNetwork();
	}

	public override CharacterSyncAgent.Role CalcNetworkRole()
	{
		// Before player is initialized, we won't know it's a real player yet.
		// Therefore we cannot establish an network connection for now, too.
		if (!IsValidPlayer())
		{
			return CharacterSyncAgent.Role.Local;
		}

		// A set override decides the role before the self and robot rule.
		if (onCalcNetworkRole != null)
		{
			return onCalcNetworkRole();
		}

		return isSelf || IsRobot() ? CharacterSyncAgent.Role.Master : CharacterSyncAgent.Role.Slave;
	}

	public override void OnSyncStarted()
	{
		base.OnSyncStarted();
		if (isSelf)
		{
			// Once sync starts, the self player rebuilds weapon and guardian pet buffs, but only
			// when Lua data is present.
			if (playerData.luaData != null)
			{
				GenerateWeaponBuffs();
				GenerateGuardianPetBuffs();
			}
		}
	}

	public override void SyncRemoteState(string stateName, AIBehavior.BaseState.InitParam param)
	{
		// While building or during a riding switch, the state cannot be applied yet, so it is
		// buffered and replayed later by ApplyLastSyncedStateOnBuilding.
		if (isBuilding || isUpdatingRidingStatus)
		{
			lastSyncedStateOnBuilding.Reset(stateName, param);
		}
		else
		{
			base.SyncRemoteState(stateName, param);
		}
	}

	bool ApplyLastSyncedStateOnBuilding()
	{
		bool ok = false;
		// A buffered state equal to the current state is not forced again. The buffer is cleared
		// in every case, and the return value tells whether a state was forced, which
		// CorrectSlaveRidingState uses.
		if (lastSyncedStateOnBuilding.IsValid() &&
			lastSyncedStateOnBuilding.stateName != GetCurrentStateName())
		{
			ForceChangeStateByName(lastSyncedStateOnBuilding.stateName, lastSyncedStateOnBuilding.initParam);
			ok = true;
		}
		lastSyncedStateOnBuilding.Reset();
		return ok;
	}

	void SendRelive()
	{
		syncAgent.SendReliableEvent("Relive");
	}

	void ReceiveRelive(CharacterSyncAgent.UserEvent e)
	{
		// The relive is forced. Unless this copy is master, RelivePlayer does not send Relive
		// again.
		RelivePlayer(true);
		Messenger.Broadcast<Player>("OnRemotePlayerRelive", this);
	}

	void SendChangeApperance(CustomizationConfig cfg)
	{
		LuaTable lt = UtilEx.NewLuaTable();
		// Only head, body, face, ornament and the main weapon are sent, so the receiver builds a
		// config with just these fields and leaves the other weapon slots at their defaults.
		lt["head"] = cfg.head;
		lt["body"] = cfg.body;
		lt["face"] = cfg.face;
		lt["ornament"] = cfg.ornament;
		lt["mainWeapon"] = cfg.weapons[(int)PlayerWeaponSlot.MainWeapon];
		syncAgent.SendReliableEvent("ChangeApperance", lt.ToJson());
	}

	void ReceiveChangeApperacne(CharacterSyncAgent.UserEvent e)
	{
		// The first string parameter holds the JSON written by SendChangeApperance and is cast to
		// a JSON object.
		JsonObject j = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(e.strParam[0]);
		CustomizationConfig cfg = new CustomizationConfig();
		cfg.head = j.GetString("head");
		cfg.body = j.GetString("body");
		cfg.face = j.GetString("face");
		cfg.ornament = j.GetString("ornament");
		cfg.weapons[(int)PlayerWeaponSlot.MainWeapon] = j.GetString("mainWeapon");
		// No completion callback is passed, and a non-master receiver does not broadcast again.
		SetupComstomization(cfg, null);
	}

	void SendChangeGuardianPet(LuaTable petLuaData)
	{
		// The whole guardian pet Lua table travels as JSON and is turned back into a Lua table by
		// ReceiveChangeGuardianPet.
		syncAgent.SendReliableEvent("ChangeGuardianPet", petLuaData.ToJson());
	}

	void ReceiveChangeGuardianPet(CharacterSyncAgent.UserEvent e)
	{
		var luaData = e.strParam[0].ToLuaTable();
		ChangeCurrentGuardianPet(luaData);
	}

	void SendChangeRidingStatus(bool isRiding)
	{
		// The riding flag is sent as integer 1 or 0 with no string parameter; the receiver
		// compares it against 1.
		syncAgent.SendReliableEvent("ChangerRidingStatus", null, isRiding ? 1 : 0);
	}

	void ReceiveChagneRidingStatus(CharacterSyncAgent.UserEvent e)
	{
		bool isRiding = (e.intParam[0] == 1);
		// The stored flag is updated first so later reapplications, such as OnBuildCompleted, use
		// it. ignoreSync stops the receiver from sending it back.
		playerData.isRiding = isRiding;
		SetRidingStatus(isRiding, true);
	}

	public void SetPositionSafe(Vector3 position)
	{
		// Moves through the move agent, while SetPosition writes the transform directly and
		// bypasses the agent.
		moveAgent.Teleport(position);
	}

	public void SetPosition(Vector3 position)
	{
		transform.position = position;
	}

	public void ChangeRotation(Quaternion rotation)
    {
        transform.rotation = rotation;
    }

	public void ResetMoveSpeed()
	{
		// Runs every frame from MovePlayer, so speed bonuses take effect on the next frame.
		movementSpeed = GetAdjustedMoveSpeed(playerData.moveSpeed);
	}

	public void SetMovable(bool movable)
	{
		this.movable = movable;
	}

	void MovePlayer()
	{
		ResetMoveSpeed();
		//如果摄像机不可用，不能移动
		if(movable
			&& Singleton<GameMainCamera>.Instance.isValid
			&& isSelf)
		{
			if (InputManager.Instance.IsBattleKeyDown(BattleKeyType.Move))
			{
				moveDir = InputManager.Instance.MoveDir;
				deltaMove = movementSpeed * Time.deltaTime * moveDir;

				moveAgent.Move(deltaMove);
				moveAgent.LookTo(moveDir);
			}
		}
	}

	protected override void OnHPPreChanged(ChangeStatus status)
	{
		// When HP is at or below zero during a riding battle, a dismount is requested before base
		// handles the change. The saved pre-ride HP comes back only when the dismount callback
		// runs OnRidingBattleEnd.
		if (isRidingBattle && isRidingLocally && curHP <= 0.0f)
		{
			EndRidingBattle();
		}

		base.OnHPPreChanged(status);
	}

	protected override void OnHPChanged(float change)
	{
		base.OnHPChanged(change);

		if (isDead)
		{
			// On death the player can no longer move by input and loses all statuses.
			SetMovable(false);
			statusController.RemoveAllStatuses();
		}
		else
		{
			if (isSelf)
			{
				// Sent only for the living self player. For example, 250 of 1000 HP gives 0.25 to
				// both the broadcast and selfHPRatioDelegate.
				float ratio = curHP / (float)maxHP;
				Messenger.Broadcast<float>("OnSelfPlayerHPChanged", ratio);

				if (selfHPRatioDelegate != null)
				{
					selfHPRatioDelegate(ratio);
				}
			}
		}

		// Any HP loss is broadcast, even the one that kills.
		if (change < 0)
		{
			Messenger.Broadcast<Player, float>("OnPlayerInjured", this, change);
		}
	}

	protected override void OnSPChanged(float change, ChangeStatus status)
	{
		base.OnSPChanged(change, status);
		if (isSelf)
		{
			Messenger.Broadcast<Player>("OnSelfPlayerSPChanged", this);
		}
	}

	public override void OnFuryValueChanged()
	{
		base.OnFuryValueChanged();
		if (isSelf)
		{
			Messenger.Broadcast<Player>("OnSelfPlayerFuryChanged", this);
		}
    }

	public void RelivePlayer(bool force = false)
	{
		if (isSelf)
		{
			// Restores normal time in case PlayDeadEffect slowed it.
			Time.timeScale = 1.0f;
		}

		// An inactive player is not revived at all, and nothing is broadcast.
		if (gameObject.activeSelf)
		{
			// isDead is cleared before healing so the ChangeHP call applies to a living character.
			isDead = false;
			ChangeHP(maxHP, null, 0, false, force, (float)maxHP);
			ChangeSP(maxSP);
			ChangeTP(maxTP);

			EnableCollider(true);

			// Buffs are rebuilt because statuses were removed on death.
			GenerateWeaponBuffs();
			GenerateGuardianPetBuffs();
			//是否要切换到复活状态
			if (!ChangeStateByName("Relive", true))
			{
				ChangeToIdleState(false);
			}

			if (!string.IsNullOrEmpty(statusEffectOnRelive))
			{
				AddStatusEffect(statusEffectOnRelive, gameObject);
			}

			// Only the master tells other clients; ReceiveRelive calls this method on the
			// receiver.
			if (syncAgent.isMaster)
			{
				SendRelive();
			}

			Messenger.Broadcast<int>("OnPlayerRelive", playerID);
			DebugEx.LogFormatted("Player: {0} relived", name);
		}
	}

	public void OnHeadballPicked()
	{
		if (isDead) return;

		// Heals a fraction of max HP on the player and on a living pet. For example, a ratio of
		// 0.2 with 1000 max HP heals 200.
		ChangeHP(maxHP * playerData.healballRatio);

		Pet pet = GetPet();
		if (pet != null && !pet.isDead)
		{
			pet.ChangeHP(pet.maxHP * playerData.healballRatio);
		}
	}

	private void InitMiniMapMark()
	{
		// The mark is skipped when the minimap is disabled or no mark prefab is configured.
		if (!Singleton<BattleManager>.Instance.isMinimapEnabled)
		{
			return;
		}

		GameGlobalSettings.MiniMapOptions options = GameGlobalSettings.Instance.miniMapOptions;
		if (!options.characterMark)
		{
			return;
		}

		GameObject markObj = Instantiate(options.characterMark) as GameObject;
		CommonExtern.AttachToParent(markObj.transform, transform, false);

		MeshRenderer mr = markObj.GetComponentInChildren<MeshRenderer>();
		if (mr)
		{
			// Reading Unity's material property gives this renderer its own material copy, so the
			// color affects only this mark. A player that is neither friend nor opponent keeps the
			// prefab's color.
			Material m = mr.material;
			if (isSelf)
			{
				m.color = options.selfColor;
			}
			else if (FactionManager.Instance.IsFriendlyFaction(CharacterManager.selfPlayer, this))
			{
				m.color = options.friendColor;
			}
			else if (FactionManager.Instance.IsAgainstFaction(CharacterManager.selfPlayer, this))
			{
				m.color = options.opponentColor;
			}
		}
	}

	public override bool IsValid()
	{
		// A character is valid only when base agrees and the player has a positive ID.
		return base.IsValid() && IsValidPlayer();
	}

	public override void EnableBaseFXs(bool enabled)
	{
		base.EnableBaseFXs(enabled);
		if (onEnableBaseFXs != null)
		{
			onEnableBaseFXs(enabled);
		}
	}

	public override float GetAdjustedMoveSpeed(float moveSpeed)
	{
		// The argument is not read here. Riding gives basicMoveSpeed × (1 + ridingSpeedBonus), for
		// example 6 × 1.5 = 9; on foot it gives moveSpeed × (1 + moveSpeedEnhancement), for
		// example 7.5 × 1.2 = 9.
		if (isRidingLocally)
		{
			return playerData.basicMoveSpeed * (1.0f + curGPData.playerAttr.ridingSpeedBonus);
		}
		else
		{
			return playerData.moveSpeed * (1.0f + enhancement.moveSpeedEnhancement);
		}
	}

	public override void OnPreAttack(PreAttackContext context)
	{
		base.OnPreAttack(context);

		// The attack's skill weapon is shown only when not riding. OnPostAttack passes 0 back
		// afterwards.
		if (context.weaponSlot != null && customization && !isRidingLocally)
		{
			customization.EnableSkillWeapon(context.weaponSlot.Value);
		}

		// SetupDodge must run before LookAtTarget, because LookAtTarget reads the isDodging flag
		// it sets.
		if (aiEnabled)
		{
			SetupDodge();
		}

		LookAtTarget(context);
	}

	public override void OnPostAttack(string stateName, int? weaponSlot)
	{
		base.OnPostAttack(stateName, weaponSlot);

		if (customization && !isRidingLocally)
		{
			customization.EnableSkillWeapon(0);
		}
	}

	void SetupDodge()
	{
		// Dodge data is used only if the attack state is named Dodge. Otherwise isDodging is false
		// and the pending or active targets are kept.
		isDodging = (GetCurrentStateName() == "Dodge");
		if (!isDodging)
		{
			return;
		}

		// The dodge goes backward by default, or directly away from the target. For example, with
		// the player at the origin and the target at (0,0,5), the direction is (0,0,-1).
		dodgeDir = -transform.forward;
		if (targetToDodge != null)
		{
			var offset = transform.position - targetToDodge.transform.position;
			if (offset != Vector3.zero)
			{
				dodgeDir = offset.normalized;
			}
		}

		var options = GameGlobalSettings.Instance.playerAIOptions;
		// A random turn within ±dodgeAngleRange around the up axis varies the escape. The targets
		// are then cleared so the next attacker can be tracked.
		dodgeDir = dodgeDir.RotateByUp(Random.Range(-options.dodgeAngleRange, options.dodgeAngleRange));
		ClearDodge();
	}

	void ClearDodge()
	{
		targetToDodge = null;
		pendingTargetToDodge = null;
	}

	void LookAtTarget(PreAttackContext context)
	{
		// Checked in order: Fixed keeps the facing; Auto with a valid last attack target faces
		// that target unless the self player steers outside the locking cone; Auto for AI faces
		// the closest opponent unless dodging; otherwise the self player tries a target lock and
		// falls back to the input direction.
		if (context.dirMode == PreAttackContext.DirMode.Fixed)
		{
			// Keep current direction in this case.
		}
		else if (context.dirMode == PreAttackContext.DirMode.Auto && UtilEx.IsValid(lastAttackingContext.character))
		{ // Combo
			if (isSelf && InputManager.Instance.IsDirectionArrowDown() &&
				!IsInLockingDegree(lastAttackingContext.character.transform))
			{
				moveAgent.LookTo(InputManager.Instance.MoveDir);
			}
			else
			{
				moveAgent.LookAt(lastAttackingContext.character.transform);
			}
		}
		else if (context.dirMode == PreAttackContext.DirMode.Auto && aiEnabled)
		{ // Combo
			if (!isDodging)
			{
				FightableCharacter target = FactionManager.Instance.FindOpponent(this, float.MaxValue, CharacterFindMode.Closest);
				if (target != null)
				{
					moveAgent.LookAt(target.transform);
				}
			}
		}
		else if (isSelf && !TryLockTarget(context) && InputManager.Instance.IsDirectionArrowDown())
		{
			moveAgent.LookTo(InputManager.Instance.MoveDir);
		}
	}

	bool TryLockTarget(PreAttackContext context)
	{
		if (context.firstLock != null)
		{
			// The search follows the held direction, or the current facing when no arrow is held.
			// The locked target is stored on the context for the attack to use.
			Vector3 searchDir = InputManager.Instance.IsDirectionArrowDown() ? InputManager.Instance.MoveDir : transform.forward;
			FightableCharacter lockedTarget = FactionManager.Instance.FindOpponentToLock(this, searchDir, context.firstLock);
			if (lockedTarget)
			{
				moveAgent.LookAt(lockedTarget.transform);
				context.lockedTarget = lockedTarget;
				return true;
			}
		}

		return false;
	}

	bool IsInLockingDegree(Transform target)
	{
		Vector3 dir = target.position - transform.position;
		// A target at the same position counts as inside the cone.
		if (dir == Vector3.zero)
		{
			return true;
		}

		// The dot product of the unit offset and the input direction is compared against the
		// converted threshold, so a larger threshold means a narrower cone.
		return Vector3.Dot(dir.normalized, InputManager.Instance.MoveDir) >= lockingDegreeThreshold;
	}

	// 触发一次攻击。此方法只用于客户端表现处理。
	public override void OnAttacking(FightableCharacter defender,
		string attackStateName, AttackType attackType, AttackSkillType attackSkillType,
		float damage, float actualDamage, ChangeStatus status)
	{
		base.OnAttacking(defender, attackStateName, attackType, attackSkillType, damage, actualDamage, status);

		if (isSelf)
		{
			// The first hit only opens the window and resets the count, so a kill on that first
			// hit is not counted; only later hits on dead defenders add to it.
			if (!slaughterBegan)
			{
				slaughterBegan = true;
				slaughterTime = RewardManager.monsterKillBonusData.slaughterData.duration;
				slaughterCount = 0;
			}
			else if (defender.isDead)
			{
				slaughterCount++;
			}

			// Fury comes only from physical attacks on foot, with the PvP amount when the defender
			// is a Player.
			if (!isRidingLocally && attackType == AttackType.PhysicalAttack)
			{
				var furyOnAttack = (defender is Player) ? playerData.furyOnAttackPvp : playerData.furyOnAttack;
				ChangeFuryValue(furyOnAttack);
			}

			Messenger.Broadcast<float>("OnSelfPlayerAttacking", damage);
		}
	}

	public override void OnAttacked(FightableCharacter attacker,
		string attackStateName, AttackType attackType, AttackSkillType attackSkillType,
		float damage, float actualDamage, ChangeStatus status)
	{
		base.OnAttacked(attacker, attackStateName, attackType, attackSkillType, damage, actualDamage, status);

		if (isSelf && damage > 0)
		{
			Messenger.Broadcast("OnSelfPlayerAttacked");
		}

		// Any hit cancels pending and active dodge targets.
		ClearDodge();
	}

	protected override void OnDamaged(FightableCharacter attacker, float value, ChangeStatus status, bool ignoreDeadState, float lastHP)
	{
		base.OnDamaged(attacker, value, status, ignoreDeadState, lastHP);

		float time = Time.time;

		// Each proc needs its random chance and an expired cooldown. The chance is rolled before
		// the cooldown check. For example, with a 5 s cooldown, a proc at 10 s allows the next one
		// at 15 s, and it heals maxHP × hpRecOnDamValue.
		if (MathHelper.TestRatio(playerData.hpRecOnDamRatio) && time >= nextHpRecOnDamTime)
		{
			nextHpRecOnDamTime = time + playerData.hpRecOnDamCD;
			ChangeHP(maxHP * playerData.hpRecOnDamValue, null, ChangeStatus.RecHPOnDam, false, 0f, false);
		}

		if (MathHelper.TestRatio(playerData.spRecOnDamRatio) && time >= nextSpRecOnDamTime)
		{
			nextSpRecOnDamTime = time + playerData.spRecOnDamCD;
			ChangeSP(maxSP * playerData.spRecOnDamValue, ChangeStatus.RecSPOnDam);
		}

		// The block procs are checked only when the change status carries the Block flag, and they
		// use their own cooldowns.
		if ((status & ChangeStatus.Block) != 0)
		{
			if (MathHelper.TestRatio(playerData.hpRecOnBloRatio) && time >= nextHpRecOnBloTime)
			{
				nextHpRecOnBloTime = time + playerData.hpRecOnBloCD;
				ChangeHP(maxHP * playerData.hpRecOnBloValue, null, ChangeStatus.RecHPOnBlo, false, 0f, false);
			}

			if (MathHelper.TestRatio(playerData.spRecOnBloRatio) && time >= nextSpRecOnBloTime)
			{
				nextSpRecOnBloTime = time + playerData.spRecOnBloCD;
				ChangeSP(maxSP * playerData.spRecOnBloValue, ChangeStatus.RecSPOnBlo);
			}
		}

		if (isSelf)
		{
			// Fury from damage is skipped while riding, with the PvP amount used when the attacker
			// is a Player.
			if (!isRidingLocally)
			{
				var furyOnDamage = (attacker is Player) ? playerData.furyOnDamagePvp : playerData.furyOnDamage;
				ChangeFuryValue(furyOnDamage);
			}

			Messenger.Broadcast("OnSelfPlayerDamaged");
		}
	}

	void UpdateSlaghter()
	{
		if (slaughterBegan)
		{
			slaughterTime -= Time.deltaTime;
			// When the window expires, the bonus is shown if kills reached the required count. The
			// window is then closed so the next hit opens a new one.
			if (slaughterTime <= 0)
			{
				if (slaughterCount >= RewardManager.monsterKillBonusData.slaughterData.killCount)
				{
					Singleton<BattleManager>.Instance.ShowKillBonus(MonsterKillBonusType.Slaughter);
				}
				slaughterBegan = false;
			}
		}
	}

	public override void OnFreeMove(float moveSpeed, bool faceToMoveDir)
	{
		// Direction priority: held self input, then the AI dodge direction, then toward the
		// closest opponent. With none of these, the player neither moves nor turns.
		moveDir = Vector3.zero;
		if (isSelf && InputManager.Instance.IsDirectionArrowDown())
		{
			moveDir = InputManager.Instance.MoveDir;
		}
		else if (aiEnabled)
		{
			if (isDodging)
			{
				moveDir = dodgeDir;
			}
			else
			{
				FightableCharacter target = FactionManager.Instance.FindOpponent(this, float.MaxValue, CharacterFindMode.Closest);
				if (target != null)
				{
					moveDir = target.transform.position - transform.position;
				}
			}
		}

		if (moveDir != Vector3.zero)
		{
			moveDir.Normalize();
			// A speed of 0 only turns the character. The direction is normalized first, so the
			// step is moveSpeed × frame time.
			if (moveSpeed != 0.0f)
			{
				deltaMove = moveDir * moveSpeed * Time.deltaTime;
				moveAgent.Move(deltaMove);
			}

			if (faceToMoveDir)
			{
				moveAgent.LookTo(moveDir);
			}
		}
	}

    public override void OnDeadStateBegin()
    {
		base.OnDeadStateBegin();
		if (isSelf)
		{
			// Only the self player's death slows time.
			StartCoroutine(PlayDeadEffect());
		}
    }

	IEnumerator PlayDeadEffect()
	{
		Time.timeScale = TIME_SCALE_ON_DEAD;
		yield return new WaitForSeconds(TIME_SCALE_DURATION_ON_DEAD);
		Time.timeScale = 1.0f;
	}

    public override void OnDeadStateEnd()
    {
        base.OnDeadStateEnd();
		if (isSelf)
		{
			// Time is reset here too, in case the slow-motion coroutine was stopped before it
			// restored it.
			Time.timeScale = 1.0f;
		}

		if (onDeadStateEnd != null)
		{
			onDeadStateEnd();
		}

		Messenger.Broadcast<Player>("OnPlayerDead", this);
    }

	public override float GetDamageOnRace(Race race)
	{
		switch (race)
		{
			// Only Hero has a player-specific value; every other race falls back to base.
			case Race.Hero:
				return playerData.damOnHero;
		}

		return base.GetDamageOnRace(race);
	}

	public override float GetDamageByRace(Race race)
	{
		switch (race)
		{
			case Race.Hero:
				return playerData.damByHero;
		}

		return base.GetDamageByRace(race);
	}

	public override string GetAdditionalStatusEffectOnAttack()
	{
		return SkillDataManager.GetMeleeBuff(this);
	}

	public override DamBuffData GetBuffDamStatusEffectOnAttack()
	{
		return SkillDataManager.GetDamBuff(this);
	}

	protected override bool TestAdditionalStatusEffectImmnueImpl(string effectName)
	{
		return SkillDataManager.TestBuffImmune(effectName, this);
	}

	public override float GetBuffTimeBonus(string effectName)
	{
		return SkillDataManager.GetBuffTimeBonus(effectName, this);
	}

	public override float GetDamOnByTargetBuffs(FightableCharacter target)
	{
		// Fills the shared static list, returns 0 without consulting SkillDataManager when it is
		// empty, and otherwise clears it after copying, so the list is empty on return either way.
		// The three methods below follow the same pattern.
		target.GetAllStatusEffectNames(buffNames);
		if (buffNames.Count == 0)
		{
			return 0;
		}

		string[] buffNamesArray = buffNames.ToArray();
		buffNames.Clear();

		return SkillDataManager.GetDamOnByTargetBuffs(buffNamesArray, this);
	}

	public override float GetDamByByTargetBuffs(FightableCharacter target)
	{
		target.GetAllStatusEffectNames(buffNames);
		if (buffNames.Count == 0)
		{
			return 0;
		}

		string[] buffNamesArray = buffNames.ToArray();
		buffNames.Clear();

		return SkillDataManager.GetDamByByTargetBuffs(buffNamesArray, this);
	}

	public override float GetDamOnBySelfBuffs()
	{
		GetAllStatusEffectNames(buffNames);
		if (buffNames.Count == 0)
		{
			return 0;
		}

		string[] buffNamesArray = buffNames.ToArray();
		buffNames.Clear();

		return SkillDataManager.GetDamOnBySelfBuffs(buffNamesArray, this);
	}

	public override float GetDamByBySelfBuffs()
	{
		GetAllStatusEffectNames(buffNames);
		if (buffNames.Count == 0)
		{
			return 0;
		}

		string[] buffNamesArray = buffNames.ToArray();
		buffNames.Clear();

		return SkillDataManager.GetDamByBySelfBuffs(buffNamesArray, this);
	}

	public override bool IsAwaked(int weaponSlot)
	{
		if (LuaFunctionHelper.IsWeaponAwaked != null)
		{
			// The Lua helper's result is converted to a bool. Without the helper, base decides.
			return System.Convert.ToBoolean(LuaFunctionHelper.IsWeaponAwaked(weaponSlot, playerData.luaData));
		}

		return base.IsAwaked(weaponSlot);
	}

	/// <summary>
	/// One instance shared by every Player and overwritten on each call, so a returned reference
	/// holds valid values only until the next call.
	/// </summary>
	static NextSkillEnhancement _nextSklEnhance = new NextSkillEnhancement();

	protected override NextSkillEnhancement GetNextSkillEnhancement(int weaponSlot)
	{
		if (LuaFunctionHelper.GetWeaponNextSkillEnhancment != null)
		{
			LuaTable table = LuaFunctionHelper.GetWeaponNextSkillEnhancment(weaponSlot, playerData.luaData);
			if (table != null)
			{
				_nextSklEnhance.From(table);
				return _nextSklEnhance;
			}
		}

		return base.GetNextSkillEnhancement(weaponSlot);
	}

	public void RegisterAvailableTreasureBox(TreasureBox treasureBox)
	{
		// The first registered box wins and later ones are ignored until it unregisters. Only the
		// same object can unregister it. Ore points and flags below follow the same rule.
		if (availableTreasureBox == null)
		{
			availableTreasureBox = treasureBox;
			Messenger.Broadcast("OnInteractionBegin", "TreasureBox");
		}
	}

	public void UnregisterAvailableTreasureBox(TreasureBox treasureBox)
	{
		if (availableTreasureBox == treasureBox)
		{
			availableTreasureBox = null;
			Messenger.Broadcast("OnInteractionEnd");
		}
	}

	public void RegisterAvailableOrePoint(OrePoint orePoint)
	{
		if (availableOrePoint == null)
		{
			availableOrePoint = orePoint;
			Messenger.Broadcast("OnInteractionBegin", "OrePoint");
		}
	}

	public void UnregisterAvailableOrePoint(OrePoint orePoint)
	{
		if (availableOrePoint == orePoint)
		{
			availableOrePoint = null;
			Messenger.Broadcast("OnInteractionEnd");
		}
	}

	public void RegisterAvailableFlag(Flag flag)
	{
		if (availableFlag == null)
		{
			availableFlag = flag;
			Messenger.Broadcast("OnInteractionBegin", "Flag");
		}
	}

	public void UnregisterAvailableFlag(Flag flag)
	{
		if (availableFlag == flag)
		{
			availableFlag = null;
			Messenger.Broadcast("OnInteractionEnd");
		}
	}

	public void OnLevelUp()
	{
		// Leveling up refills HP and SP and refreshes the level shown on the head info.
		ChangeHP(maxHP);
		ChangeSP(maxSP, ChangeStatus.RecSPCommon);
		if (headInfo)
		{
			headInfo.SetLevel((int)playerData.level);
		}
	}

	public Resource OnCurrentPetChanged() // Pet only
	{
		if (initOptions.ignorePet)
		{
			return null;
		}

		// PlayerData decides whether the pet really changed. With no local data, an empty prefab
		// name is passed and the returned resource is handed back to the caller.
		if (playerData.OnCurrentPetChanged() && customization != null)
		{
			PetLocalData local = playerData.currentPetData.local;
			return customization.ChangePet(local != null ? local.prefab : string.Empty);
		}

		return null;
	}

	public void OnCurrentPetLevelUp()
	{
		if (initOptions.ignorePet)
		{
			return;
		}

		// The change handler is reused to refresh the pet data, and its result is ignored.
		playerData.OnCurrentPetChanged();
		var pet = GetPet();
		if (pet != null)
		{
			pet.OnLevelUp();
		}
	}

	public void OnCurrentGuardianPetChanged(bool isInitializing = false)
	{
		// Requires valid player data and the Lua helper; otherwise nothing changes.
		if (playerData.isValid && LuaFunctionHelper.GetCurrentGuardianPetInfo != null)
		{
			ChangeCurrentGuardianPet(LuaFunctionHelper.GetCurrentGuardianPetInfo(playerData.luaData), isInitializing);
		}
	}

	public void ChangeCurrentGuardianPet(LuaTable petLuaData, bool isInitializing = false)
	{
		if (initOptions.ignoreGuardianPet)
		{
			return;
		}

		// Stops when PlayerData reports no change.
		if (!playerData.ChangeCurrentGuardianPet(petLuaData))
		{
			return;
		}

		if (!isInitializing)
		{
			// Outside initialization the riding status is reapplied so the models swap to the new
			// pet, without a riding sync; the master sends the whole pet table instead.
			SetRidingStatus(playerData.isRiding, true);
			if (syncAgent.isMaster)
			{
				SendChangeGuardianPet(petLuaData);
			}
		}
	}

	public void OnBuildCompleted(System.Action cb)
	{
		// After building, the character is initialized, a slave replays any buffered remote state,
		// and riding is reapplied silently with a forced idle and no FX. cb runs whether or not
		// riding succeeded.
		InitCharacter();

		if (syncAgent.isSlave)
		{
			ApplyLastSyncedStateOnBuilding();
		}

		SetRidingStatus(playerData.isRiding, true, true, true, success =>
		{
			CommonExtern.SafeCall(cb);
		});
	}

	public float GetRidingTimeRemainingRatio()
	{
		var gpData = curGPData;
		if (gpData.local != null)
		{
			// Returns 0 without local pet data. For example, 12 s left of a 30 s riding battle
			// gives 0.4.
			return ridingBattleTime / gpData.playerAttr.ridingBattleTime;
		}

		return 0.0f;
	}

	public void SetRidingStatus(bool riding, bool ignoreSync = false,
		bool forceIdle = false, bool ignoreFX = false, System.Action<bool> callback = null)
	{
		// Each early return reports false to the callback: while building, dead or without
		// customization; when mounting while blocked in a battle stage; inside an interaction
		// state; or without local pet data.
		if (isBuilding || isDead || !customization)
		{
			CommonExtern.SafeCall<bool>(callback, false);
			return;
		}

		// 战斗场景的骑乘状态除了GuardianPet自己决定外，还受Character的Blocked状态控制。
		// 比如对BOSS使用的控制技能可以强迫BOSS脱离骑乘状态。
		if (riding && Singleton<BattleManager>.Instance.IsInBattleStage() && IsBlocked())
		{
			// Keep SelfLayer from changing to riding mode.
			// This value will be adjusted again automatically in a few moments later.
			CommonExtern.SafeCall<bool>(callback, false);
			return;
		}

		if (GetCurrentState() as InteractionBaseState != null)
		{
			// Currently in an InteractionBaseState, don't change riding status.
			CommonExtern.SafeCall<bool>(callback, false);
			return;
		}

		var locData = curGPData.local;
		if (locData == null)
		{
			CommonExtern.SafeCall<bool>(callback, false);
			return;
		}

		// Compared before the flag is overwritten, so the FX and isRidingChanged reflect the old
		// value.
		bool isRidingChanged = (riding != isRidingLocally);
		isRidingLocally = riding;
		// From here until changeStatus runs, ChangeStateHandler refuses state changes and remote
		// states are buffered.
		isUpdatingRidingStatus = true;

		if (!ignoreSync && syncAgent.isMaster)
		{
			SendChangeRidingStatus(isRidingLocally);
		}

		System.Action changeStatus = () =>
		{
			if (!ignoreFX)
			{
				// The mount FX plays whenever riding, and on a dismount only if the status
				// actually changed.
				if (isRidingLocally || isRidingChanged)
				{
					FXManager.Instance.Play(fxOnRide.ExportFXInfo(gameObject));
				}
			}

			customization.EnableGuardianPetRide(isRidingLocally);
			customization.EnableGuardianPet(!isRidingLocally);
			customization.EnableSkillWeapon(0);
			customization.EnableMainWeapon(!isRidingLocally);

			// 调整浮动UI的高度
			ResetFloatingPivots(isRidingLocally ? locData.charInfoOffset : 0);

			// 切换到骑宠对应的状态
			isUpdatingRidingStatus = false;
			// isUpdatingRidingStatus is cleared before this change because ChangeStateHandler
			// would otherwise block it. When dismounting during Intro, Born or BornIdle the
			// current state is kept.
			if (isRidingLocally || !showStates.Contains(GetCurrentStateName()))
			{
				ChangeToIdleState(forceIdle);
			}

			// On a slave, a buffered remote state is applied now, or else the current riding state
			// is mirrored to the pet.
			CorrectSlaveRidingState();

			var petAI = GetGuardianPet();
			if (petAI)
			{
				petAI.OnRiding(isRidingLocally);
			}
		};

		if (isRidingLocally)
		{
			// Guardian pet buffs are removed while riding, and the riding battle starts before the
			// ride model loads.
			ClearGuardianPetBuffs();
			OnRidingBattleBegin();

			customization.ChangeGuardianPetRide(locData.ridePrefab, playerAnmLoader =>
			{
				var realCallback = new System.Action(() =>
				{
					changeStatus();
					CommonExtern.SafeCall<bool>(callback, true);
				});

				// With an animation loader, changeStatus waits until the player animations for
				// this gender are loaded.
				if (playerAnmLoader)
				{
					playerAnmLoader.Load(playerData.gender, animCom, realCallback);
				}
				else
				{
					realCallback();
				}
			});
		}
		else
		{
			// On dismount, changeStatus runs after the pet prefab loads, then pet buffs return and
			// the riding battle ends, which restores the saved HP.
			var realCallback = new System.Action(() =>
			{
				changeStatus();
				GenerateGuardianPetBuffs();
				OnRidingBattleEnd();
				CommonExtern.SafeCall<bool>(callback, true);
			});
			customization.ChangeGuardianPet(locData.prefab, realCallback);
		}
	}

	void EndRidingBattle()
	{
		// Slaves never dismount on their own; the master's synced riding status drives them.
		if (!syncAgent.isSlave)
		{
			SetRidingStatus(false);
		}
	}

	void ResetFloatingPivots(float extraOffset)
	{
		// Each pivot gets the global offset plus the mount's offset, for example 0.5 + 1.2 = 1.7
		// while riding and 0.5 on foot.
		float offset = GameGlobalSettings.Instance.characterOptions.floatingPivotOffset + extraOffset;
		GetFloatingPivot("FloatingDialogue3D").ResetFloatingPivot(offset);
		GetFloatingPivot("FloatingTextPivot").ResetFloatingPivot(offset);
		GetFloatingPivot("FloatingCharInfoPivot").ResetFloatingPivot(offset);
	}

	void CorrectSlaveRidingState()
	{
		// Mirroring the state is skipped when a buffered state was just forced, because that state
		// change already mirrors itself through OnStateChanged.
		if (syncAgent.isSlave && !ApplyLastSyncedStateOnBuilding())
		{
			SyncRidingState(GetCurrentState() as CharacterBaseState);
		}
	}

	void SyncRidingState(CharacterBaseState state)
	{
		if (!state || !state.isRidingState || !isRidingLocally)
		{ // Since current state is not a riding state, no need to manually adjust it.
			return;
		}

		var petAI = customization.GetGuardianPetRideAI();
		if (petAI)
		{
			string stateName;
			// The state's riding override name is used when set, and the animation frame is copied
			// so the pet stays in step with the rider.
			if (string.IsNullOrEmpty(state.overridedRidingStateName))
			{
				stateName = state.name;
			}
			else
			{
				stateName = state.overridedRidingStateName;
			}

			petAI.ChangeActiveStateByName(stateName);
			var animState = petAI.currentState as AnimationBasedState;
			if (animState)
			{
				animState.SetAnimationFrame(state.GetCurrentAnimationFrame());
			}
		}
	}

	void OnRidingBattleBegin()
	{
		// Runs once per battle, only for non-slaves in a battle stage.
		if (isRidingBattle || syncAgent.isSlave || !Singleton<BattleManager>.Instance.IsInBattleStage())
		{
			return;
		}

		isRidingBattle = true;
		ridingBattleTime = curGPData.playerAttr.ridingBattleTime;
		// maxHP is already the pet's here because isRidingLocally was set. For example, a rider at
		// 400 of 1000 HP with a pet maximum of 5000 goes to 5000, and 400 is saved.
		curHPOnRidingBattleBegin = curHP;
		curHP = maxHP;

		if (headInfo)
		{
			headInfo.SetHP(curHP, maxHP);
		}

		// The rider is immune to injury and status effects for the whole riding battle.
		SetInvincibleStatusMaskAlways(InvincibleStatusMask.InjureImmune | InvincibleStatusMask.StatusEffectImmune);
		Messenger.Broadcast("OnRidingBattleBegin");
	}

	void OnRidingBattleEnd()
	{
		if (!isRidingBattle || syncAgent.isSlave || !Singleton<BattleManager>.Instance.IsInBattleStage())
		{
			return;
		}

		isRidingBattle = false;

		// maxHP is the player's again, so the saved value is capped by it. In the example above HP
		// returns to 400.
		curHP = Mathf.Min(curHPOnRidingBattleBegin, maxHP);
		curHPOnRidingBattleBegin = 0.0f;

		if (headInfo)
		{
			headInfo.SetHP(curHP, maxHP);
		}

		SetInvincibleStatusMaskAlways(default(InvincibleStatusMask));
		Messenger.Broadcast("OnRidingBattleEnd");
	}

	void GenerateGuardianPetBuffs()
	{
		// Nothing happens when guardian pets are ignored or on a slave.
		if (initOptions.ignoreGuardianPet || syncAgent.isSlave)
		{
			return;
		}

		if (IsStatusEffectValidInScene())
		{
			// The old guardian pet buff is removed before the current pet's buff, if it has one,
			// is added.
			RemoveBuffs(StatusEffectNameSpace.BuffType.GuardianPetBuff);

			GuardianPetPlayerAttr attr = curGPData.playerAttr;
			if (!string.IsNullOrEmpty(attr.buffName))
			{
				AddBuff(attr.buffName, (int)attr.buffLevel, StatusEffectNameSpace.BuffType.GuardianPetBuff, gameObject, 0f, 0f, false);
			}
		}
	}

	void ClearGuardianPetBuffs()
	{
		if (initOptions.ignoreGuardianPet || syncAgent.isSlave)
		{
			return;
		}

		if (IsStatusEffectValidInScene())
		{
			RemoveBuffs(StatusEffectNameSpace.BuffType.GuardianPetBuff);
		}
	}

	public void RideForUI(string rideGPRes)
	{
		if (!customization)
		{
			return;
		}

		// The UI preview sets the flag even while a switch is pending and then returns. The
		// pending changeStatus reads the field when it runs, so the newest flag wins, but no other
		// model load starts.
		isRidingLocally = !string.IsNullOrEmpty(rideGPRes);

		if (isUpdatingRidingStatus)
		{
			return;
		}

		// This path does no sync, buffs, riding battle, FX or pivot changes, and it always forces
		// idle.
		isUpdatingRidingStatus = true;

		System.Action changeStatus = () =>
		{
			customization.EnableGuardianPetRide(isRidingLocally);
			customization.EnableSkillWeapon(0);
			customization.EnableMainWeapon(!isRidingLocally);
			isUpdatingRidingStatus = false;
			ChangeToIdleState(true);
		};
		if (isRidingLocally)
		{
			customization.ChangeGuardianPetRide(rideGPRes, playerAnmLoader =>
			{
				if (playerAnmLoader)
				{
					playerAnmLoader.Load(playerData.gender, animCom, changeStatus);
				}
				else
				{
					changeStatus();
				}
			});
		}
		else
		{
			// Dismounting clears the ride model with an empty resource and applies the status at
			// once.
			customization.ChangeGuardianPetRide(string.Empty, null);
			changeStatus();
		}
	}

	public void OnWeaponTypeChanged()
	{
		GenerateWeaponBuffs();
	}

	void GenerateWeaponBuffs()
	{
		if (IsStatusEffectValidInScene())
		{
			// Every PlayerSkillBuff is removed and passive skills add theirs back. Buffs that
			// GenerateStatusEffectByStateName added with the same type are removed as well.
			RemoveBuffs(StatusEffectNameSpace.BuffType.PlayerSkillBuff);
			GenerateStatusEffectByPassiveSkills();
		}
	}

	public void GenerateStatusEffectByPassiveSkills()
	{
		var passiveSkills = SkillDataManager.GetPassiveSkills(this);
		for (int i = 0; i < passiveSkills.Count; ++i)
		{
			var key = passiveSkills[i];
			var passiveSkillData = SkillDataManager.GetSkillPassiveData(key);
			// Skills without passive data and empty effect names are skipped.
			if (passiveSkillData != null)
			{
				for (int j = 0; j < passiveSkillData.statusEffects.Count; ++j)
				{
					string effectName = passiveSkillData.statusEffects[j];
					if (!string.IsNullOrEmpty(effectName))
					{
						AddBuff(effectName, passiveSkillData.level, StatusEffectNameSpace.BuffType.PlayerSkillBuff, gameObject, 0f, 0f, false);
					}
				}
			}
		}
	}

	public override bool GenerateStatusEffectByStateName(string stateName, int weaponSlot,
		int prevFrame, int curFrame, Character owner, NextSkillEnhancement enh = null)
	{
		var data = SkillDataManager.GetSkillInitiativeData(stateName, weaponSlot, this);
		if (data == null)
		{
			return false;
		}

		bool isHit = false;
		for (int i = 0; i < data.statusEffects.Count; ++i)
		{
			var statusInfo = data.statusEffects[i];
			// An effect fires when its start frame lies in (prevFrame, curFrame]. For example,
			// with a start frame of 10, a call with 8→11 fires it and a later call with 11→13 does
			// not.
			if (curFrame >= statusInfo.startFrame && prevFrame < statusInfo.startFrame)
			{
				if (!string.IsNullOrEmpty(statusInfo.effectName))
				{
					if (IsNextSkillValidInState(stateName))
					{
						// An explicit enhancement overrides the stored one; its time and HP
						// bonuses apply only when the next-skill enhancement is valid for this
						// state.
						var targetEnh = enh ?? nextSkillEnhancement;
						owner.AddBuff(statusInfo.effectName, data.level, StatusEffectNameSpace.BuffType.PlayerSkillBuff,
							gameObject, targetEnh.buffTimeBonus, targetEnh.hpRecoveryBonus, true);
					}
					else
					{
						owner.AddBuff(statusInfo.effectName, data.level, StatusEffectNameSpace.BuffType.PlayerSkillBuff, gameObject, 0f, 0f, true);
					}

					isHit = true;
				}
				else
				{
					// An empty effect name is logged and does not count as a hit.
					DebugEx.LogErrorFormatted("Tring to generate status effect for [{0}] of [{1}] with empty status effect name.", stateName, gameObject.name);
				}
			}
		}
		return isHit;
	}

    public override void RemoveStatusEffectByStateName(string stateName, int weaponSlot, int prevFrame, Character owner)
    {
		var data = SkillDataManager.GetSkillInitiativeData(stateName, weaponSlot, this);
		if (data == null)
		{
			return;
		}

		for (int i = 0; i < data.statusEffects.Count; ++i)
		{
			var statusInfo = data.statusEffects[i];
			// Only autoRemove effects whose start frame is at or before prevFrame, so already
			// fired, are removed from the owner.
			if (statusInfo.autoRemove && prevFrame >= statusInfo.startFrame && !string.IsNullOrEmpty(statusInfo.effectName))
			{
				owner.RemoveStatusEffect(statusInfo.effectName, false, false);
			}
		}
    }

    public override bool TryGetSkillDetailByStateName(string stateName, int weaponSlot, int attackIndex, ref SkillDetail detail)
    {
		var data = SkillDataManager.GetSkillInitiativeData(stateName, weaponSlot, this);
		if (data == null)
		{
			// States without skill data, or with no basic data, fall back to base.
			return base.TryGetSkillDetailByStateName(stateName, weaponSlot, attackIndex, ref detail);
		}

		var skillData = SkillDataManager.GetSkillBasicData(data.skillID);
		if (skillData == null)
		{
			return base.TryGetSkillDetailByStateName(stateName, weaponSlot, attackIndex, ref detail);
		}

		detail.Reset();

		detail.attackType = skillData.attackType;
		detail.attackSkillType = skillData.attackSkillType;
		// Per-attack values are picked by attackIndex from the skill's arrays.
		detail.tpDamage = UtilEx.GetValueByIndex<EncryptedFloat>(data.tpDamages, attackIndex, 0);
		detail.efficiency = UtilEx.GetValueByIndex<EncryptedFloat>(data.efficiencies, attackIndex, 0);
		detail.effectID = UtilEx.GetValueByIndex<EncryptedInt>(data.effectIDs, attackIndex, 0);
		detail.projectileTPDamage = UtilEx.GetValueByIndex<EncryptedFloat>(data.projectileTPDamages, attackIndex, 0);
		detail.projectileEfficiency = UtilEx.GetValueByIndex<EncryptedFloat>(data.projectileEfficiencies, attackIndex, 0);
		detail.projectileEffectID = UtilEx.GetValueByIndex<EncryptedInt>(data.projectileEffectIDs, attackIndex, 0);
		detail.critRatio = data.critRatio;
		detail.critDamBonus = data.critDamBonus;
		detail.spRecoveryOnTargetDead = data.spRecoveryOnTargetDead;
		detail.buffAgainstBonusEffects.AddRange(data.statusEffectAgainstBonusEffects);

		// 伤害加成
		for (int i = 0; i < data.statusEffectBonusEffects.Count; ++i)
		{
			var buff = data.statusEffectBonusEffects[i];
			if (ContainsStatusEffect(buff.statusEffectName))
			{
				if (buff.bonusEfficiency != 0)
				{
					// A zero efficiency counts as 1 before the bonus, so 0 with a 0.5 bonus gives
					// 1.5, while 1.2 gives 1.8. Several matching buffs compound.
					detail.efficiency = (detail.efficiency == 0 ? 1.0f : detail.efficiency) * (1.0f + buff.bonusEfficiency);
					detail.projectileEfficiency = (detail.projectileEfficiency == 0 ? 1.0f : detail.projectileEfficiency) * (1.0f + buff.bonusEfficiency);
				}

				if (buff.bonusEffectID != 0)
				{
					detail.effectID = buff.bonusEffectID;
					detail.projectileEffectID = buff.bonusEffectID;
				}

				// An autoRemove buff is consumed here, so this query changes state and a repeated
				// query no longer gets that bonus.
				if (buff.autoRemove)
				{
					RemoveStatusEffect(buff.statusEffectName, true, false);
				}
			}
		}

		return true;
    }

	public void GetDragonAttackInfo(out float tpDamage, out float efficiency)
	{
		var data = SkillDataManager.GetDragonBaseInfo(this);
		tpDamage = data.tpDamage;
		efficiency = data.efficiency;
	}

	//获取对话文本
	public override string GetStateDialogueText(string stateName)
	{
		var data = SkillDataManager.GetSkillBasicData(stateName, this);
		if (data != null && data.dialogueTexts.Count > 0)
		{
			// The integer Random.Range excludes the count, so every index is valid.
			return data.dialogueTexts[Random.Range(0, data.dialogueTexts.Count)];
		}
		
		return base.GetStateDialogueText(stateName);
	}

	//获取音效
	public override string GetStateSkillSound(string stateName)
	{
		var data = SkillDataManager.GetSkillBasicData(stateName, this);
		if (data == null)
			return base.GetStateSkillSound(stateName);

		// The sound list is picked by gender. A missing or empty list falls back to base.
		var sounds = (playerData.gender == PlayerGender.Man) ? data.manSounds : data.womanSounds;
		if (sounds != null && sounds.Count > 0)
		{
			return sounds[Random.Range(0, sounds.Count)];
		}

		return base.GetStateSkillSound(stateName);
	}

	public override WeaponClassType GetWeaponClassType(int slot)
	{
		return (WeaponClassType)playerData.GetWeaponClassType(slot);
	}
}
