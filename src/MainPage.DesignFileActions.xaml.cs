/*
 * Handles the main page's toolbar actions on design-area drawings: creating and uploading
 * baselines, reassigning a designer, uploading, opening a drawing as a reference in AutoCAD,
 * providing information, opening the local folder, standard review, PDF creation, finished-product
 * dialogs, file history and deletion. Each handler reads the current selection from designDataGrid
 * and the packet and subitem combo boxes, and reads the logged-in user from
 * ApplicationVariable.userInfo. Most handlers then open a modal window, whose owner is set to the
 * hosting Win32 window when there is one, or call a model class that talks to the server. Several
 * handlers call refreshDesignFileList afterwards so the grid shows the server's new state. Every
 * handler wraps a WebException in a BaseException and passes it to ExceptionUtil.ExceptionExport,
 * and passes any other exception there unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using CDCS_Model;
using CDCD_JasonSerielData;
using CDCS_Static;
using Autodesk.AutoCAD.ApplicationServices;
using System.Net;
using CDCS_Util;
using CDCS_Variable;
using Newtonsoft.Json;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using CDCS_JsonFileUtil;
using System.Data;
using System.Windows.Threading;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using DataTable = System.Data.DataTable;
using Exception = System.Exception;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Microsoft.Win32;
using Autodesk.AutoCAD.EditorInput;

namespace TorraLix
{
    /// <summary>
    /// 主页
    /// </summary>
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Opens the create-baseline dialog for the current project and packet, using the user's
        /// first specialty code. A permission check and a check for at least one user specialty
        /// come first. The success alert appears only when the dialog returns true.
        /// </summary>
        private void createBaseline_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The finally block restores the arrow cursor, so the early returns below and any
                // exception still leave the cursor usable.
                Cursor = Cursors.Wait;

                // When IsAllowedToCreatBaseline returns false, an alert is shown and no dialog
                // opens.
                if (!IsAllowedToCreatBaseline())
                {
                    Application.ShowAlertDialog(MessageConstant.MESSAGE_I_102);
                    return;
                }

                string userId = ApplicationVariable.userInfo.OBJ.userId;
                string userName = ApplicationVariable.userInfo.OBJ.userLoginName;

                ProjectInfoInMainpage mainPageInfo = GetProjectInfoFromMainPage();
                List<UserSpecialty> userSpList = ApplicationVariable.userInfo.OBJ.userSpecialtyList;
                // A null or empty specialty list stops here, because index 0 is read further down.
                // With two specialties, only the first one's code is passed on.
                if (userSpList == null || userSpList.Count == 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_022);
                    return;
                }
                
                CreateBaseLineWnd wnd = new CreateBaseLineWnd();
                wnd.projectId = mainPageInfo.Projectid;
                wnd.projectPacketId = mainPageInfo.ProjectPacket.projectPacketId;
                wnd.specialtyCode = userSpList[0].specialtyCode;
                wnd.createUserId = userId;
                wnd.createUserName = userName;
                // ShowDialog returns a nullable bool; comparing to true treats both false and null
                // as "not created".
                if (wnd.ShowDialog() == true)
                {
                    Application.ShowAlertDialog("创建成功");
                }

            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Checks baseline permission for the selected project, packet and subitem. It then lets
        /// the user set baseline files from the selected design files. The list is first handed to
        /// GetSelectFileForBaseLine with the user's specialty code, and the dialog opens only if
        /// that list then holds any files.
        /// </summary>
        private void uploadBaseLineDwgFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string userId = ApplicationVariable.userInfo.OBJ.userId;
                string userName = ApplicationVariable.userInfo.OBJ.userLoginName;
                string package = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string subitem = CommonUtil.objToStr(subitemComboBox.SelectedValue);

                // isAllow starts false, so nothing happens unless AllowSetBaseLineInfo sets it to
                // true through the ref parameter. The return is silent here.
                bool isAllow = false;
                AllowSetBaseLineInfo(ref isAllow, subitem, ProjectId, package);

                if (!isAllow) { return; }


                // Stays empty when the user has no specialty; otherwise it takes the first
                // specialty's code.
                string spCode = "";
                if (ApplicationVariable.userInfo.OBJ.userSpecialtyList.Count > 0)
                {
                    spCode = ApplicationVariable.userInfo.OBJ.userSpecialtyList[0].specialtyCode;
                }

                
                List<DesignAreaFile> uploadList = getSelectDesignFileItems();

                GetSelectFileForBaseLine(uploadList, spCode);

                // The count is read after GetSelectFileForBaseLine has received the list, so the
                // list as left by that call decides whether the dialog opens.
                if (uploadList.Count == 0)
                {
                    //提示无文件可提交基线
                    MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    return;
                }

                SetBaseLineFilesWnd wnd = new SetBaseLineFilesWnd();
                wnd.projectId = ProjectId;
                wnd.projectPacketId = package;
                wnd.createUserId = userId;
                wnd.createUserName = userName;
                wnd.specialtyCode = spCode;
                wnd.subitemid = subitem;
                wnd.uploadFileList = uploadList;


                // When this control is hosted in a Win32 window, the dialog's owner is set to that
                // window's handle, so the dialog stays above it and is modal to it. When there is
                // no HwndSource, the dialog opens without an owner.
                HwndSource source = PresentationSource.FromDependencyObject(this) as HwndSource;
                if (source != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(wnd);
                    helper.Owner = source.Handle;
                }

                wnd.ShowDialog();

              
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        
        /// <summary>
        /// Reassigns the designer of the selected drawings. After the baseline permission check
        /// passes, the dwgFileId of each selected row is collected, the user picks a project
        /// member, and updDWGDesigner sends all ids in one request. The grid is refreshed whether
        /// the server reports success or not.
        /// </summary>
        private void updateDesigner_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string userId = ApplicationVariable.userInfo.OBJ.userId;
                string userName = ApplicationVariable.userInfo.OBJ.userLoginName;
                string package = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string subitem = CommonUtil.objToStr(subitemComboBox.SelectedValue);


                bool isAllow = false;
                AllowSetBaseLineInfo(ref isAllow, subitem, ProjectId, package);

                if (isAllow)
                {
                    IList rowFiles = designDataGrid.SelectedItems;

                    // The array has one slot per selected row; for example, three selected rows
                    // give three ids, filled in selection order by idx.
                    string[] fileIds = new string[rowFiles.Count];
                    string spcode = "";

                    if (rowFiles != null && rowFiles.Count > 0)
                    {
                        
                        int idx = 0;
                        // Each selected item is cast to DesignAreaFile. An item of another type
                        // would throw InvalidCastException, which the general catch exports.
                        foreach (DesignAreaFile att in rowFiles)
                        {
                            // Overwritten on every pass, so the specialty of the last row iterated
                            // is what the user-selection window receives. For example, rows of
                            // specialties A then B give B.
                            spcode = att.specialtyCode;
                            string selectedFileId = CommonUtil.objToStr(att.dwgFileId);
                            fileIds[idx] = selectedFileId;
                            idx++;
                        }

                        ProjectUserSelectWnd wnd = new ProjectUserSelectWnd();
                        wnd.projectId = ProjectId;
                        wnd.packageId = package;
                        wnd.spCode = spcode;

                        if (wnd.ShowDialog() == true)
                        {
                            string nextUserId = wnd.userId;
                            string nextUserName = wnd.userName;
                            // An accepted dialog with no user chosen sends nothing to the server.
                            if (string.IsNullOrEmpty(nextUserId))
                            {
                                return;
                            }

                            ProjectModel projectDAL = new ProjectModel();
                            UpdateDWGFileNameRequestData json = projectDAL.updDWGDesigner(ProjectId,
                                fileIds, nextUserId, nextUserName, ApplicationVariable.tokenInfo.access_token);
                            // A non-OK status only shows E_272; execution still falls through to
                            // the refresh.
                            if (!json.code.Equals(CommonConstant.REQ_STATUS_CODE_OK))
                            {
                                MessageBox.Show(MessageConstant.MESSAGE_E_272);//E_272
                            }

                            refreshDesignFileList();

                        }
                    }
                    else
                    {
                        MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    }
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Passes the selected design files, together with the current project, packet and subitem,
        /// to UploadDwgFile. That call does all the checking and uploading.
        /// </summary>
        private void uploadFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string package = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string subitem = CommonUtil.objToStr(subitemComboBox.SelectedValue);

                List<DesignAreaFile> uploadList = getSelectDesignFileItems();
                UploadDwgFile(true, ProjectId, package, subitem, uploadList);
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Opens the first selected drawing in AutoCAD as a reference. The local path is built from
        /// project, packet, subitem, specialty and file name. The file is downloaded only when no
        /// local copy exists. The drawing is then opened and recorded in the open-file list, and
        /// the page's selection is stored in ApplicationVariable. Finally, the GetXrefList command
        /// is queued in the active document and the grid is refreshed.
        /// </summary>
        private void referDraws_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;

                List<DesignAreaFile> downloadList = getSelectDesignFileItems();
                //获取local realtive path
                if (downloadList == null || downloadList.Count == 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    return;
                }
                // Only the first selected row is used; any others are ignored.
                DesignAreaFile downloadFile = downloadList[0];
                DesignAreaModel designareafileDAL = new DesignAreaModel();
                UtilModel utilDAL = new UtilModel();

                string dwgFileName = CommonUtil.objToStr(downloadFile.dwgFileName);
                // ToRealDirectory is applied to the directory part only, and the file name is
                // appended directly, giving a full file path.
                string localAbsoluateFilePath = FileUtil.ToRealDirectory(CommonUtil.GetLocalDwgFilePath(ProjectId, CommonUtil.objToStr(packetComboBox.SelectedValue), CommonUtil.objToStr(subitemComboBox.SelectedValue), downloadFile.specialtyCode)) + dwgFileName;


                // The server file name comes from the file id, its current version and its
                // temporary version. It is then appended to the server URL for the same project,
                // packet, subitem and specialty.
                string serverDWGfilename = CommonUtil.GetServerDwgFileName(downloadFile.dwgFileId,
                        downloadFile.currentVersion, downloadFile.temVersion);
                string serverFileUrl = CommonUtil.GetServerDwgFileUrl(ProjectId, CommonUtil.objToStr(packetComboBox.SelectedValue), CommonUtil.objToStr(subitemComboBox.SelectedValue), downloadFile.specialtyCode) + serverDWGfilename;


                //modify on 2015-05-14,避免临时文件被视图软件打开产生冲突的问题
                string localBaseDirectory = localAbsoluateFilePath;

                // DownloadDwgFileAndRefRelation takes parallel arrays, so index 0 of sourceFiles,
                // destFiles and lastUpdate together describe the one file.
                string[] sourceFiles = new string[1];
                sourceFiles[0] = serverFileUrl;

                string[] destFiles = new string[1];
                destFiles[0] = localAbsoluateFilePath;
                string[] lastUpdate = new string[1];
                // The update time is formatted as year-month-day and 24-hour
                // hours:minutes:seconds.
                lastUpdate[0] = downloadFile.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
                // An existing local copy is opened as it is, with no download and no version
                // comparison here.
                if (!FileUtil.IsFileExist(localAbsoluateFilePath))
                {
                    DownloadDwgFileAndRefRelation(sourceFiles, destFiles, lastUpdate, ProjectId,
                       CommonUtil.objToStr(packetComboBox.SelectedValue), downloadFile.dwgFileDetailId, downloadFile.designerUserId, downloadFile.md5);
                }

                // If AutoCAD fails to open the file, the handler returns before the file is
                // recorded or any global state changes. The finally block still resets the cursor.
                if (!CADUtil.OpenFile(localBaseDirectory, false))
                {
                    return;
                }

                // The file is registered as a design file (DwgFileTypeEnum.DesignFile) under its
                // local path. isFileIdInOpenList later checks this list to block review, PDF
                // creation and deletion.
                addFileToOpenFileList(ProjectId, CommonUtil.objToStr(packetComboBox.SelectedValue), 
                    CommonUtil.objToStr(subitemComboBox.SelectedValue), downloadFile.specialtyCode, 
                    downloadFile.dwgFileId, localBaseDirectory, downloadFile.designerUserId, 
                    downloadFile.partsFlag, (int)DwgFileTypeEnum.DesignFile);

                // These globals are set only after a successful open, so code reading
                // ApplicationVariable sees the context of the drawing just opened.
                ApplicationVariable.projectID = ProjectId;
                ApplicationVariable.projectBatchID = CommonUtil.objToStr(batchComboBox.SelectedValue);
                ApplicationVariable.subitemID = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                ApplicationVariable.packetID = CommonUtil.objToStr(packetComboBox.SelectedValue);
                ApplicationVariable.subitemTypeID = CommonUtil.objToStr(subitemTypeComboBox.SelectedValue);
                ApplicationVariable.selectIdx = subitemComboBox.SelectedIndex;
                ApplicationVariable.currentFileName = dwgFileName;
                ApplicationVariable.mainFileSpcode = downloadFile.specialtyCode;


                // SendStringToExecute queues the command text, with \r acting as Enter, to run
                // after this handler returns. The flags activate the document, do not wrap up an
                // inactive document, and echo the command. The call is skipped when there is no
                // active document.
                DocumentCollection docManager = Application.DocumentManager;
                Document doc = docManager.MdiActiveDocument;
                if(doc != null)
                    doc.SendStringToExecute("GetXrefList\r", true, false, true);

                refreshDesignFileList();

            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Lets the user attach provided information to drawings. The user's specialties go into
        /// two index-aligned arrays; for example, two specialties give code and name arrays of
        /// length two, where element 0 of each belongs together. On OK, one UpdateProvideInfo
        /// request is sent per file chosen in the dialog, then the grid is refreshed and a success
        /// message is shown.
        /// </summary>
        private void provideInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
             

                int userSpecialtyCount = ApplicationVariable.userInfo.OBJ.userSpecialtyList.Count;
                String[] spcodes = new String[userSpecialtyCount];
                String[] spnames = new String[userSpecialtyCount];
                for (int i=0; i<userSpecialtyCount; i++)
                {
                    UserSpecialty us = ApplicationVariable.userInfo.OBJ.userSpecialtyList[i];
                    spcodes[i] = us.specialtyCode;
                    spnames[i] = us.specialtyName;
                }

                ProvideInformationWnd wnd = new ProvideInformationWnd();
                wnd.spCodes = spcodes;
                wnd.spNames = spnames;
                wnd.provideUserID = ApplicationVariable.userInfo.OBJ.userId;
                wnd.provideUserName = ApplicationVariable.userInfo.OBJ.userName;
                // The grid's current selection is passed in as the starting list, but the files
                // actually updated come from wnd.selectProvideList after the dialog closes.
                wnd.provideList = designDataGrid.SelectedItems;

                HwndSource source = PresentationSource.FromDependencyObject(this) as HwndSource;
                if (source != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(wnd);
                    helper.Owner = source.Handle;
                }

                if (wnd.ShowDialog() == true)
                {
                    IList selectProvideList = wnd.selectProvideList;
                    string provideContent = wnd.provideContent;
                    string type = CommonUtil.objToStr(wnd.provideType);

                    ProvideModel provideDAL = new ProvideModel();
                    foreach (DesignAreaFile f in selectProvideList)
                    {
                        // A new Hashtable is built for each file; only dwgFileID differs between
                        // requests. The type and content entered once in the dialog are sent for
                        // every file.
                        Hashtable values = new Hashtable();
                        values.Add("projectId", ProjectId);
                        values.Add("dwgFileID", f.dwgFileId);
                        values.Add("referenceFlag", type);
                        values.Add("referenceContent", provideContent);

                        provideDAL.UpdateProvideInfo(values, ApplicationVariable.tokenInfo.access_token);
                    }

                    refreshDesignFileList();
                    MessageBox.Show(MessageConstant.MESSAGE_I_269);//“提供资料成功”
                }
                else
                {
                    
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Opens the local working folder for the selected row's specialty, passing the file name
        /// when the row is a file. The folder path is workspace, then the DWG and design-area
        /// subfolders, then project, packet, subitem and specialty. Each part goes through
        /// ToRealDirectory before being joined.
        /// </summary>
        private void openFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string projectId = ProjectId;
                string packId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string packageName = CommonUtil.objToStr(packetComboBox.DisplayMemberPath);
                string subitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                string subitemName = CommonUtil.objToStr(subitemComboBox.DisplayMemberPath);

                string spcode = "";
                string dwgFileName = "";
                IList rowFiles = designDataGrid.SelectedItems;
                List<DesignAreaFile> rowlist = new List<DesignAreaFile>();
                // With several rows selected, the loop always breaks on its first item, so only
                // the first row counts. It takes that row's specialty, and its file name unless it
                // is a folder. With one row selected, the other branch gives the same result. With
                // none selected, the handler stops with a prompt.
                if (rowFiles.Count > 1)
                {
                    foreach (DesignAreaFile att in rowFiles)
                    {
                        spcode = att.specialtyCode;
                        if (att.folderFlag)
                        {
                            break;
                        }

                        dwgFileName = att.dwgFileName;
                        break;
                    }
                }
                else if (rowFiles.Count > 0)
                {
                    foreach (DesignAreaFile att in rowFiles)
                    {
                        spcode = att.specialtyCode;
                        if (!att.folderFlag)
                        {
                            dwgFileName = att.dwgFileName;
                        }

                    }
                }
                else
                {
                    MessageBox.Show("请先选择文件！");
                    return;
                }


                string folderName = FileUtil.ToRealDirectory(ApplicationVariable.workSpace)
                    + FileUtil.ToRealDirectory(CommonConstant.WORK_SPACE_DWG)
                    + FileUtil.ToRealDirectory(CommonConstant.WORK_SPACE_AREA_DESIGN)
                    + FileUtil.ToRealDirectory(projectId) + FileUtil.ToRealDirectory(packId)
                    + FileUtil.ToRealDirectory(subitemId)
                    + FileUtil.ToRealDirectory(spcode);

                // dwgFileName stays empty when the chosen row is a folder row.
                CommonUtil.OpenFolder(folderName, dwgFileName);
          

            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /**
         * 设计文件标准化审查
         */
        private void standardExamine_Click(object sender, RoutedEventArgs e)
        {
            // Starts a standard review for the selected drawings that the current user designed.
            // Rows by other designers are dropped, and E_278 warns about them. If none of the
            // user's own rows remain, I_232 is shown only when that warning was not already given.
            // If any selected row is open in the open-file list, I_263 is shown and nothing
            // starts. Otherwise the kept ids go to StartThreadForStandardCheck as one
            // comma-separated string.
            try
            {
                List<DesignAreaFile> subFile = new List<DesignAreaFile>();

                List<DesignAreaFile> rowFiles = getSelectDesignFileItems();

                UserInfoData userInfo = ApplicationVariable.userInfo;

                bool existNoCurrentUserDesignedFile = false;
                //（设计节点下只有设计人为自己的文件才可选）
                foreach (DesignAreaFile att in rowFiles)
                {
                    string filedBy = att.designerUserId;
                    if (userInfo.OBJ.userId.Equals(filedBy))
                    {
                        subFile.Add(att);
                    }
                    else
                    {
                        existNoCurrentUserDesignedFile = true;
                    }
                }

                if (existNoCurrentUserDesignedFile)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_E_278);
                }

                if (subFile.Count == 0)
                {
                    if (!existNoCurrentUserDesignedFile)
                        MessageBox.Show(MessageConstant.MESSAGE_I_232);
                    return;
                }
                else
                {
                    //验证是否有文件正在配置，如果正在配置，则不允许执行标准化审查
                    bool isFileConfiguting = false;
                    // This loop checks rowFiles, not subFile, so a drawing by another designer
                    // that is currently open also blocks the review.
                    foreach (DesignAreaFile att in rowFiles)
                    {
                        if (isFileIdInOpenList(att.dwgFileId, (int)DwgFileTypeEnum.DesignFile))
                        {
                            isFileConfiguting = true;
                            break;
                        }
                    }

                    if (isFileConfiguting)
                    {
                        MessageBox.Show(MessageConstant.MESSAGE_I_263);
                        return;
                    }

                    // Joins ids with commas and no trailing separator; for example, files a, b and
                    // c give "a,b,c".
                    string fileIds = "";
                    foreach (DesignAreaFile file in subFile)
                    {
                        if (fileIds.Length == 0)
                        {
                            fileIds = file.dwgFileId;
                        }
                        else
                        {
                            fileIds = fileIds + "," + file.dwgFileId;
                        }

                    }

                    string packId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                    string packageName = CommonUtil.objToStr(packetComboBox.DisplayMemberPath);
                    string subitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);

                    StartThreadForStandardCheck(ProjectId, packId, subitemId, fileIds);
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /**
         * 生成PDF
         */
        private void creatPDF_Click(object sender, RoutedEventArgs e)
        {
            // Refuses with I_262 when any selected design file is in the open-file list. Otherwise
            // it calls CreateDesignFilePdf, which receives no arguments from here.
            try
            {
                List<DesignAreaFile> rowFiles = getSelectDesignFileItems();

                //验证是否有文件正在配置，如果正在配置，则不允许生成PDF
                bool isFileConfiguting = false;
                foreach (DesignAreaFile att in rowFiles)
                {
                    if (isFileIdInOpenList(att.dwgFileId, (int)DwgFileTypeEnum.DesignFile))
                    {
                        isFileConfiguting = true;
                        break;
                    }
                }

                if (isFileConfiguting)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_262);
                    return;
                }

                CreateDesignFilePdf();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 出图进成品文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void drawsIntoFinishedProduct_Click(object sender, RoutedEventArgs e)
        {
            // Opens the window for sending drawings into finished-product files, using the current
            // project, packet, subitem and user. The grid is refreshed only when the window sets
            // bNeedRefresh, whatever ShowDialog returned.
            try
            {
                string userId = ApplicationVariable.userInfo.OBJ.userId;

                DrawsIntoFinishedProductWnd wnd = new DrawsIntoFinishedProductWnd();
                wnd.ProjectId = ProjectId;
                wnd.PackageId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                wnd.SubitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                wnd.UserId = userId;

                HwndSource source = PresentationSource.FromDependencyObject(this) as HwndSource;
                if (source != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(wnd);
                    helper.Owner = source.Handle;
                }

                wnd.ShowDialog();

                if (wnd.bNeedRefresh)
                {
                    refreshDesignFileList();
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        
        private void PartIntoFinishedProduct_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as the drawing version above, but for parts. The window receives project,
            // packet and subitem without a user id, and bNeedRefresh decides the refresh.
            try
            {
                string userId = ApplicationVariable.userInfo.OBJ.userId;

                PartIntoFinishedProductWnd wnd = new PartIntoFinishedProductWnd();
                wnd.ProjectId = ProjectId;
                wnd.PackageId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                wnd.SubitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);

                HwndSource source = PresentationSource.FromDependencyObject(this) as HwndSource;
                if (source != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(wnd);
                    helper.Owner = source.Handle;
                }

                wnd.ShowDialog();

                if (wnd.bNeedRefresh)
                {
                    refreshDesignFileList();
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 成品文件出图确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void drawsFinishedProductConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Opens the finished-product confirmation window for the current project and packet
            // only. No refresh follows, whatever happens in the window.
            try
            {
                string userId = ApplicationVariable.userInfo.OBJ.userId;

                ConfirmFinishedProduct wnd = new ConfirmFinishedProduct();
                wnd.ProjectId = ProjectId;
                wnd.PackageId = CommonUtil.objToStr(packetComboBox.SelectedValue);


                HwndSource source = PresentationSource.FromDependencyObject(this) as HwndSource;
                if (source != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(wnd);
                    helper.Owner = source.Handle;
                }

                wnd.ShowDialog();


            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// 设计自校核（草图出图打印）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sketchDrawPrint_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// 设计自校核（正式出图打印）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void formalDrawPrint_Click(object sender, RoutedEventArgs e)
        {
        }

        private void fileHistory_Click(object sender, RoutedEventArgs e)
        {
            // Shows the version history of the grid's SelectedItem. With several rows selected,
            // only the one the DataGrid reports as SelectedItem is used. Folder rows and an empty
            // selection are rejected. The project id is taken from the file itself rather than
            // from ProjectId, while packet and subitem come from the combo boxes. The dialog's
            // result is not acted on.
            try
            {
                // A direct cast; a null SelectedItem casts without error and is caught by the null
                // check below.
                DesignAreaFile attFile = (DesignAreaFile)designDataGrid.SelectedItem;
                if (attFile == null || attFile.folderFlag)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    return;
                }
                string fileProjectId = attFile.projectId;
                string fileDwgFileId = attFile.dwgFileId;

                FileHistoryWnd wnd = new FileHistoryWnd();
                wnd.projectID = fileProjectId;
                wnd.dwgFileID = fileDwgFileId;

                string package = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string subitem = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                wnd.packageid = package;
                wnd.subitemid = subitem;

                HwndSource source = PresentationSource.FromDependencyObject(this) as HwndSource;
                if (source != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(wnd);
                    helper.Owner = source.Handle;
                }

                if (wnd.ShowDialog() == true)
                {

                }
                else
                {

                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 删除图纸
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deleteFile_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected drawing. In order, the checks require: a file row rather than a
            // folder, a file not in the open-file list, and a selected subitem. Permission then
            // depends on referenceFlag. After the user confirms, the server is asked again, the
            // local copy is removed, and the server is asked to delete the record logically. A
            // failure at any step shows its message and stops.
            try
            { 

                DesignAreaFile selectFile = (DesignAreaFile)designDataGrid.SelectedItem;
                if (selectFile == null)
                {
                    //提示：您没有选择文件
                    MessageBox.Show(MessageConstant.MESSAGE_I_215);
                    return;

                }
                if (selectFile.folderFlag)
                {
                    //提示：您没有选择文件
                    MessageBox.Show(MessageConstant.MESSAGE_I_215);
                    return;

                }
                UserInfoData userInfo = ApplicationVariable.userInfo;
                // A drawing recorded as an open design file cannot be deleted.
                if ( isFileIdInOpenList(selectFile.dwgFileId, (int)DwgFileTypeEnum.DesignFile))//1为配置
                {
                    //提示：该文件正在使用状态不能删除
                    MessageBox.Show(MessageConstant.MESSAGE_I_228);
                    return;

                }

                string spcode = selectFile.specialtyCode;
                string dwgFileName = selectFile.dwgFileName;
                // Project and packet come from the file's own record, while the subitem comes from
                // the combo box; all four feed the local path built later.
                string packageId = selectFile.projectPacketId;
                string projectId = selectFile.projectId;

             
                 string subitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);

                string name = FileUtil.GetFileNameWithoutExtension(dwgFileName);
                // An empty subitem selection stops here, before any permission check.
                if(subitemId.Equals(""))
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_010);//E_010
                    return;
                }

                bool bError = false;
                bool bProfessionalLeader = false;

                //本人设计文件可删除
                if (selectFile.referenceFlag == 0)
                {
                    if (!userInfo.OBJ.userId.Equals(selectFile.designerUserId))//设计可删除
                    {
                        //提示没有权限：只允许删除自己绘制的图纸。
                        MessageBox.Show(MessageConstant.MESSAGE_I_214);
                        return;
                    }
                }
                else
                {
                    //检查当前人是否有删除权限：目前只允许条件专业主负责人可删除
                    GetCurUserIdIsProfessionalLeader(packageId, projectId, userInfo.OBJ.userId,
                        subitemId, ref bError, ref bProfessionalLeader);

                    if (bError)
                    {
                        MessageBox.Show(MessageConstant.MESSAGE_E_281);
                        return;
                    }
                    if (!bProfessionalLeader)
                    {
                        MessageBox.Show(MessageConstant.MESSAGE_E_282);
                        return;
                    }
                }

                //提示是否要删除当前文件？
                MessageBoxResult result = MessageBox.Show("是否要删除：" + name + "?", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                // Only OK continues; Cancel or closing the box does nothing.
                if (result == MessageBoxResult.OK)
                {
                    ProjectModel projectDAL = new ProjectModel();
                    bool isConditionSpecialtyLeader = false;
                    // The server is asked again after the user confirms, and its answer overrides
                    // the checks made before the prompt. bError is reused here as
                    // an out value, so the earlier local result is discarded.
                    projectDAL.GetAllowLogicalDel(selectFile.projectId,
                        selectFile.dwgFileId, userInfo.OBJ.userId,
                        out bError, out isConditionSpecialtyLeader);
                    if (bError)
                    {
                        MessageBox.Show(MessageConstant.MESSAGE_I_213);//MESSAGE_I_213
                        return;
                    }

                    if (!isConditionSpecialtyLeader)
                    {
                        MessageBox.Show(MessageConstant.MESSAGE_E_283);
                        return;
                    }

                    // GetLocalDwgFilePath's result is used as a directory prefix, and the file
                    // name is appended to it directly.
                    string dwgFilePath = CommonUtil.GetLocalDwgFilePath(projectId, packageId, subitemId, spcode);

                    //本地文件删除
                    string absoluteFileNeedDel = dwgFilePath + dwgFileName;//实际的绝对路径(用于系统执行)
                    // A drawing with no local copy has nothing to delete here.
                    bool delSucc = true;
                    if (FileUtil.IsFileExist(absoluteFileNeedDel))
                    {
                        delSucc = FileUtil.DeleteFile(absoluteFileNeedDel);
                    }

                    // A failed local delete stops before the server is asked to delete anything. A
                    // later server failure does not restore the local file.
                    if (!delSucc)
                    {
                        //本地文件删除失败，请重试！
                        MessageBox.Show(MessageConstant.MESSAGE_E_215);
                        return;
                    }

                    UpdateDWGFileNameRequestData json = projectDAL.LogicallyDelDWG(
                        selectFile.projectId,
                        selectFile.dwgFileId);
                    // A null response shows E_009; a non-OK code shows the server's own message
                    // from json.data.MSG. The grid is refreshed only on success.
                    if (json == null)
                    {
                        MessageBox.Show(MessageConstant.MESSAGE_E_009);
                    }
                    else
                    {
                        if (CommonConstant.REQ_STATUS_CODE_OK.Equals(json.code))
                        {
                            refreshDesignFileList();
                        }
                        else
                        {
                            MessageBox.Show(json.data.MSG);
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

    }
}
