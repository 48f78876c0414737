/*
 * Base for logic that may trigger only once per cooldown. IsAvailable adds a check that Time.time
 * has reached targetTime. OnTriggered, which subclasses call when they act, moves targetTime
 * logicCooldownTime seconds ahead.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public abstract class CharacterCooldownLogic : CharacterBaseLogic
    {
        public float logicCooldownTime = 1f;

        float targetTime;

        public bool startWithCooldown;

        public override void OnStart()
        {
            if (statusEffect.effectData != null)
            {
                // effectData's cooldown replaces the value set on the component.
                logicCooldownTime = statusEffect.effectData.logicCooldownTime;
            }

            // With startWithCooldown the first trigger waits a full cooldown; otherwise a
            // targetTime of 0 makes the logic available at once.
            if (startWithCooldown)
            {
                ResetCooldown();
            }
            else
            {
                targetTime = 0;
            }
        }

        public override bool OnUpdate()
        {
            return true;
        }

        public override void OnFinish()
        {

        }

        public override bool IsAvailable()
        {
            return base.IsAvailable() && IsCooldownFinished();
        }

        protected virtual void OnTriggered()
        {
            ResetCooldown();
        }

        protected bool IsCooldownFinished()
        {
            return Time.time >= targetTime;
        }

        void ResetCooldown()
        {
            // Example: a cooldown of 1.5 set at time 10 blocks triggers until time 11.5.
            targetTime = Time.time + logicCooldownTime;
        }
    }
}
