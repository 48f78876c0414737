/// <summary>
/// Numbered effect codes for HP changes; names from Crit to Restrain also appear in ChangeStatus,
/// and values 8 to 17 equal those flags' shift counts.
/// </summary>
public enum HPChangeEffect
{
    None                = 0,
    Immune              = 1,
    Absorb              = 2,
    Crit                = 3,
    Block               = 4,
    BreakAttack         = 5,
    BackAttack          = 6,
    BreakTP             = 7,
    HitBlood            = 8,
    RecSPOnKill         = 9,
    RecHPOnDam          = 10,
    RecHPOnBlo          = 11,
    RecSPOnDam			= 12,
    RecSPOnBlo			= 13,
    RecSPCommon         = 14,
    RecTPCommon         = 15,
    DamSPCommon			= 16,
    Restrain            = 17,
}
