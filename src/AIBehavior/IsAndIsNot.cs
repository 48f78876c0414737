/*
 * A two-value switch, Is or IsNot, where Is is zero and therefore the default.
 */
namespace AIBehavior
{
	public enum IsAndIsNot{
		Is, IsNot
	}
}
