// Namespaces of plug-ins that the scripts import and never use (a games SDK, localization and the
// engine's ads); each holds one empty type so that the imports resolve.
namespace tabtale.TTPlugins
{
    internal static class Unused { }
}

namespace SmartLocalization
{
    internal static class Unused { }
}

namespace UnityEngine.Advertisements
{
    internal static class Unused { }
}
