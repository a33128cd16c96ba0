/*
 * Keeps the main page's packet and subitem selections, drawing files and AutoCAD drawing frames in
 * step with the server and the local disk. Combo box choices for the design change, archive and
 * PDF areas are saved per user to an ini store and restored by name. Packet, batch, subitem type
 * and subitem lists are fetched with the session access token and bound to their combo boxes.
 * Design change drawings are sorted into download and upload lists by comparing local MD5 hashes
 * with the server's MD5 history, then uploaded under a new version or downloaded with their
 * reference relations refreshed. Catalog frames are built from a hashtable of values and inserted
 * into model space at a picked point, or into a layout at the origin. Most methods read the shared
 * ApplicationVariable user info or access token, so these must be set before the methods run.
 */
namespace TorraLix
{
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;
    using CDCD_JasonSerielData;
    using CDCS_JsonFileUtil;
    using CDCS_Model;
    using CDCS_Static;
    using CDCS_Util;
    using TorraLix.Entity.ProjectDynamicInputData;
    using TorraLix.Entity.UploadFileListView;
    using TorraLix.MessageDesign;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using Rectangle = System.Windows.Shapes.Rectangle;
    using Path = System.IO.Path;
    using Colors = System.Windows.Media.Colors;

    public partial class MainPage
    {
        #region 从文件中读取图集和子项显示
        /// <summary>
        /// 从文件中读取图集和子项显示
        /// </summary>
        private void SetSelectFromIni()
        {
            // Settings are stored per user ID, so each of the three areas restores the packet and
            // subitem that WritePacketAndSubitemToIni last saved for this user.
            IniManageModel ini = new IniManageModel();
            string userId = ApplicationVariable.userInfo.OBJ.userId;

            // The stored values are display names, not IDs, and each is matched by name against
            // the items already bound to its combo box.
            string packetOfDesignArea = ini.GetPacketNameOfDesignArea(userId);
            string subItemOfDesignArea = ini.GetSubitemNameOfDesignArea(userId);
            string packetOfFinishArea = ini.GetPacketNameOfFinishArea(userId);
            string subItemOfFinishArea = ini.GetSubitemNameOfFinishArea(userId);
            string packetOfPdfArea = ini.GetPacketNameOfPdfArea(userId);
            string subItemOfPdfArea = ini.GetSubitemNameOfPdfArea(userId);
            //设计变更区域
            SetPacketCobSelectItemByName(packetComboBox, packetOfDesignArea);
            // Matching only works against the current ItemsSource, so the combo boxes must already
            // be filled; a name with no match leaves that box's selection as it was.
            SetSubItemCobSelectItemByName(subitemComboBox, subItemOfDesignArea);
            //图纸归档区域
            SetPacketCobSelectItemByName(packet_cpComboBox, packetOfFinishArea);
            SetSubItemCobSelectItemByName(subitem_cpComboBox, subItemOfFinishArea);
            //批量打印PDF区域
            SetPacketCobSelectItemByName(packet_ComboBox_DD, packetOfPdfArea);
            SetSubItemCobSelectItemByName(subitem_ComboBox_DD, subItemOfPdfArea);
        }
        #endregion

        /// <summary>
        /// 文件集和子项写入文件
        /// </summary>
        public void WritePacketAndSubitemToIni()
        {
            // Saves each combo box's Text, which SetSelectFromIni later compares with
            // projectPacketName and projectSubitemName, so a restore only succeeds when the shown
            // text is that name.
            IniManageModel ini = new IniManageModel();
            string userId = ApplicationVariable.userInfo.OBJ.userId;

            //设计变更区域
            ini.WritePacketNameOfDesignArea(userId, packetComboBox.Text);
            ini.WriteSubitemNameOfDesignArea(userId, subitemComboBox.Text);
            //图纸归档区域
            ini.WritePacketNameOfFinishArea(userId, packet_cpComboBox.Text);
            ini.WriteSubitemNameOfFinishArea(userId, subitem_cpComboBox.Text);
            //批量打印PDF区域
            ini.WritePacketNameOfPdfArea(userId, packet_ComboBox_DD.Text);
            ini.WriteSubitemNameOfPdfArea(userId, subitem_ComboBox_DD.Text);
        }

        /// <summary>
        /// 根据名称选中图集
        /// </summary>
        /// <param name="cob"></param>
        /// <param name="packetName"></param>
        private void SetPacketCobSelectItemByName(System.Windows.Controls.ComboBox cob, string packetName)
        {
            // A missing combo box, or one not yet bound, is skipped without any message.
            if (cob == null || cob.ItemsSource == null) return;
            // The loop does not stop at a match, so if two packets share the name the last one
            // becomes selected; items that are not ProjectPacket are ignored.
            foreach (var item in cob.ItemsSource)
            {
                ProjectPacket pp = item as ProjectPacket;
                if (pp != null)
                {
                    if (pp.projectPacketName == packetName)
                    {
                        cob.SelectedItem = pp;
                    }
                }
            }
        }

        private void SetSubItemCobSelectItemByName(System.Windows.Controls.ComboBox cob, string subItemName)
        {
            // Same rules as SetPacketCobSelectItemByName, but for ProjectSubitem items compared on
            // projectSubitemName; with duplicate names the last match wins.
            if (cob == null || cob.ItemsSource == null) return;
            foreach (var item in cob.ItemsSource)
            {
                ProjectSubitem pp = item as ProjectSubitem;
                if (pp != null)
                {
                    if (pp.projectSubitemName == subItemName)
                    {
                        cob.SelectedItem = pp;
                    }
                }
            }
        }

        #region 判断专业是否属于任务中的专业，专业属于任务的专业才有增加和上载功能
        /// <summary>
        /// 判断专业是否属于任务中的专业，专业属于任务的专业才有增加和上传功能
        /// </summary>
        /// <param name="specialtyCode">专业代码</param>
        /// <returns>属于true,不属于false</returns>
        private bool specialtyInUserSpecialty(string specialtyCode)
        {
            // Linear search over the logged-in user's specialties, returning false for an empty
            // list. specialtyCode must not be null, because Equals is called on it.
            bool result = false;
            foreach (UserSpecialty item in ApplicationVariable.userInfo.OBJ.userSpecialtyList)
            {
                if (specialtyCode.Equals(item.specialtyCode))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        #endregion

        #region 弹出CAD对话框
        /// <summary>
        /// 弹出CAD对话框
        /// </summary>
        /// <param name="obj">显示的信息</param>
        private void MessageBoxShow(object obj)
        {
            // obj must not be null, since ToString is called on it; the AutoCAD alert dialog is
            // modal, so execution waits until the user closes it.
            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(obj.ToString());
        }
        #endregion

        //md5
        private bool GetLocalPdfIsLatest(string md5, string localPdfFile)
        {
            // Returns false when the PDF is not on disk; otherwise the result is true only if the
            // file's computed MD5 text equals md5 exactly.
            bool result = false;
            if (FileUtil.IsFileExist(localPdfFile))
            {
                string localMd5 = FileUtil.GetFileMD5(localPdfFile);

                result = localMd5.Equals(md5);
            }

            return result;
        }

        #region 取得归档区域区域编辑的类型
        /// <summary>
        ///0：原版  2：另件
        /// </summary>
        /// <returns></returns>
        private int GetFinishedAreaType()
        {
            // IsChecked is a nullable bool, hence the comparison with true; if neither radio
            // button is checked the method falls back to 0, and the value 1 is never returned.
            if (this.rdoNormal_Finished.IsChecked == true)
            {
                return 0;
            }
            else if (this.rdoLingjian_Finished.IsChecked == true)
            {
                return 2;
            }
            else return 0;
        }
        #endregion

        #region 创建看图插件
        /// <summary>
        /// 创建目录frame图框
        /// </summary>
        /// <param name="dataList">RefMainDraw对应的图纸标题栏中的图号、图纸名称</param>
        /// <param name="XH">前期选择放置图纸的页号</param>
        /// <param name="Ver">版号</param>
        /// <param name="scale">放置图框的比例</param>
        /// <param name="attrDataList">工程名称、子项名、设计编号、专业</param>
        /// <returns></returns>
        private Hashtable CreateCatalogInfo(List<DwgFileWithDrawCode> dataList, string XH, string Ver, string scale, List<DrawFrameAttrDataForDwgFile> attrDataList)
        {
            // XH is the starting page number; Convert.ToInt32 throws FormatException for
            // non-numeric text and gives 0 for null.
            int Xh = Convert.ToInt32(XH);
            Hashtable ht = new Hashtable();
            if (dataList != null)
            {
                string keyName = "";
                // Keys carry a 1-based suffix per drawing. Example: XH "5", Ver "A" and two
                // drawings give 图号1, 图纸名称1, XH1 = "5", 版号1 = "A", then 图号2, 图纸名称2, XH2 = "6", 版号2
                // = "A"; the page number rises by one per drawing while the version stays the
                // same.
                int n = 0;
                foreach (var fileWithDrawCode in dataList)
                {
                    n++;
                    keyName = "图号" + n.ToString();
                    ht.Add(keyName, fileWithDrawCode.drawCode);

                    keyName = "图纸名称" + n.ToString();
                    ht.Add(keyName, fileWithDrawCode.drawName);

                    keyName = "XH" + n.ToString();
                    ht.Add(keyName, Xh.ToString());

                    keyName = "版号" + n.ToString();
                    ht.Add(keyName, Ver);

                    ++Xh;
                }
            }

            string gcmc = "工程名称";
            string zxm = "子项名";
            string sjh = "设计编号";
            string bl = "比例";
            string zy = "专业";
            // The scale is added under 比例 on every call, even when dataList is null.
            ht.Add(bl, scale);
            // Only the four known attribute keys are copied and any other is ignored; attrDataList
            // must not be null, and a key appearing twice makes Hashtable.Add throw
            // ArgumentException because the key is already present.
            foreach (var item in attrDataList)
            {
                if (item.attributeKey.Equals(gcmc))
                {
                    ht.Add(gcmc, item.attributeValue);
                }
                else if (item.attributeKey.Equals(zxm))
                {
                    ht.Add(zxm, item.attributeValue);
                }
                else if (item.attributeKey.Equals(sjh))
                {
                    ht.Add(sjh, item.attributeValue);
                }
                else if (item.attributeKey.Equals(zy))
                {
                    ht.Add(zy, item.attributeValue);
                }
            }
            return ht;
        }

        /// <summary>
        /// 模型中插入图框
        /// </summary>
        /// <param name="selectItem">图框对象</param>
        /// <param name="ht">图框中的属性值对象</param>
        /// <param name="strScale">图框的比例</param>
        private void InsertCatalogFrame_Model(DrawFrame selectItem, Hashtable ht, string strScale)
        {
            Document doc = CADUtil.GetActiveDoc();
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // Asks the user to pick the insertion point at the command line; cancelling, or any
            // other non-OK status, returns without inserting anything.
            PromptPointResult ppr = ed.GetPoint("\n请选择插入点");
            if (ppr.Status != PromptStatus.OK)
                return;

            Point3d userInsPoint = ppr.Value;
            double angle = 0;
            // The frame is placed unrotated at the picked point, scaled by the Scale3d stored in
            // CommonConstant.ScaleDict under strScale.
            Scale3d scale = CommonConstant.ScaleDict[strScale];
            CADUtil.InsertingDrawFrame(selectItem.dramFrameLocalPath, selectItem.drawframeFileName, userInsPoint, scale, angle, ht);
        }

        /// <summary>
        /// 布局中插入图框
        /// </summary>
        /// <param name="selectItem">图框名称对象</param>
        /// <param name="ht">图框中的属性值对象</param>
        /// <param name="LayoutName">图纸空间的布局名称</param>
        private void InsertCatalogFrame_Layout(DrawFrame selectItem, Hashtable ht, string LayoutName)
        {
            Document doc = CADUtil.GetActiveDoc();
            Scale3d scale = new Scale3d(1.0);
            double angle = 0;
            Point3d userInsPoint = new Point3d(0, 0, 0);

            // Unlike the model-space version, this runs under a document lock, which AutoCAD
            // requires when a document is modified from application context rather than from a
            // command. The layout's plot setup is written first, with the DWG To PDF.pc3 device
            // and the frame's paper size, and then the frame goes in at the origin at scale 1 with
            // no rotation.
            using (doc.LockDocument())
            {
                CADUtil.SetPlot(doc.Database, selectItem.drawSize, LayoutName, "DWG To PDF.pc3", 0);
                CADUtil.InsertingDrawFrame(selectItem.dramFrameLocalPath, selectItem.drawframeFileName, userInsPoint, scale, angle, ht);
            }
        }
        #endregion

        #region 专业设计变更模型与View直接转换(不采用)
        /// <summary>
        /// 专业设计变更模型与View直接转换(不采用)
        /// </summary>
        /// <param name="soureList"></param>
        /// <returns></returns>
        private List<DesignAreaFile> ConvertToDesignList(List<DesignFileListResultData> soureList)
        {
            // Returns null, not an empty list, when there is nothing to convert, so callers must
            // test for null. Only identifiers, versions, update time and MD5 history are copied;
            // every other DesignAreaFile field keeps its default.
            if (soureList == null || soureList.Count == 0)
            {
                return null;
            }
            List<DesignAreaFile> files = new List<DesignAreaFile>();
            foreach (DesignFileListResultData data in soureList)
            {
                DesignAreaFile file = new DesignAreaFile();
                file.projectId = data.projectId;
                file.specialtyCode = data.specialtyCode;
                file.dwgFileId = data.dwgFileId;
                file.dwgFileDetailId = data.dwgFileDetailId;
                file.dwgFileName = data.dwgFileName;
                file.projectPacketId = data.projectPacketId;

                file.temVersion = data.temVersion;
                file.currentVersion = data.currentVersion;

                file.dwgFileUpdateTime = data.dwgFileUpdateTime;
                file.md5History = data.md5History;
                files.Add(file);
            }
            return files;
        }
        #endregion

        #region 上传设计变更的图纸

        /// <summary>
        /// 上传设计变更的图纸
        /// </summary>
        /// <param name="uploadList">要上传的图纸信息</param>
        /// <param name="projectId">工程ID</param>
        /// <param name="packageid">子项集ID</param>
        /// <param name="subitemid">子项ID</param>
        /// <param name="beginPos">进度条开始位置</param>
        /// <returns>全部上传成功时为true</returns>
        private bool UpLoadDesignDrawFiles(List<DesignAreaFile> uploadList, string projectId, string packageid, string subitemid, int beginPos)
        {
            // A null or empty list counts as success, so no message is shown and true is returned.
            if (uploadList == null || uploadList.Count == 0)
            {
                return true;
            }

            // preFlag chooses the version rule: when set, the upload keeps currentVersion and
            // raises the temporary version; otherwise currentVersion goes up by one and the
            // temporary version resets to 0. Example: currentVersion 3, temVersion 2 uploads as
            // version 4, temporary 0 in the normal case, or as version 3, temporary 3 when preFlag
            // is set.
            bool preFlag = false;
            string failedUploadFileName = "";
            // Reference relations for the whole list are fetched once here and looked up per file
            // by dwgFileId inside the loop.
            List<RefMainDrawData> refInfoList = GetRefInfoList(uploadList, this.ProjectId, packageid);
            foreach (var item in uploadList)
            {
                // The progress bar is advanced before each upload, so the first file moves it to
                // beginPos + 1 and the last to beginPos + uploadList.Count.
                CADUtil.SetBarProgressCurPos(++beginPos);

                string localSpecialtyStr = CommonUtil.objToStr(item.specialtyCode);
                string fileId = CommonUtil.objToStr(item.dwgFileId);
                int currentVersion = item.currentVersion;
                int temversion = item.temVersion;

                bool singleFlag = false;
                string uploadFileName = "";

                if (preFlag == true)
                {
                    singleFlag = true;
                    temversion++;
                }
                else
                {
                    singleFlag = false;
                    currentVersion++;
                    temversion = 0;
                }
                // The server file name and folders are derived from the page's ProjectId together
                // with the packet, subitem and specialty; the local path is also written back to
                // the item, so it is available after the call.
                uploadFileName = CommonUtil.GetServerDwgFileName(fileId, currentVersion, temversion);
                string serverPath = CommonUtil.GetServerDwgFileUrl(ProjectId, packageid, subitemid, localSpecialtyStr);
                string localDirectory = CommonUtil.GetLocalDwgFilePath(ProjectId, packageid, subitemid, localSpecialtyStr);
                string localPath = localDirectory + item.dwgFileName;
                item.localPath = localPath;

                DesignAreaModel dAreaMod = new DesignAreaModel();
                RefMainDrawData refMainDrawData = GetRefInfoFromList(refInfoList, fileId);
                // The incremented currentVersion, the local file's last write time and the
                // computed server name go to uploadDesignFile; any return other than
                // CommonConstant.UPLOAD_SUCCESS_FLAG counts as a failure for that file, but the
                // loop carries on with the rest.
                string error = dAreaMod.uploadDesignFile(item, currentVersion, FileUtil.GetFileLastWriteTime(item.localPath), serverPath, uploadFileName, true, singleFlag, "", ApplicationVariable.tokenInfo.access_token, refMainDrawData, 0, false, null);
                if (!CommonConstant.UPLOAD_SUCCESS_FLAG.Equals(error))
                {
                    if (failedUploadFileName.Equals(""))
                    {
                        // Failed names are joined with commas, e.g. a.dwg,b.dwg, and reported
                        // together in a single message box after the loop.
                        failedUploadFileName = item.dwgFileName;
                    }
                    else
                        failedUploadFileName += "," + item.dwgFileName;
                }
            }
            if (failedUploadFileName.Length > 0)
            {
                MessageBox.Show(failedUploadFileName + " " + MessageConstant.MESSAGE_I_005);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 专业变更中重新上传图纸
        /// </summary>
        /// <param name="upLoadFile">图纸信息</param>
        /// <param name="projectId">工程ID</param>
        /// <param name="packageid">子项集ID</param>
        /// <param name="subitemid">子项ID</param>
        private void UpLoadDesignDrawFileForRename(DesignAreaFile upLoadFile, string projectId, string packageid, string subitemid)
        {
            // A one-item list is built so that GetRefInfoList, which takes a list, can be used for
            // a single file.
            List<DesignAreaFile> uploadList = new List<DesignAreaFile>();
            uploadList.Add(upLoadFile);

            List<RefMainDrawData> refInfoList = GetRefInfoList(uploadList, this.ProjectId, packageid);

            string localSpecialtyStr = CommonUtil.objToStr(upLoadFile.specialtyCode);
            string fileId = CommonUtil.objToStr(upLoadFile.dwgFileId);
            int currentVersion = upLoadFile.currentVersion;
            int temversion = upLoadFile.temVersion;

            bool singleFlag = false;
            string uploadFileName = "";

            // The server file name uses the next version with temporary version 0, e.g.
            // currentVersion 3 gives GetServerDwgFileName(fileId, 4, 0), while uploadDesignFile
            // receives the stored currentVersion unchanged and singleFlag false.
            temversion = 0;
            uploadFileName = CommonUtil.GetServerDwgFileName(fileId, currentVersion + 1, temversion);
            string serverPath = CommonUtil.GetServerDwgFileUrl(ProjectId, packageid, subitemid, localSpecialtyStr);
            string localDirectory = CommonUtil.GetLocalDwgFilePath(ProjectId, packageid, subitemid, localSpecialtyStr);
            string localPath = localDirectory + upLoadFile.dwgFileName;
            upLoadFile.localPath = localPath;

            DesignAreaModel dAreaMod = new DesignAreaModel();
            RefMainDrawData refMainDrawData = GetRefInfoFromList(refInfoList, fileId);
            string error = dAreaMod.uploadDesignFile(upLoadFile, currentVersion, FileUtil.GetFileLastWriteTime(upLoadFile.localPath), serverPath, uploadFileName, true, singleFlag, "", ApplicationVariable.tokenInfo.access_token, refMainDrawData, 0, false, null);
            // A failure shows the generic message without the file name, and the caller gets no
            // result to test.
            if (!CommonConstant.UPLOAD_SUCCESS_FLAG.Equals(error))
            {
                MessageBox.Show(MessageConstant.MESSAGE_I_005);
            }
        }
        #endregion

        #region 下载专业变更图纸
        /// <summary>
        /// 下载专业变更图纸
        /// </summary>
        /// <param name="needdownList">下载的图纸信息</param>
        /// <param name="subitemid">子项ID</param>
        /// <param name="beginPos">进度条开始位置</param>
        private void DownLoadDesignDrawFiles(List<DesignAreaFile> needdownList, string subitemid, int beginPos)
        {
            // needdownList must not be null; each file is handled on its own, so one skipped file
            // does not stop the others.
            UtilModel ui = new UtilModel();

            foreach (DesignAreaFile item in needdownList)
            {
                string localSpecialtyStr = CommonUtil.objToStr(item.specialtyCode);
                string fileId = CommonUtil.objToStr(item.dwgFileId);
                string fileName = CommonUtil.objToStr(item.dwgFileName);
                string detailFileId = CommonUtil.objToStr(item.dwgFileDetailId);
                // Unlike the upload path, folders are built from each item's own projectId and
                // projectPacketId rather than from the page's ProjectId.
                string localDirectory = CommonUtil.GetLocalDwgFilePath(item.projectId, item.projectPacketId, subitemid, localSpecialtyStr);
                string localPath = localDirectory + fileName;
                // The progress bar is advanced before the folder check, so a skipped file still
                // moves it by one.
                CADUtil.SetBarProgressCurPos(++beginPos);

                //创建文件夹失败 跳过
                if (!FileUtil.CreateFolder(localDirectory))
                {
                    continue;
                }

                // The server URL points at the exact stored version, combining currentVersion and
                // temVersion into the file name, and the server update time is passed as text in
                // the same yyyy-MM-dd HH:mm:ss format that CheckLocalFileStatus compares.
                string serverPath = CommonUtil.GetServerDwgFileUrl(item.projectId, item.projectPacketId, subitemid, localSpecialtyStr)
                                  + CommonUtil.GetServerDwgFileName(fileId, item.currentVersion, item.temVersion);
                string[] serverfiles = new string[1];
                string[] localfiles = new string[1];
                string[] createTime = new string[1];
                serverfiles[0] = serverPath;
                localfiles[0] = localPath;
                createTime[0] = item.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
                ui.DownloadDwgFile(serverfiles, localfiles, createTime);

                List<string> fileIdList = new List<string>();
                fileIdList.Add(detailFileId);
                ProjectModel projectModel = new ProjectModel();
                // After each download the reference relations for its dwgFileDetailId are fetched;
                // only the first entry whose detail ID matches has its file-ID status updated and
                // its relation stored locally for the file's project and packet.
                List<RefMainDrawData> refList = projectModel.GetRefRelationList(item.projectId, fileIdList, ApplicationVariable.tokenInfo.access_token);
                if (refList != null && refList.Count > 0)
                {
                    foreach (RefMainDrawData refData in refList)
                    {
                        if (detailFileId.Equals(refData.dwgFileDetailId))
                        {
                            List<RefMainDrawData> tempRefList = new List<RefMainDrawData>();
                            tempRefList.Add(refData);
                            RefRelationManage.UpdateFileIdStatus(refData);
                            RefRelationManage refMar = new RefRelationManage();
                            refMar.insertOrUpdateRefRelation(item.projectId, item.projectPacketId, tempRefList);
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region 获取专业变更中需要下载或者上传的文件列表
        /// <summary>
        /// 获取专业变更中需要下载或者上传的文件列表
        /// </summary>
        /// <param name="fileList">所有专业变更文件列表</param>
        /// <param name="downLoadList">下载的图纸信息</param>
        /// <param name="uploadList">上传的图纸信息</param>
        /// <param name="subitemid">子项ID</param>
        private void GetDownLoadandUploadDesignFileList(List<DesignAreaFile> fileList, List<DesignAreaFile> downLoadList, List<DesignAreaFile> uploadList, string subitemid)
        {
            // The two output lists belong to the caller and are emptied first, so afterwards they
            // hold only this call's results.
            downLoadList.Clear();
            uploadList.Clear();

            foreach (var item in fileList)
            {
                string localSpecialtyStr = CommonUtil.objToStr(item.specialtyCode);
                string fileId = CommonUtil.objToStr(item.dwgFileId);
                string fileName = CommonUtil.objToStr(item.dwgFileName);
                string localDirectory = CommonUtil.GetLocalDwgFilePath(item.projectId, item.projectPacketId, subitemid, localSpecialtyStr);
                // The local path is built the same way as in DownLoadDesignDrawFiles, so a file
                // queued here for download lands where this check looks for it on the next run.
                string localFile = localDirectory + fileName;
                //存在本地文件
                if (FileUtil.IsFileExist(localFile))
                {
                    //3个状态
                    int compareResult = CheckLocalFileStatusFlagByMd5(item.md5History, localFile);
                    // A positive result means the local copy matches an older server version, so
                    // the file is downloaded; a negative one means it matches no known version and
                    // is uploaded; 0 means it matches the latest version and goes into neither
                    // list.
                    if (compareResult > 0)
                    {
                        downLoadList.Add(item);
                    }
                    else if (compareResult < 0)
                    {
                        uploadList.Add(item);
                    }
                    else
                    {
                    }
                }
                // 本地文件不存在
                else
                {
                    // With no local copy, the file always needs downloading.
                    downLoadList.Add(item);
                }
            }
        }

        /// <summary>
        /// 根据MD5 比较本地文件和服务器文件的状态
        /// </summary>
        /// <param name="md5History">所有历史文件版本MD5</param>
        /// <param name="localDwgFile">本地文件的路径</param>
        /// <returns>0:last version, 1 :state change, -1:other</returns>
        private int CheckLocalFileStatusFlagByMd5(List<string> md5History, string localDwgFile)
        {
            // The local MD5 is computed before the null check, so the file is read even when the
            // result is -1.
            string localMd5 = FileUtil.GetFileMD5(localDwgFile);
            if (md5History == null)
            {
                return -1;
            }
            else if (md5History.Count > 0)
            {
                // The first entry of md5History is treated as the latest version. Example: with
                // history [A, B, C], local A gives 0, local C gives 1 and local D gives -1; a null
                // or empty history also gives -1, which sends the file to upload.
                string lastMd5 = md5History.First();
                if (localMd5.Equals(lastMd5))
                {
                    return 0;
                }
                else
                {
                    if (md5History.Exists(t => t.Equals(localMd5)))
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                return -1;
            }
        }
        #endregion

        #region 取得设计变更中每个fileId下文件的最新版本
        /// <summary>
        /// 取得设计变更中每个fileId下文件的最新版本
        /// </summary>
        /// <param name="projectId">工程ID</param>
        /// <param name="dwgFileIds">数据库中的图纸ID</param>
        /// <returns>每个fileId下文件的最新版本</returns>
        private List<DesignFileListResultData> GetLatestDesignDwgFileInfoByFileId(string projectId, string dwgFileIds)
        {
            ProjectModel projectModel = new ProjectModel();
            // Forwards to ProjectModel with the session access token; dwgFileIds is passed through
            // as a single string.
            return projectModel.GetLatestDwgFileInfoByFileId(projectId, dwgFileIds, ApplicationVariable.tokenInfo.access_token);
        }
        #endregion

        #region 获取可以创建PDF的设计变更文件列表
        /// <summary>
        /// 获取可以创建PDF的设计变更文件列表
        /// </summary>
        /// <param name="fileList">设计变更文件列表</param>
        /// <returns>可以创建PDF的设计变更文件列表</returns>
        private List<DesignAreaFile> GetDesignCanCreatePdfList(List<DesignAreaFile> fileList)
        {
            // Keeps the input order; fileList must not be null, and an item whose designerUserId
            // is null never matches.
            List<DesignAreaFile> result = new List<DesignAreaFile>();
            string userId = ApplicationVariable.userInfo.OBJ.userId;
            foreach (var item in fileList)
            {
                // Only drawings designed by the current user are offered for PDF creation.
                if (userId.Equals(item.designerUserId))
                {
                    result.Add(item);
                }
            }
            return result;
        }
        #endregion

        #region 判断用户自己的图纸
        /// <summary>
        /// 判断用户自己的图纸
        /// </summary>
        /// <param name="designerUserId">图纸设计者ID</param>
        /// <returns>true是，false否</returns>
        private bool isUserFile(string designerUserId)
        {
            // Used by DownloadDwgFileAndRefRelation to decide whether reference relations are
            // refreshed after a download.
            return CommonUtil.objToStr(designerUserId).Equals(CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId));
        }
        #endregion

        #region 下载DWG文件并更新参照关系
        /// <summary>
        /// 下载DWG文件并更新参照关系
        /// </summary>
        /// <param name="serverfiles">服务器上的路径</param>
        /// <param name="localfiles">本地文件的路径</param>
        /// <param name="createTime">文件更新时间</param>
        /// <param name="projectId">工程ID</param>
        /// <param name="packageId">子项集ID</param>
        /// <param name="dwgFileDetailId">数据库中的图纸ID</param>
        /// <param name="designerUserId">创建人ID</param>
        /// <param name="md5">文件MD5</param>
        /// <returns>-1:md5不一致 -2:文件不存在 0:成功</returns>
        private int DownloadDwgFileAndRefRelation(string[] serverfiles, string[] localfiles, string[] createTime, string projectId, string packageId, string dwgFileDetailId, string designerUserId, string md5)
        {
            // Return codes: 0 for success, -1 for a download exception or an MD5 mismatch, and -2
            // for an exception whose text contains CommonConstant.NAS_FILE_NOT_EXIST. Only
            // localfiles[0] is checked afterwards, so only the first file is verified.
            int result = 0;
            bool isUserSelfFile = isUserFile(designerUserId);
            UtilModel ui = new UtilModel();
            try
            {
                ui.DownloadDwgFile(serverfiles, localfiles, createTime);
            }
            catch (Exception e)
            {
                // e.ToString() includes the message, inner exceptions and stack trace, so the
                // marker is found even when it sits in an inner exception.
                string exceptionStr = e.ToString();
                result = -1;
                if (exceptionStr != null)
                {
                    if (exceptionStr.Contains(CommonConstant.NAS_FILE_NOT_EXIST))
                    {
                        result = -2;
                    }
                }

                return result;
            }

            // If the file is not on disk after a download that raised no exception, the method
            // still returns 0 and skips the MD5 and reference steps.
            if (FileUtil.IsFileExist(localfiles[0]))
            {
                //下载时检查 md5 一致
                if (md5 != null && md5.Length > 0)
                {
                    // A null or empty md5 skips verification; otherwise any hash difference
                    // returns -1 and leaves the downloaded file in place.
                    string localMd5 = FileUtil.GetFileMD5(localfiles[0]);
                    if (!md5.Equals(localMd5))
                    {
                        result = -1;
                        return result;
                    }
                }
                // Reference relations are refreshed only for the current user's own drawings, and
                // only when a detail ID is given; all other files end here with result 0.
                if (!isUserSelfFile)
                {
                    return result;
                }
                if (dwgFileDetailId == null || dwgFileDetailId.Length == 0)
                {
                    return result;
                }

                List<string> fileIdList = new List<string>();
                fileIdList.Add(dwgFileDetailId);
                ProjectModel projectModel = new ProjectModel();
                // Same reference handling as in DownLoadDesignDrawFiles: the first entry with a
                // matching detail ID is stored locally, and the search ends.
                List<RefMainDrawData> refList = projectModel.GetRefRelationList(projectId, fileIdList, ApplicationVariable.tokenInfo.access_token);
                if (refList != null && refList.Count > 0)
                {
                    foreach (RefMainDrawData refData in refList)
                    {
                        if (dwgFileDetailId.Equals(refData.dwgFileDetailId))
                        {
                            List<RefMainDrawData> tempRefList = new List<RefMainDrawData>();
                            tempRefList.Add(refData);
                            RefRelationManage.UpdateFileIdStatus(refData);
                            RefRelationManage refMar = new RefRelationManage();
                            refMar.insertOrUpdateRefRelation(projectId, packageId, tempRefList);
                            break;
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region 刷新专业变更中文件信息
        /// <summary>
        /// 刷新专业变更中文件信息
        /// </summary>
        /// <param name="files">专业变更文件列表</param>
        private void UpdateDesignFileLatestInfo(IList files)
        {
            // Fetches the server list once, then updates each passed item in place; it returns at
            // once if the server list is null.
            List<DesignAreaFile> allFiles = GetDesignFileList();
            if (allFiles == null) return;
            for (int i = 0; i < files.Count; i++)
            {
                // files is a non-generic IList, so entries that are not DesignAreaFile, and items
                // no longer present on the server, are skipped.
                DesignAreaFile fileToUpdate = files[i] as DesignAreaFile;
                if (fileToUpdate == null) continue;
                //查找服务器版本号
                DesignAreaFile serverNewestFile = allFiles.FirstOrDefault(a => a.dwgFileId == fileToUpdate.dwgFileId);
                if (serverNewestFile == null) continue;

                // The listed item takes the server's versions and is shown in black.
                fileToUpdate.currentVersion = serverNewestFile.currentVersion;
                fileToUpdate.temVersion = serverNewestFile.temVersion;
                // Black is the colour that CheckLocalFileStatus and CheckLocalFileStatusByMd5 use
                // for an up-to-date file.
                fileToUpdate.FgColor = Colors.Black;
            }
        }
        #endregion

        #region 刷新专业变更中文件列表
        /// <summary>
        /// 刷新专业变更中文件列表
        /// </summary>
        private void refreshDesignFileList()
        {
            List<DesignAreaFile> allFiles = GetDesignFileList();
            List<DesignAreaFile> showFiles = null;
            if (allFiles != null)
            {
                // When the server returns null, SetDesignFileGrid is still called, with null.
                showFiles = getShowDesignFileList(allFiles);
            }
            SetDesignFileGrid(showFiles);
        }
        #endregion

        #region 取得图集的集合以及刷新集合
        /// <summary>
        /// 取得所有图集集合
        /// </summary>
        /// <returns>图集集合</returns>
        private List<ProjectPacket> GetProjectPacketList()
        {
            // Returns null when no project is set, without calling the server.
            if (ProjectId != null && !ProjectId.Equals(""))
            {
                DesignAreaModel designModel = new DesignAreaModel();
                return designModel.getProjectPacketByProjectID(ProjectId, ApplicationVariable.tokenInfo.access_token);
            }
            return null;
        }
        /// <summary>
        /// 刷新图集集合
        /// </summary>
        /// <param name="lstPacket">图集集合</param>
        private void SetPacketComboBox(List<ProjectPacket> lstPacket)
        {
            // The old source is cleared first, so a null or empty list leaves the box empty rather
            // than showing the previous packets; a non-empty list selects its first entry, which
            // raises SelectionChanged for any attached handler.
            packetComboBox.ItemsSource = null;
            if (lstPacket != null && lstPacket.Count > 0)
            {
                packetComboBox.ItemsSource = lstPacket;
                packetComboBox.SelectedIndex = 0;
            }
        }
        #endregion

        #region 取得批次
        /// <summary>
        /// 取得批次
        /// </summary>
        /// <param name="lstProjectBacth">批次</param>
        private void SetProjectBatchComboBox(List<ProjectBatch> lstProjectBacth)
        {
            // Unlike the packet box, an empty but non-null list is still bound and SelectedIndex
            // is set to 0.
            batchComboBox.ItemsSource = null;
            if (lstProjectBacth != null)
            {
                batchComboBox.ItemsSource = lstProjectBacth;
                batchComboBox.SelectedIndex = 0;
            }
        }
        #endregion

        #region 取得子项类型
        /// <summary>
        /// 取得子项类型
        /// </summary>
        /// <param name="lstSubitemType">子项类型集合</param>
        private void SetSubitemTypeComboBox(List<SubitemType> lstSubitemType)
        {
            // A null or empty list leaves the previous source and selection untouched, because
            // this box is never cleared here.
            if (lstSubitemType != null && lstSubitemType.Count > 0)
            {
                subitemTypeComboBox.ItemsSource = lstSubitemType;
                subitemTypeComboBox.SelectedIndex = 0;
            }
        }
        #endregion

        #region 取得所有子项
        /// <summary>
        /// 取得所有子项
        /// </summary>
        /// <param name="lstProjectSubitem">子项集合</param>
        private void SetProjectSubitemComboBox(List<ProjectSubitem> lstProjectSubitem)
        {
            // Clears the previous subitems first; if none remain, the design grid is emptied as
            // well, since there is no subitem to list drawings for.
            subitemComboBox.ItemsSource = null;
            if (lstProjectSubitem != null && lstProjectSubitem.Count > 0)
            {
                subitemComboBox.ItemsSource = lstProjectSubitem;
                subitemComboBox.SelectedIndex = 0;
            }
            //看图管理切换的时候，根据npc平台新建子项逻辑，出现集合有值，子项集合没值的情况显示子项为空
            else
            {
                designDataGrid.ItemsSource = null;
            }
        }
        #endregion

        /// <summary>
        /// 取得子项类型
        /// </summary>
        /// <returns>子项类型信息</returns>
        private List<SubitemType> GetSubitemTypeList()
        {
            DesignAreaModel designModel = new DesignAreaModel();
            // Subitem types are fetched without a project or packet ID; only the token is passed.
            return designModel.GetSubitemType(ApplicationVariable.tokenInfo.access_token);
        }

        /// <summary>
        /// 取得批次
        /// </summary>
        /// <param name="packetid">图集ID</param>
        /// <returns>批次</returns>
        private List<ProjectBatch> GetProjectBatchList(string packetid)
        {
            // A null or empty packet ID gives null without calling the server.
            if (packetid != null && !packetid.Equals(""))
            {
                DesignAreaModel designModel = new DesignAreaModel();
                return designModel.getProjectBatchByProjectPacketId(packetid, ApplicationVariable.tokenInfo.access_token);
            }
            return null;
        }

        /// <summary>
        /// 取得子项
        /// </summary>
        /// <param name="packetid">图集ID</param>
        /// <param name="batchid">批次ID</param>
        /// <returns>子项集合</returns>
        private List<ProjectSubitem> GetProjectSubitemList(string packetid, string batchid, string subitemtypeid)
        {
            // All three IDs must be non-empty; otherwise null is returned and the server is not
            // called.
            if (packetid != null && !packetid.Equals("") && batchid != null && !batchid.Equals("") && subitemtypeid != null && !subitemtypeid.Equals(""))
            {
                DesignAreaModel designModel = new DesignAreaModel();
                return designModel.getProjectSubitemByProjectBatchId(packetid, batchid, subitemtypeid, ApplicationVariable.tokenInfo.access_token);
            }
            return null;
        }

        /// <summary>
        /// 检查本地文件是否存在，返回本地文件路径(若存在)
        /// </summary>
        /// <param name="file">设计变更的文件</param>
        /// <returns>
        /// 存在时返回本地文件路径，不存在时返回空字符串
        /// </returns>                 
        private string checkLocalFileExist(DesignAreaFile file)
        {
            string localDwgFile = "";

            // The folder comes from the packet and subitem currently selected in the design area
            // combo boxes, not from the file's own projectPacketId; with no subitem selected the
            // result is always the empty string.
            string packageId = CommonUtil.objToStr(packetComboBox.SelectedValue);
            string subitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);
            if (!subitemId.Equals(""))
            {
                string localSpecialtyStr = CommonUtil.objToStr(file.specialtyCode);
                string localFileName = CommonUtil.objToStr(file.dwgFileName);
                string localDirectory = FileUtil.ToRealDirectory(CommonUtil.GetLocalDwgFilePath(ProjectId, packageId, subitemId, localSpecialtyStr));
                string localFile = localDirectory + localFileName;
                if (FileUtil.IsFileExist(localFile))
                {
                    localDwgFile = localFile;
                }
            }
            return localDwgFile;
        }

        /// <summary>
        /// 检查本地文件的状态
        /// </summary>
        /// <param name="serverFileUpdateTime">服务器文件最后一次更新时间</param>
        /// <param name="localDwgFile">本地文件Q</param>
        /// <returns>Black最新的  Red 已经被别人更改  Blue本地修改的没有上传</returns>
        private Color CheckLocalFileStatus(DateTime serverFileUpdateTime, string localDwgFile)
        {
            // Both times are formatted to whole seconds in the fixed-width yyyy-MM-dd HH:mm:ss
            // pattern, so comparing the strings orders them like the times themselves, and
            // differences below one second count as equal. A server time later than the local
            // write time gives Red; an earlier one gives Blue.
            DateTime localDt = FileUtil.GetFileLastWriteTime(localDwgFile);
            string localDwgTimeStr = localDt.ToString("yyyy-MM-dd HH:mm:ss");
            string serverFileUpdateTimeStr = serverFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
            int dtCompareResult = serverFileUpdateTimeStr.CompareTo(localDwgTimeStr);
            if (dtCompareResult == 0)
            {
                return Colors.Black;
            }
            else if (dtCompareResult > 0)
            {
                return Colors.Red;
            }
            else
            {
                return Colors.Blue;
            }
        }

        /// <summary>
        /// 检查本地文件的状态
        /// </summary>
        /// <param name="md5History">所有历史文件版本MD5</param>
        /// <param name="localDwgFile">本地文件</param>
        /// <returns>Black最新的  Red 已经被别人更改  Blue本地修改的没有上传</returns>
        private Color CheckLocalFileStatusByMd5(List<string> md5History, string localDwgFile)
        {
            // Same rules as CheckLocalFileStatusFlagByMd5, mapped to colours: 0 to Black, 1 to Red
            // and -1 to Blue. There is no null check, so md5History must not be null.
            string localMd5 = FileUtil.GetFileMD5(localDwgFile);
            if (md5History.Count() > 0)
            {
                string lastMd5 = md5History.First();
                if (localMd5.Equals(lastMd5))
                {
                    return Colors.Black;
                }
                else
                {
                    if (md5History.Exists(t => t.Equals(localMd5)))
                    {
                        return Colors.Red;
                    }
                    else
                    {
                        return Colors.Blue;
                    }
                }
            }
            else
            {
                return Colors.Blue;
            }
        }

        /// <summary>
        /// 取得个人全部的专业 关联专业下达任务
        /// </summary>
        private string[] GetAllFileSpecialty()
        {
            // Codes come straight from the logged-in user's specialty list, in its order, with any
            // duplicates kept.
            List<string> allowSpecialtyList = new List<string>();
            foreach (var specialty in ApplicationVariable.userInfo.OBJ.userSpecialtyList)
            {
                allowSpecialtyList.Add(specialty.specialtyCode);
            }
            return allowSpecialtyList.ToArray();
        }

        /// <summary>
        /// 取得个人不是负责人的专业 关联专业下达任务
        /// </summary>
        private string[] GetTZFileSpecialty()
        {
            List<string> allowSpecialtyList = new List<string>();
            // Returns the project's specialties that the user does not hold, and an empty array
            // when the project list is null. Example: project specialties X, Y and Z, with user
            // specialty Y, give X and Z.
            List<ProjectSpecialty> pspList = GetSpecialtyList();
            string[] orginSpecialtyList = GetAllFileSpecialty();
            if (pspList == null)
            {
                return allowSpecialtyList.ToArray();
            }
            foreach (var item in pspList)
            {
                if (!orginSpecialtyList.Contains(item.specialtyCode))
                {
                    allowSpecialtyList.Add(item.specialtyCode);
                }
            }
            return allowSpecialtyList.ToArray();
        }

        /// <summary>
        /// 取得全部的专业 关联专业下达任务
        /// </summary>
        private string[] GetAllSpecialty()
        {
            // GetSpecialtyList must return a non-null list here, because unlike GetTZFileSpecialty
            // there is no null check before the loop.
            List<string> allowSpecialtyList = new List<string>();
            List<ProjectSpecialty> pspList = GetSpecialtyList();
            foreach (var item in pspList)
            {
                allowSpecialtyList.Add(item.specialtyCode);
            }
            return allowSpecialtyList.ToArray();
        }
    }
}
