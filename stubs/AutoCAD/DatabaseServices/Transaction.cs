// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.Transaction: objects are reached in memory.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return (DBObject)id.Target;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        public void Commit()
        {
        }

        /// <summary>
        /// Uncommitted changes stay; AutoCAD's Dispose aborts them.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
