// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.BlockReference: an inserted block, in memory.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position;
            BlockTableRecord = blockTableRecord;
            GeometricExtents = new Extents3d(position, position);
        }

        public Point3d Position { get; set; }

        public ObjectId BlockTableRecord { get; private set; }

        public string Name
        {
            get { return BlockTableRecord.Target is BlockTableRecord record ? record.Name : ""; }
        }

        public AttributeCollection AttributeCollection { get; } = new AttributeCollection();

        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);

        /// <summary>Radians.</summary>
        public double Rotation { get; set; }
    }
}
