/*
 * Signs exported drawings by reading each listed file from the destination folder into a side
 * database, writing the frame's signer names into it as text, saving it back in its original DWG
 * version and recording one log per file. A missing file, a drawing where no signer text was
 * written, or an exception gives a failed log instead of a successful save. The shared progress
 * counter CommonConstant.processBarCurrentValue goes up once per file, whatever the outcome, so a
 * bar sized to the file count ends full.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;

namespace CDCS_Util
{
    /// <summary>
    /// 审图办导出：对导出目录中的图纸签名，每个文件一条记录
    /// </summary>
    public class SignatureFactory
    {
        private readonly string destFolder;
        private readonly List<CommonFileNodeForBathOperateNode> files;

        public SignatureFactory(string destFolder, List<CommonFileNodeForBathOperateNode> files)
        {
            this.destFolder = destFolder;
            this.files = files;
        }

        /// <summary>
        /// 逐个打开导出的图纸并保存签名后的图纸，进度写入CommonConstant.processBarCurrentValue
        /// </summary>
        public IList<DwgFileLog> DoSign()
        {
            List<DwgFileLog> logs = new List<DwgFileLog>();
            foreach (CommonFileNodeForBathOperateNode file in files)
            {
                // Built before the try so the catch block can still name the file in its log.
                string target = FileUtil.ToRealDirectory(destFolder) + file.dwgFileName;
                try
                {
                    if (!FileUtil.IsFileExist(target))
                    {
                        logs.Add(new DwgFileLog(target, false, "导出的图纸不存在"));
                    }
                    else
                    {
                        // Database(false, true) creates an empty database with no document, so the
                        // drawing is read without being opened in the editor.
                        using (Database db = new Database(false, true))
                        {
                            db.ReadDwgFile(FileUtil.ToLocalPath(target), FileOpenMode.OpenForReadAndAllShare, true, "");
                            if (SignFrames(db) == 0)
                            {
                                logs.Add(new DwgFileLog(target, false, "图框中没有签名人"));
                            }
                            else
                            {
                                // Saved over the same path in the version it was read in, so the
                                // exported file keeps its DWG format.
                                db.SaveAs(FileUtil.ToLocalPath(target), db.OriginalFileVersion);
                                logs.Add(new DwgFileLog(target, true, ""));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logs.Add(new DwgFileLog(target, false, ex.Message));
                }
                CommonConstant.processBarCurrentValue++;
            }
            return logs;
        }

        /// <summary>
        /// 图框的签名属性（与标准检查读取的签名人相同）
        /// </summary>
        private static readonly string[] SIGN_TAGS = { "审定", "项目负责人", "专业负责人", "审核", "校对", "设计", "制图", "建筑", "结构", "给排水", "暖通", "电气" };

        /// <summary>
        /// 在各图框（有"图号"属性的块参照）所在的空间写入签名人的名字（图框的位置），返回签名数
        /// </summary>
        private static int SignFrames(Database db)
        {
            int count = 0;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                // Only the model space and the current paper space record are scanned; blocks
                // nested inside other block definitions are not visited.
                foreach (string space in new[] { BlockTableRecord.ModelSpace, BlockTableRecord.PaperSpace })
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[space], OpenMode.ForWrite);
                    // The ids are copied into a list first because text entities are appended to
                    // this same record inside the loop, which would otherwise change the sequence
                    // being enumerated.
                    foreach (ObjectId id in new List<ObjectId>(btr))
                    {
                        // Every entity id is passed in, not only block references; a frame is
                        // recognised solely by having a 图号 attribute.
                        Dictionary<string, string> atts = BlockTools.GetAttributesInBlockReference(id);
                        if (!atts.ContainsKey("图号"))
                        {
                            continue;
                        }
                        BlockReference br = (BlockReference)tr.GetObject(id, OpenMode.ForRead);
                        foreach (string tag in SIGN_TAGS)
                        {
                            // Each tag gives at most one text; e.g. a frame with 设计 and 校对 filled
                            // and 审核 blank adds two texts, both at the frame's insertion point on
                            // the frame's layer, and count rises by two.
                            string signer = atts.ContainsKey(tag) ? CommonUtil.objToStr(atts[tag]).Trim() : "";
                            if (signer.Length > 0)
                            {
                                DBText text = new DBText { TextString = signer, Position = br.Position, Layer = br.Layer };
                                btr.AppendEntity(text);
                                tr.AddNewlyCreatedDBObject(text, true);
                                count++;
                            }
                        }
                    }
                }
                // Committed once after both spaces; when count is 0 nothing was added, and the
                // caller skips saving and logs a failure.
                tr.Commit();
            }
            return count;
        }
    }
}
