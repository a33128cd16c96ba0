// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.BlockTableRecord: a block (or a space) and its entities, in memory.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        private readonly List<Entity> entities = new List<Entity>();

        public string Name { get; set; }

        /// <summary>The layout of a space: here the space itself stands for it.</summary>
        public ObjectId LayoutId { get { return ObjectId; } }

        public ObjectId AppendEntity(Entity entity)
        {
            entities.Add(entity);
            return entity.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return entities.ConvertAll(e => e.ObjectId).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>The stored path of an external reference.</summary>
        public string PathName { get; set; } = "";

        public bool IsFromExternalReference { get; internal set; }

        public bool IsFromOverlayReference { get; internal set; }
    }
}
