/*
 * Turns a spawned Player into a monster. Init sets its faction and invincibility, registers it
 * with CharacterManager and hooks its death, base-effect and network-role events. When a spawner
 * is given, Init also plays the base effects and passes scaled stats to MonsterDataManager. On
 * death it requests a reward once and reports to the spawner. When the death state ends, the
 * object goes back to the "Monster" pool or is destroyed, and despawning unhooks the events and
 * unregisters the character.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using PathologicalGames;

[RequireComponent(typeof(Player))]
public class MonsterPlayer : MonoBehaviour, IMonster {
    /// <summary>
    /// One BaseFX shared by every instance serves as a builder; its fields are overwritten before
    /// each effect's info is exported.
    /// </summary>
    static BaseFX baseFX = new BaseFX();

	Player player;
	MonsterSpawner spawner;
	int monsterID;
	string type;
	int level;

	/// <summary>
	/// Reset in Init only when a spawner is given; it limits reward requests to one per life.
	/// </summary>
	bool rewardRequested;
    List<GameObject> baseFXInstances = new List<GameObject>();

	void Awake() {
		this.player = GetComponent<Player>();
	}

	/// <summary>
	/// Pool callback that pairs with BindPlayerEvents in Init, so a reused pooled instance does not
	/// pile up duplicate handlers.
	/// </summary>
	void OnDespawned(SpawnPool pool) {
        UnbindPlayerEvents();
		CharacterManager.RemoveCharacter(gameObject);
        baseFXInstances.Clear();
	}

	#region IMonster
	public FightableCharacter GetCharacter() {
		return player;
	}

	public int GetMonsterID() {
		return monsterID;
	}

	public string GetMonsterType() {
		return type;
	}

	public int GetLevel() {
		return level;
	}

	public void Init(MonsterSpawner monSpawner, int monID, IMonster template) {
		player.faction = Faction.Monster;

		player.ignoreDodgeInAI = true;
		player.globalInvicibleStatus = GameGlobalSettings.Instance.characterOptions.monsterPlayerGlobalStatus;
		player.RestoreInvinbleStatus();

        BindPlayerEvents();

		CharacterManager.AddCharacter(gameObject, false);

        // Without a spawner only the character setup above runs; type, level, ID and stats keep
        // their previous values.
        if (null == monSpawner) { return; }

        this.spawner = monSpawner;
		this.monsterID = monID;
		this.rewardRequested = false;

		this.type = this.spawner.spawnInfo.type;
        this.level = this.spawner.spawnInfo.level;
		var strategyLevel = this.spawner.spawnInfo.strategyLevel;

		var monsterData = MonsterDataManager.GetMonsterData(type, level);
		if (null == monsterData) { return; }

        baseFXInstances.Clear();
        foreach (var fxConfig in monsterData.baseFXs) {
            baseFX.stateFXName = fxConfig.fxName;
            baseFX.bindType = fxConfig.bindType;
            baseFX.bindBoneName = fxConfig.bone;
            // Instances arrive through the callback, so the list fills as FXManager delivers them.
            FXManager.Instance.Play(baseFX.ExportFXInfo(gameObject), ins=>baseFXInstances.Add(ins));
        }

		player.race = monsterData.race;
		player.fxClass = monsterData.fxClass;

		var env = UtilEx.NewLuaTable();
		env["playerID"] = (int)monsterData.monsterPlayerID;
		env["name"] = monsterData.name;
		env["level"] = level;
        env["strategyLevel"] = strategyLevel;
		// Example: basicHP 200 with hpBonus 0.5 gives maxHP 300; the floor of 1 keeps a bonus of
		// -1 or lower from giving zero or negative HP.
		env["maxHP"] = Mathf.Max(1f, (float)monsterData.basicHP * (1f + spawner.spawnInfo.hpBonus));
		env["attack"] = Mathf.Max(1f, (float)monsterData.basicAttack * (1f + spawner.spawnInfo.attackBonus));
		env["maxTP"] = (float)monsterData.maxTP;
		env["tpRecovery"] = (float)monsterData.tpRecovery;
		env["isMonster"] = true;
		MonsterDataManager.SetupMonsterPlayer(gameObject, env);
	}
	#endregion

    void BindPlayerEvents() {
        player.onDead += OnDead;
        player.onDeadStateEnd += OnDeadStateEnd;
        player.onEnableBaseFXs += OnEnableBaseFXs;
        player.onCalcNetworkRole += OnCalcNewworkRole;
    }

    void UnbindPlayerEvents() {
        player.onDead -= OnDead;
        player.onDeadStateEnd -= OnDeadStateEnd;
        player.onEnableBaseFXs -= OnEnableBaseFXs;
        player.onCalcNetworkRole -= OnCalcNewworkRole;
    }

	void RequestReward() {
		if (!rewardRequested) {
			rewardRequested = true;
			RewardManager.RequestMonsterReward(this);
		}
	}

	void OnDead(FightableCharacter attacker) {
		RequestReward();
		// Only monsters with a spawner report to it and broadcast the death message.
		if (null != spawner) {
			spawner.OnMonsterDead(this);
			Messenger.Broadcast<MonsterSpawner, FightableCharacter, string>("OnMonsterDead", spawner, attacker, this.name);
		}
	}

	public void OnDeadStateEnd() {
		if (PoolManager.Pools.ContainsKey("Monster")
			&& PoolManager.Pools["Monster"].IsSpawned(this.gameObject.transform)) {

			PoolManager.Pools["Monster"].Despawn(this.gameObject.transform);
		}
		else {
			Destroy(this.gameObject);
		}
	}

    public void OnEnableBaseFXs(bool enabled) {
        for (int i = 0; i < baseFXInstances.Count; ++i) {
            var go = baseFXInstances[i];
            if (null != go) {
                go.SetActive(enabled);
            }
        }
    }

    public CharacterSyncAgent.Role OnCalcNewworkRole() {
        return Monster.StaticCalcNetworkRole();
    }
}
