/*
 * Condition that listens for the battle-end broadcast and becomes true once the reported result
 * equals the configured battleResult. After that first match it stays true for the object's
 * lifetime, because Init does not reset it.
 */
namespace EventHandler
{
    using System;

    public class BattleEndCondition : BaseCondition
    {
        public GameConsts.BattleResult battleResult;
        private bool matched;
        private bool triggered;

        protected override void Awake()
        {
            base.Awake();
            Messenger.AddListener<double>("OnBattleEnd", new Callback<double>(this.OnBattleEnd));
        }

        private void OnBattleEnd(double data)
        {
            if (!this.triggered)
            {
                // The broadcast carries the result as a double, so it is truncated to int and cast
                // to the enum; a non-matching result leaves matched false.
                GameConsts.BattleResult result = (GameConsts.BattleResult) ((int) data);
                this.matched = result == this.battleResult;
                if (this.matched)
                {
                    this.triggered = true;
                }
            }
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<double>("OnBattleEnd", new Callback<double>(this.OnBattleEnd));
        }

        protected override bool Evaluate()
        {
            return this.matched;
        }

        protected override void Init()
        {
        }
    }
}
