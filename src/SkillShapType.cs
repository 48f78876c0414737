/// <summary>
/// Front is 0, so an unset shape is Front.
/// </summary>
public enum SkillShapType
{
	Front,	//前方
	Range
}
