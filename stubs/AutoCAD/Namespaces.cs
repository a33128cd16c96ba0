// Stand-in for AutoCAD's COM interop, layer manager and colour namespaces: the plug-in imports
// them but calls nothing in them, so each holds only a marker.
namespace Autodesk.AutoCAD.Interop
{
    internal static class NamespaceMarker
    {
    }
}

namespace Autodesk.AutoCAD.Interop.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace Autodesk.AutoCAD.LayerManager
{
    internal static class NamespaceMarker
    {
    }
}

namespace Autodesk.AutoCAD.Colors
{
    internal static class NamespaceMarker
    {
    }
}
