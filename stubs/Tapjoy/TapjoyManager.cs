// Stand-in for the Tapjoy Unity SDK's TapjoyManager (namespace TapjoyUnity): the component that would relay native SDK messages; none arrive.
using UnityEngine;

namespace TapjoyUnity
{
    public class TapjoyManager : MonoBehaviour
    {
    }
}
