// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.DBObject: an object of a drawing, held in memory.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class DBObject : IDisposable
    {
        public ObjectId ObjectId { get { return new ObjectId(this); } }

        public void Dispose()
        {
        }
    }
}
