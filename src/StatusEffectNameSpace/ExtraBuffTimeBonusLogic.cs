/*
 * Publishes a time bonus for one named buff on the character, registered under the status effect's
 * name from start to finish. TimeBonusBuffData holds the buff name and its bonus.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class TimeBonusBuffData
    {
        public string buffName;
        public float bonus;
    }

    public class ExtraBuffTimeBonusLogic : CharacterBaseLogic
    {
        public string extraBuffName;
        public float extraBuffTimeBonus;
        /// <summary>
        /// The starting bonus: effectData's value when present, otherwise extraBuffTimeBonus.
        /// OnAccumulate uses it as the growth factor for each stack.
        /// </summary>
        float initTimeBonus;

        /// <summary>
        /// The same object is passed to the character on start, and OnAccumulate changes its bonus
        /// in place without registering again.
        /// </summary>
        TimeBonusBuffData curData = new TimeBonusBuffData();

        public override void OnStart()
        {
            initTimeBonus = extraBuffTimeBonus;

            if (statusEffect.effectData != null)
            {
                initTimeBonus = statusEffect.effectData.extraBuffTimeBonus;
            }

            curData.buffName = extraBuffName;
            curData.bonus = initTimeBonus;
            character.RegisterExtraBuffTimeBonusRef(statusEffect.name, curData);
        }

        public override void OnFinish()
        {
            character.UnregisterExtraBuffTimeBonusRef(statusEffect.name);            
        }

        public override bool OnUpdate()
        {
            return true;
        }

        public override void OnAccumulate()
        {
            base.OnAccumulate();

            // Each stack multiplies the bonus by 1 + |initial| and floors it at -1. For example,
            // 0.2 becomes 0.24 and then 0.288, while -0.5 becomes -0.75 and then -1.
            curData.bonus = Mathf.Max(-1f,curData.bonus * (1f + Mathf.Abs(initTimeBonus)));
        }
    }
}
