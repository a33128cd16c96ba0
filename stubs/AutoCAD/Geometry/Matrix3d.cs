// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Matrix3d: a transform (carried, not computed).
namespace Autodesk.AutoCAD.Geometry
{
    public struct Matrix3d
    {
        public static Matrix3d Identity { get { return new Matrix3d(); } }
    }
}
