// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.AttributeCollection: the attributes of a block reference.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class AttributeCollection : IEnumerable<ObjectId>
    {
        private readonly List<AttributeReference> attributes = new List<AttributeReference>();

        public int Count { get { return attributes.Count; } }

        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            attributes.Add(attribute);
            return attribute.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return attributes.ConvertAll(a => a.ObjectId).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
