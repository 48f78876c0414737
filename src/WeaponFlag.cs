/*
 * One bit per weapon; each flag equals 1 << (WeaponType value - 1), for example Sickle 12 gives 1
 * << 11 = 2048.
 */
using System;

[Flags]
public enum WeaponFlag
{
	Sword1H					= 1,
	Sword2H					= 2,
	Hammer					= 4,
	Claw					= 8,
	DoubleSword				= 16,
	Spear					= 32,
	Magic					= 64,
	Glove					= 128,
	Spike					= 256,
	Tachi					= 512,
	MachineGun				= 1024,
	Sickle					= 2048
}
