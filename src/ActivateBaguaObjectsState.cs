/*
 * State that drives the bagua objects of the Zhugeliang on the same game object. On entry it
 * prepares a set of objects to activate, and it activates them once the animation reaches
 * startFrame. When the state ends it deactivates them. If a string init parameter is given, it is
 * split on '|' into object names to replay. Otherwise a fresh set is picked and their names are
 * written back into initParam.
 */
using System;
using UnityEngine;

public class ActivateBaguaObjectsState : CharacterBaseState
{
    public int startFrame = 0;

    Zhugeliang owner;

    protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param)
    {
        base.Init(fsm, param);
        if (fsm.gameObject.GetComponentAndAssignOnce(ref owner))
        {
            if (param != null && param.HasFlag(AIBehavior.BaseState.InitParam.Type.STR))
            {
                string[] names = param.strParam.Split('|');
                owner.PrepareToActivateBaguaObjectsFromNames(names);
            }
            else
            {
                owner.PrepareToActivateBaguaObjects();
                string names = string.Empty;
                // Each name is followed by '|', e.g. objects A and B give "A|B|".
                owner.activatedObjects.ForEach(e => names += (e.name + "|"));
                initParam.strParam = names;
            }
        }
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm)
    {
        if (owner != null)
        {
            owner.DeactivateBaguaObjects();
        }

        base.StateEnded(fsm);
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm)
    {
        // The action stops running once the owner is missing or its game object is inactive.
        return base.PreAction(fsm) && owner != null && owner.gameObject.activeSelf;
    }

    protected override void DoAction(AIBehavior.AIBehaviors fsm)
    {
        base.DoAction(fsm);

        if (IsFrameJustMatched(startFrame))
        {
            owner.ActivateBaguaObjects();
        }
    }
}
