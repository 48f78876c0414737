/*
 * Trigger that picks a monster's next state by weighted chance. Init picks the strategy matching
 * the monster's strategyLevel, capped at the last strategy, and rolls its delay. Once the current
 * state has run for that delay, Evaluate draws a random value and finds the action whose weight
 * band holds it. It fires only if that action's target exists within its distance range.
 * ChangeToTransitionState then switches to the chosen action's state by name.
 */
using UnityEngine;
using System;

public class MonsterActionTrigger : AIBehavior.BaseTrigger
{
    /// <summary>
    /// Which character the action's distance check measures against.
    /// </summary>
    public enum TargetType
    {
        Opponent,
        Friend,
        Superior,
    }

    [Serializable]
    public class TargetFilter
    {
        public TargetType targetType;
        public float distanceMin = 0;
        /// <summary>
        /// A distance range in world units with both ends inclusive; the defaults accept a target
        /// up to 1 unit away.
        /// </summary>
        public float distanceMax = 1.0f;
    }

    [Serializable]
    public class Action
    {
        /// <summary>
        /// A relative weight rather than a fraction; it is summed with the other weights into
        /// totalProbability.
        /// </summary>
        public float probability;
        public string stateName;
        public TargetFilter targetFilter;
    }

    [Serializable]
    public class Strategy
    {
        public float delayMin = 0;
        public float delayMax = 0;
        public Action[] actions;

        /// <summary>
        /// The sum of the actions' probabilities, computed once in Awake.
        /// </summary>
        public float totalProbability { get; set; }
        public float delay { get; private set; }

        public void Setup()
        {
            // Rolled again on each Init, so the wait before acting varies from one entry to the
            // next.
            delay = UnityEngine.Random.Range(delayMin, delayMax);
        }
    }

    public Strategy[] strategies = new Strategy[1];

    Monster monster;
    Strategy nextStrategy;
    Action nextAction;

    protected override void Awake()
    {
        base.Awake();

        // The totals come from the weights at Awake, so weights changed later at runtime are not
        // reflected in them.
        foreach (Strategy s in strategies)
        {
            s.totalProbability = 0;
            foreach (Action a in s.actions)
            {
                s.totalProbability += a.probability;
            }
        }
    }

    protected override void Init(AIBehavior.AIBehaviors fsm)
    {
        base.Init(fsm);

        if (!fsm.gameObject.GetComponentAndAssignOnce(ref monster))
        {
            DebugEx.LogErrorFormatted("{0} is needed for {1} of game object [{2}]", typeof(Monster), GetType(), fsm.gameObject.name);
            return;
        }

        if (strategies.Length == 0)
        {
            return;
        }

        // Caps the level at the last strategy, e.g. with 3 strategies, level 5 uses index 2.
        int strategyIndex = monster.strategyLevel < strategies.Length ? monster.strategyLevel : strategies.Length - 1;
        nextStrategy = strategies[strategyIndex];
        nextStrategy.Setup();
        // Clears any action chosen during a previous entry.
        nextAction = null;
    }

    protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
    {
        if (!monster || nextStrategy == null)
        {
            return false;
        }

        GameObjectBaseState state = fsm.currentState as GameObjectBaseState;
        if (!state)
        {
            return false;
        }

        return TryCalcNextAction(state);
    }

    bool TryCalcNextAction(GameObjectBaseState state)
    {
        // No action is considered until the state has run for the rolled delay.
        if (state.stateTime < nextStrategy.delay)
        {
            return false;
        }

        // With weights 2, 1 and 1, a draw of 2.5 fails random < 2 and passes random < 3, so the
        // second action is chosen.
        float random = MathHelper.RandomRatio(nextStrategy.totalProbability);
        float cumu = 0;
        for (int i = 0; i < nextStrategy.actions.Length; ++i)
        {
            Action action = nextStrategy.actions[i];
            cumu += action.probability;
            if (random < cumu)
            {
                if (IsActionAvailable(action))
                {
                    nextAction = action;
                }

                // The loop stops at the first band that holds the draw even if its target check
                // fails, so that draw produces no action.
                break;
            }
        }

        // Once nextAction is set it stays set until the next Init, so later calls return true
        // whatever they draw.
        return nextAction != null;
    }

    bool IsActionAvailable(Action action)
    {
        TargetFilter targetFilter = action.targetFilter;

        Character target = GetActionTarget(targetFilter.targetType);
        if (!target)
        {
            return false;
        }

        // Straight-line distance, including any difference in height.
        float distance = (target.transform.position - monster.transform.position).magnitude;
        if (distance < targetFilter.distanceMin || distance > targetFilter.distanceMax)
        {
            return false;
        }

        return true;
    }

    Character GetActionTarget(TargetType type)
    {
        switch (type)
        {
            case TargetType.Opponent:
                return FactionManager.Instance.FindOpponent(monster);
            case TargetType.Friend:
                return FactionManager.Instance.FindFriend(monster);
            case TargetType.Superior:
                return monster.GetSuperior();
        }

        return null;
    }

    /// <summary>
    /// Does nothing when no action was chosen. An unknown state name is logged and no change is
    /// made.
    /// </summary>
    protected override void ChangeToTransitionState(AIBehavior.AIBehaviors fsm)
    {
        if (nextAction == null)
        {
            return;
        }

        AIBehavior.BaseState state = fsm.GetStateByName(nextAction.stateName);
        if (state != null)
        {
            fsm.ChangeActiveState(state);
        }
        else
        {
            DebugEx.LogErrorFormatted("Cannot find state [{0}] for [{1}]", nextAction.stateName, fsm.gameObject.name);
        }
    }

    public override bool CanInvertResult() { return false; }
}
