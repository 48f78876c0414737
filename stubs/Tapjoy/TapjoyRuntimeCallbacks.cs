// Stand-in for the Tapjoy Unity SDK's TapjoyRuntimeCallbacks (namespace TapjoyUnity): the overridable hooks the SDK asks; nothing calls them here.
using UnityEngine;

namespace TapjoyUnity
{
    public class TapjoyRuntimeCallbacks : MonoBehaviour
    {
        public virtual string GetFyberUserId()
        {
            return null;
        }
    }
}
