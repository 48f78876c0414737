using UnityEngine;

namespace TapjoyUnity.Internal
{
	/// <summary>
	/// Used to initialize the plugin early in application creation
	/// This is required to handle pending callbacks from the Tapjoy SDK
	/// </summary>
	public sealed class TapjoyUnityInit : MonoBehaviour {
		
		static bool initialized = false;
		void Awake()
		{
			// The static flag makes Install run once, even when several instances wake.
			if (!initialized)
			{
				initialized = true;
				ApiBindingAndroid.Install();
			}
		}
	}
}
