/*
 * Trigger that fires once the Zhugeliang on the same game object reports all bagua objects
 * invalid; without that component it never fires.
 */
using UnityEngine;

public class BaguaObjectsAllInvalidTrigger : AIBehavior.BaseTrigger
{
    Zhugeliang owner;

    protected override void Init(AIBehavior.AIBehaviors fsm)
    {
        base.Init(fsm);
        fsm.gameObject.GetComponentAndAssignOnce(ref owner);
    }

    protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
    {
        return owner != null && owner.IsAllBaguaObjectsInvalid();
    }
}
