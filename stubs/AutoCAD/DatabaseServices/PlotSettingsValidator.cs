// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.PlotSettingsValidator: keeps the values a plot reads (media, window, plot style).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class PlotSettingsValidator
    {
        public static PlotSettingsValidator Current { get; } = new PlotSettingsValidator();

        public void SetPlotConfigurationName(PlotSettings plotSet, string plotDeviceName, string mediaName)
        {
            plotSet.CanonicalMediaName = mediaName;
        }

        public void SetPlotWindowArea(PlotSettings plotSet, Extents2d plotWindowArea)
        {
            plotSet.PlotWindowArea = plotWindowArea;
        }

        /// <summary>
        /// Empty, as are the next two: plot type, scale and centering are dropped, though AutoCAD
        /// stores them.
        /// </summary>
        public void SetPlotType(PlotSettings plotSet, PlotType plotType)
        {
        }

        public void SetStdScaleType(PlotSettings plotSet, StdScaleType scaleType)
        {
        }

        public void SetPlotCentered(PlotSettings plotSet, bool isCentered)
        {
        }

        public void SetCurrentStyleSheet(PlotSettings plotSet, string styleSheetName)
        {
            plotSet.CurrentStyleSheet = styleSheetName;
        }
    }
}
