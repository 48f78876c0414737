/*
 * Faction bits: None is zero and the others are 1, 2 and 4, so factions combine.
 */
using System;

[Flags]
public enum Faction
{
	None        = 0,
	Player		= 1,
	Monster     = Player << 1,
	PlayerPK    = Player << 2
}
