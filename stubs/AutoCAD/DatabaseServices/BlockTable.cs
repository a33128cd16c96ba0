// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.BlockTable: the block definitions of a drawing, in memory.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BlockTable : DBObject, IEnumerable<ObjectId>
    {
        private readonly List<BlockTableRecord> records = new List<BlockTableRecord>();

        internal BlockTable()
        {
            Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
        }

        public ObjectId this[string name]
        {
            get
            {
                // An unknown name gives ObjectId.Null in this stub, unlike AutoCAD, whose indexer
                // throws; Has is false either way.
                BlockTableRecord record = records.Find(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
                return record == null ? ObjectId.Null : record.ObjectId;
            }
        }

        public bool Has(string name)
        {
            return !this[name].IsNull;
        }

        public ObjectId Add(BlockTableRecord record)
        {
            records.Add(record);
            return record.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return records.ConvertAll(r => r.ObjectId).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
