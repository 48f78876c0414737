/*
 * Declares enums for attack boxes and attacks: box shape, physics layer, attack kind as a single
 * value or as combinable bits, and skill category.
 */
using System;
using AIBehavior;
using UnityEngine;

public enum AttackBoxType
{
    Box,
    Sphere
}

public enum AttackBoxLayer
{
    AttackBox,
    AttackBoxGPE
}

[Flags]
public enum AttackFlag
{
    PhysicalAttack = 1,
    SkillAttack = 2,
    DragonAttack = 4,
}

/// <summary>
/// Numbered 0, 1 and 2, so a value never equals the matching AttackFlag bit (1, 2, 4).
/// </summary>
public enum AttackType
{
    PhysicalAttack,
    SkillAttack,
    DragonAttack
}

public enum AttackSkillType
{
    MeleeSkill,
    RangedSkill,
    BuffSkill,
    SkillProjectile
}
