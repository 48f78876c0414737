using System;

namespace StatusEffectNameSpace
{
    /// <summary>
    /// Kind of state a character enters (FightableCharacter.onNewState). Conditions test it as a
    /// mask, where 0 means "any"; WAITING is the empty value ConditionArgs resets to.
    /// </summary>
    [Flags]
    public enum StateFlag
    {
        WAITING = 0,
        AttackState = 1 << 0,
    }
}
