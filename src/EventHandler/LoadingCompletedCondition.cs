/*
 * Condition that reports whether the game status manager has flagged loading as completed.
 */
namespace EventHandler
{
    using System;

    public class LoadingCompletedCondition : BaseCondition
    {
        protected override bool Evaluate()
        {
            return GameStatusManager.Instance.isLoadingCompleted;
        }

        protected override void Init()
        {
        }
    }
}
