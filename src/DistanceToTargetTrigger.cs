/*
 * Tests the distance from the AI object to a group of characters, or to the character's spawn
 * point, against a threshold or range. Evaluate fills a reused target list for the chosen group,
 * EvaluateImpl checks the closest, any or every target, and the list is cleared before returning.
 * Comparisons use squared distances computed once in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class DistanceToTargetTrigger : AIBehavior.BaseTrigger
{
	public enum TargetType
	{
		Opponent,
		Friend,
		Player,
		Monster,
		BornPos,
		OwnPuppet,
	}
	public TargetType targetType;

	public enum CheckMode
	{
		Closest,
		Any,
		All,
	}
	public CheckMode checkMode;

	public enum CompareMode
	{
		Equal,
		LessThan,
		GreaterThan,
		LessThanOrEqual,
		GreaterThanOrEqual,
		BetweenInclusive,
		BetweenExclusive,
	}
	public CompareMode compareMode;

	public float distance;
	public float maxDistance;	// for ranged check
	float sqrDistance;
	float sqrMaxDistance;

	FightableCharacter characer;

	List<FightableCharacter> _targets = new List<FightableCharacter>();
	#region AIBehavior.BaseTrigger implementations
	protected override void Awake()
	{
		base.Awake();

		// Squaring here lets comparisons skip a square root, e.g. distance 3 becomes 9; edits to
		// distance or maxDistance after Awake are not picked up.
		sqrDistance = distance * distance;
		sqrMaxDistance = maxDistance * maxDistance;
	}

	protected override void Init(AIBehavior.AIBehaviors fsm)
	{
		base.Init(fsm);

		fsm.gameObject.GetComponentAndAssignOnce(ref characer);
	}

	protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
	{
		switch (targetType)
		{
		case TargetType.Opponent:
			// With no character the list stays empty, so Closest and Any give false and All gives
			// true.
			if (characer)
			{
				FactionManager.Instance.GetOpponents(characer, ref _targets);
			}
			break;

		case TargetType.Friend:
			if (characer)
			{
				FactionManager.Instance.GetFriends(characer, ref _targets, false);
			}
			break;

		case TargetType.Player:
			CommonExtern.GetElements<Player, FightableCharacter>(CharacterManager.players, ref _targets);
			break;

		case TargetType.Monster:
			CommonExtern.GetElements<Monster, FightableCharacter>(CharacterManager.monsters, ref _targets);
			break;

		case TargetType.BornPos:
			// Returns directly without the list, comparing the FSM position with the character's
			// initial position.
			return characer && Compare(fsm.transform.position, characer.initialPosition);

		case TargetType.OwnPuppet:
			if (characer)
			{
				var subordiantes = characer.GetSubordiantes();
				// Only subordinates that are FightableCharacter are added.
				for (int i = 0; i < subordiantes.Count; ++i)
				{
					var target = subordiantes[i] as FightableCharacter;
					if (target)
					{
						_targets.Add(target);
					}
				}
			}
			break;
			
		default: break;
		}

		var result = EvaluateImpl(fsm);
		// Cleared after every evaluation so targets never carry over to the next call.
		_targets.Clear();

		return result;
	}

	bool EvaluateImpl(AIBehavior.AIBehaviors fsm)
	{
		switch (checkMode)
		{
		case CheckMode.Closest:
			// float.MaxValue puts no range limit on the search; no target means false.
			var target = _targets.FindCharacter(fsm.transform.position, float.MaxValue, CharacterFindMode.Closest);
			return target != null && Compare(fsm.transform, target.transform);
		
		case CheckMode.Any:
			for (int i = 0; i < _targets.Count; ++i)
			{
				if (Compare(fsm.transform, _targets[i].transform))
				{
					return true;
				}
			}
			return false;
		
		// An empty list passes, since no target fails.
		case CheckMode.All:
			for (int i = 0; i < _targets.Count; ++i)
			{
				if (!Compare(fsm.transform, _targets[i].transform))
				{
					return false;
				}
			}
			return true;
		}

		return false;
	}

	bool Compare(Transform self, Transform target)
	{
		return Compare(self.position, target.position);
	}

	bool Compare(Vector3 self, Vector3 target)
	{
		var sqrDist = (self - target).sqrMagnitude;

		switch (compareMode)
		{
		case CompareMode.Equal:
			return sqrDist == sqrDistance;

		case CompareMode.LessThan:
			return sqrDist < sqrDistance;

		case CompareMode.GreaterThan:
			return sqrDist > sqrDistance;

		case CompareMode.LessThanOrEqual:
			return sqrDist <= sqrDistance;

		case CompareMode.GreaterThanOrEqual:
			return sqrDist >= sqrDistance;

		// distance is the lower bound and maxDistance the upper: with 2 and 5, squared distance is
		// compared with 4 and 25, so a target 3 away (9) passes.
		case CompareMode.BetweenInclusive:
			return sqrDist >= sqrDistance && sqrDist <= sqrMaxDistance;

		case CompareMode.BetweenExclusive:
			return sqrDist > sqrDistance && sqrDist < sqrMaxDistance;

		default: break;
		}

		return false;
	}
	#endregion
}
