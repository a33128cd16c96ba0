// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.AttributeDefinition: an attribute of a block definition.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class AttributeDefinition : Entity
    {
        public string Tag { get; set; } = "";
        public string TextString { get; set; } = "";
        public bool Constant { get; set; }
        public Point3d Position { get; set; }
    }
}
