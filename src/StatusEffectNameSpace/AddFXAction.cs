/*
 * Plays the configured effect on the target character through FXManager, but only when it reports
 * itself valid; otherwise the action does nothing.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class AddFXAction : LogicActionBase
    {
        public BaseFX fx;

        protected override void Execute(FightableCharacter character, ActionArgs args)
        {
            if (fx.IsValid())
            {
                FXManager.Instance.Play(fx.ExportFXInfo(character.gameObject));
            }
        }
    }
}
