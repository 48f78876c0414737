/*
 * Condition that checks the battle manager's stage time against a configured window each time it
 * is evaluated.
 */
namespace EventHandler
{
    using System;

    public class StageTimeConditon : BaseCondition
    {
        public float minTimeInclusive;
        public float maxTimeExclusive;

        protected override bool Evaluate()
        {
            float stageTime = Singleton<BattleManager>.Instance.stageTime;
            // The window is half-open: with 10 and 20, time 10 passes and time 20 fails. A time of
            // zero or less never passes.
            return ((stageTime > 0f) && (stageTime >= this.minTimeInclusive)) && (stageTime < this.maxTimeExclusive);
        }

        protected override void Init()
        {
        }
    }
}
