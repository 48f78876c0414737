using UnityEngine;

namespace EventHandler
{
	/// <summary>
	/// Base class for Event Handler Action
	/// </summary>
	public abstract class BaseAction : MonoBehaviour
	{
		public int group = 0;

		/// <summary>
		/// Each subclass defines what the action does; the calling handler is passed in.
		/// </summary>
		public abstract void Execute(EventHandlerHandler eventHandlerHandler);
	}
}
