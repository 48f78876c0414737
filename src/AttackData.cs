using UnityEngine;
using System.Collections.Generic;

public class AttackContext
{
	public FightableCharacter attacker;
	public string attackStateName;
	public CharacterEnhancement attackingEnhancement;
	public NextSkillEnhancement nextSkillEnhancement;
	public AttackType attackType;
	public AttackSkillType attackSkillType;
	public AttackEffectItem attackEffect;
	
	// 攻击属性
	public float efficiency;
	public float hitBlood;
	public float hitBloodHPRatio;
	public float critRatio;
	public float critDamBonus;
	public float spRecoveryOnTargetDead;
	public float tpDamage;
	
	public float damBonusByDistance;
	public float damBonusByAttackBox;
		
	public Vector3 characterPosOnStart;
	public Vector3 attackBoxCenterPos;
	
	public HitOnInfo hitOnInfo;	// 命中时播放的fx与sound
	public HitOnInfo hitOnInfoOnParried; // 格挡时播放的fx与sound
	
	// 顶击属性 - 如：刀气击倒怪物
	public Vector3 flinchCenter;
	public Vector3 flinchDirection;
	
	public int weaponSlot;

	/// <summary>
	/// Buffs against bonus effects.
	/// </summary>
	public List<StatusEffectBonusEffect> buffAgainstBonusEffects = new List<StatusEffectBonusEffect>();
}

/// <summary>
/// 设定格档交互
/// </summary>
[System.Serializable]
public class ParryData
{
	public enum Target
	{
		Attacker,
		Self,
		Both,
	}
	
	/// <summary>
	/// 默认180度范围内 - 有攻击方面向就就能免受伤害 
	/// </summary>
	public float				parryAngle = 180.0f;		
	
	/// <summary>
	/// 显示FX/音效的角色
	/// </summary>
	public Target				affectedTarget = Target.Attacker;
	
	/// <summary>
	/// 格挡播放的FX on attacker - damage
	/// </summary>
	public BaseFX[]				fxOnAttacker;
	
	/// <summary>
	/// 格挡播放的FX on self - parry
	/// </summary>
	public BaseFX[]				fxOnSelf;
	
	/// <summary>
	/// Audio on attacker
	/// </summary>
	public BaseAudioInfo[]		audioOnAttacker;
	
	/// <summary>
	/// Audio on self
	/// </summary>
	public BaseAudioInfo[]		audioOnSelf;
}
