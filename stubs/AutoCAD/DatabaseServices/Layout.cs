// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.Layout: a named space with its plot settings.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Layout : PlotSettings
    {
        internal Layout(string layoutName, ObjectId blockTableRecordId, bool modelType) : base(modelType)
        {
            LayoutName = layoutName;
            BlockTableRecordId = blockTableRecordId;
        }

        public string LayoutName { get; set; }

        public ObjectId BlockTableRecordId { get; }
    }
}
