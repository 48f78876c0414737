namespace AnimationOrTween
{

	/// <summary>
	/// How the tween should behave when the 'enable' condition is triggered.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is 0, so it is the default condition.
		/// </summary>
		DoNothing,				// Do not enable the object
		EnableThenPlay,			// Enable the object and play the animation
		IgnoreDisabledState,	// Play the animation even if the script/object is disabled
	}

	/// <summary>
	/// Tween disabling condition.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// These values equal the matching Direction members: -1 for reverse, 1 for forward, 0 for
		/// neither.
		/// </summary>
		DisableAfterReverse = -1,	// Only if the tween is playing backwards
		DoNotDisable = 0,			// Do not disable this object
		DisableAfterForward = 1,	// Only if the tween is playing forward
	}

	/// <summary>
	/// Direction that the tween should play in.
	/// </summary>

	public enum Direction
	{
		Reverse = -1,	// Play the tween backwards
		Toggle = 0,		// Toggle the direction of the tween -- back and forth
		Forward = 1,	// Play the tween forward
	}
}
