/*
 * Carries a buff's type and HP recovery bonus; Reset sets them back to BuffType.None and zero.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
	// buff 配套数据
    public class BuffAssistData
    {
		public BuffType buffType;
        public float hpRecoveryBonus;
		
		public BuffAssistData()
        {
			
        }

        public void Reset()
        {
            buffType = BuffType.None;            
            hpRecoveryBonus = 0;           
        }
    }
}
