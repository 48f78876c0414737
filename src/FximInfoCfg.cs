/// <summary>
/// Plain data classes forming nested tables: weapon item lists, named groups of state names, and
/// groups of attack effect entries. Each attack effect entry carries flinch values and up to two
/// status effects, each with time, level, front and back probability (default 1.0) and a
/// by-direction flag. It also holds a back damage bonus and follow-up state names.
/// </summary>
public class WeaponItems : System.Object
{
	public WeaponItem[] weaponItems;
}
public class StateItem : System.Object
{
	public string stateName;
}
public class StateGroupItem : System.Object
{
	public string stateGroupName;
	public StateItem[] stateItems;
}
public class StateGroups : System.Object
{
	public StateGroupItem[] stateGroupItems;
}
public class AttackEffectItem : System.Object
{
	public int id;
	public int turnAround;
	public double attackFlinch;
	public double attackFlinchTime;
	public string statusEffectName;
	public double statusEffectTime;
	public int statusEffectLevel;
	public double statusEffectProbability = 1.0;
	public double statusEffectProbabilityAtBack = 1.0;
	public bool applyStatusEffectByDir;
	public string statusEffectName2;
	public double statusEffectTime2;
	public int statusEffectLevel2;
	public double statusEffectProbability2 = 1.0;
	public double statusEffectProbabilityAtBack2 = 1.0;
	public bool applyStatusEffectByDir2;
	public double backDamageBonus;
	public string nextStateName;
	public string deadStateName;
}
public class AttackEffectGroup : System.Object
{
	public AttackEffectItem[] attackEffectItems;
}
