// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.PlotSettings: the settings of one plot, in memory.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class PlotSettings : DBObject
    {
        public PlotSettings(bool modelType)
        {
            ModelType = modelType;
        }

        internal bool ModelType { get; private set; }
        internal string CanonicalMediaName { get; set; }
        internal Extents2d PlotWindowArea { get; set; }
        internal string CurrentStyleSheet { get; set; }
    }
}
