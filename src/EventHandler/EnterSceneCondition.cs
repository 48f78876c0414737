/*
 * Condition that simply reports whether the game status manager has marked the scene as entered.
 */
namespace EventHandler
{
    using System;

    public class EnterSceneCondition : BaseCondition
    {
        protected override bool Evaluate()
        {
            return GameStatusManager.Instance.isEnteredScene;
        }

        protected override void Init()
        {
        }
    }
}
