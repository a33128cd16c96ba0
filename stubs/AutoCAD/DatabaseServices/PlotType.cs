// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.PlotType.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum PlotType
    {
        Window
    }
}
