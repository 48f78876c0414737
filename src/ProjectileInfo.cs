/*
 * Serializable data: timing fields for a projectile attack and a batch projectile entry with a
 * start time.
 */
using UnityEngine;

using System;

[System.Serializable]
public class ProjectileAttackInfo : AttackInfo
{
	public float startTime;
	public float endTime;
	public float loopIntervalTime;
	public float loopEndTime;
}

[System.Serializable]
public class BatchProjectileInfoByTime : BatchProjectileInfo
{
	public float startTime;
}
