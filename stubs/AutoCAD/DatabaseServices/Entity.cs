// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.Entity: a drawn object, held in memory.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Entity : DBObject
    {
        /// <summary>No geometry is computed: the box is the one the entity was given (a block reference computes its own).</summary>
        public virtual Extents3d GeometricExtents { get; set; }

        /// <summary>The layer the entity is on ("0" unless set).</summary>
        public string Layer { get; set; } = "0";
    }
}
