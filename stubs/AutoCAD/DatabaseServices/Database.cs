// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.Database: a drawing held in memory.
// No DWG format: SaveAs writes, and ReadDwgFile reads back, what the drawing holds in the
// stand-in's own plain form (DrawingFile): blocks with their entities, model and paper space,
// external references. A file not in that form (a blank template) reads as an empty drawing.
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Database : IDisposable
    {
        /// <summary>External references of this drawing: block name and stored path.</summary>
        internal List<XrefGraphNode> Xrefs { get; } = new List<XrefGraphNode>();

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
        }

        public string Filename { get; private set; } = "";

        /// <summary>The version the drawing was read in; a new drawing has the newest the plug-in names.</summary>
        public DwgVersion OriginalFileVersion { get; private set; } = DwgVersion.AC1032;

        /// <summary>What the drawing held when last read or saved; null for a drawing never read or saved.</summary>
        private string heldContent;

        /// <summary>Whether the drawing differs from what it held when last read or saved (a new one: from an empty drawing).</summary>
        internal bool IsModified
        {
            get { return DrawingFile.Content(this) != (heldContent ?? DrawingFile.Content(new Database(false, true))); }
        }

        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            OriginalFileVersion = DrawingFile.Read(this, fileName);
            Filename = Path.GetFullPath(fileName);
            heldContent = DrawingFile.Content(this);
        }

        /// <summary>Resolves each reference against its stored path, then beside the drawing.</summary>
        public void ResolveXrefs(bool useThreadEngine, bool doNewOnly)
        {
            foreach (XrefGraphNode node in Xrefs)
            {
                string path = node.PathName ?? "";
                if (!File.Exists(path) && Filename.Length > 0)
                {
                    path = Path.Combine(Path.GetDirectoryName(Filename), Path.GetFileName(path));
                }
                node.XrefStatus = File.Exists(path) ? XrefStatus.Resolved : XrefStatus.FileNotFound;
                node.Database = null;
                if (node.XrefStatus == XrefStatus.Resolved)
                {
                    node.Database = new Database(false, true);
                    node.Database.ReadDwgFile(path, FileOpenMode.OpenForReadAndAllShare, true, "");
                }
            }
        }

        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts)
        {
            List<XrefGraphNode> nodes = new List<XrefGraphNode> { new XrefGraphNode { Name = Path.GetFileNameWithoutExtension(Filename), Database = this } };
            nodes.AddRange(Xrefs);
            return new XrefGraph(nodes);
        }

        /// <summary>
        /// The bound references become part of the drawing: each one's block takes the model space
        /// of its resolved drawing and is no longer a reference.
        /// </summary>
        public void BindXrefs(ObjectIdCollection xrefIds, bool insertBind)
        {
            foreach (XrefGraphNode node in Xrefs.FindAll(n => xrefIds.Contains(n.BlockTableRecordId)))
            {
                BlockTableRecord record = (BlockTableRecord)node.BlockTableRecordId.Target;
                if (node.Database != null)
                {
                    TakeContent(record, node.Database);
                }
                record.PathName = "";
                record.IsFromExternalReference = false;
                record.IsFromOverlayReference = false;
            }
            Xrefs.RemoveAll(node => xrefIds.Contains(node.BlockTableRecordId));
        }

        public void SaveAs(string fileName, DwgVersion version)
        {
            DrawingFile.Write(this, fileName, version);
            Filename = Path.GetFullPath(fileName);
            heldContent = DrawingFile.Content(this);
            SaveComplete?.Invoke(this, new DatabaseIOEventArgs(Filename));
        }

        /// <summary>Raised after each save, with the file saved to.</summary>
        public event DatabaseIOEventHandler SaveComplete;

        public void Dispose()
        {
        }

        private BlockTable blockTable;

        /// <summary>The block table in memory: model space, paper space and the blocks added in this session.</summary>
        public ObjectId BlockTableId
        {
            get
            {
                if (blockTable == null)
                {
                    blockTable = new BlockTable();
                }
                return blockTable.ObjectId;
            }
        }

        public TransactionManager TransactionManager { get; } = new TransactionManager();

        private string currentSpace = BlockTableRecord.ModelSpace;

        /// <summary>Model space, or paper space while a layout is current.</summary>
        public ObjectId CurrentSpaceId { get { return ((BlockTable)BlockTableId.Target)[currentSpace]; } }

        internal void SetCurrentSpace(string spaceName)
        {
            currentSpace = spaceName;
        }

        /// <summary>Defines the block blockName from the source drawing's model space.</summary>
        public ObjectId Insert(string blockName, Database source, bool preserveSourceDatabase)
        {
            BlockTable table = (BlockTable)BlockTableId.Target;
            if (table.Has(blockName))
            {
                return table[blockName];
            }
            BlockTableRecord record = new BlockTableRecord { Name = blockName };
            TakeContent(record, source);
            return table.Add(record);
        }

        /// <summary>
        /// Appends the source's model space entities (by reference) to record, with its extents,
        /// and adds the source's blocks this drawing lacks.
        /// </summary>
        private void TakeContent(BlockTableRecord record, Database source)
        {
            BlockTable table = (BlockTable)BlockTableId.Target;
            BlockTable sourceTable = (BlockTable)source.BlockTableId.Target;
            foreach (ObjectId id in sourceTable)
            {
                BlockTableRecord block = (BlockTableRecord)id.Target;
                if (!block.Name.StartsWith("*") && !block.IsFromExternalReference && block.Name != record.Name && !table.Has(block.Name))
                {
                    table.Add(block);
                }
            }
            BlockTableRecord sourceSpace = (BlockTableRecord)sourceTable[BlockTableRecord.ModelSpace].Target;
            foreach (ObjectId id in sourceSpace)
            {
                record.AppendEntity((Entity)id.Target);
            }
            record.Extents = sourceSpace.Bounds;
        }

        /// <summary>An external reference to the drawing at path, as the block blockName.</summary>
        public ObjectId AttachXref(string fileName, string blockName)
        {
            return AddXref(fileName, blockName, false);
        }

        public ObjectId OverlayXref(string fileName, string blockName)
        {
            return AddXref(fileName, blockName, true);
        }

        internal ObjectId AddXref(string fileName, string blockName, bool overlay)
        {
            BlockTable table = (BlockTable)BlockTableId.Target;
            BlockTableRecord record = new BlockTableRecord { Name = blockName, PathName = fileName, IsFromExternalReference = true, IsFromOverlayReference = overlay };
            ObjectId id = table.Add(record);
            Xrefs.Add(new XrefGraphNode { Name = blockName, BlockTableRecordId = id, PathName = fileName, XrefStatus = File.Exists(fileName) ? XrefStatus.Resolved : XrefStatus.FileNotFound });
            return id;
        }

        private List<Layout> layouts;

        /// <summary>The layouts of the drawing: "Model" (model space) and "布局1" (paper space).</summary>
        internal List<Layout> Layouts
        {
            get
            {
                if (layouts == null)
                {
                    BlockTable table = (BlockTable)BlockTableId.Target;
                    layouts = new List<Layout>
                    {
                        new Layout("Model", table[BlockTableRecord.ModelSpace], true),
                        new Layout("布局1", table[BlockTableRecord.PaperSpace], false)
                    };
                }
                return layouts;
            }
        }

        internal string CurrentLayoutName { get; set; } = "Model";
    }
}
