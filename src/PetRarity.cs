/// <summary>
/// Pet rarity grades numbered from S at 0 through C at 3.
/// </summary>
public enum PetRarity
{
    S,
    A,
    B,
    C
}
