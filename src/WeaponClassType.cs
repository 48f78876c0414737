/// <summary>
/// Weapon elements, with None as zero.
/// </summary>
public enum WeaponClassType
{
	None,
	Wind,
	Water,
	Fire,
	Light,
	Dark
}
