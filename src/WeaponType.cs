/// <summary>
/// Weapon kinds numbered 1 to 12, with None as 0; the matching WeaponFlag bit is 1 &lt;&lt; (value
/// - 1).
/// </summary>
public enum WeaponType
{
    None        = 0,
    Sword1H     = 1,
    Sword2H     = 2,
    Hammer      = 3,
    Claw        = 4,
    DoubleSword = 5,
    Spear       = 6,
    Magic       = 7,
    Glove       = 8,
    Spike       = 9,
    Tachi       = 10,
    MachineGun  = 11,
    Sickle      = 12
}
