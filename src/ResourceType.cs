/// <summary>
/// Resource categories numbered from UI at 0 to Common at 17.
/// </summary>
public enum ResourceType
{
	UI,
	Atlas,
	Character,
	Equipment,
	WeaponAI,
	Reward,
	TreasureBox,
	Scene,
	Effect,
	LuaScript,
	LuaPackage,
	Config,
	ConfigPackage,
	Animation,
	UITexture,
	UIEquipment,
    StoreyMap,
	Common
}
