/*
 * Fires at random, passing probability to MathHelper.TestRatio on every evaluation.
 */
using UnityEngine;

public class ProbabilityTrigger : AIBehavior.BaseTrigger
{
	public float probability;

	protected override bool Evaluate(AIBehavior.AIBehaviors fsm) {
        return MathHelper.TestRatio(probability);
	}
}
