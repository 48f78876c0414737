/// <summary>
/// Key states start at KeyDown = 1; battle key numbers are sparse (Attack 5, Skill1 8, Move 13),
/// and KeyCount ends at 16.
/// </summary>
public enum BattleKeyState
{
	KeyDown = 1,
	KeyUp
}

public enum BattleKeyType
{
	Attack = 5,
	Skill1 = 8,
	Skill2,
	Skill3,
	Dodge,
	Move = 13,
	Skill4,
	Fury,
	KeyCount
}
