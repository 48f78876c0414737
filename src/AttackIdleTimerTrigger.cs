/*
 * Timer trigger that scales its idle duration for a Monster. Without a Monster it uses the base
 * timer setup. Otherwise the duration is multiplied by attackIdleTimeFactor when that is positive,
 * and also by the fury time factor while the monster is Furious.
 */
using UnityEngine;

public class AttackIdleTimerTrigger : AIBehavior.TimerTrigger
{
    Monster monster;

    protected override void Init(AIBehavior.AIBehaviors fsm)
    {
        if (!fsm.gameObject.GetComponentAndAssignOnce(ref monster))
        {
            base.Init(fsm);
            return;
        }

        float duration = GetDuration();
        if (monster.attackIdleTimeFactor > 0.0f)
        {
            duration *= monster.attackIdleTimeFactor;
        }
        if (monster.ContainsStatus(CharacterStatusMask.Furious))
        {
            duration *= monster.furyInfo.timeFactor;
        }

        ResetTimer(Time.time, duration);
    }
}
