// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.BlockTableRecord: a block (or a space) and its entities, in memory.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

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

        internal bool IsFromExternalReference { get; set; }

        internal bool IsFromOverlayReference { get; set; }

        /// <summary>The extents the drawing file gives the block (a frame's sheet), if any.</summary>
        internal Extents3d? Extents { get; set; }

        /// <summary>No rendering: the given extents, else the box of the entities' positions and boxes.</summary>
        internal Extents3d? Bounds
        {
            get
            {
                if (Extents != null)
                {
                    return Extents;
                }
                List<Point3d> points = new List<Point3d>();
                foreach (Entity entity in entities)
                {
                    switch (entity)
                    {
                        case AttributeDefinition d: points.Add(d.Position); break;
                        case DBText t: points.Add(t.Position); break;
                        case BlockReference r: points.Add(r.GeometricExtents.MinPoint); points.Add(r.GeometricExtents.MaxPoint); break;
                    }
                }
                return points.Count == 0 ? null : Extents3d.Of(points);
            }
        }
    }
}
