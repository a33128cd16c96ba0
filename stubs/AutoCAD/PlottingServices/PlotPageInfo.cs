// Stand-in for AutoCAD's Autodesk.AutoCAD.PlottingServices.PlotPageInfo.
namespace Autodesk.AutoCAD.PlottingServices
{
    public class PlotPageInfo
    {
    }
}
