/*
 * Effect binding modes for AI, a different member set from the global FXBindType.
 */
namespace AIBehavior
{
	public enum FXBindType{
		Actor, ActorOnce, Bone, OnGround, None
	}
}
