// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.PlotSettings: the settings of one plot, in memory.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class PlotSettings : DBObject
    {
        public PlotSettings(bool modelType)
        {
            ModelType = modelType;
        }

        public bool ModelType { get; private set; }
        public string CanonicalMediaName { get; internal set; }
        public Extents2d PlotWindowArea { get; internal set; }
        public string CurrentStyleSheet { get; internal set; }
    }
}
