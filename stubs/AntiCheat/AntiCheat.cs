// Stand-in for CodeStage Anti-Cheat Toolkit: src only names its namespaces in using lines.
namespace CodeStage.AntiCheat.ObscuredTypes
{
}

namespace CodeStage.AntiCheat.Common
{
}

namespace CodeStage.AntiCheat.Detectors
{
}

namespace CodeStage.AntiCheat.Storage
{
}
