/*
 * Resolves one incoming hit on the character it is attached to. OnAttacked scales the context's
 * efficiency, checks for a parry, and then calls CalcDamage. CalcDamage builds the damage through
 * chained multiplicative stages, each clamped non-negative by SafeBonus, and ORs outcome flags
 * into a ChangeStatus. Those flags pick the hit FX and audio before TP and HP change, life steal
 * is rolled and both characters are notified. The target then either enters a dead state or
 * receives status effects, an injure state and flinch, and these last three are skipped on a slave
 * syncAgent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Damage : MonoBehaviour
{	
	private AIBehavior.AIBehaviors  fsm;
	public string                   defaultDeadStateName = "Dead";

	/// <summary>
	/// This is the full cone width. Awake halves it before taking the cosine, so 120 gives 60
	/// degrees on each side and a cosine of 0.5.
	/// </summary>
	public float					backAttackAngle = 120.0f;	// 背后攻击角度
	/// <summary>
	/// Both cosines are computed once in Awake. Later edits to backAttackAngle or parry.parryAngle
	/// have no effect on them.
	/// </summary>
	private float					cosBackAttAngle;
    private float					cosParryAngle;
	
	private FightableCharacter      character;
	
	public GameObject				damageEffectProvider;		// 受击时显示的FX属性提供者
	/// <summary>
	/// Starts as an empty array so PlayDamageFXs can read Length even when no provider is set.
	/// </summary>
	private BaseFX[]				damageFXs = new BaseFX[0];	// 受击播放的FX

	#region General Defination
	private const float MIN_DAMAGE = 1.0f;
	/// <summary>
	/// Floor for each life-steal heal, applied in OnAttacked.
	/// </summary>
	private const float MIN_HIT_BLOOD_HP = 1.0f;          
	
	void Awake()
	{
        fsm = GetComponent<AIBehavior.AIBehaviors>();
        character = GetComponent<FightableCharacter>();

		if ( damageEffectProvider != null )
		{
			HitOnFX hitOnFXSetting = damageEffectProvider.GetComponent<HitOnFX>();
			if ( hitOnFXSetting != null )
				damageFXs = hitOnFXSetting.FXs;
		}

		// The default parryAngle of 180 halves to 90 degrees, giving a cosine of 0, so any
		// attacker in the front hemisphere counts. The parry field must be assigned before Awake
		// runs.
		cosBackAttAngle = MathHelper.CosDegree( backAttackAngle * 0.5f );
		cosParryAngle = MathHelper.CosDegree( parry.parryAngle * 0.5f );
        // Each key beats its value: Wind beats Water, Fire beats Wind, and Water beats Fire, while
        // Light and Dark beat each other. IsRestrain uses the indexer, so it expects every
        // non-None attacker class it receives to be a key here.
        restrainMap = new Dictionary<WeaponClassType, WeaponClassType>();
        restrainMap.Add(WeaponClassType.Wind, WeaponClassType.Water);
        restrainMap.Add(WeaponClassType.Fire, WeaponClassType.Wind);
        restrainMap.Add(WeaponClassType.Water, WeaponClassType.Fire);
        restrainMap.Add(WeaponClassType.Light, WeaponClassType.Dark);
        restrainMap.Add(WeaponClassType.Dark, WeaponClassType.Light);
	}
	#endregion

	/// <summary>
	/// 处理受击
	/// </summary>
	/// <param name="context"></param>
	public bool OnAttacked( AttackContext context )
	{
		// Dead or Invincible targets return false and nothing at all is applied.
		if( character.isDead )
			return false;
		
		if(character.ContainsInvincibleStatus(InvincibleStatusMask.Invincible))
			return false;
		
		FightableCharacter attacker = context.attacker;
		AttackEffectItem attackEffect = context.attackEffect;
		// An efficiency of 0 is treated as unset and becomes 1. A negative value selects the
		// one-shot path below.
		float efficiency = context.efficiency == 0 ? 1 : context.efficiency;
		
		float extraParryDamResist = 0;
		AttackEffectItem additionalDamageEffectExtraItem = null;

		// 伤害减免设为-1时 - 无敌状态的一击必杀
		// 拥有"一击必杀"(one shoot)属性时 - 无视任何效果(格挡，无敌，减伤等) 
		if (efficiency < 0)
		{
			// Only the attack effect's status effects are applied here. Damage, FX, TP,
			// notifications and flinch are all skipped.
			ApplyStatusEffect(attacker, attackEffect);
			return true;
		}
		
		// Buff against bonus in effect.
		for (int i = 0; i < context.buffAgainstBonusEffects.Count; ++i)
		{
			// Every matching bonus multiplies efficiency, so two bonuses of 0.5 give 1.5 × 1.5 =
			// 2.25. The extra effect item is overwritten each time, so only the last match's
			// effect is kept.
			StatusEffectBonusEffect bonus = context.buffAgainstBonusEffects[i];
			if (character.ContainsStatusEffect( bonus.statusEffectName ))
			{
				efficiency *= (float)(1 + bonus.bonusEfficiency);
				additionalDamageEffectExtraItem = attacker.attackController.GetAttackEffect((int)bonus.bonusEffectID );
				if (bonus.autoRemove)
                    character.RemoveStatusEffect( bonus.statusEffectName, true, false );
			}
		}

        // 受击时距离产生的伤害增益
	    if ( context.damBonusByDistance != 0.0f  )
	    {
	        // For example, 10 units from the attacker's start position with a bonus of 0.02 gives
	        // efficiency × 1.2. If such factors push efficiency to zero or below, CalcDamage skips
	        // the multiplier instead of zeroing the damage.
	        float distance = ( context.characterPosOnStart - transform.position ).magnitude;
            efficiency *= 1 + distance * context.damBonusByDistance;
	    }

        // 受击时距离攻击包位置产生的伤害增益
        if ( context.damBonusByAttackBox != 0.0f )
        {
            // 注意：受击位置指受击者的位置而不是受击点
            float length = ( context.attackBoxCenterPos - transform.position ).magnitude;
            efficiency *= 1 + length * context.damBonusByAttackBox;
        }

        // 判断免疫格挡情况/特殊减免格挡伤害百分比
        bool isParried = character.ContainsInvincibleStatus(InvincibleStatusMask.Parry) && attacker.IsInFrontOf( character, cosParryAngle );
        if ( isParried )
        {
			extraParryDamResist += (float)character.enhancement.parryDamResistEnhancement;
        }
		
        ChangeStatus status = 0;
		
		// Back-attack bonus from the attack effect plus the buff bonus item, if one matched.
		double extraBackDamageBonus = attackEffect.backDamageBonus + (additionalDamageEffectExtraItem != null ? additionalDamageEffectExtraItem.backDamageBonus : 0);
        // Flags set inside CalcDamage choose a single hit FX in the order Crit, BackAttack,
        // BreakAttack, then normal. Block FX plays on top of whichever was chosen.
        float damage = CalcDamage(context, efficiency, (float)extraBackDamageBonus, extraParryDamResist, ref status);

        // 根据伤害类型的包含情况播放相应的NormalFX
        if( ( status & ChangeStatus.Crit ) != 0 )
            PlayHitOnData( context.hitOnInfo.crit );
        else if( ( status & ChangeStatus.BackAttack) != 0 )
            PlayHitOnData( context.hitOnInfo.backAttack );
        else if( ( status & ChangeStatus.BreakAttack) != 0 )
            PlayHitOnData( context.hitOnInfo.breakAttack );
        else
            PlayHitOnData( context.hitOnInfo.normal );

        // 如果同时拥有格挡标记，则播放后续的格挡FX
        if( ( status & ChangeStatus.Block ) != 0)
            PlayHitOnData( context.hitOnInfo.block );

		// 播放受击FX
		PlayDamageFXs();

		// The FX choice above depends only on the flags, so it is made before CorrectDamage can
		// change the amount.
		damage = character.CorrectDamage(damage);
		
		// 处理TP - 不随状态走因为要算上damage
		character.ChangeTP( -context.tpDamage, ChangeStatus.RecTPCommon );
		// TP is reduced before HP so that BreakTP rides in the status given to the HP change and
		// to both notifications. Characters with maxTP of 0 never break.
		if( (float)character.curTP <= 0 && (float)character.maxTP > 0 )
			status |= ChangeStatus.BreakTP;

		// 处理HP - 受击者作为源在发送数据
		float realHP = character.ChangeHPDefensively( -damage, attacker, status, true /* 让受击者来负责播放TipText */, 0/*暂时不需要这个防御加成*/ );

		// 处理吸血 - 非伤害类接口将造成不需要的日志信息
		float realDamage = -realHP;
        if( realDamage > 0f)
		{
			// The life-steal chance sums the attacker's base rate, its enhancement, the attacking
			// enhancement and the context's bonus, and TestRatio rolls it once.
			float hitBloodRatio = (float)attacker.hitBlood + (float)attacker.enhancement.hitBloodExtra + context.attackingEnhancement.hitBloodExtra + context.hitBlood;
			if( MathHelper.TestRatio(hitBloodRatio) )
			{
				// 吸血：攻击者作为源在发送数据
				float hitBloodHPRatio = (float)attacker.hitBloodHPRatio + context.hitBloodHPRatio;
				if( hitBloodHPRatio > 0f)
				{
					// The heal is ratio × realDamage with a floor of MIN_HIT_BLOOD_HP. For
					// example, 0.1 × 4 = 0.4, which is raised to 1.
					float hitBlood = Math.Max(MIN_HIT_BLOOD_HP, hitBloodHPRatio * realDamage);
					attacker.ChangeHP( hitBlood, attacker, ChangeStatus.HitBlood, false, 0, false );
				}
			}
		}
		// Both sides receive the computed damage and the HP actually lost, together with the final
		// status flags.
		attacker.OnAttacking( character, context.attackStateName, context.attackType, context.attackSkillType, damage, realDamage, status );
		character.OnAttacked( attacker, context.attackStateName, context.attackType, context.attackSkillType, damage, realDamage, status );
        
		// 如果格挡成功 - 通知受击者格挡成功 - 驱动其格档效果
		if ( isParried )
		{
			// OnParried runs before the parry FX and pushback are applied.
			character.OnParried();
			
			ApplyParryEffect( context );
		}

		// Death is checked after the HP change. The attack effect's dead state is tried first,
		// then the default one.
		if (character.isDead)
		{
			if (context.spRecoveryOnTargetDead != 0f)
			{
                attacker.ChangeSP(context.spRecoveryOnTargetDead, ChangeStatus.RecSPOnKill);
			}

			if (!TransitToState(attackEffect.deadStateName))
			{
				TransiteToDefaultDeadState();
			}
		}
		else
		{
            // Runs only if the target survived.
            AddAddtionalStatusEffect(attacker, context);

            // 受击附加效果
            ApplyStatusEffect(attacker, attackEffect);

            if (additionalDamageEffectExtraItem != null)
            {
                ApplyStatusEffect(attacker, additionalDamageEffectExtraItem);
            }

            // 播放受击动作 - 被格挡的情况下特殊处理
            if (!isParried)
            {
                // A parried hit plays no injure state.
                ApplyInjureState(context, attackEffect);
            }
		}

        // 攻击效果 - 被格挡的情况下特殊处理
        if (!isParried)
        {
            // Flinch is applied to every unparried hit, including one that killed the target.
            ApplyFlinch(context, attackEffect);
        }
		
		// Returns true for every hit that got past the dead and invincible checks, even if it was
		// parried.
		return true;
	}
	
	/// <summary>
	/// The stages multiply in a fixed order, and any stage whose factor reaches 0 through SafeBonus
	/// zeroes the running value. The final max then still yields 1. Stages that apply only to skill
	/// attacks, dragon attacks or player weapons contribute a factor of 1 otherwise.
	/// </summary>
	private float CalcDamage( AttackContext context, float efficiency, float backDamBonus, float extraDamResistBonus, ref ChangeStatus status )
	{
		FightableCharacter attacker = context.attacker;
		CharacterEnhancement attackingEnhancement = context.attackingEnhancement;
		NextSkillEnhancement nextSkillEnhancement = context.nextSkillEnhancement;
		
		// 补偿(聚集防火挂等所有被广义上的强制的共性属性) > 无视(无视防御系统下的减伤不受临时系统补偿的影响[主要為恶魔星技能13]) > 增幅(挂属性增幅伤害) > 伤害倍数(伤害增幅 - 一般用在连招那种挂多倍伤害效果[策划拍板独立于增幅之外])
		//	> 免伤(免疫一定比例的伤害) > 额外免伤(特殊额外百分比免伤[例如格挡伤害减半免疫伤害百分比100%的效果 - 这样格挡还能掉血好拉风])
		//	> 效果免伤(新手专用单属性免伤[独立效果端口免伤属于被一些人喷的一份])
		//	> 无视免伤(无视免伤 - 来自右键效果)
		//	> 防御免伤 > 幸运
		
		// 攻击力
		float attack = (float)attacker.attack * ( 1 + (float)attacker.enhancement.attackEnhancement + attackingEnhancement.attackEnhancement );
		// Base attack scaled by both enhancement sources. For example, 100 × (1 + 0.2 + 0.1) =
		// 130.
		float damage = attack;

		// 伤害浮动
        GameGlobalSettings.BattleFormulaOptions opts = GameGlobalSettings.Instance.battleFormulaOptions;
        // Random multiplier taken from the global battle formula options.
        damage *= UnityEngine.Random.Range(opts.damageFloatingMin, opts.damageFloatingMax);

		// 伤害倍率
		if (efficiency > 0f)
		{
			damage *= efficiency;
		}
		
		// 格挡
		float blockProb = (float)character.blockRatio + (float)character.enhancement.blockRatioEnhancement - (float)attacker.blockDefense;
		if( MathHelper.TestRatio(blockProb) )
		{
			// 格挡
			status |= ChangeStatus.Block;
			// Block reduction is the target's block damage ratio plus its enhancement, minus the
			// attacker's break rate, with a floor of 0. For example, 0.3 gives × 0.7, and values
			// of 1 or more give 0.
			float block = (float)character.blockDamageRatio + (float)character.enhancement.blockDamEnhancement - (float)attacker.blockBrokenRate;
			block = Math.Max( block, 0.0f );
			
			// 伤害公式 -  格挡伤害减免后的最终伤害
			damage *= SafeBonus( 1 - block ); // 伤害增幅不应该为负数
		}

        float effbonus = 0.0f;

		// 暴击伤害：高等级对低等级造成额外暴击伤害+行会战人战招式buff的暴击增幅
		// 必杀
        effbonus = 0.0f;
        // Skill attacks add the next-skill crit bonus, and the target's crit defense is subtracted
        // before the roll.
        float critRatio = (float)attacker.critRatio + (float)attacker.enhancement.critRatioEnhancement + attackingEnhancement.critRatioEnhancement + context.critRatio;
		if( context.attackType == AttackType.SkillAttack )
			critRatio += nextSkillEnhancement.critRatioBonus;
		
		// 计算必杀减免 保证要伤害不能为负的  防止出现暴击伤害减少的情况
		critRatio -= (float)character.critDefense;
		if( MathHelper.TestRatio(critRatio) )
		{
			// 暴击
			status |= ChangeStatus.Crit;
			effbonus += (float)attacker.critDamageRatio + context.critDamBonus + (float)attacker.enhancement.critDamEnhancement;
			if( context.attackType == AttackType.SkillAttack )
				effbonus += nextSkillEnhancement.critDamageRatioBonus;  // 额外的暴击增幅加成 - 连招最后攻击buff增幅
			
			effbonus -= (float)character.critBrokenRate; // 暴击伤害减免
			
			// Only the crit part is clamped to 0 or more. Break and back bonuses are added after
			// it.
			effbonus = Math.Max( effbonus, 0.0f );
		}
		
		// 猛击伤害
		float heavyDamBonus = (float)attacker.damOnHeavyAtt + (float)attacker.enhancement.heavyDamBonusEnhancement + attackingEnhancement.heavyDamBonusEnhancement;
		// A break attack needs a target that accepts it, a nonzero bonus and a target that is
		// currently blocked.
		if( character.acceptBreakAttack && heavyDamBonus != 0 && character.IsBlocked() )
		{
			status |= ChangeStatus.BreakAttack;
			effbonus += heavyDamBonus;
		}
		
		// 背击伤害
		float backDamBonus2 = (float)attacker.damOnBackAtt + backDamBonus + (float)attacker.enhancement.backDamBonusEnhancement + attackingEnhancement.backDamBonusEnhancement;
		// Setting backAttackAngle to 0 turns back attacks off for this target.
		if( character.acceptBackAttack && backDamBonus2 != 0 && backAttackAngle != 0f && attacker.IsInBackOf( character, cosBackAttAngle ) )
		{
			status |= ChangeStatus.BackAttack;
			effbonus += backDamBonus2;
		}
		
		damage *= SafeBonus(1.0f + effbonus);
		
        // 种族效果增幅伤害倍率 - 目前是属于三个效果并出的总伤害倍率 - 策划说的不按连招那种独立增幅乘区相乘 要不是可以拆出去 独立计算
		effbonus = 0.0f;
		// Both race terms sum into one factor.
		effbonus += attacker.GetDamageOnRace( character.race );
		effbonus += character.GetDamageByRace( attacker.race );
		damage *= SafeBonus(1.0f + effbonus);
		
		// 条件效果增幅伤害
		effbonus = 0.0f;
		// All four checks compare the target's HP ratio. For example, a ratio of 0.2 against a
		// less-than threshold of 0.3 adds that value.
		float targetHPRatio = (float)character.curHP / (float)character.maxHP;
        if (targetHPRatio > (float)attacker.damOnTargetHPGreaterRatio)
        {
            effbonus += (float)attacker.damOnTargetHPGreaterValue;
        }
        if (targetHPRatio < (float)attacker.damOnTargetHPLessRatio)
        {
            effbonus += (float)attacker.damOnTargetHPLessValue;
        }
		if( targetHPRatio > (float)character.damOnSelfHPGreaterRatio)
		{
			effbonus += (float)character.damOnSelfHPGreaterValue;
		}
		if( targetHPRatio < (float)character.damOnSelfHPLessRatio)
		{
			effbonus += (float)character.damOnSelfHPLessValue;
		}
		
		damage *= SafeBonus(1.0f + effbonus);
		
        // 状态增幅伤害倍率(开放给剧情制作者使用增减两端口)
		effbonus = 0.0f;
		// Attacker and target buff terms sum into one factor.
		effbonus += attacker.GetDamOnByTargetBuffs( character );
		effbonus += attacker.GetDamOnBySelfBuffs();
		effbonus += character.GetDamByByTargetBuffs( attacker );
		effbonus += character.GetDamByBySelfBuffs();
		damage *= SafeBonus(1.0f + effbonus);
		
		effbonus = 0.0f;
		
        // 常规伤害成长
		effbonus = (float)attacker.damBonus + (float)attacker.enhancement.damBonusEnhancement + attackingEnhancement.damBonusEnhancement;
		if( context.attackType == AttackType.SkillAttack )
			effbonus += nextSkillEnhancement.damBonus;  // 额外技能伤害加成 - 连招最后攻击buff增幅
		damage *= SafeBonus(1.0f + effbonus);
		
        // 伤害减免 -> 修正伤害加成防止最后buff减免完伤害为负数
		effbonus = -( (float)character.damResistBonus + (float)character.enhancement.damResistEnhancement );
		damage *= SafeBonus(1.0f + effbonus);

        // 特殊格挡伤害减免
        effbonus = -extraDamResistBonus;
        damage *= SafeBonus(1.0f + effbonus);

        // 伤害减免2
        effbonus = -(float)character.enhancement.damResistEnhancement2;
        damage *= SafeBonus(1.0f + effbonus);

        // 韧性 -> 韧性以上的伤害命中不起TP
		effbonus = 0.0f;
		// Applies only when the attacker is affected by toughness. Dragon attacks use
		// furyToughness in place of toughness.
		if ( attacker.toughnessAffected )
		{
			if ( context.attackType == AttackType.DragonAttack )
				effbonus -= (float)character.furyToughness;
			else
				effbonus -= (float)character.toughness;
		}
		damage *= SafeBonus(1.0f + effbonus);

        // 对龙之怒属性的伤害减免
		effbonus = 0.0f;
		if ( context.attackType == AttackType.DragonAttack )
			effbonus += (float)character.enhancement.dragonDamBonusEnhancement;
		damage *= SafeBonus(1.0f + effbonus);

        // 连招 - 宗师效果(自己提供的第一击增幅 - 对方提供的最后一击减免 - 如果双方是monk)
		effbonus = 0.0f;
		if ( context.attackType == AttackType.SkillAttack )
			effbonus += (float)character.enhancement.skillDamBonusEnhancement;
		damage *= SafeBonus(1.0f + effbonus);
		
        // 武器相克
        float classRestrain = 1;
        // Applies only to Player attackers with a weaponSlot of 0 or more. The defense against the
        // attacker's class gives a factor of 1 − defense, held within 0 to 1. The defender's class
        // is read from slot 0.
        if (attacker is Player && context.weaponSlot >= 0)
        {
            WeaponClassType attackerClass = attacker.GetWeaponClassType(context.weaponSlot);
            float defense = character.GetClassDefense(attackerClass);
            classRestrain = 1 - defense;
            if (classRestrain < 0)
                classRestrain = 0;
            if (classRestrain > 1)
                classRestrain = 1;

            WeaponClassType defenderClass = character.GetWeaponClassType(0);
            if (IsRestrain(attackerClass, defenderClass))
            {
                status |= ChangeStatus.Restrain;
                // Restraint multiplies by restrainBonus before the class defense factor is
                // applied.
                damage = damage * (float)attacker.restrainBonus;
            }

            damage = damage * classRestrain;
        }

        // 武器类别伤害
        float weaponTypeBonus = GetWeaponTypeBonus(attacker.weaponType, attacker);
        damage = damage * (1 + weaponTypeBonus);
        // The result never drops below 1.
        return Mathf.Max(damage, 1f);
	}

    /// <summary>
    /// Weapon types not listed return a bonus of 0.
    /// </summary>
    private static float GetWeaponTypeBonus(WeaponType weaponType, FightableCharacter attacker)
    {
        switch (weaponType)
        {
            case WeaponType.Sword1H:
                return (float)attacker.sword1HAdditionBonus;
            case WeaponType.Sword2H:
                return (float)attacker.sword2HAdditionBonus;
            case WeaponType.Hammer:
                return (float)attacker.hammerAdditionBonus;
            case WeaponType.Claw:
                return (float)attacker.clawAdditionBonus;
            case WeaponType.DoubleSword:
                return (float)attacker.doubleSwordAdditionBonus;
            case WeaponType.Spear:
                return (float)attacker.spearAdditionBonus;
            case WeaponType.Magic:
                return (float)attacker.magicAdditionBonus;
            case WeaponType.Glove:
                return (float)attacker.gloveAdditionBonus;
            case WeaponType.Spike:
                return (float)attacker.spikeAdditionBonus;
            case WeaponType.Tachi:
                return (float)attacker.tachiAdditionBonus;
            case WeaponType.MachineGun:
                return (float)attacker.machineGunAdditionBonus;
            case WeaponType.Sickle:
                return (float)attacker.sickleAdditionBonus;
            default:
                return 0;
        }
    }
	
	// 避免增幅倍率为负数
	private static float SafeBonus( float bonus )
	{
		// Clamps a multiplier to 0 or more, so over-large resists zero the damage instead of
		// flipping its sign.
		return Mathf.Max( 0, bonus );
	}

    private Dictionary<WeaponClassType, WeaponClassType> restrainMap;
    private bool IsRestrain(WeaponClassType atkClass, WeaponClassType defClass)
    {
        // Either class being None means no restraint.
        if (atkClass == WeaponClassType.None || defClass == WeaponClassType.None)
            return false;

        if (restrainMap[atkClass] == defClass)
            return true;

        return false;
    }
	
	private void AddAddtionalStatusEffect( FightableCharacter attacker, AttackContext context )
	{
		// Status effects are decided only where this character's syncAgent is not a slave, and the
		// same check guards the other apply methods.
		if (character.syncAgent.isSlave) return;
		
		// 散弹buff - 使用buff攻击时 - 吃掉buff给被击者后续添加特效
		if ( context.attackType == AttackType.PhysicalAttack )
		{
			// 额外挂载的状态
            string str = attacker.GetAdditionalStatusEffectOnAttack();
			if ( !string.IsNullOrEmpty(str) )
				character.AddAttackStatusEffect(str, 1, 0f, attacker);
		}
	}
	
	private void ApplyInjureState( AttackContext context, AttackEffectItem effect )
	{
		if (character.syncAgent.isSlave) return;

		// Characters that cannot be injured by this attack type are skipped. A missing next state
		// is logged unless the character is a building.
		if ( !character.CanBeInjured(context.attackType) )
			return;
		
		if ( !TransitToState(effect.nextStateName) && !character.isBuilding )
		{
			DebugEx.LogErrorFormatted( "Cannot find next state [{0}] of effect [ID:{1}] of attacker [{2}] on character [{3}].", 
				effect.nextStateName, effect.id, context.attacker.name, character.name );
		}
	}
	
	private void ApplyFlinch( AttackContext context, AttackEffectItem effect )
	{
		if (character.syncAgent.isSlave) return;
		if ( !character.CanBeFlinched(context.attackType, false) )
			return;
		
		Vector3 turnAroundDir = Vector3.zero;
		Vector3 flineDir = Vector3.zero;
		
		// 处理转向
		if ( effect.turnAround != 0 && !character.IsBlocked() )
		{
			// A positive turnAround faces the target against flinchDirection and a negative one
			// faces it along it. Blocked targets never turn.
			turnAroundDir = Mathf.Sign(effect.turnAround) * -context.flinchDirection;
			character.moveAgent.LookTo( turnAroundDir );
		}
		
		// 处理击退/前冲效果
		if ( effect.attackFlinch != 0 && (float)character.flinchFactor != 0 )
		{
			// A negative result pulls the target toward the source and is capped at the distance
			// to flinchCenter. For example, −5 at 3 units becomes −3.
			float flinch = (float)effect.attackFlinch * (float)character.flinchFactor;
			if ( flinch < 0 )
				flinch = -Mathf.Min( Mathf.Abs(flinch), Vector3.Distance(context.flinchCenter, transform.position) );
			
			flineDir = context.flinchDirection * flinch;
			character.moveAgent.Move( flineDir, (float)effect.attackFlinchTime );
		}
		
		// 同步顶击效果
		character.SyncFlinchOnHit( turnAroundDir, flineDir, (float)effect.attackFlinchTime );
	}
	
	private void ApplyStatusEffect( FightableCharacter attacker, AttackEffectItem effect )
	{
		if (character.syncAgent.isSlave) return;

		if( !string.IsNullOrEmpty(effect.statusEffectName) )
		{
			// With the directional flag set, a hit from behind uses the back probability. The two
			// effect slots are rolled independently.
			double prob = effect.applyStatusEffectByDir && attacker.IsInBackOf(character, cosBackAttAngle) ? 
				effect.statusEffectProbabilityAtBack : 
				effect.statusEffectProbability;
			
			if( MathHelper.TestRatio( (float)prob ) )
			{
				character.AddAttackStatusEffect( effect.statusEffectName, effect.statusEffectLevel, 
						(float)effect.statusEffectTime, attacker );
			}
		}
		
		if( !string.IsNullOrEmpty(effect.statusEffectName2) )
		{
			double prob = effect.applyStatusEffectByDir2 && attacker.IsInBackOf(character, cosBackAttAngle) ? 
				effect.statusEffectProbabilityAtBack2 : 
				effect.statusEffectProbability2;
			
			if( MathHelper.TestRatio( (float)prob ) )
			{
				character.AddAttackStatusEffect( effect.statusEffectName2, effect.statusEffectLevel2, 
						(float)effect.statusEffectTime2, attacker );
			}
		}
	}
	
	private void ApplyParryEffect( AttackContext context )
	{
		FightableCharacter attacker = context.attacker;
		AttackEffectItem effect = context.attackEffect;
		
		// Flinch uses the target's flinchFactor for both characters.
		float flinch = (float)effect.attackFlinch * (float)character.flinchFactor;
		float time = (float)effect.attackFlinchTime;
		
		// 对攻击者的效果
		if ( parry.affectedTarget == ParryData.Target.Attacker || parry.affectedTarget == ParryData.Target.Both )
		{
            // 将攻击技能的“格挡”刨去后，只剩下“武器系攻击”和“魔法攻击”，这三个类型共同组成了attackType字段的其中一个范围
			if( context.attackSkillType == AttackSkillType.MeleeSkill )		// 正常攻击
			{
				StateComponent.PlayFX( attacker.gameObject, parry.fxOnAttacker );
				StateComponent.PlayAudio( attacker.gameObject, parry.audioOnAttacker );
			
				// Only melee-skill attacks rebound the attacker, which is pushed back along its
				// own −forward by |flinch| whatever the sign.
				if( flinch != 0 && !attacker.syncAgent.isSlave && attacker.CanBeFlinched(context.attackType, true) )
				{
					// 硬直反弹
					Vector3 flinchDir = -attacker.transform.forward * Math.Abs(flinch);
		            attacker.moveAgent.Move( flinchDir, time );
					
					// 攻击者
					attacker.SyncFlinchOnHit( Vector3.zero, flinchDir, time);
				}
			}
		}
		
		// 对受击者效果
		if ( parry.affectedTarget == ParryData.Target.Self || parry.affectedTarget == ParryData.Target.Both )
		{
			// PARRY FX
			StateComponent.PlayFX( character.gameObject, parry.fxOnSelf );
			StateComponent.PlayAudio( character.gameObject, parry.audioOnSelf );
			
			if( flinch != 0 && !character.syncAgent.isSlave && character.CanBeFlinched(context.attackType, true) )
			{
				// 硬直反弹
				Vector3 flinchDir = context.flinchDirection * flinch;
				character.moveAgent.Move( flinchDir, time );
				
				// 受击者
				character.SyncFlinchOnHit( Vector3.zero, flinchDir, time );
			}
		}
	}
	
	// 格挡设置
	public ParryData parry;
	
	public AIBehavior.BaseState GetDefualtDeadState()
	{
		return fsm.GetStateByName( defaultDeadStateName );
	}
	
	public void TransiteToDefaultDeadState()
	{
		// A missing default dead state is logged unless the character is a building.
		if ( !TransitToState(defaultDeadStateName) && !character.isBuilding )
		{
			DebugEx.LogErrorFormatted( "Cannot find default dead state [{0}] on character [{1}].", 
				defaultDeadStateName, character.name );
		}
	}
	
	private bool TransitToState( string stateName )
	{
		// Returns false on an empty name or an unknown state, so callers can fall back.
		if ( string.IsNullOrEmpty(stateName) )
			return false;
		
		AIBehavior.BaseState state = fsm.GetStateByName( stateName );
		if ( state == null )
			return false;
		
		fsm.ChangeActiveState( state, null );
		
		return true;
	}
    private void PlayHitOnData(HitOnData data)
    {
        // Expects FXs to be non-null, because its Length is read.
        if (data.FXs.Length > 0)
            StateComponent.PlayFX(gameObject, data.FXs);
        if (data.audio != null && data.audio.IsValid())
            data.audio.Play(gameObject);
    }

    private void PlayDamageFXs()
	{
		if( damageFXs.Length > 0 )
			StateComponent.PlayFX( gameObject, damageFXs );
	}
}
