/*
 * Static debug commands that act on the running game; several take Lua functions or tables. The
 * first three register Lua functions as handlers on GameManager events. The rest kill, heal or
 * spawn characters, toggle the self player's AI and visibility, and switch effects, fog, AI,
 * animation, renderers and the UI camera. Several switches find objects with FindObjectsOfType, so
 * they affect only active objects present at the time of the call.
 */
using UnityEngine;
using LuaInterface;
using PathologicalGames; 

public partial class GMOrderManager {
    public static void InvokeGMOrder(LuaFunction func) {
        // Each call adds another handler with +=, so calling twice runs the Lua function twice per
        // event; nothing here removes it.
        ZENVOVIO.GameManager.Instance.showGMOrder += () => func.Call();
    }

    public static void InvokeDamage(LuaInterface.LuaFunction func) {
        ZENVOVIO.GameManager.Instance.showDamageWindow += () => func.Call();
    }

    public static void ResetDamage(LuaInterface.LuaFunction func) {
        ZENVOVIO.GameManager.Instance.resetDamage += () => func.Call();
    }

    public static void KillAllMonster() {
        // Iterates a copy, so Kill changing the monsters collection does not disturb the loop.
        foreach(Monster monster in CharacterManager.monsters.ToArray()) {
            monster.Kill();
        }
    }

    /// <summary>
    /// players lists player IDs; IDs of no player on the field are skipped.
    /// </summary>
    public static void KillPlayers(LuaTable players) {
        foreach(int playerID in players.ToArray<int>()) {
            Player player = CharacterManager.GetPlayer(playerID);
            if(player) {
                player.Kill();
            }
        }
    }

    public static void KillSelf() {
        if(CharacterManager.selfPlayer) {
            CharacterManager.selfPlayer.Kill();
        }
    }

    /// <summary>
    /// Every living character on the field goes back to full HP.
    /// </summary>
    public static void RecoverAllHP() {
        foreach(FightableCharacter character in CharacterManager.fightableCharacters) {
            // Heals by the missing amount with recovery bonuses ignored, e.g. maxHP 500 and curHP
            // 120 gives ChangeHP(380).
            character.ChangeHP((float)character.maxHP - (float)character.curHP, null, ignoreRecBonus: true);
        }
    }

    public static void ToggleSelfPlayerAI() {
		if(CharacterManager.selfPlayer) {
			// Flips the self player's current aiEnabled state.
			CharacterHelper.EnableSelfPlayerAI(!CharacterManager.selfPlayer.aiEnabled);
		}
    }

    public static void ShowSelfPlayer(bool show) {
        // The player and its pet, if any, are hidden or shown together.
        CharacterManager.selfPlayer.gameObject.SetActive(show);
        Pet pet = CharacterManager.selfPlayer.GetPet();
        if(pet != null) {
            pet.gameObject.SetActive(show);
        }
    }

	public static void ShowScene(bool show) {
        SceneManager.GetCurMap().SetActive(show);
	}

	public static void EnableCameraRotation(bool enabled) {
		Singleton<GameMainCamera>.Instance.EnableFreeCamera(enabled);
	}

    public static void SpawnMonster(string type, int level) {
		MonsterData data = MonsterDataManager.GetMonsterData(type, level);
		if(data == null) { return; }

		// 随机怪物出生点
		Vector3 pos = Vector3.zero;
		Player player = CharacterManager.selfPlayer;
		if(player) {
		    // Random point 3 to 5 units away along a random forward direction and 1 unit up; with
		    // no self player the monster spawns at the world origin.
		    pos = player.transform.position + MathHelper.RandomForward()*Random.Range(3f, 5f) + Vector3.up*1f;
		}

		ResourceManager.Instance.LoadCharacter(data.prefab, (prefab) => {
			// Spawning happens in the load callback, after the prefab is loaded; pos, data and
			// level are captured from the call.
			Transform fxInstanceTransform = PoolManager.Pools["Monster"].Spawn(prefab, pos, Quaternion.identity);
			if(fxInstanceTransform) {
				Monster monster = fxInstanceTransform.GetComponent<Monster>();
				if(monster) {
					// Copies the prefab tag and records the spawn point as the initial position
					// before local initialisation.
					monster.tag = prefab.tag;
					monster.initialPosition = fxInstanceTransform.position;
					monster.InitLocally(data, level);
				}
			}
		});
    }

    #region Log

    public static bool logEnabled {
		get {
            return DebugEx.enabled;
		}
    }

    #endregion

    #region FX

    public static bool fxEnabled {
        get {
            return GameSettings.playFX;
        }
    }

	public static void EnableFX(bool enabled) {
        // The setting is stored first so FXManager.Play refuses new effects. Existing legacy
        // emitters are then toggled, and particle systems only have emission switched, so
        // particles already alive finish.
        GameSettings.playFX = enabled;
        {
            ParticleEmitter[] particleEmitters = GameObject.FindObjectsOfType(typeof(ParticleEmitter)) as ParticleEmitter[];
            if(particleEmitters != null) {
                foreach(ParticleEmitter fx in particleEmitters) {
                    fx.enabled = enabled;
                }
            }
        }

        {
            ParticleSystem[] particleEmitters = GameObject.FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];
            if(particleEmitters != null) {
                foreach(ParticleSystem fx in particleEmitters) {
                    fx.enableEmission = enabled;
                }
            }
        }
	}

    #endregion

    #region Fog

    public static bool fogEnabled {
        get {
            return RenderSettings.fog;
        }
    }

    public static void EnableFog(bool enabled) {
        RenderSettings.fog = enabled;
    }

    #endregion

    #region GameLogic

	public static void EnableGameLogic(bool enabled) {
   	    // Toggles AI behaviours, pathfinding agents, every Character component and the first
   	    // Battle found.
   	    AIBehavior.AIBehaviors[] aiBehaviors = GameObject.FindObjectsOfType(typeof(AIBehavior.AIBehaviors)) as AIBehavior.AIBehaviors[];
   	    if(aiBehaviors != null) {
   	        foreach(AIBehavior.AIBehaviors aiBehavior in aiBehaviors) {
   	            aiBehavior.SetActive(enabled);
   	        }
   	    }

   	    Pathfinding.RichAI[] richAIs = GameObject.FindObjectsOfType(typeof(Pathfinding.RichAI)) as Pathfinding.RichAI[];
   	    if(richAIs != null) {
   	        foreach(Pathfinding.RichAI richAI in richAIs) {
   	            richAI.enabled = enabled;
   	        }
   	    }

   	    Character[] characters = GameObject.FindObjectsOfType(typeof(Character)) as Character[];
   	    if(characters != null) {
   	        foreach(Character character in characters) {
   	            character.enabled = enabled;
   	        }
   	    }

   	    Battle battle = GameObject.FindObjectOfType(typeof(Battle)) as Battle;
   	    if(battle != null) {
   	        battle.enabled = enabled;
   	    }
	}

	public static void EnableAnimation(bool enabled) {
        Animation[] animations = GameObject.FindObjectsOfType(typeof(Animation)) as Animation[];
        if(animations != null) {
            foreach(Animation animation in animations) {
                animation.enabled = enabled;
            }
        }
	}
	#endregion

    #region Rendering

    public static void EnableMeshRenderer(bool enabled) {
        EnableRenderer<MeshRenderer>(enabled);
    }

    public static void EnableSkinnedMeshRenderer(bool enabled) {
        EnableRenderer<SkinnedMeshRenderer>(enabled);
    }

    #endregion

    #region UI

	public static void EnableUICamera(bool enabled) {
        ZENVOVIO.GameManager.Instance.EnableGUI(enabled);
	}

    #endregion
}
