/*
 * Loads monster configuration from Lua tables and runs a pooled monster character built on it.
 * MonsterData.From reads scalar stats and parses enum names. It also splits ';'-separated lists
 * into FX configs, immune buff names, buff time bonuses and class defenses, and splits the last
 * two further on '~'. Monster.Init fetches the MonsterData for the spawn's type and level and
 * passes it to SetupMonsterData, which plays base FX and sets HP, attack and armor; InitLocally
 * does the same without a spawner. During play the stored MonsterData answers immunity, buff time,
 * class defense and crit/block queries, while damage handling drains armor, ends fury and requests
 * a reward on death.
 */
using UnityEngine;
using AIBehavior;
using System;
using System.Collections.Generic;

public class BaseFXConfig
{
	public string configID { get; private set; }			// 不能有相同的string
	public string fxName { get; private set; }
	public string bone { get; private set; }				// 需带Bip001-的前缀，如：Bip001-Spine
	public FXBindType bindType { get; private set; }

	public virtual void From(LuaInterface.LuaTable lt)
	{
		configID = CommonExtern.GetString(lt, "configID");
		fxName = CommonExtern.GetString(lt, "fxName");
		bone = CommonExtern.GetString(lt, "bone");
		// An empty or missing bone binds the effect to the whole actor; any bone name binds it to
		// that bone.
		bindType = string.IsNullOrEmpty(bone) ? FXBindType.Actor : FXBindType.Bone;
	}
}

/// <summary>
/// Stats for one monster type and level, filled by From from a Lua table.
/// </summary>
public class MonsterData
{
	public string monsterType { get; private set; }
	public string tag { get; private set; }
	public Race race { get; private set; }
	public string prefab { get; private set; }
	public string name { get; private set; }
	public MonsterWeight weight { get; private set; }
	public string fxClass { get; private set; }
    public EncryptedFloat armor { get; private set; }
	public string description { get; private set; }
	public string icon { get; private set; }
	public EncryptedInt monsterPlayerID { get; private set; }
	public EncryptedFloat basicHP;
	public EncryptedFloat basicAttack;
	public EncryptedFloat maxTP { get; private set; }
	public EncryptedFloat tpRecovery { get; private set; }
	public EncryptedFloat critDefense { get; private set; }
	public EncryptedFloat critBrokenRate { get; private set; }
	public EncryptedFloat blockDefense { get; private set; }
	public EncryptedFloat blockBrokenRate { get; private set; }
	public EncryptedInt classType { get; private set; }

	/// <summary>
	/// From appends to these lists, which start empty.
	/// </summary>
	public List<BaseFXConfig> baseFXs = new List<BaseFXConfig>();
	public List<string> immnueBuffs = new List<string>();
	public List<BuffTimeBonus> buffTimeBonuses = new List<BuffTimeBonus>();
	public List<ClassDefense> classDefenses = new List<ClassDefense>();

    public virtual void From(LuaInterface.LuaTable lt)
    {
        monsterType = CommonExtern.GetString(lt, "monsterType");
        tag = CommonExtern.GetString(lt, "tag");
        prefab = CommonExtern.GetString(lt, "prefab");
        name = CommonExtern.GetString(lt, "name");
        fxClass = CommonExtern.GetString(lt, "fxClass");
        armor = CommonExtern.GetFloat(lt, "armor");
        description = CommonExtern.GetString(lt, "description");
        icon = CommonExtern.GetString(lt, "icon");
        monsterPlayerID = CommonExtern.GetInt(lt, "monsterPlayerID");
        maxTP = CommonExtern.GetInt(lt, "maxTP");
        tpRecovery = CommonExtern.GetInt(lt, "tpRecovery");
        // The Lua keys differ from the property names: antiCritRatio and antiCritValue fill the
        // crit pair, and defyBlockRatio and defyBlockValue fill the block pair.
        critDefense = CommonExtern.GetFloat(lt, "antiCritRatio");
        critBrokenRate = CommonExtern.GetFloat(lt, "antiCritValue");
        blockDefense = CommonExtern.GetFloat(lt, "defyBlockRatio");
        blockBrokenRate = CommonExtern.GetFloat(lt, "defyBlockValue");
        classType = CommonExtern.GetInt(lt, "classType");
        // Race and weight keep their default values when the key is empty; otherwise Enum.Parse
        // needs an exact member name and throws on anything else.
        string raceStr = CommonExtern.GetString(lt, "race");
        if (!string.IsNullOrEmpty(raceStr))
        {
            race = (Race)Enum.Parse(typeof(Race), raceStr);
        }
        string weightStr = CommonExtern.GetString(lt, "weight");
        if (!string.IsNullOrEmpty(weightStr))
        {
            weight = (MonsterWeight)Enum.Parse(typeof(MonsterWeight), weightStr);
        }

		// IDs are ';'-separated, so "a;b" looks up a and b; IDs for which the manager returns null
		// are dropped, and baseFXs holds the found configs in listed order.
		string baseFXConfigStr = CommonExtern.GetString(lt, "baseFXConfigs");
		if (!string.IsNullOrEmpty(baseFXConfigStr))
		{
			string[] configs = baseFXConfigStr.Split(';');
			foreach (var configID in configs)
			{
				BaseFXConfig config = MonsterDataManager.GetMonsterBaseFXConfig(configID);
				if (config != null)
					baseFXs.Add(config);
			}
		}

		string immunes = CommonExtern.GetString(lt, "immuneBuffs");
		if (!string.IsNullOrEmpty(immunes))
		{
			// buff1;buff2;...
			string[] buffs = immunes.Split(';');
			foreach (string buff in buffs)
			{
				// Empty segments, such as the one after a trailing ';', are skipped.
				if (!string.IsNullOrEmpty(buff))
					immnueBuffs.Add(buff);
			}
		}

		string btbs = CommonExtern.GetString(lt, "buffTimeBonuses");
		if (!string.IsNullOrEmpty(btbs))
		{
			// buffName1~chance1;buffName2~chance2;...
			string[] buffs = btbs.Split(';');
			foreach (string buff in buffs)
			{
				if (!string.IsNullOrEmpty(buff))
				{
					// Each nonempty segment adds an entry even when its format is wrong; in that
					// case From logs an error and leaves the entry with a null name and a zero
					// bonus.
					BuffTimeBonus btb = new BuffTimeBonus();
					btb.From(buff);
					buffTimeBonuses.Add(btb);
				}
			} 
		}

		string cds = CommonExtern.GetString(lt, "classDefense");
		if (!string.IsNullOrEmpty(cds))
		{
			// classType1~defense1;classType2~defense2;...
			string[] classDefenses_ = cds.Split(';');
			foreach (string cd in classDefenses_)
			{
				if (!string.IsNullOrEmpty(cd))
				{
					// A malformed segment still adds an entry, with classType 0 and defense 0.
					ClassDefense classDefense = new ClassDefense();
					classDefense.From(cd);
					classDefenses.Add(classDefense);
				}
			} 
		}
	}
}

public class BuffTimeBonus
{
	public string buffName;
	public float timeBonus;

	/// <summary>
	/// Parses one "name~bonus" pair, so "Burn~1.5" gives buffName Burn and timeBonus 1.5; any part
	/// count other than two logs an error and keeps the defaults.
	/// </summary>
	public void From(string str)
	{
		string[] vars = str.Split('~');
		if (vars.Length == 2)
		{
			buffName = vars[0];
			// Convert.ToSingle throws on text that is not a number.
			timeBonus = Convert.ToSingle(vars[1], System.Globalization.CultureInfo.InvariantCulture);
		}
		else
		{
			DebugEx.LogErrorFormatted("Incorrect format for buff time bonus [buffName~timeBonus]: {0}", str);
		}
	}
}

public class ClassDefense
{
	public int classType;		//0/1/2
	public float defense;

	public void From(string str)
	{
		string[] vars = str.Split('~');
		if(vars.Length == 2)
		{
			// For example, "2~0.25" gives class 2 and defense 0.25.
			classType = Convert.ToInt32(vars[0]);
			defense = Convert.ToSingle(vars[1], System.Globalization.CultureInfo.InvariantCulture);
		}
		else
		{
			DebugEx.LogErrorFormatted("Incorrect format for class defenses [classType~defense]: {0}", str);
		}
	}
}

/// <summary>
/// A pooled enemy character whose stats come from the MonsterData found in Init or passed to
/// InitLocally; overrides such as critDefense read monsterData directly, so it must be set first.
/// </summary>
public class Monster : FightableCharacter, IMonster 
{
	/// <summary>
	/// Multipliers applied while the Furious status is set: attackFactor is used in the attack
	/// getter and moveSpeedFactor in GetAdjustedMoveSpeed. Defaults of 1 mean no change.
	/// </summary>
	[Serializable]
	public class FuryInfo
	{
		public float timeFactor = 1.0f;
		public float attackFactor = 1.0f;
		public float moveSpeedFactor = 1.0f;
	}

	/// <summary>
	/// The network identity is the monster ID from Init, or the random one from InitLocally.
	/// </summary>
	public override int networkID { get { return monsterID; } }
	public int monsterID { get; private set; }
	public string type { get; private set; }
	public string monsterName { get; private set; }
	public string monsterHeadIcon { get; private set; }
	public int strategyLevel { get; private set; }

	/// <summary>
	/// Init multiplies this by the spawn's factor to give attackIdleTimeFactor, so 1.0 × 1.5 = 1.5.
	/// </summary>
	public float baseAttackIdleTimeFactor = 1.0f;
	public float attackIdleTimeFactor{ get; private set; }
	public FuryInfo furyInfo;

	public SkinnedMeshRenderer bodyMesh;

	/// <summary>
	/// Machines skip falling on death and ignore break and back attacks.
	/// </summary>
	public override bool canFallOnDead { get { return !isMachine; } }
	public override bool acceptBreakAttack { get { return !isMachine; } }
	public override bool acceptBackAttack { get { return !isMachine; } }

	public override EncryptedFloat attack
	{
		get
		{
			// A base attack of 100 with attackFactor 1.5 reads as 150 only while Furious; the
			// stored value stays 100.
			if (ContainsStatus(CharacterStatusMask.Furious))
				return (EncryptedFloat)(base.attack * furyInfo.attackFactor);

			return base.attack;
		}
	}

	public override EncryptedFloat critDefense { get { return monsterData.critDefense; } } 
	public override EncryptedFloat critBrokenRate { get { return monsterData.critBrokenRate; } }

	public override EncryptedFloat blockDefense { get { return monsterData.blockDefense; } } 
	public override EncryptedFloat blockBrokenRate { get { return monsterData.blockBrokenRate; } }

	public string[] showHeadInfoStates;
	public string monsterIcon;

	public override bool allowDeactivatedByViewport { get { return true; } }

	public bool isMachine = false;
	/// <summary>
	/// Kept squared so CanChangeActivation can compare it with sqrMagnitude without a square root.
	/// It is computed once in Awake, so later edits to deactivationDistanceToPlayer have no effect.
	/// </summary>
	float sqrDeactivationDistance;

	/// <summary>
	/// The armor pool is sized as maxHP times data.armor; OnHPChanged drains it on incoming damage,
	/// and it refills when ArmorBroken ends.
	/// </summary>
	EncryptedFloat maxArmorHP;
	EncryptedFloat armorHP;
	MonsterSpawner spawner;
	MonsterData monsterData;

	/// <summary>
	/// hasTriedAttack feeds the Suppress kill bonus; rewardRequested makes RequestReward run at
	/// most once per Init.
	/// </summary>
	bool hasTriedAttack = false;
	bool rewardRequested = false;

	/// <summary>
	/// FX objects handed back by FXManager for this monster's base effects; EnableBaseFXs toggles
	/// them.
	/// </summary>
	List<GameObject> baseFXInstances = new List<GameObject>();

	public float deactivationDistanceToPlayer = 30.0f;

	public bool destroyOnDead = true;

	/// <summary>
	/// The suffix Unity adds to instanced material names; it is stripped before comparing with the
	/// shared fury material.
	/// </summary>
	const string insPostFix = " (Instance)";

	public Monster() : base()
	{
		faction = Faction.Monster;
	}

	protected override void Awake()
	{
		base.Awake();
		isFloatingCharInfoEnabled = true;

		sqrDeactivationDistance = deactivationDistanceToPlayer * deactivationDistanceToPlayer;

		// Falls back to the first SkinnedMeshRenderer under this object; EnableFuryMaterial does
		// nothing without one.
		if (!bodyMesh)
		{
			bodyMesh = GetComponentInChildren<SkinnedMeshRenderer>();
		}
	}

	protected override void Start()
	{
		base.Start();

		// Test scenes register the character and set up UI here; otherwise registration happens in
		// OnSpawned.
		if (ZENVOVIO.GameManager.Instance.inTestScene)
		{
			CharacterManager.AddCharacter(gameObject, false);
			InitUI();
		}
	}


	protected override void OnSpawned(PathologicalGames.SpawnPool pool)
	{
		base.OnSpawned(pool);
		// Undone in OnDespawned. hasTriedAttack resets so each spawn starts fresh for the Suppress
		// bonus.
		CharacterManager.AddCharacter(gameObject, false);
		Messenger.AddListener("LockPlayerAsOpponent", OnLockPlayerAsOpponent);
		hasTriedAttack = false;
	}

	protected override void OnDespawned(PathologicalGames.SpawnPool pool)
	{
		base.OnDespawned(pool);
		Messenger.RemoveListener("LockPlayerAsOpponent", OnLockPlayerAsOpponent);
		CharacterManager.RemoveCharacter(gameObject);
		if (headInfo)
		{
			headInfo.gameObject.SetActive(false);
		}

		// Only the list is cleared here. Fury is switched off so the fury material and status do
		// not carry into the next spawn.
		baseFXInstances.Clear();
		EnableFuryMode(false);
	}

	public FightableCharacter GetCharacter()
	{
		return this;
	}

	public int GetMonsterID()
	{
		return monsterID;
	}

	public string GetMonsterType()
	{
		return this.type;
	}

	public int GetLevel()
	{
		return level;
	}

	public void Init(MonsterSpawner monSpawner, int monID, IMonster template)
	{
		// Nothing is set up without a spawner, since spawnInfo comes from it.
		if (!monSpawner)
			return;

		this.spawner = monSpawner;
		monsterID = monID;
		var spawnInfo = spawner.spawnInfo;
		type = spawnInfo.type;
		level = spawnInfo.level;

		// A negative strategyLevel leaves the previous value in place.
		if(spawnInfo.strategyLevel >= 0)
			strategyLevel = spawnInfo.strategyLevel;

		attackIdleTimeFactor = baseAttackIdleTimeFactor;
		// Factors of zero or less are ignored, leaving the base factor.
		if (spawnInfo.attackIdleTimeFactor > 0f)
		{
			attackIdleTimeFactor *= spawnInfo.attackIdleTimeFactor;
		}

		// Reset here so a reused pooled monster can request its reward again.
		rewardRequested = false;

		baseFXInstances.Clear();

        // When no config exists for this type and level, the error is logged and monsterData is
        // left null.
        MonsterData data = MonsterDataManager.GetMonsterData(type, level);
		monsterData = data;
        if (data != null)
        {
			SetupMonsterData(data, spawnInfo.hpBonus, spawnInfo.attackBonus, template);
			// The broadcast carries the GameObject name and the spawner's name.
			if (monSpawner)
                Messenger.Broadcast<string, string>("OnMonsterInit", name, monSpawner.name);
        }
        else
        {
            DebugEx.LogErrorFormatted("Cannot find config for monster [{0}] - level [{1}]", type, level);
        }

		ResetUIData();
	}

	public void InitLocally(MonsterData data, int monsterLevel)
	{
		// The ID falls in [10000000, 20000000), because Unity's integer Range excludes the
		// maximum. No spawner is set, so a death here notifies none.
		monsterID = UnityEngine.Random.Range(10000000, 20000000);
		type = data.monsterType;
		level = monsterLevel;
		monsterData = data;
		SetupMonsterData(data, 0.0f, 0.0f);
    }

	public void SetupMonsterData(MonsterData data, float hpBonus = 0.0f, float attackBonus = 0.0f, IMonster template = null)
	{
		// Setup Base FX
		foreach (var cfg in data.baseFXs)
		{
			// baseFX is a static scratch object shared by all monsters; its fields are overwritten
			// for each config before ExportFXInfo reads them.
			baseFX.stateFXName = cfg.fxName;
			baseFX.bindType = cfg.bindType;
			baseFX.bindBoneName = cfg.bone;
			FXManager.Instance.Play(baseFX.ExportFXInfo(gameObject),
				ins => 
				{
					// Instances are collected through the callback so EnableBaseFXs can toggle
					// them later.
					baseFXInstances.Add(ins);
				});
		}

		race = data.race;
		monsterName = data.name;
		monsterHeadIcon = data.icon;
		attack = data.basicAttack;
		// Scales the weight's enum value by 0.01, so a value of 50 gives a flinchFactor of 0.5.
		flinchFactor = (int)data.weight * 0.01f;
		fxClass = data.fxClass;

		// A split copy starts from the template's current HP instead of basic HP. It is marked
		// HasSplitted, which blocks ModifyInitDataByFactors.
		if (template == null)
			maxHP = data.basicHP;
		else
		{
			maxHP = template.GetCharacter().curHP;
			AddStatus(CharacterStatusMask.HasSplitted);
		}

		// HP 800 with hpBonus 0.25 gives 1000; a bonus of -1 or less would give 0 or below, so the
		// result is raised to 1.
		maxHP = (EncryptedFloat)Mathf.Max(1.0f, maxHP * (1.0f + hpBonus));
		attack = (EncryptedFloat)Mathf.Max(1.0f, attack * (1.0f + attackBonus));
		curHP = maxHP;

		// maxHP 1000 with armor 0.2 gives 200 armor HP; armor 0 gives none, so OnHPChanged never
		// drains it.
		maxArmorHP = (EncryptedFloat)((float)maxHP * data.armor);
		armorHP = maxArmorHP;
	}

	static public CharacterSyncAgent.Role StaticCalcNetworkRole()
	{
		// The host client gets the Master role; every other client gets Slave.
		return CharacterSyncManager.Instance.isHostClient ? CharacterSyncAgent.Role.Master : CharacterSyncAgent.Role.Slave;
	}

	public override CharacterSyncAgent.Role CalcNetworkRole()
	{
		return StaticCalcNetworkRole();
	}

	public override bool IsBlocked()
	{
		// Being in ArmorBroken counts as blocked, on top of the base checks.
		return base.IsBlocked() || GetCurrentStateName() == "ArmorBroken";
	}

	// Boss 用于根据与玩家的关系计算hp与attack加成
	public void ModifyInitDataByFactors(LuaInterface.LuaTable factors)
	{
		// Split monsters and monsters without config keep their stats. HP and attack are rebuilt
		// from basic values, so earlier spawn bonuses are replaced rather than compounded: basicHP
		// 1000 with hpBonus 0.5 gives 1500.
		if (ContainsStatus(CharacterStatusMask.HasSplitted))
			return;

		if (monsterData == null)
			return;

		float hpBonus = CommonExtern.GetFloat(factors, "hpBonus");
		float attackBonus = CommonExtern.GetFloat(factors, "attackBonus");
		curHP = monsterData.basicHP * (1f + hpBonus);
		attack = monsterData.basicAttack * (1f + attackBonus);
		bool syncMaxHp = true;
		// maxHP follows curHP when syncMaxHp is missing or true; only an explicit false keeps the
		// old maxHP.
		if(!CommonExtern.TryGetValue(factors, "syncMaxHp", out syncMaxHp) || syncMaxHp)
		{
			maxHP = curHP;
		}
		if (headInfo) UpdateHeadInfo();
		DebugEx.LogFormatted("boss attribute bonus: hp:{0},attack:{1}",hpBonus,attackBonus);
	}

	public override void EnableBaseFXs(bool enabled)
	{
		base.EnableBaseFXs(enabled);

		// Unity's null check skips destroyed instances still in the list.
		for (int i = 0; i < baseFXInstances.Count; ++i)
		{
			GameObject go = baseFXInstances[i];
			if (go)
			{
				go.SetActive(enabled);
			}
		}
	}

	void OnLockPlayerAsOpponent()
	{
		// Handles the LockPlayerAsOpponent message registered in OnSpawned by targeting the local
		// player.
		lockedOpponent = CharacterManager.selfPlayer;
	}

	public override float GetAdjustedMoveSpeed(float moveSpeed)
	{
		float adjustedMoveSpeed = base.GetAdjustedMoveSpeed(moveSpeed);
		// A speed of 4 after base adjustments, with moveSpeedFactor 1.25, gives 5 while Furious.
		if (ContainsStatus(CharacterStatusMask.Furious))
			adjustedMoveSpeed *= furyInfo.moveSpeedFactor;

		return adjustedMoveSpeed;
	}

	
	public override void OnAttack()
	{
		base.OnAttack();
		// Records that the monster attacked, which rules out the Suppress kill bonus.
		hasTriedAttack = true;
	}
	
	public override void OnAttacked(FightableCharacter attacker, string attackStateName, AttackType attackType,
     AttackSkillType attackSkillType, float damage, float actualDamage, ChangeStatus status)
	{
		base.OnAttacked(attacker, attackStateName, attackType, attackSkillType, damage, actualDamage, status);

		if (attacker != null)
		{
			// The attacker's owner decides who gets credit; the broadcast carries damage, not
			// actualDamage.
			Player player = attacker.GetOwner() as Player;
			if (player != null)
			{
				Messenger.Broadcast("OnAttackMonster", player, damage);
			}
		}
	}

	protected override void OnHPChanged(float change)
	{	
		base.OnHPChanged(change);

		// Only losses drain armor, and only while some remains. Armor of 200 hit by -150 drops to
		// 50; a further -80 clamps it to 0 and switches the FSM to ArmorBroken. Healing never
		// refills it.
		if (armorHP > 0 && change < 0)
		{
			armorHP = (EncryptedFloat)Mathf.Clamp(armorHP + change, 0f, maxArmorHP);

			if (armorHP <= 0)
			{
				fsm.ChangeActiveStateByName("ArmorBroken");
			}
			if (headInfo)
				headInfo.SetArmorHP(armorHP, maxArmorHP);
		}
	}

	private void RequestReward()
	{
		if (!rewardRequested)
		{
			rewardRequested = true;
			RewardManager.RequestMonsterReward(this);
		}
	}

	void CalcKillBonus(FightableCharacter attacker, float lastHP)
	{
		if (!attacker)
			return;

		// Checked in priority order. A Pet or Puppet killer gives GodPunish. Otherwise, a lastHP
		// of at least the configured share of maxHP gives InstantKill, e.g. share 0.8, maxHP 1000
		// and lastHP 900. Otherwise, a monster that never attacked gives Suppress; failing all
		// three, None is shown.
		MonsterKillBonusType bonusType = MonsterKillBonusType.None;
		if (attacker is Pet || attacker is Puppet)
		{
			bonusType = MonsterKillBonusType.GodPunish;
		}
        else if (lastHP >= maxHP * RewardManager.monsterKillBonusData.instantKillData.percentageOfHP)
		{
			bonusType = MonsterKillBonusType.InstantKill;
		}
		else if (!hasTriedAttack)
		{
			bonusType = MonsterKillBonusType.Suppress;
		}

		BattleManager.Instance.ShowKillBonus(bonusType);
	}

	protected override void OnDamaged(FightableCharacter attacker, float value, ChangeStatus status, bool ignoreDeadState, float lastHP)
	{
		base.OnDamaged(attacker, value, status, ignoreDeadState, lastHP);

		if (BattleManager.Instance.listenMonsterDamaged)
		{
			// 250 HP left out of 1000 sends 0.25.
			float hpRatio = curHP / maxHP;
			Messenger.Broadcast<Monster, float>("OnMonsterDamaged", this, hpRatio);
		}

		// On death: hide head info, drop fury, request the reward once, show the kill bonus, then
		// notify the spawner and broadcast.
		if (isDead)
		{
			ShowHeadInfo(false);
			EnableFuryMode(false);
			RequestReward();
			CalcKillBonus(attacker, lastHP);

			if (spawner)
			{
				spawner.OnMonsterDead(this);
				Messenger.Broadcast("OnMonsterDead", spawner, attacker, name);
			}
		}
	}

	protected override void OnStateChanged(AIBehavior.BaseState newState, AIBehavior.BaseState previousState)
	{
		base.OnStateChanged(newState, previousState);

		// Busy state will make the monster hard to enter head info state
		if (headInfo && !headInfo.gameObject.activeSelf && showHeadInfoStates.Contains(newState.name))
		{
			ShowHeadInfo(true);
		}

		// Leaving ArmorBroken while still alive refills armor to full, so the monster can be
		// broken again.
		if (!isDead && previousState != null && previousState.name == "ArmorBroken")
		{
			armorHP = maxArmorHP;
			if (headInfo)
				headInfo.SetArmorHP(armorHP, maxArmorHP);
		}
	}

	public override void OnDeadStateEnd()
	{
		if (destroyOnDead)
		{
			// Monsters spawned from the Monster pool go back to it; any other is destroyed. With
			// destroyOnDead false the body stays.
			if (PathologicalGames.PoolManager.Pools.ContainsKey("Monster")
				&& PathologicalGames.PoolManager.Pools["Monster"].IsSpawned(gameObject.transform))
			{
				PathologicalGames.PoolManager.Pools["Monster"].Despawn(gameObject.transform);
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}

	public void Clone(Vector3 position, Quaternion rotation, string defaultState = null)
	{
		if (spawner != null)
		{
			// Needs a spawner. The original is also marked HasSplitted, so it ignores later
			// ModifyInitDataByFactors calls.
			spawner.Clone(this, position, rotation, defaultState);
			AddStatus(CharacterStatusMask.HasSplitted);
		}
	}

	public override bool GenerateStatusEffectByStateName(string stateName, int weaponSlot, int prevFrame, int curFrame, Character owner, NextSkillEnhancement enh = null)
	{
		MonsterSkillData skillData = MonsterDataManager.GetMonsterSkillData(type, stateName);
		if (skillData == null)
		{
			return false;
		}

		bool res = false;
		for (int i = 0; i < skillData.statusEffects.Count; ++i)
		{
			StatusEffectInfo info = skillData.statusEffects[i];
			// Fires each effect once, when its startFrame falls in (prevFrame, curFrame]:
			// startFrame 10 fires for frames 9→10 or 8→12 but not for 10→12. Returns true if any
			// effect was added; entries without a name only log.
			if (curFrame >= info.startFrame && prevFrame < info.startFrame)
			{
				if (!string.IsNullOrEmpty(info.effectName))
				{
					owner.AddStatusEffect(info.effectName, gameObject);
					res = true;
				}
				else
				{
					DebugEx.LogErrorFormatted("Tring to generate status effect for [{0}] of [{1}] with empty status effect name.",
						stateName, gameObject.name);
				}
			}
		}

		return res;
	}

	public override void RemoveStatusEffectByStateName(string stateName, int weaponSlot, int prevFrame, Character owner)
	{
		MonsterSkillData skillData = MonsterDataManager.GetMonsterSkillData(type, stateName);
		if (skillData == null)
		{
			return;
		}

		for (int i = 0; i < skillData.statusEffects.Count; ++i)
		{
			StatusEffectInfo info = skillData.statusEffects[i];
			// Removes only auto-remove effects whose start frame prevFrame has already reached, so
			// effects not yet applied are left alone.
			if (info.autoRemove && prevFrame >= info.startFrame && !string.IsNullOrEmpty(info.effectName))
			{
				owner.RemoveStatusEffect(info.effectName, false, false);
			}
		}
	}

	public override bool TryGetSkillDetailByStateName(string stateName, int weaponSlot, int attackIndex, ref SkillDetail detail)
	{
		MonsterSkillData skillData = MonsterDataManager.GetMonsterSkillData(type, stateName);
		// States without monster skill data use the base lookup.
		if (skillData == null)
			return base.TryGetSkillDetailByStateName(stateName, weaponSlot, attackIndex, ref detail);

		detail.Reset();
		detail.attackType = skillData.attackType;
		detail.attackSkillType = skillData.attackSkillType;
		// Per-hit values are picked by attackIndex.
		detail.tpDamage = skillData.tpDamages.GetValueByIndex(attackIndex);
		detail.efficiency = skillData.efficiencies.GetValueByIndex(attackIndex);
		detail.effectID = skillData.effectIDs.GetValueByIndex(attackIndex);
		detail.projectileTPDamage = skillData.projectileTPDamages.GetValueByIndex(attackIndex);
		detail.projectileEfficiency = skillData.projectileEfficiencies.GetValueByIndex(attackIndex);
		detail.projectileEffectID = skillData.projectileEffectIDs.GetValueByIndex(attackIndex);
		detail.hitBlood = skillData.hitBlood;
		detail.hitBloodHPRatio = skillData.hitBloodHPRatio;
		detail.buffAgainstBonusEffects.AddRange(skillData.statusEffectAgainstBonusEffects);

		for (int i = 0; i < skillData.statusEffectBonusEffects.Count; ++i)
		{
			StatusEffectBonusEffect seBE = skillData.statusEffectBonusEffects[i];
			if (ContainsStatusEffect(seBE.statusEffectName))
			{
				if (seBE.bonusEfficiency != 0)
				{
					// A zero efficiency counts as 1 before the bonus, so 0 with a 0.5 bonus gives
					// 1.5 and 2 gives 3. Several matching entries compound, the last nonzero
					// bonusEffectID wins, and autoRemove consumes the triggering effect.
					detail.efficiency = (detail.efficiency == 0 ? 1 : detail.efficiency) * (1 + seBE.bonusEfficiency);
					detail.projectileEfficiency = (detail.projectileEfficiency == 0 ? 1 : detail.projectileEfficiency) * (1 + seBE.bonusEfficiency);
				}
				if (seBE.bonusEffectID != 0)
				{
					detail.effectID = seBE.bonusEffectID;
					detail.projectileEffectID = seBE.bonusEffectID;
				}
				if (seBE.autoRemove)
				{
					RemoveStatusEffect(seBE.statusEffectName, true, false);
				}
			}
		}

		return true;
    }

	public void EnableFuryMode(bool enabled)
	{
		// Checks the status first, so the material is added or removed only on a real change.
		if (enabled)
		{
			if (!ContainsStatus(CharacterStatusMask.Furious))
			{
				AddStatus(CharacterStatusMask.Furious);
				EnableFuryMaterial(true);
			}
		}
		else
		{
			if (ContainsStatus(CharacterStatusMask.Furious))
			{
				RemoveStatus(CharacterStatusMask.Furious);
				EnableFuryMaterial(false);
            }
		}
	}

	void EnableFuryMaterial(bool enabled)
	{
		if (!bodyMesh)
			return;

		Material furyMaterial = GameGlobalSettings.Instance.characterOptions.monsterFuryMaterial;
		if (!furyMaterial)
			return;

		// materials returns instanced copies, so their names carry the suffix.
		Material[] mats = bodyMesh.materials;
		int matCount = mats.Length;
		if (enabled)
		{
			// Prepends the fury material as slot 0 unless it is already there; matList is a static
			// scratch list cleared after each use.
			if(matCount == 0 || mats[0].name.Replace(insPostFix, string.Empty) != furyMaterial.name)
			{
				matList.Add(furyMaterial);
				matList.AddRange(mats);
				bodyMesh.materials = matList.ToArray();
				matList.Clear();
			}
		}
		else if(matCount > 0 && mats[0].name.Replace(insPostFix, string.Empty) == furyMaterial.name)
		{
			// Disabling removes slot 0 only if it holds the fury material.
			matList.AddRange(mats);
			matList.RemoveAt(0);
			bodyMesh.materials = matList.ToArray();
			matList.Clear();
		}
	}

	protected override bool OnTestImmune(StatusEffectNameSpace.StatusEffectEx buff)
	{
		if (base.OnTestImmune(buff))
			return true;

		// Base immunity rules are checked first, then the exact buff name against the monster's
		// list.
		if (monsterData != null)
			return monsterData.immnueBuffs.Contains(buff.name);

		return false;
	}
	
	public override float GetBuffTimeBonus(string effectName)
	{
		if (monsterData != null)
		{
			// The first entry whose name matches wins; otherwise the base bonus applies.
			foreach (var btb in monsterData.buffTimeBonuses)
			{
				if (btb.buffName == effectName)
				{
					return btb.timeBonus;
				}
			}
		}
		return base.GetBuffTimeBonus(effectName);
	}

	static BaseFX baseFX = new BaseFX();
	static List<Material> matList = new List<Material>();

	public override bool CanChangeActivation(bool active)
	{
		if (!base.CanChangeActivation(active))
			return false;

		// Deactivation is refused while the local player is within deactivationDistanceToPlayer;
		// with the default 30, a player 20 units away blocks it (400 < 900).
		if (!active)
		{
			Player player = CharacterManager.selfPlayer;
			if (player != null)
			{
				if ((transform.position - player.transform.position).sqrMagnitude < sqrDeactivationDistance)
				{
					return false;
				}
			}
		}

		return true;
	}

	public override void SetHeadInfo(Transform headInfoTR, bool ignoreLvFmt = false)
	{
		base.SetHeadInfo(headInfoTR, ignoreLvFmt);
		UpdateHeadInfo();
	}

	public void UpdateHeadInfo()
	{
		if (!headInfo)
			return;

		// Spawners flagged noHeadInfo keep the head info hidden.
		if (spawner && spawner.noHeadInfo)
		{
			headInfo.gameObject.SetActive(false);
			return;
		}

		headInfo.SetName(monsterName);
		headInfo.SetHeadIcon(monsterHeadIcon);
		headInfo.SetHP(curHP, maxHP);
		headInfo.SetArmorHP(armorHP, maxArmorHP);
		headInfo.SetLevel(level);
		headInfo.SetClassType((int)monsterData.classType);
	}

	void ShowHeadInfo(bool show)
	{
		if (!headInfo)
			return;

		if (spawner && spawner.noHeadInfo)
			return;

		if (!show)
		{
			headInfo.gameObject.SetActive(false);
		}
		else
		{
			// The opening animation starts from the current HP ratio.
			headInfo.StartOpenAnimation(curHP / maxHP);
		}
	}

	void ResetUIData()
	{
		// Only monsters with head info states announce themselves and start hidden; OnStateChanged
		// shows the panel later.
		if (showHeadInfoStates.Length > 0)
		{
			Messenger.Broadcast<GameObject>("OnSetMonsterHeadInfo", gameObject);
			ShowHeadInfo(false);
		}
	}

	public override float GetClassDefense(WeaponClassType classType)
	{
		// The first entry for the class wins; classes without an entry get 0 defense.
		foreach (var classDefense in monsterData.classDefenses)
		{
			if (classDefense.classType == (int)classType)
			{
				return classDefense.defense;
			}
		}
		return 0.0f;
	}

	public override WeaponClassType GetWeaponClassType(int slot)
	{
		// The slot is ignored; every attack uses the monster's configured class.
		return (WeaponClassType)Convert.ToInt32(monsterData.classType);
	}
}
