// Stand-in for the namespaces of other mods and libraries that the scripts import but take nothing from (BepInEx, Sodalite, SteamVR, FinalIK and others), written for this project's scripts to build; not those libraries' code.
// A namespace exists for a using directive only when it holds a type, so each holds one internal marker.

namespace BepInEx
{
    internal static class NamespaceMarker
    {
    }
}

namespace BepInEx.Configuration
{
    internal static class NamespaceMarker
    {
    }
}

namespace H3VRUtils.Flags
{
    internal static class NamespaceMarker
    {
    }
}

namespace OpenScripts2
{
    internal static class NamespaceMarker
    {
    }
}

namespace OtherLoader
{
    internal static class NamespaceMarker
    {
    }
}

namespace RootMotion
{
    internal static class NamespaceMarker
    {
    }
}

namespace RootMotion.FinalIK
{
    internal static class NamespaceMarker
    {
    }
}

namespace Sodalite.Api
{
    internal static class NamespaceMarker
    {
    }
}

namespace Sodalite.ModPanel
{
    internal static class NamespaceMarker
    {
    }
}

namespace Sodalite.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Sodalite.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Sodalite.UiWidgets
{
    internal static class NamespaceMarker
    {
    }
}

namespace Unity
{
    internal static class NamespaceMarker
    {
    }
}

namespace Valve.VR
{
    internal static class NamespaceMarker
    {
    }
}

namespace Valve.VR.InteractionSystem
{
    internal static class NamespaceMarker
    {
    }
}

namespace wind
{
    internal static class NamespaceMarker
    {
    }
}
