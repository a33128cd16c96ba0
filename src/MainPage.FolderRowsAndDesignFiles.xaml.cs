/*
 * Handles the page's grid and button events for three lists: finished drawings, finished PDF
 * drawings, and the user's design drawing files. The row-loading handlers bold folder rows and set
 * specialty icons. The two folder-button handlers toggle one specialty folder in
 * FinishedProductFileList or PDFDrawFileList, then rebind the grid with the folder rows plus the
 * files of open folders. The design-file handlers read the project from ProjectId and the packet
 * and subitem from the two combo boxes. They then either create a drawing from a template and
 * register and upload it, or bring local copies up to date from the server, and most of them end
 * by calling refreshDesignFileList. Every handler wraps a WebException in a BaseException with
 * NetWorkError, and sends that and any other exception to ExceptionUtil.ExceptionExport.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CDCD_JasonSerielData;
using System.IO;
using System.Windows.Input;
using CDCS_Util;
using CDCS_Variable;
using CDCS_Static;
using CDCS_Model;
using System.Windows.Interop;
using System.Net;
using CDCS_JsonFileUtil;

namespace TorraLix
{
    /// <summary>
    /// MainPage.xaml Interaction logic
    /// </summary>
    public partial class MainPage : UserControl
    {
        /// <summary>完成图文件列表，行加载时触发。加载图标。</summary>
        private void FinishedDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                // Rows of this grid are expected to hold FinishedDwgFileData, because the folder
                // flag read on the next line needs a non-null item; any exception here goes to the
                // catch blocks below and leaves the row's icon unset.
                FinishedDwgFileData item = e.Row.Item as FinishedDwgFileData;
                if (item.folderFlag)
                {
                    // Folder rows are bolded so they stand apart from the file rows listed under
                    // them; file rows are left at the grid's default weight.
                    e.Row.FontWeight = FontWeights.Bold;
                }
                //专业图标                
                PackageIconUtil.SetPlanIconToRow(item,e.Row);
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
        /// 完成图文件页面,文件行，双击打开文件的方法
        /// </summary>
        private void FinishedFileRow_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Double-clicking a row and OpenFinished_Click both go through OpenFinishedFile,
                // so the two gestures behave identically.
                OpenFinishedFile();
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
        /// 注册点击button按钮的动作，刷新完成图文件页面
        /// </summary>
        private void RefreshFinished_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The refresh button and the collaboration checkbox both rebuild the list through
                // ShowFinishedFileList.
                ShowFinishedFileList();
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
        /// 注册点击button按钮的动作，打开一个完成图文件
        /// </summary>        
        private void OpenFinished_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFinishedFile();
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
        /// 设计专业协同，完成图CheckBox
        /// </summary>
        private void SpecialtyCollaboration_cpCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowFinishedFileList();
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
        /// 专业成品出图，pdfCheckBox
        /// </summary>
        private void SpecialtyCollaboration_DD_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking this box loads the PDF output list through ShowPDFFileList, not the
                // finished-drawing list that the other checkbox loads.
                ShowPDFFileList();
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

        /// <summary>文件夹折叠</summary>
        private void FinishedProductFloderBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FinishedDwgFileData item;
                #region 取得当前文件夹的数据对象
                // When the handler is raised by a row, that row's item is the folder to toggle;
                // for a button click the sender is not a DataGridRow, so the folder comes from the
                // grid's current selection.
                if (sender is DataGridRow)
                {
                    DataGridRow dataGridRow = sender as DataGridRow;
                    item = (FinishedDwgFileData)dataGridRow.Item;
                }
                else
                {
                    item = (FinishedDwgFileData)this.finishedDataGrid.SelectedItem;
                }
                #endregion
                // Collects the rows to rebind: every folder row, plus the file rows whose folder
                // is open once this click is applied.
                List<FinishedDwgFileData> filterFinishedData = new List<FinishedDwgFileData>();

                #region FileList赋值
                bool isLastOpen=false;
                string folderSpecialtyCode = "";
                // Folders and their files are walked in list order, so each folder row must come
                // before its own files. isLastOpen and folderSpecialtyCode always hold the state of
                // the most recent folder row seen.
                foreach (var finishedFileItem in FinishedProductFileList)
                {
                    // The folder of the clicked specialty is flipped. isLastOpen keeps its state
                    // from before the flip, so the files after it are shown when it had been
                    // closed and hidden when it had been open. folderSpecialtyCode is not changed
                    // in this branch.
                    if (item.specialtyCode.Equals(finishedFileItem.specialtyCode) && finishedFileItem.folderFlag)
                    {
                        isLastOpen = finishedFileItem.isOpened;
                        if (!finishedFileItem.isOpened)
                        {
                            // Opening swaps the folder icon to the open path data with a black
                            // fill; closing, in the else branch, uses the closed path data with a
                            // transparent fill.
                            finishedFileItem.isOpened = true;
                            finishedFileItem.iconPathData = CommonConstant.PATH_NAME_DATA_OPEN;
                            finishedFileItem.iconPathFill = "Black";
                        }
                        else
                        {
                            finishedFileItem.isOpened = false;
                            finishedFileItem.iconPathData = CommonConstant.PATH_NAME_DATA_CLOSE;
                            finishedFileItem.iconPathFill = "TransParent";
                        }
                    }
                    else
                    {
                        // Folders of other specialties keep their state. Recording that state and
                        // their specialty code lets the files that follow them in the list match
                        // their folder's current open state.
                        if (finishedFileItem.folderFlag)
                        {
                            isLastOpen = finishedFileItem.isOpened;
                            folderSpecialtyCode = finishedFileItem.specialtyCode;
                        }
                    }
                    #region showFileFlag 赋值
                    if (item.specialtyCode.Equals(finishedFileItem.specialtyCode) && !finishedFileItem.folderFlag)
                    {
                        // Example: folder A had isOpened false, so isLastOpen is false and A's
                        // files become Visible and are added. On the next click isLastOpen is
                        // true, so the same files become Hidden and are left out of the grid.
                        if (!isLastOpen)
                        {
                            finishedFileItem.showFileFlag = Visibility.Visible;
                            filterFinishedData.Add(finishedFileItem);
                        }
                        else
                        {
                            finishedFileItem.showFileFlag = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        // Folder rows are always kept, whatever their state, so a collapsed folder
                        // still shows as a header that can be clicked again.
                        if (finishedFileItem.folderFlag)
                        {
                            filterFinishedData.Add(finishedFileItem);
                        }
                        else
                        {
                            // A file of another specialty is kept only when its code matches the
                            // latest folder seen and that folder is open. A file whose code does
                            // not match that folder is neither added nor given a new showFileFlag.
                            if (finishedFileItem.specialtyCode.Equals(folderSpecialtyCode))
                            {
                                if (isLastOpen)
                                {
                                    finishedFileItem.showFileFlag = Visibility.Visible;
                                    filterFinishedData.Add(finishedFileItem);
                                }
                                else
                                {
                                    finishedFileItem.showFileFlag = Visibility.Hidden;
                                }
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                // Only the grid gets the filtered list. FinishedProductFileList still holds every
                // row, including hidden ones, so a later toggle can bring them back.
                SetFinishedDataGridData(filterFinishedData);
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

        /// <summary>专业成品出图文件列表 行加载时触发，加载图标。</summary>
        private void PDFDrawFileGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                // Rows of this grid are expected to hold PDFDrawFileData. Folder rows are bolded
                // and icons are set as in the finished-drawing grid.
                PDFDrawFileData item = e.Row.Item as PDFDrawFileData;
                if (item.folderFlag)
                {
                    e.Row.FontWeight =  FontWeights.Bold;
                }
                // 专业图标
                PackageIconUtil.SetPlanIconToRow(item,e.Row);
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
        /// 专业成品出图页面,文件行，双击打开PDF文件的方法
        /// </summary>
        private void DrawFileGridRow_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Double-clicking a PDF row goes to ShowPdfUseWeb, not to the CAD open path that
                // the finished-drawing grid uses.
                ShowPdfUseWeb();
            }
            catch(WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }         
        /// <summary>文件夹折叠</summary>
        private void PDFDrawFileFloderBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the finished-drawing toggle, the folder always comes from the PDF grid's
                // SelectedItem, whatever raised the event.
                PDFDrawFileData item=(PDFDrawFileData)this.pdfDrawFile_DataGrid.SelectedItem;
                List<PDFDrawFileData> filterDrawData = new List<PDFDrawFileData>();
                #region FileList赋值
                bool isLastOpen = false;
                string folderSpecialtyCode = "";
                // This is the same pass as the finished-drawing folder toggle, run over
                // PDFDrawFileList. The clicked specialty's folder flips and its files follow the
                // pre-click state inverted. Other folders' files follow their folder's current
                // state, and every folder row is kept.
                foreach (var pdfFileItem in PDFDrawFileList)
                {
                    if (item.specialtyCode.Equals(pdfFileItem.specialtyCode) && pdfFileItem.folderFlag)
                    {
                        isLastOpen = pdfFileItem.isOpened;
                        if (!pdfFileItem.isOpened)
                        {
                            pdfFileItem.isOpened = true;
                            pdfFileItem.iconPathData = CommonConstant.PATH_NAME_DATA_OPEN;
                            pdfFileItem.iconPathFill = "Black";
                        }
                        else
                        {
                            pdfFileItem.isOpened = false;
                            pdfFileItem.iconPathData = CommonConstant.PATH_NAME_DATA_CLOSE;
                            pdfFileItem.iconPathFill = "TransParent";
                        }                        
                    }
                    else
                    {
                        if (pdfFileItem.folderFlag)
                        {
                            isLastOpen = pdfFileItem.isOpened;
                            folderSpecialtyCode = pdfFileItem.specialtyCode;
                        }
                    }
                    #region showFileFlag 赋值
                    if (item.specialtyCode.Equals(pdfFileItem.specialtyCode) && !pdfFileItem.folderFlag)
                    {
                        if (!isLastOpen)
                        {
                            pdfFileItem.showFileFlag = Visibility.Visible;
                            filterDrawData.Add(pdfFileItem);
                        }
                        else
                        {
                            pdfFileItem.showFileFlag = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        if (pdfFileItem.folderFlag)
                        {
                            filterDrawData.Add(pdfFileItem);
                        }
                        else
                        {
                            if (pdfFileItem.specialtyCode.Equals(folderSpecialtyCode))
                            {
                                if (isLastOpen)
                                {
                                    pdfFileItem.showFileFlag = Visibility.Visible;
                                    filterDrawData.Add(pdfFileItem);
                                }
                                else
                                {
                                    pdfFileItem.showFileFlag = Visibility.Hidden;
                                }
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                // Rebinds only the PDF grid. PDFDrawFileList keeps every row with its updated
                // isOpened and showFileFlag values for later toggles.
                SetDrawFileDataGridData(filterDrawData);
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
        /// 注册点击button按钮的动作，从本地导入图纸
        /// </summary>
        private void createFileFromLocal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region 获取工程信息
                // When no project info can be read, the handler ends without showing a message and
                // opens no import window.
                ProjectInfoInMainpage projectInfo = GetProjectInfoFromMainPage();
                if (projectInfo == null)
                {
                    return;
                }
                #endregion

                #region 获取导入文件类型（正稿图、零件图）
                // If the normal-drawing radio button is checked, the import type is NotParts; if
                // it is unchecked, the type is Parts.
                ImportDrawType importDrawType = (bool)rdoNormal.IsChecked ? ImportDrawType.NotParts : ImportDrawType.Parts;
                #endregion

                #region 导入文件
                ImportDwgFilesWnd selecteDwgFilesWnd = new ImportDwgFilesWnd(projectInfo, importDrawType);
                // ShowDialog blocks until the import window closes. The refresh after it runs
                // whatever the dialog returned, so any files it imported show up in the list.
                selecteDwgFilesWnd.ShowDialog();
                #endregion

                #region 刷新设计专业列表
                refreshDesignFileList();
                #endregion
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
        /// 注册点击button按钮的动作，新建、刷新一个文件
        /// </summary>
        private void refreshFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Refreshes the design file list without creating anything, despite the shared
                // summary with createFile_Click.
                refreshDesignFileList();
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
        /// 注册点击button按钮的动作，新建、刷新一个文件
        /// </summary>
        private void createFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The ids decide where the new file lives locally and on the server. The packet
                // and subitem names are taken from the combo boxes' displayed text and only go
                // into the database record.
                string projectID = CommonUtil.objToStr(this.ProjectId);
                string selectedPacketID = CommonUtil.objToStr(this.packetComboBox.SelectedValue);
                string selectedPacketName = CommonUtil.objToStr(this.packetComboBox.Text);
                string selectedSubItemID = CommonUtil.objToStr(this.subitemComboBox.SelectedValue);
                string selectedSubItemName = CommonUtil.objToStr(this.subitemComboBox.Text);

                CreateDWGModel createDWGModel = new CreateDWGModel();
                UtilModel utilModel = new UtilModel();
                // All three ids are needed, because they make up both the local folder path and
                // the server folder URL of the new file.
                if (("".Equals(projectID) || "".Equals(selectedPacketID)) || "".Equals(selectedSubItemID))
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_010);
                    return;
                }
                // The specialty choices in the dialog come only from the logged-in user's
                // specialty list; with an empty list no file can be created.
                int specialtyLen = ApplicationVariable.userInfo.OBJ.userSpecialtyList.Count;
                if (specialtyLen <= 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_E_007);
                    return;
                }
                #region 初始化给专业下拉选择框的专业数组
                // The two arrays run in parallel: index i of specialtyCodes and index i of
                // specialtyNames describe the same specialty, in the order of userSpecialtyList.
                string[] specialtyCodes = new string[specialtyLen];
                string[] specialtyNames = new string[specialtyLen];
                for (int i = 0; i < specialtyLen; i++)
                {
                    UserSpecialty userSpecialty = ApplicationVariable.userInfo.OBJ.userSpecialtyList[i];
                    specialtyCodes[i] = userSpecialty.specialtyCode;
                    specialtyNames[i] = userSpecialty.specialtyName;
                }
                #endregion
                #region 新建文件对话框CreateDWGWnd
                CreateDWGWnd createDWGWnd = new CreateDWGWnd();
                createDWGWnd.spCodes = specialtyCodes;
                createDWGWnd.spNames = specialtyNames;
                createDWGWnd.fileNames = GetExistFileNames();
                // With the parts radio button checked, the dialog is told the new file is a parts
                // drawing; otherwise bPartsFlag keeps the dialog's default.
                if ((bool)rdoLingjian.IsChecked)
                {
                    createDWGWnd.bPartsFlag = true;
                }
                // If this control is shown inside a Win32 window, that window's handle becomes the
                // dialog's owner, so the dialog stays above its host. Without an HwndSource, the
                // dialog opens with no owner.
                var window = PresentationSource.FromDependencyObject(this) as HwndSource;
                if (window != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(createDWGWnd);
                    helper.Owner = window.Handle;
                }
                //获取从“新建文件对话框”传回的数据
                if (createDWGWnd.ShowDialog() == false)
                {
                    // A cancelled dialog ends creation before any local file, database record or
                    // upload is made.
                    return;
                }
                #endregion
                #region 从新建对话框中取数据，设置到新建的Map中
                // The specialty, file name, template name and parts flag chosen in the dialog
                // drive every later step, from the template download to the database record.
                string selectSpCode = createDWGWnd.selectSpecialtyCode;
                string selectspName = createDWGWnd.selectSpecialtyName;
                string newFileName = createDWGWnd.newFileName;
                string selectedTemFileName = createDWGWnd.templateFileName;
                string partsFlag = createDWGWnd.partsFlag;




                #endregion

                #region 获取本地标准模板文件，没有则从服务器获取
                // The template is looked for in the local standard template folder first, and is
                // fetched from the server only when it is missing there.
                string localTemplatePath = CommonUtil.GetLocalStandardTemplatePath();
                if (!IsLocalTemplateFileExist(localTemplatePath + selectedTemFileName))
                {
                    // The template folder is created before downloading. The server URL is the
                    // standard template root, plus the specialty code passed through ToRealURL,
                    // plus the template file name.
                    if (FileUtil.CreateFolder(CommonUtil.GetLocalStandardTemplatePath()))
                    {
                        createDWGModel.DownloadTemplate(
                        CommonUtil.GetServerStandardTemplateUrl() + CommonUtil.ToRealURL(selectSpCode) + selectedTemFileName,
                        CommonUtil.GetLocalStandardTemplatePath() + selectedTemFileName);
                    }
                    else
                    {
                        // When the folder cannot be created, E_011 is shown here; the existence
                        // check below then fails as well and shows E_011 again.
                        MessageBox.Show(MessageConstant.MESSAGE_E_011);
                    }
                }
                #endregion

                #region 在本地创建文件并上传至服务器
                // The template is checked again because the download above may not have produced
                // the file. Creation goes on only when a template is on disk.
                if (IsLocalTemplateFileExist(localTemplatePath + selectedTemFileName))
                {

                    #region 准备新建文件名、上传文件名、Ver、TmpVer
                    // The local folder is built from project, packet, subitem and the chosen
                    // specialty, so each specialty's files sit in their own folder.
                    string newFilePath = CommonUtil.GetLocalDwgFilePath(projectID, selectedPacketID, selectedSubItemID, selectSpCode);
                    string filePathInLocal = newFilePath + newFileName;

                    // The subitem type is read from the selected ProjectSubitem object, not from
                    // its id, and is stored with the record.
                    ProjectSubitem currentSubitem = (ProjectSubitem)subitemComboBox.SelectedItem;
                    String subitemType = currentSubitem.subitemType;
                    #endregion
                    #region 1.创建本地文件

                    // Creation goes on only when the local file is made from the template;
                    // otherwise E_012 is shown and nothing is sent to the server.
                    if (createDWGModel.CreateDwgFile(localTemplatePath + selectedTemFileName, newFilePath, newFileName))
                    {
                        // The new local file's last write time is sent as the record's update
                        // time.
                        DateTime dwgFileCreateTime = System.IO.File.GetLastWriteTime(newFilePath + newFileName);
                        string designerUserId = ApplicationVariable.userInfo.OBJ.userId;

                        #region 2.数据库添加新建文件记录，并返回新建的dwgFileId
                        // The record describes the file as version 1 with temporary version 0. The
                        // upload below uses the same pair when it builds the server file name, so
                        // the record and the stored file agree.
                        Hashtable createFileMap = new Hashtable();
                        createFileMap.Add("projectId", projectID);
                        createFileMap.Add("projectPacketId", selectedPacketID);
                        createFileMap.Add("projectPacketName", selectedPacketName);
                        createFileMap.Add("projectSubitemId", selectedSubItemID);
                        createFileMap.Add("projectSubitemName", selectedSubItemName);
                        createFileMap.Add("specialtyCode", selectSpCode);
                        createFileMap.Add("specialtyName", selectspName);

                        createFileMap.Add("designerUserId", designerUserId);
                        createFileMap.Add("designerUserName", ApplicationVariable.userInfo.OBJ.userName);
                        createFileMap.Add("dwgFileName", newFileName);
                        createFileMap.Add("dwgFileVer", "1");
                        createFileMap.Add("dwgFileTmpVer", "0");
                        string tmpUrl = CommonUtil.GetServerDwgFileUrl(projectID, selectedPacketID, selectedSubItemID, selectSpCode) + newFileName;
                        // Only the server URL from its twenty-fifth character onward is stored. A
                        // URL shorter than 24 characters would make Substring throw, and that
                        // exception would go to the general catch.
                        createFileMap.Add("dwgServerUrl", tmpUrl.Substring(24));
                        createFileMap.Add("dwgFileType", "0");
                        createFileMap.Add("dwgProofreadFlag", "0");      // 校对标识（0：未校对；1：已校对）
                        createFileMap.Add("dwgFinishedFlag", "0");        // 完成标识（0：未完成；1：已完成）
                        // The time is written as four-digit year, month and day, then 24-hour time
                        // to the second.
                        createFileMap.Add("dwgFileUpdateTime", dwgFileCreateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        createFileMap.Add("subitemType", subitemType);
                        createFileMap.Add("partsFlag", partsFlag);
                        // An MD5 hash of the new local file is stored with the record.
                        // getLatestFile_Click compares local hashes like this one against the
                        // server history to judge whether a copy is current.
                        createFileMap.Add("md5", FileUtil.GetFileMD5(newFilePath + newFileName));

                        string strDwgFileId = "";
                        string strTmpRelationUUID = "";
                        // The service hands back the new dwgFileId and a temporary relation UUID
                        // through the ref arguments. The UUID is used later, when the reference
                        // relations are uploaded.
                        createDWGModel.CreateDwgFileToDB(createFileMap, ApplicationVariable.tokenInfo.access_token, ref strDwgFileId, ref strTmpRelationUUID);
                        // A returned id that is null, empty or "0" counts as a failed insert, and
                        // E_012 is shown without uploading.
                        if (strDwgFileId != null && !"".Equals(strDwgFileId) && !strDwgFileId.Equals("0"))
                        {
                            // The file goes to the same server folder used for dwgServerUrl, under
                            // a name built from the new id, version 1 and temporary version 0.
                            if (utilModel.UploadDwgFile(CommonUtil.GetServerDwgFileUrl(projectID, selectedPacketID, selectedSubItemID, selectSpCode),
                                CommonUtil.GetServerDwgFileName(strDwgFileId, 1, 0), filePathInLocal))      // 新建版本没有设计文件临时版本，所以tmpVer为0
                            {
                                #region 刷新设计专业列表
                                // The list is refreshed before the selection call, so the new
                                // file's row exists when SelectNewFileOfDesignArea looks for it by
                                // name.
                                refreshDesignFileList();
                                SelectNewFileOfDesignArea(newFileName);
                                #endregion
                                #region 自动打开新建的文件
                                // After the file is opened in CAD, the active document's path must
                                // equal the new file's path. Only then are the open-file list and
                                // reference relations updated, so they are not written against a
                                // different document.
                                if (CADUtil.OpenFile(filePathInLocal, false))
                                {
                                    string strActiveDocFilePath = GetActiveDocFile();
                                    if (filePathInLocal.Equals(strActiveDocFilePath))
                                    {
                                        #region 已打开文件列表中添加新建的文件
                                        // Convert.ToInt32 turns the dialog's partsFlag string into
                                        // the int that the open-file list takes, and the entry is
                                        // marked as a design file.
                                        addFileToOpenFileList(projectID, selectedPacketID, selectedSubItemID, selectSpCode, strDwgFileId, filePathInLocal, designerUserId, Convert.ToInt32(partsFlag), (int)DwgFileTypeEnum.DesignFile);
                                        #endregion

                                        #region 更新新建文件的参照关系
                                        // Reference relations are read from the active document,
                                        // which was just confirmed to be the new file, and tied to
                                        // the new dwgFileId.
                                        CDCD_JasonSerielData.RefMainDrawData refMainDrawData = UpdateCreateFileRefRelation(projectID, selectedPacketID, strActiveDocFilePath, strDwgFileId);
                                        #endregion

                                        #region 上传至服务器,并刷新专业管理页面
                                        // The temporary UUID returned by the database insert goes
                                        // with this upload, linking the relations to the record
                                        // created above.
                                        UploadRefRelation(refMainDrawData, strTmpRelationUUID, projectID);
                                        #endregion
                                    }
                                }
                                #endregion

                            }
                            else
                            {
                                // When the upload fails, DeleteDwgFileInfoByDwgFileID is called
                                // with the new id, so the record made above does not point at a
                                // file the server lacks.
                                createDWGModel.DeleteDwgFileInfoByDwgFileID(strDwgFileId);
                            }
                        }
                        else
                        {
                            MessageBox.Show(MessageConstant.MESSAGE_E_012);
                        }
                        #endregion

                    }
                    else
                    {
                        MessageBox.Show(MessageConstant.MESSAGE_E_012);
                    }
                    #endregion

                }
                else
                {
                    MessageBox.Show(MessageConstant.MESSAGE_E_011);
                }
                #endregion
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

        ///对于行双击事件侦听器，打开文件。
        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DataGridRow clickedRow = sender as DataGridRow;
                // The row item is cast directly to DesignAreaFile. Folder rows return at once, so
                // double-clicking a folder opens nothing.
                DesignAreaFile selectedFileData = (DesignAreaFile)clickedRow.Item;
                if (selectedFileData == null || selectedFileData.folderFlag)
                {
                    return;
                }
                // ProjectId is used as is here, while createFile_Click passes it through objToStr;
                // the packet and subitem ids still go through objToStr.
                string projectID = ProjectId;
                string selectedPacketID = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string selectedPacketName = CommonUtil.objToStr(packetComboBox.DisplayMemberPath);
                string selectedSubItemID = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                string selectedSubItemName = CommonUtil.objToStr(subitemComboBox.DisplayMemberPath);

                if (("".Equals(projectID) || "".Equals(selectedPacketID)) || "".Equals(selectedSubItemID))
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_010);
                    return;
                }
                #region 检查选择的文件列表，文件数为0向用户发送警告提示。
                List<DesignAreaFile> selectedFiles = new System.Collections.Generic.List<DesignAreaFile>();
                // The list holds only the clicked row, which lets the batch update code below,
                // shared with openFile_Click, handle a single file.
                selectedFiles.Add(selectedFileData);
                if (selectedFiles == null || selectedFiles.Count <= 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_W_001);
                }
                #endregion

                #region 获取最新的dwg文件，分为需要下载的和库里记录已经更新的
                List<DesignAreaFile> needDownloadFiles = new List<DesignAreaFile>();
                List<DesignAreaFile> needUpdateDbtoLocalFiles = new List<DesignAreaFile>();
                // GetLatestDesignDWGInfo fills the two empty lists it is given: files that need a
                // download, and files whose database record is newer and must be applied locally.
                GetLatestDesignDWGInfo(selectedFiles, needDownloadFiles, needUpdateDbtoLocalFiles);
                #endregion

                #region 批量更新
                string designerUserId = ApplicationVariable.userInfo.OBJ.userId;
                // Record updates run before downloads. The last argument tells
                // DownloadDwgFileAndRefRelationOverlay which case it is handling: false for record
                // updates, true for downloads.
                foreach (DesignAreaFile needUpdateFile in needUpdateDbtoLocalFiles)
                {
                    DownloadDwgFileAndRefRelationOverlay(needUpdateFile, projectID, selectedPacketID, designerUserId, false);
                }
                foreach (DesignAreaFile needDownloadFile in needDownloadFiles)
                {
                    DownloadDwgFileAndRefRelationOverlay(needDownloadFile, projectID, selectedPacketID, designerUserId, true);
                }
                #endregion

                #region 刷新设计专业列表
                // The refresh lets the list reflect the local state left by the updates and
                // downloads.
                refreshDesignFileList();
                #endregion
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
        /// 注册点击button按钮的动作，批量打开本地文件。
        /// </summary>
        private void openFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string projectID = ProjectId;
                string selectedPacketID = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string selectedPacketName = CommonUtil.objToStr(packetComboBox.DisplayMemberPath);
                string selectedSubItemID = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                string selectedSubItemName = CommonUtil.objToStr(subitemComboBox.DisplayMemberPath);

                DesignAreaModel designAreaModel = new DesignAreaModel();
                UtilModel utilModel = new UtilModel();
                if (("".Equals(projectID) || "".Equals(selectedPacketID)) || "".Equals(selectedSubItemID))
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_010);
                    return;
                }
                #region 检查选择的文件列表，文件数为0向用户发送警告提示。
                // Works on all selected design rows. With none selected it warns and stops, so
                // unlike getLatestFile_Click it does not refresh.
                List<DesignAreaFile> selectedFiles = getSelectDesignFileItems();
                if (selectedFiles == null || selectedFiles.Count <= 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    return;
                }
                #endregion

                #region 获取最新的dwg文件，分为需要下载的和库里记录已经更新的
                // Same split as Row_DoubleClick: GetLatestDesignDWGInfo sorts the selection into
                // files to download and files whose record must be applied locally.
                List<DesignAreaFile> needDownloadFiles = new List<DesignAreaFile>();
                List<DesignAreaFile> needUpdateDbtoLocalFiles = new List<DesignAreaFile>();
                GetLatestDesignDWGInfo(selectedFiles, needDownloadFiles, needUpdateDbtoLocalFiles);
                #endregion

                #region 批量更新
                string designerUserId = ApplicationVariable.userInfo.OBJ.userId;
                // Same order as Row_DoubleClick, with record updates first and downloads second,
                // for each selected file.
                foreach (DesignAreaFile needUpdateFile in needUpdateDbtoLocalFiles)
                {
                    DownloadDwgFileAndRefRelationOverlay(needUpdateFile, projectID, selectedPacketID, designerUserId, false);
                }
                foreach (DesignAreaFile needDownloadFile in needDownloadFiles)
                {
                    DownloadDwgFileAndRefRelationOverlay(needDownloadFile, projectID, selectedPacketID, designerUserId, true);
                }
                #endregion
                #region 刷新设计专业列表
                // Refreshed only after every selected file has been handled, so the list is
                // rebuilt once per click.
                refreshDesignFileList();
                #endregion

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
        /// 注册点击button按钮的动作，从服务器获取所选文件的最新版本。
        /// </summary>
        private void getLatestFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string projectID = ProjectId;
                string selectedPacketID = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string selectedPacketName = CommonUtil.objToStr(packetComboBox.Text);
                string selectedSubItemID = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                string selectedSubItemName = CommonUtil.objToStr(subitemComboBox.Text);

                CreateDWGModel createDWGModel = new CreateDWGModel();
                UtilModel utilModel = new UtilModel();
                FileHistoryModel fileHistoryModel = new FileHistoryModel();
                List<string> errorFiles = new List<string>(); // 出错文件名列表
                List<string> errorFiles2 = new List<string>();// 服务器上不存在的文件名列表

                if (("".Equals(projectID) || "".Equals(selectedPacketID)) || "".Equals(selectedSubItemID))
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_010);
                    return;
                }

                // With an empty selection W_001 is shown, but the handler does not return, so the
                // list is still refreshed at the end.
                System.Collections.IList selectDwgFileItems = designDataGrid.SelectedItems;
                if (selectDwgFileItems == null || selectDwgFileItems.Count <= 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_W_001);
                }
                else
                {
                    // Each selected row is cast to DesignAreaFile and handled on its own. A skip
                    // or a failed download for one file does not stop the rest.
                    foreach (DesignAreaFile selectedFileData in selectDwgFileItems)
                    {
                        string specialtyCode = selectedFileData.specialtyCode;
                        string dwgFileId = CommonUtil.objToStr(selectedFileData.dwgFileId);
                        string dwgFileName = selectedFileData.dwgFileName;
                        string strCurrentVersion = CommonUtil.objToStr(selectedFileData.currentVersion);
                        string strTmpVersion = CommonUtil.objToStr(selectedFileData.temVersion);
                        DateTime serverFileUpdateTime = selectedFileData.dwgFileUpdateTime;
                        string designerUserId = selectedFileData.designerUserId;

                        // Both the formal and the temporary history lists are fetched for every
                        // file with the current access token, even though only the user's own
                        // files use the temporary one.
                        List<FileHistoryVer> fileHistoryVerList = fileHistoryModel.getFileHistoryVerList(projectID, dwgFileId, ApplicationVariable.tokenInfo.access_token);
                        List<FileHistoryVer> fileTempHistoryVerList = fileHistoryModel.getFileTempHistoryVerList(projectID, dwgFileId, ApplicationVariable.tokenInfo.access_token);
                        // A file with no formal history is skipped without being counted as an
                        // error, so it appears in neither message list.
                        if (fileHistoryVerList == null || fileHistoryVerList.Count == 0)
                        {
                            continue;
                        }
                        // 当前文件所在目录
                        string localFileFolder = CommonUtil.GetLocalDwgFilePath(projectID, selectedPacketID, selectedSubItemID, specialtyCode);
                        // Single-element arrays are used because DownloadDwgFileAndRefRelation
                        // takes parallel arrays of URLs, local names and update times.
                        string operateFileName = localFileFolder + dwgFileName;
                        string[] localFileNames = new string[] { operateFileName };
                        // The update time passed is the row's server update time, whichever
                        // history version ends up being downloaded.
                        string[] fileUpdateTimes = new string[] { serverFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss") };

                        #region 批量更新
                        // Files designed by other users, or files with no designer, get the latest
                        // formal version. The current user's own files get the newest of the formal
                        // and temporary versions.
                        if (!((designerUserId != null && !designerUserId.Equals(""))
                            && ApplicationVariable.userInfo.OBJ.userId.Equals(designerUserId)))
                        {
                            // 非本人设计的文件，取正式版本
                            FileHistoryVer ver = CommonUtil.GetLastestVerFromHistoryList(fileHistoryVerList);
                            // The file URL joins the specialty's server folder with a name built
                            // from the dwgFileId and the version pair of the history entry picked
                            // above.
                            string fileUrlPath = CommonUtil.GetServerDwgFileUrl(projectID, selectedPacketID, selectedSubItemID, specialtyCode);
                            string[] fileUrls = new string[] { fileUrlPath + CommonUtil.GetServerDwgFileName(dwgFileId, ver.currentVersion, ver.temVersion) };
                            // A missing local copy is always downloaded. Its folder is created
                            // first, and if that fails the file is skipped without an error entry.
                            if (!FileUtil.IsFileExist(operateFileName))
                            {
                                if (!FileUtil.CreateFolder(localFileFolder))
                                {
                                    continue;
                                }
                                // A result of -1 goes to the download-failure list and -2 to the
                                // not-on-server list; any other result counts as success.
                                int result = DownloadDwgFileAndRefRelation(fileUrls, localFileNames, fileUpdateTimes, ProjectId, selectedPacketID, selectedFileData.dwgFileDetailId, selectedFileData.designerUserId, ver.md5);
                                if (result == -1)
                                {
                                    errorFiles.Add(selectedFileData.dwgFileName);
                                }
                                else if (result == -2)
                                {
                                    errorFiles2.Add(selectedFileData.dwgFileName);
                                }
                            }
                            else
                            {
                                // An existing local copy is replaced only when its MD5 is not the
                                // latest entry in the formal history; otherwise it is left
                                // untouched.
                                string fileMD5 = FileUtil.GetFileMD5(operateFileName);
                                // 本地版本不是最新的，则从服务器下载最新的文件
                                if (!CommonUtil.IsLastestVerInHistoryList(fileMD5, fileHistoryVerList))
                                {
                                    int result = DownloadDwgFileAndRefRelation(fileUrls, localFileNames, fileUpdateTimes, ProjectId, selectedPacketID, selectedFileData.dwgFileDetailId, selectedFileData.designerUserId, ver.md5);
                                    if (result == -1)
                                    {
                                        errorFiles.Add(selectedFileData.dwgFileName);
                                    }
                                    else if (result == -2)
                                    {
                                        errorFiles2.Add(selectedFileData.dwgFileName);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // 本人设计的文件，取正式和临时版本中最新的版本
                            fileTempHistoryVerList.AddRange(fileHistoryVerList);
                            // Formal entries were added to the temporary list just above, so the
                            // newest version of either kind is the one picked.
                            FileHistoryVer ver = CommonUtil.GetLastestVerFromHistoryList(fileTempHistoryVerList);
                            string fileUrlPath = CommonUtil.GetServerDwgFileUrl(projectID, selectedPacketID, selectedSubItemID, specialtyCode);
                            string[] fileUrls = new string[] { fileUrlPath + CommonUtil.GetServerDwgFileName(dwgFileId, ver.currentVersion, ver.temVersion) };
                            if (!FileUtil.IsFileExist(operateFileName))
                            {
                                if (!FileUtil.CreateFolder(localFileFolder))
                                {
                                    continue;
                                }
                                int result = DownloadDwgFileAndRefRelation(fileUrls, localFileNames, fileUpdateTimes, ProjectId, selectedPacketID, selectedFileData.dwgFileDetailId, selectedFileData.designerUserId, ver.md5);
                                if (result == -1)
                                {
                                    errorFiles.Add(selectedFileData.dwgFileName);
                                }
                                else if (result == -2)
                                {
                                    errorFiles2.Add(selectedFileData.dwgFileName);
                                }
                            }
                            else
                            {
                                // For the user's own files, the local copy is replaced only when
                                // AnalyseFileVerStatus returns 0 for its MD5 against the merged
                                // list; any other value keeps the local copy.
                                string fileMD5 = FileUtil.GetFileMD5(operateFileName);
                                // 本地版本不是最新的，则从服务器下载最新的文件
                                if (CommonUtil.AnalyseFileVerStatus(fileMD5, fileTempHistoryVerList) == 0)
                                {
                                    int result = DownloadDwgFileAndRefRelation(fileUrls, localFileNames, fileUpdateTimes, ProjectId, selectedPacketID, selectedFileData.dwgFileDetailId, selectedFileData.designerUserId, ver.md5);
                                    if (result == -1)
                                    {
                                        errorFiles.Add(selectedFileData.dwgFileName);
                                    }
                                    else if (result == -2)
                                    {
                                        errorFiles2.Add(selectedFileData.dwgFileName);
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                }

                #region 提示出错的文件
                // Each list shows at most four names: fileCount reaches 5 on the fifth name, which
                // is replaced by a marker and ends the loop. Example: six download failures give
                // the heading, four names and the marker; exactly five give the same.
                if (errorFiles.Count > 0 || errorFiles2.Count > 0)
                {
                    string errorMsg = "";
                    string notFoundMsg = "";
                    int fileCount = 0;
                    foreach (string fileName in errorFiles)
                    {
                        fileCount++;
                        if (fileCount >= 5)
                        {
                            // The marker is appended directly after the fourth name, with no line
                            // break before it.
                            errorMsg += "...等文件";
                            break;
                        }
                        if (errorMsg.Length > 0)
                        {
                            errorMsg = errorMsg + "\r\n" + fileName;
                        }
                        else
                        {
                            // The first name starts the message under its heading; each later name
                            // goes on a new line.
                            errorMsg = "下载失败:\r\n" + fileName;
                        }
                    }
                    // The counter restarts so the not-found list gets its own four-name cap.
                    fileCount = 0;
                    foreach (string fileName in errorFiles2)
                    {
                        fileCount++;
                        if (fileCount >= 5)
                        {
                            notFoundMsg += "...等文件";
                            break;
                        }
                        if (notFoundMsg.Length > 0)
                        {
                            notFoundMsg = notFoundMsg + "\r\n" + fileName;
                        }
                        else
                        {
                            notFoundMsg = "未在服务器上找到文件:\r\n" + fileName;
                        }
                    }
                    // The not-found block follows the failure block on a new line, or stands alone
                    // when no download failed.
                    if (notFoundMsg.Length > 0)
                    {
                        if (errorMsg.Length > 0)
                        {
                            errorMsg = errorMsg + "\r\n" + notFoundMsg;
                        }
                        else
                        {
                            errorMsg = notFoundMsg;
                        }
                    }
                    // One message box reports both lists together, and only when at least one of
                    // them is non-empty.
                    MessageBox.Show(errorMsg);
                }
                #endregion

                // Runs after every path through the loop, including an empty selection, so the
                // list always shows the final local state.
                refreshDesignFileList();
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
    }
}
