/*
 * Combinable status bits, each a left shift of Crit (1), so several can be set in one value.
 */
using System;

[Flags]
public enum ChangeStatus
{
    Crit            = 1,
    Block           = Crit << 1,
    BreakAttack     = Crit << 2,
    BackAttack      = Crit << 3,
    BreakTP         = Crit << 4,

    /// <summary>
    /// Bits 5 to 7 are unused. From HitBlood (256) on, each shift count equals the value of the
    /// same-named HPChangeEffect member, while Crit through BreakTP shift three less.
    /// </summary>
    HitBlood        = Crit << 8,

    RecSPOnKill     = Crit << 9,
    RecHPOnDam      = Crit << 10,
    RecHPOnBlo      = Crit << 11,
    RecSPOnDam      = Crit << 12,
    RecSPOnBlo      = Crit << 13,
    RecSPCommon     = Crit << 14,
    RecTPCommon     = Crit << 15,
    DamSPCommon     = Crit << 16,
    Restrain        = Crit << 17,
    KillSilently    = Crit << 18
}
