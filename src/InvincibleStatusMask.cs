using System;

[Flags]
public enum InvincibleStatusMask
{
    /// <summary>
    /// Single bits from 1 to 32, so statuses combine. All six together make 63.
    /// </summary>
    InjureImmune        = 1,    // 伤害免疫
    StatusEffectImmune  = 1<<1, // 状态效果免疫
    Parry               = 1<<2, // 弹反
    Invincible          = 1<<3, // 完全无敌状态
    Machine             = 1<<4, // 机械单位
    DebuffImmnue        = 1<<5  // 免疫负面状态
}
