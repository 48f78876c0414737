namespace FSMDefinition
{
    /// <summary>
    /// Team ids are plain ints (FightableCharacter.characterTeam, MonsterSpawner.monsterTeam);
    /// Invalid marks a character in no team.
    /// </summary>
    public static class CharacterTeam
    {
        public const int Invalid = -1;
    }
}
