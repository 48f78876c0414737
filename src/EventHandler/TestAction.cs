/*
 * A placeholder action whose Execute only logs a fixed debug message.
 */
using UnityEngine;

namespace EventHandler
{
	public class TestAction : BaseAction
	{
		public int test = 0;

		public override void Execute(EventHandlerHandler eventHandlerHandler)
		{
			Debug.Log("-----------TestAction Execute");
		}
	}
}
