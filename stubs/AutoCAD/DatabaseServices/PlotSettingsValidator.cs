// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.PlotSettingsValidator: sets the values as given.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class PlotSettingsValidator
    {
        public static PlotSettingsValidator Current { get; } = new PlotSettingsValidator();

        public void SetPlotConfigurationName(PlotSettings plotSet, string plotDeviceName, string mediaName)
        {
            plotSet.PlotConfigurationName = plotDeviceName;
            plotSet.CanonicalMediaName = mediaName;
        }

        public void SetPlotWindowArea(PlotSettings plotSet, Extents2d plotWindowArea)
        {
            plotSet.PlotWindowArea = plotWindowArea;
        }

        public void SetPlotType(PlotSettings plotSet, PlotType plotType)
        {
            plotSet.PlotType = plotType;
        }

        public void SetStdScaleType(PlotSettings plotSet, StdScaleType scaleType)
        {
            plotSet.StdScaleType = scaleType;
        }

        public void SetPlotCentered(PlotSettings plotSet, bool isCentered)
        {
            plotSet.PlotCentered = isCentered;
        }

        public void SetCurrentStyleSheet(PlotSettings plotSet, string styleSheetName)
        {
            plotSet.CurrentStyleSheet = styleSheetName;
        }
    }
}
