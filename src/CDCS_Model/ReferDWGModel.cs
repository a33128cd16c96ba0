/*
 * Inserts each listed server drawing into the active document as an external reference. Any
 * drawing missing from its local path is downloaded first. Every resulting block reference is
 * placed at the same point, scale and rotation in the current space, and all of them are added
 * within one transaction.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CDCD_JasonSerielData;
using CDCS_Util;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace CDCS_Model
{
    /// <summary>
    /// 外部参照
    /// </summary>
    public class ReferDWGModel
    {
        /// <summary>
        /// 把子项subitemId的图纸作为外部参照插入当前图纸（附着型或覆盖型），角度为度；本地没有的图纸先下载
        /// </summary>
        public bool referDwgFiles(string subitemId, string specialtyCode, List<DesignAreaFile> files, bool attachedType, double angle, Point3d insertPoint, Scale3d scale)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                foreach (DesignAreaFile file in files)
                {
                    // The local path uses the file's own project, packet and specialty with the
                    // subitemId argument, so the download target and the xref source are the same
                    // file.
                    string localFile = FileUtil.ToLocalPath(CommonUtil.GetLocalDwgFilePath(file.projectId, file.projectPacketId, subitemId, file.specialtyCode) + file.dwgFileName);
                    if (!FileUtil.IsFileExist(localFile))
                    {
                        string url = CommonUtil.GetServerDwgFileUrl(file.projectId, file.projectPacketId, subitemId, file.specialtyCode) + CommonUtil.GetServerDwgFileName(file.dwgFileId, file.currentVersion, file.temVersion);
                        new UtilModel().DownloadDwgFile(new[] { url }, new[] { localFile }, new[] { file.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss") });
                    }
                    string blockName = FileUtil.GetFileNameWithoutExtension(file.dwgFileName);
                    // The xref block is named after the file name without its extension. Attach or
                    // overlay is chosen once per call, not per file.
                    ObjectId xrefId = attachedType ? db.AttachXref(localFile, blockName) : db.OverlayXref(localFile, blockName);
                    BlockReference br = new BlockReference(insertPoint, xrefId);
                    br.ScaleFactors = scale;
                    // BlockReference.Rotation is in radians, so the angle given in degrees is
                    // converted; 90 becomes about 1.5708.
                    br.Rotation = CommonUtil.Degree2Randian(angle);
                    space.AppendEntity(br);
                    tr.AddNewlyCreatedDBObject(br, true);
                }
                // References appended in this loop are only kept once this commit runs.
                tr.Commit();
            }
            return true;
        }
    }
}
