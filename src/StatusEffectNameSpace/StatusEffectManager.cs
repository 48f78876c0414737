/*
 * Holds an array of StatusEffect components and finds them by position or by name, or swaps out
 * the whole array at once.
 */
namespace StatusEffectNameSpace
{
    using System;
    using UnityEngine;

    public class StatusEffectManager : MonoBehaviour
    {
        public GameObject statusEffectsGameObject;
        public StatusEffect[] statusEffects = new StatusEffect[0];

        public StatusEffect[] GetAllStatusEffects()
        {
            return this.statusEffects;
        }

        public StatusEffect GetStatusEffectByIndex(int statusEffectIndex)
        {
            // An index outside the array throws IndexOutOfRangeException.
            return this.statusEffects[statusEffectIndex];
        }

        public StatusEffect GetStatusEffectByName(string statusEffectName)
        {
            foreach (StatusEffect effect in this.statusEffects)
            {
                // Compares against the name field that StatusEffect declares, which hides Unity's
                // object name. The first match wins, and the method gives null when there is none.
                if (effect.name.Equals(statusEffectName))
                {
                    return effect;
                }
            }
            return null;
        }

        public void ReplaceAllStatusEffects(StatusEffect[] newStatusEffects)
        {
            // Stores the caller's array reference itself, so later changes to that array show up
            // here.
            this.statusEffects = newStatusEffects;
        }

        public int statusEffectCount
        {
            get
            {
                return this.statusEffects.Length;
            }
        }
    }
}
