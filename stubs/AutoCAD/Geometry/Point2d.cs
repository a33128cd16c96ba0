// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Point2d: a point in the plane.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }
}
