namespace StatusEffectNameSpace
{
    /// <summary>
    /// Whether an effect helps or harms its owner. StatusController's RemoveAllDebuffs and the
    /// battle-event buff filter (BuffFlag) read it.
    /// </summary>
    public enum StatusEffectType
    {
        Buff,
        Debuff,
    }
}
