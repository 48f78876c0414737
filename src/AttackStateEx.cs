/*
 * Drives an attack animation frame by frame as an FSM state. Init fixes the weapon slot, sends a
 * pre-attack context to the character and resets every hit window. Each DoAction then fires the
 * layer override, free movement, status effects, melee windows, projectiles, batch projectiles,
 * puppets and per-loop extras whose configured frame was just reached. StateEnded restores the
 * layer and stops any open windows. curWeaponSlot, chosen in Init, is passed to skill lookups,
 * status effects and spawned projectiles. When the state loops, a StateLoopInfo selected by loop
 * count adds its own FX, audio, attacks and batch projectiles alongside the base ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class AttackStateEx : CharacterBaseState
{
	/// <summary>
	/// When true, and the character is awaked for the current slot, PlayFXs plays stateFXsAwaked in
	/// place of the base FX.
	/// </summary>
	public bool affectedByAwake = false;
	public StateFX[] stateFXsAwaked;

	public AttackInfo[] attackInfos;
	public ProjectileInfo[] projectiles;
	public BatchProjectileInfo[] batchProjectiles;
	public PuppetInfo[] puppets;

	public bool enableFreeMove = false;
	public FreeMove freeMove = null;

	public bool canSpeedUp;

	/// <summary>
	/// Direction must be synced whenever free movement or auto-lock may turn the character.
	/// </summary>
	public override bool syncOnDirChange { get { return enableFreeMove || autoLockTarget; } }
	/// <summary>
	/// freeMove must be assigned whenever enableFreeMove is true, because it is dereferenced here.
	/// </summary>
	public override bool syncOnPosChange { get { return enableFreeMove && freeMove.moveSpeed != 0; } }

	public bool overrideLayer = false;
	public LayerInfo layerInfo = new LayerInfo();

	public bool autoLockTarget = false;
	public AutoLockInfo lockInfo;

	public bool fixDirOnLoop = false;

	public StateLoopInfo[] stateLoopInfos;

	protected CharacterAttackController attackController;

	int originLayer;

	/// <summary>
	/// Null means no slot was passed in Init; curWeaponSlotVal reads that case as slot 0.
	/// </summary>
	int? curWeaponSlot;

	int curWeaponSlotVal { get { return curWeaponSlot ?? 0; } }

	#region Init & Uninit

	protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param)
	{
		base.Init(fsm, param);

		// Every state except one named "Dodge" has auto-lock forced on with a 180-degree angle and
		// a distance of 10, replacing the serialized values; this requires lockInfo to be
		// non-null.
		if (name != "Dodge")
		{
			lockInfo.lockInAngle = 180;
			lockInfo.lockInDistance = 10;
			autoLockTarget = true;
		}

        // Returning here skips attack-controller lookup, the pre-attack call and the window
        // resets; PreAction then returns false, so DoAction never runs for this character.
        if (fightableCharacter == null)
        {
            DebugEx.LogErrorFormatted("{0} is needed for {1} of object {2}",
			                                      typeof(FightableCharacter).ToString(), GetType().ToString(), fsm.name);
            return;
        }
		

		UtilEx.GetComponentAndAssignOnce(fsm.gameObject, ref attackController);

		// A slave replica takes the slot from param and sends DirMode.None with no lock info.
		if (syncAgent.isSlave)
		{
			curWeaponSlot = param != null && param.HasFlag(InitParam.Type.INT) ?
				(int?)param.intParam : null;
			var context = PreAttackContext.Get(PreAttackContext.DirMode.None, null,curWeaponSlot);
			fightableCharacter.OnPreAttack(context);
		}
		else
		{
			curWeaponSlot = null;
			if (param != null && param.HasFlag(InitParam.Type.INT))
			{
				// The master also copies the slot into its own initParam.
				curWeaponSlot = (int?)param.intParam;
				this.initParam.intParam = param.intParam;
			}
			// DirMode is Fixed only when fixDirOnLoop is set and this is a repeated loop
			// (stateLoopedTimes > 0); otherwise it is Auto. Lock info is passed only when
			// autoLockTarget is on.
			var context = PreAttackContext.Get(
				fixDirOnLoop && stateLoopedTimes > 0 ? PreAttackContext.DirMode.Fixed : PreAttackContext.DirMode.Auto,
				autoLockTarget ? lockInfo : null,
				curWeaponSlot);
			fightableCharacter.OnPreAttack(context);
		}
		
		// Clears loop counters and executing flags left by a previous run of this state, so the
		// windows start again from their base frames.
		foreach(var attack in attackInfos)
		{
			attack.Reset();
		}

		if (overrideLayer)
		{
			// The layer is saved before DoLayerOverride can change it, so StateEnded and the end
			// frame can restore it.
			originLayer = fightableCharacter.gameObject.layer;
		}
	}

	protected override void StateEnded(AIBehavior.AIBehaviors fsm)
	{
		if (fightableCharacter != null)
		{
			// Status effects tied to this state name and slot are removed before OnPostAttack
			// runs.
			fightableCharacter.RemoveStatusEffectByStateName(name, curWeaponSlotVal, prevAnimFrame, fightableCharacter);
			fightableCharacter.OnPostAttack(name, curWeaponSlot);
			if (overrideLayer)
			{
				fightableCharacter.gameObject.layer = this.originLayer;
			}
		}

		// Stops any window still open so the controller receives EndAttack; Stop does nothing for
		// windows that already ended.
		foreach(var attack in attackInfos)
		{
			attack.Stop(attackController);
		}
		UninitStateLoopInfo(stateLoopedTimes);
		base.StateEnded(fsm);
	}

	#endregion

	/// <summary>
	/// The base returns null and INVALID_POS. AttachToTarget puppets then keep the character
	/// position, and lockAttackTarget passes a null opponent, unless a subclass overrides these.
	/// </summary>
	protected virtual FightableCharacter GetAttackTarget() { return null; }
	protected virtual Vector3 GetAttackTargetInitPos() { return UtilEx.INVALID_POS; }

	#region FX

	protected override void PlayFXs(AIBehavior.AIBehaviors fsm)
	{
		// Awaked FX are only chosen when a slot is known, since IsAwaked needs a slot value.
		if (affectedByAwake && fightableCharacter && curWeaponSlot != null && fightableCharacter.IsAwaked(curWeaponSlot.Value))
		{
			StateComponent.PlayFX(fsm.gameObject, curAnimFrame, ref stateFXsAwaked);
		}
		else base.PlayFXs(fsm);
	}

	protected override void StopFXs(int curFrame = int.MaxValue)
	{
		base.StopFXs(curFrame);
		// Awaked FX are stopped as well, whichever set was played.
		StateComponent.StopFX(ref stateFXsAwaked, curFrame);
	}

	#endregion

	public override float GetAnimationSpeedEnhancement()
	{
		var speed = base.GetAnimationSpeedEnhancement();
		if (canSpeedUp && fightableCharacter != null)
		{
			// Attack speed bonus and enhancement are added on top of the base speed only for
			// states marked canSpeedUp.
			speed += fightableCharacter.attackSpeedBonus + fightableCharacter.enhancement.attackSpeedEnhancement;
		}
		return speed;
	}

	// FSM interface

	protected override bool PreAction(AIBehavior.AIBehaviors fsm)
	{
		// Blocks DoAction when fightableCharacter is missing, so the helpers below can dereference
		// it without checks.
		return base.PreAction(fsm) && fightableCharacter != null;
	}

	protected override void DoAction(AIBehavior.AIBehaviors fsm)
	{
		base.DoAction(fsm);
		// Every step below acts only on frames it just reached, so calling this each tick fires
		// each event once.
		DoLayerOverride();
		DoFreeMove(fsm);
		DoStatusEffect(fsm);
		DoMeleeAttack(fsm);
		LaunchProjectile(fsm);
		LaunchBatchProjectile(fsm);
		GeneratePuppets();
		UpdateStateLoopInfo(fsm, stateLoopedTimes);
	}

	#region Various actions

	void DoLayerOverride()
	{
		if (!overrideLayer || fightableCharacter == null)
		{
			return;
		}
		if (IsFrameJustMatched(layerInfo.startFrame))
		{
			fightableCharacter.gameObject.layer = layerMap[layerInfo.layer];
		}
		// The restore is applied only if endFrame comes after startFrame; otherwise the override
		// lasts until StateEnded restores the saved layer.
		if (layerInfo.endFrame > layerInfo.startFrame && 
		    IsFrameJustMatched(layerInfo.endFrame))
		{
			fightableCharacter.gameObject.layer = this.originLayer;
		}
	}

	void DoFreeMove(AIBehavior.AIBehaviors fsm)
	{
		if (!enableFreeMove || fightableCharacter == null)
		{
			return;
		}
		// An endFrame of 0 or less means the movement continues until the state ends; from
		// startFrame on, it is applied every tick.
		if (freeMove.endFrame > 0 && curAnimFrame >= freeMove.endFrame)
		{
			return;
		}
		if (curAnimFrame >= freeMove.startFrame)
		{
			fightableCharacter.OnFreeMove(freeMove.moveSpeed, freeMove.faceToMoveDir);
		}
	}

	void DoStatusEffect (AIBehavior.AIBehaviors fsm)
	{
		fightableCharacter.GenerateStatusEffectByStateName(name, curWeaponSlotVal,
		                                                prevAnimFrame, curAnimFrame,
		                                                fightableCharacter);
	}

	void DoMeleeAttack(AIBehavior.AIBehaviors fsm, AttackInfo[] infos = null)
	{
		var attacks = infos ?? attackInfos;
		for (int i = 0; i < attacks.Length; ++i)
		{
			var attack = attacks[i];
			// Example: startFrame 10, endFrame 14, loopIntervalFrame 20 and one completed loop
			// give a window from frame 30 to 34.
			var offsetFrame = attack.loopedTimes * attack.loopIntervalFrame;
			var startFrame = attack.startFrame + offsetFrame;
			var endFrame = attack.endFrame + offsetFrame;

			if (IsFrameJustMatched(startFrame))
			{
				fightableCharacter.OnAttack();
				// Skill data is loaded before Start so BeginAttack sees the updated values; i is
				// the window's index within the array being processed.
				LoadSkillEfficiency(attack, i);
				attack.Start(attackController);
			}

			// A window whose endFrame is not after startFrame never closes here; StateEnded or
			// UninitStateLoopInfo stops it.
			if (endFrame > startFrame && IsFrameJustMatched(endFrame))
			{
				attack.Stop(attackController);
				if (attack.loop)
				{
					// With loopEndFrame 50, a window ending at frame 54 is no longer counted, so
					// it does not repeat.
					if (attack.loopEndFrame <= 0 || curAnimFrame < attack.loopEndFrame)
					{
						++attack.loopedTimes;
					}
				}
			}
		}
	}

	/// <summary>
	/// One buffer shared by every instance, filled by reference on each lookup to avoid allocation.
	/// </summary>
	static SkillDetail skillDetail = new SkillDetail();
	void LoadSkillEfficiency(AttackInfo info, int attackIndex)
	{
		if (fightableCharacter.TryGetSkillDetailByStateName(name, curWeaponSlotVal, attackIndex,
		                                                 ref skillDetail))
		{
			// Values are overwritten only when skill data exists for this state, slot and index;
			// otherwise the serialized values stay.
			info.attackType = skillDetail.attackType;
			info.attackSkillType = skillDetail.attackSkillType;
			info.tpDamage = skillDetail.tpDamage;
			info.attackEfficiency = skillDetail.efficiency;
            info.effectID = skillDetail.effectID;
			info.critRatio = skillDetail.critRatio;
			info.critDamBonus = skillDetail.critDamBonus;
			info.spRecoveryOnTargetDead = skillDetail.spRecoveryOnTargetDead;
			info.hitBlood = skillDetail.hitBlood;
			info.hitBloodHPRatio = skillDetail.hitBloodHPRatio;
			info.buffAgainstBonusEffects.Refill(skillDetail.buffAgainstBonusEffects);
			info.weaponSlot = curWeaponSlotVal;
		}
	}

	/// <summary>
	/// Translates the serialized layer choice into a GameLayer id; each of the three Layer values
	/// has an entry.
	/// </summary>
	static readonly Dictionary<LayerInfo.Layer, int> layerMap = new Dictionary<LayerInfo.Layer, int>()
	{
		{ LayerInfo.Layer.Default, GameLayer.ID.Default },
		{ LayerInfo.Layer.PlayerRush, GameLayer.ID.PlayerRush },
		{ LayerInfo.Layer.MonsterRush, GameLayer.ID.MonsterRush },
	};

	void LaunchProjectile(AIBehavior.AIBehaviors fsm)
	{
		foreach(var projectile in projectiles)
		{
			if (IsFrameJustMatched(projectile.startFrame))
			{
				fightableCharacter.OnAttack();
				InstantiateProjectile(projectile);
			}
		}
	}

	void LaunchBatchProjectile(AIBehavior.AIBehaviors fsm, BatchProjectileInfo[] infos = null)
	{
		var projectiles = infos ?? this.batchProjectiles;
		foreach(var projectile in projectiles)
		{
			if (IsFrameJustMatched(projectile.startFrame))
			{
				fightableCharacter.OnAttack();
				InstantiateProjectile(projectile);
			}
		}
	}

	void InstantiateProjectile(ProjectileInfo info)
	{
		// Earlier projectiles created from the same prefab by this state name are removed before
		// the new one spawns.
		if (info.deletePreProjectiles)
		{
			fightableCharacter.RemoveProjectileByInitObject(info.projectile, name);
		}

		var obj = GenerateProjectile(info.projectile);
		if (obj != null)
		{
			// Offset and rotation are applied in the projectile's local space, before any place
			// point is copied over the transform.
			obj.transform.Translate(info.offset);
			obj.transform.Rotate(info.rotation);

			var point = FindPlacePoint(info.placePointInfo);
			if (point)
			{
				obj.transform.CopyFrom(point.transform);
			}

			Vector3 validPos;
			// Snaps to a valid ground position only when CalcValidPosition succeeds; otherwise the
			// position stays as it is.
			if (info.placeOnGround && moveAgent.CalcValidPosition(obj.transform.position, out validPos))
			{
				obj.transform.position = validPos;
			}
		}
	}

	/// <summary>
	/// A scratch list shared by all instances; FindPlacePoint clears it before returning a result.
	/// </summary>
	static List<GameObject> sceneObjects = new List<GameObject>();
	GameObject FindPlacePoint(PlacePointInfo info)
	{
		SceneManager.FindObjects(info.pointObjectNames, sceneObjects);
		// Returns null when no named object is found, so callers keep the default spawn placement.
		if (sceneObjects.Count == 0)
		{
			return null;
		}
		GameObject point;
		if (info.selectionType == PlacePointInfo.SelctionType.Randomly)
		{
			// The integer Random.Range excludes its upper bound, so any index from 0 to Count-1
			// can be chosen.
			point = sceneObjects[UnityEngine.Random.Range(0, sceneObjects.Count)];
		}
		else point = FindClosestObject(sceneObjects);
		sceneObjects.Clear();
		return point;
	}

	/// <summary>
	/// Linear scan by squared distance, which avoids square roots; the strict comparison keeps the
	/// earliest object on ties.
	/// </summary>
	GameObject FindClosestObject(List<GameObject> objects)
	{
		var curPos = character.transform.position;
		var closestObject = sceneObjects[0];
		var closestDistSqr = (curPos - closestObject.transform.position).sqrMagnitude;
		for (int i = 1; i < sceneObjects.Count; ++i)
		{
			var distSqr = (curPos - sceneObjects[i].transform.position).sqrMagnitude;
			if (distSqr < closestDistSqr)
			{
				closestObject = sceneObjects[i];
				closestDistSqr = distSqr;
			}
		}
		return closestObject;
	}

	void InstantiateProjectile(BatchProjectileInfo info)
	{
		// A count of 0 or less spawns nothing, which also avoids dividing by zero in the 360 /
		// count spread below.
		if (info.count <= 0)
		{
			return;
		}

		// Any base mode not handled below keeps world forward as the first direction.
		var curDir = Vector3.forward;
		switch (info.baseDirectionMode)
		{
		case BatchProjectileInfo.BaseDirectionMode.ByBaseRotation:
			var initDir = character.projectileLaunchPoint != null ?
				character.projectileLaunchPoint.forward : fightableCharacter.transform.forward;
			curDir = Quaternion.Euler(info.baseRotation) * initDir;
			break;
		case BatchProjectileInfo.BaseDirectionMode.Random:
			curDir = MathHelper.RandomForward();
			break;
		}

		if (info.deletePreProjectiles)
		{
			fightableCharacter.RemoveProjectileByInitObject(info.projectile, name);
		}

		// Example: with count 4 and deltaAngle 0, each step is 90 degrees, so EqualAngle spreads
		// the projectiles evenly around a full circle.
		var deltaAngle = info.deltaAngle != 0 ? info.deltaAngle : 360.0f / info.count;
		for (int i = 0; i < info.count; ++i)
		{
			var obj = GenerateProjectile(info.projectile);
			if (obj == null)
			{
				// The original projectile is null or character dead.
				break;
			}
			// Each projectile is pushed a random distance between distanceMin and distanceMax
			// along the current direction from its spawn point.
			float length = UnityEngine.Random.Range(info.distanceMin, info.distanceMax);
			obj.transform.position += curDir * length;
			Vector3 validPos;
			if (info.placeOnGround && moveAgent.CalcValidPosition(obj.transform.position, out validPos))
			{
				obj.transform.position = validPos;
			}
			// heightOffset is added after ground snapping, so the height is measured from the
			// snapped point.
			obj.transform.position = obj.transform.position + info.heightOffset * Vector3.up;
			switch (info.facingMode)
			{
			case BatchProjectileInfo.FacingMode.SameAsOwner:
				// do nothing
				break;
			case BatchProjectileInfo.FacingMode.Emanative:
				obj.transform.forward = curDir;
				break;
			case BatchProjectileInfo.FacingMode.Random:
				obj.transform.forward = MathHelper.RandomForward();
				break;
			}
			switch (info.directionMode)
			{
			case BatchProjectileInfo.DirectionMode.EqualAngle:
				curDir = curDir.RotateByUp(deltaAngle);
				break;
			case BatchProjectileInfo.DirectionMode.Random:
				curDir = MathHelper.RandomForward();
				break;
			case BatchProjectileInfo.DirectionMode.SymmetricalAngle:
				// With deltaAngle 10, successive projectiles get offsets of 0, +10, -10, +20 and
				// -20, alternating sides and widening each step.
				int index = i + 1;
				float sign = index % 2 == 0 ? -1 : 1;
				curDir = curDir.RotateByUp(deltaAngle * index * sign);
				break;
			}
		}
	}

	GameObject GenerateProjectile(GameObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject obj;
		if (character.projectileLaunchPoint != null)
		{
			// Spawns at the launch point if the character has one, otherwise at the character's
			// own transform.
			obj = (GameObject)GameObject.Instantiate(prefab,
			                                         character.projectileLaunchPoint.position,
			                                         character.projectileLaunchPoint.rotation);
		}
		else obj = (GameObject)GameObject.Instantiate(prefab,
		                                              fightableCharacter.transform.position,
		                                              fightableCharacter.transform.rotation);
		SceneManager.AddToScene(obj);
		var projectile = obj.GetComponent<ProjectileController>();
		if (projectile != null)
		{
			// The prefab is handed to the projectile along with owner, target, state name and
			// slot; a null prefab returns null, and callers skip placement.
			projectile.Setup(fightableCharacter, GetAttackTarget(), GetAttackTargetInitPos(),
			                 name, curWeaponSlotVal, prefab);
		}
		return obj;
	}

	void GeneratePuppets()
	{
		foreach(var puppet in puppets)
		{
			if (IsFrameJustMatched(puppet.startFrame))
			{
				InstantiatePuppet(puppet);
			}
		}
	}

	void InstantiatePuppet(PuppetInfo info)
	{
		// Nothing is spawned for a puppet type with no data.
		var rawData = PuppetDataManager.GetPuppetData(info.puppetType);
		if (rawData == null)
		{
			return;
		}
		var position = character.transform.position;
		var facing = character.transform.forward;
		if (info.facingMode == PuppetInfo.FacingMode.Random)
		{
			facing = MathHelper.RandomForward();
		}
		// Each mode falls back to the character position when its target or point is missing.
		switch (info.positionMode)
		{
		case PuppetInfo.PositionMode.RandomInRange:
			var dir = character.transform.forward.RotateByUp(UnityEngine.Random.Range(info.angleMin, info.angelMax));
			float dist = UnityEngine.Random.Range(info.distanceMin, info.distanceMax);
			position = character.transform.TransformPoint(info.positionOffset) + dir * dist;
			break;
		case PuppetInfo.PositionMode.AttachToTarget:
			var target = GetAttackTarget();
			if (target)
			{
				position = target.transform.TransformPoint(info.positionOffset);
			}
			break;
		case PuppetInfo.PositionMode.AttachToTargetInitPos:
			position = GetAttackTargetInitPos() + info.positionOffset;
			break;
		case PuppetInfo.PositionMode.PlaceAtPoint:
			var point = FindPlacePoint (info.placePointInfo);
			if (point)
			{
				position = point.transform.TransformPoint(info.positionOffset);
				if (info.facingMode == PuppetInfo.FacingMode.SameAsPoint)
				{
					facing = point.transform.forward;
				}
			}
			break;
		case PuppetInfo.PositionMode.PlaceAtThrowPoint:
			var throwPoint = fightableCharacter.projectileLaunchPoint;
			if (throwPoint)
			{
				position = throwPoint.TransformPoint(info.positionOffset);
				if (info.facingMode == PuppetInfo.FacingMode.SameAsPoint)
				{
					facing = throwPoint.forward;
				}
			}
			break;
		}

		// The replication object is created through the sync manager; its callback receives the
		// network id, position and direction to use.
		CharacterSyncManager.Instance.CreateReplicationObject(fightableCharacter.syncAgent.role, character.networkID, rawData.puppetType,
		                                                      position, facing,
		                                                      (id, pos, dir) =>
	    { 
            // The callback may run after the character object has been destroyed, so it returns
            // early in that case.
            if (!character)
            {
                return;
            }
		    ResourceManager.Instance.LoadCharacter(rawData.prefab,
		        (prefab) =>
		        {
                    if (prefab == null)
                        return;
                    var obj = (PoolManager.Pools["Puppet"].Spawn(prefab,
                                                              character.transform.position,
                                                              character.transform.rotation));
                    var puppet = obj.GetComponent<Puppet>();
                    // A prefab without a Puppet component is sent back to the pool at once.
                    if (puppet == null)
                    {
                        PoolManager.Pools["Puppet"].Despawn(obj);
                        return;
                    }
                    // A zero direction leaves the rotation the object was spawned with.
                    if (dir != Vector3.zero)
                    {
                        obj.forward = dir.normalized;
                    }
                    puppet.moveAgent.Teleport(pos);
                    puppet.networkID = id;
                    // The owner given to the puppet is this character's superior.
                    puppet.Setup(rawData, fightableCharacter.GetSuperior() as FightableCharacter, info.dieWithOwner);
                    if (info.lockAttackTarget)
                    {
                        puppet.SetLockedOppponent(GetAttackTarget());
                    }
		        });
	    } );
	}
	#endregion

	#region State Loop

	protected override void onNewStateLoop (int lastTimes)
	{
		base.onNewStateLoop (lastTimes);
		// The previous loop's FX, audio and windows are shut down before the new loop's windows
		// are reset.
		UninitStateLoopInfo(lastTimes);
		InitStateLoopInfo(stateLoopedTimes);
	}

	void InitStateLoopInfo(int loopedTimes)
	{
		var info = GetStateLoopInfo(loopedTimes);
		if (info == null)
		{
			return;
		}
		foreach(var attack in info.attackInfos)
		{
			attack.Reset();
		}
	}

	void UninitStateLoopInfo(int loopedTimes)
	{
		var info = GetStateLoopInfo(loopedTimes);
		if (info == null)
		{
			return;
		}
		StateComponent.StopFX(ref info.stateFXs, curAnimFrame);
        StateComponent.StopAudio(ref info.audioInfos, curAnimFrame);
		foreach(var attack in info.attackInfos)
		{
			attack.Stop(attackController);
		}
	}

	void UpdateStateLoopInfo(AIBehavior.AIBehaviors fsm, int loopedTimes)
	{
		var info = GetStateLoopInfo(loopedTimes);
		if (info == null)
		{
			return;
		}
		StateComponent.PlayFX(fsm.gameObject, curAnimFrame, ref info.stateFXs);
        StateComponent.PlayAudio(fsm.gameObject, curAnimFrame, stateTime, ref info.audioInfos);
        // Loop windows use the same frame rules as the base ones, and their skill lookup uses
        // their index within the loop array.
        DoMeleeAttack(fsm, info.attackInfos);
        LaunchBatchProjectile(fsm, info.batchProjectiles);

	}

	#endregion

	StateLoopInfo GetStateLoopInfo(int loopedTimes)
	{
		// Returns the first entry whose loop count matches, or null when looping is off or no
		// entry matches.
		if (allowLoop)
		{
			foreach(var info in stateLoopInfos)
			{
				if (info.stateLoopedTimes == loopedTimes)
				{
					return info;
				}
			}
		}
		return null;
	}
}
