using UnityEngine;
using BehaviorSignal;

namespace StatusEffectNameSpace
{
    /// <summary>
    /// Override the invincible status of the character that owns the status effect.
    /// </summary>
    public class OverrideInvincibleLogic : CharacterBaseLogic
    {
        [EnumFlag]
        public InvincibleStatusMask invincibleStatus;

        public override void OnStart()
        {
            // The override is set again on every update.
            character.OverrideInvincibleStatus(invincibleStatus);
        }

        public override void OnFinish()
        {
            // Finish returns to the character's own invincible status rather than clearing flags.
            character.RestoreInvinbleStatus();
        }

        public override bool OnUpdate()
        {
            character.OverrideInvincibleStatus(invincibleStatus);
            return true;
        }
    }
}
