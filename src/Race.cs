/// <summary>
/// Race ids 0 to 7, with None as the zero default.
/// </summary>
public enum Race
{
	None	= 0,
	Human	= 1,
	Death	= 2,
	Plant	= 3,
	Demon	= 4,
	Animal	= 5,
	Element	= 6,
	Hero	= 7
}
