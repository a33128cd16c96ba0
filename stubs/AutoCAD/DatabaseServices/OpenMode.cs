// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.OpenMode.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }
}
