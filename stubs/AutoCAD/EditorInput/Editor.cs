// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput.Editor: the command line of a document.
// There is no pointing device: a point prompt answers the origin, an entity prompt the entity
// of an allowed class added last to the current space (Error when there is none).
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        private readonly Database database;

        internal Editor(Database database)
        {
            this.database = database;
        }

        public PromptPointResult GetPoint(string message)
        {
            return new PromptPointResult(PromptStatus.OK, Point3d.Origin);
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            BlockTableRecord space = (BlockTableRecord)database.CurrentSpaceId.Target;
            ObjectId picked = space.Cast<ObjectId>().LastOrDefault(id => options.AllowedClasses.Count == 0 || options.AllowedClasses.Any(t => t.IsInstanceOfType(id.Target)));
            return picked.IsNull ? new PromptEntityResult(PromptStatus.Error, ObjectId.Null) : new PromptEntityResult(PromptStatus.OK, picked);
        }
    }
}
