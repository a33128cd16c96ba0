/*
 * Shows a WPF window inside AutoCAD where the user picks drawing files, either from the current
 * subproject's list or by ticking whole subprojects, and then downloads their PDFs, binds their
 * external references into DWG copies under a chosen folder, or binds and then signs the copies
 * folder by folder. SetValue must be called after construction: it stores the operation, role and
 * file data and fills both grids. Selection lives in the isSelected flags of the bound items; the
 * buttons change the flags and rebind the grids. The confirm button checks the path and selection,
 * saves the path, picks a branch by operateType, closes the window and shows a result window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Model;
using CDCS_Util;
namespace TorraLix
{
    /// <summary>
    /// 批量处理文件操作窗口
    /// </summary>
    public partial class BatchOperateFiles : Window
    {
        /// <summary>
        /// Rows of the current-subproject tab, filled by ShowCurSubitemFileList. Their isSelected
        /// flags are what GetSelectFiles reads on that tab. The same list instance is cleared and
        /// refilled, so rebinding the grid to it always shows the latest contents.
        /// </summary>
        private List<CommonFileNodeForBathOperateNode> curSubitemFileDataList = new List<CommonFileNodeForBathOperateNode>();
        /// <summary>
        /// Holds the same ProjectSubitem objects as subItemList. Their isSelected flags decide
        /// which subprojects GetSelectFiles collects files from on the batch tab.
        /// </summary>
        private List<ProjectSubitem> batchSubitemDataList = new List<ProjectSubitem>();
        /// <summary>
        /// Supplies the user id, current subproject id and name, project name, preselected file
        /// ids, operateType and fileType. Init and the confirm path read it directly, so SetValue
        /// must run before the window is used.
        /// </summary>
        private BatchOperateFileVariable batchOperate;
        /// <summary>
        /// Role data for the current user: data.OBJ is compared with the leader role codes,
        /// data.OBJ2 is matched against file specialty codes, and data.LIST holds the subprojects
        /// the user manages.
        /// </summary>
        private GetResponsibleSubitemParaRequestData relateSubitemInfo;
        public List<ProjectSubitem> subItemList;
        private List<ProjectSpecialty> specialtyList;      // 专业单子项树
        /// <summary>
        /// Searched both for the files to process and, by file name, for the drawings that a bound
        /// DWG references.
        /// </summary>
        private List<CommonFileNodeForBathOperateNode> allFileList;                 // 文件节点列表(不包括pdf)       
        /// <summary>
        /// Stays null until BindDWGXrefFiles reaches the bind step for at least one drawing. After
        /// that it holds the folder of the last drawing processed; ExportJS exports only then, and
        /// signs each drawing in its own folder.
        /// </summary>
        private string JsDestinationPath = null;
        /// <summary>
        /// Fills the DWG version combo with the keys of CommonConstant.DwgVersionDict and
        /// preselects the 2010 entry when it exists. BindDWGXrefFiles turns the selected key back
        /// into a DwgVersion through the same dictionary, so the preselection gives the bind step a
        /// version even when the user picks none.
        /// </summary>
        public BatchOperateFiles()
        {
            try
            {
                InitializeComponent();
                cobDwgVersion.ItemsSource = CommonConstant.DwgVersionDict.Keys;
                string strVersion = "AutoCAD 2010 图形文件 （*.dwg）";
                if (CommonConstant.DwgVersionDict.Keys.Contains(strVersion))
                {
                    cobDwgVersion.SelectedItem = strVersion;
                }           
            }
            catch (System.Net.WebException ex)
            {
                // A network failure is wrapped in BaseException before it is reported, and any
                // other exception is passed to ExceptionExport unchanged; the event handlers below
                // repeat this pair.
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// Stores the caller's lists by reference, so later flag changes on their items are visible
        /// to the caller. It then calls Init, which already dereferences batchOperate and
        /// relateSubitemInfo, so all arguments must be set here before the window is shown.
        /// </summary>
        public void SetValue(BatchOperateFileVariable batchOperate_in,RoleInfoExtend roleInfoExtend_in,List<ProjectSubitem> subItemList_in,List<ProjectSpecialty> specialtyList_in,List<CommonFileNodeForBathOperateNode> allFileList_in, GetResponsibleSubitemParaRequestData relateSubitemInfo_in)
        {
            try
            {
                batchOperate = batchOperate_in;               
                subItemList = subItemList_in;
                specialtyList = specialtyList_in;
                allFileList = allFileList_in;
                relateSubitemInfo = relateSubitemInfo_in;
                Init();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// Walks from the end so that removing an entry never shifts an element that has not been
        /// visited yet. For partsFlag values [1, 2, 1], indices 2 and 0 are removed and only the
        /// middle entry stays.
        /// </summary>
        private void RmoveNotUseFile(List<CommonFileNodeForBathOperateNode> fileList)
        {
            if (fileList == null) return;
            for (int i = fileList.Count - 1; i >= 0;i--)
            {
                CommonFileNodeForBathOperateNode file = fileList[i];
                if (file.partsFlag == 1)
                {                    
                    fileList.Remove(file);
                }
            }
        }
        /// <summary>
        /// Persists the trimmed export path. ReadExportPath gives it back on the window's first
        /// activation.
        /// </summary>
        private void SavePathToIni()
        {
            string path = this.pathText.Text.Trim();
            IniManageModel iniModel = new IniManageModel();
            iniModel.SaveExportPath(path);
        }
        private string ReadExportPath()
        {
            IniManageModel iniModel = new IniManageModel();
            return iniModel.GetExportPath();
        }
        /// <summary>
        /// Only the first node with a matching dwgFileId is updated; the loop stops there, so later
        /// duplicates keep their old flag.
        /// </summary>
        private void SetCurSubiteDataListSelectByDwgID(List<CommonFileNodeForBathOperateNode> dataList, bool bSelected, string dwgFileId)
        {
            foreach (CommonFileNodeForBathOperateNode enity in dataList)
            {
                if (enity.dwgFileId.Equals(dwgFileId))
                {
                    enity.isSelected = bSelected;
                    break;
                }
            }
        }
        /// <summary>
        /// Same as the file version, keyed by projectSubitemId; only the first match changes.
        /// </summary>
        private void SetSubItemSelectByID(List<ProjectSubitem> dataList, bool bSelected, string subitemId)
        {
            foreach (ProjectSubitem enity in dataList)
            {
                if (enity.projectSubitemId.Equals(subitemId))
                {
                    enity.isSelected = bSelected;
                    break;
                }
            }
        }
        /// <summary>
        /// Copies the checkbox state into the bound subproject's isSelected flag.
        /// GetBatchSelectedSubItemListFromList reads these flags rather than the checkboxes.
        /// </summary>
        private void subitemSelected_ckeckbox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cb = sender as CheckBox;
                Boolean bselect = (Boolean)cb.IsChecked == true ? true : false;
                ProjectSubitem curItem = (ProjectSubitem)cb.DataContext;
                if (curItem != null)
                {
                    SetSubItemSelectByID(this.batchSubitemDataList, bselect, curItem.projectSubitemId);
                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// The PDF keeps the file name the server reports for it.
        /// </summary>
        private string CteatePDFTargetName(DownPDFData pdfNode)
        {
            return pdfNode.pdfFileName;
        }
        /// <summary>
        /// Saves the PDF into the same folder layout the bind step uses (see CreateTargetFielPath)
        /// and creates that folder first. Success is judged only by whether the target file exists
        /// after DownloadTemplate returns; any exception gives false.
        /// </summary>
        private bool DownloadPDFFromNas(string projectName, CommonFileNodeForBathOperateNode dwgFileNode, DownPDFData pdfNode)
        {
            bool downOK = false;
            int targetPathType = GetTargetPathType();
            string selectPath = pathText.Text.Trim();
            CreateDWGModel model = new CreateDWGModel();
            try
            {
                string targetPath = CreateTargetFielPath(dwgFileNode, projectName, selectPath, targetPathType);
                FileUtil.CreateFolder(targetPath);
                string targetFileName = targetPath + CteatePDFTargetName(pdfNode);              
                model.DownloadTemplate(pdfNode.pdfFileUrl, targetFileName);
                if (FileUtil.IsFileExist(targetFileName))
                {
                    downOK = true;
                }
                else
                {
                    downOK = false;
                }
            }
            catch
            {
                downOK = false;
            }
            return downOK;
        }
        /// <summary>
        /// Clears the caller's list first, so a list reused across drawings holds only this
        /// drawing's PDFs. type 0 calls getBasePDFInfo and any other value calls getQMPDFInfo. An
        /// exception sets bExcept and leaves the list empty. A null or empty result also leaves it
        /// empty but with bExcept false, which BatchDowdPDF reports as no PDF found.
        /// </summary>
        private void GetDwgPDFList(string projectId, string dwgFileId, string dwgFileDetailId, List<DownPDFData> pdfList, int type,ref bool  bExcept)
        {
            ProjectModel projectModel = new ProjectModel();
            bExcept = false;
            pdfList.Clear();
            try
            {
                List<DownPDFData> tempList = null;
                if (type == 0)
                {
                    tempList = projectModel.getBasePDFInfo(projectId, dwgFileId, dwgFileDetailId, ApplicationVariable.tokenInfo.access_token);
                }
                else
                {
                    tempList = projectModel.getQMPDFInfo(projectId, dwgFileId, dwgFileDetailId, ApplicationVariable.tokenInfo.access_token);
                }
                if (tempList != null && tempList.Count > 0)
                {
                    pdfList.AddRange(tempList);
                }
            }
            catch
            {
                bExcept = true;
            }
            return;
        }        
        /// <summary>
        /// Flips every subproject flag; the caller rebinds the grid to show the result.
        /// </summary>
        private void InvertSelectionSubitem_Batch()
        {
            foreach (ProjectSubitem item in batchSubitemDataList)
            {
                item.isSelected = !item.isSelected;
            }
        }
        /// <summary>
        /// Sets every subproject flag to the same value; used by the select-all and clear-all
        /// buttons.
        /// </summary>
        private void SetSubItemListSelected_List(Boolean value)
        {
            foreach (ProjectSubitem item in batchSubitemDataList)
            {
                item.isSelected = value;
            }
        }
        /// <summary>
        /// Works on the visual tree instead of the flags: it sets the checkbox in column 0 of each
        /// row. Rows whose container has not been generated return null from ContainerFromIndex and
        /// are skipped.
        /// </summary>
        private void SetSubItemListSelected(Boolean value)
        {
            for (int i = 0; i < this.batchSubItemGrid.Items.Count; i++)
            {
                DataGridRow dr = (DataGridRow)this.batchSubItemGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (dr == null)
                    continue;
                FrameworkElement ele = this.batchSubItemGrid.Columns[0].GetCellContent(dr);
                setCheckValue(ele, value);
            }
        }
        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {           
        }
        /// <summary>
        /// Collects the ticked subprojects from the flags, in grid order. TestAllowConfirm and
        /// GetSelectFiles use this version.
        /// </summary>
        private List<ProjectSubitem> GetBatchSelectedSubItemListFromList()
        {
            List<ProjectSubitem> selItemList = new List<ProjectSubitem>();
            foreach (ProjectSubitem item in batchSubitemDataList)
            {
                if (item.isSelected)
                {
                    selItemList.Add(item);
                }
            }
            return selItemList;
        }
        /// <summary>
        /// Reads ticked state from the column-0 checkboxes of generated rows only, so items without
        /// a row container are not counted.
        /// </summary>
        private List<ProjectSubitem> GetBatchSelectedSubItemList()
        {
            List<ProjectSubitem> selItemList = new List<ProjectSubitem>();
            for (int i = 0; i < this.batchSubItemGrid.Items.Count; i++)
            {
                DataGridRow dr = (DataGridRow)this.batchSubItemGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (dr == null)
                    continue;
                ProjectSubitem file = (ProjectSubitem)dr.DataContext;
                if(file == null)continue;
                FrameworkElement ele = this.batchSubItemGrid.Columns[0].GetCellContent(dr);
                Boolean isSelect = getCheckValue(ele);
                if (isSelect)
                {
                    selItemList.Add(file);
                }
            }
            return selItemList;
        }
        /// <summary>
        /// Checks the path first and stops at the first failure, showing one message. The selection
        /// check depends on the active tab's Name; a tab with any other name passes with just the
        /// path check.
        /// </summary>
        private Boolean TestAllowConfirm()
        {
            Boolean result = true;

            if (TestPathIsEmpty())
            {
                result = false;
                MessageBox.Show("请设置文件存储路径");
                return result;
            }

            string curPage = GetActivePage();          
            if (curPage.Equals("subitemTab"))
            {
                List<CommonFileNodeForBathOperateNode> selFiles = GetSubitemSelectedFileListFromList();
                if (selFiles == null || selFiles.Count == 0)
                {
                    result = false;
                    MessageBox.Show("请选取文件");
                    return result;
                }
            }
            else if (curPage.Equals("bathOperateTab"))
            {
                List<ProjectSubitem> selFiles = GetBatchSelectedSubItemListFromList();
                if (selFiles == null || selFiles.Count == 0)
                {
                    result = false;
                    MessageBox.Show("请选取子项");
                    return result;
                }
            }
            return result;
        }
        /// <summary>
        /// Both branches return inside the loop, so only the first child at each level is examined.
        /// The search follows the first-child chain until it reaches a CheckBox and returns its
        /// state, or returns false at an element that has no children.
        /// </summary>
        private bool getCheckValue(DependencyObject parent)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject checkboxs = VisualTreeHelper.GetChild(parent, i);
                CheckBox ck = checkboxs as CheckBox;
                if (ck == null) return getCheckValue(checkboxs);
                return ck.IsChecked.Value;
            }
            return false;
        }
        /// <summary>
        /// Flag-based selection for the current-subproject tab. It is used by both TestAllowConfirm
        /// and GetSelectFiles, so validation and processing see the same set.
        /// </summary>
        private List<CommonFileNodeForBathOperateNode> GetSubitemSelectedFileListFromList()
        {
            List<CommonFileNodeForBathOperateNode> selItemList = new List<CommonFileNodeForBathOperateNode>();
            foreach (CommonFileNodeForBathOperateNode item in curSubitemFileDataList)
            {
                if (item.isSelected)
                {
                    selItemList.Add(item);
                }
            }
            return selItemList;
        }
        /// <summary>
        /// Visual-tree version of the selection: it reads the column-0 checkbox of each generated
        /// row, and rows without a container are left out.
        /// </summary>
        private List<CommonFileNodeForBathOperateNode> GetSubitemSelectedFileList()
        {
            List<CommonFileNodeForBathOperateNode> selItemList = new List<CommonFileNodeForBathOperateNode>();
            for (int i = 0; i < this.curSubitemDataGrid.Items.Count; i++)
            {
                DataGridRow dr = (DataGridRow)this.curSubitemDataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (dr == null)
                    continue;
                CommonFileNodeForBathOperateNode file = (CommonFileNodeForBathOperateNode)dr.DataContext;
                if(file == null)continue;
                FrameworkElement ele = this.curSubitemDataGrid.Columns[0].GetCellContent(dr);
                Boolean isSelect = getCheckValue(ele);
                if (isSelect)
                {
                    selItemList.Add(file);
                }
            }
            return selItemList;
        }
        /// <summary>
        /// Returns the files to process. It returns empty when there are no files at all, or on the
        /// batch tab when role data is missing. On the current-subproject tab the ticked rows are
        /// returned as they are. On the batch tab the files come from allFileList, filtered by the
        /// ticked subprojects and the user's role. Only partsFlag 2 files are ever taken on the
        /// batch tab.
        /// </summary>
        private List<CommonFileNodeForBathOperateNode> GetSelectFiles()
        {
            List<CommonFileNodeForBathOperateNode> selFiles = new List<CommonFileNodeForBathOperateNode>();
            if (allFileList == null || allFileList.Count == 0)
            {
                return selFiles;
            }
            string curPage = GetActivePage();
            if (curPage.Equals("subitemTab"))
            {
                List<CommonFileNodeForBathOperateNode> selItemFiles = GetSubitemSelectedFileListFromList();
                selFiles.AddRange(selItemFiles);
            }
            else if (curPage.Equals("bathOperateTab"))
            {
                if (relateSubitemInfo == null)
                {
                    return selFiles;                   
                }
                List<ProjectSubitem> selItems = GetBatchSelectedSubItemListFromList();
                // Specialty leaders get every partsFlag 2 file in the selected subprojects they
                // manage that has their own specialty (OBJ2); in the other selected subprojects,
                // as every other user, only partsFlag 2 files whose designer is that user.
                if(CommonConstant.ATTR_PROFESSIONAL_MAIN_LEADER_CODE.Equals(relateSubitemInfo.data.OBJ) || CommonConstant.ATTR_PROFESSIONAL_MINOR_LEADER_CODE.Equals(relateSubitemInfo.data.OBJ))
                {
                    // Example: a leader whose OBJ2 is S manages subproject A and ticks A and B.
                    // From A they get every partsFlag 2 file with specialty S. From B they get
                    // only partsFlag 2 files they designed. Their own files in A with another
                    // specialty are not taken, because the second branch requires an unmanaged
                    // subproject.
                    List<BriefProjectSubitem> manageSubitemList = relateSubitemInfo.data.LIST;
                    foreach (CommonFileNodeForBathOperateNode item in allFileList)
                    {
                        Boolean bSubItemSelected = CurFileSubitemIsSelectedForSpecialtyLeader(selItems, manageSubitemList,item);
                        if (bSubItemSelected && item.partsFlag == 2 && item.specialtyCode.Equals(relateSubitemInfo.data.OBJ2))
                        {
                            selFiles.Add(item);
                        }
                        else if (!SubitemIdIsManagered(manageSubitemList, item.subitemId) && CurFileSubitemIsSelected(selItems, item) && item.designerUserId.Equals(batchOperate.userId) && item.partsFlag == 2)
                        {
                            selFiles.Add(item);
                        }
                    }
                }
                else
                {
                    // Non-leaders get partsFlag 2 files in ticked subprojects whose designerUserId
                    // equals the current user.
                    foreach (CommonFileNodeForBathOperateNode item in allFileList)
                    {
                        Boolean bSubItemSelected = CurFileSubitemIsSelected(selItems, item);
                        if (bSubItemSelected && item.designerUserId.Equals(batchOperate.userId) && item.partsFlag == 2)
                        {
                            selFiles.Add(item);
                        }
                    }
                }               
            }
            return selFiles;
        }        
        /// <summary>
        /// A linear scan comparing subproject ids; an empty selection gives false.
        /// </summary>
        private Boolean CurFileSubitemIsSelected(List<ProjectSubitem> selectSubitems, CommonFileNodeForBathOperateNode fileItem)
        {
            Boolean bSelect = false;
            foreach (ProjectSubitem item in selectSubitems)
            {
                if (item.projectSubitemId.Equals(fileItem.subitemId))
                {
                    bSelect = true;
                    break;
                }
            }
            return bSelect;
        }
        /// <summary>
        /// True only when the file's subproject is both ticked and in the managed list; the
        /// managed-list check runs after the scan.
        /// </summary>
        private Boolean CurFileSubitemIsSelectedForSpecialtyLeader(List<ProjectSubitem> selectSubitems,List<BriefProjectSubitem> manageSubitemList, CommonFileNodeForBathOperateNode fileItem)
        {
            Boolean bSelect = false;
            //专业子项选择标志
            foreach (ProjectSubitem item in selectSubitems)
            {
                if (item.projectSubitemId.Equals(fileItem.subitemId))
                {
                    bSelect = true;
                    break;
                }
            }
            return bSelect && SubitemIdIsManagered(manageSubitemList, fileItem.subitemId);
        }     
        /// <summary>
        /// A file counts only when its specialty code is in specialtyList, its partsFlag written as
        /// text (for example 2 becomes "2") is in fileTypeList, and its subproject is in
        /// selectSubitems. A null subproject or specialty list gives false.
        /// </summary>
        private Boolean BatchFileIsSelectByPM(CommonFileNodeForBathOperateNode fileItem, List<ProjectSubitem> selectSubitems, List<string> specialtyList, List<string> fileTypeList)
        {
            Boolean bSelected = false;
            if (selectSubitems == null || specialtyList == null)
            {
                return bSelected;
            }
            if (specialtyList.IndexOf(fileItem.specialtyCode) < 0 || fileTypeList.IndexOf(fileItem.partsFlag.ToString()) < 0)
            {
                return bSelected;
            }
            foreach (ProjectSubitem item in selectSubitems)
            {
                if (item.projectSubitemId.Equals(fileItem.subitemId))
                {
                    bSelected = true;
                    break;
                }
            }
            return bSelected;
        }
        /// <summary>
        /// Matches on the pair of subproject id and specialty code from the role entries, after the
        /// partsFlag text check against fileTypeList. An empty or null role list gives false.
        /// </summary>
        private Boolean BatchFileIsSelectByByProfessionalLeader(CommonFileNodeForBathOperateNode fileItem, List<UserProjectRoleData> subItemList, List<string> fileTypeList)
        {
            Boolean bSelected = false;
            if ((subItemList == null || subItemList.Count == 0))
            {
                return bSelected;
            }
            if (fileTypeList.IndexOf(fileItem.partsFlag.ToString()) < 0)
            {
                return bSelected;
            }
            foreach (UserProjectRoleData item in subItemList)
            {
                if (item.projectSubitemId.Equals(fileItem.subitemId) && item.specialtyCode.Equals(fileItem.specialtyCode))
                {
                    bSelected = true;
                    break;
                }
            }
            return bSelected;
        }
        /// <summary>
        /// Replaces the node's temp file with the server copy. It deletes the old temp file, makes
        /// sure its folder exists, downloads the file and checks the MD5. A match sets isDownLoadOK
        /// and useFileType 2, meaning the temp file now holds the server copy. A missing file or an
        /// MD5 mismatch sets isDownLoadExcept, which BindDWGXrefFiles treats as final for this
        /// node. Callers read these flags rather than the returned value. An exception sets neither
        /// flag, so the caller sees isDownLoadOK still false.
        /// </summary>
        private Boolean DownloadFileFromNas( CommonFileNodeForBathOperateNode  fileItem)
        {
            Boolean downOK = false;
            CreateDWGModel model = new CreateDWGModel();
            try
            {
                FileUtil.DeleteFile(fileItem.localTempFile);
                string tempPath = FileUtil.GetDirPath(fileItem.localTempFile);
                FileUtil.CreateFolder(tempPath);
                model.DownloadTemplate(fileItem.serverFileUrl, fileItem.localTempFile);
                if (FileUtil.IsFileExist(fileItem.localTempFile))
                {      
                    if (CheckLocalFileEqualMd5(fileItem.md5Code, fileItem.localTempFile))
                    {
                        fileItem.isDownLoadOK = true;
                        fileItem.useFileType = 2;
                    }
                    else
                    {
                        fileItem.isDownLoadExcept = true;
                    }
                }
                else
                {
                    fileItem.isDownLoadExcept = true;
                }
            }
            catch
            {
                downOK = false;
            }
            return downOK;
        }      
        /// <summary>
        /// Returns 0 when rb_ProfessionSubitem is checked (specialty folder above subproject
        /// folder) and 1 otherwise (subproject above specialty).
        /// </summary>
        private int GetTargetPathType()
        {
            int targetPathType = 0;
            if (this.rb_ProfessionSubitem.IsChecked == true)
            {
                targetPathType = 0;
            }
            else
            {
                targetPathType = 1;
            }
            return targetPathType;
        }
        /// <summary>
        /// Builds the output folder, ending with a backslash. With root R, project P, specialty S
        /// and subproject A, type 0 gives R\P\S\A\ and type 1 gives R\P\A\S\. Any other type falls
        /// back to the type 0 layout. The names are inserted as they are stored on the node.
        /// </summary>
        private string CreateTargetFielPath(CommonFileNodeForBathOperateNode item,string projectName,string selectPath,int targetPathType)
        {
            selectPath = FileUtil.ToRealDirectory(selectPath);
            if (targetPathType == 0)
            {
                return FileUtil.ToRealDirectory(selectPath + projectName) + item.specialtyName + "\\" + item.subitemName + "\\";               
            }
            else if(targetPathType == 1)
            {
                return FileUtil.ToRealDirectory(selectPath + projectName) + item.subitemName + "\\" + item.specialtyName +  "\\";               
            }
            return FileUtil.ToRealDirectory(selectPath + projectName) + item.specialtyName + "\\" + item.subitemName + "\\"; 
        }
        /// <summary>
        /// The MD5 strings are compared with an ordinal, case-sensitive Equals, so they must match
        /// the server's format exactly. A missing file gives false.
        /// </summary>
        private Boolean CheckLocalFileEqualMd5(string md5Code, string localDwgFile)
        {
            if (FileUtil.IsFileExist(localDwgFile))
            {
                string dwgFileMd5 = FileUtil.GetFileMD5(localDwgFile);
                return dwgFileMd5.Equals(md5Code);  
            }
            return false;
        }
        /// <summary>
        /// Finds the file node for an external reference by comparing xrefName plus ".dwg" with
        /// dwgFileName, ignoring case through ToUpper. The first match in allFileList wins, so two
        /// files with the same name in different subprojects resolve to whichever comes first.
        /// </summary>
        private CommonFileNodeForBathOperateNode GetFileNodeByFileName(XrefData xrefItem, List<CommonFileNodeForBathOperateNode> allFileLis)
        {
            CommonFileNodeForBathOperateNode bindFile = null;
            string tempFullName = (xrefItem.xrefName + ".dwg").ToUpper();
            string subitem = "";
            string spCode = "";
            SplitPath(xrefItem.xrefPathName, ref  spCode, ref subitem);
            foreach (CommonFileNodeForBathOperateNode item in allFileLis)
            {
                if (item.dwgFileName.ToUpper().Equals(tempFullName))
                {   
                    bindFile = item;
                    break;
                }
            }
            return bindFile;
        }
        /// <summary>
        /// Takes the directory part of the path and splits it on backslashes. It needs more than
        /// three segments, and otherwise both outputs stay empty. For the directory "C:\a\b\S\A"
        /// the five segments give spCode "A" (the last segment) and subitem "S" (the one before
        /// it).
        /// </summary>
        private void SplitPath(string path, ref string spCode, ref string subitem)
        {
            spCode = "";
            subitem = "";
            if (path == null || path.Length == 0) return;
            path = FileUtil.GetDirPath(path);
            if (path == null || path.Length == 0) return;
            string[] strPath = path.Split('\\');
            if (strPath.Length <= 3) return;
            spCode = strPath[strPath.Length - 1];
            subitem = strPath[strPath.Length - 2];
        }        
        /// <summary>
        /// Produces one result row per input drawing, in input order. Each drawing first gets a
        /// current temp copy, either by download or by copying localFile. Then every external
        /// reference it names must be resolved and made current the same way before
        /// CADUtil.BindXrefFiles writes the bound drawing into the output folder. A drawing without
        /// references is copied to the output unchanged. Download flags are stored on the shared
        /// nodes, so a file fetched as a reference of one drawing is not fetched again for a later
        /// one.
        /// </summary>
        private void BindDWGXrefFiles(List<CommonFileNodeForBathOperateNode> bindXrefFileList, List<CommonFileNodeForBathOperateNode> allFileList, string projectName, List<BindDWGResultInfo> resultList)
        {
            // The caller's list is cleared and refilled. Each result row is added before any
            // check, so failed drawings are listed too.
            resultList.Clear();
            if (bindXrefFileList == null || bindXrefFileList.Count == 0) return;
            int targetPathType = GetTargetPathType();
            string selectPath = pathText.Text.Trim();
            // The progress maximum is count + 1 and the position advances before each drawing, so
            // the bar stops at count.
            CADUtil.StartBarProgress("绑定下载", bindXrefFileList.Count + 1, 0);
            Boolean bSucess = false;
            int iPos = 0;
            foreach (CommonFileNodeForBathOperateNode dwgNode in bindXrefFileList)
            {
                CADUtil.SetBarProgressCurPos(++iPos);
                BindDWGResultInfo resultObj = new BindDWGResultInfo();
                resultList.Add(resultObj);
                resultObj.dwgFileName = dwgNode.dwgFileName;
                resultObj.subitemName = dwgNode.subitemName;
                bSucess = false;
                // A node already marked as failed, possibly while it was downloaded as another
                // drawing's reference, is not retried.
                if (dwgNode.isDownLoadExcept)
                {
                    resultObj.errorInfo = "下载异常";
                    continue;
                }
                if (!dwgNode.isDownLoadOK)
                {
                    DownloadFileFromNas(dwgNode);
                    if (dwgNode.isDownLoadOK)
                    {
                        bSucess = true;
                    }
                    else
                    {
                        dwgNode.errorInfo = "获取最新版异常";
                        resultObj.errorInfo = "获取最新版异常";
                        continue;
                    }
                }
                else
                {
                    // useFileType 1 means the temp copy is refreshed from localFile. The delete
                    // must succeed first, otherwise the drawing is skipped instead of binding an
                    // old temp file.
                    if (dwgNode.useFileType == 1)
                    {
                        if (!FileUtil.DeleteFile(dwgNode.localTempFile))
                        {
                            dwgNode.errorInfo = "删除临时文件异常";
                            resultObj.errorInfo = "删除临时文件异常";
                            continue;
                        }
                        string tempPath = FileUtil.GetDirPath(dwgNode.localTempFile);
                        FileUtil.CreateFolder(tempPath);
                        FileUtil.CopyFile(dwgNode.localFile, dwgNode.localTempFile);
                        bSucess = true;
                    }
                    else if(dwgNode.useFileType == 2)
                    {
                        bSucess = true;
                    }
                }
                if (bSucess)
                {
                    string bindPath = CreateTargetFielPath(dwgNode, projectName, selectPath, targetPathType);
                    // Set before the reference checks, so ExportJS goes ahead once any drawing
                    // gets this far, whether or not its binding succeeds.
                    JsDestinationPath = bindPath;
                    FileUtil.CreateFolder(bindPath);
                    // References are read from the temp copy, not from the output folder.
                    List<XrefData> XrefList = CADUtil.GetDwgXrefFielList(dwgNode.localTempFile);
                    if(XrefList.Count > 0)
                    {
                        bSucess = true;
                        foreach (XrefData xref in XrefList)
                        {
                            // A reference entry with the drawing's own file name is skipped, so a
                            // drawing never has to resolve itself.
                            if (FileUtil.GetFileNameWithoutExtension(dwgNode.localTempFile).Equals(xref.xrefName)) continue;
                            // Every remaining reference must resolve and have a usable temp file.
                            // The first failure records a message naming that reference and stops
                            // the loop, and binding is skipped for the drawing.
                            CommonFileNodeForBathOperateNode bindFile = GetFileNodeByFileName(xref, allFileList);
                            if (bindFile == null)
                            {
                                bSucess = false;
                                dwgNode.errorInfo = "找不到参照文件：" + xref.xrefName;
                                resultObj.errorInfo = "找不到参照文件：" + xref.xrefName;
                                break;
                            }
                            if (bindFile.isDownLoadExcept)
                            {
                                bSucess = false;
                                dwgNode.errorInfo = "下载参照文件：" + xref.xrefName + " 异常";
                                resultObj.errorInfo = "下载参照文件：" + xref.xrefName + " 异常";
                                break;
                            }
                            if (!bindFile.isDownLoadOK)
                            {
                                DownloadFileFromNas(bindFile);
                                if (!bindFile.isDownLoadOK)
                                {
                                    bindFile.errorInfo = "获取最新版异常";
                                    bSucess = false;
                                    dwgNode.errorInfo = "下载参照文件：" + xref.xrefName + " 异常";
                                    resultObj.errorInfo = "下载参照文件：" + xref.xrefName + " 异常";
                                    break;                                            
                                }
                            }
                            else
                            {
                                // A referenced file marked useFileType 1 gets the same
                                // delete-then-copy refresh as the main drawing. useFileType 2
                                // needs nothing more.
                                if (bindFile.useFileType == 1)
                                {
                                    if (!FileUtil.DeleteFile(bindFile.localTempFile))
                                    {
                                        bSucess = false;
                                        dwgNode.errorInfo = "删除临时文件异常";
                                        resultObj.errorInfo = "删除临时文件异常";
                                        break;
                                    }
                                    string tempPath = FileUtil.GetDirPath(bindFile.localTempFile);
                                    FileUtil.CreateFolder(tempPath);
                                    FileUtil.CopyFile(bindFile.localFile, bindFile.localTempFile);
                                }
                            }
                        }
                        if (bSucess)
                        {
                            // The combo text is turned back into a DwgVersion through the
                            // dictionary that filled the combo.
                            string dwgVersionName = cobDwgVersion.SelectedItem.ToString();
                            DwgVersion dwgVersion = CommonConstant.DwgVersionDict[dwgVersionName];
                            // The bound drawing is written under its own file name in the output
                            // folder. A non-empty return string is treated as the error message.
                            string bindError = CADUtil.BindXrefFiles(dwgNode.localTempFile, bindPath + dwgNode.dwgFileName, dwgVersion);
                            if (bindError != null && bindError.Length > 0)
                            {
                                dwgNode.errorInfo = bindError;
                                resultObj.errorInfo = bindError;
                            }
                        }
                    }
                    else
                    {
                        // Without references, the output file is deleted first and the temp copy
                        // is copied in. A failed delete skips the copy and records the path in the
                        // message.
                        if (!FileUtil.DeleteFile(bindPath + dwgNode.dwgFileName))
                        {
                            dwgNode.errorInfo = "删除" + bindPath + dwgNode.dwgFileName + "异常";
                            resultObj.errorInfo = "删除" + bindPath + dwgNode.dwgFileName + "异常";
                            continue;
                        }
                        FileUtil.CreateFolder(bindPath);
                        FileUtil.CopyFile(dwgNode.localTempFile, bindPath + dwgNode.dwgFileName);
                    }                
                }
            }
            // Closes the progress bar once every drawing has been handled.
            CADUtil.StopShowBarProgress();
        }
        /// <summary>
        /// For each file, errorInfo is reset and then filled as PDFs are fetched. Only files with
        /// pdfExist query the server. One failed PDF marks the file but does not stop its other
        /// PDFs. pdfList is reused, and GetDwgPDFList clears it for each file. The caller turns
        /// errorInfo into result rows, where an empty value means success.
        /// </summary>
        private void BatchDowdPDF(List<CommonFileNodeForBathOperateNode> fileList, string projectName, int type)
        {
            List<DownPDFData> pdfList = new List<DownPDFData>();
            Boolean bExcept = false;
            CADUtil.StartBarProgress("下载PDF", fileList.Count + 1, 0);
            int iPos = 0;
            foreach (CommonFileNodeForBathOperateNode item in fileList)
            {
                CADUtil.SetBarProgressCurPos(++iPos);
                item.errorInfo = "";
                if (item.pdfExist)
                {
                    GetDwgPDFList(item.projectId, item.dwgFileId, item.dwgFileDetailId, pdfList, type, ref bExcept);
                    if (bExcept)
                    {
                        item.errorInfo = "获取Pdf信息异常";
                    }
                    else if (pdfList.Count == 0)
                    {
                        item.errorInfo = "未找到PDF文件";
                    }
                    else
                    {
                        foreach (DownPDFData pdfNode in pdfList)
                        {
                            Boolean result = DownloadPDFFromNas(projectName, item, pdfNode);
                            if (!result)
                            {
                                item.errorInfo = "下载pdf文件异常";
                            }
                        }
                    }
                }
                else
                {
                    item.errorInfo = "未找到PDF文件";
                }
            }
            CADUtil.StopShowBarProgress();
        }        
        /// <summary>
        /// Returns the Name of the selected TabItem, or an empty string when none is selected;
        /// callers compare it with "subitemTab" and "bathOperateTab".
        /// </summary>
        private string GetActivePage()
        {
            TabItem selTabitem = (TabItem)tabControl.SelectedItem;
            if (selTabitem == null)
            {
                return "";
            }
            return selTabitem.Name;
        }        
        /// <summary>
        /// Rebuilds the current-subproject list. The grid is detached before the list is cleared
        /// and reattached at the end. A leader who manages the current subproject sees every
        /// partsFlag 2 file there with their own specialty. Anyone else, including a leader who
        /// does not manage it, sees only partsFlag 2 files they designed. Preselected ids from
        /// batchOperate set each listed file's flag.
        /// </summary>
        private void ShowCurSubitemFileList()
        {
            this.curSubitemDataGrid.ItemsSource = null;
            curSubitemFileDataList.Clear();
            if (allFileList == null) return;
            List<string> selectFileList = batchOperate.selectFileIds;
            Boolean bManage = false;
            if (CommonConstant.ATTR_PROFESSIONAL_MAIN_LEADER_CODE.Equals(relateSubitemInfo.data.OBJ) || CommonConstant.ATTR_PROFESSIONAL_MINOR_LEADER_CODE.Equals(relateSubitemInfo.data.OBJ))
            {
                bManage = SubitemIdIsManagered(relateSubitemInfo.data.LIST,batchOperate.curSubitemId);
                if (bManage)
                {
                    foreach (CommonFileNodeForBathOperateNode fileItem in allFileList)
                    {
                        if (fileItem.partsFlag != 2) continue;
                        if (fileItem.subitemId.Equals(batchOperate.curSubitemId) && fileItem.specialtyCode.Equals(relateSubitemInfo.data.OBJ2))
                        {
                            SetFileIsSelected(selectFileList, fileItem);
                            curSubitemFileDataList.Add(fileItem);
                        }
                    }
                }
            }
            // bManage stays false for non-leaders and for leaders outside their managed
            // subprojects, so both fall through to the designer filter.
            if (!bManage)
            {
                foreach (CommonFileNodeForBathOperateNode fileItem in allFileList)
                {
                    if (fileItem.subitemId.Equals(batchOperate.curSubitemId))
                    {
                        if (fileItem.partsFlag != 2) continue;
                        if (fileItem.designerUserId.Equals(batchOperate.userId))
                        {
                            SetFileIsSelected(selectFileList, fileItem);
                            curSubitemFileDataList.Add(fileItem);
                        }
                    }
                }
            }
            this.curSubitemDataGrid.ItemsSource = curSubitemFileDataList;
        }
        /// <summary>
        /// A linear id comparison on curSubitemId; an empty list gives false.
        /// </summary>
        private Boolean SubitemIdIsManagered(List<BriefProjectSubitem> subItemList, String curSubitemId)
        {
            Boolean bRet = false;
            foreach (BriefProjectSubitem item in subItemList)
            {
                if (curSubitemId.Equals(item.projectSubitemId))
                {
                    bRet = true;
                    break;
                }
            }
            return bRet;
        }
        /// <summary>
        /// A null or empty id list leaves the flag as it is, so an earlier selection survives a
        /// rebuild. Otherwise the flag becomes true or false by membership, which also clears
        /// manual ticks.
        /// </summary>
        private void SetFileIsSelected(List<string> selectFileIds, CommonFileNodeForBathOperateNode fileItem)
        {
            if (selectFileIds == null || selectFileIds.Count == 0)
            {
                return;
            }
            fileItem.isSelected = selectFileIds.IndexOf(fileItem.dwgFileId) >= 0;
        }
        /// <summary>
        /// Shows every subproject without role filtering. The grid gets its own list holding the
        /// same objects as batchSubitemDataList, so flag changes through either are shared. The
        /// buttons later rebind the grid to batchSubitemDataList itself.
        /// </summary>
        private void ShowBathSubitemList()
        {
            batchSubitemDataList.Clear();
            this.batchSubItemGrid.ItemsSource = null;
            if (subItemList == null || subItemList.Count == 0)
            {
                return;
            }
            List<ProjectSubitem> showSubitems = new List<ProjectSubitem>();
            showSubitems.AddRange(subItemList);
            batchSubitemDataList.AddRange(showSubitems);
            this.batchSubItemGrid.ItemsSource = showSubitems;
        }
        /// <summary>
        /// True when the subproject id appears among the role entries; a null or empty list gives
        /// false.
        /// </summary>
        private Boolean CurSubItemNeedShow(List<UserProjectRoleData> leaderSubitems, ProjectSubitem subItem)
        {
            Boolean bShow = false;
            if (leaderSubitems == null || leaderSubitems.Count == 0)
            {
                bShow = false;
            }
            else
            {
                foreach (UserProjectRoleData item in leaderSubitems)
                {
                    if (item.projectSubitemId.Equals(subItem.projectSubitemId))
                    {
                        bShow = true;
                        break;
                    }
                }
            }
            return bShow;
        }
        /// <summary>
        /// Same id check as CurSubItemNeedShow: true only when the subproject appears among the
        /// role entries.
        /// </summary>
        private Boolean CurSubItemNeedShowForDesign(List<UserProjectRoleData> leaderSubitems, ProjectSubitem subItem)
        {
            Boolean bShow = false;
            if (leaderSubitems == null || leaderSubitems.Count == 0)
            {
                bShow = false;
            }
            else
            {
                foreach (UserProjectRoleData item in leaderSubitems)
                {
                    if (item.projectSubitemId.Equals(subItem.projectSubitemId))
                    {
                        bShow = true;
                        break;
                    }
                }
            }
            return bShow;
        }        
        /// <summary>
        /// Pads the subproject name to width 12 for the tab header, makes the batch tab visible,
        /// then fills the file grid before the subproject grid.
        /// </summary>
        private void Init()
        {
            subitemTab.Header = CommonUtil.FillBlankBothEnds(batchOperate.subitemName, 12);
            SetBathOperateTabVisible();
            ShowCurSubitemFileList();
            ShowBathSubitemList();
        }        
        private void SetBathOperateTabVisible()
        {
            bathOperateTab.Visibility = Visibility.Visible;
        }       
        /// <summary>
        /// Visual-tree version of select-all, limited to rows that have a generated container.
        /// </summary>
        private void SetFileListSelected(Boolean value)
        {
            for (int i = 0; i < this.curSubitemDataGrid.Items.Count; i++)
            {
                DataGridRow dr = (DataGridRow)this.curSubitemDataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (dr == null)
                    continue;      
                FrameworkElement ele = this.curSubitemDataGrid.Columns[0].GetCellContent(dr);
                setCheckValue(ele,value);
            }
        }
        /// <summary>
        /// Flips every file flag in the current-subproject list.
        /// </summary>
        private void SetFileListReverseSelected_List()
        {
            foreach (CommonFileNodeForBathOperateNode item in curSubitemFileDataList)
            {
                item.isSelected = !item.isSelected;
            }
        }
        /// <summary>
        /// Sets every file flag in the current-subproject list to the same value.
        /// </summary>
        private void SetFileListSelected_List(Boolean value)
        {
            foreach (CommonFileNodeForBathOperateNode item in curSubitemFileDataList)
            {
                item.isSelected = value;
            }
        }        
        /// <summary>
        /// The grid is detached, the flags are changed and the grid is reattached. Reassigning
        /// ItemsSource makes the grid regenerate its rows from the updated flags.
        /// </summary>
        private void bt_CanclAllFile_CurSubitem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                curSubitemDataGrid.ItemsSource = null;
                SetFileListSelected_List(false);
                curSubitemDataGrid.ItemsSource = curSubitemFileDataList;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// Activated fires every time the window gains focus. This flag limits the path restore and
        /// the permission check to the first activation.
        /// </summary>
        private Boolean bFistActive = true;
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                if (bFistActive == true)
                {
                    bFistActive = false;
                    // Replaces any text in the path box with the saved export path.
                    this.pathText.Text = ReadExportPath();
                    // Without role data the window closes right after its first activation.
                    if (relateSubitemInfo == null)
                    {
                        MessageBox.Show("获取权限异常");
                        Close();
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        private void bt_InvertSelectionFile_CurSubitem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                curSubitemDataGrid.ItemsSource = null;
                SetFileListReverseSelected_List();             
                curSubitemDataGrid.ItemsSource = curSubitemFileDataList;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// Rebuilds the file list. This applies the preselected ids again, which resets flags
        /// whenever that id list is not empty.
        /// </summary>
        private void cb_DesignFile_CurSutitem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowCurSubitemFileList();              
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// Inverts the column-0 checkboxes of generated rows through the visual tree. It reads each
        /// state with getCheckValue and writes the opposite with setCheckValue.
        /// </summary>
        private void InvertSelectionFile()
        {
            for (int i = 0; i < this.curSubitemDataGrid.Items.Count; i++)
            {
                DataGridRow dr = (DataGridRow)this.curSubitemDataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (dr == null)
                    continue;
                FrameworkElement ele = this.curSubitemDataGrid.Columns[0].GetCellContent(dr);
                Boolean isSelect = getCheckValue(ele);
                setCheckValue(ele, !isSelect);
            }           
            return;              
        }
        /// <summary>
        /// Opens a WinForms folder dialog. The outputs stay as an empty path and false unless the
        /// user confirms with OK; on OK the path is normalized by ToRealDirectory.
        /// </summary>
        private void GetPath( ref string path, ref Boolean bOK)
        {
            path = "";
            bOK = false;
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.Description = "选择绑定文件存储路径";
            System.Windows.Forms.DialogResult res = fbd.ShowDialog();

            if (res == System.Windows.Forms.DialogResult.OK)
            {
                path = FileUtil.ToRealDirectory(fbd.SelectedPath);
                bOK = true;
            }
        }
        /// <summary>
        /// Shows only the exception message; the handlers in this window call
        /// ExceptionUtil.ExceptionExport instead.
        /// </summary>
        private void ExceptionExport(Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
        /// <summary>
        /// Tests the raw text without trimming; only null or zero length counts as empty.
        /// </summary>
        private Boolean TestPathIsEmpty()
        {
            Boolean result = false;
            string path = this.pathText.Text;
            if (path == null || path.Length == 0)
            { 
                result = true;
            }
            return result;
        }
        /// <summary>
        /// 政保导出
        /// </summary>
        private void ExportJS()
        {
            // The selection is gathered once and used both for binding and for signing.
            List<CommonFileNodeForBathOperateNode> selectFile = GetSelectFiles();  
            List<BindDWGResultInfo> resultInfos = new List<BindDWGResultInfo>();
            BindDWGXrefFiles(selectFile, allFileList, batchOperate.projectName, resultInfos);
            // When no drawing reached the bind step, the method returns and the window stays open
            // without any message.
            if (JsDestinationPath == null) return;  
            FrmProcess frmProcess = new FrmProcess();
            frmProcess.caption = "审图办图纸导出中，请稍后...";
            // The progress dialog reads the shared CommonConstant counters, which are reset here
            // with the maximum set to the number of selected files.
            CommonConstant.PROCESS_BAR_MAX_VALUE = selectFile.Count;
            CommonConstant.processBarCurrentValue = 0;
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(frmProcess);
            // Signing covers all selected files, including any whose bind step failed, each in its own folder.
            List<SignatureFactory> signatureFactories = selectFile.GroupBy(f => CreateTargetFielPath(f, batchOperate.projectName, pathText.Text.Trim(), GetTargetPathType()))
                .Select(g => new SignatureFactory(g.Key, g.ToList())).ToList();
            this.Close();            
            // ToList runs every factory's DoSign here, one after another, and joins their results
            // into a single list for the result window.
            BatchPlotPdfResultWnd resultPlotPdfWnd = new BatchPlotPdfResultWnd(signatureFactories.SelectMany(s => s.DoSign()).ToList());
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessWindow(resultPlotPdfWnd);            
        }

        /// <summary>
        /// Copies the checkbox state into the matching node's flag by dwgFileId, so the flag-based
        /// selection follows the tick.
        /// </summary>
        private void fileSelected_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cb = sender as CheckBox;
                Boolean bselect = (Boolean)cb.IsChecked == true ? true : false;
                CommonFileNodeForBathOperateNode curItem = (CommonFileNodeForBathOperateNode)cb.DataContext;
                if (curItem != null)
                {
                    SetCurSubiteDataListSelectByDwgID(curSubitemFileDataList, bselect, curItem.dwgFileId);
                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// Sets all subproject flags to true and rebinds the grid to batchSubitemDataList so it
        /// shows them.
        /// </summary>
        private void bt_SelectAllSubitem_Batch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                batchSubItemGrid.ItemsSource = null;
                SetSubItemListSelected_List(true);
                batchSubItemGrid.ItemsSource = batchSubitemDataList;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// Clears all subproject flags, then rebinds the grid so the checkboxes follow.
        /// </summary>
        private void bt_CanclAllSubitem_Batch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                batchSubItemGrid.ItemsSource = null;
                SetSubItemListSelected_List(false);
                batchSubItemGrid.ItemsSource = batchSubitemDataList;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// Detaching the grid before inverting and reattaching afterwards makes the grid rebuild
        /// its checkboxes from the flipped flags.
        /// </summary>
        private void bt_InvertSelectionSubitem_Batch_Click(object sender, RoutedEventArgs e)
        {
            try
            {               
                batchSubItemGrid.ItemsSource = null;
                InvertSelectionSubitem_Batch();
                batchSubItemGrid.ItemsSource = batchSubitemDataList;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// The path is saved only after validation passes, so a rejected click leaves the stored
        /// path unchanged.
        /// </summary>
        private void bt_BindDownDWG_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!TestAllowConfirm()) return;
                SavePathToIni();
                // Operate type 3 is the review-office export, which returns its own result window.
                // Type 2 downloads the PDFs and every other type binds; both produce a result list.
                if (batchOperate.operateType == 3)
                {
                    ExportJS();
                    return;
                }
                // The wait cursor is restored in finally, whatever happens below.
                this.Cursor = System.Windows.Input.Cursors.Wait; 
                List<BindDWGResultInfo> resultInfos = new List<BindDWGResultInfo>();
                List<CommonFileNodeForBathOperateNode> selectFile = GetSelectFiles();           
                if (batchOperate.operateType == 2)
                {
                    // fileType picks the PDF kind: 0 for base PDFs, any other value for the other
                    // query.
                    BatchDowdPDF(selectFile, batchOperate.projectName, batchOperate.fileType);
                    foreach (CommonFileNodeForBathOperateNode item in selectFile)
                    {
                        // After the PDF branch, a file's errorInfo becomes its result row; an
                        // empty value means success.
                        resultInfos.Add(new BindDWGResultInfo { dwgFileName = item.dwgFileName, subitemName = item.subitemName, errorInfo = item.errorInfo });
                    }
                }
                else
                {
                    BindDWGXrefFiles(selectFile, allFileList, batchOperate.projectName, resultInfos);
                }
                // The window closes before the results are written to a file and shown in a modal
                // dialog that also gets the file's name.
                this.Close();
                BindResultInfoFile fileHandle = new BindResultInfoFile();
                fileHandle.SaveResultToFile(resultInfos);
                fileHandle.ReadDataToList(resultInfos);
                BatchOperateResultWnd operateFileNodeRes = new BatchOperateResultWnd();
                operateFileNodeRes.SetTitile("绑定下载结果信息");
                operateFileNodeRes.SetFileName(fileHandle.FileName);
                operateFileNodeRes.SetDataGridDataSource(resultInfos);
                operateFileNodeRes.ShowDialog();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }
        /// <summary>
        /// Colours partsFlag 1 rows light grey and all others white. Both branches assign a brush,
        /// so a row container that is loaded with a different item takes that item's colour.
        /// </summary>
        private void CurSubitemDataGrid_LoadRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                DataGridRow Rows = e.Row;
                if (Rows == null) return;
                CommonFileNodeForBathOperateNode file = e.Row.Item as CommonFileNodeForBathOperateNode;
                if (file == null) return;
                if (file.partsFlag == 1)
                {
                    Rows.Background = new SolidColorBrush(Colors.LightGray);
                }
                else
                {
                    Rows.Background = new SolidColorBrush(Colors.White);
                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// The path box changes only when the dialog is confirmed.
        /// </summary>
        private void btPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string selectPath = "";
                Boolean bRes = false;
                GetPath(ref selectPath, ref bRes);
                if (bRes)
                {
                    this.pathText.Text = selectPath;
                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// Unlike getCheckValue, this visits every child: it sets each CheckBox it finds and
        /// recurses into every other element, but does not look inside a CheckBox.
        /// </summary>
        private void setCheckValue(DependencyObject parent,Boolean value)
        {
            try
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject checkboxs = VisualTreeHelper.GetChild(parent, i);
                    CheckBox ck = checkboxs as CheckBox;
                    if (ck == null) setCheckValue(checkboxs, value); else ck.IsChecked = value;
                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }        
        /// <summary>
        /// Closes the window; nothing is saved or processed.
        /// </summary>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void InitializeComponent(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sets every file flag to true and rebinds the grid so the ticks appear.
        /// </summary>
        private void bt_SelectAllFile_CurSubitem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                curSubitemDataGrid.ItemsSource = null;
                SetFileListSelected_List(true);
                curSubitemDataGrid.ItemsSource = curSubitemFileDataList;
            }
            catch (System.Net.WebException ex)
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
