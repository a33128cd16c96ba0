// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.AttributeReference: a tag and its text.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class AttributeReference : Entity
    {
        public string Tag { get; set; }

        public string TextString { get; set; }
    }
}
