// Stand-in for AutoCAD's Autodesk.AutoCAD.PlottingServices.PlotInfo: what is plotted, and how.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.PlottingServices
{
    public class PlotInfo
    {
        public ObjectId Layout { get; set; }

        public PlotSettings OverrideSettings { get; set; }
    }
}
