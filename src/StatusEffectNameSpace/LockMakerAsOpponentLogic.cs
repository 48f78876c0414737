/*
 * Locks the character onto the effect's maker as its opponent while the effect runs, and clears
 * the lock with null on finish. The maker is null when the effect has none.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class LockMakerAsOpponentLogic : CharacterBaseLogic
    {
        public override void OnStart()
        {
            character.SetLockedOppponent(maker);
        }

        public override void OnFinish()
        {
            character.SetLockedOppponent(null);
        }

        public override bool OnUpdate()
        {
            return true;
        }
    }
}
