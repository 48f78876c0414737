/*
 * Describes one hit window of an attack state, plus helpers that map integer codes to attack and
 * skill enums and to one-bit flags. AttackInfo holds serialized tuning values: box shape, frame
 * range, damage modifiers and loop settings. A private guard makes Start call BeginAttack, and
 * Stop call EndAttack, only once per activation. Reset clears the loop counter and the guard
 * before the window is reused. hitOnInfo is built lazily from hitOnEffectProvider on first read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AttackTypeConverter
{
	public static AttackFlag ToFlag(AttackType type)
	{
		// Each enum value gets its own bit, for example a value of 2 gives 1 << 2 = 4.
		var num = 1 << (int)type;
		return (AttackFlag)num;
	}

	public static AttackType From(int type)
	{
		switch (type)
		{
		case 1:
			return AttackType.SkillAttack;
		case 2:
			return AttackType.DragonAttack;
		default:
			// even though other numbers will be treated PhysicalAttack,
			// still almost only 0,1,2 will be valid.
			return AttackType.PhysicalAttack;
		}
	}
}

public class SkillTypeConverter
{
	public static SkillFlag ToFlag(AttackSkillType type)
	{
		var num = 1 << (int)type;
		return (SkillFlag)num;
	}

	/// <summary>
	/// Codes 1 and 2 map to the ranged and buff skills; 0, negatives and every other code fall back
	/// to MeleeSkill.
	/// </summary>
	public static AttackSkillType From(int type)
	{
		switch (type)
		{
		case 1:
			return AttackSkillType.RangedSkill;
		case 2:
			return AttackSkillType.BuffSkill;
		default:
			return AttackSkillType.MeleeSkill;
		}
	}
}

[Serializable]
public class AttackInfo
{
	public enum CameraShakeMode
	{
		None = 0,
		ShakeOnStart,
		ShakeOnSuccess,
	}

	public enum FlinchDirMode
	{
		AttackerAsCenter = 0,
		AttackBoxAsCenter,
		SameDirAsAttackBox,
	}

	// Attack properties
	public AttackBoxType attackBoxType;
	public AttackBoxLayer attackBoxLayer;
	public AttackType attackType;
	public AttackSkillType attackSkillType;
	public float limitAngle;
	public int effectID;

	// Optional
	// Physical attack
	public Vector3 limitAngleOffset = Vector3.zero;
	// Special attack
	public float attackEfficiency = 1;
	// Skill attack
	public float hitBlood;
	public float hitBloodHPRatio;
	public float critRatio;
	public float critDamBonus;
	public float spRecoveryOnTargetDead;
	// TP damage
	public float tpDamage;

	// Timing info
	public int startFrame;
	public int endFrame;

	// Optional properties
	public AttackInfo.CameraShakeMode cameraShake;
	// box
	public AttackInfo.FlinchDirMode flinchDirMode;
	public Vector3 boxSize = Vector3.zero;
	public float sphereRadius = 1;
	public Vector3 boxOffset = Vector3.zero;
	public Vector3 boxRotation = Vector3.zero;
	public bool isTrigger;
	// Additional rules
	public float damBonusByDistance;
	public float damBonusByAttackBox;
    /// <summary>
    /// Stays -1 until AttackStateEx.LoadSkillEfficiency finds skill data and writes the current
    /// slot.
    /// </summary>
    public int weaponSlot = -1;
	/// <summary>
	/// Not serialized; LoadSkillEfficiency refills it from the skill detail each time the window
	/// starts.
	/// </summary>
	[NonSerialized]
    public List<StatusEffectBonusEffect> buffAgainstBonusEffects = new List<StatusEffectBonusEffect>();
	// loop option
	
	public bool loop;
	/// <summary>
	/// Added once per completed loop to startFrame and endFrame in DoMeleeAttack, so the window
	/// repeats later in the same animation.
	/// </summary>
	public int loopIntervalFrame;
	/// <summary>
	/// Runtime-only loop counter, cleared by Reset.
	/// </summary>
	[NonSerialized]
	public int loopedTimes;
	/// <summary>
	/// Once the current frame reaches this value, further loops stop being counted; 0 or less means
	/// the window may loop without limit.
	/// </summary>
	public int loopEndFrame;

	public Vector3 characterPosOnStart { get; private set; }

	private bool executing;

	public void Reset()
	{
		loopedTimes = 0;
		executing = false;
	}

	public void Start(CharacterAttackController controller)
	{
		// Repeated Start calls while the window is active are ignored, so BeginAttack runs once
		// and characterPosOnStart keeps the first position.
		if (executing)
		{
			return;
		}
		characterPosOnStart = controller.transform.position;
		controller.BeginAttack(this);
		executing = true;
	}

	public void Stop(CharacterAttackController controller)
	{
		if (!executing)
		{
			return;
		}
		controller.EndAttack(this);
		executing = false;
	}

	public Transform targetToAttach;

	private HitOnInfo _hitOnInfo;
	public GameObject hitOnEffectProvider;
	public HitOnInfo hitOnInfo {
		get
		{
			// The result is cached only once a provider exists; without a provider this returns
			// null and tries again on the next read.
			if (_hitOnInfo == null && hitOnEffectProvider)
			{
				_hitOnInfo = new HitOnInfo();
				CharacterUtils.SetupHitOnInfo(_hitOnInfo, hitOnEffectProvider);
			}
			return _hitOnInfo;
		}
	}
}
