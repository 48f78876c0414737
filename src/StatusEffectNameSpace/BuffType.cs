namespace StatusEffectNameSpace
{
    /// <summary>
    /// Where a buff came from, so a whole source can be removed at once (RemoveBuffs). None is
    /// the default for buffs added by states, projectiles and remote sync.
    /// </summary>
    public enum BuffType
    {
        None,
        PlayerSkillBuff,
        GuardianPetBuff,
    }
}
