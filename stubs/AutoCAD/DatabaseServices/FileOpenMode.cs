// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.FileOpenMode.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum FileOpenMode
    {
        OpenForReadAndAllShare
    }
}
