/// <summary>
/// Player gender starts at 1, so a zero default matches no member.
/// </summary>
public enum PlayerGender
{
	Man = 1,
	Woman = 2
}
