/*
 * Turns skill rows read from Lua tables into typed objects: active-skill values, passive effect
 * names, AI use conditions and mode bonuses. Each class's From reads scalar keys directly and
 * splits list keys on ';'. Each piece is then converted to a number, handed to its type's own
 * Parse, or kept as a string. From only appends to the lists each instance creates, so it expects
 * a fresh object. SkillInitiativeData.CopyFrom then lets one loaded entry be copied onto another.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
public class SkillInitiativeData
{
	public int skillID;
	public int level;
	/// <summary>
	/// EncryptedInt and EncryptedFloat fields are assigned straight from the int or float that From
	/// reads from the table.
	/// </summary>
	public EncryptedInt spRequirement;
	public EncryptedFloat spRequirementBonus;
	public EncryptedInt furyRequirement;

	/// <summary>
	/// Numeric lists keep one entry per ';' piece, and an empty piece becomes 0, so "1.5;;2" gives
	/// 1.5, 0, 2.
	/// </summary>
	public List<EncryptedFloat> tpDamages = new List<EncryptedFloat>();
	public List<EncryptedFloat> efficiencies = new List<EncryptedFloat>();
	public List<EncryptedInt> effectIDs = new List<EncryptedInt>();
	public List<EncryptedFloat> projectileTPDamages = new List<EncryptedFloat>();
	public List<EncryptedFloat> projectileEfficiencies = new List<EncryptedFloat>();
	public List<EncryptedInt> projectileEffectIDs = new List<EncryptedInt>();
	/// <summary>
	/// These lists keep only pieces whose Parse returned true, so they can hold fewer entries than
	/// the configured string has pieces.
	/// </summary>
	public List<StatusEffectInfo> statusEffects = new List<StatusEffectInfo>();
	public List<StatusEffectBonusEffect>statusEffectBonusEffects = new List<StatusEffectBonusEffect>();
	public List<StatusEffectBonusEffect>statusEffectAgainstBonusEffects = new List<StatusEffectBonusEffect>();
	public List<SPDiscount> spDiscount = new List<SPDiscount>();
	public EncryptedFloat critRatio;
	public EncryptedFloat critDamBonus;
	public EncryptedFloat spRecoveryOnTargetDead;

	public string stateName;
	public EncryptedInt skillMask;

	/// <summary>
	/// A key that is missing or empty leaves its list empty; a non-empty key adds to whatever the
	/// list already holds.
	/// </summary>
	public void From(LuaTable lt)
	{
		skillID = lt.GetInt("skillID");
		level = lt.GetInt("level");
		spRequirement = lt.GetInt("spRequirement");
        spRequirementBonus = lt.GetFloat("spRequirementBonus");
		furyRequirement = lt.GetInt("furyRequirement");
		critRatio = lt.GetFloat("critRatio");
		critDamBonus = lt.GetFloat("critDamBonus");
		spRecoveryOnTargetDead = lt.GetFloat("spRecoveryOnTargetDead");

		string config = lt.GetString("tpDamages");
		if (!string.IsNullOrEmpty(config))
		{
			// InvariantCulture makes "0.5" parse the same on every machine locale. A piece that is
			// not a number makes Convert throw FormatException, which ends the whole load.
			string[] arr = config.Split(';');
			foreach (var str in arr)
				tpDamages.Add(string.IsNullOrEmpty(str) ? 0f : Convert.ToSingle(str, System.Globalization.CultureInfo.InvariantCulture));
		}
		config = lt.GetString("efficiencies");
		if (!string.IsNullOrEmpty(config))
		{
			string[] arr = config.Split(';');
			foreach (var str in arr)
				efficiencies.Add(string.IsNullOrEmpty(str) ? 0f : Convert.ToSingle(str, System.Globalization.CultureInfo.InvariantCulture));
		}
		config = lt.GetString("effectIDs");
		if (!string.IsNullOrEmpty(config))
		{
			// IDs use Convert.ToInt32 with no culture given. A trailing ';' leaves an empty last
			// piece, which adds an extra 0.
			string[] arr = config.Split(';');
			foreach (var str in arr)
				effectIDs.Add(string.IsNullOrEmpty(str) ? 0 : Convert.ToInt32(str));
		}
		config = lt.GetString("projectileTPDamages");
		if (!string.IsNullOrEmpty(config))
		{
			string[] arr = config.Split(';');
			foreach (var str in arr)
				projectileTPDamages.Add(string.IsNullOrEmpty(str) ? 0f : Convert.ToSingle(str, System.Globalization.CultureInfo.InvariantCulture));
		}
		config = lt.GetString("projectileEfficiencies");
		if (!string.IsNullOrEmpty(config))
		{
			string[] arr = config.Split(';');
			foreach (var str in arr)
				projectileEfficiencies.Add(string.IsNullOrEmpty(str) ? 0f : Convert.ToSingle(str, System.Globalization.CultureInfo.InvariantCulture));
		}
		config = lt.GetString("projectileEffectIDs");
		if (!string.IsNullOrEmpty(config))
		{
			string[] arr = config.Split(';');
			foreach (var str in arr)
				projectileEffectIDs.Add(string.IsNullOrEmpty(str) ? 0 : Convert.ToInt32(str));
		}
		config = lt.GetString("statusEffects");
		if (!string.IsNullOrEmpty(config))
		{
			string[] arr = config.Split(';');
			foreach (var str in arr)
			{
				// Every piece, empty ones included, gets a new StatusEffectInfo. Whether an empty
				// piece is kept therefore depends only on what Parse returns for it.
				StatusEffectInfo info = new StatusEffectInfo ();
				if (info.Parse (str))
					statusEffects.Add (info);
			}
		}
        config = lt.GetString("statusEffectBonusEffects");
        if (!string.IsNullOrEmpty(config))
        {
            string[] arr = config.Split(';');
            foreach (var str in arr)
            {
				StatusEffectBonusEffect effect = new StatusEffectBonusEffect();
                if (effect.Parse(str))
                    statusEffectBonusEffects.Add(effect);
            }
        }
		config = lt.GetString("spDiscount");
		if (!string.IsNullOrEmpty(config))
		{
			string[] arr = config.Split(';');
			foreach (var str in arr)
			{
				SPDiscount effect = new SPDiscount();
				if (effect.Parse(str))
					spDiscount.Add(effect);
			}
		}
        config = lt.GetString("statusEffectAgainstBonusEffects");
        if (!string.IsNullOrEmpty(config))
        {
            string[] arr = config.Split(';');
            foreach (var str in arr)
            {
                StatusEffectBonusEffect effect = new StatusEffectBonusEffect();
                if (effect.Parse(str))
                    statusEffectAgainstBonusEffects.Add(effect);
            }
        }
	}

	/// <summary>
	/// Scalar fields are assigned directly, and each list goes through CommonExtern.Refill with
	/// this instance's list first. This is the only method shown that sets stateName and skillMask.
	/// </summary>
	public void CopyFrom(SkillInitiativeData other)
	{
		skillID = other.skillID;
		level = other.level;
		spRequirement = other.spRequirement;
        spRequirementBonus = other.spRequirementBonus;
		furyRequirement = other.furyRequirement;
		critRatio = other.critRatio;
		critDamBonus = other.critDamBonus;
		spRecoveryOnTargetDead = other.spRecoveryOnTargetDead;
		CommonExtern.Refill(tpDamages, other.tpDamages);
		CommonExtern.Refill(efficiencies, other.efficiencies);
		CommonExtern.Refill(effectIDs, other.effectIDs);
		CommonExtern.Refill(projectileTPDamages, other.projectileTPDamages);
		CommonExtern.Refill(projectileEfficiencies, other.projectileEfficiencies);
		CommonExtern.Refill(projectileEffectIDs, other.projectileEffectIDs);
		CommonExtern.Refill(statusEffects, other.statusEffects);
		CommonExtern.Refill(statusEffectBonusEffects, other.statusEffectBonusEffects);
		CommonExtern.Refill(statusEffectAgainstBonusEffects, other.statusEffectAgainstBonusEffects);
		CommonExtern.Refill(spDiscount, other.spDiscount);
		stateName = other.stateName;
		skillMask = other.skillMask;
	}
}

public class SkillPassiveData
{
	public int skillID;
	public int level;
	public List<string> statusEffects = new List<string> ();

	public void From(LuaTable lt)
	{
		skillID = lt.GetInt("skillID");
		level = lt.GetInt("level");
		// Unlike noBuffs below, empty pieces are kept, so "a;;b" yields "a", "", "b".
		string config = lt.GetString("statusEffects");
		if (!string.IsNullOrEmpty(config))
			statusEffects.AddRange(config.Split(';'));
	}
}

public class SkillAIData
{
	public int skillID;
	public SkillShapType shapType;
	public bool needTarget;
	public EncryptedFloat minDistance;
	public EncryptedFloat maxDistance;

	public bool checkHP;
	public EncryptedFloat hpLessThan;

	public List<string> noBuffs = new List<string>();

	public void From(LuaTable lt)
	{
		skillID = lt.GetInt("skillID");
		// The cast does no range check, so an int that matches no SkillShapType member is stored
		// unchanged.
		shapType = (SkillShapType)lt.GetInt("shapType");
		needTarget = lt.GetBoolean("needTarget");
		minDistance = lt.GetFloat("minDistance");
		maxDistance = lt.GetFloat("maxDistance");
		// Whether hpLessThan is present decides the check: any non-empty value, even "0", sets
		// checkHP. A missing key turns the check off and resets the threshold to 0.
		string config = lt.GetString("hpLessThan");
        if (!string.IsNullOrEmpty(config))
        {
            checkHP = true;
		    hpLessThan = Convert.ToSingle(config, System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            checkHP = false;
            hpLessThan = 0f;
        }
		config = lt.GetString("noBuffs");
		if (!string.IsNullOrEmpty(config))
		{
			string[] arr = config.Split(';');
			// Empty pieces are skipped here, so "a;;b;" gives just "a" and "b".
			foreach (var str in arr)
				if (!string.IsNullOrEmpty(str))
					noBuffs.Add(str);
		}
	}
}

public class SkillModeData
{
	public EncryptedFloat projectileEfficiencyBonus;
	public EncryptedFloat efficiencyBonus;
	public EncryptedFloat spRequirementBonus;
	public List<EncryptedInt> effectIDs = new List<EncryptedInt>();
	public List<EncryptedInt> projectileEffectIDs = new List<EncryptedInt>();

	/// <summary>
	/// The two ID lists parse as in SkillInitiativeData, with empty pieces becoming 0. The three
	/// bonus floats come straight from their keys.
	/// </summary>
	public void From(LuaTable lt)
	{
		projectileEfficiencyBonus = lt.GetFloat("projectileEfficiencyBonus");
		efficiencyBonus = lt.GetFloat("efficiencyBonus");
		spRequirementBonus = lt.GetFloat("spRequirementBonus");
		string config = lt.GetString("effectIDs");
		if (!string.IsNullOrEmpty(config))
		{
			string[] arr = config.Split(';');
			foreach (var str in arr)
				effectIDs.Add(string.IsNullOrEmpty(str) ? 0 : Convert.ToInt32(str));
		}
		config = lt.GetString("projectileEffectIDs");
		if (!string.IsNullOrEmpty(config))
		{
			string[] arr = config.Split(';');
			foreach (var str in arr)
				projectileEffectIDs.Add(string.IsNullOrEmpty(str) ? 0 : Convert.ToInt32(str));
		}
	}
}
