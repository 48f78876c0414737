// Stand-in for the Tapjoy Unity SDK's ApiBindingAndroid (namespace TapjoyUnity.Internal): the Android binding; there is no native side to bind to.
namespace TapjoyUnity.Internal
{
    public static class ApiBindingAndroid
    {
        public static void Install()
        {
        }
    }
}
