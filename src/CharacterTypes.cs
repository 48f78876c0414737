using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using AIBehavior;
using UnityEngine.UI;
using CodeStage.AntiCheat.Common;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.Storage;
using Spine;
using Skill;
using RalmevoFramework.MessageCenter.Message;
using Newbie;
using PathologicalGames;
using UnityEngine.Serialization;

/// <summary>
/// Plain record of one hit, heal or buff event; it has no methods, so whoever builds it fills every
/// field, and damage and actualDamage are kept apart so the value before and after adjustment can
/// both be carried.
/// </summary>
public class FightContext
{
    public FightableCharacter character;            // 产生影响/承受影响者
    public ChangeStatus changeStatus;               // 该影响是失血、加血、buff
    public WeaponType weaponType;                   // 产生影响者当前的武器
    public AttackType attackType;                   // 产生影响者当前的攻击方式（物理/魔法）
    public AttackSkillType attackSkillType;         // 产生影响者当前攻击方式是近战还是远程
    public string selfState;                        // generator current state of affected character object
    public string opponentState;                    // character current state of produce affect character object
    public float damage;                            // 影响值
    public float actualDamage;                      // 实际影响值
    public float attackerAttack;                    // 产生影响者攻击值
}

/// <summary>
/// Reusable bundle of the numbers one attack needs for damage calculation; Reset returns an
/// instance to a neutral physical melee attack with all values zero, so a single instance can be
/// refilled for each attack.
/// </summary>
public class SkillDetail
{
    #region 伤害计算属性值
    public AttackType attackType;                    //攻击类型（魔法或物理）(武器普通攻击，技能，魔法球都应设置属性值)
    public AttackSkillType attackSkillType;          //技能攻击类型，近战或远程
    public float tpDamage;                           // 武器TP伤害，武器普通攻击，技能和魔法球均应设置
    public float efficiency;                         // 技能效率(0.0-1.0)，魔法球技能默认为1
    public int effectID;                             // 技能特效(近战技能使用)，魔法球一直为0
    public float projectileTPDamage;                 // 子弹技能TP伤害，魔法球请设置此项
    public float projectileEfficiency;               // 子弹技能效率，默认1 魔法球设置为1
    public int projectileEffectID;                   // 魔法球无视
    public float critRatio;                          // 暴击率(0.0-1.0)，设置近战技能时，请确保攻击类型为近战
    public float critDamBonus;                       // 暴击伤害提升(0.0-1.0)，设置近战技能时，请确保攻击类型为近战
    public float spRecoveryOnTargetDead;             // 击杀回复SP值(0-100)
    public float hitBlood;                           // 技能效果的根据技能来（普通攻击此项不会用到）
    public float hitBloodHPRatio;                    // 技能效果的根据技能来（普通攻击此项不会用到）
    #endregion

    #region 非伤害计算属性值,武器伤害计算之外的各种影响值，例如，buff的附加效果，状态效果
    /// <summary>
    /// Created once with the object and only emptied by Reset, never replaced, so any code holding
    /// this list keeps the same instance and sees it cleared.
    /// </summary>
    public List<StatusEffectBonusEffect> buffAgainstBonusEffects = new List<StatusEffectBonusEffect>();     // (计算完伤害之后后)后续应该添加的状态
    #endregion

    /// <summary>
    /// Reset puts both efficiency and projectileEfficiency at 0f, so a caller that wants the
    /// efficiency of 1 described on those fields must assign it after the reset.
    /// </summary>
    public void Reset()
    {
        attackType = AttackType.PhysicalAttack;
        attackSkillType = AttackSkillType.MeleeSkill;
        tpDamage = 0f;
        efficiency = 0f;
        effectID = 0;
        projectileTPDamage = 0f;
        projectileEfficiency = 0f;
        projectileEffectID = 0;
        critRatio = 0f;
        critDamBonus = 0f;
        spRecoveryOnTargetDead = 0f;
        hitBlood = 0;
        hitBloodHPRatio = 0;
        buffAgainstBonusEffects.Clear();
    }
}

/// <summary>
/// Set of 21 plain float modifiers that combine by addition: Reset zeroes them, Merge adds another
/// set field by field, and From overwrites them from one StatusEffectData.
/// </summary>
[Serializable]
public class CharacterEnhancement
{
    public float hitBloodExtra;         // 额外失血
    public float attackEnhancement;     // 攻击力(乘以)      //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float defenceEnhancement;    // 防御力(乘以)      //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float attackSpeedEnhancement;// 攻击速度(乘以)     //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float critRatioEnhancement;  // 暴击率(乘以)      //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float blockRatioEnhancement; // 格挡率(乘以)      //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float damResistEnhancement;  // 受伤害(乘以)      //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float damResistEnhancement2; // 受伤害(乘以)      //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float damBonusEnhancement;   // 输出伤害(乘以)    //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float backDamBonusEnhancement;// 背击输出伤害(乘以)//!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float heavyDamBonusEnhancement;// 巨击输出伤害(乘以)//!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float moveSpeedEnhancement;  // 移动速度(乘以)      //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float spRecoveryEnhancement; // SP恢复(乘以)       //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float tpRecoveryEnhancement; // TP恢复(乘以)     
    public float parryDamResistEnhancement;//被弹开的伤害   
    public float hpRecoveryBonusEnhancement;    // hp恢复效果 //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float buffDamBonusEnhancement;       // buff伤害加成 //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float skillDamBonusEnhancement;      // 技能伤害加成 //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float dragonDamBonusEnhancement;     // 巨龙技能伤害加成 //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float critDamEnhancement;            // 暴击伤害提升系数(0.0-1.0) //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加
    public float blockDamEnhancement;           // 格挡伤害减少系数(0.0-1.0) //!*注意,应用该属性加成时,请基于现有属性计算出增加量,再添加

    /// <summary>
    /// An all-zero instance is the neutral value for Merge, since merging it into another set
    /// changes nothing.
    /// </summary>
    public void Reset()
    {
        hitBloodExtra = 0f;
        attackEnhancement = 0f;
        defenceEnhancement = 0f;
        attackSpeedEnhancement = 0f;
        critRatioEnhancement = 0f;
        blockRatioEnhancement = 0f;
        damResistEnhancement = 0f;
        damResistEnhancement2 = 0f;
        damBonusEnhancement = 0f;
        backDamBonusEnhancement = 0f;
        heavyDamBonusEnhancement = 0f;
        moveSpeedEnhancement = 0f;
        spRecoveryEnhancement = 0f;
        tpRecoveryEnhancement = 0f;
        parryDamResistEnhancement = 0f;
        hpRecoveryBonusEnhancement = 0f;
        buffDamBonusEnhancement = 0f;
        skillDamBonusEnhancement = 0f;
        dragonDamBonusEnhancement = 0f;
        critDamEnhancement = 0f;
        blockDamEnhancement = 0f;
    }

    /// <summary>
    /// Stacking is additive, not multiplicative: attackEnhancement 0.1 merged with 0.2 gives 0.3,
    /// not 1.1 × 1.2. other must not be null, and it is only read.
    /// </summary>
    public void Merge(CharacterEnhancement other)
    {
        hitBloodExtra += other.hitBloodExtra;
        attackEnhancement += other.attackEnhancement;
        defenceEnhancement += other.defenceEnhancement;
        attackSpeedEnhancement += other.attackSpeedEnhancement;
        critRatioEnhancement += other.critRatioEnhancement;
        blockRatioEnhancement += other.blockRatioEnhancement;
        damResistEnhancement += other.damResistEnhancement;
        damResistEnhancement2 += other.damResistEnhancement2;
        damBonusEnhancement += other.damBonusEnhancement;
        backDamBonusEnhancement += other.backDamBonusEnhancement;
        heavyDamBonusEnhancement += other.heavyDamBonusEnhancement;
        moveSpeedEnhancement += other.moveSpeedEnhancement;
        spRecoveryEnhancement += other.spRecoveryEnhancement;
        tpRecoveryEnhancement += other.tpRecoveryEnhancement;
        parryDamResistEnhancement += other.parryDamResistEnhancement;
        hpRecoveryBonusEnhancement += other.hpRecoveryBonusEnhancement;
        buffDamBonusEnhancement += other.buffDamBonusEnhancement;
        skillDamBonusEnhancement += other.skillDamBonusEnhancement;
        dragonDamBonusEnhancement += other.dragonDamBonusEnhancement;
        critDamEnhancement += other.critDamEnhancement;
        blockDamEnhancement += other.blockDamEnhancement;
    }

    /// <summary>
    /// 从StatusEffectData导入属性数据（常规属性，攻击速度，移动速度等）
    /// </summary>
    /// <param name="data"></param>
    public void From(StatusEffectData data, FightableCharacter character)
    {
        // 带法术行为的普通永久Buff属性
        hitBloodExtra = (float)(data.hitBloodExtra);
        // From overwrites each field instead of adding to it, so combining several status effects
        // takes one instance per effect followed by Merge into a running total.
        defenceEnhancement = (float)(data.defenceEnhancement);
        critRatioEnhancement = (float)(data.critRatioEnhancement);
        blockRatioEnhancement = (float)(data.blockRatioEnhancement);
        damResistEnhancement = (float)(data.damResistEnhancement);
        damResistEnhancement2 = (float)(data.damResistEnhancement2);
        damBonusEnhancement = (float)(data.damBonusEnhancement);
        backDamBonusEnhancement = (float)(data.backDamBonusEnhancement);
        heavyDamBonusEnhancement = (float)(data.heavyDamBonusEnhancement);
        spRecoveryEnhancement = (float)(data.spRecoveryEnhancement);
        tpRecoveryEnhancement = (float)(data.tpRecoveryEnhancement);
        parryDamResistEnhancement = (float)(data.parryDamResistEnhancement);
        hpRecoveryBonusEnhancement = (float)(data.hpRecoveryBonusEnhancement);
        buffDamBonusEnhancement = (float)(data.buffDamBonusEnhancement);
        skillDamBonusEnhancement = (float)(data.skillDamBonusEnhancement);
        dragonDamBonusEnhancement = (float)(data.dragonDamBonusEnhancement);
        critDamEnhancement = (float)(data.critDamEnhancement);
        blockDamEnhancement = (float)(data.blockDamEnhancement);

        // Only attack, attack speed and move speed have separate hero values; every other field is
        // read the same way for all races. character must not be null.
        if (character.race == Race.Hero)
        {
            attackEnhancement = (float) (data.attackEnhancementHero);
            attackSpeedEnhancement = (float)(data.attackSpeedEnhancementHero);
            moveSpeedEnhancement = (float) (data.moveSpeedEnhancementHero);
        }
        else
        {
            attackEnhancement = (float)(data.attackEnhancement);
            attackSpeedEnhancement = (float)(data.attackSpeedEnhancement);
            moveSpeedEnhancement = (float)(data.moveSpeedEnhancement);
        }
    }
}

/// <summary>
/// Holds the same 21 modifiers as CharacterEnhancement, as EncryptedFloat properties: Merge adds a
/// plain CharacterEnhancement into them, CorrectoreEnhancement caps one value, and
/// ToArray/FromArray convert to and from a fixed-order float array.
/// </summary>
public class EncryptedCharacterEnhancement
{
    /// <summary>
    /// Must equal the number of properties and the array indexes 0 to 20 used by ToArray and
    /// FromArray; adding a property means updating this count, both array methods, Reset and Merge
    /// together.
    /// </summary>
    private const int ATT_COUNT = 21;       //属性个数

    /// <summary>
    /// Setters are private, so these values change only through Reset, Merge, FromArray and
    /// CorrectoreEnhancement.
    /// </summary>
    public EncryptedFloat hitBloodExtra { get; private set; }          // 额外失血
    public EncryptedFloat attackEnhancement { get; private set; }      // 攻击力(乘以)
    public EncryptedFloat defenceEnhancement { get; private set; }     // 防御力(乘以)
    public EncryptedFloat attackSpeedEnhancement { get; private set; } // 攻击速度(乘以)
    public EncryptedFloat critRatioEnhancement { get; private set;}   // 暴击率(乘以)
    public EncryptedFloat blockRatioEnhancement { get; private set;}  // 格挡率(乘以)
    public EncryptedFloat damResistEnhancement { get; private set;}   // 受伤害(乘以)
    public EncryptedFloat damResistEnhancement2 { get; private set; }   // 受伤害(乘以)
    public EncryptedFloat damBonusEnhancement { get; private set; }   // 输出伤害(乘以)
    public EncryptedFloat backDamBonusEnhancement { get; private set; }// 背击输出伤害(乘以)
    public EncryptedFloat heavyDamBonusEnhancement { get; private set; }// 巨击输出伤害(乘以)
    public EncryptedFloat moveSpeedEnhancement { get; private set;}     // 移动速度(乘以)
    public EncryptedFloat spRecoveryEnhancement { get; private set; }   // SP恢复(乘以)
    public EncryptedFloat tpRecoveryEnhancement { get; private set; }   // TP恢复(乘以)     
    public EncryptedFloat parryDamResistEnhancement { get; private set; }//被弹开的伤害   
    public EncryptedFloat hpRecoveryBonusEnhancement { get; private set; }    // hp恢复效果
    public EncryptedFloat buffDamBonusEnhancement { get; private set; }      // buff伤害加成
    public EncryptedFloat skillDamBonusEnhancement { get; private set; }      // 技能伤害加成 
    public EncryptedFloat dragonDamBonusEnhancement { get; private set; }     // 巨龙技能伤害加成 
    public EncryptedFloat critDamEnhancement { get; private set; }            // 暴击伤害提升
    public EncryptedFloat blockDamEnhancement { get; private set; }           // 格挡伤害减少

    /// <summary>
    /// Assigning 0f to an EncryptedFloat property compiles only because that type converts
    /// implicitly from float.
    /// </summary>
    public void Reset()
    {
        hitBloodExtra = 0f;
        attackEnhancement = 0f;
        defenceEnhancement = 0f;
        attackSpeedEnhancement = 0f;
        critRatioEnhancement = 0f;
        blockRatioEnhancement = 0f;
        damResistEnhancement = 0f;
        damResistEnhancement2 = 0f;
        damBonusEnhancement = 0f;
        backDamBonusEnhancement = 0f;
        heavyDamBonusEnhancement = 0f;
        moveSpeedEnhancement = 0f;
        spRecoveryEnhancement = 0f;
        tpRecoveryEnhancement = 0f;
        parryDamResistEnhancement = 0f;
        hpRecoveryBonusEnhancement = 0f;
        buffDamBonusEnhancement = 0f;
        skillDamBonusEnhancement = 0f;
        dragonDamBonusEnhancement = 0f;
        critDamEnhancement = 0f;
        blockDamEnhancement = 0f;
    }

    /// <summary>
    /// Adds into the current totals without applying the buffDamBonusEnhancement cap; the cap takes
    /// effect only once CorrectoreEnhancement is called after merging.
    /// </summary>
    public void Merge(CharacterEnhancement other)
    {
        hitBloodExtra += other.hitBloodExtra;
        attackEnhancement += other.attackEnhancement;
        defenceEnhancement += other.defenceEnhancement;
        attackSpeedEnhancement += other.attackSpeedEnhancement;
        critRatioEnhancement += other.critRatioEnhancement;
        blockRatioEnhancement += other.blockRatioEnhancement;
        damResistEnhancement += other.damResistEnhancement;
        damResistEnhancement2 += other.damResistEnhancement2;
        damBonusEnhancement  += other.damBonusEnhancement;
        backDamBonusEnhancement += other.backDamBonusEnhancement;
        heavyDamBonusEnhancement += other.heavyDamBonusEnhancement;
        moveSpeedEnhancement += other.moveSpeedEnhancement;
        spRecoveryEnhancement += other.spRecoveryEnhancement;
        tpRecoveryEnhancement += other.tpRecoveryEnhancement;
        parryDamResistEnhancement += other.parryDamResistEnhancement;
        hpRecoveryBonusEnhancement += other.hpRecoveryBonusEnhancement;
        buffDamBonusEnhancement += other.buffDamBonusEnhancement;
        skillDamBonusEnhancement += other.skillDamBonusEnhancement;
        dragonDamBonusEnhancement += other.dragonDamBonusEnhancement;
        critDamEnhancement += other.critDamEnhancement;
        blockDamEnhancement += other.blockDamEnhancement;
    }

    // 修正属性
    public void CorrectoreEnhancement()
    {
        // Only buff damage bonus is clamped, and only from above: 1.2 becomes 0.8, while 0.5 or a
        // negative total stays as it is.
        if (buffDamBonusEnhancement > 0.8f)
        {
            buffDamBonusEnhancement = 0.8f;
        }
    }

    // 转换为浮点数组
    public float[] ToArray()
    {
        // The index order here is the contract with FromArray, so ToArray followed by FromArray
        // restores every value; reordering one method without the other swaps attributes.
        float[] rs = new float[ATT_COUNT];
        rs[0] = hitBloodExtra;
	    rs[1] = attackEnhancement;
	    rs[2] = defenceEnhancement;
	    rs[3] = attackSpeedEnhancement;
	    rs[4] = critRatioEnhancement;
	    rs[5] = blockRatioEnhancement;
	    rs[6] = damResistEnhancement;
	    rs[7] = damResistEnhancement2;
	    rs[8] = damBonusEnhancement;
	    rs[9] = backDamBonusEnhancement;
	    rs[10] = heavyDamBonusEnhancement;
	    rs[11] = moveSpeedEnhancement;
	    rs[12] = spRecoveryEnhancement;
	    rs[13] = tpRecoveryEnhancement;
	    rs[14] = parryDamResistEnhancement;
	    rs[15] = hpRecoveryBonusEnhancement;
	    rs[16] = buffDamBonusEnhancement;
	    rs[17] = skillDamBonusEnhancement;
	    rs[18] = dragonDamBonusEnhancement;
	    rs[19] = critDamEnhancement;
        rs[20] = blockDamEnhancement;
        return rs;
    }

    // 从浮点数组填充
    public void FromArray(float[] arr)
    {
        // An array of any other length is ignored, and every current value is kept, with no
        // partial fill; a null array throws when Length is read.
        if (arr.Length != ATT_COUNT)
        {
            return;
        }

        hitBloodExtra = arr[0];
        attackEnhancement = arr[1];
        defenceEnhancement = arr[2];
        attackSpeedEnhancement = arr[3];
        critRatioEnhancement = arr[4];
        blockRatioEnhancement = arr[5];
        damResistEnhancement = arr[6];
        damResistEnhancement2 = arr[7];
        damBonusEnhancement = arr[8];
        backDamBonusEnhancement = arr[9];
        heavyDamBonusEnhancement = arr[10];
        moveSpeedEnhancement = arr[11];
        spRecoveryEnhancement = arr[12];
        tpRecoveryEnhancement = arr[13];
        parryDamResistEnhancement = arr[14];
        hpRecoveryBonusEnhancement = arr[15];
        buffDamBonusEnhancement = arr[16];
        skillDamBonusEnhancement = arr[17];
        dragonDamBonusEnhancement = arr[18];
        critDamEnhancement = arr[19];
        blockDamEnhancement = arr[20];
    }
}

[Serializable]
public class Dialogue3DOptions
{
    // trigger one time or not
    public bool triggerOnce = false;

    // probability to be triggered
    public float probability = 1f;
}


/// <summary>
/// Six bonuses to apply to the next skill: Reset zeroes them, CopyFrom copies values from another
/// instance, and From reads them from a Lua table.
/// </summary>
public class NextSkillEnhancement
{
    public float damBonus;                  // 输出伤害(乘以)
    public float critRatioBonus;            // 暴击率(乘以)
    public float critDamageRatioBonus;              // 暴击伤害比例的提升值(0.5->0.7)
    public float spCostBonus;               // sp消耗减少(乘以)
    public float buffTimeBonus;             // buff持续时间
    public float hpRecoveryBonus;           // hp恢复效果
    public void Reset()
    {
        damBonus = 0f;
        critRatioBonus = 0;
        critDamageRatioBonus = 0f;
        spCostBonus = 0f;
        buffTimeBonus = 0f;
        hpRecoveryBonus = 0f;
    }

    /// <summary>
    /// Copies values, not the reference, so later changes to other leave this instance unchanged;
    /// other must not be null.
    /// </summary>
    public void CopyFrom(NextSkillEnhancement other)
    {
        damBonus = other.damBonus;
        critRatioBonus = other.critRatioBonus;
        critDamageRatioBonus = other.critDamageRatioBonus;
        spCostBonus = other.spCostBonus;
        buffTimeBonus = other.buffTimeBonus;
        hpRecoveryBonus = other.hpRecoveryBonus;
    }

    /// <summary>
    /// Each Lua key is the same text as its field name, so renaming a field here does not rename
    /// the key, and the Lua side must change to match.
    /// </summary>
    public void From(LuaInterface.LuaTable lt)
    {
        damBonus = lt.GetFloatLoosely("damBonus");
        critRatioBonus = lt.GetFloatLoosely("critRatioBonus");
        critDamageRatioBonus = lt.GetFloatLoosely("critDamageRatioBonus");
        spCostBonus = lt.GetFloatLoosely("spCostBonus");
        buffTimeBonus = lt.GetFloatLoosely("buffTimeBonus");
        hpRecoveryBonus = lt.GetFloatLoosely("hpRecoveryBonus");
    }

}

/// <summary>
/// RequireComponent ensures a Character sits on this object, so superior is found in Start;
/// subordinates are spawned from the Monster pool one by one, placed relative to this object and
/// registered with it.
/// </summary>
[RequireComponent(typeof (Character))]
public class SubordinateLoader : MonoBehaviour
{
    [System.Serializable]
    public class SubordinateContext
    {
        public GameObject prefab;
        public Vector3 bornOffset;
        public Vector3 bornRotation;
    }

    /// <summary>
    /// Processed in array order; a null entry or one whose prefab has no Character is skipped in
    /// SpawnOne but still costs its wait.
    /// </summary>
    public SubordinateContext[] subordiantes;
    /// <summary>
    /// The wait comes before each spawn, including the first: three entries with 1f spawn at about
    /// 1s, 2s and 3s after Start.
    /// </summary>
    public float spawnInterval = 1f;

    private Character superior;
	/// <summary>
	/// Records every transform this loader spawned so OnDespawned can return them to the pool; the
	/// Contains check keeps a transform the pool hands back twice from being listed twice.
	/// </summary>
	private List<Transform> trList = new List<Transform> ();

    private void Start()
    {
        superior = GetComponent<Character>();
        // Started on this MonoBehaviour, so Unity stops the coroutine if the object is deactivated
        // or destroyed, and any remaining entries are not spawned.
        StartCoroutine(SpawnImpl());
    }

    IEnumerator SpawnImpl()
    {
        for (int i = 0; i < subordiantes.Length; ++i)
        {
            SubordinateContext sub = subordiantes[i];
            yield return new WaitForSeconds(spawnInterval);
            SpawnOne(sub);
        }
        yield return null;
    }

    void SpawnOne(SubordinateContext sub)
    {
        // Validation uses the configured prefab, whose name is then the key passed to
        // ResourceManager; the object actually spawned is the prefab the loader returns.
        if (sub == null || sub.prefab == null || sub.prefab.GetComponent<Character>() == null)
        {
            return;
        }

        // Placement happens inside the callback, so the spawn position and rotation come from this
        // object's transform at the moment the callback runs.
        ResourceManager.Instance.LoadCharacter(sub.prefab.name, delegate(GameObject prefab)
            {
                Transform tr = PoolManager.Pools["Monster"].Spawn(prefab);
				if(!trList.Contains(tr)){
					trList.Add(tr);
				}
                GameObject newSubObj = tr.gameObject;
                // The new character shares this object's parent, making it a sibling rather than a
                // child, so it does not follow later movement of the superior.
                newSubObj.transform.parent = transform.parent;
                Character newSub = newSubObj.GetComponent<Character>();

                // TransformVector applies this object's rotation and scale to the offset: at
                // (10,0,0) with scale 1 and a 90° Y rotation, offset (0,0,2) becomes (2,0,0),
                // giving (12,0,0).
                Vector3 targetPos = transform.position + transform.TransformVector(sub.bornOffset);
                newSub.moveAgent.TeleportAnyway(targetPos);
                // Euler angles are added per axis: a superior yaw of 90 plus a bornRotation yaw of
                // 180 gives 270.
                newSub.transform.eulerAngles = transform.eulerAngles + sub.bornRotation;

                superior.AddSubordinate(newSub);
            }
        );
    }

	/// <summary>
	/// Runs when this object goes back to its pool; the pool check covers the Monster pool no
	/// longer being registered, and IsSpawned skips subordinates already returned some other way.
	/// </summary>
	protected void OnDespawned(PathologicalGames.SpawnPool pool){
		
		for (int i = 0; i < trList.Count; i++) {
			if(PoolManager.Pools.ContainsKey("Monster") && PoolManager.Pools["Monster"].IsSpawned(trList[i])){
				PoolManager.Pools["Monster"].Despawn(trList[i]);
			}
		}
		// Cleared after returning the transforms so the next life of this pooled object starts
		// with an empty record.
		trList.Clear();
	}
}

[System.Serializable]
public class AnimOverrideInfo
{
    public string name;
    public AnimationClip clip;
}

/// <summary>
/// Combines one exclusive AI and any number of cooperated AIs into the states and clips of the
/// AIBehaviors and Animation components; changes only mark the manager dirty, and Update rebuilds
/// once GoRefresh has been called and every valid detail is ready, then fires the queued callbacks.
/// </summary>
public class AIBehaviorManager : MonoBehaviour
{
    private Animation anim;
    private AIBehaviors ai;
    private AnimCurveManager curveMgr;
    private FightableCharacter fightableCharacter;

    /// <summary>
    /// Always allocated; isValid tells whether an exclusive AI has actually been set.
    /// </summary>
    private AIDetail exclusiveAiDetail = new AIDetail();
    private List<AIDetail> cooperatedAiDetails = new List<AIDetail>();
    private List<AnimOverrideInfo> animOverrideInfos = new List<AnimOverrideInfo>();

    /// <summary>
    /// isDirty is set by every change, while readyToRefresh is set only by GoRefresh and cleared
    /// again by SetDirty, so a change made after GoRefresh needs a new GoRefresh call.
    /// </summary>
    private bool isDirty;
    private bool readyToRefresh;
    /// <summary>
    /// Multicast delegate collecting the callback of every change since the last rebuild; all of
    /// them run together once.
    /// </summary>
    private System.Action onCompleted;

    /// <summary>
    /// True from the first change until the rebuild finishes, including the time spent waiting for
    /// GoRefresh or for details to load.
    /// </summary>
    public bool isBuilding
    {
        get { return isDirty; }
    }

    private void Awake()
    {
        anim = GetComponent<Animation>();
        ai = GetComponent<AIBehaviors>();
        curveMgr = GetComponent<AnimCurveManager>();
        fightableCharacter = GetComponent<FightableCharacter>();
    }

    private void Update()
    {
        if (isDirty && readyToRefresh && IsAllDetailReady())
        {
            Refresh();
            // Flags are cleared and callbacks fired even when Refresh returns early because the
            // Animation or AIBehaviors component is missing.
            isDirty = false;
            readyToRefresh = false;
            if (onCompleted != null)
            {
                // Taking the delegate and nulling the field before invoking means a callback that
                // makes a new change queues onto a fresh delegate for the next rebuild instead of
                // being dropped.
                System.Action callbacks = onCompleted;
                onCompleted = null;
                callbacks();
            }
            if (fightableCharacter is Player)
            {
                // Only the player triggers an unload of unreferenced assets after a rebuild.
                Resources.UnloadUnusedAssets();
            }
        }
    }

    /// <summary>
    /// A detail that is not valid counts as ready, so a manager with no AI set is ready at once.
    /// </summary>
    private bool IsAllDetailReady()
    {
        if (exclusiveAiDetail.isValid && !exclusiveAiDetail.isReady)
        {
            return false;
        }

        for (int i = 0; i < cooperatedAiDetails.Count; ++i)
        {
            AIDetail detail = cooperatedAiDetails[i];
            if (detail.isValid && !detail.isReady)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// With a null prefab the callback runs immediately and nothing is marked dirty; otherwise the
    /// override list is replaced wholesale, and a null array clears it.
    /// </summary>
    public void SetExclusiveAi(GameObject aiObjPrefab, AnimOverrideInfo[] overrideInfos, System.Action callback)
    {
        if (aiObjPrefab == null)
        {
            DebugEx.LogWarning("Cannot set exclusive ai with a null ai object");
            CommonExtern.SafeCall(callback);
            return;
        }

        // Compared by name, so setting the same AI again keeps the loaded detail, and two prefabs
        // sharing a name count as the same AI.
        if (exclusiveAiDetail.name != aiObjPrefab.name)
        {
            exclusiveAiDetail.Initialize(gameObject, aiObjPrefab, false, 0);
        }

        animOverrideInfos.Clear();
        if (overrideInfos != null)
        {
            animOverrideInfos.AddRange(overrideInfos);
        }

        SetDirty(callback);
    }

    public void AddCooperatedAi(GameObject aiObjPrefab, bool randomState, int priority, System.Action callback)
    {
        if (aiObjPrefab == null)
        {
            DebugEx.LogWarning("Cannot add cooperated ai with a null ai object");
            CommonExtern.SafeCall(callback);
            return;
        }
        // A name already present is not added again, but the manager is still marked dirty, so the
        // callback waits for a rebuild.
        if (!ContainsCooperatedAi(aiObjPrefab.name))
        {
            AIDetail detail = new AIDetail();
            detail.Initialize(gameObject, aiObjPrefab, randomState, priority);
            cooperatedAiDetails.Add(detail);
        }
        SetDirty(callback);
    }

    public void RemoveCooperatedAi(GameObject aiObjPrefab, System.Action callback)
    {
        if (aiObjPrefab == null)
        {
            DebugEx.LogWarning("Cannot remove cooperated ai with a null ai object");
            CommonExtern.SafeCall(callback);
            return;
        }
        // Removing a name that is not present runs the callback at once without marking the
        // manager dirty.
        if (RemoveCooperatedAi(aiObjPrefab.name))
        {
            SetDirty(callback);
        }
        else
        {
            CommonExtern.SafeCall(callback);
        }
    }

    private bool ContainsCooperatedAi(string name)
    {
        for (int i = 0; i < cooperatedAiDetails.Count; ++i)
        {
            AIDetail detail = cooperatedAiDetails[i];
            if (detail.name == name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Releases and removes only the first match; AddCooperatedAi refuses duplicate names, so at
    /// most one can exist.
    /// </summary>
    private bool RemoveCooperatedAi(string name)
    {
        for (int i = 0; i < cooperatedAiDetails.Count; ++i)
        {
            AIDetail detail = cooperatedAiDetails[i];
            if (detail.name == name)
            {
                detail.Release();
                cooperatedAiDetails.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    private void SetDirty(System.Action callback)
    {
        isDirty = true;
        readyToRefresh = false;
        if (callback != null)
        {
            onCompleted += callback;
        }
    }

    /// <summary>
    /// Has no effect while clean, so calling it before a change does not make that later change
    /// rebuild by itself.
    /// </summary>
    public void GoRefresh()
    {
        if (isDirty)
        {
            readyToRefresh = true;
        }
    }

    private void Refresh()
    {
        if (anim == null || ai == null)
        {
            return;
        }

        // AIBehaviors is disabled while its states are swapped and enabled again at the end,
        // including when the character is dead.
        ai.enabled = false;
        // states is a static list shared by every manager; it serves only as scratch within one
        // Refresh, since its contents are copied by ToArray before the next use.
        states.Clear();

        string initStateName = string.Empty;

        if (exclusiveAiDetail.isValid)
        {
            initStateName = exclusiveAiDetail.initialStateName;

            if (curveMgr != null && exclusiveAiDetail.animCurve != null)
            {
                // The exclusive AI resets the curve data while cooperated AIs merge into it; with
                // no exclusive AI the previous curve data is kept and cooperated curves merge on
                // top of it.
                curveMgr.ResetCurveData(exclusiveAiDetail.animCurve);
            }

            IntegrateAI(exclusiveAiDetail, states);
        }
        else
        {
            if (ai.initialState != null)
            {
                initStateName = ai.initialState.name;
            }
            // Without an exclusive AI, the states already on the AI's states object and its own
            // initial state are kept as the base.
            BaseState[] rawStates = ai.statesGameObject.GetComponents<BaseState>();
            foreach (BaseState state in rawStates)
            {
                states.Add(state);
            }
        }

        // Sorting relies on AIDetail's own comparison; because IntegrateAI keeps the first state
        // of each name, the exclusive AI and then earlier-sorted cooperated AIs win name
        // conflicts.
        cooperatedAiDetails.Sort();
        for (int i = 0; i < cooperatedAiDetails.Count; ++i)
        {
            AIDetail detail = cooperatedAiDetails[i];
            if (detail.isValid)
            {
                if (curveMgr != null && detail.animCurve != null)
                {
                    curveMgr.MergeCurveData(detail.animCurve);
                }

                IntegrateAI(detail, states);
            }
        }

        ai.ReplaceAllStates(states.ToArray());

        // A dead character gets the new states but no initial state change and no animation
        // restart.
        if (fightableCharacter == null || !fightableCharacter.isDead)
        {
            BaseState initState = ai.GetStateByName(initStateName);
            // Falls back to the first state when no state has the initial name, for example when
            // initStateName is empty.
            if (initState == null && states.Count > 0)
            {
                initState = ai.GetStateByIndex(0);
            }
            if (fightableCharacter)
            {
                fightableCharacter.ForceChangeState(initState);
            }
            else
            {
                ai.ChangeActiveState(initState);
            }
            // The clip played is the one named by the first animation state of the chosen initial
            // state.
            anim.clip = anim.GetClip(initState.animationStates[0].name);
            anim.Play();
        }

        ai.enabled = true;
    }

    private static List<BaseState> states = new List<BaseState>();

    private int StateCompare(BaseState a, BaseState b)
    {
        return a.name.CompareTo(b.name);
    }

    /// <summary>
    /// Clips are added first; a state whose name is new is appended, while a duplicate is dropped
    /// and this detail's triggers that target that name are pointed at the state already kept, e.g.
    /// a cooperated trigger to Attack ends up on the exclusive AI's Attack state.
    /// </summary>
    private void IntegrateAI(AIDetail detail, List<BaseState> states)
    {
        for (int i = 0; i < detail.animStates.Count; ++i)
        {
            AddAnimClip(detail.animStates[i]);
        }

        for (int i = 0; i < detail.states.Count; ++i)
        {
            BaseState s = detail.states[i];
            BaseState existing = states.FindState(s.name);
            if (existing == null)
            {
                states.Add(s);
            }
            else
            {
                for (int j = 0; j < detail.triggers.Count; ++j)
                {
                    // triggers and triggerTransStates are parallel lists, so index j in one must
                    // describe the same trigger in the other.
                    if (detail.triggerTransStates[j] == existing.name)
                    {
                        detail.triggers[j].transitionState = existing;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The first override whose name matches the animation state replaces its clip, and the clip is
    /// added under the state's name, so states keep finding it by that name.
    /// </summary>
    private void AddAnimClip(AnimationState animState)
    {
        string animStateName = animState.name;
        AnimationClip clip = animState.clip;

        for (int i = 0; i < animOverrideInfos.Count; ++i)
        {
            AnimOverrideInfo overrideInfo = animOverrideInfos[i];
            if (overrideInfo.name == animStateName)
            {
                clip = overrideInfo.clip;
                break;
            }
        }

        anim.AddClip(clip, animStateName);
    }
}
