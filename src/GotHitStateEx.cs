/*
 * Hit state whose state named "Injury" plays its animation faster or slower according to the
 * character's injuryTimeBonus.
 */
using UnityEngine;

public class GotHitStateEx : CharacterBaseState {
    private const float MAX_SPEED_ENHANCEMENT = 100f;


    public override float GetAnimationSpeedEnhancement() {
        float ret = base.GetAnimationSpeedEnhancement();
        if (name == "Injury" && fightableCharacter != null) {
            float time = 1f + fightableCharacter.injuryTimeBonus;
            if (time <= 0f) {
                ret += MAX_SPEED_ENHANCEMENT;
            } else {
                // Time 1 + bonus maps to extra speed 1/time − 1, capped at 100: bonus −0.5 adds 1,
                // bonus 0.25 adds −0.2, and bonus ≤ −1 adds the full 100.
                ret += Mathf.Min(MAX_SPEED_ENHANCEMENT, 1f / time - 1f);
            }
        }
        return ret;
    }
}
