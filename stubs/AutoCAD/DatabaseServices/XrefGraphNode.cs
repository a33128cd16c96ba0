// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.XrefGraphNode: one drawing of the xref graph.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class XrefGraphNode
    {
        public string Name { get; internal set; }

        public ObjectId BlockTableRecordId { get; internal set; }

        /// <summary>The referenced drawing; null when it is not resolved.</summary>
        public Database Database { get; internal set; }

        public XrefStatus XrefStatus { get; internal set; }

        /// <summary>The stored path of the referenced drawing.</summary>
        internal string PathName { get; set; }
    }
}
