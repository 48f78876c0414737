/// <summary>
/// Chooses which character to pick: closest, farthest or random.
/// </summary>
public enum CharacterFindMode
{
	Closest,
	Farthest,
	Random
}
