// Stand-in for AutoCAD's Autodesk.AutoCAD.PlottingServices.PlotFactory.
namespace Autodesk.AutoCAD.PlottingServices
{
    public static class PlotFactory
    {
        public static PlotEngine CreatePublishEngine()
        {
            return new PlotEngine();
        }
    }
}
