/*
 * Combinable character status bits, each a distinct power of two.
 */
using System;

[Flags]
public enum CharacterStatusMask
{
	Confusing				= 1,
	Furious					= 2,
	HasSplitted				= 4,
	IgnoreAttackDetection	= 8,
	IgnoreSPConsumption		= 16
}
