// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.PlotType.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum PlotType
    {
        Display = 0,
        Extents = 1,
        Limits = 2,
        View = 3,
        Window = 4,
        Layout = 5
    }
}
