/*
 * Plays an FSM animation state on the child Animation component, applying its wrap mode, speed and
 * cross-fade time. It also reports the names of the FSM's current and previous states.
 */
using UnityEngine;

/// <summary>
/// Callback functions to play animation
/// </summary>
public class LegacyAnimationCallback : MonoBehaviour
{
    /// <summary>
    /// When true, cross-fades happen instantly, whatever the state's transition settings are.
    /// </summary>
    public bool ignoreTransTime
    {
        get; set;
    }

	void Awake()
	{
		animation = GetComponentInChildren<Animation>();
		if ( animation == null )
		{
		    DebugEx.LogErrorFormatted( "No animation component found for [{0}]", gameObject.name );
		}

		aiBehaviors = GetComponent<AIBehavior.AIBehaviors>();
		if ( aiBehaviors == null )
		{
		    DebugEx.LogErrorFormatted( "No AiBehaviors component found for [{0}]", gameObject.name );
		}
	}

	public void OnAnimationState( AIBehavior.AIAnimationState animState  )
    {
		if( animation != null && animState != null )
		{
			string stateName = animState.name;
			AnimationState animationState = animation[stateName];
			if( animationState != null )
			{
                animationState.wrapMode = animState.animationWrapMode;
				animationState.speed = animState.speed;

                var animState2 = aiBehaviors.currentState as AnimationBasedState;
                if (animState2 != null)
                {
                    // For example, base speed 1, enhancement 0.2 and global speed 1.5 give 1 × 1.2
                    // × 1.5 = 1.8.
                    animationState.speed *= (1 + animState2.GetAnimationSpeedEnhancement()) *
                                            GameGlobalSettings.Instance.animationOptions.animationSpeed;
                }

                // Stopping rewinds a non-looping clip that is already playing, so re-entering its
                // state plays it from the start instead of continuing.
                if (animation.IsPlaying(stateName) && animationState.wrapMode != WrapMode.Loop)
                {
                    animation.Stop(stateName);
                }

				if( animState.specifyTransitionTime || ignoreTransTime )
				{
					animation.CrossFade ( stateName, ignoreTransTime ? 0 : animState.transitionTime );
				}
				else
				{
					// Without a specified time, Unity's default cross-fade length is used.
					animation.CrossFade ( stateName );
				}
			}
			else
			{
			    DebugEx.LogWarningFormatted( "The animation state \"{0}\" couldn't be found.", stateName );
			}
		}
	}	

    /// <summary>
    /// Both name getters return an empty string when the FSM or the state is missing.
    /// </summary>
    public string GetPrevStateName()
    {
        if (aiBehaviors != null && aiBehaviors.previousState != null)
        {
            return aiBehaviors.previousState.name;
        }

        return string.Empty;
    }

    public string GetCurrentStateName()
    {
        if (aiBehaviors != null && aiBehaviors.currentState != null)
        {
            return aiBehaviors.currentState.name;
        }

        return string.Empty;
    }

    Animation animation;
    AIBehavior.AIBehaviors aiBehaviors;
}
