/*
 * Lists the animation systems an AI character can use, with Auto as the zero default.
 */
namespace AIBehavior
{
	public enum AnimationType {
		Auto,
		Mecanim,	//Unity3d新版动画系统,使用Animator
		Legacy,		//Unity3d老版动画系统,使用Animation
		TwoD
	}
}
