/*
 * Declares Default, Any and All as distance negotiation modes, with Default as zero.
 */
namespace AIBehavior
{
	public enum DistanceNegotiation{
		Default,
		Any,
		All
	}
}
