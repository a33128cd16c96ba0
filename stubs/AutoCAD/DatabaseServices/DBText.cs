// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.DBText: a single line of text.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBText : Entity
    {
        public string TextString { get; set; } = "";

        public Point3d Position { get; set; }
    }
}
