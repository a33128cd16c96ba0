/*
 * Lets the user turn selected finished drawing files into PDFs and prepares batch operations, file
 * downloads, uploads and checks for the main page's design and finished-file grids. PDF creation
 * runs a fixed sequence: filter the selection by permission, close the open copies, download the
 * latest versions, pick a plot style file, then hand a CreatePDFInfo to CreatePDFModel through
 * ApplicationVariable.createPDFInfo. Batch operations work the same way through shared state: an
 * info object is stored in ApplicationVariable.batchOperateFileVariable, and a command string is
 * then queued to the active document. The local copy of a file is tested against the server's MD5
 * history to decide whether to download it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Windows.Controls;
using CDCD_JasonSerielData;
using CDCS_Util;
using CDCS_Variable;
using CDCS_Model;
using CDCS_Static;
using System.Windows;
using System.Net;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace TorraLix
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// 生成成果PDF。
        /// </summary>
        private void CreateFinishedFilePdf()
        {

            // Nothing can be plotted without an active document, so the method exits silently when
            // there is none.
            Document doc = CADUtil.GetActiveDoc();

            if (doc == null)
            {
                return;
            }
            List<FinishedDwgFileData> finishedList = GetSelectFinishedFileList();

            //选择文件检查
            if (finishedList == null || finishedList.Count <= 0)
            {
                MessageBox.Show(MessageConstant.MESSAGE_W_001);
                return;
            }

            // Files the user may not plot are dropped here. If some were dropped, the user is told
            // once; the method goes on with the rest unless none remain.
            List<FinishedDwgFileData> canCreatePdfList = GetFinishedCanCreatePdfList(finishedList);
            if (canCreatePdfList.Count != finishedList.Count)
            {
                MessageBox.Show(MessageConstant.MESSAGE_I_236);

                if (canCreatePdfList.Count == 0)
                {
                    return;
                }
            }

            // These ids fix the local and server folders for every file handled below, so they are
            // read once and reused.
            string projectId = CommonUtil.objToStr(ProjectId);
            //cadl
            string packageId = GetFinishedProduct_PacketID();
            //cadl
            string subitemId = GetFinishedProduct_SubitemID();

            //文件是否打开检查
            if (ExistFinishedFileOpen(canCreatePdfList))
            {
                // Plotting needs the finished files closed. A No answer stops the whole operation,
                // while Yes closes each open finished file before the recheck below.
                MessageBoxResult result = MessageBox.Show(MessageConstant.MESSAGE_I_240, "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }
                else
                {
                    //关闭编辑中文件
                    foreach (FinishedDwgFileData fileRow in canCreatePdfList)
                    {
                        string specialtyCode = CommonUtil.objToStr(fileRow.specialtyCode);
                        string dwgFileId = CommonUtil.objToStr(fileRow.dwgFileId);
                        string dwgFileName = CommonUtil.objToStr(fileRow.dwgFileName);
                        // The path is rebuilt the same way the download step builds it, so
                        // destFile names the document that is open in the editor.
                        string localFilePath = CommonUtil.GetLocalDwgFinishFilePath(projectId, packageId, subitemId, specialtyCode);
                        string destFile = localFilePath + dwgFileName;
                        if (isFileIdInOpenList(fileRow.dwgFileId, (int)DwgFileTypeEnum.FormalFile))
                        {
                            // False is passed as the save flag, so any unsaved edits in these open
                            // finished files are dropped rather than written back.
                            CADUtil.CloseFileWithSaveFlag(destFile, false);
                        }
                    }
                }
            }

            //上面询问是否关闭文件， 结果关闭查询中的文件，没有关闭的话，需要根据再次检查。
            //检查选择文件里的人关闭后是否还在打开着。
            AppEvents.DoEvents();

            // If any file is still open after the user agreed to close it, the method returns
            // without a further message.
            if (ExistFinishedFileOpen(canCreatePdfList))
            {
                return;
            }

            // Plotting also needs a PC3 plotter configuration; without one only a message is
            // shown.
            if (!CADUtil.ExistPc3File())
            {
                MessageBox.Show(MessageConstant.MESSAGE_I_246);
            }
            else
            {
                //选择Ctb文件
                SelectCtbFileWnd selectWindow = new SelectCtbFileWnd();
                // The dialog is owned by the Win32 window that hosts this control, so it stays in
                // front of that window and is modal to it.
                HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                if (hwndSource != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(selectWindow);
                    helper.Owner = hwndSource.Handle;
                }
                if (selectWindow.ShowDialog() == false)
                {
                    return;
                }

                // The chosen plot style table is carried to the PDF step in pdfInfo.ctbFilename.
                string ctbFilename = selectWindow.SelectCtbFile;
                CreatePDFInfo pdfInfo = null;

                //开始文件操作
                DownFinishedLatestFileList(canCreatePdfList, projectId, packageId, subitemId);

                //创建构建对象
                pdfInfo = new CreatePDFInfo();

                // CreatePdfFile takes no file list, so the job is handed over through this shared
                // variable. CreatePDFInfo is a reference type (it is initialised to null above),
                // so the fields set after this assignment are visible through the shared variable.
                ApplicationVariable.createPDFInfo = pdfInfo;

                // Only the permitted files are plotted. The design list is left null and type is 0
                // for this finished-file job.
                pdfInfo.finishedFileList = canCreatePdfList;
                pdfInfo.designFileList = null;

                pdfInfo.type = 0;
                pdfInfo.projectId = CommonUtil.objToStr(ProjectId);
                //cadl
                pdfInfo.projectPacketId = GetFinishedProduct_PacketID();
                //cadl
                pdfInfo.projectSubitemId = GetFinishedProduct_SubitemID();

                pdfInfo.ctbFilename = ctbFilename;

                //   开始构建Pdf。
                try
                {
                    bool hasErorr = false;
                    List<NameandError> detail = new List<NameandError>();
                    // Per-file results are collected in detail and shown in the result window. The
                    // finished list is refreshed after that window closes.
                    CreatePDFModel.CreatePdfFile(ref hasErorr, detail);
                    ShowCreatePdfResultWnd win = new ShowCreatePdfResultWnd();
                    win.ShowDrawInfo(detail);
                    win.ShowDialog();
                    ShowFinishedFileList();
                }
                catch (WebException ex)
                {
                    // Network failures are wrapped with the NetWorkError code, so they are
                    // reported differently from other errors; neither kind is rethrown.
                    ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
                }
                catch (Exception ex)
                {
                    ExceptionUtil.ExceptionExport(ex);
                }

            }
        }

        /// <summary>
        /// 检查Finished文件是否打开。
        /// </summary>
        /// <param name="fileList"></param>
        /// <returns></returns>
        private bool ExistFinishedFileOpen(List<FinishedDwgFileData> fileList)
        {
            // Stops at the first file found in the open list as a formal file. An empty list gives
            // false.
            bool isOpen = false;

            foreach (FinishedDwgFileData fileRow in fileList)
            {
                if (isFileIdInOpenList(fileRow.dwgFileId, (int)DwgFileTypeEnum.FormalFile))
                {
                    isOpen = true;
                    break;
                }
            }
            return isOpen;
        }

        /// <summary>
        /// 检查Design文件是否打开并且编辑中。
        /// </summary>
        /// <param name="fileList"></param>
        /// <returns></returns>
        private bool ExistDesignFileOpenandIsEdited(List<DesignAreaFile> fileList)
        {
            bool exist = false;
            bool isEdited = false;

            string specialtyCode;
            string dwgFileId;
            string DwgFileName;
            string localFilePath;
            string destFile;
            string packetId;
            string subitemId;
            string projectId;

            // The design-side folder comes from the design area combo boxes, not from the
            // finished-product selectors.
            packetId = CommonUtil.objToStr(packetComboBox.SelectedValue);
            subitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);

            projectId = CommonUtil.objToStr(ProjectId);

            foreach (DesignAreaFile fileRow in fileList)
            {
                // Only files registered as open design files are checked for edits.
                if (isFileIdInOpenList(fileRow.dwgFileId, (int)DwgFileTypeEnum.DesignFile))
                {
                    specialtyCode = CommonUtil.objToStr(fileRow.specialtyCode);
                    dwgFileId = CommonUtil.objToStr(fileRow.dwgFileId);
                    DwgFileName = CommonUtil.objToStr(fileRow.dwgFileName);
                    localFilePath = CommonUtil.GetLocalDwgFilePath(projectId, packetId, subitemId, specialtyCode);
                    destFile = localFilePath + DwgFileName;

                    // The edited flag is read only when SetActiveFile returns true for the rebuilt
                    // local path. The first file seen as edited ends the loop with true.
                    if (CADUtil.SetActiveFile(destFile))
                    {
                        isEdited = CADUtil.GetCurdocIsEdited();
                    }
                    if (isEdited)
                    {
                        exist = true;
                        break;
                    }
                }
            }
            return exist;
        }

        /// <summary>
        /// 检查选中文件哪些可以生成PDF。
        /// </summary>
        /// <param name="fileList"></param>
        /// <returns></returns>
        private List<FinishedDwgFileData> GetFinishedCanCreatePdfList(List<FinishedDwgFileData> fileList)
        {
            List<FinishedDwgFileData> canCreatePdfList = new List<FinishedDwgFileData>();

            // Becomes false as soon as any selected file is designed by someone else. Only in that
            // case is the server asked about roles.
            bool isAllSelfDesign = true;
            string userId = ApplicationVariable.userInfo.OBJ.userId;
            List<string> spCodeList = new List<string>();

            foreach (FinishedDwgFileData fileRow in fileList)
            {
                // Files whose designer is the current user are always allowed and are added first,
                // so they come before any role-granted files in the result.
                if (userId.Equals(fileRow.designerUserId))
                {
                    canCreatePdfList.Add(fileRow);
                }
                else
                {

                    //是否已经增加过了。
                    if (!spCodeList.Contains(fileRow.specialtyCode))
                    {
                        spCodeList.Add(fileRow.specialtyCode);
                        isAllSelfDesign = false;
                    }
                }
            }

            if (!isAllSelfDesign)
            {
                string packetId;
                string subitemId;
                string projectId;

                packetId = GetFinishedProduct_PacketID();
                subitemId = GetFinishedProduct_SubitemID();

                projectId = CommonUtil.objToStr(ProjectId);
                //获取动态角色
                //动态角色是否存在。
                SubitemSpecialtyDynamicRoleExistRequestData data = new SubitemSpecialtyDynamicRoleExistRequestData();
                // Example: user U selects A(U, sp1), B(V, sp1) and C(W, sp2). A is added at once
                // and sps becomes "sp1,sp2". If the server returns [sp2], C is added and the
                // result is [A, C].
                data.subitemId = subitemId;
                data.projectId = projectId;
                data.roleCode = "RD009";
                data.userId = userId;
                data.sps = String.Join(",", spCodeList.ToArray());

                // Fills data.resultList. On a failed request it stays null, and only the user's
                // own files remain allowed.
                GetSubitemSpecialtyDynamicRoleExist(data);

                List<string> spCodes = data.resultList;

                if (spCodes != null && spCodes.Count > 0)
                {
                    foreach (FinishedDwgFileData fileRow in fileList)
                    {
                        // Own files were already added in the first loop, so they are skipped here
                        // to avoid adding them twice.
                        if (userId.Equals(fileRow.designerUserId))
                        {
                            continue;
                        }

                        if (spCodes.IndexOf(fileRow.specialtyCode) >= 0)
                        {
                            canCreatePdfList.Add(fileRow);
                        }
                    }
                }
            }
            return canCreatePdfList;
        }

        /// <summary>
        /// 下载最新的成果文件。
        /// </summary>
        private void AllDownFinishedLatestFile()
        {
            // The grid must have rows, a full project, packet and subitem, and a selection before
            // anything is downloaded; each missing part gets its own message.
            List<FinishedDwgFileData> rows = (List<FinishedDwgFileData>)finishedDataGrid.ItemsSource;
            if (rows != null && rows.Count > 0)
            {
                string projectid = CommonUtil.objToStr(ProjectId);
                //cadl
                string packageid = GetFinishedProduct_PacketID();
                //cadl
                string subitemid = GetFinishedProduct_SubitemID();
                //cadl
                if (projectid.Equals("") || packageid.Equals("") || subitemid.Equals(""))
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_010);
                    return;
                }
                //选择文件检查
                List<FinishedDwgFileData> fileList = GetSelectFinishedFileList();
                if (fileList == null || fileList.Count <= 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    return;
                }

                DownFinishedLatestFileList(fileList, projectid, packageid, subitemid);

            }
        }

        /// <summary>
        /// Downloads each listed finished file when its local copy is missing, or when the MD5
        /// check says the copy is not the latest version.
        /// </summary>
        private void DownFinishedLatestFileList(List<FinishedDwgFileData> fileList, string projectid, string packageid, string subitemid)
        {
            //文件可下载检查
            List<string> localFiles = new List<string>();
            List<string> serverFiles = new List<string>();

            string serverFileUrl;
            string localFile;
            string localFilePath;
            string specialtyCode;
            string dwgFileId;
            string dwgFileName;
            string currentVersion;
            string temVersion;
            string[] localFileSingle;
            string[] serverFileSingle;
            string[] dwgFileCreateTime;

            if (fileList.Count > 0)
            {
                // The bar's range is Count + 1 and the loop moves it to 1 … Count, so it stops one
                // step short of full. With an empty list no bar is started, although the finally
                // block still stops one.
                CADUtil.StartBarProgress(MessageConstant.MESSAGE_I_241, fileList.Count + 1, 0);
            }
            // One try block covers the whole loop, so the first failure, for example int.Parse on
            // a non-numeric version, ends all remaining downloads. The failure is reported and the
            // bar is stopped in finally.
            try
            {
                int i = 0;
                foreach (FinishedDwgFileData fileRow in fileList)
                {

                    CADUtil.SetBarProgressCurPos(++i);

                    specialtyCode = fileRow.specialtyCode;
                    dwgFileId = CommonUtil.objToStr(fileRow.dwgFileId);
                    dwgFileName = fileRow.dwgFileName;
                    currentVersion = CommonUtil.objToStr(fileRow.currentVersion);
                    temVersion = CommonUtil.objToStr(fileRow.temVersion);

                    localFilePath = CommonUtil.GetLocalDwgFinishFilePath(projectid, packageid, subitemid, specialtyCode);
                    localFile = localFilePath + dwgFileName;
                    serverFileUrl = CommonUtil.GetServerDwgFileUrl(projectid, packageid, subitemid, specialtyCode);

                    //cadl
                    serverFileUrl = serverFileUrl + CommonUtil.GetServerDwgFileName(dwgFileId, int.Parse(currentVersion), int.Parse(temVersion));
                    localFileSingle = new string[] { localFile };
                    serverFileSingle = new string[] { serverFileUrl };
                    // The update time is passed as a string with a 24-hour clock, in one-element
                    // arrays that run in parallel with the paths.
                    dwgFileCreateTime = new string[] { fileRow.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss") };

                    if (!FileUtil.IsFileExist(localFile))
                    {
                        // The target folder is made first. If it cannot be created, the file is
                        // skipped without a message.
                        if (FileUtil.CreateFolder(localFilePath))
                        {
                            DownloadFinishedDwgFile(serverFileSingle, localFileSingle, dwgFileCreateTime);
                        }
                    }
                    else
                    {

                        // Any non-zero result leads to a download. A copy that matches an older
                        // entry (-1) and a locally changed copy (1) are both overwritten with the
                        // server version.
                        int flag = CheckLocalFileIsLatestByMd5((fileRow.md5History), localFile);
                        if (flag != 0)
                        {
                            DownloadFinishedDwgFile(serverFileSingle, localFileSingle, dwgFileCreateTime);
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                CADUtil.StopShowBarProgress();
            }
        }

        /// <summary>
        /// cadl
        /// 获取动态角色
        /// </summary>
        /// <param name="data"></param>
        private void GetSubitemSpecialtyDynamicRoleExist(SubitemSpecialtyDynamicRoleExistRequestData data)
        {
            // Reset first, so a failed request leaves null rather than a list from an earlier call
            // on the same data object.
            data.resultList = null;

            ProjectModel model = new ProjectModel();

            try
            {
                data.resultList = model.GetSubitemSpecialtyDynamicRoleExist(data, ApplicationVariable.tokenInfo.access_token);

            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 取得Finish读取画面已选择的文件List。
        /// </summary>
        /// <returns></returns>
        private List<FinishedDwgFileData> GetSelectFinishedFileList()
        {
            // Folder rows are skipped, so only file rows are returned. The result is never null
            // and is empty when nothing is selected.
            IList dataItems = finishedDataGrid.SelectedItems;
            List<FinishedDwgFileData> fileList = new List<FinishedDwgFileData>();
            if (dataItems.Count > 0)
            {
                // The foreach casts every selected item to FinishedDwgFileData, so an item of
                // another type would throw here.
                foreach (FinishedDwgFileData row in dataItems)
                {
                    if (row.folderFlag == false)
                    {
                        fileList.Add(row);
                    }
                }
            }
            return fileList;
        }

        /// <summary>
        /// 取得Pdf生成画面已选择的文件List。
        /// </summary>
        /// <returns></returns>
        private List<PDFDrawFileData> GetSelectPdfDrawFileList()
        {
            List<PDFDrawFileData> fileList = new List<PDFDrawFileData>();
            //取得画面表中的ItemsSource
            IList dataItems = pdfDrawFile_DataGrid.SelectedItems;
            if (dataItems.Count > 0)
            {
                // Same rule as the finished grid: selected folder rows are left out and an empty
                // list is returned when nothing is selected.
                foreach (PDFDrawFileData row in dataItems)
                {
                    if (row.folderFlag == false)
                    {
                        fileList.Add(row);
                    }
                }
            }
            return fileList;
        }

        /// <summary>
        /// 开始下载设计文件。
        /// </summary>
        /// <param name="serverfiles"></param>
        /// <param name="localfiles"></param>
        private void DownloadFinishedDwgFile(string[] serverfiles, string[] localfiles, string[] createTime)
        {
            UtilModel model = new UtilModel();
            // The three arrays are matched by index: server file i goes to local file i with
            // update time i.
            model.DownloadDwgFile(serverfiles, localfiles, createTime);
        }
        /// <summary>
        /// 取得画面焦点的行数据。
        /// </summary>
        /// <returns></returns>
        private FinishedDwgFileData GetFinishedFocusRow()
        {
            FinishedDwgFileData row;
            // Returns null when nothing has focus or when the focused row is a folder, so callers
            // only need a null check.
            FinishedDwgFileData focusRow = (FinishedDwgFileData)finishedDataGrid.SelectedItem;
            if (focusRow == null)
            {
                row = null;
            }
            else
            {
                if (focusRow.folderFlag == false)
                {
                    row = focusRow;
                }
                else
                {
                    row = null;
                }
            }
            return row;
        }
        /// <summary>
        /// cadl
        /// </summary>
        /// <param name="md5History"></param>
        /// <param name="localDwgFile"></param>
        /// <returns></returns>
        private int CheckLocalFileIsLatestByMd5(List<string> md5History, string localDwgFile)
        {
            // The server's history has the newest MD5 first. 0 means the local copy equals the
            // newest version, -1 means it equals an older one, and 1 means it matches none or the
            // history is empty.
            string localMd5 = FileUtil.GetFileMD5(localDwgFile);
            if (md5History.Count() > 0)
            {
                string currentMd5 = md5History.First();
                if ((localMd5.Equals(currentMd5)))
                {
                    //如果相等，表示当前版本为最新版本。
                    return 0;
                }
                //md5历史记录中，是否存在对应的md5。
                else if (md5History.Exists(t => t.Equals(localMd5)))
                {
                    //如等等，表示当前本地仅为过去版本。
                    return -1;
                }//进入这个分支文件为修改版本
                else
                {
                    //如果不相等，需要强制更新当前文件为最新版本。
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// 创建Finished操作信息对象。
        /// </summary>
        /// <returns></returns>
        private BatchOperateFileVariable CreateFinishedBathOperateInfo()
        {
            // The finished-side packet and subitem come from the finished-product selectors. The
            // file ids come from the selected non-folder rows, in grid selection order.
            string projectid = CommonUtil.objToStr(ProjectId);
            //cadl
            string packageid = GetFinishedProduct_PacketID();
            //cadl
            string subitemid = GetFinishedProduct_SubitemID();
            string subitemName = CommonUtil.objToStr(subitem_cpComboBox.Text);

            string userId = CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId);
            List<string> fileIds = new List<string>();

            List<FinishedDwgFileData> selectedFiles = GetSelectFinishedFileList();
            if (selectedFiles != null)
            {
                foreach (FinishedDwgFileData fileRow in selectedFiles)
                {
                    fileIds.Add(fileRow.dwgFileId);
                }
            }

            BatchOperateFileVariable opInfo = new BatchOperateFileVariable();
            opInfo.projectName = CommonUtil.objToStr(projectNameLabel.Content);
            opInfo.projectId = projectid;
            opInfo.packageId = packageid;
            opInfo.subitemName = subitemName;
            opInfo.curSubitemId = subitemid;
            opInfo.userId = userId;
            opInfo.selectFileIds = fileIds;
            // fileType 0 marks finished files here; the design-side builder uses 1. partsFlag is
            // read from the finished-product selector.
            opInfo.fileType = 0;
            opInfo.partsFlag = GetFinishedProduct_PartsFlag();

            // The info is kept in the shared variable, where it is still available after this
            // method returns. Callers then queue the batch command.
            ApplicationVariable.batchOperateFileVariable = opInfo;

            return opInfo;
        }

        /// <summary>
        /// 创建Design操作信息对象。
        /// </summary>
        /// <returns></returns>
        private BatchOperateFileVariable CreateDesignBathOperateInfo()
        {
            // Same shape as the finished-side builder, but the values come from the design area
            // combo boxes and the selected design rows.
            string packageid = CommonUtil.objToStr(packetComboBox.SelectedValue);
            string subitemid = CommonUtil.objToStr(subitemComboBox.SelectedValue);
            string projectid = CommonUtil.objToStr(ProjectId);
            string subitemName = CommonUtil.objToStr(subitemComboBox.Text);
            string userId = CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId);
            List<string> fileIds = new List<string>();

            List<DesignAreaFile> selectedFiles = getSelectDesignFileItems();
            if (selectedFiles != null)
            {
                foreach (DesignAreaFile fileRow in selectedFiles)
                {
                    fileIds.Add(fileRow.dwgFileId);
                }
            }

            BatchOperateFileVariable opInfo = new BatchOperateFileVariable();
            opInfo.projectName = CommonUtil.objToStr(projectNameLabel.Content);
            opInfo.projectId = projectid;
            opInfo.packageId = packageid;
            opInfo.subitemName = subitemName;
            opInfo.curSubitemId = subitemid;
            opInfo.userId = userId;
            opInfo.selectFileIds = fileIds;
            opInfo.fileType = 1;

            // partsFlag comes from the radio buttons, through GetDesignAreaType.
            opInfo.partsFlag = GetDesignAreaType();

            ApplicationVariable.batchOperateFileVariable = opInfo;

            return opInfo;
        }

        /// <summary>
        /// 共通执行批处理文件。
        /// </summary>
        private void SentBatchOperateFileCommon()
        {
            //发送命令
            DocumentCollection dm = Application.DocumentManager;
            Document doc = dm.MdiActiveDocument;
            // SendStringToExecute queues the command in the active document and it runs after the
            // current handler returns. The trailing carriage return acts as Enter to submit it.
            // The three false flags mean: do not activate, do not wrap up an inactive document,
            // and do not echo. With no active document nothing is sent.
            if (doc != null) doc.SendStringToExecute("BatchOperateFiles\r", false, false, false);
        }

        private int GetDesignAreaType()
        {
            // IsChecked is a nullable bool, so it is compared with true. If neither button is
            // checked, the result falls back to kAllMyDwg, the same as rdoNormal.
            if (rdoNormal.IsChecked == true)
            {
                return DesignAreaType.kAllMyDwg;
            }
            else if (rdoLingjian.IsChecked == true)
            {
                return DesignAreaType.kMyDesignDwg;
            }
            else return DesignAreaType.kAllMyDwg;
        }



        /// <summary>
        /// 生成MenuItem的项目
        /// </summary>
        /// <param name="name"></param>
        /// <param name="header"></param>
        /// <param name="eventHandler"></param>
        /// <param name="cm"></param>
        /// <returns></returns>
        private MenuItem CreateMenuItem(string name, string header, RoutedEventHandler eventHandler, ContextMenu cm)
        {
            // The item is wired to the handler and added to cm before it is returned, so callers
            // need not add it again.
            MenuItem menuItem = new MenuItem();
            menuItem.Name = name;
            menuItem.Header = header;
            menuItem.Click += eventHandler;
            cm.Items.Add(menuItem);
            return menuItem;
        }

        /// <summary>
        /// 本地文件不存在时重新下载。
        /// </summary>
        /// <param name="localFile"></param>
        /// <param name="md5History"></param>
        /// <param name="localPath"></param>
        /// <param name="dwgFileId"></param>
        /// <param name="dwgFileDetailId"></param>
        /// <param name="packageid"></param>
        /// <param name="subitemid"></param>
        /// <param name="specialtyCode"></param>
        /// <param name="designerUserId"></param>
        /// <param name="md5"></param>
        private void DownFileIfLocalIsNotExist(string localFile, List<string> md5History, string localPath, string dwgFileId,
            string dwgFileDetailId, string packageid, string subitemid, string specialtyCode, string designerUserId, string md5)
        {

            bool needDown = false;
            // Only a missing local file triggers a download. An existing file is left as it is,
            // whatever its MD5.
            if (!FileUtil.IsFileExist(localFile))
            {
                needDown = true;
            }

            if (needDown == true)
            {
                //把文件下载下来
                if (FileUtil.CreateFolder(localPath))
                {
                    DesignAreaModel model = new DesignAreaModel();
                    // Asks the server for the newest version of this one file id. The matching row
                    // supplies the version numbers for the server file name and the update time.
                    List<NewestDwgFile> files = model.getNewestDWGFile(ProjectId, new string[] { dwgFileId }, ApplicationVariable.tokenInfo.access_token);
                    //cadl
                    string serverFile = "";
                    string[] updateTime = new string[1];
                    foreach (NewestDwgFile row in files)
                    {
                        // If no returned row matches, serverFile and updateTime[0] keep their
                        // initial values and are still passed on.
                        if (row.dwgFileId.Equals(dwgFileId))
                        {
                            //cadl
                            serverFile = CommonUtil.GetServerDwgFileUrl(ProjectId, packageid, subitemid, specialtyCode)
                                       + CommonUtil.GetServerDwgFileName(dwgFileId, row.dwgFileVer, row.dwgFileTmpVer);
                            updateTime[0] = row.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }
                    string[] serverFiles = new string[] { serverFile };
                    string[] localFiles = new string[] { localFile };
                    // Unlike the finished-file download, this call also takes the detail id and
                    // the designer, for the file's reference relations.
                    DownloadDwgFileAndRefRelation(serverFiles, localFiles, updateTime, ProjectId, packageid, dwgFileDetailId,
                        designerUserId, "");
                }
            }
        }

        /// <summary>
        /// 创建文件并上传到服务器。
        /// </summary>
        /// <param name="projectid"></param>
        /// <param name="packageid"></param>
        /// <param name="packagename"></param>
        /// <param name="subitemid"></param>
        /// <param name="subitemName"></param>
        /// <param name="selectspcode"></param>
        /// <param name="selectspname"></param>
        /// <param name="fileName"></param>
        /// <param name="subitemType"></param>
        /// <param name="localFile"></param>
        /// <returns></returns>
        private bool CreateFileandUpload(string projectid, string packageid, string packagename
            , string subitemid, string subitemName, string selectspcode, string selectspname
            , string fileName, int subitemType, int partsFlag, string localFile)
        {
            bool flag = true;

            string editName = fileName;
            // The local file's last-write time is sent as dwgFileUpdateTime, in the same format
            // the download calls use.
            DateTime localLastWriteTime = File.GetLastWriteTime(localFile);

            string userId = ApplicationVariable.userInfo.OBJ.userId;
            // 创建Dwg文件
            System.Collections.Hashtable rqstData = new System.Collections.Hashtable();
            rqstData.Add("projectId", projectid);
            rqstData.Add("projectPacketId", packageid);
            rqstData.Add("projectPacketName", packagename);
            rqstData.Add("projectSubitemId", subitemid);
            rqstData.Add("projectSubitemName", subitemName);
            rqstData.Add("specialtyCode", selectspcode);
            rqstData.Add("specialtyName", selectspname);
            rqstData.Add("designerUserId", userId);
            rqstData.Add("designerUserName", ApplicationVariable.userInfo.OBJ.userName);
            rqstData.Add("dwgFileName", editName);
            // The record starts at version 1, temporary version 0, which matches the server file
            // name used in the upload below.
            rqstData.Add("dwgFileVer", "1");
            rqstData.Add("dwgFileTmpVer", "0");
            //cadl
            string uploadUrl = CommonUtil.GetServerDwgFileUrl(projectid, packageid, subitemid, selectspcode) + editName;
            rqstData.Add("dwgServerUrl", uploadUrl.Substring(24));
            rqstData.Add("dwgFileType", "0");
            rqstData.Add("dwgProofreadFlag", "0");
            rqstData.Add("dwgFinishedFlag", "0");
            rqstData.Add("dwgFileUpdateTime", localLastWriteTime.ToString("yyyy-MM-dd HH:mm:ss"));
            rqstData.Add("subitemType", subitemType);
            rqstData.Add("partsFlag", partsFlag);
            rqstData.Add("md5", FileUtil.GetFileMD5(localFile));
            string newDwgFileID = "";
            string createFileDesignRelationType = "";
            CreateDWGModel createDWGModel = new CreateDWGModel();
            // The new file id comes back through the ref parameter. A null, empty or "0" id counts
            // as failure, and nothing is uploaded.
            createDWGModel.CreateDwgFileToDB(rqstData, ApplicationVariable.tokenInfo.access_token, ref newDwgFileID, ref createFileDesignRelationType);

            if (newDwgFileID == null || newDwgFileID.Equals("") || newDwgFileID.Equals("0"))
            {
                flag = false;
            }
            else
            {
                //创建文件：根据目录 ＋ URL 每个文件上传到服务器上
                UtilModel utilModel = new UtilModel();
                //cadl
                if (utilModel.UploadDwgFile(CommonUtil.GetServerDwgFileUrl(projectid, packageid, subitemid, selectspcode),
                    CommonUtil.GetServerDwgFileName(newDwgFileID, 1, 0), localFile))
                {
                    // After a successful upload the file is opened in the editor. If that fails,
                    // the method returns false at once.
                    if (!CADUtil.OpenFile(localFile, false))
                        return false;

                    string curDoc = GetActiveDocFile();
                    //cadl
                    string curFile = CommonUtil.GetLocalDwgFilePath(projectid, packageid, subitemid, selectspcode);
                    // Only when the active document is exactly the expected local design path is
                    // the file registered as an open design file and its reference relations
                    // uploaded; otherwise the result is false.
                    if (curDoc.Equals(curFile + fileName))
                    {
                        addFileToOpenFileList(projectid, packageid, subitemid, selectspcode, newDwgFileID,
                                    localFile, userId, partsFlag, (int)DwgFileTypeEnum.DesignFile);

                        //上传Ref关系。
                        RefMainDrawData newMainDrawInfo = UpdateCreateFileRefRelation(projectid, packageid, curFile + fileName, newDwgFileID);
                        UploadRefRelation(newMainDrawInfo, createFileDesignRelationType, projectid);
                    }
                    else
                    {
                        flag = false;
                    }

                }
                else
                {
                    // 新建文件没有上传，将DB也删掉
                    createDWGModel.DeleteDwgFileInfoByDwgFileID(newDwgFileID);
                    flag = false;
                }
            }
            return flag;
        }

        /// <summary>
        /// 取得我的设计文件List。
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        private List<DesignAreaFile> GetMyDesignDwgFileList(string userId)
        {
            List<DesignAreaFile> localAll = GetMyNormalDesignDwgFileList();
            List<DesignAreaFile> myDesignDwgFileList = new List<DesignAreaFile>();
            if (localAll != null && localAll.Count > 0)
            {
                foreach (DesignAreaFile fileRow in localAll)
                {
                    // Keeps only rows whose partsFlag is 2, whose referenceFlag is non-zero, and
                    // whose designer is userId. The order of the fetched list is kept.
                    if (!(fileRow.partsFlag == 2))
                    {
                        continue;
                    }

                    if (fileRow.referenceFlag == 0)
                    {
                        continue;
                    }

                    if (fileRow.designerUserId.Equals(userId))
                    {
                        myDesignDwgFileList.Add(fileRow);
                    }
                }
            }
            return myDesignDwgFileList;
        }

        /// <summary>
        /// 取得选中的设计文件的所有文件
        /// </summary>
        /// <returns></returns>
        private List<DesignAreaFile> GetMyNormalDesignDwgFileList()
        {
            // Queries the selected subitem over every specialty from GetAllFileSpecialty, for the
            // current user, with file type 2.
            string subitemid = CommonUtil.objToStr(subitemComboBox.SelectedValue);

            string[] sps = GetAllFileSpecialty();
            int fileType = 2;
            // query dwg file list
            DesignAreaModel designAreaModel = new DesignAreaModel();
            return designAreaModel.getProjectSubitemFileListNew(subitemid, sps, null, fileType, 0,
                ApplicationVariable.userInfo.OBJ.userId, ApplicationVariable.tokenInfo.access_token);
        }

        private bool DownEmptyTemplate(ObservableCollection<NewDrawFileInfo> fileList)
        {
            bool r = true;
            foreach (NewDrawFileInfo row in fileList)
            {
                // Each row's template is checked on its own, and only missing ones are fetched
                // from the shared standard template folder on the server.
                if (!IsLocalTemplateFileExist(row.template))
                {
                    //先建立文件夹
                    if (FileUtil.CreateFolder(CommonUtil.GetLocalStandardTemplatePath()))
                    {
                        CreateDWGModel createDWGModel = new CreateDWGModel();
                        createDWGModel.DownloadTemplate(CommonUtil.GetServerStandardTemplateUrl() + CommonUtil.ToRealURL(CommonConstant.TEMPLATE_SPALL_CODE) + FileUtil.GetFileName(row.template), row.template);
                    }
                    else
                    {
                        // A folder that cannot be created shows an error and marks the result
                        // false, but the loop still goes on to the remaining rows.
                        MessageBox.Show(MessageConstant.MESSAGE_E_011);
                        r = false;
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// cadl
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="uploadFileList"></param>
        private void GetLatestDwgFileInfoForUploadFile(string projectId, List<DesignAreaFile> uploadFileList, ref bool bError)
        {
            bError = false;

            ProjectModel model = new ProjectModel();

            // Builds a comma-separated id list, e.g. ids "11" and "12" give "11,12". An empty
            // input list returns early with bError false and the list unchanged.
            string dwgFileIdStrs = "";
            List<string> dwgFileIds = new List<string>();
            foreach (DesignAreaFile fileRow in uploadFileList)
            {
                dwgFileIds.Add(fileRow.dwgFileId);
                if (dwgFileIdStrs.Length == 0)
                {
                    dwgFileIdStrs = fileRow.dwgFileId;
                }
                else
                {
                    dwgFileIdStrs = dwgFileIdStrs + "," + fileRow.dwgFileId;
                }
            }

            if (dwgFileIdStrs.Length == 0)
            {
                return;
            }

            try
            {
                // If this request throws, the Clear below is never reached, so the caller's list
                // keeps its old contents and bError is set.
                List<DesignFileListResultData> dataList =
                model.GetLatestDwgFileInfoByFileId(projectId, dwgFileIdStrs, ApplicationVariable.tokenInfo.access_token);

                //清空画面
                uploadFileList.Clear();

                foreach (DesignFileListResultData row in dataList)
                {
                    // Rows for ids that were not asked for are skipped. Fields not copied here
                    // keep the defaults of a new DesignAreaFile.
                    if (dwgFileIds.IndexOf(row.dwgFileId) < 0)
                    {
                        continue;
                    }

                    DesignAreaFile data = new DesignAreaFile();
                    data.projectId = row.projectId;
                    data.projectSubitemId = row.projectSubitemId;
                    data.projectPacketId = row.projectPacketId;
                    data.specialtyCode = row.specialtyCode;
                    data.dwgFileId = row.dwgFileId;
                    data.dwgFileName = row.dwgFileName;
                    data.designerUserId = row.designerUserId;
                    data.temVersion = row.temVersion;
                    data.currentVersion = row.currentVersion;
                    data.dwgFileDetailId = row.dwgFileDetailId;

                    uploadFileList.Add(data);
                }

            }
            catch (Exception)
            {
                bError = true;
            }

        }

        /// <summary>
        /// 发送目录表命令
        /// </summary>
        /// <returns>true 允许发送目录表命令， false 不允许发送目录表命令</returns>
        private bool AllowCreateCataLog()
        {
            bool r = false;

            Document doc = CADUtil.GetActiveDoc();
            if (doc == null)
            {
                r = false;
                MessageBox.Show(MessageConstant.MESSAGE_E_255);
                return r;
            }

            // The active document is looked up by its full name in the open-file registry.
            // Drawings that were not opened through this system are not in it and are refused.
            string curFileName = doc.Name;

            OpenedFileListManage openedFileManage = ApplicationVariable.openFileManage;

            OpenFileInfo fileInfo = openedFileManage.GetOpenFileInfoByFileName(curFileName);

            //对于非协同的dwt或者DWG进行检查
            if (fileInfo == null)
            {
                r = false;
                MessageBox.Show(MessageConstant.MESSAGE_E_255);
                return r;
            }

            //是成品文件
            if (fileInfo.type == (int)DwgFileTypeEnum.FormalFile)
            {
                r = false;
                MessageBox.Show(MessageConstant.MESSAGE_E_256);
                return r;
            }

            //是主体
            if (fileInfo.partsFlag != 2)
            {
                r = false;
                MessageBox.Show(MessageConstant.MESSAGE_E_257);
                return r;
            }

            return true;
        }
    }
}
