/*
 * Drives a WPF page hosted in AutoCAD that shows one project's design-area files, finished
 * drawings and PDF drawing files, each in a grid fed by cascading package, batch, subitem-type and
 * subitem combo boxes. LoadData reads the current project from the per-user ini and fills the
 * combo boxes and both finished-product tabs; selection handlers then re-query the service layer
 * and refill the next box or the grid. Handlers on each tab return early while that tab's init
 * flag is true. UploadDwgFile checks files on the server, by MD5 and on disk, then hands the work
 * to a background thread while a modal progress window blocks the UI. The constructor publishes
 * UploadDwgFile and RefreshDesignGrid through ApplicationVariable delegates, so other code can
 * reach this page.
 */
using System;
using CDCS_Static;
using CDCS_Util;
using System.Collections.Generic;
using CDCD_JasonSerielData;
using CDCS_Model;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using CDCS_JsonFileUtil;
using System.Collections.ObjectModel;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using AcAp = Autodesk.AutoCAD.ApplicationServices;
using Autocad = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Linq;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Exception = System.Exception;

namespace TorraLix
{
    public partial class MainPage : UserControl
    {
		/// <summary>
		/// Win32 import of shell32's ShellExecute, which asks the shell to run an operation such as
		/// open on a file; the window handle is declared as int here.
		/// </summary>
		[DllImport("Shell32.dll")]
		public static extern int ShellExecute(int hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        private ProjectData mCurProject;

        /// <summary>
        /// Current project key, set by LoadData from the ini; the PDF dialog, the folder opener and
        /// the upload refresh check all read it.
        /// </summary>
        public string ProjectId
        {
            get;
            set;
        }
        /// <summary>
        /// Phase name from the ini; LoadData sets it even when no project id is stored.
        /// </summary>
        public string ProjectPhaseName
        {
            get;
            set;
        }

        public ReferDWGWnd referDWGWnd = null;
        private ObservableCollection<DesignAreaFile> CurrentDesignAreaFileList = null;

        private FinishedAreaDwgFilesManager finishAreaDataMgr = new FinishedAreaDwgFilesManager();
        List<FinishedDwgFileData> FinishedProductFileList = null;
        private List<PDFDrawFileData> PDFDrawFileList = new List<PDFDrawFileData>();

        /// <summary>
        /// While true, every finished-product selection handler returns at once, so events raised
        /// while its combo boxes are being filled trigger no queries.
        /// </summary>
        private bool finishedProductInit = true;
        /// <summary>
        /// Same guard as finishedProductInit, for the PDF drawing-file handlers whose names contain
        /// DD.
        /// </summary>
        private bool bPDFDrawFileInit = true;
        /// <summary>
        /// Role code returned by reference from GetPdfDrawFileInfoFromDB; ShowPDFFileList
        /// overwrites it on each call and it keeps the last value.
        /// </summary>
        private string PdfDrawFileRoleCode = "";

        public MainPage()
        {
            try
            {
                InitializeComponent();

                // Both grids take the desktop work-area height minus a fixed 460
                // device-independent units, e.g. a 1040-high work area gives 580-high grids.
                designDataGrid.Height = SystemParameters.WorkArea.Height - 460;
                finishedDataGrid.Height = SystemParameters.WorkArea.Height - 460;

                // Assignment replaces any earlier delegate, so callers through ApplicationVariable
                // reach the most recently constructed MainPage.
                ApplicationVariable.UploadDwgFile = new ApplicationVariable.FunctionEmptyParam(UploadDwgFile);
                ApplicationVariable.RefreshDesignGrid = new ApplicationVariable.FunctionRefreshDesignGrid(RefreshDesignGrid);

                // The static NetworkChange event keeps a reference to this page while subscribed,
                // and it raises its handler on a thread-pool thread rather than the UI thread.
                NetworkChange.NetworkAvailabilityChanged += AvailabilityChangedCallback;
            }
            catch (System.Net.WebException webEx)
            {
                // Each handler here wraps WebException with the NetWorkError code before export
                // and exports any other exception as it is; none is rethrown.
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// 设计成果-文件上传
        /// </summary>
        public void UploadDwgFile(bool bNeedRefreshFileList, string projectId, string packageid, string subitemid, List<DesignAreaFile> uploadFileList)
        {
            // Checks run in order: latest server info, then MD5, then local existence and
            // ownership; the first failure shows a message and returns, and the finally block
            // still runs on every exit path.
            try
            {
                bool IsNotExistFlag1 = false;
                // The helper sets the flag through ref; when it comes back true the whole upload
                // stops before any file is touched.
                GetLatestDwgFileInfoForUploadFile(projectId, uploadFileList, ref IsNotExistFlag1);
                if (IsNotExistFlag1)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_258);
                    return;
                }

                // GetFileName joins the names of files that failed the MD5 check; a non-empty
                // result means at least one failed, and the list of names is shown after the I_231
                // text.
                List<DesignAreaFile> listNotLegalMD5Files = GetNotLegalMD5FileList(uploadFileList, projectId, packageid, subitemid);
                string fileName = GetFileName(listNotLegalMD5Files);
                if (fileName.Length > 0)
                {
                    fileName = MessageConstant.MESSAGE_I_231 + "\r\n" + fileName;
                    MessageBox.Show(fileName);
                    return;
                }

                // A null or empty list reaches the W_001 message, but only after the two checks
                // above have already been called with it.
                if (uploadFileList != null && uploadFileList.Count > 0)
                {
                    // bOk stays true only if every file that exists locally belongs to the current
                    // user; bOk2 stays true only if every file exists locally.
                    bool bOk = true;
                    bool bOk2 = true;
                    foreach (DesignAreaFile designFile in uploadFileList)
                    {
                        string filedesigner = CommonUtil.objToStr(designFile.designerUserId);
                        string dwgpath = CommonUtil.GetLocalDwgFilePath(designFile.projectId, packageid, designFile.projectSubitemId, designFile.specialtyCode);
                        string dwgname = designFile.dwgFileName;
                        // The resolved path is written back onto each item, so the dialog and the
                        // worker thread see it; it is plain concatenation, so the folder string
                        // must end with a separator.
                        designFile.localPath = dwgpath + dwgname;
                        if (FileUtil.IsFileExist(designFile.localPath) == false)
                        {
                            bOk2 = false;
                        }
                        else
                        {
                            // Ownership is checked only for files that exist; both ids go through
                            // objToStr so a null id compares as a string.
                            if (!CommonUtil.objToStr(filedesigner).Equals(CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId)))
                            {
                                bOk = false;
                            }
                        }
                    }

                    // Ownership is tested first, so with file A missing and file B owned by
                    // someone else, bOk is false and W_002 is shown, not W_003.
                    if (bOk)
                    {
                        //文件状态检查
                        if (bOk2)
                        {
                            //多段参照关系做成
                            List<RefMainDrawData> refInfoList = GetRefInfoList(uploadFileList, projectId, packageid);
                            // Reference relations are built from the files being uploaded, then
                            // matched back to file ids by file name before the dialog opens.
                            RefRelationManage.UpdateFileIDByFileName(refInfoList, projectId, packageid);

                            //文件上传：状态设置对话框表示
                            UploadFileWnd wnd1 = new UploadFileWnd();
                            wnd1.uploadDwgsDataGrid.ItemsSource = uploadFileList;
                            // The dialog's owner is set to the host window handle so it stays
                            // modal over it; if the page is not in an HwndSource no owner is set.
                            HwndSource source = PresentationSource.FromDependencyObject(this) as HwndSource;
                            WindowInteropHelper wih;
                            if (source != null)
                            {
                                wih = new WindowInteropHelper(wnd1);
                                wih.Owner = source.Handle;
                            }
                            wnd1.ShowDialog();
                            // DialogResult is a nullable bool, so closing the dialog without
                            // confirming leaves it false or null and nothing is uploaded.
                            if (wnd1.DialogResult == true)
                            {
                                // Slot order is the contract with ThreadForUpload: files,
                                // temporary-upload flag, package id, sub-item id, description,
                                // project id.
                                object[] paramsObjInfo = new object[6];

                                paramsObjInfo[0] = uploadFileList;
                                // True when the temporary-upload radio button is checked; Value
                                // reads the nullable IsChecked directly.
                                paramsObjInfo[1] = wnd1.uploadTempRadioButton.IsChecked.Value;
                                paramsObjInfo[2] = packageid;
                                paramsObjInfo[3] = subitemid;
                                paramsObjInfo[4] = CommonUtil.objToStr(wnd1.uploadDescribeTextBox.Text);
                                paramsObjInfo[5] = projectId;

                                // The thread start passes the object array as the single
                                // ParameterizedThreadStart argument.
                                Thread Handler = new Thread(ThreadForUpload);
                                // The flag is cleared before the worker starts, so a close request
                                // left over from an earlier run does not close the window at once.
                                CommonConstant.processBarForceCloseFlag = false;
                                Handler.Start(paramsObjInfo);

                                // ShowDialog blocks the UI thread until the progress window
                                // closes, while the worker thread runs alongside.
                                FrmProcess processWnd = new FrmProcess();
                                processWnd.caption = MessageConstant.MESSAGE_I_101;
                                processWnd.ShowDialog();
                            }
                        }
                        else
                        {
                            MessageBox.Show(MessageConstant.MESSAGE_W_003);
                        }
                    }
                    else
                    {
                        MessageBox.Show(MessageConstant.MESSAGE_W_002);
                    }
                }
                else
                {
                    MessageBox.Show(MessageConstant.MESSAGE_W_001);
                }
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Runs after every exit, including early returns and exceptions: it raises the
                // close flag and resets the progress value to 0 for the next run.
                CommonConstant.processBarForceCloseFlag = true;
                CommonConstant.processBarCurrentValue = 0;

                if (bNeedRefreshFileList)
                {
                    string packetId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                    string subitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                    // The grid is refreshed only if the page still shows the project, package and
                    // subitem the upload was made for, so an upload for another selection does not
                    // redraw the current one.
                    if (ProjectId.Equals(projectId) && packetId.Equals(packageid) && subitemId.Equals(subitemid))
                    {
                        refreshDesignFileList();
                    }
                }
            }
        }

        public void LoadData()
        {
            // Everything below depends on the ini holding a project id for the logged-in user;
            // with a null or empty id only ProjectPhaseName is set and the page stays empty.
            try
            {
                IniManageModel im = new IniManageModel();
                string iniProjectId = im.GetProjectID(ApplicationVariable.userInfo.OBJ.userId);
                ProjectPhaseName = im.GetProjectPhaseName(ApplicationVariable.userInfo.OBJ.userId);
                if (iniProjectId != null && !iniProjectId.Equals(""))
                {
                    ProjectId = iniProjectId;
                    string iniProjectName = im.GetProjectName(ApplicationVariable.userInfo.OBJ.userId);
                    projectNameLabel.Content = iniProjectName;

                    //设计区域-ListBox数据设定
                    List<ProjectPacket> projectPackageList = GetProjectPacketList();
                    // The package and subitem-type lists are fetched once and handed on, so the
                    // finished-product tabs reuse them instead of querying again.
                    SetPacketComboBox(projectPackageList);
                    List<SubitemType> subitemTypeList = GetSubitemTypeList();
                    SetSubitemTypeComboBox(subitemTypeList);

                    //成果资料-ListBox数据设定
                    FinishedRespondingProjectChanged(iniProjectId, projectPackageList, subitemTypeList);

                    //本次登陆默认选择控制
                    SetSelectFromIni();
                }
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 设计成品相关按钮服务
        /// </summary>
        public void ShowFinishedFileList()
        {
            try
            {
                // The grid is cleared before the query, so if it throws, the grid stays empty
                // instead of showing the previous subitem's files.
                finishedDataGrid.ItemsSource = null;

                // The parts flag is read from the UI and passed into the query, which fetches the
                // list; GetFinishedProductShowFileList then narrows it to the rows shown.
                int finished_Parts = GetFinishedProduct_PartsFlag();
                //查询数据
                List<FinishedDwgFileData> finishedDwgFiles = GetFinishedProductFileList(finished_Parts);

                List<FinishedDwgFileData> showFinishedFiles = GetFinishedProductShowFileList(finishedDwgFiles);

                //结果展现
                SetFinishedDataGridData(showFinishedFiles);
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// PDF图册相关按钮服务
        /// </summary>
        public void ShowPDFFileList()
        {
            try
            {
                // A null subitem id clears the grid and stops; an empty string is not null and
                // goes on to the query.
                string projectSubItemId = GetDrawFile_SubitemID();
                if (projectSubItemId == null)
                {
                    SetDrawFileDataGridData(null);
                    return;
                }

                //从数据库中获取数据到列表中
                List<PDFDrawFileData> drawFilesFrom_DB = new List<PDFDrawFileData>();
                // The query fills the list in place and updates PdfDrawFileRoleCode by reference;
                // MakePdfDrawFileData then builds the grid rows from it.
                GetPdfDrawFileInfoFromDB(drawFilesFrom_DB, ref PdfDrawFileRoleCode);

                // 通过数据库返回的DB做出现在适合表现的数据列
                List<PDFDrawFileData> drawFilesData_Grid = new List<PDFDrawFileData>();
                MakePdfDrawFileData(drawFilesFrom_DB, drawFilesData_Grid);
                SetDrawFileDataGridData(drawFilesData_Grid);
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        #region PDF设置相关服务
        /// <summary>
        /// PDF：设置窗口表示
        /// </summary>
        private void menuPlotToPdfArea_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // bError true makes the PDF dialog return at once. bProfessionalLeader marks the
                // current user as the specialty leader.
                bool bError = false;
                bool bProfessionalLeader = false;
                // Project, package and subitem come from the finished-product tab, so the PDF
                // dialog works on that tab's current selection.
                string ProjectID = CommonUtil.objToStr(ProjectId);
                string PacketID = GetFinishedProduct_PacketID();
                string SubitemID = GetFinishedProduct_SubitemID();
                string curUserId = CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId);
                GetCurUserIdIsProfessionalLeader(PacketID, ProjectID, curUserId, SubitemID, ref bError, ref bProfessionalLeader);
                if (bError)
                {
                    return;
                }

                //获取现在列表数据
                List<FinishedDwgFileData> selectedData = GetSelectFinishedFileList();
                // Ids of rows selected in the grid are kept so the matching entries start checked
                // in the dialog.
                List<string> beforeselecteditems = new List<string>();
                foreach (FinishedDwgFileData fileData in selectedData)
                {
                    beforeselecteditems.Add(fileData.dwgFileId);
                }

                //除去没有权限图纸
                List<FinishedDwgFileData> listFinishedProductFileList = GetFinishedProductFileListForCreatePDF(SubitemID);
                // Specialty codes compared against each file for leaders; a file outside these
                // specialties can still appear via the designer check below.
                string[] specialtyList = GetAllFileSpecialty();
                ObservableCollection<FinishedFileCreatePDFDataInfo> dfile = new ObservableCollection<FinishedFileCreatePDFDataInfo>();
                foreach (FinishedDwgFileData fileData in listFinishedProductFileList)
                {
                    // A file is kept if the user is a specialty leader and its specialty is in the
                    // list, otherwise only if the user designed it; e.g. a leader for specialty A
                    // sees all A files plus their own B files, while others' B files are dropped.
                    if ((bProfessionalLeader == true) && specialtyList.Contains(fileData.specialtyCode))
                    {
                        //专业管理员
                        FinishedFileCreatePDFDataInfo drawData1 = new FinishedFileCreatePDFDataInfo(fileData);
                        if (beforeselecteditems.IndexOf(fileData.dwgFileId) >= 0)
                        {
                            drawData1.BSelected = true;
                        }
                        // The else-if means each file is added at most once even when both
                        // conditions hold.
                        SetFinishedFileCreatePDFDataInfo(drawData1, fileData, ProjectID, PacketID, SubitemID);
                        dfile.Add(drawData1);
                    }
                    else if (curUserId.Equals(fileData.designerUserId))
                    {
                        FinishedFileCreatePDFDataInfo drawData2 = new FinishedFileCreatePDFDataInfo(fileData);
                        if (beforeselecteditems.IndexOf(fileData.dwgFileId) >= 0)
                        {
                            drawData2.BSelected = true;
                        }
                        SetFinishedFileCreatePDFDataInfo(drawData2, fileData, ProjectID, PacketID, SubitemID);
                        dfile.Add(drawData2);
                    }
                }

                //成果资料绘图对话框表示
                ShowDwgFileForCreatePDF(dfile, ProjectID, PacketID, SubitemID);
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion
        #region 事件服务
        /// <summary>
        /// 设计成品：是否“显示部件”
        /// </summary>
        private void ShowFinishedFile_Checked(object sender, RoutedEventArgs e)
        {
            // Reruns the finished-file query; the grid refresh itself is in ShowFinishedFileList.
            try
            {
                if (finishedProductInit)
                {
                    return;
                }

                ShowFinishedFileList();
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// 设计成品：专业改变处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void packet_cpComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (finishedProductInit)
                {
                    return;
                }

                // A package change reloads only the batch list; subitems and files are refreshed
                // by the later handlers.
                string finished_packageId = GetFinishedProduct_PacketID();
                List<ProjectBatch> batchdata = GetProjectBatchList(finished_packageId);
                SetBatch_cpComboBoxData(batchdata);
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// PDF：专业改变处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void packet_DD_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (bPDFDrawFileInit)
                {
                    return;
                }

                // PDF-tab counterpart of the package handler, reading the DD combo boxes.
                string finished_packageId = GetDrawFile_PacketID();
                List<ProjectBatch> batchdata = GetProjectBatchList(finished_packageId);
                SetBatch_DD_ComboBoxData(batchdata);
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 设计成品：批次改变处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void batch_cpComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (finishedProductInit)
                {
                    return;
                }

                // Batch and subitem-type changes both rebuild the subitem list from the current
                // package, batch and type together.
                string finished_packageId = GetFinishedProduct_PacketID();
                string finished_batchId = GetFinishedProduct_BatchID();
                string finished_subitemTypeId = GetFinishedProduct_SubitemTypeID();
                List<ProjectSubitem> subitemData = GetProjectSubitemList(finished_packageId, finished_batchId, finished_subitemTypeId);
                SetSubitem_cpComboBoxData(subitemData);
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// PDF：批次改变处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void batch_DD_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (bPDFDrawFileInit)
                {
                    return;
                }

                // PDF-tab counterpart: subitems are rebuilt from the DD package, batch and type.
                string packetId = GetDrawFile_PacketID();
                string batchId = GetDrawFile_BatchID();
                string subitemTypeId = GetDrawFile_SubitemTypeID();
                List<ProjectSubitem> subitemData = GetProjectSubitemList(packetId, batchId, subitemTypeId);
                SetSubitem_DD_ComboBoxData(subitemData);
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 设计成品：子项类型改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void subitem_cpType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (finishedProductInit)
                {
                    return;
                }

                // Same query as the batch handler, since the subitem list depends on all three
                // selections.
                string finished_packageId = GetFinishedProduct_PacketID();
                string finished_batchId = GetFinishedProduct_BatchID();
                string finished_subitemTypeId = GetFinishedProduct_SubitemTypeID();
                List<ProjectSubitem> subitemData = GetProjectSubitemList(finished_packageId, finished_batchId, finished_subitemTypeId);
                SetSubitem_cpComboBoxData(subitemData);
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// PDF：子项类型改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void subitem_DD_Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (bPDFDrawFileInit)
                {
                    return;
                }

                // Same query as the PDF batch handler, for a subitem-type change.
                string finished_packageId = GetDrawFile_PacketID();
                string finished_batchId = GetDrawFile_BatchID();
                string finished_subitemTypeId = GetDrawFile_SubitemTypeID();
                List<ProjectSubitem> subitemData = GetProjectSubitemList(finished_packageId, finished_batchId, finished_subitemTypeId);
                SetSubitem_DD_ComboBoxData(subitemData);
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 设计成品：子项改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void subitem_cpComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (finishedProductInit)
                {
                    return;
                }

                // Choosing a subitem is what loads the finished-file grid.
                ShowFinishedFileList();
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// PDF：子项改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void subitem_DD_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (bPDFDrawFileInit)
                {
                    return;
                }

                // Choosing a subitem on the PDF tab loads the PDF grid.
                ShowPDFFileList();
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 设计区域：文件显示方式改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rdoNormal_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each of the three display-mode radio buttons runs the same refresh; the mode is
                // not passed in here.
                refreshDesignFileList();
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// 设计区域：文件显示方式改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rdoLingjian_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                refreshDesignFileList();
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// 设计区域：文件显示方式改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rdoDraw_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                refreshDesignFileList();
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 刷新PDF文件列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshPDFDrawFileGrid_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Manual refresh; ShowPDFFileList already catches its own exceptions, so the
                // catches here see only what escapes them.
                ShowPDFFileList();
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void OpenFinishedFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the first selected row is used; an empty selection shows W_001 and opens
                // nothing.
                List<FinishedDwgFileData> selectedData = GetSelectFinishedFileList();
                if (selectedData.Count == 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    return;
                }

                FinishedDwgFileData finishedFileInfo = selectedData[0];
                string projectId = CommonUtil.objToStr(ProjectId);
                string packageId = GetFinishedProduct_PacketID();
                string subitemId = GetFinishedProduct_SubitemID();
                string specialty = CommonUtil.objToStr(finishedFileInfo.specialtyCode);
                string dwgFileId = CommonUtil.objToStr(finishedFileInfo.dwgFileId);
                string dwgFileName = CommonUtil.objToStr(finishedFileInfo.dwgFileName);

                // The folder is built from the project, the finished tab's package and subitem,
                // and the file's own specialty; the file name is passed along with it.
                string dwgPath = CommonUtil.GetLocalDwgFinishFilePath(projectId, packageId, subitemId, specialty);

                CommonUtil.OpenFolder(dwgPath, dwgFileName);
            }
            catch (System.Net.WebException webEx)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webEx, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion
    }
}
