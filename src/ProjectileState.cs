/*
 * State that drives a projectile through the state machine: it moves the projectile, opens and
 * closes its timed attack windows, and launches further projectiles from it, all through the
 * context held by projController. Init settles the offset, optionally picks a new target, places
 * or aims the projectile according to moveMode, and resets the attack infos. Each action step runs
 * Move, then DoAttack, then LaunchBatchProjectile, so attacks and new projectiles start from the
 * position reached in that frame. PreAction stops the step after duration or, in FollowOwner mode,
 * near the owner, and StateEnded stops every attack info.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;


public class ProjectileState : ProjectileBaseState
{
	// 攻击判定
	public ProjectileAttackInfo[] attackInfos;

	public bool getAttackEfficiencyFromOwner = false;	// 是否使用挂载者 用于该次攻击的技能效率
	
	// 是否转向移动方向
	public bool faceToMoveDir = true;

	// 批量发射（基于当前时间）
	public BatchProjectileInfoByTime[] batchProjectiles;

	// 一次性状态配置，激活后Timeout时间后进入下一状态或完成状态。
	public float duration;

	// 速度配置
	public float speed;
	public float acceleration;

	// 行为方式配置
	public MoveMode moveMode;
	public enum MoveMode
	{
		MoveForward,
		FollowTarget,
		AttachToTargetOnce,
		MoveForwardToTarget,
		FollowOwner,
		MoveForwardToTargetInitPos,
		PlaceToTargetInitPos,
		AttachToTarget,
		AttachToOwner
	}

	// 是否在进入状态时自动 使用自身当前高度作为偏移
	public bool autoTargetOffset;	// 如果开启了该属性，targetOffset没有意义。

	// 位置偏移
	public Vector3 targetOffset = Vector3.zero;

	/// <summary>
	/// 该特殊运动物体 将会寻找另外的敌人 作为自己的追随对象 而不是 挂载者所对应的敌人。
	/// </summary>
	public bool overrideTarget = false;

	public CharacterFindMode targetFindMode = CharacterFindMode.Closest;
	public float targetFindRadius = 10000f;

	/// <summary>
	/// 如果物体距离挂载者足够近，将会触发状态机 结束 事件，
	/// 注意，仅在 MoveMode 为 FollowOwner 时有效
	/// </summary>
	public float endDistanceToOwner = 1f;

	/// <summary>
	/// Fixed once in Init and then added to every target or owner position used for placing or
	/// steering.
	/// </summary>
	private Vector3 actualOffset;
	/// <summary>
	/// Static buffer shared by all instances; TryGetSkillDetailByStateName fills it, and its fields
	/// are copied out at once.
	/// </summary>
	private static SkillDetail skillDetail = new SkillDetail();

	protected override void Init( AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param )
	{
		base.Init( fsm, param );

		if ( autoTargetOffset )
		{
			// Example: entering at y = 1.5 gives an offset of (0, 1.5, 0), so the projectile aims
			// at or sits on the target at its own starting height.
			actualOffset = Vector3.up * fsm.transform.position.y;
		}
		else
		{
			actualOffset = targetOffset;
		}

		if ( overrideTarget )
		{
			// The target is replaced before the move-mode switch, so the initial placement and
			// aiming below already use the new target.
			FightableCharacter target = FactionManager.Instance.FindOpponent( projController.owner, targetFindRadius, targetFindMode );
			projController.ResetTarget( target );
		}

		switch ( moveMode )
		{
			case MoveMode.AttachToTargetOnce:
				{
					if ( projController.target.IsValid() )
						fsm.transform.position = projController.target.transform.position + actualOffset;
				}
				break;
			case MoveMode.MoveForwardToTarget:
				{
					if ( projController.target.IsValid() )
					{
						// The offset is added to the direction itself: with target (0,0,10), self
						// (0,1,0) and offset (0,1,0), dir is (0,0,10), a level heading.
						Vector3 dir = projController.target.transform.position - fsm.transform.position + actualOffset;
						// A zero vector has no direction, so the current facing is kept.
						if ( dir != Vector3.zero )
							fsm.transform.forward = dir.normalized;
					}
				}
				break;
			case MoveMode.MoveForwardToTargetInitPos:
				// targetInitPos was captured in Setup, so this aim ignores where the target has
				// moved since and needs no validity check.
				Vector3 dir1 = projController.targetInitPos - fsm.transform.position + actualOffset;
				if ( dir1 != Vector3.zero )
					fsm.transform.forward = dir1.normalized;
				break;
			case MoveMode.PlaceToTargetInitPos:
				fsm.transform.position = projController.targetInitPos + actualOffset;
				break;
		}

		// Every attack info is reset on each entry because DoAttack times them by stateTime plus
		// loopedTimes offsets.
		foreach ( var attackInfo in attackInfos )
		{
			attackInfo.Reset();
		}
	}

	protected override void StateEnded( AIBehavior.AIBehaviors fsm )
	{
		foreach ( var attackInfo in attackInfos )
		{
			// Stops all windows, including those whose end time was never reached because the
			// state ended early.
			attackInfo.Stop( projController );
		}

		base.StateEnded( fsm );
	}

	protected override bool PreAction( AIBehavior.AIBehaviors fsm )
	{
		if ( !base.PreAction( fsm ) )
			return false;

		// Returning false stops the step; with duration 2, the first frame where stateTime exceeds
		// 2 ends it.
		if ( stateTime > duration )
			return false;

		// FollowOwner ends at endDistanceToOwner or closer, measured in 3D between the two
		// positions.
		if ( moveMode == MoveMode.FollowOwner && Vector3.Distance( fsm.transform.position, projController.owner.transform.position ) <= endDistanceToOwner )
			return false;

		return true;
	}

	protected override void DoAction( AIBehavior.AIBehaviors fsm )
	{
		base.DoAction( fsm );
		Move( fsm );
		DoAttack();
		LaunchBatchProjectile( fsm );
	}

	protected virtual void Move( AIBehavior.AIBehaviors fsm )
	{
		// Speed grows linearly: speed 5 and acceleration -2 give 1 at stateTime 2 and -1 at
		// stateTime 3, where the projectile moves backwards along dir.
		float curSpeed = speed + acceleration * stateTime;

		// A zero speed skips the whole switch, so AttachToTarget and AttachToOwner also stop
		// following whenever speed plus acceleration times stateTime is zero.
		if ( curSpeed == 0 )
			return;

		switch ( moveMode )
		{
			case MoveMode.MoveForward:
			case MoveMode.MoveForwardToTarget:
			case MoveMode.MoveForwardToTargetInitPos:
				// These three modes differ only in how Init aimed the projectile; afterwards they
				// all fly straight along the current forward.
				MoveImpl( fsm, fsm.transform.forward, curSpeed );
				break;
			case MoveMode.FollowTarget:
				Vector3 followDir = fsm.transform.forward;
				// The heading is recomputed each frame; when the target is invalid or coincides
				// with the offset point, the current forward is kept.
				if ( projController.target.IsValid() )
				{
					Vector3 dir = projController.target.transform.position - fsm.transform.position + actualOffset;
					if ( dir != Vector3.zero )
						followDir = dir.normalized;
				}
				MoveImpl( fsm, followDir, curSpeed );
				break;
			case MoveMode.FollowOwner:
				Vector3 dir2 = projController.owner.transform.position - fsm.transform.position + actualOffset;
				Vector3 dir3 = dir2 != Vector3.zero ? dir2.normalized : fsm.transform.forward;
				MoveImpl( fsm, dir3, curSpeed );
				break;
			case MoveMode.AttachToTarget:
				if ( projController.target.IsValid() )
					fsm.transform.position = projController.target.transform.position + actualOffset;
				break;
			case MoveMode.AttachToOwner:
				fsm.transform.position = projController.owner.transform.position + actualOffset;
				break;
			// 不移动模式
			case MoveMode.AttachToTargetOnce:
			case MoveMode.PlaceToTargetInitPos:
				break;
		}
	}

	private void MoveImpl( AIBehavior.AIBehaviors fsm, Vector3 dir, float moveSpeed )
	{
		// Scaling by Time.deltaTime makes the distance per second independent of frame rate.
		Vector3 dis = dir * moveSpeed * Time.deltaTime;
		fsm.transform.position += dis;

		if ( faceToMoveDir )
		{
			fsm.transform.forward = dir;
		}
	}

	private void DoAttack()
	{
		for ( int i = 0; i < attackInfos.Length; i++ )
		{
			var info = attackInfos[i];

			// Each loop shifts the window by loopIntervalTime: with start 0.2, end 0.5 and
			// interval 1, the second window runs from 1.2 to 1.5.
			float deltaTime = info.loopedTimes * info.loopIntervalTime;
			if ( IsTimeJustMatched( info.startTime + deltaTime ) )
			{
				// Owner values are loaded just before Start so that this hit uses the owner's
				// skill data for this attack index.
				if ( getAttackEfficiencyFromOwner )
				{
					LoadSkillEfficiency( info, i );
				}
				info.Start( projController );
			}
			else if ( IsTimeJustMatched( info.endTime + deltaTime ) )
			{
				info.Stop( projController );
				// A loop continues while loopEndTime is 0 or less (unlimited) or stateTime is
				// still below it; the increment moves the next window one interval later.
				if ( info.loop && ( info.loopEndTime <= 0 || stateTime < info.loopEndTime ) )
					info.loopedTimes++;
			}
		}
	}

	private void LoadSkillEfficiency( ProjectileAttackInfo info, int attackIndex )
	{
		// attackIndex is the position in attackInfos; if the lookup fails, the info keeps its
		// configured values.
		if ( !projController.owner.TryGetSkillDetailByStateName( projController.characterStateName, projController.characterWeaponSlot, attackIndex, ref skillDetail ) )
			return;

		info.attackType             = skillDetail.attackType;
		info.attackSkillType        = AttackSkillType.SkillProjectile;
		info.tpDamage               = skillDetail.projectileTPDamage;
		info.attackEfficiency       = skillDetail.projectileEfficiency;
		info.effectID               = skillDetail.projectileEffectID;
		info.critRatio              = skillDetail.critRatio;
		info.critDamBonus           = skillDetail.critDamBonus;
		info.spRecoveryOnTargetDead = skillDetail.spRecoveryOnTargetDead;
		info.hitBlood				= skillDetail.hitBlood;
		info.hitBloodHPRatio		= skillDetail.hitBloodHPRatio;
		info.buffAgainstBonusEffects.Refill( skillDetail.buffAgainstBonusEffects );
		// 保险起见，在设置攻击武器槽的地方，有两处是生成子弹时设置。
		info.weaponSlot             = projController.characterWeaponSlot;	
	}

	private void LaunchBatchProjectile( AIBehavior.AIBehaviors fsm )
	{
		foreach ( var batch in batchProjectiles )
		{
			// Each batch fires when IsTimeJustMatched reports its startTime for this frame.
			if ( IsTimeJustMatched( batch.startTime ) )
				InstantiateProjectile( batch, fsm );
		}
	}

	private void InstantiateProjectile( BatchProjectileInfo info, AIBehavior.AIBehaviors fsm )
	{
		// Zero or negative counts spawn nothing, which also keeps the 360 / count division below
		// from running with a zero count.
		if ( info.count <= 0 )
			return;

		// Modes not handled below keep the world forward axis as the first direction.
		Vector3 baseDir = Vector3.forward;
		switch ( info.baseDirectionMode )
		{
			case BatchProjectileInfo.BaseDirectionMode.ByBaseRotation:
				baseDir = Quaternion.Euler( info.baseRotation ) * fsm.transform.forward;
				break;
			case BatchProjectileInfo.BaseDirectionMode.Random:
				baseDir = MathHelper.RandomForward();
				break;
		}

		if ( info.deletePreProjectiles )
			projController.owner.RemoveProjectileByInitObject( info.projectile, name );

		// 默认等角度
		float deltaAngle = info.deltaAngle != 0 ? info.deltaAngle : 360f / info.count;

		for ( int i = 0; i < info.count; i++ )
		{
			// GenerateProjectile returns null only for a missing prefab, so the rest of the batch
			// is skipped.
			GameObject go = GenerateProjectile( info.projectile, fsm );
			if ( go == null )
				break;

			// Each projectile gets its own random distance from the spawner along the current
			// baseDir.
			float dis = Random.Range( info.distanceMin, info.distanceMax );
			go.transform.position += baseDir * dis;

			Vector3 pos;
			// If CalcValidPosition fails, the unadjusted position is kept.
			if ( info.placeOnGround && projController.owner.moveAgent.CalcValidPosition( go.transform.position, out pos ) )
				go.transform.position = pos;

			// The height offset is applied after ground placement, so it is measured from the
			// ground point when one is found.
			go.transform.position += info.heightOffset * Vector3.up;

			switch ( info.facingMode )
			{
				case BatchProjectileInfo.FacingMode.SameAsOwner:
					// do nothing
					break;
				case BatchProjectileInfo.FacingMode.Emanative:
					go.transform.forward = baseDir;
					break;
				case BatchProjectileInfo.FacingMode.Random:
					go.transform.forward = MathHelper.RandomForward();
					break;
			}

			// baseDir is advanced after placing the current projectile, so the first one always
			// uses the starting direction.
			switch ( info.directionMode )
			{
				case BatchProjectileInfo.DirectionMode.EqualAngle:
					baseDir = baseDir.RotateByUp( deltaAngle );
					break;
				case BatchProjectileInfo.DirectionMode.Random:
					baseDir = MathHelper.RandomForward();
					break;
				case BatchProjectileInfo.DirectionMode.SymmetricalAngle:
					// With deltaAngle 30, the rotations are +30, -60, +90, -120, giving headings
					// of 0, 30, -30, 60 and -60 around the base, on sides set by RotateByUp.
					int n = i + 1;
					float half = n % 2 == 0 ? -1f : 1f;	// 基数偶数区别对待
					baseDir = baseDir.RotateByUp( deltaAngle * n * half );
					break;
			}
		}
	}

	private GameObject GenerateProjectile( GameObject prefab, AIBehavior.AIBehaviors fsm )
	{
		if ( prefab == null )
			return null;

		// The new projectile starts at this projectile's position and rotation; the caller then
		// applies distance, height and facing.
		var go = (GameObject) Instantiate( prefab, fsm.transform.position, fsm.transform.rotation );
		SceneManager.AddToScene( go, true );

		var c = go.GetComponent<ProjectileController>();
		if ( c != null )
		{
			// The child inherits owner, target, target start position, state name and weapon slot,
			// and records the prefab as its initObject; objects without a ProjectileController are
			// returned unconfigured.
			c.Setup(	projController.owner, projController.target, projController.targetInitPos,
						projController.characterStateName, projController.characterWeaponSlot, prefab );
		}

		return go;
	}
}
