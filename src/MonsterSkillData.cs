/*
 * Describes one monster skill state, keyed by monster type and state name, loaded from a Lua
 * table. From reads the scalar fields and then nine semicolon-separated string fields. Six of them
 * become numeric lists and three are parsed entry by entry into status effect objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LuaInterface;

public class MonsterSkillData {
	public class Key {
		/// <summary>
		/// Needed because Key does not override Equals or GetHashCode, so without this comparer
		/// dictionary lookups would compare references; a null monsterType or stateName makes
		/// GetHashCode throw.
		/// </summary>
		public class Comparer : IEqualityComparer<Key> {
			public bool Equals(Key x, Key y) {
				return x.monsterType == y.monsterType && x.stateName == y.stateName;
			}
			public int GetHashCode(Key obj) {
				return obj.monsterType.GetHashCode() ^ obj.stateName.GetHashCode();
			}
		}

		public string monsterType;
		public string stateName;
	}

	public string monsterType;
	public string stateName;
    public EncryptedFloat hitBlood;
    public EncryptedFloat hitBloodHPRatio;
	public AttackType attackType;
	public AttackSkillType attackSkillType;
	/// <summary>
	/// The six numeric lists keep one slot per entry of their source strings, so they stay
	/// index-aligned with them.
	/// </summary>
	public List<EncryptedFloat> tpDamages = new List<EncryptedFloat>();
	public List<EncryptedFloat> efficiencies = new List<EncryptedFloat>();
	public List<EncryptedInt> effectIDs = new List<EncryptedInt>();
	public List<EncryptedFloat> projectileTPDamages = new List<EncryptedFloat>();
	public List<EncryptedFloat> projectileEfficiencies = new List<EncryptedFloat>();
	public List<EncryptedInt> projectileEffectIDs = new List<EncryptedInt>();
	public List<StatusEffectInfo> statusEffects = new List<StatusEffectInfo>();
	public List<StatusEffectBonusEffect> statusEffectBonusEffects = new List<StatusEffectBonusEffect>();
	public List<StatusEffectBonusEffect> statusEffectAgainstBonusEffects = new List<StatusEffectBonusEffect>();

	/// <summary>
	/// Lists are appended to and never cleared, so calling From twice on one object doubles their
	/// entries.
	/// </summary>
	public void From(LuaTable lt) {
		monsterType = CommonExtern.GetString(lt, "monsterType");
		stateName = CommonExtern.GetString(lt, "stateName");
        hitBlood = CommonExtern.GetFloat(lt, "hitBlood");
        hitBloodHPRatio = CommonExtern.GetFloat(lt, "hitBloodHPRatio");
		attackType = AttackTypeConverter.From(CommonExtern.GetInt(lt, "attackType"));
		attackSkillType = SkillTypeConverter.From(CommonExtern.GetInt(lt, "attackSkillType"));

		string strValues = CommonExtern.GetString(lt, "tpDamages");
		// A missing or empty string leaves the list empty; inside it, empty entries become 0 so
		// positions stay aligned, e.g. "1.5;;2" gives 1.5, 0, 2.
		if (!string.IsNullOrEmpty(strValues)) {
			string[] splits = strValues.Split(';');
			foreach (string v in splits) {
				// The invariant culture makes "1.5" parse the same whatever the device locale.
				tpDamages.Add(string.IsNullOrEmpty(v) ? 0 : Convert.ToSingle(v, CultureInfo.InvariantCulture));
			}
		}

		strValues = CommonExtern.GetString(lt, "efficiencies");
		if (!string.IsNullOrEmpty(strValues)) {
			string[] splits = strValues.Split(';');
			foreach (string v in splits) {
				efficiencies.Add(string.IsNullOrEmpty(v) ? 0 : Convert.ToSingle(v, CultureInfo.InvariantCulture));
			}
		}

		strValues = CommonExtern.GetString(lt, "effectIDs");
		if (!string.IsNullOrEmpty(strValues)) {
			string[] splits = strValues.Split(';');
			foreach (string v in splits) {
				// Empty entries become ID 0 here as well; text that is not a number throws.
				effectIDs.Add(string.IsNullOrEmpty(v) ? 0 : Convert.ToInt32(v));
			}
		}

		strValues = CommonExtern.GetString(lt, "projectileTPDamages");
		if (!string.IsNullOrEmpty(strValues)) {
			string[] splits = strValues.Split(';');
			foreach (string v in splits) {
				projectileTPDamages.Add(string.IsNullOrEmpty(v) ? 0 : Convert.ToSingle(v, CultureInfo.InvariantCulture));
			}
		}

		strValues = CommonExtern.GetString(lt, "projectileEfficiencies");
		if (!string.IsNullOrEmpty(strValues)) {
			string[] splits = strValues.Split(';');
			foreach (string v in splits) {
				projectileEfficiencies.Add(string.IsNullOrEmpty(v) ? 0 : Convert.ToSingle(v, CultureInfo.InvariantCulture));
			}
		}

		strValues = CommonExtern.GetString(lt, "projectileEffectIDs");
		if (!string.IsNullOrEmpty(strValues)) {
			string[] splits = strValues.Split(';');
			foreach (string v in splits) {
				projectileEffectIDs.Add(string.IsNullOrEmpty(v) ? 0 : Convert.ToInt32(v));
			}
		}

		strValues = CommonExtern.GetString(lt, "statusEffects");
		if (!string.IsNullOrEmpty(strValues)) {
			string[] splits = strValues.Split(';');
			foreach (string v in splits) {
				var info = new StatusEffectInfo();
				// Entries whose Parse returns false are dropped, so unlike the numeric lists these
				// do not keep one slot per entry.
				if (info.Parse(v)) {
					statusEffects.Add(info);
				}
			}
		}

		strValues = CommonExtern.GetString(lt, "statusEffectBonusEffects");
		if (!string.IsNullOrEmpty(strValues)) {
			string[] splits = strValues.Split(';');
			foreach (string v in splits) {
				var bonus = new StatusEffectBonusEffect();
				if (bonus.Parse(v)) {
					statusEffectBonusEffects.Add(bonus);
				}
			}
		}

		strValues = CommonExtern.GetString(lt, "statusEffectAgainstBonusEffects");
		if (!string.IsNullOrEmpty(strValues)) {
			string[] splits = strValues.Split(';');
			foreach (string v in splits) {
				var bonus = new StatusEffectBonusEffect();
				// Parsed the same way as statusEffectBonusEffects but kept in a separate list.
				if (bonus.Parse(v)) {
					statusEffectAgainstBonusEffects.Add(bonus);
				}
			}
		}

	}
}
