// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput.PromptPointResult.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public class PromptPointResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }

        public Point3d Value { get; }
    }
}
