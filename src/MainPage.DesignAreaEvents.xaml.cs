/*
 * Event handlers for the design-area tab and its neighbouring controls. They cover renaming a
 * design drawing, creating a catalog frame, collapsing and expanding specialty folders in the file
 * grid, cascading the packet, batch, subitem-type and subitem combo boxes, choosing a project,
 * syncing files, PDF and batch export, and network-status messages. Most handlers read shared page
 * state such as ProjectId, the combo box selections, CurrentDesignAreaFileList and the global
 * ApplicationVariable.userInfo. They then hand the real work to helper methods and usually finish
 * by rebuilding the design grid through refreshDesignFileList or SetDesignFileGrid. Nearly every
 * handler wraps its body the same way: a WebException is wrapped in BaseException and any other
 * exception goes straight to ExceptionUtil.ExceptionExport, so a failure is reported instead of
 * escaping into the host application.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CDCS_Util;
using CDCS_Variable;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using CDCS_Static;
using CDCS_Model;
using CDCD_JasonSerielData;
using Autodesk.AutoCAD.Windows;
using System.Collections;
using System.Data;
using System.Windows.Interop;
using System.Linq;
using Autodesk.AutoCAD.LayerManager;
using System.Net;
using System.Net.NetworkInformation;
using System.Drawing.Printing;

namespace TorraLix
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : UserControl
    {

        /// <summary>
        /// 设计区-文件名-重命名fileName
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void renameFile_Click(object sender, RoutedEventArgs e) {
            // The rename runs as a chain of guards and steps: selection, permission, new name, an
            // optional download of the server copy, server approval, an MD5 check, the local
            // rename, upload and refresh. Each guard shows its message and returns, so nothing
            // after a failed step runs.
            try {
                // SelectedItem is null when no row is selected. If the item is not a
                // DesignAreaFile, the cast throws and the generic catch reports it.
                DesignAreaFile daf = (DesignAreaFile) designDataGrid.SelectedItem;
                if (daf == null) {
                    MessageBox.Show(MessageConstant.MESSAGE_I_216);
                    return;
                }
                // Folder rows are grouping nodes for a specialty rather than drawings, so they are
                // refused with the same message as an empty selection.
                if (daf.folderFlag) {
                    MessageBox.Show(MessageConstant.MESSAGE_I_216);
                    return;
                }
                UserInfoData userInfo = ApplicationVariable.userInfo;
                // A drawing that is in the open-file list as a design file is refused up front,
                // because the steps below rename its local file on disk.
                if (isFileIdInOpenList(daf.dwgFileId, (int)DwgFileTypeEnum.DesignFile)) {
                    MessageBox.Show(MessageConstant.MESSAGE_I_228);
                    return;
                }
                string specialtyCode = daf.specialtyCode;
                string projectId = daf.projectId;
                string projectPacketId = daf.projectPacketId;
                // The subitem comes from the combo box, not from the selected row. objToStr gives
                // an empty string when nothing is selected, which the check below treats as
                // missing.
                string projectSubitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                string dwgFileName = daf.dwgFileName;
                string fileName = FileUtil.GetFileNameWithoutExtension(dwgFileName);
                if (projectSubitemId.Equals("")) {
                    MessageBox.Show(MessageConstant.MESSAGE_I_010);
                    return;
                }
                
                // Permission depends on referenceFlag. When it is 0, only the file's own designer
                // may rename. For any other value, the current user must be a professional leader,
                // which GetCurUserIdIsProfessionalLeader reports through two ref flags.
                bool isTzProfessionalLeader = false;
                bool bError = false;
                if(daf.referenceFlag == 0) {
                    if(!userInfo.OBJ.userId.Equals(daf.designerUserId)) {
                        MessageBox.Show(MessageConstant.MESSAGE_I_217);
                        return;
                    }
                } else {
                    GetCurUserIdIsProfessionalLeader(projectPacketId, projectId, userInfo.OBJ.userId, projectSubitemId, ref bError,ref isTzProfessionalLeader);
                    // bError is checked before the leader flag, so a failed lookup is reported as
                    // an error and not as a refusal.
                    if(bError) {
                        MessageBox.Show(MessageConstant.MESSAGE_E_281);
                        return;
                    }
                    if(!isTzProfessionalLeader) {
                        MessageBox.Show(MessageConstant.MESSAGE_E_284);
                        return;
                    }
                }
                // The old name is passed without its extension, so the user edits only the base
                // name.
                RenameDwgFileNameWnd wnd = new RenameDwgFileNameWnd();
                wnd.setOldFileName(fileName);
                // The dialog is owned by the host window's handle so that it stays in front of it.
                // If this control has no HwndSource, the dialog opens without an owner.
                HwndSource source = PresentationSource.FromDependencyObject(this) as HwndSource;
                if(source != null) {
                    WindowInteropHelper helper = new WindowInteropHelper(wnd);
                    helper.Owner = source.Handle;
                }
                // ShowDialog returns a nullable bool, and only an explicit true continues. Cancel
                // and close do nothing.
                if (wnd.ShowDialog() == true) {
                    string newFileName = wnd.getNewFileName();
                    string localDir = CommonUtil.GetLocalDwgFilePath(projectId,projectPacketId,projectSubitemId,specialtyCode);
                    // The local path is formed by appending the file name directly to the
                    // directory string returned for this project, packet, subitem and specialty.
                    string localDwgFilePath = localDir + dwgFileName;
                    // Both names are compared without extension, so entering the same name ends
                    // the flow without contacting the server.
                    if (!newFileName.Equals(fileName)) {
                        // A download is needed when there is no local copy, or when
                        // CheckLocalFileIsLatestByMd5 returns a negative result against the MD5
                        // history. A zero or positive result keeps the local file.
                        bool needDownload = false;
                        if (FileUtil.IsFileExist(localDwgFilePath)) {
                            int compareResult = CheckLocalFileIsLatestByMd5(daf.md5History, localDwgFilePath);
                            if (compareResult < 0) {
                                needDownload = true;
                            }
                        }else{
                            needDownload = true;
                        }
                        if(needDownload) {
                            // The download is tried only if the local folder can be created. If
                            // creation fails, the flow still goes on to the server approval step.
                            if (FileUtil.CreateFolder(localDir)) {
                                DesignAreaModel designAreaModle = new DesignAreaModel();
                                List<NewestDwgFile> newestFileList1 = designAreaModle.getNewestDWGFile(ProjectId,new string[] { daf.dwgFileId },
                                    ApplicationVariable.tokenInfo.access_token);
                                // The download helper takes parallel arrays, so one-element arrays
                                // are used. If no server entry matches the id, the URL stays an
                                // empty string and the update time stays null.
                                string[] serverDwgUrl = new string[] { "" };
                                string[] localDwgPath = new string[] { localDwgFilePath };
                                string[] updateTime = new string[1];
                                foreach (NewestDwgFile file in newestFileList1) {
                                    if (file.dwgFileId.Equals(daf.dwgFileId)) {
                                        // The server URL is the subitem's server directory plus a
                                        // file name built from the file id, its version and its
                                        // temporary version. If several entries match, the last
                                        // one wins.
                                        serverDwgUrl[0] = CommonUtil.GetServerDwgFileUrl(ProjectId,projectPacketId,projectSubitemId,specialtyCode) +
                                            CommonUtil.GetServerDwgFileName(daf.dwgFileId,file.dwgFileVer,file.dwgFileTmpVer);
                                        // The update time is passed as text in 24-hour
                                        // year-month-day hour:minute:second form.
                                        updateTime[0] = file.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
                                    }
                                }
                                DownloadDwgFileAndRefRelation(serverDwgUrl, localDwgPath, updateTime, ProjectId,projectPacketId, daf.dwgFileDetailId, daf.designerUserId, daf.md5);
                            }
                        }
                        // The extension is added only after the comparison above. For example, an
                        // entered name "A1" becomes "A1" followed by the DWG extension constant
                        // before it goes to the server.
                        newFileName += CommonConstant.DWG_FILE_EXTENSION;
                        ProjectModel model = new ProjectModel();
                        // The server is asked whether the new name is allowed. A null result shows
                        // MESSAGE_I_213. A code other than the OK constant shows the server's own
                        // message from result.data.MSG.
                        AllowRenameDWGFileNameRequestData result = model.getAllowRenameDWGFile(daf.projectId, daf.dwgFileDetailId, newFileName);
                        if (result == null) {
                            MessageBox.Show(MessageConstant.MESSAGE_I_213);
                            return;
                        }
                        // This starts as true, so a missing local file counts as a successful move
                        // and only the existence check further down decides what happens next.
                        bool isMoveSuccess = true;
                        if(!CommonConstant.REQ_STATUS_CODE_OK.Equals(result.code)) {
                            MessageBox.Show(result.data.MSG);
                            return;
                        }
                        List<DesignAreaFile> afList = new List<DesignAreaFile>();
                        afList.Add(daf);
                        // The single file is wrapped in a list because GetNotLegalMD5FileList
                        // works on lists. Any returned entry aborts the rename before the disk is
                        // touched.
                        List<DesignAreaFile> notLegalFileList = GetNotLegalMD5FileList(afList, daf.projectId, daf.projectPacketId, projectSubitemId);
                        if (notLegalFileList.Count > 0) {
                            MessageBox.Show(MessageConstant.MESSAGE_I_235);
                            return;
                        }
                        // The rename keeps the original directory and changes only the file name.
                        string localDir2 = FileUtil.GetDirPath(localDwgFilePath);
                        if (FileUtil.IsFileExist(localDwgFilePath)) {
                            isMoveSuccess = FileUtil.RenameFileName(localDwgFilePath, FileUtil.ToRealDirectory(localDir2) + newFileName);
                        }
                        if (!isMoveSuccess) {
                            MessageBox.Show(MessageConstant.MESSAGE_E_214);
                            return;
                        }
                        // The record is updated and uploaded only if the file now exists under its
                        // new name. If there was no local copy, the flow ends here without a
                        // message or a refresh.
                        if (FileUtil.IsFileExist(FileUtil.ToRealDirectory(localDir2) + newFileName)) {
                            // The in-memory row gets the new name before it is passed to the
                            // upload helper, which receives this same object.
                            daf.dwgFileName = newFileName;
                            UpLoadDesignDrawFileForRename(daf,daf.projectId,daf.projectPacketId,projectSubitemId);
                            refreshDesignFileList();
                        }
                    }
                }
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 预留，复制条目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void copyFile_Click(object sender, RoutedEventArgs e) {
            
        }

        /// <summary>
        /// 预留，粘贴条目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pasteFile_Click(object sender, RoutedEventArgs e) {
            
        }

        /// <summary>
        /// Creating a catalog takes four steps: check permission and the subitem, collect the
        /// selected drawing ids the user may batch, register the standard-check callbacks globally,
        /// then show CreateCatalogWnd and insert the chosen frame into the current space.
        /// </summary>
        private void createCatalog_Click(object sender, RoutedEventArgs e) {
            try {
                //判断当前用户专业
                if (!AllowCreateCataLog()) {
                    // AllowCreateCataLog decides on its own, and a false result ends the handler
                    // here with no further message.
                    return;
                }
                string projectSubitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                string projectSubitemName = CommonUtil.objToStr(subitemComboBox.Text);
                if (projectSubitemId.Equals("")) {
                    MessageBox.Show(MessageConstant.MESSAGE_I_010);
                    return;
                }
                // The specialty list is read from the logged-in user info and is needed below to
                // filter the selected files.
                List<UserSpecialty> userSpList = ApplicationVariable.userInfo.OBJ.userSpecialtyList;
                if (userSpList == null || userSpList.Count == 0) {
                    MessageBox.Show(MessageConstant.MESSAGE_I_022);//专业断开时取不到userInfo里边的专业，需要重新登录
                    return;
                }
                List<string> selectDwgIds = new List<string>();
                // A null selection list leaves selectDwgIds empty, and the dialog still opens.
                List<DesignAreaFile> selectFileList = getSelectDesignFileItems();
                if (selectFileList != null) {
                    bool allow;
                    foreach (DesignAreaFile file in selectFileList) {
                        // Only files with partsFlag 2 are considered. For example, if the user's
                        // specialties are {A} and the selection holds partsFlag-2 files of
                        // specialties A and B, only the A file's id is passed to the dialog.
                        if (file.partsFlag != 2) {
                            continue;
                        }
                        //用户专业对选中文件添加批图约束
                        allow = false;
                        foreach (UserSpecialty sp in userSpList) {
                            if (file.specialtyCode.Equals(sp.specialtyCode)) {
                                allow = true;
                                break;
                            }
                        }
                        if (allow)
                            selectDwgIds.Add(file.dwgFileId);
                    }
                }
                // The two reference-relation callbacks are stored in an application-wide variable
                // before the dialog opens, replacing whatever an earlier run stored there.
                StandardCheckCommonValue standardCheckValue = new StandardCheckCommonValue();
                standardCheckValue.GetRefRelation = GetRefRelationForStandardCheck;
                standardCheckValue.InsertOrUpdateRefRelation = InsertOrUpdateRefRelation;
                ApplicationVariable.standardCheckCommonValue = standardCheckValue;
                string packetId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                CreateCatalogWnd ccWnd = new CreateCatalogWnd();
                ccWnd.projectId = ProjectId;
                ccWnd.packageId = packetId;
                ccWnd.subitemId = projectSubitemId;
                ccWnd.subitemName = projectSubitemName;
                // The dialog receives the specialties of all files and of the files returned by
                // GetTZFileSpecialty separately.
                ccWnd.allSpcodes = GetAllFileSpecialty();
                ccWnd.tzSpcodes = GetTZFileSpecialty();
                ccWnd.selectFileIds = selectDwgIds;
                // Cast<ProjectSubitem> requires every combo item to be a ProjectSubitem. Any other
                // item type throws, and the generic catch reports it.
                ccWnd.subitemList = subitemComboBox.Items.Cast<ProjectSubitem>().ToList();
                HwndSource source = PresentationSource.FromDependencyObject(this) as HwndSource;
                if(source != null) {
                    WindowInteropHelper helper = new WindowInteropHelper(ccWnd);
                    helper.Owner = source.Handle;
                }
                if (ccWnd.ShowDialog() == true) {
                    AppEvents.DoEvents();
                    // The frame, number, version, scale, draw codes and attribute data are read
                    // from the dialog only after it returns true.
                    DrawFrame selectDF = ccWnd.GetSelectDrawFrame();
                    string xh = ccWnd.GetXH();
                    string version = ccWnd.GetVer();
                    string scale = ccWnd.GetSelectScale();
                    List<DwgFileWithDrawCode> drawCodeList = ccWnd.GetSelectDrawCodeList();
                    List<DrawFrameAttrDataForDwgFile> attrDataList = ccWnd.attrDataList;
                    Document curDoc = CADUtil.GetActiveDoc();
                    //取得当前布局名
                    string layoutName = LayoutManager.Current.CurrentLayout;
                    //判断当前空间
                    if (layoutName.Contains("Model")) {
                        Hashtable catalogInfo = CreateCatalogInfo(drawCodeList,xh,version,scale,attrDataList);
                        InsertCatalogFrame_Model(selectDF, catalogInfo, scale);
                    }else {//图纸空间
                        Hashtable catalogInfo = CreateCatalogInfo(drawCodeList,xh,version,"1:1",attrDataList);
                        InsertCatalogFrame_Layout(selectDF, catalogInfo, layoutName);
                    }
                }
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }


        /// <summary>
        /// 主面板加载进来的时候调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabControl_Loaded(object sender, RoutedEventArgs e) {
            try {
                // The tabs are reset each time the control is loaded.
                ClearTab();
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }


        #region 显示本专业底图过滤，Checked
        private void showPartDrawsCheckBox_Checked(object sender, RoutedEventArgs e) {
            try {
                // Checking and unchecking both call this refresh, so the grid is rebuilt from the
                // new filter state whichever way the box is toggled.
                refreshDesignFileList();
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        #region 显示本专业底图过滤，Unchecked
        private void showPartDrawsCheckBox_Unchecked(object sender, RoutedEventArgs e) {
            try {
                refreshDesignFileList();
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        #region 设计文件grid中的分类文件夹单击事件
        /// <summary>
        /// floder节点点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void floderBtn_Click(object sender, RoutedEventArgs e) {
            // Toggles one specialty folder open or closed, then rebuilds the visible grid from
            // CurrentDesignAreaFileList. The walk relies on each folder row coming before its
            // files. A file that does not belong to the clicked specialty inherits the open state
            // and the specialty of the last folder seen.
            try {
                DesignAreaFile clickFloder;
                // When called from a row click, the row itself gives the folder. Otherwise the
                // grid's selected item is used, which may be null and then throws in the loop.
                if (sender is DataGridRow) {
                    DataGridRow dgRow = sender as DataGridRow;
                    clickFloder = (DesignAreaFile) dgRow.Item;
                } else {
                    clickFloder = (DesignAreaFile) designDataGrid.SelectedItem;
                }
                List<DesignAreaFile> tempList = new List<DesignAreaFile>();
                bool isOpenFlag = false;
                string spCode = "";

                foreach (DesignAreaFile daf in CurrentDesignAreaFileList) {
                    if (clickFloder.specialtyCode.Equals(daf.specialtyCode) && daf.folderFlag) {
                        // isOpenFlag records the state before the toggle. So false means the
                        // folder was closed and is now opening, and its files are shown.
                        isOpenFlag = daf.isOpened;
                        if (daf.isOpened == false) {
                            daf.isOpened = true;
                            daf.iconPathData = CommonConstant.PATH_NAME_DATA_OPEN;
                            daf.iconPathFill = "Black";
                        } else {
                            daf.isOpened = false;
                            daf.iconPathData = CommonConstant.PATH_NAME_DATA_CLOSE;
                            daf.iconPathFill = "TransParent";
                        }
                    } else {
                        // The same variable is reused for other folders. A non-clicked folder sets
                        // both isOpenFlag and spCode, which its following files then use.
                        if (daf.folderFlag) {
                            isOpenFlag = daf.isOpened;
                            spCode = daf.specialtyCode;
                        }
                    }
                    // Worked trace: for the list [folder A closed, a1, folder B open, b1], a click
                    // on A opens A and shows a1. Folder B sets isOpenFlag to true and spCode to B,
                    // so b1 is shown too. The grid gets all four rows.
                    if (clickFloder.specialtyCode.Equals(daf.specialtyCode) && daf.folderFlag == false) {
                        if (isOpenFlag == false) {
                            daf.showFileFlag = Visibility.Visible;
                            tempList.Add(daf);
                        } else {
                            daf.showFileFlag = Visibility.Hidden;
                        }
                    } else {
                        if (daf.folderFlag) {
                            tempList.Add(daf);
                        } else {
                            // A file whose specialty is neither the clicked one nor spCode is left
                            // out of tempList, and its showFileFlag keeps its old value.
                            if (daf.specialtyCode.Equals(spCode)) {
                                if (isOpenFlag == true) {
                                    daf.showFileFlag = Visibility.Visible;
                                    tempList.Add(daf);
                                } else {
                                    daf.showFileFlag = Visibility.Hidden;
                                }
                            }
                        }
                    }
                }
                // Only the visible subset goes to the grid. The full list keeps every row with its
                // updated open and visibility flags for the next toggle.
                SetDesignFileGrid(tempList);
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        private void specialtyCollaborationCheckBox_Unchecked(object sender, RoutedEventArgs e) {
            try {
                // Both states of the collaboration box trigger the same refresh.
                refreshDesignFileList();
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void specialtyCollaborationCheckBox_Checked(object sender, RoutedEventArgs e) {
            try {
                refreshDesignFileList();
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        #region 子项combobox的selectionchange事件
        private void subitemComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                // Changing the subitem reloads the design file list for the new selection.
                refreshDesignFileList();
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        #region 批次combobox的selectionchange事件
        private void batchComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                // The subitem list depends on the packet, the batch and the subitem type together,
                // so all three are read from the combo boxes each time.
                string projectPacketId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string projectBatchId = CommonUtil.objToStr(batchComboBox.SelectedValue);
                string itemNo = CommonUtil.objToStr(subitemTypeComboBox.SelectedValue);
                List<ProjectSubitem> projectSubitemList = GetProjectSubitemList(projectPacketId, projectBatchId, itemNo);
                SetProjectSubitemComboBox(projectSubitemList);
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        #region 包combobox的selectionchange事件
        private void packetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                // A new packet selection reloads the batch combo box for that packet only. The
                // subitem list is rebuilt by the batch and subitem-type handlers.
                string projectPacketId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                List<ProjectBatch> ProjectBatchList = GetProjectBatchList(projectPacketId);
                SetProjectBatchComboBox(ProjectBatchList);
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        #region 任务列表加载后
        private void missionDataGrid_Loaded(object sender, RoutedEventArgs e) {
            try {
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        #region 点击“选择项目”按钮
        /// <summary>
        /// 点击“选择项目”按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectProjectButton_Click(object sender, RoutedEventArgs e) {
            // The wait cursor is set before the dialog opens and is restored in the finally block
            // on every path.
            try {
                Cursor = Cursors.Wait;
                SelectProjectWnd selectProjectView = new SelectProjectWnd();
                HwndSource source = PresentationSource.FromDependencyObject(this) as HwndSource;
                if (source != null) {
                    WindowInteropHelper helper = new WindowInteropHelper(selectProjectView);
                    helper.Owner = source.Handle;
                }
                // Only a confirmed choice changes state. Cancelling keeps the current project,
                // label and combo boxes.
                if (selectProjectView.ShowDialog() == true) {
                    ProjectId = selectProjectView.ProjectId;
                    projectNameLabel.Content = selectProjectView.ProjectName;
                    mCurProject = selectProjectView.prData;
                    // The phase name is read from the project data returned by the dialog, so
                    // prData is assumed non-null after a confirmed choice.
                    ProjectPhaseName = mCurProject.phaseName;
                    //每次打开项目都更新收藏记录，以防删除操作
                    IniManageModel model = new IniManageModel();
                    // The project id, name and phase are stored per user id, and the name is read
                    // back from the label that was just set.
                    model.SetProjectID(ApplicationVariable.userInfo.OBJ.userId, ProjectId);
                    model.SetProjectName(ApplicationVariable.userInfo.OBJ.userId, CommonUtil.objToStr(projectNameLabel.Content));
                    model.SetProjectPhaseName(ApplicationVariable.userInfo.OBJ.userId, selectProjectView.prData.phaseName);
                    // The packet and subitem-type lists are loaded once, used to fill the combo
                    // boxes, and passed as the same list objects to
                    // FinishedRespondingProjectChanged.
                    List<ProjectPacket> packetList1 = GetProjectPacketList();
                    SetPacketComboBox(packetList1);
                    List<SubitemType> subitemTypeList1 = GetSubitemTypeList();
                    SetSubitemTypeComboBox(subitemTypeList1);
                    FinishedRespondingProjectChanged(ProjectId, packetList1, subitemTypeList1);
                }
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            } finally {
                Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }
        #endregion

        #region 点击“项目类型和子项”combobox的 SelectionChange事件
        /// <summary>
        /// 点击“项目类型和子项”combobox的 SelectionChange事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void subitemType_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                string projectPacketId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string projectBatchId = CommonUtil.objToStr(batchComboBox.SelectedValue);
                string itemNo = CommonUtil.objToStr(subitemTypeComboBox.SelectedValue);
                List<ProjectSubitem> subitemList = GetProjectSubitemList(projectPacketId, projectBatchId, itemNo);
                SetProjectSubitemComboBox(subitemList);
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        #region 设计文件grid，选中某一个文件后，点击事件
        private void designDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }
        #endregion

        #region 点击“更新文件列表”按钮
        /// <summary>
        /// 点击“更新文件列表”按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Click(object sender, RoutedEventArgs e) {
            // Downloads the files for the chosen packet and subitem on a worker thread while a
            // modal progress dialog is shown, then refreshes the grid.
            try {
                //如果是引用任务，同步引用管理
                string projectId = ProjectId;
                string projectPacketId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string ProjectSubitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                // Both the packet and the subitem must be selected. If either one is empty, only
                // MESSAGE_I_019 is shown.
                if (projectPacketId == null || projectPacketId.Equals("") || ProjectSubitemId == null || ProjectSubitemId.Equals("")) {
                    MessageBox.Show(MessageConstant.MESSAGE_I_019);
                } else {
                    // The thread start method takes a single object, so the three ids are packed
                    // in this fixed order: project, packet, subitem.
                    string[] para = new string[3];
                    para[0] = projectId;
                    para[1] = projectPacketId;
                    para[2] = ProjectSubitemId;
                    // The download runs on a worker thread while the modal progress dialog blocks
                    // this handler. The list is refreshed only after the dialog closes. The
                    // force-close flag is reset before the worker starts so that a previous
                    // run's value cannot close the dialog at once, nor the reset wipe the worker's.
                    Thread thd = new Thread(ThreadForYYDownload);
                    CommonConstant.processBarForceCloseFlag = false;
                    thd.Start(para);

                    FrmProcess fp = new FrmProcess();
                    fp.caption = MessageConstant.MESSAGE_I_020;
                    fp.ShowDialog();
                    // Runs only after the progress dialog has closed, so the grid shows the result
                    // of the finished download.
                    refreshDesignFileList();
                }
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        private void FinishedDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                // GetFinishedAreaType is still called on each right click, even though neither
                // branch does anything.
                int areaType = GetFinishedAreaType();
                if (areaType == 2) {
                } else if (areaType == 0) {
                }
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }


        }

        #region 同步成品区文件
        private void btn_cpSynchronizes_Click(object sender, RoutedEventArgs e) {
            try {
                // CommonUtil.objToStr keeps the check below from depending on ProjectId being
                // non-null.
                string projectId = CommonUtil.objToStr(ProjectId);
                string finishedPacketId = GetFinishedProduct_PacketID();
                string finishedSubitemId = GetFinishedProduct_SubitemID();
                // All three ids must be non-empty before any file is fetched.
                if (projectId.Equals("") || finishedPacketId.Equals("") || finishedSubitemId.Equals("")) {
                    MessageBox.Show(MessageConstant.MESSAGE_I_010);
                    return;
                }
                // This inner catch takes every exception from the fetch, the download and the
                // display, and shows MESSAGE_I_257. So only failures in the id lookups above reach
                // the outer handlers.
                try {
                    List<FinishedDwgFileData> finishedFileList = GetFinishedProductFileList(0);
                    DownFinishedLatestFileList(finishedFileList, projectId, finishedPacketId, finishedSubitemId);
                    ShowFinishedFileList();
                } catch {
                    MessageBox.Show(MessageConstant.MESSAGE_I_257);
                }
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        #region 点击批量js
        private void exportJs_Click(object sender, RoutedEventArgs e) {
            try {
                // At least one document must be open in AutoCAD. Otherwise an AutoCAD alert is
                // shown and nothing is created.
                if (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Count < 1) {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(MessageConstant.MESSAGE_W_005);
                    return;
                }
                // The batch-operation object is created here and its operateType is set before
                // SentBatchOperateFileCommon is called, which takes no arguments.
                BatchOperateFileVariable batchOFV = CreateFinishedBathOperateInfo();
                batchOFV.operateType = 3;
                SentBatchOperateFileCommon(); 
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        #region 设计文件列表的行单击
        private void Row_SingleClick(object sender, RoutedEventArgs e) {
            try {
                // If sender is not a DataGridRow, dgRow is null and the next line throws, which
                // the generic catch reports.
                DataGridRow dgRow = sender as DataGridRow;
                DesignAreaFile daf = (DesignAreaFile) dgRow.Item;
                if (daf.folderFlag) {
                    // The row is passed on as sender, so floderBtn_Click toggles the clicked row
                    // and not the grid's selected item. File rows are ignored.
                    floderBtn_Click(sender, e);
                }
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        #region 成品页的行单击
        private void FinishedFileRow_SingleClick(object sender, RoutedEventArgs e) {
            try {
                // Same as the design-grid click, but for finished-product rows and their folder
                // handler.
                DataGridRow dgRow = sender as DataGridRow;
                FinishedDwgFileData daf = (FinishedDwgFileData) dgRow.Item;
                if (daf.folderFlag) {
                    FinishedProductFloderBtn_Click(sender, e);
                }
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        #region 处理双击展开文件夹，文件单击

        private void DataGridRow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            try {
                DataGridRow dgRow = sender as DataGridRow;
                DesignAreaFile daf = (DesignAreaFile) dgRow.Item;
                // floderBtn_Click does not read its event args, so a fresh RoutedEventArgs is
                // enough here.
                if (daf.folderFlag) {
                    floderBtn_Click(sender, new RoutedEventArgs());
                }
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void DataGridRow_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e) {
            try {
                DataGridRow dgRow = sender as DataGridRow;
                FinishedDwgFileData daf = (FinishedDwgFileData) dgRow.Item;
                // The mouse args are passed straight on, since MouseButtonEventArgs is a
                // RoutedEventArgs.
                if (daf.folderFlag) {
                    FinishedProductFloderBtn_Click(sender, e);
                }
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        /// <summary>
        /// 布局出图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exportPDF_Click(object sender, RoutedEventArgs e) {
            try {
                // A null project info ends the handler before the wait cursor is set.
                ProjectInfoInMainpage projectInfo = GetProjectInfoFromMainPage();
                if (projectInfo == null)
                    return;
                Cursor = Cursors.Wait;

                string projectId = projectInfo.Projectid;
                string packetId = projectInfo.ProjectPacket.projectPacketId;
                ProjectSubitem subitem = projectInfo.CurSubitem;
                List<ProjectSubitem> sublist = projectInfo.SubItemList;
                // The first entry of the user's specialty list is used as the plotting specialty.
                List<UserSpecialty> userSpList = ApplicationVariable.userInfo.OBJ.userSpecialtyList;
                // The specialty check runs after the wait cursor is set, and the finally block
                // restores it on this return too.
                if (userSpList == null || userSpList.Count == 0) {
                    MessageBox.Show(MessageConstant.MESSAGE_I_022);
                    return;
                }
                string specialtyId = userSpList[0].specialtyCode;

                // projectNameLabel.Content must be non-null here, or ToString throws and the
                // generic catch reports it.
                BatchPlotPdfWnd batch = new BatchPlotPdfWnd(projectNameLabel.Content.ToString(),projectId,packetId,sublist,subitem,specialtyId);
                // The window is shown modeless through AutoCAD, so this handler returns at once
                // and the finally block restores the cursor while the window stays open.
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessWindow(batch);

            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            } finally {
                Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        #region AvailabilityChangedCallback
        /// <summary>
        /// The availability is queried again at callback time and the event args are not used. The
        /// message box is posted to this control's dispatcher with BeginInvoke, so it shows on the
        /// UI thread without blocking the caller.
        /// </summary>
        private void AvailabilityChangedCallback(object sender, EventArgs e) {
            try {
                MethodP method = new MethodP(MessageBoxShow);
                if (!NetworkInterface.GetIsNetworkAvailable()) {
                    string msg = MessageConstant.MESSAGE_I_029;
                    this.Dispatcher.BeginInvoke(method, msg);
                }
                else {
                    string msg = MessageConstant.MESSAGE_I_030;
                    this.Dispatcher.BeginInvoke(method, msg);
                }
            } catch (WebException ex) {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            } catch (Exception ex) {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion
    }
}
