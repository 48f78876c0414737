// The game's own animation state of namespace AIBehavior: a clip and how to play it, handed to the animation callback.
using UnityEngine;

namespace AIBehavior
{
	/// <summary>
	/// A component beside the states; name is the clip name, so several can share one object.
	/// </summary>
	public class AIAnimationState : MonoBehaviour
	{
		public new string name;
		public float speed = 1.0f;
		public WrapMode animationWrapMode = WrapMode.Default;
		public bool specifyTransitionTime;
		public float transitionTime = 0.3f;
	}
}
