// Stand-in for Unity namespaces that src/ names in using directives but takes no type from (UI, EventSystems, Assertions, Rendering, SocialPlatforms.GameCenter).
// A namespace reaches another assembly only through a type in it, hence one internal marker type each.
namespace UnityEngine.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.EventSystems
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Rendering
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    internal static class NamespaceMarker
    {
    }
}
