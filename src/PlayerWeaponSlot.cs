/// <summary>
/// Index into a player's weapon slots (CustomizationConfig.weapons); the main weapon is slot 0.
/// </summary>
public enum PlayerWeaponSlot
{
    MainWeapon = 0,
}
