/*
 * Spawns a configured number of monsters for a stage. Awake finds this spawner's entry by object
 * name in the stage's monster config and applies level and bonus overrides from BattleManager.
 * Spawn loads the monster prefab, then a coroutine places monsters through the "Monster" pool,
 * with every spawner sharing one stagger clock. Deaths come back through OnMonsterDead and feed
 * IsAllDead. With server verification on, each spawn consumes one ID queued earlier by
 * SetMonsterIDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class MonsterSpawner : MonoBehaviour {
	public class SpawnInfo {
		public string type;
		public int level;
		public float hpBonus;
		public float attackBonus;
		public int count;
        public int strategyLevel;

        // AI00表，idle时间概率
        public float attackIdleTimeFactor;

		public SpawnInfo(){}

		/// <summary>
		/// Type is not checked; a positive level and count are enough for Spawn to proceed.
		/// </summary>
		public bool IsValid() {
			return level > 0 && count > 0;
		}

		/// <summary>
		/// hpBonus and attackBonus are not read here; they stay 0 unless Awake adds BattleManager's
		/// bonuses.
		/// </summary>
		public void From(JsonObject jo) {
			type = CommonExtern.GetString(jo, "type");
            level = CommonExtern.GetInt(jo, "level");
			count = CommonExtern.GetInt(jo, "count");
            strategyLevel = CommonExtern.GetIntLoosely(jo, "strategyLevel");
            attackIdleTimeFactor = CommonExtern.GetFloatLoosely(jo, "attackIdleTimeFactor");
		}
	}

	List<int> monsterIDs = new List<int>();

    const float spawnInterval = 0.1f;
    /// <summary>
    /// Static, so all spawners share one schedule and their monsters appear 0.1 s apart instead of
    /// in bursts.
    /// </summary>
    static float sharedNextSpawnTime = 0;

	/// <summary>
	/// Only ever incremented, so a later Spawn call finds the children used up and falls back to
	/// the spawner's own position.
	/// </summary>
	int spawnPointIdx = 0;
	int spawnedCount = 0;
	Coroutine spawnCoroutine = null;
    public bool noHeadInfo = false;


	public float defaultSpawnHeightOffset = 0.1f;

    public int monsterTeam { get; set; }
    public SpawnInfo spawnInfo { get; private set; }
    public GameObject spawnPrefab { get; private set; }
    public List<IMonster> aliveMonsters { get; private set; }
    public int deathCount { get; private set; }

    public MonsterSpawner() {
        this.monsterTeam = -1; // default: no team
    }

    void Awake() {
        aliveMonsters = new List<IMonster>();
        spawnInfo = new SpawnInfo();

        var sceneMonsterConfig = SceneManager.GetStageMonsterConfig(Singleton<BattleManager>.Instance.stageID);
        if (null != sceneMonsterConfig) {
            int mlv = 0;
            if (sceneMonsterConfig.ContainsKey("sceneIDs")) { 
                var sceneIDHolder = CommonExtern.GetString(sceneMonsterConfig, "sceneIDs");
                var scneIDs = sceneIDHolder.Split(';');
                // sceneIDs and monsterLevels are index-aligned lists; with "101;102" and "5;8",
                // stage 102 gets level 8, which replaces the configured level.
                int idx = Array.FindIndex(scneIDs, sceneIDItem => Convert.ToInt32(sceneIDItem) == Singleton<BattleManager>.Instance.stageID);
                if (sceneMonsterConfig.ContainsKey("monsterLevels")) {
                    var mlvHolder = CommonExtern.GetString(sceneMonsterConfig, "monsterLevels");
                    var mlvSpliter = mlvHolder.Split(';');
                    mlv = Convert.ToInt32(mlvSpliter[idx]);
                }
            }
            var spawnersConfig = sceneMonsterConfig["spawners"] as JsonArray;
            var jo = spawnersConfig.Find(item => CommonExtern.GetString((JsonObject)item, "name") == this.name) as JsonObject;
            if (null != jo) {
                spawnInfo.From(jo);
                if (mlv > 0) {
                    spawnInfo.level = mlv;
                }

                if (!spawnInfo.IsValid()) {
                    DebugEx.LogErrorFormatted("The spwan info of spawner [{0}] is invalid", this.name);
                }

                // Overrides run in order: a positive stageLevel replaces the level, then
                // stageLevelAddition shifts it with a floor of 1, e.g. level 10 with addition -12
                // becomes 1.
                if (Singleton<BattleManager>.Instance.stageLevel > 0) {
                    spawnInfo.level = Singleton<BattleManager>.Instance.stageLevel;
                }
                if (Singleton<BattleManager>.Instance.stageLevelAddition != 0) {
                    spawnInfo.level = Mathf.Max(1, spawnInfo.level + Singleton<BattleManager>.Instance.stageLevelAddition);
                }
                if (Singleton<BattleManager>.Instance.monsterHPBonus != 0) {
                    spawnInfo.hpBonus += Singleton<BattleManager>.Instance.monsterHPBonus;
                }
                if (Singleton<BattleManager>.Instance.monsterAttackBonus != 0) {
                    spawnInfo.attackBonus += Singleton<BattleManager>.Instance.monsterAttackBonus;
                }
            }
            else {
                DebugEx.LogErrorFormatted("Connot find spawner [{0}] in scene [{1}]", this.name, Singleton<BattleManager>.Instance.stageID);
            }
        }
	}

	void OnDestroy() {
		spawnPrefab = null;
		aliveMonsters.Clear();

		Singleton<BattleManager>.Instance.UnregisterSceneObject(this);
	}

	void Start() {
		Singleton<BattleManager>.Instance.RegisterSceneObject(this);
	}

	// --------------------------------------------------------------------------------
	public bool IsSpawnCompleted() {
        if(null != this.spawnInfo) {
            // Exact equality, and spawnedCount counts only monsters that were actually created.
            return this.spawnInfo.count == spawnedCount;
        }
        return false;
	}

	public bool IsAllDead() {
        if (null != this.spawnInfo) {
            // Clones join aliveMonsters without raising count, so the empty-list check keeps this
            // false while any of them live.
            return deathCount >= spawnInfo.count && aliveMonsters.Count == 0;
        }
        return false;
	}

    /// <summary>
    /// True only after spawning has finished and every living monster has IgnoreAttackDetection;
    /// with none alive it returns true.
    /// </summary>
    public bool IsAllIgnoreAttackDetection() {
        if (!IsSpawnCompleted()) {
            return false;
        }

        for (int i = 0; i < aliveMonsters.Count; ++i) {
            var chara = aliveMonsters[i].GetCharacter();
            if (!chara.ContainsStatus(CharacterStatusMask.IgnoreAttackDetection)) {
                return false;
            }
        }

        return true;
    }

	public void OnMonsterDead(IMonster mon) {
		// The Contains check keeps a repeated or unknown death report from counting twice.
		if (aliveMonsters.Contains(mon)) {
			++deathCount;
			aliveMonsters.Remove(mon);
		}
	}


    // --------------------------------------------------------------------------------
	public void Spawn() {
        if(this.spawnInfo.IsValid()) {
            if (null != spawnCoroutine) {
                StopCoroutine(spawnCoroutine);
                spawnCoroutine = null;
            }

            this.deathCount = 0;
            this.spawnedCount = 0;

            var monsterData = MonsterDataManager.GetMonsterData(this.spawnInfo.type, this.spawnInfo.level);
            if (null != monsterData) {
                ResourceManager.Instance.LoadCharacter(monsterData.prefab, (prefab) => {
					this.spawnPrefab = prefab;

                    if (null != this.spawnPrefab) {
                        spawnCoroutine = StartCoroutine(SpawnImpl(this.spawnPrefab));
                    }
                });
			}
			else {
				DebugEx.LogErrorFormatted("Cannot find the config for monster [{0}] - level [{1}]", this.spawnInfo.type, this.spawnInfo.level);
            }
		}
	}

    /// <summary>
    /// Adds one monster at a given pose from the already loaded prefab and does nothing before that
    /// load finishes; the clone counts in spawnedCount and aliveMonsters.
    /// </summary>
    public void Clone(IMonster monster, Vector3 position, Quaternion rotation, string defaultState = null) {
        if (null != spawnPrefab) {
            this.SpawnImpl(spawnPrefab.transform, monster, position, rotation, defaultState);
        }
    }

	IEnumerator SpawnImpl(GameObject prefab) {
		// Each iteration waits on the shared stagger; child transforms serve as spawn points in
		// order, and the spawner's own transform is used once they run out.
		for(int i = 0; i < spawnInfo.count; ++i) {
            yield return GetWait();

			var spawnPoint = GetAvaiableSpawnPoint();
			if (null != spawnPoint) {
				SpawnImpl(prefab.transform, null, spawnPoint.position, spawnPoint.rotation);
			}
			else {
				SpawnImpl(prefab.transform, null, this.transform.position, this.transform.rotation);
			}
		}

		yield return null;
	}

    /// <summary>
    /// Example: two spawners asking at time 5.0. The first gets null and sets the next slot to 5.1.
    /// The second waits 0.1 s and pushes the slot to 5.2. Yielding null only defers to the next
    /// frame.
    /// </summary>
    WaitForSeconds GetWait() {
        var now = Time.time;
        if(now < sharedNextSpawnTime) {
            var remainTime = sharedNextSpawnTime - now;
            sharedNextSpawnTime += spawnInterval;
            return new WaitForSeconds(remainTime);
        }

        sharedNextSpawnTime = now + spawnInterval;
        return null;
    }

	void SpawnImpl(Transform prefab, IMonster template, Vector3 position, Quaternion rotation, string defaultState = null) {
		// With server verification on, a spawn is refused when no ID remains.
		if (Singleton<BattleManager>.Instance.monsterNeedServerVerify) {
			if (monsterIDs.Count == 0) {
				DebugEx.LogErrorFormatted("Invalid monster spawn request for {0}", prefab.name);
				return;
			}
		}

		var spawnedInstance = PathologicalGames.PoolManager.Pools["Monster"].Spawn(prefab, position, rotation);
		if (null != spawnedInstance.gameObject) {

            IMonster mon = null;
            // Prefabs with a Player component get a MonsterPlayer added, while other prefabs must
            // already carry a Monster.
            if (null != spawnedInstance.GetComponent<Player>()) {
                mon = spawnedInstance.gameObject.AddComponentSafe<MonsterPlayer>();
            }
            else {
                mon = spawnedInstance.GetComponent<Monster>();
            }

			if (null != mon) {
				var character = mon.GetCharacter();

				this.aliveMonsters.Add(mon);

				character.tag = prefab.tag;
				// The height offset is added to the pooled position before it is recorded as the
				// initial position.
				spawnedInstance.position += (Vector3.up * this.defaultSpawnHeightOffset);
				character.initialPosition = spawnedInstance.position;

				if (Singleton<BattleManager>.Instance.monsterNeedServerVerify) {
					// IDs are consumed first in, first out, in the order SetMonsterIDs added them.
					int monID = monsterIDs[0];
					monsterIDs.RemoveAt(0);
					mon.Init(this, monID, template);
				} else {
                    mon.Init(this, 0, template);
                }

				if (!string.IsNullOrEmpty(defaultState)) {
					character.SetInitialStateName(defaultState, true);
				}

				spawnedCount++;
			}
		}
	}

    Transform GetAvaiableSpawnPoint() {
        Transform spawnPoint = null;
        if (spawnPointIdx < transform.childCount) {
            spawnPoint = transform.GetChild(spawnPointIdx);
            spawnPointIdx++;
        }

        return spawnPoint;
    }

	void OnDrawGizmos() {
		DrawGizmos(Color.red);
	}

	void OnDrawGizmosSelected() {
		DrawGizmos(Color.white);
	}

	void DrawGizmos(Color color) {
		Gizmos.color = color;
		Gizmos.matrix = transform.localToWorldMatrix;

		Vector3 selfPos = Vector3.up * 0.25f;
		Gizmos.DrawCube(selfPos, Vector3.one * 0.5f);

		for (int i = 0; i < transform.childCount; ++i) {
			var child = transform.GetChild(i);
			// A child with ground within 1 unit below is drawn in a shade of the base colour; any
			// other child is tinted mostly yellow.
			if (Physics.Raycast(child.position, Vector3.down, 1f)) { // On ground
				Gizmos.color = color * 0.8f;
			}
			else {
				Gizmos.color = color * 0.2f + Color.yellow * 0.8f;
			}
			Vector3 childPos = child.localPosition + Vector3.up * 0.15f;
			Gizmos.DrawCube(childPos, Vector3.one * 0.3f);
			Gizmos.DrawRay(childPos, child.localRotation * Vector3.forward * 0.3f);
			Gizmos.color = color * 0.4f;
			Gizmos.DrawLine(childPos, selfPos);
		}
	}

	/// <summary>
	/// Appends, so IDs from several calls queue up for later spawns.
	/// </summary>
	public void SetMonsterIDs(List<int> monsterIDs) {
		this.monsterIDs.AddRange(monsterIDs);
	}
}
