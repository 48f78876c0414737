/// <summary>
/// A plain sequence from 0 to 11. None is the default and Ignore is 1.
/// </summary>
public enum HPChangeValueType
{
    None                = 0,
    Ignore              = 1,
    Treat               = 2,
    PlayerDamage        = 3,
    PlayerAttack        = 4,
    PlayerCrit          = 5,
    PetAttack           = 6,
    PlayerBreakAttack   = 7,
    PlayerBackAttack    = 8,
    PlayerSP            = 9,
    PlayerTP            = 10,
    PlayerLP            = 11
}
