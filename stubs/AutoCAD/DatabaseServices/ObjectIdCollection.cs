// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class ObjectIdCollection : List<ObjectId>
    {
    }
}
