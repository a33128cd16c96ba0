// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.StdScaleType.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum StdScaleType
    {
        ScaleToFit = 0,
        StdScale1To1 = 16
    }
}
