// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.StdScaleType.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum StdScaleType
    {
        ScaleToFit
    }
}
