// Stand-in for AutoCAD's Autodesk.AutoCAD.PlottingServices.PlotInfoValidator: every plot info is taken as valid.
namespace Autodesk.AutoCAD.PlottingServices
{
    public class PlotInfoValidator
    {
        public MatchingPolicy MediaMatchingPolicy { get; set; }

        public void Validate(PlotInfo info)
        {
        }
    }
}
