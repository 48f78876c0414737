/*
 * Skill category bits 1, 2, 4 and 8; AttackSkillType lists the same names numbered from 0.
 */
using System;

[Flags]
public enum SkillFlag
{
	MeleeSkill		= 1,
	RangedSkill		= 2,
	BuffSkill		= 4,
	SkillProjectile = 8
}
