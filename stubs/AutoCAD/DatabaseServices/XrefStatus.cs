// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.XrefStatus.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum XrefStatus
    {
        Resolved,
        FileNotFound
    }
}
