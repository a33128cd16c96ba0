// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.ObjectId: a handle to an object held in memory.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct ObjectId
    {
        internal ObjectId(object target)
        {
            Target = target;
        }

        internal object Target { get; }

        internal bool IsNull { get { return Target == null; } }

        public static ObjectId Null { get { return new ObjectId(null); } }

        /// <summary>The object itself (AutoCAD opens it in the top transaction).</summary>
        public DBObject GetObject(OpenMode mode)
        {
            return (DBObject)Target;
        }
    }
}
