// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.Extents3d: a bounding box.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }

        /// <summary>The box of the points.</summary>
        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            return new Extents3d(new Point3d(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)), new Point3d(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)));
        }
    }
}
