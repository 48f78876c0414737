/// <summary>
/// Monster contract: initialized with a spawner, an id and a template, and queried for its
/// character, id, type and level.
/// </summary>
public interface IMonster
{
    void Init(MonsterSpawner spawner, int monsterID, IMonster template);
    FightableCharacter GetCharacter();

    int GetMonsterID();
    string GetMonsterType();
    int GetLevel();
}
