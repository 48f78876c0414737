/*
 * Fires once the current attack state's animation has reached changeFrame, reading the frame from
 * the AttackStateEx state.
 */
using UnityEngine;

public class AttackAnmFrameTrigger : AIBehavior.BaseTrigger
{
	public int changeFrame;

	Animation animation;

	protected override void Init (AIBehavior.AIBehaviors fsm)
	{
		fsm.gameObject.GetComponentInChildrenAndAssignOnce(ref animation);
	}

	protected override bool Evaluate (AIBehavior.AIBehaviors fsm)
	{
		var animName = fsm.currentState.animationStates[0].name;

		var animState = animation[animName];
		if (animState == null)
		{
			return false;
		}

		var attackState = fsm.currentState as AttackStateEx;
		if(attackState == null)
		{
			return false;
		}

		var curFrame = attackState.GetCurrentAnimationFrame();
		// A clip that has stopped counts as being on its last frame, length times frame rate, e.g.
		// 1.5 s at 30 fps gives 45.
		if (!animation.IsPlaying(animName))
		{
			curFrame = Mathf.FloorToInt(animState.length * animState.clip.frameRate);
		}

		return curFrame >= changeFrame;
	}
}
