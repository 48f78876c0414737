/*
 * Adds to ProjectileState's movement and attacks an area status effect: on each action step it
 * collects candidates by targetType and applies an effect to living ones inside the detection
 * shape that do not have it yet. Characters that receive it are tracked in affectedCharacters, so
 * each gets the effect at most once per run of the state. With removeOnAway, the effect is removed
 * when a character dies or leaves the shape enlarged by awayThreshold; with removeOnEnd, it is
 * removed from living characters when the state ends. The effect either comes from the owner's
 * skill for the stored state name and weapon slot, or is looked up by effectName.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileStatusEffectState : ProjectileState
{
	// 目标Character类型
	public TargetType targetType;
	public enum TargetType
	{
		Player,
		Monster,
		LocalPlayer,
		OwnerFriend,
		OwnerOpponent
	}

	// 检测形状
	public DetectShape detectShape;
	public enum DetectShape
	{
		Circle,
		Ring,
		Rectangle
	}

	public bool getEffectFromOwner;
	public string effectName;

	// 进入时检测半径
	public float detectionRadius = 1f;
	// 内圆半径区间
	public float detectionRingMin = 1f;
	public float detectionRingMax = 2f;
	// 矩形范围
	public Vector2 detectionRect = new Vector2( 0.1f, 0.1f );

	// 当移出后，是否移除对象的StatusEffect
	public bool removeOnAway = false;
	// 离开检测形状，超过一定距离判定为 away，用于防止 character 在 detection 边缘反复 away action
	public float awayThreshold;

	// 结束时是否移除作用的物体
	public bool removeOnEnd = false;

	private Transform tr;
	/// <summary>
	/// Cleared in Init and StateEnded, so membership lasts only for one run of the state.
	/// </summary>
	private HashSet<FightableCharacter> affectedCharacters = new HashSet<FightableCharacter>();
	/// <summary>
	/// Reused buffer, because removing entries from the HashSet while a foreach runs over it would
	/// throw.
	/// </summary>
	private List<FightableCharacter> awayCharacters = new List<FightableCharacter>();
	/// <summary>
	/// Static list shared by all instances; FactionManager fills it, and it is cleared after every
	/// DoAction.
	/// </summary>
	private static List<FightableCharacter> _targets = new List<FightableCharacter>();

	protected override void Init( AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param )
	{
		base.Init( fsm, param );

		affectedCharacters.Clear();
		// Cached for the detection tests and gizmos; OnDrawGizmos draws nothing before the first
		// Init.
		tr = fsm.transform;
	}

	protected override void StateEnded( AIBehavior.AIBehaviors fsm )
	{
		if ( removeOnEnd )
		{
			foreach( FightableCharacter character in affectedCharacters )
			{
				// Dead characters are skipped here, but the set is still cleared below.
				if ( !character.isDead )
					RemoveEffect( character );
			}
		}
		affectedCharacters.Clear();

		base.StateEnded( fsm );
	}

	protected override void DoAction( AIBehavior.AIBehaviors fsm )
	{
		base.DoAction( fsm );

		// Removal runs first; with a non-negative awayThreshold, a character dropped for leaving
		// is outside the shape, so the add pass cannot re-add it in the same frame.
		if ( removeOnAway )
			RemoveEffectFromAwayCharacters();

		switch ( targetType )
		{
			case TargetType.LocalPlayer:
				AddEffectToValidTarget( CharacterManager.selfPlayer );
				break;
			case TargetType.Player:
				AddEffectToValidTargets( CharacterManager.players );
				break;
			case TargetType.Monster:
				AddEffectToValidTargets( CharacterManager.monsters );
				break;
			case TargetType.OwnerFriend:
				FactionManager.Instance.GetFriends( projController.owner, ref _targets, true );
				AddEffectToValidTargets( _targets );
				break;
			case TargetType.OwnerOpponent:
				FactionManager.Instance.GetOpponents( projController.owner, ref _targets );
				AddEffectToValidTargets( _targets );
				break;
		}

		_targets.Clear();
	}

	private void AddEffectToValidTargets<T>( List<T> targets ) where T : FightableCharacter
	{
		for ( int i = 0; i < targets.Count; i++ )
		{
			AddEffectToValidTarget( targets[i] );
		}
	}

	private void AddEffectToValidTarget( FightableCharacter target )
	{
		// The checks short-circuit, so AddEffect runs only for living, not yet affected characters
		// inside the shape, and a failed attempt is retried on the next frame.
		if ( !target.isDead && !affectedCharacters.Contains( target ) && DetectIn( target.transform ) && AddEffect( target ) )
			affectedCharacters.Add( target );
	}

	private void RemoveEffectFromAwayCharacters()
	{
		if ( affectedCharacters.Count == 0 )
			return;

		foreach ( FightableCharacter character in affectedCharacters )
		{
			if ( character.isDead || DetectOut( character.transform ) )
			{
				RemoveEffect( character );
				// Collected in the list and removed from the set after the loop.
				awayCharacters.Add( character );
			}
		}
		for ( int i = 0; i < awayCharacters.Count; i++ )
		{
			affectedCharacters.Remove( awayCharacters[i] );
		}
		awayCharacters.Clear();
	}

	private bool AddEffect( FightableCharacter target )
	{
		// This is the enhancement snapshot taken in Setup, not the owner's current one.
		var enhancement = projController.nextSkillEnhancement;

		if ( getEffectFromOwner )
		{
			if ( !projController.owner )
				return false;
			return projController.owner.GenerateStatusEffectByStateName( projController.characterStateName, projController.characterWeaponSlot, int.MinValue, int.MaxValue, target, enhancement );
		}
		else
		{
			if ( !projController.owner )
				return false;
			// A non-null result counts as success and puts the target in affectedCharacters.
			return target.AddStatusEffect( effectName, 0f, projController.owner.gameObject, StatusEffectNameSpace.BuffType.None, enhancement.buffTimeBonus, enhancement.hpRecoveryBonus ) != null;
		}
	}

	private void RemoveEffect( FightableCharacter target )
	{
		if ( getEffectFromOwner )
		{
			if ( projController.owner )
				projController.owner.RemoveStatusEffectByStateName( projController.characterStateName, projController.characterWeaponSlot, int.MaxValue, target );
		}
		else
		{
			// Named effects are removed by name alone and need no owner.
			target.RemoveStatusEffect( effectName, false, false );
		}
	}

	private bool DetectIn( Transform tar )
	{
		Vector3 pos = tr.position;

		switch ( detectShape )
		{
			case DetectShape.Circle:
				// Distance is measured in 3D, so a difference in height can place a character
				// outside the circle.
				float d = Vector3.Distance( tar.position, pos );
				return d <= detectionRadius;
			case DetectShape.Ring:
				float d2 = Vector3.Distance( tar.position, pos );
				// Example: with min 1 and max 2, distance 1.5 is inside, while 0.5 and 2.5 are
				// outside.
				return d2 >= detectionRingMin && d2 <= detectionRingMax;
			case DetectShape.Rectangle:
				Vector3 dis = tar.position - tr.position;
				// The offset is turned into the projectile's local axes, so the rectangle turns
				// with the projectile; detectionRect gives half-extents on local x and z, and
				// height is ignored.
				dis = tr.InverseTransformDirection( dis );
				return dis.x >= -detectionRect.x && dis.x <= detectionRect.x
						&& dis.z >= -detectionRect.y && dis.z <= detectionRect.y;
		}
		return false;
	}

	private bool DetectOut( Transform tar )
	{
		Vector3 pos = tr.position;

		switch ( detectShape )
		{
			case DetectShape.Circle:
				float d = Vector3.Distance( tar.position, pos );
				// This gap stops flicker: with radius 2 and threshold 0.5, a character counts as
				// away only past 2.5, and between 2 and 2.5 it is neither added nor removed.
				return d > detectionRadius + awayThreshold;
			case DetectShape.Ring:
				float d2 = Vector3.Distance( tar.position, pos );
				// For the ring, the threshold shrinks the inner edge and enlarges the outer one.
				return d2 < detectionRingMin - awayThreshold || d2 > detectionRingMax + awayThreshold;
			case DetectShape.Rectangle:
				Vector3 dis = tar.position - tr.position;
				dis = tr.InverseTransformDirection( dis );
				return dis.x < -detectionRect.x - awayThreshold || dis.x > detectionRect.x + awayThreshold
						|| dis.z < -detectionRect.y - awayThreshold || dis.z > detectionRect.y + awayThreshold;
		}
		return false;
	}

	// 开发功能，真实使用时应禁用。
	private void OnDrawGizmos()
	{
		if ( !tr )
			return;
		switch ( detectShape )
		{
			case DetectShape.Circle:
				Gizmos.color = Color.yellow;
				Gizmos.DrawWireSphere( tr.position, detectionRadius );
				if ( removeOnAway )
				{
					Gizmos.color = Color.green;
					Gizmos.DrawWireSphere( tr.position, detectionRadius + awayThreshold );
				}
				break;
			case DetectShape.Ring:
				Gizmos.color = Color.yellow;
				Gizmos.DrawWireSphere( tr.position, detectionRingMin );
				Gizmos.color = Color.magenta;
				Gizmos.DrawWireSphere( tr.position, detectionRingMax );
				if ( removeOnAway )
				{
					Gizmos.color = Color.green;
					Gizmos.DrawWireSphere( tr.position, detectionRingMin - awayThreshold );
					Gizmos.DrawWireSphere( tr.position, detectionRingMax + awayThreshold );
				}
				break;
			case DetectShape.Rectangle:
				// The matrix makes the boxes follow the projectile's position and rotation, as the
				// rectangle test does.
				Gizmos.matrix = tr.localToWorldMatrix;
				Gizmos.color = Color.yellow;
				Gizmos.DrawWireCube( Vector3.zero, new Vector3( detectionRect.x, 0, detectionRect.y ) );
				Gizmos.color = Color.green;
				Gizmos.DrawWireCube( Vector3.zero, new Vector3( detectionRect.x + awayThreshold, 0, detectionRect.y + awayThreshold ) );
				break;
		}
	}
}
