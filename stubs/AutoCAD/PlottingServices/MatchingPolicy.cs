// Stand-in for AutoCAD's Autodesk.AutoCAD.PlottingServices.MatchingPolicy.
namespace Autodesk.AutoCAD.PlottingServices
{
    public enum MatchingPolicy
    {
        MatchEnabled
    }
}
