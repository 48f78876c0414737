/*
 * Base gameplay layer for characters that fight. It holds combat stats, the HP, SP, TP and fury
 * pools, invincibility and status bitmasks, buff immunity, owned projectiles and stacked
 * enhancements, and turns damage, healing and buff events into delegate calls, Messenger
 * broadcasts and head-info UI updates. HP goes through ChangeHP: the master or a standalone
 * instance applies the change and the master sends a "ChangeHP" event, which slaves replay through
 * the callback registered in InitNetwork with isSyncing true. Keyed enhancements are merged into
 * one combined enhancement that the master also pushes to slaves. Pooled reuse depends on
 * OnSpawned clearing invincibility, status flags, the dead flag, listeners and glow colours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using StatusEffectNameSpace;
using GameDefines;
using GameManagerNameSpace;
using PathologicalGames;
using UI;

/// <summary>
/// Subclasses override the virtual stat properties and hooks (weapon types, race damage, immunity
/// tests, next-skill enhancement); here those return neutral defaults such as None, 0, false or
/// null.
/// </summary>
public class FightableCharacter : Character
{
	#region [Partial Constants And Double Value Caches]
	/// <summary>
	/// Upper bound for furyValue: SetFuryValue clamps to 0..100 and SetFuryRatio scales a 0..1
	/// ratio into that range. Awake also uses it as the starting HP.
	/// </summary>
	public const float MAX_FURY_VALUE = 100;
	#endregion

	#region [Cached InvincibleStatus Mask]
	/// <summary>
	/// Flags set in the editor. RestoreInvinbleStatus copies them into invincibleStatusMask in
	/// Awake and on every spawn.
	/// </summary>
	[EnumFlag]
	public InvincibleStatusMask globalInvicibleStatus;

	/// <summary>
	/// Per-life invincibility mask. OverrideInvincibleStatus replaces it wholesale, and
	/// ContainsInvincibleStatus ORs it with the always mask.
	/// </summary>
	private InvincibleStatusMask invincibleStatusMask = new InvincibleStatusMask();
	#endregion

	#region [Private Masked Status]
	/// <summary>
	/// RestoreInvinbleStatus leaves this mask alone, so it survives respawns until
	/// SetInvincibleStatusMaskAlways changes it.
	/// </summary>
	private InvincibleStatusMask invincibleStatusMaskAlways = new InvincibleStatusMask();
	/// <summary>
	/// Character status flags changed by AddStatus and RemoveStatus and zeroed in OnSpawned.
	/// IgnoreAttackDetection makes IsValid false.
	/// </summary>
	private CharacterStatusMask statusMask = new CharacterStatusMask();
	#endregion

	#region [Private Enhancement Containers]
	/// <summary>
	/// Enhancement sources by key. Registering an existing key replaces its entry, and every change
	/// rebuilds the combined enhancement in OnEnhancementUpdated.
	/// </summary>
	private Dictionary<string, CharacterEnhancement> enhancementMap = new Dictionary<string, CharacterEnhancement>();

	/// <summary>
	/// Extra buff-duration bonuses by key. GetExtraBuffTimeBonus sums the entries whose buffName
	/// matches.
	/// </summary>
	private Dictionary<string, TimeBonusBuffData> timeBonusBuffs = new Dictionary<string, TimeBonusBuffData>();
	#endregion

	#region [Private Volatile]
	/// <summary>
	/// Buff names that AddAttackStatusEffect refuses. SetImmuneBuffNames skips names already
	/// present, so entries stay unique.
	/// </summary>
	private List<string> immuneBuff = new List<string>();
	/// <summary>
	/// Projectiles owned by this character. ClearProjectiles destroys them all in OnDestroy.
	/// </summary>
	private List<GameObject> projectileList = new List<GameObject>();
	/// <summary>
	/// Each listener receives OnReset on every spawn. Registering the same listener twice has no
	/// effect.
	/// </summary>
	private List<ICharactertListener> characterListeners = new List<ICharactertListener>();
	#endregion

	#region [Damage Correction]
	/// <summary>
	/// Optional filter applied to incoming damage by CorrectDamage; when null, damage passes
	/// through unchanged.
	/// </summary>
	public DamageCorrector damageCorrector;
	#endregion

	#region [Public Properties]
	public virtual Faction faction { get; set; }
	public virtual int characterTeam { get; set; }

	public virtual EncryptedInt level { get; protected set; }
	public virtual EncryptedFloat curHP { get; protected set; }
	public virtual EncryptedFloat curSP { get; protected set; }
	public virtual EncryptedFloat curTP { get; protected set; }
	public virtual EncryptedFloat maxHP { get; protected set; }
	public virtual EncryptedFloat maxSP { get; protected set; }
	public virtual EncryptedFloat maxTP { get; protected set; }
	public virtual EncryptedFloat attack { get; protected set; }
	public virtual EncryptedFloat defence { get; protected set; }
	public virtual EncryptedFloat critRatio { get; protected set; }
	public virtual EncryptedFloat critDamageRatio { get; protected set; }
	public virtual EncryptedFloat blockRatio { get; protected set; }
	public virtual EncryptedFloat blockDamageRatio { get; protected set; }
	public virtual EncryptedFloat hitBlood { get; protected set; }
	public virtual EncryptedFloat hitBloodHPRatio { get; protected set; }
	public virtual EncryptedFloat toughness { get; protected set; }
	public virtual EncryptedFloat furyToughness { get; protected set; }
	public virtual EncryptedFloat damBonus { get; protected set; }
	public virtual EncryptedFloat damResistBonus { get; protected set; }
	public virtual EncryptedFloat attackSpeedBonus { get; protected set; }
	public virtual EncryptedFloat injuryTimeBonus { get; protected set; }
	public virtual EncryptedFloat damOnHeavyAtt { get; protected set; }
	public virtual EncryptedFloat damOnBackAtt { get; protected set; }
	public virtual EncryptedFloat damOnSelfHPGreaterRatio { get; protected set; }
	public virtual EncryptedFloat damOnSelfHPGreaterValue { get; protected set; }
	public virtual EncryptedFloat damOnSelfHPLessRatio { get; protected set; }
	public virtual EncryptedFloat damOnSelfHPLessValue { get; protected set; }
	public virtual EncryptedFloat damOnTargetHPGreaterRatio { get; protected set; }
	public virtual EncryptedFloat damOnTargetHPGreaterValue { get; protected set; }
	public virtual EncryptedFloat damOnTargetHPLessRatio { get; protected set; }
	public virtual EncryptedFloat damOnTargetHPLessValue { get; protected set; }
	public virtual EncryptedFloat critDefense { get; protected set; }
	public virtual EncryptedFloat critBrokenRate { get; protected set; }
	public virtual EncryptedFloat blockDefense { get; protected set; }
	public virtual EncryptedFloat blockBrokenRate { get; protected set; }
	public virtual EncryptedFloat arenaShieldBonus { get; protected set; }
	public virtual EncryptedFloat arenaHPRecBonus { get; protected set; }
	public virtual EncryptedFloat restrainBonus { get; protected set; }
	public virtual EncryptedFloat sword1HAdditionBonus { get; protected set; }
	public virtual EncryptedFloat sword2HAdditionBonus { get; protected set; }
	public virtual EncryptedFloat hammerAdditionBonus { get; protected set; }
	public virtual EncryptedFloat clawAdditionBonus { get; protected set; }
	public virtual EncryptedFloat doubleSwordAdditionBonus { get; protected set; }
	public virtual EncryptedFloat spearAdditionBonus { get; protected set; }
	public virtual EncryptedFloat magicAdditionBonus { get; protected set; }
	public virtual EncryptedFloat gloveAdditionBonus { get; protected set; }
	public virtual EncryptedFloat spikeAdditionBonus { get; protected set; }
	public virtual EncryptedFloat tachiAdditionBonus { get; protected set; }
	public virtual EncryptedFloat machineGunAdditionBonus { get; protected set; }
	public virtual EncryptedFloat sickleAdditionBonus { get; protected set; }
	public virtual EncryptedFloat hpRecoveryBonus { get; protected set; }
	public virtual string skyArenaIcon { get; protected set; }
	/// <summary>
	/// The constructor starts flinchFactor at 1. furyValue is written only through SetFuryValue,
	/// which keeps it within 0..MAX_FURY_VALUE.
	/// </summary>
	public EncryptedFloat flinchFactor { get; protected set; }
	public EncryptedFloat furyValue { get; protected set; }

	public virtual WeaponType weaponType { get { return WeaponType.None; } }
	public virtual WeaponType mainWeaponType { get { return WeaponType.None; } }
	public virtual WeaponClassType GetWeaponClassType(int slot) { return WeaponClassType.None; }
	public virtual float GetClassDefense(WeaponClassType classType) { return 0; }

	public virtual FightableCharacter lockedOpponent { get; protected set; }

	/// <summary>
	/// When false, CanBeFlinched refuses any flinch on a dead character.
	/// </summary>
	public virtual bool canFallOnDead { get { return false; } }
	public virtual bool acceptBreakAttack { get { return true; } }
	public virtual bool acceptBackAttack { get { return true; } }
	public virtual bool toughnessAffected { get { return false; } }

	/// <summary>
	/// Also counts as a building when the AI behaviour manager reports one.
	/// </summary>
	public override bool isBuilding {
		get { return base.isBuilding || (aiBehaviorManager && aiBehaviorManager.isBuilding); }
	}

	/// <summary>
	/// Requires the battle stage, so outside it ChangeHP, ChangeSP, ChangeTP and Kill do nothing.
	/// </summary>
	public override bool interactive {
		get {
			return base.interactive && BattleManager.Instance.IsInBattleStage();
		}
	}

	public Race race { get; set; }
	public bool isDead { get; protected set; }
	public bool isSPLocked { get; protected set; }

	/// <summary>
	/// Found with GetComponent in Awake and may be null, which is why later code tests them before
	/// use.
	/// </summary>
	public Damage damageCom { get; private set; }
	public CharacterAttackController attackController { get; private set; }
	public AIBehaviorManager aiBehaviorManager { get; private set; }

	public EncryptedCharacterEnhancement enhancement { get; private set; }
	/// <summary>
	/// Reset on every state change in OnStateChanged, so whatever AddAttackingEnhancement merges in
	/// lasts only for the current state.
	/// </summary>
	public CharacterEnhancement attackingEnhancement { get; private set; }
	/// <summary>
	/// Copied from the weapon slot's enhancement or reset by ResetNextSkillEnhancment after each
	/// attack.
	/// </summary>
	public NextSkillEnhancement nextSkillEnhancement { get; private set; }
	public virtual bool ignoreNextSkillEnhancementUpdate { get { return false; } }

	/// <summary>
	/// One object is created in the constructor and refilled on every hit by OnAttacking and
	/// OnAttacked. A handler that keeps a reference will see it change on the next hit.
	/// </summary>
	public FightContext lastAttackingContext { get; private set; }
	public FightContext lastAttackedContext { get; private set; }
	#endregion

	#region [Character UI]
	/// <summary>
	/// Assigned only by SetHeadInfo; until then it is null, and every UI update checks it first.
	/// </summary>
	public CharacterHeadInfo headInfo { get; private set; }
	public string headIcon { get; protected set; }

	// broadcats OnEnableFloatingCharInfo, automatic update
	public bool isFloatingCharInfoEnabled { get; protected set; }
	#endregion

	#region [Protected Volatile Resources]
	/// <summary>
	/// Tint applied by ShowDamageColor. The single cached WaitForSeconds of 0.2 s is shared by all
	/// instances and coroutines.
	/// </summary>
	private static Color damageGlowColor = new Color(0.5f, 0.1f, 0.1f, 1f);
	private static WaitForSeconds damageColorDuration = new WaitForSeconds(0.2f);
	/// <summary>
	/// Parallel lists built in Awake: matColors[i] holds the original _GlowColor of materials[i],
	/// and ResetMatColors writes it back.
	/// </summary>
	private List<Material> materials = new List<Material>();
	private List<Color> matColors = new List<Color>();
	#endregion

	#region [Public Delegates]
	/// <summary>
	/// Receives raw damage and returns the value to apply instead. CorrectDamage shows Absorb text
	/// when the result is 0.
	/// </summary>
	public delegate float DamageCorrector(float damage);

	/// <summary>
	/// Called with the ChangeStatus of the change. onFuryChanged is always called with 0.
	/// </summary>
	public delegate void ValueChangeHandler(ChangeStatus status);
	public ValueChangeHandler onHPChanged;
	public ValueChangeHandler onSPChanged;
	public ValueChangeHandler onTPChanged;
	public ValueChangeHandler onFuryChanged;

	/// <summary>
	/// Raised from OnStateChanged with the new state's name, the main weapon type, and AttackState
	/// for attack states or 0 otherwise.
	/// </summary>
	public delegate void NewStateHandler (string stateName, WeaponType weaponType, StateFlag type);
	public NewStateHandler onNewState;

	public delegate void BattleEventHandler(FightContext context);
	public BattleEventHandler onAttacking;
	public BattleEventHandler onAttacked;
	public BattleEventHandler onParried;
	public BattleEventHandler onDamaged;

	/// <summary>
	/// Raised on the buff maker after a buff it applied through AddAttackStatusEffect lands. It
	/// carries the maker's last attacking context.
	/// </summary>
	public delegate void BattleBuffEventHandler(FightContext context, string buffName, int accumulatedTimes, StatusEffectType type);
	public BattleBuffEventHandler onAttackingBuff;
	public AddBuffHandler onBuffAdded;
	public AddBuffHandler onAddingBuff;
	public DeadHandler onDead;

	/// <summary>
	/// The first argument is the other party: the maker for onBuffAdded and the target for
	/// onAddingBuff.
	/// </summary>
	public delegate void AddBuffHandler(FightableCharacter maker, string buffName, int accumulatedTimes, StatusEffectType type);
	public delegate void DeadHandler(FightableCharacter attacker);
	#endregion

	#region [Valume Initialization]
	/// <summary>
	/// Runs before Awake. It sets up the enhancement containers, zeroes the bonus stats and creates
	/// both fight contexts. Level, HP, attack, defence and the dead flag are set later, in Awake.
	/// </summary>
	public FightableCharacter()
	{
		enhancement = new EncryptedCharacterEnhancement();
		attackingEnhancement = new CharacterEnhancement();
		nextSkillEnhancement = new NextSkillEnhancement();
		arenaShieldBonus = 0f;
		arenaHPRecBonus = 0f;
		restrainBonus = 0f;
		sword1HAdditionBonus = 0f;
		sword2HAdditionBonus = 0f;
		hammerAdditionBonus = 0f;
		clawAdditionBonus = 0f;
		doubleSwordAdditionBonus = 0f;
		spearAdditionBonus = 0f;
		magicAdditionBonus = 0f;
		gloveAdditionBonus = 0f;
		spikeAdditionBonus = 0f;
		tachiAdditionBonus = 0f;
		machineGunAdditionBonus = 0f;
		sickleAdditionBonus = 0f;
		hpRecoveryBonus = 0f;
		race = Race.None;
		flinchFactor = 1f;
		isSPLocked = false;
		lastAttackingContext = new FightContext();
		lastAttackedContext = new FightContext();

		// character faction is dynamic
		characterTeam = -1;
	}
	#endregion

	#region [Unity Callbacks]
	/// <summary>
	/// Static list of states allowed while the AI is locked. The first Awake fills it from global
	/// settings and all instances share it afterwards.
	/// </summary>
	static List<string> lockExceptionStates = null;
	protected override void Awake()
	{
		base.Awake();

		if (lockExceptionStates == null)
		{
			lockExceptionStates = new List<string>(GameGlobalSettings.Instance.characterOptions.allowedStatesOnLock);
		}

		// fetch components
		damageCom = GetComponent<Damage>();
		attackController = GetComponent<CharacterAttackController>();
		aiBehaviorManager = GetComponent<AIBehaviorManager>();

		// init members
		RestoreInvinbleStatus();
		// The attack controller is reset here and again in OnSpawned, so both a new instance and a
		// pooled one start clean.
		if (attackController)
			attackController.Reset();

		level = 1;
		// HP and max HP start at MAX_FURY_VALUE (100) until other code sets real values.
		curHP = MAX_FURY_VALUE;
		maxHP = MAX_FURY_VALUE;
		attack = 1;
		defence = 0;
		isDead = false;
		attackSpeedBonus = 0;
		damResistBonus = 0;
		toughness = 0;
		furyToughness = 0;

		// Collects every material on child renderers that exposes _GlowColor. Renderer.materials
		// returns per-renderer instances, so the damage tint affects only this character.
		Renderer[] rs = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in rs)
		{
			foreach (Material mat in r.materials)
			{
				if (mat.HasProperty("_GlowColor"))
				{
					materials.Add(mat);
					matColors.Add(mat.GetColor("_GlowColor"));
				}
			}
		}
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		// Projectiles are destroyed before the base teardown runs.
		ClearProjectiles();
		base.OnDestroy();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Tells the floating character-info UI to show or hide together with this object, but only
		// for characters that use it.
		if (isFloatingCharInfoEnabled)
			Messenger.Broadcast("OnEnableFloatingCharInfo", gameObject, true);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (isFloatingCharInfoEnabled)
			Messenger.Broadcast("OnEnableFloatingCharInfo", gameObject, false);
	}

	/// <summary>
	/// Pooled reuse. The invincibility mask, status flags, dead flag, listeners, glow colours and
	/// attack controller are reset before base.OnSpawned runs.
	/// </summary>
	protected override void OnSpawned(SpawnPool pool)
	{
		RestoreInvinbleStatus();
		statusMask = (CharacterStatusMask)0;
		isDead = false;
		for (int i = 0; i < characterListeners.Count; i++)
			characterListeners[i].OnReset();

		ResetMatColors();
		if (attackController)
			attackController.Reset();

		base.OnSpawned(pool);
	}

	protected override void OnDespawned(SpawnPool pool)
	{
		// Drops the opponent reference so a pooled instance does not keep pointing at another
		// character.
		lockedOpponent = null;
		base.OnDespawned(pool);
	}

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();

		// check bound
		if (!syncAgent.isSlave && IsValid() && transform.position.y < GameGlobalSettings.Instance.characterOptions.charcterSafePosY &&
			!moveAgent.TeleportSafe()) {
			if (BattleManager.Instance.IsInBattleStage()) {
				Kill();
			}
		}
	}
	#endregion

	#region [Character Synchronization]
	/// <summary>
	/// Each callback replays what the master sends: ChangeHP from SyncChangeToSlave, HPFloatingText
	/// from BroadcasAndSyncHPFloatingText, FlinchOnHit from SyncFlinchOnHit and
	/// CharacterEnhancement from OnEnhancementUpdated.
	/// </summary>
	protected override void InitNetwork()
	{
		base.InitNetwork();

		syncAgent.RegisterUserEventCallback("ChangeHP", (e) =>
			{
				// Layout: intParam[0] is the attacker's player ID and intParam[1] the status.
				// floatParam holds the requested amount, the master's resulting HP and the real
				// change. isSyncing true makes ChangeHP copy curHP, and ignoreDeadState true skips
				// the default dead-state transition.
				ChangeHP(e.floatParam[0], (FightableCharacter)CharacterManager.GetPlayer(e.intParam[0]), (ChangeStatus)e.intParam[1], true, true, e.floatParam[1], e.floatParam[2]);
			});

		syncAgent.RegisterUserEventCallback("Dead", (e) =>
			{
				// Runs only if the object is active and not already in a dead state. It tries the
				// state named in strParam[0] and falls back to the default dead state when that
				// change fails.
				if (gameObject.activeSelf && !(fsm.currentState is DeadStateEx) && !ForceChangeStateByName(e.strParam[0]))
				{
					ForceChangeStateByName(damageCom.defaultDeadStateName);
				}
			});

		syncAgent.RegisterUserEventCallback("HPFloatingText", (e) =>
			{
				BroadcasHPFloatingText(HPChangeArgs.Make((HPChangeEffect)e.intParam[0], (HPChangeValueType)e.intParam[1], e.floatParam[0]));
			});

		syncAgent.RegisterUserEventCallback("FlinchOnHit", (e) =>
			{
				// Seven floats: look target, move target, move time. A zero vector means no turn
				// or no move, matching SyncFlinchOnHit, which sends nothing when both are zero.
				Vector3 lookTo = new Vector3(e.floatParam[0], e.floatParam[1], e.floatParam[2]);
				Vector3 moveTo = new Vector3(e.floatParam[3], e.floatParam[4], e.floatParam[5]);
				float moveTime = e.floatParam[6];
				if (lookTo != Vector3.zero)
					moveAgent.LookTo(lookTo);
				if (moveTo != Vector3.zero)
					moveAgent.Move(moveTo, moveTime);
			});

		syncAgent.RegisterUserEventCallback("CharacterEnhancement", (e) =>
			{
				// Replaces the whole combined enhancement with the master's merged values.
				enhancement.FromArray(e.floatParam.ToArray());
			});
	}
	#endregion

	#region [Gameplay Initialization]
	protected override void PreloadFXs()
	{
		base.PreloadFXs();

		// Preloads the hit effects of the damage component and of both attack-controller providers
		// so the first hit does not load them mid-fight.
		if (damageCom)
			CharacterUtils.PreloadHitOnFXs(damageCom.damageEffectProvider);

		if (attackController)
			CharacterUtils.PreloadHitOnFXs(attackController.hitOnEffectProvider);

		if (attackController)
			CharacterUtils.PreloadHitOnFXs(attackController.hitOnEffectOnParriedProvider);
	}

	public virtual void EnableBaseFXs(bool enabled)
	{
	}
	#endregion

	#region [Gameplay Control]
	/// <summary>
	/// When locking a living, active character, it goes to Idle unless its current state is on the
	/// lock exception list.
	/// </summary>
	public override void LockCharacterAI (bool locked)
	{
		base.LockCharacterAI(locked);

		if (locked && !isDead && gameObject.activeSelf)
		{
			if (fsm.currentState == null || !lockExceptionStates.Contains(fsm.currentState.name))
				ChangeToIdleState();
		}
	}

	/// <summary>
	/// force uses ForceChangeState; otherwise the request takes the normal ChangeActiveState path.
	/// </summary>
	public  void ChangeToIdleState(bool force = false)
	{
		if (force)
			ForceChangeState(GetIdleState());
		else
			ChangeActiveState(GetIdleState());
	}

	public virtual AIBehavior.BaseState GetIdleState()
	{
		return GetStateByName("Idle");
	}

	/// <summary>
	/// Returns true when the request has been handled, with finalState holding the replacement. A
	/// dead, interactive character asked for null, attack or patrol is sent to the default dead
	/// state unless already in one. A locked, living character asked for a non-exception state goes
	/// to Idle unless the current state is an exception. Example: locked, current Idle, new Attack1
	/// not listed, so finalState becomes Idle.
	/// </summary>
	protected override bool ChangeStateHandler(AIBehavior.BaseState curState, AIBehavior.BaseState newState, out AIBehavior.BaseState finalState)
	{
		if (base.ChangeStateHandler(curState, newState, out finalState))
			return true;

		if (interactive && isDead)
		{
			if (newState == null || newState is AttackStateEx || newState is PatrolStateEx)
			{
				if (!(curState is DeadStateEx) && damageCom)
				{
					finalState = damageCom.GetDefualtDeadState();
				}
				return true;
			}
		}

		if (locked && !isDead)
		{
			if (newState == null || !lockExceptionStates.Contains(newState.name))
			{
				if (curState == null || !lockExceptionStates.Contains(fsm.currentState.name))
					finalState = GetIdleState();
				return true;
			}
		}

		return false;
	}

	protected override void OnStateChanged(AIBehavior.BaseState newState, AIBehavior.BaseState previousState)
	{
		base.OnStateChanged(newState, previousState);

		// Any enhancement gathered for the previous state ends here.
		attackingEnhancement.Reset();

		if (onNewState != null)
		{
			StateFlag type = 0;
			if (newState is AttackStateEx)
				type = StateFlag.AttackState;
			onNewState(GetCurrentStateName(), mainWeaponType, type);
		}
	}

	/// <summary>
	/// A dead character cannot be activated or deactivated.
	/// </summary>
	public override bool CanChangeActivation (bool active)
	{
		return base.CanChangeActivation (active) && !isDead;
	}
	#endregion

	#region [Relationship Query]
	/// <summary>
	/// The base returns itself; subclasses can return a different owner.
	/// </summary>
	public virtual FightableCharacter GetOwner()
	{
		return this;
	}
	#endregion

	#region [Character Controller Listener]
	public void RegisterCharacterListener(ICharactertListener listener)
	{
		if (!characterListeners.Contains(listener))
			characterListeners.Add(listener);
	}

	public void UnregisterCharacterListener(ICharactertListener listener)
	{
		characterListeners.Remove(listener);
	}
	#endregion

	#region [GameplayStatus Interfaces]
	#region [GameplayStatus Implements]
	/// <summary>
	/// Sends two notifications: this target's onBuffAdded with the maker, and the maker's
	/// onAddingBuff with this target. accumulatedTimes is 0 when no matching status effect is
	/// found.
	/// </summary>
	protected override void OnBuffAdded(GameObject maker, string buffName, StatusEffectType type)
	{
		base.OnBuffAdded(maker, buffName, type);
		if (onBuffAdded != null)
		{
			FightableCharacter makerCharacter = maker ? maker.GetComponent<FightableCharacter>() : null;
			StatusEffect statusEffect = GetStatusEffect(buffName);
			int accumulatedTimes = statusEffect ? statusEffect.accumulatedTimes : 0;
			onBuffAdded(makerCharacter, buffName, accumulatedTimes, type);
		}

		FightableCharacter buffMaker = maker ? maker.GetComponent<FightableCharacter>() : null;
		if (buffMaker != null)
		{
			if (buffMaker.onAddingBuff != null)
			{
				StatusEffect statusEffect = GetStatusEffect(buffName);
				int accumulatedTimes = statusEffect ? statusEffect.accumulatedTimes : 0;
				buffMaker.onAddingBuff(this, buffName, accumulatedTimes, type);
			}
		}
	}
	#endregion

	#region [GameplayStatus For Attacking]
	/// <summary>
	/// A name on the immune list is refused, and an Immune text is shown and synced. Otherwise the
	/// buff is added, and on success the maker is told through OnAddAttackingBuff.
	/// </summary>
	public bool AddAttackStatusEffect(string effectName, int level, float effectTime, FightableCharacter maker)
	{
		if (immuneBuff.Contains(effectName)) {
			BroadcasAndSyncHPFloatingText(HPChangeArgs.Make(HPChangeEffect.Immune, HPChangeValueType.None, 0f));
			return false;
		}

		StatusEffect buff = AddBuff(effectName, level, effectTime, BuffType.None, maker ? maker.gameObject : null);
		if (buff) {
			if (maker)
				maker.OnAddAttackingBuff(effectName, buff.effectType);
			return true;
		}

		return false;
	}

	private void OnAddAttackingBuff(string effectName, StatusEffectType effectType)
	{
		// Runs on the maker and passes its lastAttackingContext, which OnAttacking filled for the
		// current hit.
		if (onAttackingBuff != null)
		{
			StatusEffect statusEffect = GetStatusEffect(effectName);
			int accumulatedTimes = statusEffect ? statusEffect.accumulatedTimes : 0;
			onAttackingBuff(lastAttackingContext, effectName, accumulatedTimes, effectType);
		}
	}
	#endregion
	#endregion

	#region [Gameplay Queries]
	public virtual bool IsValid()
	{
		// A target counts as valid only when it is active, visible, interactive, alive and not
		// flagged IgnoreAttackDetection. Update uses this test before killing a character that
		// fell out of bounds.
		return gameObject.activeSelf && visible && interactive && !isDead && !ContainsStatus(CharacterStatusMask.IgnoreAttackDetection);
	}

	public virtual bool IsBlocked()
	{
		// Checks for any of the three named status effects.
		return ContainsStatusEffect("Stun") || 
			ContainsStatusEffect("Frozen") || 
			ContainsStatusEffect("Paraly");
	}

	public bool IsInFrontOf(FightableCharacter target, float cosAngle)
	{
		// cosAngle is the cosine threshold passed to UtilEx for the facing test.
		return UtilEx.IsInFrontOf(transform, target.transform, cosAngle);
	}

	public bool IsInBackOf(FightableCharacter target, float cosAngle)
	{
		return UtilEx.IsInBackOf(transform, target.transform, cosAngle);
	}
	#endregion

	#region [Gameplay Changes]
	public void Kill()
	{
		// Brings HP to 0 with KillSilently, so OnDamaged shows no floating text, but death
		// handling and the OnCharacterDamaged broadcast still run. No maker is passed.
		if (gameObject.activeSelf && interactive && !isDead)
			ChangeHP(-curHP, null, ChangeStatus.KillSilently);
	}

	public void SetLockedOppponent(FightableCharacter opponent)
	{
		lockedOpponent = opponent;
	}

	/// <summary>
	/// Reduces damage by defence before ChangeHP. Defence is scaled by (1 + defenceEnhancement),
	/// floored at 0, and the reduction is defence / (defence + defenceFactor × level), using the
	/// maker's level when a maker exists. Example: defence 120 with defenceFactor × level = 80
	/// gives 0.6, so −50 becomes −20. Mathf.Min keeps at least 1 damage: −0.5 becomes −1. Healing
	/// passes through unchanged.
	/// </summary>
	public float ChangeHPDefensively(float amount, FightableCharacter maker = null, ChangeStatus status = 0, bool ignoreDeadState = false, float minHP = 0f)
	{
		if (amount < 0)
		{
			EncryptedInt level = this.level;
			if (maker)
				level = maker.level;
			float defence = this.defence * Mathf.Max(0f, 1f + enhancement.defenceEnhancement);
			float defenseReduction = defence / (defence + GameGlobalSettings.Instance.battleFormulaOptions.defenceFactor * level);
			amount = Mathf.Min(-1f, amount * (1f - defenseReduction));
		}
		return ChangeHP(amount, maker, status, ignoreDeadState, minHP);
	}

	public float ChangeHP(float amount, FightableCharacter maker = null, ChangeStatus status = 0,
		bool ignoreDeadState = false, float minHP = 0f, bool ignoreRecBonus = false)
	{
		// Local, non-syncing entry point that forwards to the full overload.
		return ChangeHP(amount, maker, status, ignoreDeadState, false, 0f, null, minHP, ignoreRecBonus);
	}

	/// <summary>
	/// Returns the HP actually changed and 0 when not interactive, dead, given zero, or when
	/// clamping leaves HP unchanged. A slave's own call only fires onHPChanged and returns the
	/// predicted change, leaving curHP for the master's event. The master writes curHP, fires
	/// onHPChanged, then sends the change. Example: curHP 30, amount −50, minHP 0 gives HP 0, a
	/// return of −30, and isDead true.
	/// </summary>
	public float ChangeHP(float amount, FightableCharacter maker, ChangeStatus status, bool ignoreDeadState, bool isSyncing, float syncedHP, float? syncedChange = null, float minHP = 0f, bool ignoreRecBonus = false)
	{
		if (!interactive || isDead)
			return 0f;

		if (amount == 0f)
			return 0f;

		if (amount > 0 && !ignoreRecBonus)
		{
			// Healing ignores minHP. Each of the three bonuses multiplies the amount and is
			// floored at 0. Example: heal 100 with bonuses 0.2, 0 and 0.1 gives 100 × 1.2 × 1.0 ×
			// 1.1 = 132.
			minHP = 0;			
			amount *= Mathf.Max(0, 1f + enhancement.hpRecoveryBonusEnhancement);
			amount *= Mathf.Max(0, 1f + arenaHPRecBonus);
			amount *= Mathf.Max(0, 1f + hpRecoveryBonus);
		}

		// For damage, minHP sets a floor; for example, minHP 1 makes the hit non-lethal.
		float finalHP = Mathf.Clamp(curHP + amount, minHP, maxHP);
		if (curHP == finalHP)
			return 0f;

		float realAmount = finalHP - curHP;
		float preHP = curHP;
		if (!isSyncing)
		{
			if (syncAgent.isSlave)
			{
				if (onHPChanged != null)
        			onHPChanged(status);
				return realAmount;
			}
			else
			{
				curHP = finalHP; 
				OnHPPreChanged(status);
			}

			if (syncAgent.isMaster)
			{
				SyncChangeToSlave(amount, realAmount, maker, status);
			}
		}
		else
		{
			// Syncing copies the master's resulting HP rather than applying the amount again, so
			// both sides end on the same value.
			curHP = syncedHP;
			if (syncedChange.HasValue)
				realAmount = syncedChange.Value;
		}

		isDead = curHP <= 0;
		OnHPChanged(realAmount);

		if (realAmount < 0)
		{
			// OnDamaged receives the requested amount before clamping, while OnTreated receives
			// the clamped real amount.
			OnDamaged(maker, amount, status, ignoreDeadState, preHP);
		}
		else
		{
			OnTreated(realAmount, status);
		}

		return realAmount;
	}

	void SyncChangeToSlave(float amount, float change, FightableCharacter maker, ChangeStatus status)
	{
		// intParam: player ID (0 when the maker is not a Player) and status. floatParam: amount,
		// new curHP and real change, in the order the ChangeHP callback reads them.
		syncAgent.SendReliableEventWithArgs("ChangeHP", null, new int []{(maker is Player) ? ((Player) maker).playerData.playerID : 0, (int)status}, new float[] {amount, curHP, change});
	}

	/// <summary>
	/// Fires onHPChanged right after curHP is written, before isDead is updated and before
	/// OnHPChanged refreshes the head info.
	/// </summary>
	protected virtual void OnHPPreChanged(ChangeStatus status)
	{
		if (onHPChanged != null)
			onHPChanged(status);
	}

	protected virtual void OnHPChanged(float change)
	{
		if (headInfo)
			headInfo.SetHP(curHP, maxHP);
	}

	/// <summary>
	/// Picks the floating-text category. The local player's own damage comes first; then hits by a
	/// player, shown by crit, back or break attack; then the local pet's hits; other players'
	/// damage; and pet victims, which are ignored. The OnCharacterDamaged broadcast always fires.
	/// Death then leads to the dead state, the HP-info broadcast and onDead; a living, active
	/// target flashes its glow instead.
	/// </summary>
	protected virtual void OnDamaged(FightableCharacter attacker, float value, ChangeStatus status, bool ignoreDeadState, float lastHP)
	{
		if ((status & ChangeStatus.KillSilently) == 0 && !IgnoreHPFloatingText(attacker))
		{
			HPChangeValueType valueType = HPChangeValueType.None;
			Pet selfPet = CharacterManager.selfPlayer.GetPet();
			if ((this is Player) && (this as Player).isSelf)
			{
				valueType = HPChangeValueType.PlayerDamage;
			}
			else if (attacker is Player)
			{
				if ((status & ChangeStatus.Block) != 0) valueType = HPChangeValueType.PlayerAttack;
				if ((status & ChangeStatus.Crit) != 0) valueType = HPChangeValueType.PlayerCrit;
				else if ((status & ChangeStatus.BackAttack) != 0) valueType = HPChangeValueType.PlayerBackAttack;
				else if ((status & ChangeStatus.BreakAttack) != 0) valueType = HPChangeValueType.PlayerBreakAttack;
				else valueType = HPChangeValueType.PlayerAttack;
			}
			else if (selfPet && attacker == selfPet)
			{
				valueType = HPChangeValueType.PetAttack;
			}
			else if (this is Player)
			{
				valueType = HPChangeValueType.PlayerDamage;
			}
			else if (this is Pet)
			{
				valueType = HPChangeValueType.Ignore;
			}

			HPChangeEffect effect = StatusToEffect(status);
			BroadcasHPFloatingText(HPChangeArgs.Make(effect, valueType, value));
		}

		Messenger.Broadcast<FightableCharacter, FightableCharacter, float>("OnCharacterDamaged", attacker, this, value);

		if (isDead)
		{
			if (!ignoreDeadState && damageCom)
				damageCom.TransiteToDefaultDeadState();

			if (isFloatingCharInfoEnabled)
				Messenger.Broadcast<GameObject>("OnEnableFloatingCharInfoHP", gameObject);

			if (onDead != null)
				onDead(attacker);
		}
		else if(gameObject.activeSelf && materials.Count > 0)
		{
			StartCoroutine(ShowDamageColor());
		}
	}

	bool IgnoreHPFloatingText(FightableCharacter maker)
	{
		// This rule applies only when both the setting and the battle allow it. With a
		// player-faction maker, the text is hidden unless that maker is the local player;
		// otherwise it is hidden unless this character is the local player. OnTreated passes null,
		// so healing text then shows only on the local player.
		if (GameSettings.ignoreSlaveDamText && BattleManager.Instance.canIgnoreSlaveDamText)
		{
			if (maker != null && maker.faction == Faction.Player)
				return maker.networkID != CharacterManager.selfPlayer.networkID;
			return	networkID != CharacterManager.selfPlayer.networkID;
		}
		return false;
	}

	/// <summary>
	/// The first matching flag in this fixed order wins. Crit|BackAttack gives Crit, and Block
	/// outranks Crit. A status with none of these flags gives None.
	/// </summary>
	static HPChangeEffect StatusToEffect(ChangeStatus status)
	{
		if ((status & ChangeStatus.Block) != 0)
			return HPChangeEffect.Block;
		else if ((status & ChangeStatus.Crit) != 0)
			return HPChangeEffect.Crit;
		else if ((status & ChangeStatus.BackAttack) != 0)
			return HPChangeEffect.BackAttack;
		else if ((status & ChangeStatus.BreakAttack) != 0)
			return HPChangeEffect.BreakAttack;
		else if ((status & ChangeStatus.BreakTP) != 0)
			return HPChangeEffect.BreakTP;
		else if ((status & ChangeStatus.HitBlood) != 0)
			return HPChangeEffect.HitBlood;
		else if ((status & ChangeStatus.RecSPOnKill) != 0)
			return HPChangeEffect.RecSPOnKill;
		else if ((status & ChangeStatus.RecHPOnDam) != 0)
			return HPChangeEffect.RecHPOnDam;
		else if ((status & ChangeStatus.RecHPOnBlo) != 0)
			return HPChangeEffect.RecHPOnBlo;
		else if ((status & ChangeStatus.RecSPOnDam) != 0)
			return HPChangeEffect.RecSPOnDam;
		else if ((status & ChangeStatus.RecSPOnBlo) != 0)
			return HPChangeEffect.RecSPOnBlo;
		else if ((status & ChangeStatus.RecSPCommon) != 0)
			return HPChangeEffect.RecSPCommon;
		else if ((status & ChangeStatus.RecTPCommon) != 0)
			return HPChangeEffect.RecTPCommon;
		else if ((status & ChangeStatus.DamSPCommon) != 0)
			return HPChangeEffect.DamSPCommon;
		else if((status & ChangeStatus.Restrain) != 0)
			return HPChangeEffect.Restrain;
		return HPChangeEffect.None;
	}

	/// <summary>
	/// Tints every glow material, waits 0.2 s and restores the saved colours. Overlapping hits
	/// start separate coroutines, but each one restores the same saved originals.
	/// </summary>
	private IEnumerator ShowDamageColor()
	{
		for (int i = 0; i < materials.Count; i++)
			materials[i].SetColor("_GlowColor", damageGlowColor);

		yield return damageColorDuration;

		ResetMatColors();
	}

	private void ResetMatColors()
	{
		for (int i = 0; i < materials.Count; i++)
			materials[i].SetColor("_GlowColor", matColors[i]);
	}

	protected virtual void OnTreated(float value, ChangeStatus status)
	{
		if (!IgnoreHPFloatingText(null))
		{
			HPChangeEffect effect = StatusToEffect(status);
			BroadcasHPFloatingText(HPChangeArgs.Make(effect, HPChangeValueType.Treat, value));
		}
	}

	/// <summary>
	/// Does nothing when not interactive, dead, given zero or SP-locked. The value is clamped to
	/// 0..maxSP, and OnSPChanged receives the real change. Example: curSP 80, maxSP 100, +50 gives
	/// 100 and a change of 20.
	/// </summary>
	public void ChangeSP(float amount, ChangeStatus status = ChangeStatus.RecSPCommon)
	{
		if (!interactive || isDead)
			return;

		if (amount == 0f)
			return;

		if (isSPLocked)
			return;

		float curSP = this.curSP;

		float finalSP = Mathf.Clamp(curSP + amount, 0, maxSP);

		if (this.curSP != finalSP)
		{
			float realAmount = finalSP - this.curSP;
			this.curSP = finalSP;
			OnSPChanged(realAmount, status);
		}
	}

	public void LockSP(bool locked)
	{
		// While locked, ChangeSP ignores both gains and losses.
		isSPLocked = locked;
	}

	protected virtual void OnSPChanged(float changeValue, ChangeStatus status)
	{
		if (headInfo)
			headInfo.SetSP(curSP, maxSP);

		// Status 0 shows no text. RecSPCommon shows text only for gains, and every other status
		// shows text for changes of either sign.
		if (status != 0)
		{
			if (status != ChangeStatus.RecSPCommon || changeValue > 0f)
			{
				HPChangeEffect effect = StatusToEffect(status);
				BroadcasHPFloatingText(HPChangeArgs.Make(effect, HPChangeValueType.PlayerSP, changeValue));
			}
		}

		if (onSPChanged != null)
			onSPChanged(status);
	}

	/// <summary>
	/// Same clamping and early returns as ChangeSP, except that it has no lock.
	/// </summary>
	public void ChangeTP(float amount, ChangeStatus status = ChangeStatus.RecTPCommon)
	{
		if (!interactive || isDead)
			return;

		if (amount == 0f)
			return;

		float curTP = this.curTP;
		float finalTP = Mathf.Clamp(curTP + amount, 0, maxTP);
		if (this.curTP != finalTP)
		{
			float realAmount = finalTP - this.curTP;
			this.curTP = finalTP;
			OnTPChanged(realAmount, status);
		}
	}

	protected virtual void OnTPChanged(float changeValue, ChangeStatus status)
	{
		if (headInfo)
			headInfo.SetTP(curTP, maxTP);

		if (status != 0)
		{
			// Same text rule as SP, with RecTPCommon as the gains-only status.
			if (status != ChangeStatus.RecTPCommon || changeValue > 0f)
			{
				HPChangeEffect effect = StatusToEffect(status);
				BroadcasHPFloatingText(HPChangeArgs.Make(effect, HPChangeValueType.PlayerTP, changeValue));
			}
		}

		if (onTPChanged != null)
			onTPChanged(status);
	}

	// be careful about sync
	public void ChangeFuryValue(float amount)
	{
		// Goes through SetFuryValue, so the result is clamped. Example: fury 90 + 30 gives 100.
		SetFuryValue(furyValue + amount);
	}

	public void SetFuryRatio(float ratio)
	{
		// The ratio is clamped to 0..1 first. Example: 0.25 gives fury 25, and 1.5 gives 100.
		SetFuryValue(Mathf.Clamp01(ratio) * MAX_FURY_VALUE);
	}

	public void SetFuryValue(float value)
	{
		value = Mathf.Clamp(value, 0f, MAX_FURY_VALUE);
		// onFuryChanged fires only when the clamped value differs from the current one.
		if (furyValue != value)
		{
			furyValue = value;
			OnFuryValueChanged();
		}
	}

	public virtual void OnFuryValueChanged()
	{
		if (onFuryChanged != null)
			onFuryChanged(0);
	}
	#endregion

	#region [Battle Event Handler]
	public virtual float GetAdjustedMoveSpeed (float moveSpeed)
	{
		// Scales by (1 + moveSpeedEnhancement). Example: speed 5 with enhancement 0.2 gives 6.
		return moveSpeed * (1f + enhancement.moveSpeedEnhancement);
	}

	public virtual void OnPreAttack(PreAttackContext context)
	{
		// inform others
		Messenger.Broadcast<FightableCharacter>("OnCharacterAttacking", this);
	}

	public virtual void OnAttack()
	{
	}

	public virtual void OnPostAttack(string stateName, int? weaponSlot)
	{
		// After an attack, the next-skill enhancement is refreshed from the weapon slot used, or
		// reset when no slot is given.
		ResetNextSkillEnhancment(weaponSlot);
	}

	public virtual void OnFreeMove(float moveSpeed, bool faceToMoveDir)
	{
	}

	public virtual bool GenerateStatusEffectByStateName(string stateName, int weaponSlot, int prevFrame, int curFrame, Character owner, NextSkillEnhancement enh = null)
	{
		return false;
	}

	public virtual void RemoveStatusEffectByStateName(string stateName, int weaponSlot, int prevFrame, Character owner)
	{
	}

	public virtual bool TryGetSkillDetailByStateName(string stateName, int weaponSlot, int attackIndex, ref SkillDetail detail)
	{
		return false;
	}

	public virtual void OnAttacking(FightableCharacter defender, string attackStateName, 
		AttackType attackType, AttackSkillType attackSkillType, float damage, float actualDamage, ChangeStatus status)
	{
		// Refills the shared attacking context in place rather than allocating a new one.
		// OnAddAttackingBuff later passes this same object to onAttackingBuff.
		FightContext context = lastAttackingContext;
		context.character = defender;
		context.selfState = attackStateName;
		context.opponentState = defender.GetCurrentStateName();
		context.weaponType = mainWeaponType;
		context.attackType = attackType;
		context.attackSkillType = attackSkillType;
		context.changeStatus = status;
		context.damage = damage;
		context.actualDamage = actualDamage;
		context.attackerAttack = attack;
		if (onAttacking != null)
			onAttacking(context);
	}

	public virtual void OnAttacked(FightableCharacter attacker, string attackStateName, 
		AttackType attackType, AttackSkillType attackSkillType, float damage, float actualDamage, ChangeStatus status)
	{
		FightContext context = lastAttackedContext;
		context.character = attacker;
		context.selfState = GetCurrentStateName();
		context.opponentState = attackStateName;
		context.weaponType = attacker.mainWeaponType;
		context.attackType = attackType;
		context.attackSkillType = attackSkillType;
		context.changeStatus = status;
		context.damage = damage;
		context.actualDamage = actualDamage;
		context.attackerAttack = attacker.attack;
		if (onAttacked != null)
			onAttacked(context);

		// onDamaged is raised only when the hit did real damage; blocked or absorbed hits raise
		// only onAttacked.
		if (actualDamage > 0f && onDamaged != null)
		{
			onDamaged(context);
		}
	}

	public void OnParried()
	{
		// Passes the context of the most recent hit received.
		if (onParried != null)
			onParried(lastAttackedContext);
	}

	public float CorrectDamage(float damage)
	{
		if (damageCorrector != null)
		{
			float correctedDamage = damageCorrector(damage);
			// Shows Absorb only when the corrector lowers the damage to exactly 0. Example: 50 to
			// 0 shows Absorb, and 50 to 20 shows nothing. The corrected value is returned without
			// clamping.
			if (correctedDamage < damage && correctedDamage == 0)
				BroadcasHPFloatingText(HPChangeArgs.Make(HPChangeEffect.Absorb, HPChangeValueType.None, 0f));
			return correctedDamage;
		}
		return damage;
	}

	public void ClearLastAttackingContext()
	{
		// Clears only the opponent reference; the other fields keep their last values.
		lastAttackingContext.character = null;
	}

	public virtual void OnDeadStateBegin()
	{
	}

	public virtual void OnDeadStateEnd()
	{
	}
	#endregion

	#region [Miscellaneous Gameplay Queries]
	public virtual float GetDamageOnRace(Race race)
	{
		return 0f;
	}

	public virtual float GetDamageByRace(Race race)
	{
		return 0f;
	}

	public bool CanBeFlinched(AttackType attackType, bool ignoreTP = false)
	{
		// Checks run in order: not interactive, dead without canFallOnDead, or
		// InjureImmune/Machine mean no flinch. With TP left, physical attacks do not flinch unless
		// ignoreTP is set. Example: curTP 10 and a physical attack gives false; a non-physical
		// attack gives true.
		if (!interactive)
			return false;

		if (isDead && !canFallOnDead)
			return false;

		if (ContainsInvincibleStatus(InvincibleStatusMask.InjureImmune | InvincibleStatusMask.Machine))
			return false;

		return ignoreTP || curTP <= 0 || attackType != AttackType.PhysicalAttack;
	}

	public bool CanBeInjured(AttackType attackType)
	{
		// Like CanBeFlinched, except that death always refuses and TP cannot be ignored.
		if (!interactive)
			return false;

		if (isDead)
			return false;

		if (ContainsInvincibleStatus(InvincibleStatusMask.InjureImmune | InvincibleStatusMask.Machine))
			return false;

		// later integrate this with tp
		return curTP <= 0 || attackType != AttackType.PhysicalAttack;
	}

	public virtual bool IsAwaked (int weaponSlot)
	{
		return false;
	}

	public virtual string GetAdditionalStatusEffectOnAttack()
	{
		return null;
	}

	public virtual DamBuffData GetBuffDamStatusEffectOnAttack()
	{
		return new DamBuffData();
	}

	public bool TestAdditionalStatusEffectImmnue(string effectName)
	{
		// When the subclass test reports immunity, an Immune text is shown and synced.
		if (TestAdditionalStatusEffectImmnueImpl(effectName))
		{
			BroadcasAndSyncHPFloatingText(HPChangeArgs.Make(HPChangeEffect.Immune, HPChangeValueType.None, 0f));
			return true;
		}
		return false;
	}

	protected virtual bool TestAdditionalStatusEffectImmnueImpl(string effectName)
	{
		return false;
	}
	public virtual float GetBuffTimeBonus(string effectName)
	{
		return 0f;
	}

	public virtual float GetDamOnByTargetBuffs(FightableCharacter target)
	{
		return 0f;
	}

	public virtual float GetDamByByTargetBuffs(FightableCharacter target)
	{
		return 0f;
	}

	public virtual float GetDamOnBySelfBuffs()
	{
		return 0f;
	}

	public virtual float GetDamByBySelfBuffs()
	{
		return 0f;
	}
	#endregion

	#region [Synchronization]
	public void BroadcasHPFloatingText(HPChangeArgs args)
	{
		// Local broadcast only; other peers are not told.
		Messenger.Broadcast<GameObject, HPChangeArgs>("OnChangeHPFloatingText", gameObject, args);
	}

	void BroadcasAndSyncHPFloatingText(HPChangeArgs args)
	{
		// Slaves do nothing. The master and a standalone instance broadcast locally, and only the
		// master also sends an unreliable event that slaves replay.
		if (!syncAgent.isSlave)
		{
			BroadcasHPFloatingText(args);
			if (syncAgent.isMaster)
				syncAgent.SendUnreliableEventWithArgs("HPFloatingText", null, new int[] {(int)args.effect, (int)args.type}, new float[] {args.value});
		}
	}

	public void SyncFlinchOnHit(Vector3 lookTo, Vector3 moveTo, float moveTime)
	{
		// Sent only by the master, and only when there is a turn or a move to replay.
		if (syncAgent.isMaster)
		{
			if (lookTo != Vector3.zero || moveTo != Vector3.zero)
			{
				syncAgent.SendUnreliableEventWithArgs("FlinchOnHit", null, null, new float []{lookTo.x, lookTo.y, lookTo.z, moveTo.x, moveTo.y, moveTo.z, moveTime});
			}
		}
	}
	#endregion

	#region [Status Methods]
	public bool TestImmune(StatusEffectEx buff)
	{
		// Immune when the buff is a debuff and DebuffImmnue is set, when any flag in the buff's
		// uselessOnInvincibleStatus is active, or when the subclass says so. Immunity also shows
		// the Immune text.
		if ((buff.effectType == StatusEffectType.Debuff && ContainsInvincibleStatus(InvincibleStatusMask.DebuffImmnue)) || ContainsInvincibleStatus(buff.uselessOnInvincibleStatus) || OnTestImmune(buff))
		{
			BroadcasAndSyncHPFloatingText(HPChangeArgs.Make(HPChangeEffect.Immune, HPChangeValueType.None, 0f));
			return true;
		}
		return false;
	}

	protected virtual bool OnTestImmune(StatusEffectEx buff)
	{
		return false;
	}
	// invincible status

	public void OverrideInvincibleStatus(InvincibleStatusMask mask)
	{
		// Replaces the whole per-life mask; RestoreInvinbleStatus returns it to the editor flags.
		invincibleStatusMask = mask;
	}

	public void RestoreInvinbleStatus()
	{
		invincibleStatusMask = globalInvicibleStatus;
	}

	public void SetInvincibleStatusMaskAlways(InvincibleStatusMask mask)
	{
		invincibleStatusMaskAlways = mask;
	}

	public bool ContainsInvincibleStatus(InvincibleStatusMask mask)
	{
		// True when any requested flag is set in either mask. Example: asking for
		// InjureImmune|Machine succeeds if only Machine is set.
		InvincibleStatusMask total = invincibleStatusMask | invincibleStatusMaskAlways;
		return (total & mask) != 0;
	}

	// character status
	public void AddStatus(CharacterStatusMask mask)
	{
		// Flags accumulate until removed or cleared on spawn.
		statusMask |= mask;
	}

	public void RemoveStatus(CharacterStatusMask mask)
	{
		statusMask &= ~mask;
	}

	public bool ContainsStatus(CharacterStatusMask mask)
	{
		return (statusMask & mask) != 0;
	}


	public void SetImmuneBuffNames(List<string> buffNames)
	{
		// A null or empty list does nothing, and names already present are skipped.
		if (buffNames == null || buffNames.Count == 0)
		{
			return;
		}
		for (int i = 0; i < buffNames.Count; i++)
		{
			if (immuneBuff.Contains(buffNames[i]))
			{
				continue;
			}
			immuneBuff.Add(buffNames[i]);
		}
	}

	public void ClearImmuneBuffsName(List<string> buffNames)
	{
		// Removes each listed name that is present.
		for (int i = 0; i < buffNames.Count; i++)
		{
			if (immuneBuff.Contains(buffNames[i]))
			{
				immuneBuff.Remove(buffNames[i]);
			}
		}
	}
		
	
	#endregion
	#region [Projectile Management]
	public void AddProjectile(GameObject projectile)
	{
		projectileList.Add(projectile);
	}

	public void RemoveProjectile(GameObject projectile)
	{
		projectileList.Remove(projectile);
	}

	void ClearProjectiles()
	{
		// Destroys every tracked projectile, then empties the list.
		for (int i = 0; i < projectileList.Count; i++)
			Destroy(projectileList[i]);
		projectileList.Clear();
	}

	public void RemoveProjectileByInitObject(GameObject initObject, string name)
	{
		// Matches are collected first and removed afterwards, because removing inside the index
		// loop would shift entries and skip some.
		List<GameObject> ps = new List<GameObject>();
		for(int i = 0; i<projectileList.Count; ++i)
		{
			var projectile = projectileList[i];
			var projectileCon = projectile.GetComponent<ProjectileController>();
			if(projectileCon.initObject == initObject && projectileCon.characterStateName == name)
			{
				ps.Add(projectile);
			}
		}
		for(int i = 0; i<ps.Count; ++i)
		{
			var p = ps[i];
			RemoveProjectile(p);
			Destroy(p);
		}
		ps.Clear();
	}
	#endregion

	#region [Enhancement Management]
	public void RegisterEnhancement(string key, CharacterEnhancement enhancement)
	{
		// Slaves ignore local registration and get the combined result through the
		// "CharacterEnhancement" event instead.
		if (!syncAgent.isSlave)
		{
			enhancementMap[key] = enhancement;
			OnEnhancementUpdated();
		}
	}

	public void UnregisterEnhancement(string key)
	{
		if (!syncAgent.isSlave)
		{
			// A key that is not registered causes no rebuild and no sync.
			if (enhancementMap.ContainsKey(key))
			{
				enhancementMap.Remove(key);
				OnEnhancementUpdated();
			}
		}
	}

	void OnEnhancementUpdated()
	{
		// Rebuilds the combined value from scratch: reset, merge each source, then
		// CorrectoreEnhancement. A removed source therefore never needs to be subtracted. The
		// master then sends the array to slaves.
		enhancement.Reset();
		foreach (CharacterEnhancement enh in enhancementMap.Values)
			enhancement.Merge(enh);
		enhancement.CorrectoreEnhancement();

		if (syncAgent.isMaster)
		{
			syncAgent.SendReliableEventWithArgs("CharacterEnhancement", null, null, enhancement.ToArray());
		}
	}

	public void AddAttackingEnhancement(CharacterEnhancement enhancement)
	{
		// Merged values last until the next state change resets them.
		attackingEnhancement.Merge(enhancement);
	}

	public void ResetNextSkillEnhancment(int? weaponSlot)
	{
		// Skipped when a subclass opts out or the current state is Dodge or an attack state. A
		// missing slot, or a slot without an enhancement, resets the values; otherwise the slot's
		// enhancement is copied.
		if (ignoreNextSkillEnhancementUpdate)
			return;

		if (!IsNextSkillValidInCurrentState())
			return;

		NextSkillEnhancement enh = weaponSlot.HasValue ? GetNextSkillEnhancement(weaponSlot.Value) : null;
		if (enh == null)
			nextSkillEnhancement.Reset();
		else
			nextSkillEnhancement.CopyFrom(enh);
	}

	protected virtual NextSkillEnhancement GetNextSkillEnhancement(int weaponSlot)
	{
		return null;
	}

	public bool IsNextSkillValidInCurrentState()
	{
		return IsNextSkillValidInState(GetCurrentStateName());
	}

	public bool IsNextSkillValidInState(string stateName)
	{
		// Dodge and every attack state refuse next-skill updates; all other states accept them.
		if (stateName == "Dodge")
			return false;

		if (GameConsts.AttackStates.IsAttackState(stateName))
			return false;

		return true;
	}

	public void RegisterExtraBuffTimeBonusRef(string key, TimeBonusBuffData data)
	{
		// Stores the reference itself, so later changes to data.bonus show up in sums. Null data
		// and slave calls are ignored.
		if (!syncAgent.isSlave && data != null)
		{
			timeBonusBuffs[key] = data;
		}
	}

	public void UnregisterExtraBuffTimeBonusRef(string key)
	{
		if (!syncAgent.isSlave)
		{
			timeBonusBuffs.Remove(key);
		}
	}

	public float GetExtraBuffTimeBonus(string effectName)
	{
		// Sums every entry for the name. Example: two Burn entries with bonuses 1 and 0.5 give
		// 1.5, and no match gives 0.
		float bonus = 0f;
		if (timeBonusBuffs.Count > 0)
		{
			foreach (TimeBonusBuffData data in timeBonusBuffs.Values)
			{
				if (data.buffName == effectName)
				{
					bonus += data.bonus;
				}
			}
		}
		return bonus;
	}
	#endregion

	#region [Character UI]
	public override void InitUI ()
	{
		base.InitUI();

		// Registers floating text at its pivot, and the floating character info too when this
		// character uses it.
		Messenger.Broadcast<GameObject, Transform>("OnAddFloatingText", gameObject, GetFloatingPivot("FloatingTextPivot"));
		if (isFloatingCharInfoEnabled)
			Messenger.Broadcast<GameObject, Transform>("OnAddFloatingCharInfo", gameObject, GetFloatingPivot("FloatingCharInfoPivot"));
	}

	public override void UnintUI ()
	{
		base.UnintUI();

		// Mirrors InitUI by removing the same UI registrations.
		Messenger.Broadcast<GameObject>("OnRemoveFloatingText", gameObject);
		if (isFloatingCharInfoEnabled)
			Messenger.Broadcast<GameObject>("OnRemoveFloatingCharInfo", gameObject);
	}

	protected virtual bool IsCharacterInfoEnabled()
	{
		return true;
	}

	public virtual void SetHeadInfo(Transform headInfoTR, bool ignoreLvFmt = false)
	{
		// Pushes the current icon, HP, SP, TP and arena icon into the new head info. A null
		// transform leaves any existing head info in place.
		if (headInfoTR != null)
		{
			headInfo = UIUtils.GetLoadedCharacterHeadInfo(headInfoTR.gameObject);
			headInfo.ignoreLvFmt = ignoreLvFmt;
			headInfo.SetHeadIcon(headIcon);
			headInfo.SetHP(curHP, maxHP);
			headInfo.SetSP(curSP, maxSP);
			headInfo.SetTP(curTP, maxTP);
			headInfo.SetSkyArenaIcon(skyArenaIcon);
		}
	}

	public virtual void SetHeadIcon(string headIcon)
	{
		if (headInfo)
			headInfo.SetHeadIcon(headIcon);
		// The icon is also stored, so a later SetHeadInfo uses it.
		this.headIcon = headIcon;
	}
	#endregion
}
