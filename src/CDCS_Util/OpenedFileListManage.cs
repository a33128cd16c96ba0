/*
 * Keeps a lock-guarded list of drawings the plugin has opened and connects it to AutoCAD events.
 * addFile registers an entry, replacing any entry with the same path. It subscribes once to
 * DocumentDestroyed so closed drawings drop out of the list, and hooks SaveComplete on the open
 * document with that path. After a registered design file is saved, DatabaseSaved records the
 * file's MD5 and external references through RefRelationManage. Paths are compared
 * case-insensitively after ToLocalPath.
 */
using System;
using System.Collections.Generic;
using CDCD_JasonSerielData;
using CDCS_JsonFileUtil;

namespace CDCS_Util
{
    /// <summary>
    /// 插件打开的图纸列表（type：0成品文件，1设计文件）
    /// </summary>
    public class OpenedFileListManage
    {
        private readonly List<OpenFileInfo> openFileList = new List<OpenFileInfo>();
        /// <summary>
        /// Set once the DocumentDestroyed handler is attached, so each instance attaches it only
        /// once.
        /// </summary>
        private bool watchingClose;

        /// <summary>
        /// 登记打开的图纸；同一路径已登记时替换
        /// </summary>
        public void addFile(string projectId, string packetId, string subitemId, string specialtyCode, string dwgFileId, string localPath, string userId, int partsFlag, int type)
        {
            lock (openFileList)
            {
                if (!watchingClose)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.DocumentDestroyed += DocumentDestroyed;
                    watchingClose = true;
                }
                openFileList.RemoveAll(f => SamePath(f.localPath, localPath));
                openFileList.Add(new OpenFileInfo
                {
                    projectId = projectId,
                    packetID = packetId,
                    subitemId = subitemId,
                    specialtyCode = specialtyCode,
                    dwgFileId = dwgFileId,
                    localPath = localPath,
                    userId = userId,
                    partsFlag = partsFlag,
                    type = type
                });
            }
            // Only a document already open under this path gets the save hook, so a file
            // registered before AutoCAD opens it gets no SaveComplete handling. This loop runs
            // outside the lock.
            foreach (Autodesk.AutoCAD.ApplicationServices.Document doc in Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager)
            {
                if (SamePath(doc.Name, localPath))
                {
                    // Removing the handler before adding it keeps a repeated addFile for the same
                    // document from attaching it twice.
                    doc.Database.SaveComplete -= DatabaseSaved;
                    doc.Database.SaveComplete += DatabaseSaved;
                }
            }
        }

        /// <summary>
        /// 插件打开的设计文件保存后，本地参照关系更新为保存的文件的MD5和外部参照（上传时按文件名取得文件ID）
        /// </summary>
        private void DatabaseSaved(object sender, Autodesk.AutoCAD.DatabaseServices.DatabaseIOEventArgs e)
        {
            OpenFileInfo info = GetOpenFileInfoByFileName(e.FileName);
            // Saves of unregistered drawings and of finished files are ignored.
            if (info == null || info.type != (int)CDCS_Variable.DwgFileTypeEnum.DesignFile)
            {
                return;
            }
            try
            {
                RefMainDrawData data = new RefMainDrawData { dwgFileId = info.dwgFileId, md5 = FileUtil.GetFileMD5(e.FileName), refList = new List<RefDrawData>() };
                foreach (XrefData xref in CADUtil.GetDwgXrefFielList(e.FileName))
                {
                    // Each external reference is stored by file name: its xrefName plus ".dwg".
                    data.refList.Add(new RefDrawData { refFileName = xref.xrefName + ".dwg", pathType = 0 });
                }
                new RefRelationManage().insertOrUpdateRefRelation(info.projectId, info.packetID, new List<RefMainDrawData> { data });
            }
            catch (Exception ex)
            {
                // Failures are logged and shown by ExceptionExport instead of propagating into
                // AutoCAD's save event.
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        public bool isFileIdInOpenList(string dwgFileId, int type)
        {
            return GetOpenFileInfoByFileID(dwgFileId, type) != null;
        }

        /// <summary>
        /// 按本地路径取得；不是插件打开的图纸时返回null
        /// </summary>
        public OpenFileInfo GetOpenFileInfoByFileName(string localPath)
        {
            lock (openFileList)
            {
                return openFileList.Find(f => SamePath(f.localPath, localPath));
            }
        }

        public OpenFileInfo GetOpenFileInfoByFileID(string dwgFileId, int type)
        {
            lock (openFileList)
            {
                // Matches on both ID and type, so one dwgFileId can be registered as a finished
                // file and as a design file at different paths.
                return openFileList.Find(f => f.dwgFileId == dwgFileId && f.type == type);
            }
        }

        private static bool SamePath(string a, string b)
        {
            return a != null && b != null && string.Equals(FileUtil.ToLocalPath(a), FileUtil.ToLocalPath(b), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 关闭的图纸从列表中去掉
        /// </summary>
        private void DocumentDestroyed(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentDestroyedEventArgs e)
        {
            lock (openFileList)
            {
                openFileList.RemoveAll(f => SamePath(f.localPath, e.FileName));
            }
        }
    }
}
