/*
 * Common is 0, so HasFlag(Common) returns true for every value.
 */
using System;

[Flags]
public enum StatusEffectRepositoryFlag
{
    Common = 0,
    Player = 0x1
}
