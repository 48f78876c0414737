/*
 * Holds blend times between groups of character states, loaded from JSON when the object wakes,
 * and exposes itself through a static instance that survives scene loads. A lookup returns the
 * time of the first entry, in array order, whose previous and current groups contain the two given
 * state names.
 */
using System;
using LitJson;
using Object = UnityEngine.Object;
using UnityEngine;

public class Transition
{
    public string prevStateGroup;
    public string curStateGroup;
    public double transitionTime;

    public Transition() {}
}

public class Transitions
{
    public Transition[] transitions;

    public Transitions() {}
}

public class AnimationTransitionManager : MonoBehaviour
{
    public static AnimationTransitionManager Instance = null;

    public TextAsset animationTransitionJsonData;

    private Transitions transitions;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        Instance = this;

        if (animationTransitionJsonData != null)
        {
            transitions = JsonMapper.ToObject<Transitions>(animationTransitionJsonData.text);
        }
    }

    public bool GetAnimationTransitionTime(string prevStateName, string curStateName, out float transitionTime)
    {
        transitionTime = 0;
        if (transitions != null)
        {
            foreach (var transition in transitions.transitions)
            {
                if (CharacterStatesManager.Instance.IsStateInStateGroup(prevStateName, transition.prevStateGroup) &&
                    CharacterStatesManager.Instance.IsStateInStateGroup(curStateName, transition.curStateGroup))
                {
                    transitionTime = (float)transition.transitionTime;
                    return true;
                }
            }
        }
        // Also reached when no JSON asset was assigned; transitionTime then stays 0.
        return false;
    }
}
