/// <summary>
/// Global effect binding modes with Once and rotate-once variants, separate from AIBehavior's
/// FXBindType.
/// </summary>
public enum FXBindType
{
    Actor,
    ActorOnce,
    Bone,
    BoneOnce,
    ActorRotateOnce,
    BoneRotateOnce
}
