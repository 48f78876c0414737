/*
 * Serializable data blocks that configure attack states: a free-movement window, place-point
 * lookup, single and batch projectile spawns, puppet spawns, a layer override, per-loop extras and
 * auto-lock limits. Their frame fields are compared against the animation frame by AttackStateEx.
 */
using System;
using UnityEngine;

[Serializable]
public class FreeMove
{
	public int startFrame;
	/// <summary>
	/// 0 or less means the movement runs until the state ends.
	/// </summary>
	public int endFrame;
	public float moveSpeed;
	public bool faceToMoveDir = true;
}

[Serializable]
public class PlacePointInfo
{
	public enum SelctionType
	{
		Closest,
		Randomly,
	}
	public SelctionType selectionType;
	/// <summary>
	/// These names are looked up in the scene; if none is found, the projectile or puppet keeps its
	/// default placement.
	/// </summary>
	public string[] pointObjectNames;
}

[Serializable]
public class ProjectileInfo
{
	public GameObject projectile;
	public int startFrame;

	public Vector3 offset = Vector3.zero;
	public Vector3 rotation = Vector3.zero;

	public bool placeOnGround;
	public PlacePointInfo placePointInfo;
	public bool deletePreProjectiles;
}

[Serializable]
public class BatchProjectileInfo
{
	public GameObject projectile;
	public int startFrame;
	/// <summary>
	/// 0 or less spawns nothing; when deltaAngle is 0, the step becomes 360 / count.
	/// </summary>
	public int count;
	public Vector3 baseRotation;
	public float distanceMin;
	public float distanceMax;
	public float heightOffset;

	public enum BaseDirectionMode
	{
		ByBaseRotation,
		Random,
	}
	public BaseDirectionMode baseDirectionMode;

	public enum DirectionMode
	{
		EqualAngle,
		Random,
		SymmetricalAngle,
	}
	public DirectionMode directionMode;
	public enum FacingMode
	{
		SameAsOwner,
		Emanative,
		Random,
	}
	public FacingMode facingMode;
	public float deltaAngle;

	public bool placeOnGround;
	public bool deletePreProjectiles;
}

[Serializable]
public class PuppetInfo
{
	public string puppetType;
	public int startFrame;
	public enum PositionMode
	{
		RandomInRange,
		AttachToTarget,
		AttachToTargetInitPos,
		PlaceAtPoint,
		PlaceAtThrowPoint,
	}
	public PositionMode positionMode;
	public enum FacingMode
	{
		SameAsOwner,
		Random,
		SameAsPoint,
	}
	public FacingMode facingMode;
	public Vector3 positionOffset;
	public float distanceMin;
	public float distanceMax;
	public float angleMin;
	/// <summary>
	/// Upper bound for the random angle used by RandomInRange, paired with angleMin.
	/// </summary>
	public float angelMax;
	public PlacePointInfo placePointInfo;
	public bool dieWithOwner;
	public bool lockAttackTarget;
}

[Serializable]
public class LayerInfo
{
	public enum Layer
	{
		Default = 0,
		PlayerRush,
		MonsterRush,
	}
	public Layer layer;
	public int startFrame;
	/// <summary>
	/// If this is not after startFrame, the layer stays until the state ends.
	/// </summary>
	public int endFrame;
}

[Serializable]
public class StateLoopInfo
{
	/// <summary>
	/// Matched against the state's loop count to choose which extras to run.
	/// </summary>
	public int stateLoopedTimes;
	public StateFX[] stateFXs;
    public AudioInfo[] audioInfos;
	public AttackInfo[] attackInfos;
	public BatchProjectileInfo[] batchProjectiles;
}

[Serializable]
public class AutoLockInfo
{
	public float lockInAngle;
	public float lockInDistance;
}
