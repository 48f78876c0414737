/// <summary>
/// Gender codes with UNKNOW as 0, so default values read as UNKNOW.
/// </summary>
public enum Gender
{
	UNKNOW = 0,
	MALE = 1,
	FEMALE = 2,
}
