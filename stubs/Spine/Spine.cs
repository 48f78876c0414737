// Stand-in for the Spine runtime (namespace Spine): src only names the namespace in a using line.
namespace Spine
{
}
