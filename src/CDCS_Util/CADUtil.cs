/*
 * Wraps the AutoCAD work the plugin needs. This covers a status-bar progress meter kept in one
 * static field, reading unopened drawings for xrefs and frame attributes, binding xrefs and saving
 * in a chosen format, inserting a drawing frame with filled attributes, plot settings, and
 * opening, activating and closing documents by path. Progress calls run in the order Start, then
 * any number of position updates, then Stop; updates before Start or after Stop do nothing.
 * Opening, activating and closing all find documents through GetOpenDocument, which compares local
 * paths ignoring case.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using CDCD_JasonSerielData;

namespace CDCS_Util
{
    /// <summary>
    /// AutoCAD的处理
    /// </summary>
    public static class CADUtil
    {
        /// <summary>
        /// Shared by the three progress methods and null whenever no meter is running.
        /// </summary>
        private static ProgressMeter progressMeter;

        /// <summary>
        /// 状态栏进度条：开始
        /// </summary>
        public static void StartBarProgress(string caption, int max, int start)
        {
            // The limit is set before Start, and the start position is reached by stepping; for
            // example, max 100 with start 20 steps the meter 20 times.
            progressMeter = new ProgressMeter();
            progressMeter.SetLimit(max);
            progressMeter.Start(caption);
            SetBarProgressCurPos(start);
        }

        /// <summary>
        /// 状态栏进度条：前进到pos
        /// </summary>
        public static void SetBarProgressCurPos(int pos)
        {
            // MeterProgress moves one step at a time, so the loop runs until Position reaches pos;
            // a pos at or below the current position does nothing, so the meter never moves back.
            while (progressMeter != null && progressMeter.Position < pos)
            {
                progressMeter.MeterProgress();
            }
        }

        /// <summary>
        /// 状态栏进度条：结束
        /// </summary>
        public static void StopShowBarProgress()
        {
            if (progressMeter != null)
            {
                progressMeter.Stop();
                progressMeter.Dispose();
                // Clearing the field turns later position updates into no-ops.
                progressMeter = null;
            }
        }

        /// <summary>
        /// 读取未打开的图纸的外部参照（块名、保存的路径）
        /// </summary>
        public static List<XrefData> GetDwgXrefFielList(string dwgPath)
        {
            List<XrefData> xrefList = new List<XrefData>();
            // A side database with no default drawing and no document, so the file is read without
            // opening it in the editor.
            using (Database db = new Database(false, true))
            {
                // OpenForReadAndAllShare lets other processes keep the file open while it is read.
                db.ReadDwgFile(FileUtil.ToLocalPath(dwgPath), FileOpenMode.OpenForReadAndAllShare, true, "");
                XrefGraph graph = db.GetHostDwgXrefGraph(false);
                // Node 0 of the graph is the host drawing itself, so the loop starts at 1; a
                // drawing with two xrefs has NumNodes 3 and yields two entries.
                for (int i = 1; i < graph.NumNodes; i++)
                {
                    XrefGraphNode node = graph.GetXrefNode(i);
                    // A node with no loaded Database records an empty path instead of throwing.
                    xrefList.Add(new XrefData { xrefName = node.Name, xrefPathName = node.Database == null ? "" : node.Database.Filename });
                }
            }
            return xrefList;
        }

        /// <summary>
        /// 绑定图纸的外部参照，按指定版本另存为target。成功时返回""，否则返回错误信息
        /// </summary>
        public static string BindXrefFiles(string dwgPath, string target, DwgVersion dwgVersion)
        {
            try
            {
                using (Database db = new Database(false, true))
                {
                    db.ReadDwgFile(FileUtil.ToLocalPath(dwgPath), FileOpenMode.OpenForReadAndAllShare, true, "");
                    // Resolving loads the xrefs, so each node's status reflects whether its file
                    // was found.
                    db.ResolveXrefs(false, false);
                    XrefGraph graph = db.GetHostDwgXrefGraph(false);
                    ObjectIdCollection xrefIds = new ObjectIdCollection();
                    for (int i = 1; i < graph.NumNodes; i++)
                    {
                        XrefGraphNode node = graph.GetXrefNode(i);
                        // One unresolved xref stops the whole bind and returns its name, and
                        // target is not written.
                        if (node.XrefStatus != XrefStatus.Resolved)
                        {
                            return "参照文件未找到：" + node.Name;
                        }
                        xrefIds.Add(node.BlockTableRecordId);
                    }
                    // With no xrefs the bind is skipped, so a plain drawing is simply saved again
                    // in the chosen version.
                    if (xrefIds.Count > 0)
                    {
                        db.BindXrefs(xrefIds, true);
                    }
                    // Saving to target leaves the source drawing file as it was.
                    db.SaveAs(FileUtil.ToLocalPath(target), dwgVersion);
                }
                return "";
            }
            catch (System.Exception ex)
            {
                // Errors come back as message text, so callers detect failure by a non-empty
                // result.
                return ex.Message;
            }
        }

        /// <summary>
        /// AutoCAD的用户目录（以分隔符结尾）
        /// </summary>
        public static string GetLocalUserPath()
        {
            // ROAMABLEROOTPREFIX is AutoCAD's roaming user folder; the Plotters paths below are
            // appended directly to the directory this returns.
            return FileUtil.ToRealDirectory(CommonUtil.objToStr(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("ROAMABLEROOTPREFIX")));
        }

        /// <summary>
        /// 打印样式表（*.ctb）的文件名一览
        /// </summary>
        public static List<string> GetCtbFileList()
        {
            List<string> list = new List<string>();
            string styleDir = FileUtil.ToLocalPath(GetLocalUserPath() + @"Plotters\Plot Styles\");
            if (!System.IO.Directory.Exists(styleDir))
            {
                return list;
            }
            foreach (string file in System.IO.Directory.GetFiles(styleDir))
            {
                // The extension is compared upper-cased, so .ctb and .CTB both match; only file
                // names are returned, not full paths.
                if (System.IO.Path.GetExtension(file).ToUpper() == ".CTB")
                {
                    list.Add(System.IO.Path.GetFileName(file));
                }
            }
            return list;
        }

        /// <summary>
        /// 活动文档的文件（全路径）
        /// </summary>
        public static string getCurrentFileLocalPath()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            return doc == null ? "" : doc.Name;
        }

        /// <summary>
        /// 让用户在图中指定一点；取消时返回原点
        /// </summary>
        public static Autodesk.AutoCAD.Geometry.Point3d getUserSelectPoint()
        {
            Autodesk.AutoCAD.EditorInput.PromptPointResult ppr = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.GetPoint("\n请指定插入点");
            // Any status other than OK, including pressing Escape, yields Point3d.Origin.
            return ppr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK ? ppr.Value : Autodesk.AutoCAD.Geometry.Point3d.Origin;
        }

        /// <summary>
        /// 在当前空间插入图框：图框文件作为块blockName（已有同名块时用已有的），按属性标记填入attrs的值
        /// </summary>
        public static void InsertingDrawFrame(string frameFile, string blockName, Autodesk.AutoCAD.Geometry.Point3d insertPoint, Autodesk.AutoCAD.Geometry.Scale3d scale, double angle, System.Collections.Hashtable attrs)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                ObjectId blockId;
                // An existing block of this name is reused, so the frame file is read only when
                // the drawing lacks that block.
                if (bt.Has(blockName))
                {
                    blockId = bt[blockName];
                }
                else
                {
                    using (Database source = new Database(false, true))
                    {
                        source.ReadDwgFile(FileUtil.ToLocalPath(frameFile), FileOpenMode.OpenForReadAndAllShare, true, "");
                        // Insert copies the whole frame drawing in as a new block definition named
                        // blockName.
                        blockId = db.Insert(blockName, source, true);
                    }
                }
                // CurrentSpaceId is whichever of model or paper space is active, so the frame
                // lands where the user is working.
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                BlockReference br = new BlockReference(insertPoint, blockId);
                br.ScaleFactors = scale;
                br.Rotation = angle;
                space.AppendEntity(br);
                tr.AddNewlyCreatedDBObject(br, true);
                // A new BlockReference gets no attributes of its own, so each non-constant
                // definition is copied across below; constant ones show from the definition
                // itself.
                BlockTableRecord definition = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
                foreach (ObjectId id in definition)
                {
                    AttributeDefinition attDef = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                    if (attDef == null || attDef.Constant)
                    {
                        continue;
                    }
                    AttributeReference att = new AttributeReference();
                    att.Tag = attDef.Tag;
                    // attrs is keyed by tag, e.g. attrs["图号"] = "A-01" fills that tag; a null
                    // attrs or a missing key falls back to the definition's default text.
                    att.TextString = attrs != null && attrs.ContainsKey(attDef.Tag) ? CommonUtil.objToStr(attrs[attDef.Tag]) : attDef.TextString;
                    br.AttributeCollection.AppendAttribute(att);
                    tr.AddNewlyCreatedDBObject(att, true);
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// 布局的打印设置：打印设备、图纸尺寸、比例类型
        /// </summary>
        public static void SetPlot(Database db, string paperSizeName, string layoutName, string deviceName, int stdScaleType)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The layout id comes from LayoutManager.Current, which works on the current
                // drawing's layouts, so layoutName must exist there.
                Layout layout = (Layout)tr.GetObject(LayoutManager.Current.GetLayoutId(layoutName), OpenMode.ForWrite);
                PlotSettingsValidator psv = PlotSettingsValidator.Current;
                // paperSizeName must be a media name the device supports, or the validator throws
                // before anything is committed.
                psv.SetPlotConfigurationName(layout, deviceName, paperSizeName);
                // The int is cast straight to StdScaleType, so it must be one of that enum's
                // values.
                psv.SetStdScaleType(layout, (StdScaleType)stdScaleType);
                tr.Commit();
            }
        }

        /// <summary>
        /// 不打开画面读取dwg文件中各图框（有"图号"属性的块参照）的图号、图纸名称、子项名
        /// </summary>
        public static List<DrawFrameAttributeInfo> GetDrawFrameAttributeInfoFromDwgFile_New(string dwgPath)
        {
            List<DrawFrameAttributeInfo> ret = new List<DrawFrameAttributeInfo>();
            using (Database db = new Database(false, true))
            {
                db.ReadDwgFile(FileUtil.ToLocalPath(dwgPath), FileOpenMode.OpenForReadAndAllShare, true, "");
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    // Only entities placed directly in model space and the paper space block are
                    // scanned; frames nested inside other blocks are not found.
                    foreach (string space in new[] { BlockTableRecord.ModelSpace, BlockTableRecord.PaperSpace })
                    {
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[space], OpenMode.ForRead);
                        foreach (ObjectId id in btr)
                        {
                            // Called inside this transaction, as GetAttributesInBlockReference
                            // requires; non-block entities return empty and drop out at the next
                            // check.
                            Dictionary<string, string> atts = BlockTools.GetAttributesInBlockReference(id);
                            // A block counts as a frame only when it has a 图号 tag; a missing name
                            // or subitem tag becomes an empty string.
                            if (atts.ContainsKey("图号"))
                            {
                                ret.Add(new DrawFrameAttributeInfo
                                {
                                    drawCode = atts["图号"],
                                    drawName = atts.ContainsKey("图纸名称") ? atts["图纸名称"] : "",
                                    subitemName = atts.ContainsKey("子项名") ? atts["子项名"] : ""
                                });
                            }
                        }
                    }
                    tr.Commit();
                }
            }
            return ret;
        }

        /// <summary>
        /// 活动文档；没有时返回null
        /// </summary>
        public static Autodesk.AutoCAD.ApplicationServices.Document GetActiveDoc()
        {
            return Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
        }

        /// <summary>
        /// 打开图纸并设为活动文档（已打开时切换到该文档）；失败时返回false
        /// </summary>
        public static bool OpenFile(string path, bool bReadOnly = false)
        {
            // A drawing that is already open is just activated, whatever bReadOnly is.
            if (SetActiveFile(path))
            {
                return true;
            }
            if (!FileUtil.IsFileExist(path))
            {
                return false;
            }
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Open(FileUtil.ToLocalPath(path), bReadOnly);
                return true;
            }
            catch (System.Exception ex)
            {
                // Failures such as a locked or damaged file are logged through ExceptionUtil and
                // reported as false instead of thrown.
                ExceptionUtil.ExceptionExport(ex);
                return false;
            }
        }

        /// <summary>
        /// 把已打开的图纸设为活动文档；没有打开时返回false
        /// </summary>
        public static bool SetActiveFile(string path)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = GetOpenDocument(path);
            if (doc == null)
            {
                return false;
            }
            // Assigning MdiActiveDocument brings that document's window to the front and makes it
            // the target of later commands.
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument = doc;
            return true;
        }

        /// <summary>
        /// 活动文档是否有未保存的修改
        /// </summary>
        public static bool GetCurdocIsEdited()
        {
            // DBMOD becomes nonzero once the active drawing has changes since its last save.
            return Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("DBMOD")) != 0;
        }

        /// <summary>
        /// 关闭已打开的图纸：saveFlag为true时保存后关闭，否则放弃修改
        /// </summary>
        public static void CloseFileWithSaveFlag(string path, bool saveFlag)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = GetOpenDocument(path);
            if (doc == null)
            {
                return;
            }
            if (saveFlag)
            {
                // Saves under the document's own name, overwriting that file before closing.
                doc.CloseAndSave(doc.Name);
            }
            else
            {
                doc.CloseAndDiscard();
            }
        }

        /// <summary>
        /// PDF打印的配置文件（DWG To PDF.pc3）是否在AutoCAD的Plotters目录中
        /// </summary>
        public static bool ExistPc3File()
        {
            // Only the user's Plotters folder is checked, not other plotter search paths.
            return FileUtil.IsFileExist(GetLocalUserPath() + @"Plotters\DWG To PDF.pc3");
        }

        private static Autodesk.AutoCAD.ApplicationServices.Document GetOpenDocument(string path)
        {
            foreach (Autodesk.AutoCAD.ApplicationServices.Document doc in Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager)
            {
                // Both sides go through ToLocalPath and are compared ignoring case, so the same
                // file written with different letter case still matches.
                if (string.Equals(FileUtil.ToLocalPath(doc.Name), FileUtil.ToLocalPath(path), StringComparison.OrdinalIgnoreCase))
                {
                    return doc;
                }
            }
            return null;
        }
    }
}
