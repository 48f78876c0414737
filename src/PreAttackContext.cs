/*
 * Carries the direction mode, first-lock limits, weapon slot and locked target into OnPreAttack.
 * Get overwrites and returns the same static object on every call, resetting lockedTarget to null.
 */
using UnityEngine;

public class PreAttackContext
{
	public enum DirMode
	{
		None,
		Fixed,
		Auto,
	}
	public DirMode dirMode;
	public AutoLockInfo firstLock;
	public int? weaponSlot;
	public FightableCharacter lockedTarget;

	public static PreAttackContext _context = new PreAttackContext();

	// Don't cache the context
	public static PreAttackContext Get(DirMode dirMode = DirMode.None,
	                                   AutoLockInfo firstLock = null,
	                                   int? weaponSlot = null)
	{
		_context.dirMode = dirMode;
		_context.firstLock = firstLock;
		_context.weaponSlot = weaponSlot;
		_context.lockedTarget = null;
		return _context;
	}
}
