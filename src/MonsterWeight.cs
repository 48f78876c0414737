/// <summary>
/// Weight tiers with uneven values 0, 30, 100 and 120, so numerically Imm &lt; Max &lt; Med &lt;
/// Min.
/// </summary>
public enum MonsterWeight {
	Imm		= 0,
	Max		= 30,
	Med		= 100,
	Min		= 120
}
