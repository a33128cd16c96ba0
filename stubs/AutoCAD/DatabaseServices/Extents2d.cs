// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.Extents2d: a window in the plane.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Extents2d
    {
        public Extents2d(Point2d min, Point2d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point2d MinPoint { get; }
        public Point2d MaxPoint { get; }
    }
}
