/*
 * Builds the design-file grid's right-click menu and handles the buttons of the PDF tab, the
 * finished-drawing area and the design-drawing area. Most handlers follow one pattern. They read
 * the selected rows or the current project, package and subitem ids, filter the rows by role or
 * ownership, call a model or helper, and then refresh the affected list. Three handlers (PDF
 * creation, PDF listing and PDF deletion) decide who may act on a row in the same way. A main or
 * minor specialty leader may act on rows of their own specialties, and anyone else only on rows
 * they designed. Each handler with a body catches its own exceptions and wraps network failures
 * with a network error code before reporting them.
 */
using Autodesk.AutoCAD.ApplicationServices;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace TorraLix
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : UserControl
    {
        #region 右键菜单
        //设计区文件DataGrid右键菜单
        private void designDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // 获取当前的数据域类型
                int type = this.GetDesignAreaType ();
                // A new menu is built on every right-click and assigned to the grid, so each
                // item's enabled state reflects the selection at the moment of the click. For any
                // area type other than the two checked below, the menu stays empty.
                ContextMenu menu = new ContextMenu();
                this.designDataGrid.ContextMenu = menu;
                if((DesignAreaType.kMyDesignDwg == type) ||(DesignAreaType.kAllMyDwg == type))
                {
                    // Each item is made by CreateMenuItem from a name, a caption, a click handler
                    // and the target menu. The returned items are kept in locals so the selection
                    // checks further down can enable or disable them.
                    MenuItem miOpenFile = this.CreateMenuItem("openFile", "打开", new RoutedEventHandler(this.openFile_Click), menu);
                    this.CreateMenuItem("createFileFile", "新建…", new RoutedEventHandler(this.createFile_Click), menu);
                    this.CreateMenuItem("createFileFromLocal", "添加…", new RoutedEventHandler(this.createFileFromLocal_Click), menu);
                    this.CreateMenuItem("refreshFileFile", "刷新", new RoutedEventHandler(this.refreshFile_Click), menu);
                    MenuItem miFolder = this.CreateMenuItem("openFolder", "定位文件", new RoutedEventHandler(this.openFolder_Click), menu);
                    menu.Items.Add(new Separator());
                    MenuItem miDownloadNew = this.CreateMenuItem("getLatestFile", "获取新版", new RoutedEventHandler(this.getLatestFile_Click), menu);
                    MenuItem miUploadNew = this.CreateMenuItem("uploadFile", "上载新版", new RoutedEventHandler(this.uploadFile_Click), menu);
                    menu.Items.Add(new Separator());
                    MenuItem miCreateBaseLineMi = this.CreateMenuItem("createBaselineMi", "创建基线", new RoutedEventHandler(this.createBaseline_Click), menu);
                    MenuItem miUpdateDesigner = this.CreateMenuItem("updateDesigner", "释放编辑权", new RoutedEventHandler(this.updateDesigner_Click), menu);
                    menu.Items.Add(new Separator());

                    // The all-my-drawings view adds the batch and finished-product commands. The
                    // my-design view instead gets a single finished-product submission item, which
                    // is bound to a different handler.
                    if (DesignAreaType.kAllMyDwg == type)
                    {
                        MenuItem miPdfExport = this.CreateMenuItem("exportPDF", "导出PDF", new RoutedEventHandler(this.exportPDF_Click), menu);
                        MenuItem miDesignBandDownload = this.CreateMenuItem("batchBandDownload", "绑定下载", new RoutedEventHandler(this.DesignBatchBandDownloadFile_Click), menu);
                        MenuItem miStandardExamine = this.CreateMenuItem("standardExamine", "标准检查", new RoutedEventHandler(standardExamine_Click), menu);
                        MenuItem miFinishedProSub = this.CreateMenuItem("finishedProductStatus", "成品提交", new RoutedEventHandler(this.drawsIntoFinishedProduct_Click), menu);
                        MenuItem miFinishedProConfirm = this.CreateMenuItem("finishedProductConfirm", "成品确认", new RoutedEventHandler(this.drawsFinishedProductConfirm_Click), menu);
                        MenuItem miCreateDrawCatalog = this.CreateMenuItem("createCatalogMi", "生成图纸目录", new RoutedEventHandler(createCatalog_Click), menu);
                    }
                    if (DesignAreaType.kMyDesignDwg == type)
                    {
                        MenuItem miFinishedProSub = this.CreateMenuItem("PartStatus", "成品提交", new RoutedEventHandler(this.PartIntoFinishedProduct_Click), menu);
                    }
                   
                    menu.Items.Add(new Separator());

                    //提资
                    MenuItem miProvideInfo = this.CreateMenuItem("provideInfo", "提资", new RoutedEventHandler(this.provideInfo_Click), menu);
                    //引用
                    MenuItem miReference = this.CreateMenuItem("referDraws", "引用…", new RoutedEventHandler(this.referDraws_Click), menu);

                    menu.Items.Add(new Separator());
                    MenuItem miFileDelete = this.CreateMenuItem("deleteFile", "删除", new RoutedEventHandler(this.deleteFile_Click), menu);
                    MenuItem miFileRename = this.CreateMenuItem("renameFile", "重命名", new RoutedEventHandler(this.renameFile_Click), menu);
                    MenuItem MiHisVersion = this.CreateMenuItem("fileHistory", "历史版本", new RoutedEventHandler(this.fileHistory_Click), menu);
                    
                    // Delete and rename start disabled. Only the ownership checks below switch
                    // them on, so any path that does not reach those checks leaves them off.
                    miFileDelete.IsEnabled = false;
                    miFileRename.IsEnabled = false;
                    // 定位文件菜单
                    if( this.isMultiSpecialtyRowsSelected())
                    {
                        // Locating a file is switched off whenever isMultiSpecialtyRowsSelected
                        // reports true. This check runs whether or not a single row is selected.
                        miFolder.IsEnabled = false;
                    }else
                    {
                        miFolder.IsEnabled = true;
                    }
                    //数据行被选中
                    if (this.designDataGrid.SelectedIndex > -1)
                    {
                        //不是文件夹
                        DesignAreaFile dataGridItem = (DesignAreaFile)this.designDataGrid.SelectedItem;
                        // For a non-folder file row, upload, reference, provide-info, delete and
                        // rename are first disabled. Open, locate, get-latest and the other items
                        // are not touched here.
                        if (dataGridItem != null && !dataGridItem.folderFlag)
                        {
                            miUploadNew.IsEnabled = false;
                            miReference.IsEnabled = false;

                            miFileDelete.IsEnabled = false;
                            miFileRename.IsEnabled = false;

                            miProvideInfo.IsEnabled = false;

                            // Items are re-enabled only for a row that has a designer. Example: a
                            // row whose designer id equals the current user's id and whose
                            // referenceFlag is 0 ends with upload, provide-info, reference, delete
                            // and rename all enabled. The same row with another designer keeps all
                            // five disabled.
                            if (dataGridItem != null && !dataGridItem.designerUserId.Equals(""))
                            {
                                if (CommonUtil.objToStr(dataGridItem.designerUserId).Equals(CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId)))
                                {
                                    miUploadNew.IsEnabled = true;
                                    //设置引用
                                    miProvideInfo.IsEnabled = true;
                                    miReference.IsEnabled = true;
                                }
                                // With referenceFlag 0, deleting and renaming follow ownership.
                                // With any other value they follow specialty membership, so a user
                                // who shares the row's specialty may delete or rename a row
                                // designed by someone else. Upload and reference still require the
                                // designer to be the current user.
                                if (dataGridItem.referenceFlag == 0)
                                {
                                    if (CommonUtil.objToStr(dataGridItem.designerUserId).Equals(CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId)))
                                    {
                                        miFileDelete.IsEnabled = true;
                                        miFileRename.IsEnabled = true;
                                    }
                                }
                                else {
                                    if (this.specialtyInUserSpecialty(dataGridItem.specialtyCode))
                                    {
                                        miFileDelete.IsEnabled = true;
                                        miFileRename.IsEnabled = true;
                                    }
                                    else {
                                        miFileDelete.IsEnabled =  false ;
                                        miFileRename.IsEnabled = false;
                                    }
                                }
                            }
                        }
                        else // 文件夹
                        {
                            // Folder rows get every file-specific item disabled, including open
                            // and get-latest.
                            miOpenFile.IsEnabled = false;
                            miDownloadNew.IsEnabled = false;
                            miUploadNew.IsEnabled = false;
                            miReference.IsEnabled = false;
                            miProvideInfo.IsEnabled = false;
                            miFileDelete.IsEnabled = false;
                            miFileRename.IsEnabled = false;
                        }
                    }
                    else
                    {
                        // With no row selected, the same file-specific items are disabled. New,
                        // add, refresh, baseline and the batch items are left as created.
                        miOpenFile.IsEnabled = false;
                        miDownloadNew.IsEnabled = false;
                        miUploadNew.IsEnabled = false;
                        miReference.IsEnabled = false;
                        miProvideInfo.IsEnabled = false;
                        miFileDelete.IsEnabled = false;
                        miFileRename.IsEnabled = false;
                    }
                }
            }
            catch (System.Net.WebException webExc)
            {
                // A WebException is wrapped in a BaseException with the network error code so it
                // is reported as a connectivity problem. Every other exception is exported
                // unchanged. The same two catches close every handler below.
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }
        #endregion

        #region PDF区域 开始
        /// <summary>
        /// PDFDataGrid的右键事件
        /// </summary>
        private void PDFDrawFileDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// 创建PDFDrawFile_Click
        /// </summary>
        private void CreatePDFDrawFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the rows returned by GetSelectPdfDrawFileList are considered. An empty
                // selection ends the handler before any request is made.
                List<CDCD_JasonSerielData.PDFDrawFileData> pDFDrawFileList = this.GetSelectPdfDrawFileList();

                if (pDFDrawFileList.Count == 0)
                {
                    return;
                }

                bool leaderFlag = false;
                string myUserId = CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId);
                string[] mySpecialtyCodeList = this.GetAllFileSpecialty();

                // Leader status comes from PdfDrawFileRoleCode matching either the main or the
                // minor specialty-leader code. It is computed once and applies to every row.
                if (CommonConstant.ATTR_PROFESSIONAL_MAIN_LEADER_CODE.Equals(PdfDrawFileRoleCode) || CommonConstant.ATTR_PROFESSIONAL_MINOR_LEADER_CODE.Equals(PdfDrawFileRoleCode))
                {
                    leaderFlag = true;
                }

                List<DwgIDWithDrawInfo> listDwgIDWithDrawInfo = new List<DwgIDWithDrawInfo>();

                foreach (PDFDrawFileData pDFDrawFileData in pDFDrawFileList)
                {
                    // A row is kept by one of two rules. A leader keeps rows whose specialty is in
                    // GetAllFileSpecialty; otherwise a row is kept only if its designer is the
                    // current user. Example: a leader for specialty A, with an A row designed by
                    // someone else and a B row designed by the user, keeps both rows. A non-leader
                    // keeps only the B row. Rows that fail both rules are dropped without notice.
                    if (leaderFlag && mySpecialtyCodeList.Contains(pDFDrawFileData.specialtyCode))  //主/副专业负责人
                    {
                        this.PushDrawInfo(listDwgIDWithDrawInfo, pDFDrawFileData);
                    }
                    else if (myUserId.Equals(pDFDrawFileData.designerUserId))   //设计人
                    {
                        this.PushDrawInfo(listDwgIDWithDrawInfo, pDFDrawFileData);
                    }
                }

                string projectId = CommonUtil.objToStr(this.ProjectId);
                string gPackageId = this.GetDrawFile_PacketID();
                string gSubItemId = this.GetDrawFile_SubitemID();

                // The filtered list goes to GetLatestFinishedDwgInfoForCreatePDF with the current
                // project, package and subitem ids, even when the filter left it empty.
                this.GetLatestFinishedDwgInfoForCreatePDF (listDwgIDWithDrawInfo, projectId, gPackageId, gSubItemId);
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }

        /// <summary>
        /// Load所有已提交的文件（文件列表）
        /// </summary>
        private void LoadPDFDrawFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool leaderFlag = false;

                string projectId = CommonUtil.objToStr(this.ProjectId);
                string subitemId = this.GetDrawFile_SubitemID();
                string packageId = this.GetDrawFile_PacketID();

                string myUserId = CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId);

                if (CommonConstant.ATTR_PROFESSIONAL_MAIN_LEADER_CODE.Equals(PdfDrawFileRoleCode) || CommonConstant.ATTR_PROFESSIONAL_MINOR_LEADER_CODE.Equals(PdfDrawFileRoleCode))
                {
                    leaderFlag = true;
                }

                // Candidates come from the finished-product list of the current subitem, not from
                // the grid selection. The result therefore covers every finished drawing that
                // passes the role filter.
                List<FinishedDwgFileData> listFinishedDwgFileData = this.GetFinishedProductFileListForCreatePDF(subitemId);

                string[] mySpecialtyCodeList = this.GetAllFileSpecialty();

                ObservableCollection<FinishedFileCreatePDFDataInfo> listFinishedFile = new ObservableCollection<FinishedFileCreatePDFDataInfo>();

                foreach (FinishedDwgFileData finishedDwgData in listFinishedDwgFileData)
                {
                    // This uses the same leader-or-designer filter as CreatePDFDrawFile_Click.
                    // Each kept row is wrapped in a FinishedFileCreatePDFDataInfo and filled by
                    // SetFinishedFileCreatePDFDataInfo with the project, package and subitem ids
                    // before it is added.
                    if (leaderFlag && mySpecialtyCodeList.Contains(finishedDwgData.specialtyCode))  //主/副专业负责人
                    {
                        FinishedFileCreatePDFDataInfo finishedFileInfo = new FinishedFileCreatePDFDataInfo(finishedDwgData);
                        this.SetFinishedFileCreatePDFDataInfo(finishedFileInfo, finishedDwgData, projectId, packageId, subitemId);
                        listFinishedFile.Add(finishedFileInfo);
                    }
                    else if (myUserId.Equals(finishedDwgData.designerUserId))   //设计人
                    {
                        FinishedFileCreatePDFDataInfo finishedFileInfo = new FinishedFileCreatePDFDataInfo(finishedDwgData);
                        this.SetFinishedFileCreatePDFDataInfo(finishedFileInfo, finishedDwgData, projectId, packageId, subitemId);
                        listFinishedFile.Add(finishedFileInfo);
                    }
                }

                // ShowDwgFileForCreatePDF receives the rows in the same order as the
                // finished-product list.
                this.ShowDwgFileForCreatePDF(listFinishedFile, projectId, packageId, subitemId);
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }

        /// <summary>
        ///ShowPDFFile_Click
        /// </summary>
        private void ShowPDFFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowPdfUseWeb does all the work; this handler only adds the error reporting.
                ShowPdfUseWeb();
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }

        /// <summary>
        ///DownLoadLatestFile_Click
        /// </summary>
        private void DownLoadPDFLatestFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<PDFDrawFileData> pDFDrawFileList = this.GetSelectPdfDrawFileList();

                if (pDFDrawFileList.Count == 0)
                {
                    return;
                }

                CreateDWGModel createDWGModel = new CreateDWGModel();

                string projectId = CommonUtil.objToStr(this.ProjectId);
                string gSubItemId = this.GetDrawFile_SubitemID();
                string gPackageId = this.GetDrawFile_PacketID();

                bool neet = false;

                // The progress range is one more than the file count. For 3 files the bar's
                // maximum is 4, while the loop sets positions 1 to 3.
                int pro = pDFDrawFileList.Count + 1;

                CADUtil.StartBarProgress(MessageConstant.MESSAGE_I_264, pro, 0);
                int _current = 0;
                {
                    foreach (PDFDrawFileData item in pDFDrawFileList)
                    {
                        // Each file has its own try. A failed folder creation or download is reported
                        // and skips only that file; the progress bar and list refresh still run.
                        try
                        {
                            _current++;
                            // The download flag is reset for each file so that one file's decision
                            // never carries over to the next.
                            neet = false;
                            string strFileName = item.pdfFileName;

                            string specialtyCode = item.specialtyCode;
                            // The local folder is built from project, package, subitem and the
                            // row's own specialty, so selected PDFs of different specialties land
                            // in different folders. OpenPDFDrawFolder_Click builds the same
                            // folder.
                            string strDir = CommonUtil.GetLocalPdfFilePath(projectId, gPackageId, gSubItemId, specialtyCode);

                            // 创建文件夹
                            FileUtil.CreateFolder(strDir);

                            // This full path is used both for the existence check and as the
                            // download target.
                            string strPath = FileUtil.ToRealDirectory(strDir) + strFileName;

                            // The bar moves one step per file only after its folder exists. A file
                            // whose folder creation throws is still counted in _current but does
                            // not move the bar.
                            CADUtil.SetBarProgressCurPos(_current);

                            bool isExist = FileUtil.IsFileExist(strPath);

                            if (isExist)
                            {
                                // A file already on disk is downloaded again only when
                                // GetLocalPdfIsLatest judges it stale against the row's
                                // drawMd5code. A missing file is always downloaded.
                                if (!this.GetLocalPdfIsLatest(item.drawMd5code, strPath))
                                {
                                    neet = true;
                                }
                            }
                            else
                            {
                                neet = true;
                            }

                            if (neet)
                            {
                                // DownloadTemplate fetches pdfFileUrl into strPath. It is the only
                                // network call inside the loop.
                                createDWGModel.DownloadTemplate(item.pdfFileUrl, strPath);
                            }
                        }
                        catch (Exception exc)
                        {
                            ExceptionUtil.ExceptionExport(exc);
                        }
                    }
                }
                // Stopping the bar and refreshing the PDF list run after the loop even when some
                // files failed, because per-file errors are caught inside the loop.
                CADUtil.StopShowBarProgress();
                this.ShowPDFFileList();
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }
        private void DownPdf(object sender, RoutedEventArgs e)
        {
            try
            {
                // The PDF variant is read from the Name of the MenuItem in OriginalSource, not
                // from sender. A click whose source is not a MenuItem does nothing.
                MenuItem miDown = e.OriginalSource as MenuItem;
                if (miDown == null) return;
                // menuDownSignPdf selects the signed variant and menuDownSealPdf the sealed one.
                // Any other item name falls back to kNormal.
                PdfType type = PdfType.kNormal;
                if (miDown.Name == "menuDownSignPdf")
                {
                    type = PdfType.kSigned;
                }else if (miDown.Name == "menuDownSealPdf")
                {
                    type = PdfType.kSealed;
                }                

                List<PDFDrawFileData> pDFDrawFileList = this.GetSelectPdfDrawFileList();

                if (pDFDrawFileList.Count == 0)
                {
                    return;
                }

                // The download is left to PdfDownloadWnd, which is opened with Show rather than
                // ShowDialog. This handler therefore returns while that window is still open.
                PdfDownloadWnd wnd = new PdfDownloadWnd(type, pDFDrawFileList);
                    wnd.Show();
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }
        /// <summary>
        ///DeletePDFDrawFile_Click
        /// </summary>
        private void DeletePDFDrawFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<PDFDrawFileData> pDFDrawFileList = this.GetSelectPdfDrawFileList();

                if (pDFDrawFileList.Count == 0)
                {
                    return;
                }

                // Ids of permitted rows are joined with commas and no trailing comma. Rows with
                // ids a and b give "a,b".
                string idList = "";

                bool leaderFlag = false;
                string myUserId = CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId);
                string[] mySpecialtyCodeList = this.GetAllFileSpecialty();

                if (CommonConstant.ATTR_PROFESSIONAL_MAIN_LEADER_CODE.Equals(PdfDrawFileRoleCode) || CommonConstant.ATTR_PROFESSIONAL_MINOR_LEADER_CODE.Equals(PdfDrawFileRoleCode))
                {
                    leaderFlag = true;
                }

                foreach (PDFDrawFileData pDFDrawFileData in pDFDrawFileList)
                {
                    // This is the same leader-or-designer rule as creation. Selected rows the user
                    // may not remove are simply left out of the id list.
                    if (leaderFlag && mySpecialtyCodeList.Contains(pDFDrawFileData.specialtyCode))  //主/副专业负责人
                    {
                        if (idList.Length == 0)
                        {
                            idList = pDFDrawFileData.pdfFileId;
                        }
                        else
                        {
                            idList = idList + "," + pDFDrawFileData.pdfFileId;
                        }
                    }
                    else if (myUserId.Equals(pDFDrawFileData.designerUserId))   //设计人
                    {
                        if (idList.Length == 0)
                        {
                            idList = pDFDrawFileData.pdfFileId;
                        }
                        else
                        {
                            idList = idList + "," + pDFDrawFileData.pdfFileId;
                        }
                    }
                }

                string projectId = CommonUtil.objToStr(this.ProjectId);
                // The confirmation appears only when at least one id survived the filter. A
                // selection with no permitted rows ends silently.
                if (idList.Length > 0)
                {
                    MessageBoxResult result = MessageBox.Show("是否要删除：选中的PDF?", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.OK)
                    {
                        ProjectModel projectModel = new ProjectModel();
                        // BatchRemovePdf receives all ids in one call, and the PDF list is
                        // refreshed only when it returns true.
                        if (projectModel.BatchRemovePdf(projectId, idList))
                        {
                            this.ShowPDFFileList();
                        }
                    }
                }
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }

        /// <summary>
        /// OpenPDFDrawFolder_Click
        /// </summary>
        private void OpenPDFDrawFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This works on the single current item, not on the multi-row selection. Folder
                // rows and an empty selection do nothing.
                PDFDrawFileData dataGridItem = (PDFDrawFileData)this.pdfDrawFile_DataGrid.SelectedItem;
                if (dataGridItem != null && !dataGridItem.folderFlag)
                {
                    string projectId = CommonUtil.objToStr(this.ProjectId);
                    string gSubItemId = this.GetDrawFile_SubitemID();
                    string gPackageId = this.GetDrawFile_PacketID();

                    string strFileName = dataGridItem.pdfFileName;
                    string specialtyCode = dataGridItem.specialtyCode;
                    string strDir = CommonUtil.GetLocalPdfFilePath(projectId, gPackageId, gSubItemId, specialtyCode);

                    // OpenFolder receives both the folder and the file name. The folder is built
                    // exactly as DownLoadPDFLatestFile_Click builds it.
                    CommonUtil.OpenFolder(strDir, strFileName);
                }
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
            
        }
        #endregion  PDF区域 结束
        /// <summary>
        ///createDrawDwgFile_Click
        /// </summary>
        private void createDrawDwgFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Package and subitem ids come straight from the combo boxes. Their displayed
                // texts are passed on as names to CreateFileandUpload.
                string strProjectid = CommonUtil.objToStr(this.ProjectId);
                string gPackageId = CommonUtil.objToStr(this.packetComboBox.SelectedValue);
                string gPackageName = CommonUtil.objToStr(this.packetComboBox.Text);
                string gSubItemId = CommonUtil.objToStr(this.subitemComboBox.SelectedValue);
                string gSubItemName = CommonUtil.objToStr(this.subitemComboBox.Text);
                //判断任务包、分项是否选中
                if (strProjectid.Equals("") || gPackageId.Equals("") || gSubItemId.Equals(""))
                {
                    // Project, package and subitem must all be non-empty before anything is
                    // created.
                    MessageBox.Show(MessageConstant.MESSAGE_I_010);
                    return;
                }
                //判断用户是否有专业
                int count = ApplicationVariable.userInfo.OBJ.userSpecialtyList.Count;
                if (count <= 0)
                {
                    // A user without specialties is stopped here, because each new drawing is
                    // stored under one of the user's specialties.
                    MessageBox.Show(MessageConstant.MESSAGE_E_007);
                    return;
                }
                // spCodes and spNames are parallel arrays in the order of userSpecialtyList, so
                // index i in one matches index i in the other. The creation loop relies on this to
                // find a specialty's name from its code.
                string[] spCodes = new string[count];
                string[] spNames = new string[count];
                for (int i = 0; i < count; i++)
                {
                    UserSpecialty userSpecialty = ApplicationVariable.userInfo.OBJ.userSpecialtyList[i];
                    spCodes[i] = userSpecialty.specialtyCode;
                    spNames[i] = userSpecialty.specialtyName;
                }
                // The dialog receives the user's specialties, the current location ids and, in
                // curFileList, the user's existing design files.
                CreateDrawDWGWnd createDrawDWGWnd = new CreateDrawDWGWnd();
                createDrawDWGWnd.spCodes = spCodes;
                createDrawDWGWnd.spNames = spNames;
                createDrawDWGWnd.projectid = CommonUtil.objToStr(ProjectId);
                createDrawDWGWnd.packageid = CommonUtil.objToStr(this.packetComboBox.SelectedValue);
                createDrawDWGWnd.subitemid = CommonUtil.objToStr(this.subitemComboBox.SelectedValue);
                createDrawDWGWnd.curFileList = this.GetMyDesignDwgFileList( ApplicationVariable.userInfo.OBJ.userId);

                // Setting the dialog's owner to the HWND hosting this control ties the modal
                // dialog to that host window. If no HwndSource is found, the dialog is shown
                // without an owner.
                HwndSource hWndSource = PresentationSource.FromDependencyObject(this) as HwndSource;
                if (hWndSource != null)
                {
                    WindowInteropHelper help = new WindowInteropHelper(createDrawDWGWnd);
                    help.Owner = hWndSource.Handle;
                }
                // ShowDialog returns true only on confirmation. Cancelling or closing the dialog
                // creates nothing.
                bool? dialog = createDrawDWGWnd.ShowDialog();
                if (dialog == true)
                {
                    bool haveFileCreated = false;   // 是否有文件被创建

                    ObservableCollection<CDCD_JasonSerielData.NewDrawFileInfo> listFileInfo = createDrawDWGWnd.GetFileList();
                    if (listFileInfo.Count == 0)
                    {
                        return;
                    }
                    //获取空文件模板
                    //通过文件上传接口路径，得到文件完整路径、文件名
                    if (!this.DownEmptyTemplate(listFileInfo))
                    {
                        // If fetching the empty templates fails, the handler stops before the
                        // progress bar starts and no file is created.
                        return;
                    }

                    // listFileReferred holds at most one entry at a time. It is cleared and
                    // refilled for each drawing that needs a reference.
                    List<DesignAreaFile> listFileReferred = new List<DesignAreaFile>();

                    // The bar range equals the number of requested files. It advances once per
                    // file, before that file's creation is attempted.
                    CADUtil.StartBarProgress("正在创建图纸文件", listFileInfo.Count, 0);

                    int _current = 0;

                    foreach (NewDrawFileInfo newDrawFile in listFileInfo)
                    {
                        // Each new drawing is stored under the specialty chosen on its row.
                        string spCode = newDrawFile.specialtyCode;
                        // Example: with spCodes {A, B} and spNames {NameA, NameB}, a row with
                        // specialty B finds index 1 and gets NameB.
                        string spname = spNames[Array.IndexOf(spCodes, spCode)];
                        // The file name is the requested drawing name plus the DWG extension.
                        // strDest appends it directly to the specialty folder returned by
                        // GetLocalDwgFilePath.
                        string strFileName = newDrawFile.drawDwgFileName + CommonConstant.DWG_FILE_EXTENSION;
                        string strDir = CommonUtil.GetLocalDwgFilePath(strProjectid, gPackageId, gSubItemId, spCode);
                        string strDest = strDir + strFileName;

                        _current++;
                        CADUtil.SetBarProgressCurPos(_current);

                        // An error for a single drawing is reported, and the remaining drawings are
                        // still created.
                        try
                        {
                            //创建文件夹
                            FileUtil.CreateFolder(strDir);

                            // 如果是引用的文件则需要把原始文件下载下来
                            if (newDrawFile.operateType == 0)
                            {
                                // operateType 0 marks a drawing that refers to an existing design
                                // file. Before the new file is created, the source drawing is
                                // fetched into the same folder using its ids, md5 history and
                                // current md5, the location, the specialty and the user id.
                                DesignAreaFile selDwgItem = newDrawFile.data;
                                // 如果本地不存在此图纸文件则进行下载
                                DownFileIfLocalIsNotExist(strDir + selDwgItem.dwgFileName, selDwgItem.md5History, strDir, selDwgItem.dwgFileId, selDwgItem.dwgFileDetailId
                                    , gPackageId, gSubItemId, spCode, ApplicationVariable.userInfo.OBJ.userId, newDrawFile.data.md5);
                            }

                            // Deleting the destination first lets the template copy replace any
                            // existing file with the same name.
                            FileUtil.DeleteFile(strDest);
                            // 把模板复制到建项图纸目录中
                            FileUtil.CopyFile(newDrawFile.sourceFile, strDest);

                            // The upload runs only if the copy produced the file. If the file is
                            // missing, this drawing is skipped without a message.
                            if (FileUtil.IsFileExist(strDest))
                            {
                                // CreateFileandUpload gets the location ids and names, the
                                // specialty code and name, the file name and the local path. Its
                                // boolean result decides whether this drawing counts as created.
                                bool retval = this.CreateFileandUpload(strProjectid, gPackageId, gPackageName, gSubItemId, gSubItemName, spCode, spname, strFileName, 1, 3, strDest);
                                if (retval)
                                {
                                    // 判断是否有打开文件
                                    string docFileName = this.GetActiveDocFile();
                                    // haveFileCreated is set as soon as any upload succeeds,
                                    // whatever happens in the reference step that follows.
                                    haveFileCreated = true;
                                    // The reference is attached only when the drawing now active
                                    // in AutoCAD is the newly created file. For any other drawing
                                    // the reference step is skipped.
                                    if (docFileName.Equals(strDir + strFileName))
                                    {
                                        if (newDrawFile.operateType == 0)
                                        {
                                            listFileReferred.Clear();
                                            listFileReferred.Add(newDrawFile.data);

                                            ReferDWGModel referDWGModel = new ReferDWGModel();
                                            try
                                            {
                                                DocumentCollection documentManager = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager;
                                                Document doc = documentManager.MdiActiveDocument;
                                                if (doc != null)
                                                {
                                                    // The active document is locked because it is
                                                    // changed from a UI event handler rather than from
                                                    // an AutoCAD command. The insertion is made at the
                                                    // origin, with the referred design file as the only
                                                    // entry.
                                                    using (doc.LockDocument())
                                                    {
                                                        
                                                        //当前文件
                                                        //设置引用
                                                        referDWGModel.referDwgFiles(gSubItemId, newDrawFile.specialtyCode, listFileReferred, true, 0, new Autodesk.AutoCAD.Geometry.Point3d(0, 0, 0), new Autodesk.AutoCAD.Geometry.Scale3d(0, 0, 0));
                                                    }
                                                }
                                            }
                                            catch (Exception exc)
                                            {
                                                // A failure while attaching the reference is
                                                // reported on its own. The file that was already
                                                // created and uploaded is kept, and the loop
                                                // continues.
                                                ExceptionUtil.ExceptionExport(exc);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            ExceptionUtil.ExceptionExport(exc);
                        }
                    }

                    // The bar is stopped once all files are processed. The design list is reloaded
                    // only if at least one upload succeeded.
                    CADUtil.StopShowBarProgress();
                    // 刷新活动的文件列表
                    if( haveFileCreated)
                    {
                        this.refreshDesignFileList();
                    }
                }
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }
        #region 成品图纸
        private void CreatePdfFinished_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // CreateFinishedFilePdf does all the work; this handler only wraps it in error
                // reporting.
                this.CreateFinishedFilePdf();
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }

        #region 预览
        private void FinishShowPdfBut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A preview opens only for a single selected non-folder finished row whose
                // pdfExist flag is set. Otherwise the click does nothing.
                FinishedDwgFileData fdData = (FinishedDwgFileData)this.finishedDataGrid.SelectedItem;
                if (fdData != null && !fdData.folderFlag)
                {
                    if (fdData.pdfExist)
                    {
                        // The viewer URL carries three query parameters. Example: project P1,
                        // drawing file D1 and detail E1 give
                        // SHOW_PDF_URL?projectId=P1&dwgFileId=D1&dwgFileDetailId=E1.
                        string PdfShowUrl = CommonConstant.SHOW_PDF_URL
                                + "?projectId=" + fdData.projectId
                                + "&dwgFileId=" + fdData.dwgFileId
                                + "&dwgFileDetailId=" + fdData.dwgFileDetailId;
                        // ShellExecute with the open verb hands the URL to the system's default
                        // handler, and show command 1 asks for a normally shown window.
                        ShellExecute(0, "open", PdfShowUrl, "", "", 1);
                    }
                }
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }
        #endregion
        #region 预览
        private void DesignShowPdfBut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is the same preview as FinishShowPdfBut_Click, but for the selected
                // design-area row, whose fields supply the same three parameters.
                DesignAreaFile fdData = (DesignAreaFile)this.designDataGrid.SelectedItem;
                if (fdData != null && !fdData.folderFlag)
                {
                    if (fdData.pdfExist)
                    {
                        string PdfShowUrl = CommonConstant.SHOW_PDF_URL
                                + "?projectId=" + fdData.projectId
                                + "&dwgFileId=" + fdData.dwgFileId
                                + "&dwgFileDetailId=" + fdData.dwgFileDetailId;
                        ShellExecute(0, "open", PdfShowUrl, "", "", 1);
                    }
                }
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }
        #endregion
        #region 获取新版(同时下载图纸和PDF)
        private void DownFinishedLatestFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The download runs before the list is redrawn, so the refreshed list reflects the
                // newly fetched files. If the download throws, the refresh is skipped.
                this.AllDownFinishedLatestFile();
                this.ShowFinishedFileList();
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }

        #region 绑定下载文件
        private void FinishedBatchBandDownloadFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Bind download needs at least one drawing open in AutoCAD. With none open, an
                // alert is shown and no command is sent.
                if( Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Count < 1)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(MessageConstant.MESSAGE_W_005);
                    return;
                }
                // 信息分类
                BatchOperateFileVariable batchOperateFileVariable = CreateFinishedBathOperateInfo();
                // operateType 0 selects bind download on the collected batch info. It is set
                // before SentBatchOperateFileCommon is called, and that call takes no arguments.
                batchOperateFileVariable.operateType = 0;

                // 发送批量处理的命令
                this.SentBatchOperateFileCommon();
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }
        #endregion
        #region 下载PDF文件
        // 成品文件的批量获取PDF文件
        private void FinishedBatchDownloadPDF_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 信息分类
                BatchOperateFileVariable batchOperateFileVariable = CreateFinishedBathOperateInfo();
                // operateType 2 selects PDF download. Unlike bind download, this path does not
                // check for an open drawing.
                batchOperateFileVariable.operateType = 2;

                // 发送批量处理的命令
                this.SentBatchOperateFileCommon();
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }

        #endregion
        #endregion
        #region 设计图纸
        #region 绑定下载文件
        private void DesignBatchBandDownloadFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Count < 1)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(MessageConstant.MESSAGE_W_005);
                    return;
                }
                // 信息分类
                BatchOperateFileVariable batchOperateFileVariable = CreateDesignBathOperateInfo();
                // Same as FinishedBatchBandDownloadFile_Click, except that the batch info is
                // collected from the design area by CreateDesignBathOperateInfo.
                batchOperateFileVariable.operateType = 0;

                // 发送批量处理的命令
                this.SentBatchOperateFileCommon();
            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }
        #endregion
        #region 下载PDF文件
        // 设计文件的批量获取PDF文件
        private void BatchDownloadPDF_Design_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 信息分类
                BatchOperateFileVariable batchOperateFileVariable = CreateDesignBathOperateInfo();
                // Design-area counterpart of FinishedBatchDownloadPDF_Click, using the same
                // operation type 2.
                batchOperateFileVariable.operateType = 2;

                // 发送批量处理的命令
                this.SentBatchOperateFileCommon();

            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }
        #endregion
        #endregion
        // 刷新状态
        private void refStatusBut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FinishedDwgFileData selItem = (FinishedDwgFileData)this.finishedDataGrid.SelectedItem;
                if (selItem != null && !selItem.folderFlag)
                {
                    // Reference details are requested only for a non-folder row whose
                    // referencePartStatus is above 0. Rows at 0 or below do nothing.
                    if (selItem.referencePartStatus > 0)
                    {
                        ProjectModel projectModel = new ProjectModel();
                        // The request uses the row's project id and detail id together with the
                        // stored access token.
                        List<DwgRefDetailInfoRequestListData> retList = projectModel.GetRefDetailInfo(selItem.projectId, selItem.dwgFileDetailId, ApplicationVariable.tokenInfo.access_token);
                        // 如果信息不为空则弹出窗体
                        if (retList != null)
                        {
                            // A null result skips the dialog. Any non-null list, even an empty
                            // one, is shown in a modal window owned by the host HWND, as the
                            // create dialog is.
                            RefDetailInfoWnd refDetailInfoWnd = new RefDetailInfoWnd();
                            refDetailInfoWnd.SetData(retList);
                            HwndSource hWndSource = PresentationSource.FromDependencyObject(this) as HwndSource;
                            if (hWndSource != null)
                            {
                                WindowInteropHelper help = new WindowInteropHelper(refDetailInfoWnd);
                                help.Owner = hWndSource.Handle;
                            }
                            refDetailInfoWnd.ShowDialog();
                        }
                    }
                }

            }
            catch (System.Net.WebException webExc)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webExc, ERROR_CODE.NetWorkError));
            }
            catch (Exception exc)
            {
                ExceptionUtil.ExceptionExport(exc);
            }
        }
        #endregion
    }
}
