// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Point3d: a point in space.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Point3d Origin { get { return new Point3d(0, 0, 0); } }
    }
}
