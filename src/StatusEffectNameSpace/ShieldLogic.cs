/*
 * Gives the character a damage-absorbing pool for as long as the logic runs. OnStart sizes the
 * pool and hooks CounteractDamage into the character's damage corrector. Each damage value then
 * drains the pool before passing on any remainder. OnUpdate keeps the logic alive while the pool
 * lasts and, if limited, while time remains. OnFinish unhooks the corrector.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    // 盾牌
    public class ShieldLogic : CharacterBaseLogic
    {
        // 增加盾牌的数值
        public float value = 0f;
        // 增加盾牌的数值是否为角色的HP百分比
        public bool valueAsPercentage = true;
      
        // 盾牌是否有持续时长
        public bool limitDuration = false;
        // 盾牌持续的时间
        public float duration = 1f;
        
        // 盾牌抵挡的伤害值，为0时表示抵挡了所有伤害
        float damageToCounteract = 0f;
        float time = 0f;

        public override bool doneable { get { return true; } }

        /// <summary>
        /// With config data, the pool is always maxHP times damageCounteraction, and the duration
        /// comes from config; limitDuration still decides whether that duration is enforced.
        /// Without config data, value is a fraction of maxHP or a flat amount. For example, maxHP
        /// 2000 and value 0.1 give 200, and an arena bonus of 0.5 raises that to 300.
        /// </summary>
        public override void OnStart()
        {
            if (statusEffect.effectData != null)//处理参数代码map表
            {
                value = (float)statusEffect.effectData.damageCounteraction;
                valueAsPercentage = true;

                damageToCounteract = (float)character.maxHP * this.value;
                duration = (float)statusEffect.effectData.logicDuration;

            }
            else
            {
                this.damageToCounteract = this.valueAsPercentage ? (float)character.maxHP * this.value : this.value;
                
            }
            // The factor is clamped at zero, so a bonus below -1 leaves an empty pool that ends
            // the shield on the next update.
            damageToCounteract *= Mathf.Max(0f, 1f + (float)character.arenaShieldBonus);
            time = 0f;
            character.damageCorrector += CounteractDamage;
        }
        public override void OnFinish()
        {
            // Must match the subscription in OnStart so the character stops routing damage here
            // once the shield ends.
            character.damageCorrector -= CounteractDamage;
        }
        /// <summary>
        /// Returns false once the pool reaches 0 or, with limitDuration set, once accumulated frame
        /// time reaches duration.
        /// </summary>
        public override bool OnUpdate()
        {
            time += Time.deltaTime;
            return 0 < damageToCounteract && (!limitDuration || time < duration);
        }

        /// <summary>
        /// For example, with a pool of 300, a hit of 120 leaves 180 and returns 0. A following hit
        /// of 250 returns 70 and empties the pool. A hit exactly equal to the pool also empties it
        /// and returns 0.
        /// </summary>
        public float CounteractDamage(float damage)
        {
            if (this.damageToCounteract > damage)
            {
                this.damageToCounteract -= damage;
                return 0;
            }
            if (this.damageToCounteract > 0)
            {
                damage -= this.damageToCounteract;
                this.damageToCounteract = 0;
            }
            return damage;
        }
    }
}
