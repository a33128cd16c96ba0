// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.FileOpenMode.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum FileOpenMode
    {
        OpenTryForReadShare = 0,
        OpenForReadAndReadShare = 1,
        OpenForReadAndWriteNoShare = 2,
        OpenForReadAndAllShare = 3
    }
}
