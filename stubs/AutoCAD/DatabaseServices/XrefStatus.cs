// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.XrefStatus.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum XrefStatus
    {
        NotAnXref = 0,
        Resolved = 1,
        Unloaded = 2,
        Unreferenced = 3,
        FileNotFound = 4,
        Unresolved = 5
    }
}
