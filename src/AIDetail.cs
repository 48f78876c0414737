/*
 * Builds a record of one AI prefab. It makes an inactive instance of the prefab under its owner,
 * then reads that instance's animation states, default clip, animation curve, FSM states and
 * triggers. When the owner is a Player and the instance has a PlayerAnimationLoader, Initialize
 * waits for the gender-specific animations to load before OnReady gathers the data; otherwise
 * OnReady runs at once. isReady is true only between OnReady and the next Release. CompareTo
 * orders records by descending priority.
 */
using UnityEngine;
using System.Collections.Generic;
using AIBehavior;

/// <summary>
/// Record the details of a AI
/// </summary>
public class AIDetail : System.IComparable<AIDetail>
{
    public string name;
    public string initialStateName;
    public List<AnimationState> animStates = new List<AnimationState>();
    public AnimationClip defaultAnimClip;
    public TextAsset animCurve;
    public List<BaseState> states = new List<BaseState>();
    public List<BaseTrigger> triggers = new List<BaseTrigger>();
    public List<string> triggerTransStates = new List<string>(); // transision states of triggers

    private GameObject aiObj;
    private bool randomState;
    private int priority;

    public bool isValid
    {
        get { return aiObj != null; }
    }

    public bool isReady { get; private set; }

    /// <summary>
    /// Scratch buffers shared by every AIDetail. OnReady fills them and clears them within the same
    /// call.
    /// </summary>
    static List<BaseState> tempStates = new List<BaseState>();
    static List<BaseTrigger> tempTriggers = new List<BaseTrigger>();

    public void Initialize(GameObject owner, GameObject aiObjPrefab, bool randomState, int priority)
    {
        Release();

        name = aiObjPrefab.name;
        this.randomState = randomState;
        this.priority = priority;
        aiObj = GameObject.Instantiate(aiObjPrefab) as GameObject;
        aiObj.transform.parent = owner.transform;
        // The instance stays inactive while its components are read.
        aiObj.SetActive(false);

        var player = owner.GetComponent<Player>();
        var loader = aiObj.GetComponent<PlayerAnimationLoader>();
        // PlayerAnimationLoader calls OnReady once loading finishes, so isReady stays false until
        // then.
        if (player && loader)
        {
            loader.Load(player.playerData.gender, OnReady);
        }
        else
        {
            OnReady();
        }
    }

    private void OnReady()
    {
        var animCurveLoader = aiObj.GetComponent<AnimCurveLoader>();
        if (animCurveLoader != null)
        {
            animCurve = animCurveLoader.animCurve;
        }

        var curAnim = aiObj.GetComponent<Animation>();

        if (curAnim != null)
        {
            defaultAnimClip = curAnim.clip;
            foreach (AnimationState state in curAnim)
            {
                animStates.Add(state);
            }
        }

        var fsm = aiObj.GetComponent<AIBehaviors>();
        if (fsm)
        {
            if (fsm.initialState != null)
            {
                this.initialStateName = fsm.initialState.name;
            }

            foreach (var compo in fsm.statesGameObject.GetComponents<Component>())
            {
                if (compo is BaseState)
                {
                    tempStates.Add(compo as BaseState);
                }
                else if (compo is BaseTrigger)
                {
                    tempTriggers.Add(compo as BaseTrigger);
                }
            }

            // With randomState, one state is picked at random, or none if the FSM has no states.
            // Otherwise every state is kept except those whose name UtilEx.FindState already finds
            // in the list; each of those is logged as a duplicate.
            if (randomState)
            {
                if (tempStates.Count > 0)
                {
                    states.Add(tempStates[Random.Range(0, tempStates.Count)]);
                }
            }
            else
            {
                for (int i = 0; i < tempStates.Count; i++)
                {
                    if (UtilEx.FindState(states, tempStates[i].name) == null)
                    {
                        states.Add(tempStates[i]);
                    }
                    else
                    {
                        DebugEx.LogWarningFormatted("Duplicated state name [{0}] in AI prefab [{1}]",
                            tempStates[i].name, this.name);
                    }
                }
            }

            triggers.AddRange(tempTriggers);

            // triggerTransStates stays index-aligned with triggers. Each entry holds the name of
            // that trigger's transition state, or an empty string when it has none.
            for (int i = 0; i < triggers.Count; i++)
            {
                string transStateName = triggers[i].transitionState ? triggers[i].transitionState.name : string.Empty;
                triggerTransStates.Add(transStateName);
            }

            tempStates.Clear();
            tempTriggers.Clear();
        }

        isReady = true;
    }

    /// <summary>
    /// Clears the collected data and destroys the instance only when one exists; isReady is reset
    /// either way.
    /// </summary>
    public void Release()
    {
        if (aiObj != null)
        {
            name = string.Empty;

            defaultAnimClip = null;
            animCurve = null;
            animStates.Clear();
            states.Clear();
            triggers.Clear();
            triggerTransStates.Clear();

            Object.Destroy(aiObj);            
        }

        isReady = false;
    }

    /// <summary>
    /// Negated so that sorting puts higher priority first. For priorities 5 and 2, 5.CompareTo(2)
    /// is 1, which becomes -1, so 5 sorts ahead.
    /// </summary>
    public int CompareTo(AIDetail other)
    {
        return -this.priority.CompareTo(other.priority);
    }
}
