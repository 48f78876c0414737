using UnityEngine;

namespace TapjoyUnity
{
	/// <summary>
	/// Sample script to demonstrate how to set your Tapjoy listeners to receive callbacks.
	/// </summary>
	public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
	{
		/// <summary>
		/// Gets the user ID of a Fyber offerwall publisher plugin.
		/// </summary>
		/// <returns>Fyber user ID.</returns>
		public override string GetFyberUserId()
		{
            // Returns an empty string rather than null; return the real ID here instead.
            return string.Empty;
		}


	}
}
