/*
 * Holds one character's stats and flags as read from a Lua table, together with the pet and
 * guardian-pet data objects it owns. From stores the table as luaData, reads the identity fields
 * playerID and gender once, then passes the table to RefreshData. RefreshData walks every key and
 * copies each recognised one into the matching property. Later partial tables can go straight to
 * RefreshData to update only the keys they carry, leaving the other values as they were. The
 * weapon and pet queries pass the stored luaData to delegates on LuaFunctionHelper and fall back
 * to a neutral result when the data or the delegate is missing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using LuaInterface;
using Debug = DebugEx;

public class PlayerData
{
	static Dictionary<string, int> walkableNodeCount;
	/// <summary>
	/// Creates the pet and guardian-pet holders up front so OnCurrentPetChanged and
	/// ChangeCurrentGuardianPet can fill them in place without null checks; gender stays Man unless
	/// a later table carries a gender key.
	/// </summary>
	public PlayerData()
	{
		playerID = 0;
		gender = PlayerGender.Man;
		currentPetData = new PetData();
		
		currentGuardianPetData = new GuardianPetData();
	}
	
	/// <summary>
	/// The table last passed to From or SetLuaData; RefreshData does not replace it, so the Lua
	/// helper calls below keep reading this table even after a refresh with a different one.
	/// </summary>
	public LuaTable luaData { get; private set; }
	/// <summary>
	/// True once a non-null table has been stored; every Lua-backed query below checks it first and
	/// returns its fallback when it is false.
	/// </summary>
	public bool isValid { get { return luaData != null; } }
	
	/// <summary>
	/// Publicly settable, and From reads the playerID key unconditionally on every call, unlike
	/// gender.
	/// </summary>
	public int playerID { get; set; }
	public PlayerGender gender { get; set; }
	/// <summary>
	/// Only assigned in the constructor; later changes go through its own From or SetInvalid calls
	/// in OnCurrentPetChanged.
	/// </summary>
	public PetData currentPetData { get; private set; }
	public GuardianPetData currentGuardianPetData { get; private set; }
	
	public string name { get; private set; }
	public string titleName { get; private set; }
	/// <summary>
	/// The integer stats are stored as EncryptedInt and filled in RefreshData by explicit casts
	/// from the int that CommonExtern.GetInt returns.
	/// </summary>
	public EncryptedInt level { get; private set; }
	public EncryptedInt xp { get; private set; }
	public EncryptedInt levelUpXP { get; private set; }
	public EncryptedInt currentGuardianPetID { get; private set; }
	
	/// <summary>
	/// Float stats from here on are EncryptedFloat, filled by casting the float from
	/// CommonExtern.GetFloat; a stat whose key never appears in any table keeps its default value.
	/// </summary>
	public EncryptedFloat maxHP { get; private set; }
	public EncryptedFloat maxSP { get; private set; }
	public EncryptedFloat maxTP { get; private set; }
	
	/* 基础属性开始 Basic properties */
	public EncryptedFloat attack { get; private set; }	// 攻击,用于计算伤害
	public EncryptedFloat defence { get; private set; }	// 防御
	public EncryptedFloat spRecovery{ get; private set; }	// 每秒恢复的SP
	public EncryptedFloat tpRecovery{ get; private set; }	// 每秒恢复的TP
	public EncryptedFloat critRatio{ get; private set; }	// 暴击概率
	public EncryptedFloat critDamageRatio{ get; private set; }	// 暴击伤害加成
	public EncryptedFloat blockRatio{ get; private set; }	// 格挡概率
	public EncryptedFloat blockDamageRatio{ get; private set; }	// 格挡被减免的比例
	public EncryptedFloat healballRatio{ get; private set; }	// 敌人逃跑后生成血球的几率
	public EncryptedFloat hitBlood{ get; private set; }	// 吸血属性几率
	public EncryptedFloat hitBloodHPRatio{ get; private set; }	// 吸血时恢复的hp比例
	public EncryptedFloat toughness{ get; private set; }	// 韧性
	public EncryptedFloat furyToughness{ get; private set; }	// 怒气状态韧性
	/// <summary>
	/// Set from the basicMoveSpeed key, or by SetMoveSpeed, which writes the same value into
	/// moveSpeed as well.
	/// </summary>
	public EncryptedFloat basicMoveSpeed { get; private set; }	// 基础移动速度
	public EncryptedFloat moveSpeed { get; private set; }	// 实际的移动速度，当前主角有装备坐骑时会被修改，没装备会恢复到基础值 The actual move speed. It will be changed to hero's mount move speed when hero equips mount, otherwish will be restored to basic move speed.
	
	// 基础防御,格挡伤害减免是depoly of status effect BlockStand, 格挡韧性减免是depoly of status effect BlockBreakStand
	public EncryptedFloat critDefense{ get; protected set; }	// 降低暴击概率
	/// <summary>
	/// These three, like critDefense above, have protected setters rather than private ones, so a
	/// subclass may assign them as well as RefreshData.
	/// </summary>
	public EncryptedFloat critBrokenRate{ get; protected set; }	// 降低暴击伤害
	public EncryptedFloat blockDefense{ get; protected set; }	// 降低格挡概率
	public EncryptedFloat blockBrokenRate{ get; protected set; }	// 降低格挡减伤
	/* 基础属性结束 Basic properties end */
	
	
	/* 技能增益开始 Skill multipliers */
	public EncryptedFloat damBonus { get; private set; }	// 增加伤害
	public EncryptedFloat damResistBonus { get; private set; }	// 减少伤害
	public EncryptedFloat attackSpeedBonus { get; private set; }	// 攻击速度加成
	public EncryptedFloat injuryTimeBonus { get; private set; }	// 受伤硬直加成
	
	public EncryptedFloat furyOnAttack { get; private set; }	// 攻击怒气加成
	public EncryptedFloat furyOnDamage { get; private set; }	// 受伤怒气加成
	public EncryptedFloat furyOnAttackPvp { get; private set; }	// 攻击怒气加成 PvP only
	public EncryptedFloat furyOnDamagePvp { get; private set; }	// 受伤怒气加成 PvP only
	
	/// <summary>
	/// Filled only by RefreshData from keys of the same names.
	/// </summary>
	public EncryptedFloat damOnHero { get; private set; }
	public EncryptedFloat damByHero { get; private set; }
	public EncryptedFloat damOnHeavyAtt { get; private set; }
	public EncryptedFloat damOnBackAtt { get; private set; }
	
	/// <summary>
	/// The on-damage and on-skill recovery groups come as ratio, fixed value and cooldown triples,
	/// each read from its own key with no range check.
	/// </summary>
	public EncryptedFloat hpRecOnDamRatio { get; private set; }	// 即时生命回复百分比，只能触发一次。由受到伤害触发
	public EncryptedFloat hpRecOnDamValue { get; private set; }	// 即时生命回复固定值，只能触发一次。由受到伤害触发
	public EncryptedFloat hpRecOnDamCD { get; private set; }	// 即时生命回复CD。由受到伤害触发
	public EncryptedFloat spRecOnDamRatio { get; private set; }	// 即时能量回复百分比，只能触发一次。由受到伤害触发
	public EncryptedFloat spRecOnDamValue { get; private set; }	// 即时能量回复固定值，只能触发一次。由受到伤害触发
	public EncryptedFloat spRecOnDamCD { get; private set; }	// 即时能量回复CD。由受到伤害触发
	
	public EncryptedFloat hpRecOnBloRatio { get; private set; }	// 即时生命回复百分比，只能触发一次。由释放技能触发
	public EncryptedFloat hpRecOnBloValue { get; private set; }	// 即时生命回复固定值，只能触发一次。由释放技能触发
	public EncryptedFloat hpRecOnBloCD { get; private set; }	// 即时生命回复CD。由释放技能触发
	public EncryptedFloat spRecOnBloRatio { get; private set; }	// 即时能量回复百分比，只能触发一次。由释放技能触发
	public EncryptedFloat spRecOnBloValue { get; private set; }	// 即时能量回复固定值，只能触发一次。由释放技能触发
	public EncryptedFloat spRecOnBloCD { get; private set; }	// 即时能量回复CD。由释放技能触发
	
	public EncryptedFloat damOnSelfHPGreaterRatio { get; private set; }	// 自身HP大于一定比例，伤害加成百分比
	public EncryptedFloat damOnSelfHPGreaterValue { get; private set; }	// 自身HP大于一定比例，伤害加成固定值
	public EncryptedFloat damOnSelfHPLessRatio { get; private set; }	// 自身HP低于一定比例，伤害加成百分比
	public EncryptedFloat damOnSelfHPLessValue { get; private set; }	// 自身HP低于一定比例，伤害加成固定值
	
	public EncryptedFloat damOnTargetHPGreaterRatio { get; private set; }	// 敌人HP大于一定比例，伤害加成百分比
	public EncryptedFloat damOnTargetHPGreaterValue { get; private set; }	// 敌人HP大于一定比例，伤害加成固定值
	public EncryptedFloat damOnTargetHPLessRatio { get; private set; }	// 敌人HP低于一定比例，伤害加成百分比
	public EncryptedFloat damOnTargetHPLessValue { get; private set; }	// 敌人HP低于一定比例，伤害加成固定值
	/* 技能增益结束 Skill multipliers end */
	
	
	/* 天空竞技场增益开始 Tournament multipliers */
	public EncryptedFloat arenaShieldBonus { get; private set; }
	/// <summary>
	/// Tournament bonuses change only when a table passed to RefreshData carries their exact key
	/// names.
	/// </summary>
	public EncryptedFloat arenaHPRecBonus { get; private set; }
	
	/* 天空竞技场增益结束 Tournament multipliers */
	
	/* 系统增益开始 System multipliers */
	public EncryptedFloat restrainBonus { get; private set; }	// 吸蓝增加比例
	
	/* 熟练度开始 Combat multipliers */
	public EncryptedFloat sword1HAdditionBonus { get; private set; }	// 单手剑属性加成比例
	/// <summary>
	/// One bonus per weapon class, each read from a key of the same name in RefreshData.
	/// </summary>
	public EncryptedFloat sword2HAdditionBonus { get; private set; }	// 双手剑属性加成比例
	public EncryptedFloat hammerAdditionBonus { get; private set; }	// 大剑属性加成比例
	public EncryptedFloat clawAdditionBonus { get; private set; }	// 爪属性加成比例
	public EncryptedFloat doubleSwordAdditionBonus { get; private set; }	// 双刀属性加成比例
	public EncryptedFloat spearAdditionBonus { get; private set; }	// 长枪属性加成比例
	public EncryptedFloat magicAdditionBonus { get; private set; }	// 魔杖属性加成比例
	public EncryptedFloat gloveAdditionBonus { get; private set; }	// 拳剑属性加成比例
	public EncryptedFloat spikeAdditionBonus { get; private set; }	// 地灵星剑属性加成比例
	public EncryptedFloat tachiAdditionBonus { get; private set; }	// 大刀属性加成比例
	public EncryptedFloat machineGunAdditionBonus { get; private set; }	// 机枪属性加成比例
	public EncryptedFloat sickleAdditionBonus { get; private set; }	// 镰刀属性加成比例
	/* 熟练度结束 Combat multipliers end */
	
	public EncryptedFloat hpRecoveryBonus { get; private set; }	// 脱离战斗后HP回复加成
	
	/* 系统增益结束 System multipliers end */
	
	
	// Custom data
	public bool isFirstTimeEnterLobby { get; set; }
	/// <summary>
	/// Publicly settable, unlike most flags here, and also refreshed from the isRiding key.
	/// </summary>
	public bool isRiding { get; set; }
	public bool aiEnabled { get; private set; }
	public bool charInfoDisabled { get; private set; }
	public bool disableNameOfCharInfo { get; private set; }
	public bool disableLevelOfCharInfo { get; private set; }
	
	/// <summary>
	/// Filled from Lua booleans; on a fresh instance, a table without these keys leaves them false.
	/// </summary>
	public bool isNPC { get; private set; }
	public bool isMonster { get; private set; }
	public bool resourceCacheable { get; private set; }
	
	/* Tournament data */
	public EncryptedInt strategyLevel { get; private set; }
	public string skyArenaIcon { get; private set; }
	/// <summary>
	/// Full load: stores the table, reads playerID and, when present, gender, then refreshes all
	/// other fields; RefreshData has no case for these two identity keys, so later refreshes cannot
	/// change them.
	/// </summary>
	public void From(LuaTable lt)
	{
		SetLuaData(lt);
		
		// 这2个属性不会发生变化
		playerID = CommonExtern.GetInt(lt, "playerID");
		// A table lacking the gender key leaves gender as it was, which is Man on a new instance.
		if (CommonExtern.ContainsKey(lt, "gender"))
			gender = (PlayerGender)CommonExtern.GetInt(lt, "gender");
		
		RefreshData(lt);	
	}
	
	/// <summary>
	/// Only swaps the stored table; no property is re-read, so call RefreshData as well when the
	/// values should follow the new table.
	/// </summary>
	public void SetLuaData(LuaTable lt)
	{
		luaData = lt;
	}
	
	/// <summary>
	/// Walks every entry of the table and assigns only properties whose key matches a case label
	/// exactly (ordinal and case-sensitive); unknown keys are skipped, and so are non-string keys,
	/// which become null through the as cast and match no label.
	/// </summary>
	public void RefreshData(LuaTable lt)
	{
		foreach (System.Collections.DictionaryEntry de in lt)
		{
			var propertyName = de.Key as string;
			
			switch (propertyName)
			{
			case "titleName":
				// Each case re-reads its value through CommonExtern by key rather than using
				// de.Value, so conversion follows that helper's rules for the target type.
				titleName = CommonExtern.GetString(lt, propertyName);
				break;
			case "name":
				name = CommonExtern.GetString(lt, propertyName);
				break;
			case "level":
				// For example, a table {level = 12, xp = 300} updates only level and xp; maxHP and
				// every other stat keep their earlier values.
				level = (EncryptedInt)CommonExtern.GetInt(lt, propertyName);
				break;
			case "xp":
				xp = (EncryptedInt)CommonExtern.GetInt(lt, propertyName);
				break;
			case "levelUpXP":
				levelUpXP = (EncryptedInt)CommonExtern.GetInt(lt, propertyName);
				break;
			case "currentGuardianPetID":
				currentGuardianPetID = (EncryptedInt)CommonExtern.GetInt(lt, propertyName);
				break;
			case "maxHP":
				maxHP = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "maxSP":
				maxSP = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "maxTP":
				maxTP = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "attack":
				attack = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "defence":
				defence = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "spRecovery":
				spRecovery = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "tpRecovery":
				tpRecovery = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "critRatio":
				critRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "critDamageRatio":
				critDamageRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "blockRatio":
				blockRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "blockDamageRatio":
				blockDamageRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "healballRatio":
				healballRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "hitBlood":
				hitBlood = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "hitBloodHPRatio":
				hitBloodHPRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "toughness":
				toughness = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "furyToughness":
				furyToughness = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "basicMoveSpeed":
				basicMoveSpeed = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "moveSpeed":
				moveSpeed = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damBonus":
				damBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damResistBonus":
				damResistBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "attackSpeedBonus":
				attackSpeedBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "injuryTimeBonus":
				injuryTimeBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "critDefense":
				critDefense = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "critBrokenRate":
				critBrokenRate = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "blockDefense":
				blockDefense = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "blockBrokenRate":
				blockBrokenRate = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damOnHero":
				damOnHero = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damByHero":
				damByHero = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damOnHeavyAtt":
				damOnHeavyAtt = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damOnBackAtt":
				damOnBackAtt = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "furyOnAttack":
				furyOnAttack = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "furyOnDamage":
				furyOnDamage = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "furyOnAttackPvp":
				furyOnAttackPvp = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "furyOnDamagePvp":
				furyOnDamagePvp = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "hpRecOnDamRatio":
				hpRecOnDamRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "hpRecOnDamValue":
				hpRecOnDamValue = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "hpRecOnDamCD":
				hpRecOnDamCD = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "spRecOnDamRatio":
				spRecOnDamRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "spRecOnDamValue":
				spRecOnDamValue = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "spRecOnDamCD":
				spRecOnDamCD = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "hpRecOnBloRatio":
				hpRecOnBloRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "hpRecOnBloValue":
				hpRecOnBloValue = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "hpRecOnBloCD":
				hpRecOnBloCD = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "spRecOnBloRatio":
				spRecOnBloRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "spRecOnBloValue":
				spRecOnBloValue = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "spRecOnBloCD":
				spRecOnBloCD = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damOnSelfHPGreaterRatio":
				damOnSelfHPGreaterRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damOnSelfHPGreaterValue":
				damOnSelfHPGreaterValue = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damOnSelfHPLessRatio":
				damOnSelfHPLessRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damOnSelfHPLessValue":
				damOnSelfHPLessValue = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damOnTargetHPGreaterRatio":
				damOnTargetHPGreaterRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damOnTargetHPGreaterValue":
				damOnTargetHPGreaterValue = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damOnTargetHPLessRatio":
				damOnTargetHPLessRatio = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "damOnTargetHPLessValue":
				damOnTargetHPLessValue = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "arenaShieldBonus":
				arenaShieldBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "arenaHPRecBonus":
				arenaHPRecBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "restrainBonus":
				restrainBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "sword1HAdditionBonus":
				sword1HAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "sword2HAdditionBonus":
				sword2HAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "hammerAdditionBonus":
				hammerAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "clawAdditionBonus":
				clawAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "doubleSwordAdditionBonus":
				doubleSwordAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "spearAdditionBonus":
				spearAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "magicAdditionBonus":
				magicAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "gloveAdditionBonus":
				gloveAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "spikeAdditionBonus":
				spikeAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "tachiAdditionBonus":
				tachiAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "machineGunAdditionBonus":
				machineGunAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "sickleAdditionBonus":
				sickleAdditionBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "hpRecoveryBonus":
				hpRecoveryBonus = (EncryptedFloat)CommonExtern.GetFloat(lt, propertyName);
				break;
			case "isFirstTimeEnterLobby":
				// Stored as a number in the table, so any nonzero value means true: 1 or -1 give
				// true, and 0 gives false.
				isFirstTimeEnterLobby = (CommonExtern.GetInt(lt, propertyName) != 0);
				break;
			case "isRiding":
			    isRiding = (CommonExtern.GetInt(lt, propertyName) != 0);
			    break;
			case "aiEnabled":
				// These flags go through GetBoolean instead of the nonzero-integer test used just
				// above.
				aiEnabled = CommonExtern.GetBoolean(lt, propertyName);
				break;
			case "charInfoDisabled":
				charInfoDisabled = CommonExtern.GetBoolean(lt, propertyName);
				break;
			case "disableNameOfCharInfo":
				disableNameOfCharInfo = CommonExtern.GetBoolean(lt, propertyName);
				break;
			case "disableLevelOfCharInfo":
				disableLevelOfCharInfo = CommonExtern.GetBoolean(lt, propertyName);
				break;
			case "isNPC":
				isNPC = CommonExtern.GetBoolean(lt, propertyName);
				break;
			case "isMonster":
				isMonster = CommonExtern.GetBoolean(lt, propertyName);
				break;
			case "resourceCacheable":
				resourceCacheable = CommonExtern.GetBoolean(lt, propertyName);
				break;
			case "strategyLevel":
				strategyLevel = (EncryptedInt)CommonExtern.GetInt(lt, propertyName);
				break;
			case "skyArenaIcon":
				skyArenaIcon = CommonExtern.GetString(lt, propertyName);
				break;
			}
		}
	}
	
	/// <summary>
	/// Asks the Lua side for the main weapon class of the stored table and converts the answer with
	/// Convert.ToInt32; returns 0 when the data is invalid, the delegate is not set, or the
	/// delegate returns null.
	/// </summary>
	public int GetMainWeaponType()
	{
		if (isValid && LuaFunctionHelper.GetMainWeaponType != null)
		{
			var ret = LuaFunctionHelper.GetMainWeaponType(luaData);
			// If the result arrives as a double, Convert.ToInt32 rounds to the nearest integer
			// with ties to even, so 2.0 becomes 2 and 2.5 becomes 2.
			if (ret != null)
				return Convert.ToInt32(ret);
		}
		
		return 0;
	}
	
	/// <summary>
	/// Same pattern as GetMainWeaponType, for one weapon slot; the slot number is passed to the
	/// delegate unchecked, and every fallback returns 0, so a result of 0 may mean either class 0
	/// or no answer.
	/// </summary>
	public int GetWeaponClassType(int slot)
	{
		if (isValid && LuaFunctionHelper.GetWeaponClassType != null)
		{
			var ret = LuaFunctionHelper.GetWeaponClassType(slot, luaData);
			if (ret != null)
				return Convert.ToInt32(ret);
		}
		
		return 0;
	}
	
	/// <summary>
	/// Re-reads the current pet through the Lua delegate and loads it into currentPetData, or marks
	/// that object invalid when Lua returns no table. Returns true whenever the query could run,
	/// including the no-pet case, and false only when the data is invalid or the delegate is unset.
	/// </summary>
	public bool OnCurrentPetChanged()
	{
		if (isValid && LuaFunctionHelper.GetCurrentPetInfo != null)
		{
			var lt = LuaFunctionHelper.GetCurrentPetInfo(luaData);
			if (lt != null)
				currentPetData.From(lt);
			else
				currentPetData.SetInvalid();
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Loads a new guardian pet only when a table is given and its petID differs from the current
	/// one; passing null or the same pet returns false and leaves currentGuardianPetData untouched.
	/// The currentGuardianPetID stat is not changed here; it changes only through RefreshData.
	/// </summary>
	public bool ChangeCurrentGuardianPet(LuaTable petLuaData = null)
	{
		if (petLuaData != null && CommonExtern.GetInt(petLuaData, "petID") != currentGuardianPetData.petID)
		{
			currentGuardianPetData.From(petLuaData);
			
			// 保险起见，检查一下local是否为空
			return currentGuardianPetData.local != null;
		}
		
		return false;
	}
	
	/// <summary>
	/// Writes one speed into both basicMoveSpeed and moveSpeed, relying on an implicit conversion
	/// from float to EncryptedFloat; a later RefreshData carrying either key overwrites them
	/// separately.
	/// </summary>
	public void SetMoveSpeed(float speed)
	{
		basicMoveSpeed = speed;
		moveSpeed = speed;
	}
}
