// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.BlockReference: an inserted block, in memory.
using System;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position;
            BlockTableRecord = blockTableRecord;
        }

        /// <summary>No rendering: the block's extents scaled, rotated and moved to the position.</summary>
        public override Extents3d GeometricExtents
        {
            get
            {
                // A block with no known bounds gives a zero-size box at Position in this stub;
                // AutoCAD instead derives the box from the block's actual geometry.
                Extents3d? bounds = BlockTableRecord.Target is BlockTableRecord record ? record.Bounds : null;
                if (bounds == null)
                {
                    return new Extents3d(Position, Position);
                }
                Point3d min = bounds.Value.MinPoint, max = bounds.Value.MaxPoint;
                double cos = Math.Cos(Rotation), sin = Math.Sin(Rotation);
                return Extents3d.Of(new[] { (min.X, min.Y), (max.X, min.Y), (min.X, max.Y), (max.X, max.Y) }.Select(c =>
                {
                    double x = c.Item1 * ScaleFactors.X, y = c.Item2 * ScaleFactors.Y;
                    return new Point3d(Position.X + x * cos - y * sin, Position.Y + x * sin + y * cos, Position.Z);
                }));
            }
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
