/*
 * Builds the main page's design-file grid, runs the background download and upload jobs for DWG
 * files, and fills the finished-product and DD combo boxes after a project change.
 * GetDesignFileList fetches the flat server list for the selected subitem. getShowDesignFileList
 * turns that list into specialty folder rows followed by file rows. SetDesignFileGrid then colours
 * each file row by its local MD5 status, picks its icons and binds the list. ThreadForYYDownload
 * and ThreadForUpload each take their arguments as a single boxed array, report progress through
 * CommonConstant.processBarCurrentValue and set processBarForceCloseFlag in finally, whether the
 * job ends normally or by exception. The reference-relation helpers fetch RefMainDrawData records
 * by file id and look them up for these jobs and for MD5 checks.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using CDCD_JasonSerielData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using WF = System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;

using CDCS_Util;
using CDCS_Static;
using TorraLix;
using CDCS_Model;
using CDCS_JsonFileUtil;

namespace TorraLix
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : System.Windows.Controls.UserControl
    {
        /**
         *  Get show design area file list for binding.
         */
        private List<DesignAreaFile> getShowDesignFileList(List<DesignAreaFile> FullDesignAreaFileList)
        {
            // CurrentDesignAreaFileList is rebuilt on every call and filled next to the returned
            // list. It gets every row the returned list gets. When the collaboration box is
            // unchecked, it also gets the file rows of unopened specialties.
            CurrentDesignAreaFileList = new ObservableCollection<DesignAreaFile>();

            List<DesignAreaFile> showDesignAreaFileList = new List<DesignAreaFile>();
            // Holds every specialty code that already has a folder row, so each specialty gets
            // exactly one folder row. That row is placed just before the first file of that
            // specialty in input order, even if the specialty's files are not contiguous.
            List<string> specialtyCodeList = new List<string>();

            // A specialty counts as opened when its code appears in the array returned by
            // GetAllFileSpecialty. This array decides folder icons and which file rows are listed.
            string[] chkDataArray = GetAllFileSpecialty();
            // Nullable<bool>.Value needs the checkbox to hold true or false; an indeterminate
            // (null) state would throw InvalidOperationException.
            bool isChecked = specialtyCollaborationCheckBox.IsChecked.Value;

            if (FullDesignAreaFileList != null)
            {
                foreach (DesignAreaFile file in FullDesignAreaFileList)
                {
                    // Add Folder
                    if (!specialtyCodeList.Contains(file.specialtyCode))
                    {
                        specialtyCodeList.Add(file.specialtyCode);
                        // The folder row is a synthetic DesignAreaFile with folderFlag set, file
                        // part hidden and a grey foreground. It carries only the specialty name
                        // and code, so later code that reads file fields must skip rows with
                        // folderFlag true.
                        DesignAreaFile df = new DesignAreaFile();
                        df.folderFlag = true;
                        df.specialtyName = file.specialtyName;
                        df.showFileFlag = Visibility.Hidden;
                        df.showFolderFlag = Visibility.Visible;
                        df.specialtyCode = file.specialtyCode;
                        df.FgColor = Colors.Gray;

                        if (chkDataArray.Contains(file.specialtyCode))
                        {
                            // An opened specialty shows its folder with the open icon and a black
                            // fill. It is listed whatever the collaboration box says.
                            df.isOpened = true;
                            df.iconPathData = CommonConstant.PATH_NAME_DATA_OPEN;
                            df.iconPathFill = "Black";
                            showDesignAreaFileList.Add(df);

                            CurrentDesignAreaFileList.Add(df);

                        }
                        else
                        {
                            df.isOpened = false;
                            df.iconPathData = CommonConstant.PATH_NAME_DATA_CLOSE;
                            df.iconPathFill = "TransParent";

                            // A closed folder is listed only while the collaboration box is
                            // unchecked. With the box checked, unopened specialties disappear
                            // entirely, folder and files alike.
                            if (!isChecked)
                            {
                                showDesignAreaFileList.Add(df);

                                CurrentDesignAreaFileList.Add(df);
                            }
                        }
                    }

                    // The caller's DesignAreaFile objects are changed in place to act as file
                    // rows. The same instances then go into the returned and current lists.
                    file.showFileFlag = Visibility.Visible;
                    file.showFolderFlag = Visibility.Hidden;
                    file.folderFlag = false;

                    // Add file list.
                    if (isChecked)
                    {
                        // With the collaboration box checked, every file of an opened specialty is
                        // listed, whoever designed it.
                        if (chkDataArray.Contains(file.specialtyCode))
                        {
                            showDesignAreaFileList.Add(file);

                             CurrentDesignAreaFileList.Add(file);
                        }
                    }
                    else
                    {
                        if (chkDataArray.Contains(file.specialtyCode))
                        {
                            // With the box unchecked, an opened specialty lists only the current
                            // user's files. For example, with user id 42, a file whose
                            // designerUserId is "42" is shown and one with "7" is left out.
                            if(file.designerUserId.Equals(CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId)))
                            {
                                showDesignAreaFileList.Add(file);

                                   CurrentDesignAreaFileList.Add(file);

                            }
                        }
                        else
                        {
                            // Files of unopened specialties go into CurrentDesignAreaFileList
                            // only. The returned list therefore shows their folder as closed, with
                            // no files under it.
                            CurrentDesignAreaFileList.Add(file);
                        }
                    }
                }
            }


            return showDesignAreaFileList;
        }

        /// <summary>
        /// Decorates every non-folder row with a status colour, a local path and icon paths, then
        /// binds the whole list, folder rows included, to designDataGrid. If the grid does not
        /// exist yet, it returns without doing anything.
        /// </summary>
        private void SetDesignFileGrid(List<DesignAreaFile> lstDesignFile)
        {
            if (designDataGrid == null)
            {
                return;
            }

            // Clearing the source first means a null or empty list leaves the grid empty rather
            // than showing the previous rows.
            designDataGrid.ItemsSource = null;

            if (lstDesignFile != null && lstDesignFile.Count > 0)
            {
                // These ids are read once from the combo boxes. Every row resolves its local
                // folder under the same project, packet and subitem, and only the specialty code
                // changes between rows.
                string projectId = CommonUtil.objToStr(ProjectId);
                string packetId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                string packetName = CommonUtil.objToStr(packetComboBox.Text);
                string subitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                string subitemName = CommonUtil.objToStr(subitemComboBox.Text);

                foreach (DesignAreaFile df in lstDesignFile)
                {
                    if (!df.folderFlag)
                    {
                        string dwgFileName = df.dwgFileName;
                        string specialtyCode = df.specialtyCode;

                        // Get local path.
                        string localPath = CommonUtil.GetLocalDwgFilePath(projectId, packetId, subitemId, specialtyCode);

                        // Get whole file path including file name.
                        string fileFullPath = FileUtil.ToRealDirectory(localPath) + dwgFileName;

                        // check file exist or not
                        if (FileUtil.IsFileExist(fileFullPath))
                        {
                            // Check local file md5 history list to verify the file is a legal DWG file.
                            // Color.Blue:  正常文件
                            // Color.Red:   非文件本人修改过的文件
                            // Color.Black: 非本系统DWG文件
                            Color showColor = CheckLocalFileStatusByMd5(df.md5History, fileFullPath);

                            // localPath is set only when the file exists on disk. ThreadForUpload
                            // later reads df.localPath for its last-write time.
                            df.FgColor = showColor;
                            df.localPath = fileFullPath;
                        }
                        else
                        {
                            // Grey marks a row with no local copy. Its localPath keeps whatever
                            // value it already had.
                            df.FgColor = Colors.Gray;
                        }

                        // Set File or Exam Image Index
                        if (df.referenceFlag > 0)
                        {
                            // Reference rows (referenceFlag above zero) take reference icons. The
                            // icon set depends on whether the current user is the row's designer.
                            UserInfoData userInfo = ApplicationVariable.userInfo;
                            if (userInfo.OBJ.userId.Equals(df.designerUserId))
                            {
                                // 添加或者编辑过记录     
                                bool ExternalReferenceFlag = false;
                                // For the user's own reference rows, two flags choose one of four
                                // icons: proofread (dwgProofreadFlag equal to 1) and assembled
                                // (assembleType above 0). For example, dwgProofreadFlag 1 with
                                // assembleType 2 selects IMAGE_NAME_MY_REFERENCE_ASSEMBLY_EXAM.
                                bool dwgProofreadFlag = df.dwgProofreadFlag == 1;
                                bool isAssembleFlag = df.assembleType > 0;

                                if (dwgProofreadFlag)
                                {
                                    if (isAssembleFlag)
                                    {
                                        df.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_MY_REFERENCE_ASSEMBLY_EXAM);
                                    }
                                    else
                                    {
                                        df.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_MY_REFERENCE_EXAM);
                                    }
                                }
                                else
                                {
                                    if (isAssembleFlag)
                                    {
                                        df.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_MY_REFERENCE_ASSEMBLY);
                                    }
                                    else
                                    {
                                        df.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_MY_REFERENCE);
                                    }
                                }

                            }
                            else
                            {
                                // Rows that reference another user's file tell apart only
                                // assembled and plain; there is no proofread variant.
                                if (df.assembleType > 0)
                                {
                                    df.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_OTHER_REFERENCE_ASSEMBLY);
                                }
                                else
                                {
                                    df.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_OTHER_REFERENCE);
                                }
                            }
                        }
                        else
                        {
                            //常规文件
                            bool isExam = false;
                            // Non-reference rows make the same four-way choice. Any
                            // dwgProofreadFlag other than 1 counts as not proofread, so flag 0
                            // with assembleType 0 selects IMAGE_NAME_GENERAL_FILE.
                            bool isDwgProofreadFlag = df.dwgProofreadFlag == 1;
                            bool isAssembleFlag = df.assembleType > 0;

                            if (isAssembleFlag)
                            {
                                if (isDwgProofreadFlag)
                                {
                                    df.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_ASSEMBLY_EXAM);
                                }
                                else
                                {
                                    df.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_ASSEMBLY);
                                }
                            }
                            else
                            {
                                if (isDwgProofreadFlag)
                                {
                                    df.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_GENERAL_EXAM);
                                }
                                else
                                {
                                    df.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_GENERAL_FILE);
                                }
                            }

                        }

                        // Set pdf Image
                        if (df.pdfExist)
                        {
                            // The PDF icon path is assigned only when pdfExist is true; otherwise
                            // the property is not touched.
                            df.pdfImageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_PDF_IMAGE);

                        }

                        // Set Standard Check Image
                        if (df.standardCheck)
                        {
                            // The standard-check icon is likewise assigned only when standardCheck
                            // is true.
                            df.standardCheckImageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_CORRECT);
                        }
                    }
                }

                // Binds the very list passed in, so the grid shows the same row objects this
                // method just changed.
                designDataGrid.ItemsSource = lstDesignFile;
            }
        }

        /**
         * Get the design file list of the selected subitem.
         * */
        private List<DesignAreaFile> GetDesignFileList()
        {
            // check subitem item has selected or not.
            if (subitemComboBox.SelectedIndex >= 0)
            {
                // The application type comes from the radio buttons: rdoNormal gives kAllMyDwg,
                // rdoLingjian gives kMyDesignDwg, and 0 is sent when neither is checked. With no
                // subitem selected the method returns null, and getShowDesignFileList turns null
                // into an empty list.
                string subitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                string[] chkDataArray = GetAllFileSpecialty();
                string[] tzChkDataArray = GetTZFileSpecialty();
                int applcationType = 0;
                if (rdoNormal.IsChecked == true)
                {
                    applcationType = DesignAreaType.kAllMyDwg;
                }
                else if (rdoLingjian.IsChecked == true)
                {
                    applcationType = DesignAreaType.kMyDesignDwg;
                }


                DesignAreaModel designAreaModel = new DesignAreaModel();

                // One server request for the selected subitem. It passes both specialty arrays
                // together with the current user's id and access token.
                return designAreaModel.getProjectSubitemFileListNew(subitemId, chkDataArray, tzChkDataArray, applcationType, 0, ApplicationVariable.userInfo.OBJ.userId, ApplicationVariable.tokenInfo.access_token);
            }
            else
            {
                return null;
            }
        }

        /**
         * Get the specialty list of the current project.
         * */
        private List<ProjectSpecialty> GetSpecialtyList()
        {
            // A null or empty ProjectId returns null without calling the server.
            if (ProjectId != null && ProjectId != "")
            {
                DesignAreaModel designAreaModel = new DesignAreaModel();

                return designAreaModel.getProjectSpecialtyByProjectId(ProjectId, ApplicationVariable.tokenInfo.access_token);
            }
            else
            {
                return null;
            }
        }

        /** Check whether the template file exist or not.
         *  Return true(exist)/false(not exist).
         **/
        private bool IsLocalTemplateFileExist(string templateFileName)
        {
            // File.Exists returns false instead of throwing for a null, empty or invalid path, or
            // for a path the process cannot access.
            if (File.Exists(templateFileName))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /** Get existed DWG file name.
         * 
         */
        string[] GetExistFileNames()
        {
            // Walks every grid item in display order, folder rows included. Each folder row
            // contributes whatever dwgFileName a new DesignAreaFile holds. The cast requires every
            // item to be a DesignAreaFile.
            int count = designDataGrid.Items.Count;
            if (count < 0)
            {
                count = 0;
            }
            string[] lstFileName = new string[count];

            for (int i = 0; i < count; i++)
            {
                DesignAreaFile df = (DesignAreaFile)designDataGrid.Items[i];
                lstFileName[i] = df.dwgFileName;
            }

            return lstFileName;
        }

        /* Clear MainPage tab.
         * 
         */
        void ClearTab()
        {
            // Resets the project-level combo boxes, the part-drawing box and the design grid. It
            // also restores the initial project label and returns to the first tab. The
            // finished-product and DD combo boxes are left as they are.
            packetComboBox.ItemsSource = null;

            batchComboBox.ItemsSource = null;

            subitemTypeComboBox.ItemsSource = null;

            subitemComboBox.ItemsSource = null;

            showPartDrawsCheckBox.IsChecked = false;
            designDataGrid.ItemsSource = null;

            projectNameLabel.Content = CommonConstant.TXT_MAINPAGE_INIT_PROJECT;

            tabControl1.SelectedIndex = 0;

        }

        List<DesignAreaFile> getSelectDesignFileItems()
        {
            // Returns the selected file rows in SelectedItems order with folder rows removed. If
            // nothing is selected, it returns an empty list, never null.
            IList l = designDataGrid.SelectedItems;
            List<DesignAreaFile> lst = new List<DesignAreaFile>();
            if (l.Count > 0)
            {
                foreach (DesignAreaFile df in l)
                {
                    if (!df.folderFlag)
                    {
                        lst.Add(df);
                    }
                }
            }

            return lst;
        }


        /*******
         * The method to execute the download thread for referenced files.
        */
        void ThreadForYYDownload(object obj)
        {
            // Worker-thread body. obj must be a string[] holding the project, packet and subitem
            // ids at indices 0 to 2.
            try
            {
                string[] strList = (string[])obj;
                string projectId = strList[0];
                string packetId = strList[1];
                string subitemId = strList[2];

                // SpecialtyCode
                string[] strChkDataArray = GetAllSpecialty();
                string chk_user_id = ApplicationVariable.userInfo.OBJ.userId;

                //窗口读取后台数据
                DesignAreaModel designAreaModel = new DesignAreaModel();
                UtilModel utilModel = new UtilModel();
                List<DesignAreaFile> lst = designAreaModel.getProjectSubitemFileListNew(subitemId, null, strChkDataArray, 0, 0, chk_user_id, ApplicationVariable.tokenInfo.access_token);

                int i = 0;
                // Every listed file advances the progress counter, whether or not it is a
                // reference. For example, 3 of 10 processed gives GetCurrentProcessValue(3, 10,
                // max).
                int sum = lst.Count;

                foreach (DesignAreaFile df in lst)
                {
                    i++;

                    // only for related files
                    if (df.referenceFlag != 0)
                    {
                        string specialtyCode = df.specialtyCode;

                        string dfId = CommonUtil.objToStr(df.dwgFileId);
                        string dwgFileName = df.dwgFileName;
                        string serverVesrion = CommonUtil.objToStr(df.currentVersion);
                        string tempVesrion = CommonUtil.objToStr(df.temVersion);
                        DateTime dfLastUpdateTime = df.dwgFileUpdateTime;

                        // Get local path used.
                        string localPath = CommonUtil.GetLocalDwgFilePath(projectId, packetId, subitemId, specialtyCode);
                        string localFileFullPath = localPath + dwgFileName;

                        // Get server path
                        string serverPath = CommonUtil.GetServerDwgFileUrl(projectId, packetId, subitemId, specialtyCode);
                        // The server object name comes from the file id, its current version and
                        // its temporary version. Both versions are converted to strings and parsed
                        // back to int here.
                        string serverFileFullPath = serverPath + CommonUtil.GetServerDwgFileName(dfId, Int32.Parse(serverVesrion), Int32.Parse(tempVesrion));

                        string[] serverFileList = { serverFileFullPath };
                        string[] localFileList = { localFileFullPath };
                        // DownloadDwgFileAndRefRelation takes parallel arrays, so each file is
                        // wrapped in one-element arrays. The server update time is formatted as
                        // yyyy-MM-dd HH:mm:ss.
                        string[] fileLocalTimeList = { df.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss") };

                        if (!FileUtil.IsFileExist(localFileFullPath))
                        {
                            // A missing local copy is always downloaded, once its folder exists.
                            if (FileUtil.CreateFolder(localPath))
                            {
                                // Download DWG file from the FTP server.
                                DownloadDwgFileAndRefRelation(serverFileList, localFileList,
                                    fileLocalTimeList, ProjectId, packetId, df.dwgFileDetailId, df.designerUserId, df.md5);
                            }
                            else
                            {
                                // If the folder cannot be created, the file is skipped. continue
                                // also skips the progress update at the bottom of the loop for
                                // this file.
                                continue;
                            }
                        }
                        else
                        {
                            DateTime fileUpdateTime = FileUtil.GetFileLastWriteTime(localFileFullPath);

                            // The MD5 flag decides whether an existing copy is replaced. Positive
                            // always downloads. Negative downloads only when the current user is
                            // not the designer. Zero keeps the local file. For example, flag -1
                            // with user "5" and designer "9" downloads; with designer "5" the file
                            // is kept.
                            int md5Flag = CheckLocalFileStatusFlagByMd5(df.md5History, localFileFullPath);

                            bool isDownload = false;
                            if (md5Flag > 0)
                            {
                                isDownload = true;
                            }
                            else if (md5Flag < 0)
                            {
                                if (!chk_user_id.Equals(df.designerUserId))
                                {
                                    isDownload = true;
                                }
                            }

                            if (isDownload)
                            {
                                // Download DWG file from the FTP server.
                                DownloadDwgFileAndRefRelation(serverFileList, localFileList,
                                    fileLocalTimeList, ProjectId, packetId, df.dwgFileDetailId, df.designerUserId, df.md5);

                            }
                        }
                    }

                    // Process Bar
                    CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(i, sum, CommonConstant.PROCESS_BAR_MAX_VALUE);
                }

            }
            catch (System.Net.WebException exWeb)
            {
                // A WebException is wrapped with ERROR_CODE.NetWorkError before export. Any other
                // failure, including a null list from the server call, is exported as it is, and
                // finally still raises the close flag.
                ExceptionUtil.ExceptionExport(new BaseException(exWeb, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Close Process Bar.
                CommonConstant.processBarForceCloseFlag = true;

            }
        }

        /******
         * This is a thread method to do upload job.
         * */
        void ThreadForUpload(object obj)
        {
            try
            {

                // obj must be an object[] of six items: [0] List<DesignAreaFile>, [1] bool
                // append-version, [2] packet id, [3] subitem id, [4] upload comment, [5] project
                // id. A wrong shape throws an exception that the general catch exports.
                object[] param = (object[])obj;

                List<DesignAreaFile> selectedFileItems = (List<DesignAreaFile>)param[0];
                bool IsAppendVersion = (bool)param[1];

                bool isFilesOK = true;
                string errorFileString = "";
                string packetId = CommonUtil.objToStr(param[2]);
                string subitemId = CommonUtil.objToStr(param[3]);
                string uploadComment = CommonUtil.objToStr(param[4]);
                string projectId = CommonUtil.objToStr(param[5]);
                int processBarValue = 0;

                // Get reference information.
                List<RefMainDrawData> refInfoList = GetRefInfoList(selectedFileItems, projectId, packetId);
                // Get the file id name.
                List<string> refFileNameList = GetRefFileNameList(refInfoList);


                // GetFileIdByName fills idNameList and reports through res.
                List<FileIDandName> idNameList = new List<FileIDandName>();
                bool res = false;

                GetFileIdByName(projectId, packetId, refFileNameList, idNameList, ref res);
                // When res comes back true, the whole upload stops before any file is sent. The
                // bar is set to maximum and MESSAGE_I_258 is shown.
                if (res)
                {
                    CommonConstant.processBarCurrentValue = CommonConstant.PROCESS_BAR_MAX_VALUE;
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_258);
                    return;
                }
                // UpdateFileId writes the resolved ids into the refInfoList records. This must
                // happen before the loop reads those records with GetRefInfoFromList.
                UpdateFileId(idNameList, refInfoList);

                // The versions below are local copies. The row's own currentVersion and temVersion
                // are not changed here.
                foreach (DesignAreaFile df in selectedFileItems)
                {
                    string server_specialtyCode = CommonUtil.objToStr(df.specialtyCode);
                    string dwgFileId = CommonUtil.objToStr(df.dwgFileId);
                    int serverVersion = df.currentVersion;
                    int tempVersion = df.temVersion;
                    bool isAssemblyFile = false;
                    string serverFileName = "";

                    // Append Version flag
                    if (IsAppendVersion)
                    {
                        // Appending keeps the server version and raises only the temporary
                        // version. For example, version 3 with temporary version 1 uploads as (3,
                        // 2) and is flagged as an assembly file.
                        isAssemblyFile = true;
                        tempVersion++;
                    }
                    else
                    {
                        // A normal upload starts a new server version and resets the temporary
                        // version. For example, version 3 with temporary version 1 uploads as (4,
                        // 0).
                        isAssemblyFile = false;
                        serverVersion++;
                        tempVersion = 0;
                    }

                    // Get server file name.
                    serverFileName = CommonUtil.GetServerDwgFileName(dwgFileId, serverVersion, tempVersion);

                    // Get DWG file path.
                    string serverTempPath = CommonUtil.GetServerDwgFileUrl(projectId, packetId, subitemId, server_specialtyCode);

                    // Upload DWG file into the FTP server.
                    DesignAreaModel designAreaModel = new DesignAreaModel();

                    // Get reference information.
                    RefMainDrawData refInfo = GetRefInfoFromList(refInfoList, dwgFileId);

                    // Uploads with the new server version and the local file's last-write time.
                    // refInfo is null when no relation record matched the file id.
                    string ret = designAreaModel.uploadDesignFile(
                        df,
                        serverVersion,
                        FileUtil.GetFileLastWriteTime(df.localPath),
                        serverTempPath,
                        serverFileName,
                        true,
                        isAssemblyFile,
                        uploadComment,
                        ApplicationVariable.tokenInfo.access_token,
                        refInfo, 0, false, null);

                    // Progress advances for every file, whether its upload succeeded or failed.
                    processBarValue++;

                    CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(processBarValue, selectedFileItems.Count, CommonConstant.PROCESS_BAR_MAX_VALUE);

                    // Any return value other than UPLOAD_SUCCESS_FLAG counts as a failure. Failed
                    // names are joined with commas, for example "A.dwg,B.dwg", and reported in one
                    // alert after the loop.
                    if (!CommonConstant.UPLOAD_SUCCESS_FLAG.Equals(ret))
                    {
                        isFilesOK = false;
                        if (errorFileString.Equals(""))
                        {
                            errorFileString = df.dwgFileName;
                        }
                        else
                        {
                            errorFileString = errorFileString + "," + df.dwgFileName;
                        }
                    }

                }

                // Set Current Process Value.
                CommonConstant.processBarCurrentValue = CommonConstant.PROCESS_BAR_MAX_VALUE;

                // With the bar held at its maximum, the thread waits one second before showing the
                // result alert.
                Thread.Sleep(1000);

                // Show success message if all files are OK.
                if (isFilesOK)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(MessageConstant.MESSAGE_I_004);

                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(errorFileString + " " + MessageConstant.MESSAGE_I_005);
                }

            }
            catch (System.Net.WebException exWeb)
            {
                ExceptionUtil.ExceptionExport(new BaseException(exWeb, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                CommonConstant.processBarForceCloseFlag = true;
            }
        }
        
        #region File helpers
        
        /// <summary>
        /// Add file to open file list.
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="packetId"></param>
        /// <param name="subitemId"></param>
        /// <param name="specialtyCode"></param>
        /// <param name="dwgFileId"></param>
        /// <param name="localPath"></param>
        /// <param name="userId"></param>
        /// <param name="partsFlag"></param>
        private void addFileToOpenFileList(
            string projectId,
            string packetId,
            string subitemId,
            string specialtyCode,
            string dwgFileId,
            string localPath,
            string userId,
            int partsFlag,
            int type)
        {
            // Passes the arguments unchanged, and in the same order, to the shared
            // ApplicationVariable.openFileManage. That same object is what isFileIdInOpenList
            // queries.
            ApplicationVariable.openFileManage.addFile(
                projectId,
                packetId,
                subitemId,
                specialtyCode,
                dwgFileId,
                localPath,
                userId,
                partsFlag,
                type);
        }

        /// <summary>
        /// Check the file is already opened in AutoCAD or not.
        /// </summary>
        /// <param name="dwgFileId"></param>
        /// <returns></returns>
        private bool isFileIdInOpenList(string dwgFileId, int type)
        {
            // The lookup uses both the file id and the type, so the same id under a different type
            // is a separate entry.
            return ApplicationVariable.openFileManage.isFileIdInOpenList(dwgFileId, type);
        }

        /// <summary>
        /// 创建文件时把引用关系信息更新到文件中。
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="packageId"></param>
        /// <param name="fileName"></param>
        private RefMainDrawData UpdateCreateFileRefRelation(string projectId, string packageId, string fileName, string dwgFileId)
        {
            // Hashes the file at fileName and saves that MD5 under dwgFileId as a one-record
            // relation update. On success it returns the record; on any exception it exports the
            // error and returns null. UploadRefRelation ignores a null record, so the two can be
            // chained safely.
            try
            {

                // 获取文件MD5值。
                string md5 = FileUtil.GetFileMD5(fileName);

                RefRelationManage refRelationManage = new RefRelationManage();
                List<RefMainDrawData> lstRefMainDrawData = new List<RefMainDrawData>();
                RefMainDrawData refMainDrawDataInfo = new RefMainDrawData();

                refMainDrawDataInfo.dwgFileId = dwgFileId;
                refMainDrawDataInfo.md5 = md5;

                lstRefMainDrawData.Add(refMainDrawDataInfo);

                refRelationManage.insertOrUpdateRefRelation(projectId, packageId, lstRefMainDrawData);

                return refMainDrawDataInfo;
            }
            catch (System.Net.WebException exWeb)
            {
                ExceptionUtil.ExceptionExport(new BaseException(exWeb, ERROR_CODE.NetWorkError));

                return null;
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);

                return null;
            }

        }

        /// <summary>
        /// 检查多个专业是否在一起选择了。
        /// </summary>
        /// <returns></returns>
        private bool isMultiSpecialtyRowsSelected()
        {
            // Compares every selected row's specialtyCode with the first row's code and returns
            // true at the first mismatch. For example, rows A, A, B return true on the third row.
            // Zero or one selected row returns false, and folder rows take part like files.
            IList selectedRows = designDataGrid.SelectedItems;
            List<DesignAreaFile> selectedFileItems = new List<DesignAreaFile>();

            if (selectedRows.Count > 1)
            {
                string specialtyCode = "";
                bool isFirstItem = true;
                foreach (DesignAreaFile row in selectedRows)
                {

                    // Get first item specialtyCode information.
                    if (isFirstItem)
                    {
                        specialtyCode = row.specialtyCode;
                        isFirstItem = false;
                    }

                    if (!row.specialtyCode.Equals(specialtyCode))
                    {
                        return true;
                    }

                }

                return false;
            }
            else
            {
                return false;
            }


        }


        /// <summary>
        /// Get active document file name include the extension.
        /// </summary>
        /// <returns>The active file document name.</returns>
        /// <example>Demo.dwg</example>
        private string GetActiveDocFile()
        {
            // Returns an empty string when there is no document manager or no active document, so
            // callers never receive null.
            DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager;

            if (dm == null)
            {
                return "";
            }

            Document activeDocument = dm.MdiActiveDocument;
            if (activeDocument == null)
            {
                return "";
            }

            return activeDocument.Name;
        }

        /// <summary>
        /// Get the not legal(modified by others) md5 value file list for first time opening.
        /// </summary>
        /// <param name="fileList">The file list need to verify.</param>
        /// <returns>Not legal file list.</returns>
        private List<DesignAreaFile> GetNotLegalMD5FileList(List<DesignAreaFile> fileList, string projectid, string packageid, string subitemid)
        {
            // Collects the ids of all files so their relation records can be fetched with a single
            // server call.
            List<DesignAreaFile> notLegalMd5FileList = new List<DesignAreaFile>();
            List<string> idList = new List<string>();

            // get the id list.
            foreach (DesignAreaFile df in fileList)
            {
                idList.Add(df.dwgFileId);
            }

            RefRelationManage refRelationManage = new RefRelationManage();

            // Get related information.
            List<RefMainDrawData> relatedInfoList = refRelationManage.GetRefRelation(projectid, packageid, idList);

            try
            {
                //根据xml文件信息和文件id进行计算MD5
                foreach (DesignAreaFile file in fileList)
                {
                    string dwgFileName = file.dwgFileName;
                    string specialtyCode = file.specialtyCode;

                    // Get local path.
                    string localPath = CommonUtil.GetLocalDwgFilePath(projectid, packageid, subitemid, specialtyCode);

                    // Get whole file path including file name.
                    string fileFullPath = FileUtil.ToRealDirectory(localPath) + dwgFileName;

                    // A local file that cannot be read keeps md5 null and so counts as modified.
                    string md5 = null;
                    try
                    {
                        md5 = FileUtil.GetFileMD5(fileFullPath);
                    }
                    catch (Exception)
                    {
                    }

                    // Get acurrate related information.
                    RefMainDrawData relatedData = GetRefInfoFromList(relatedInfoList, file.dwgFileId);

                    //MD5不同才覆盖
                    if (relatedData == null || relatedData.md5 == null || !relatedData.md5.Equals(md5))
                    {
                        // A file is listed when no record matches its id, when the record has no
                        // MD5, or when the stored MD5 differs from the local one. For example, a
                        // stored hash with an unreadable local file is listed.
                        notLegalMd5FileList.Add(file);
                    }
                }
            }
            catch (System.Net.WebException exWeb)
            {
                ExceptionUtil.ExceptionExport(new BaseException(exWeb, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }

            return notLegalMd5FileList;
        }

        /// <summary>
        /// Get file name list string.
        /// </summary>
        /// <param name="list">The target file list.</param>
        /// <returns>file name list.</returns>
        private string GetFileName(List<DesignAreaFile> list)
        {
            // Joins the names with CRLF and adds no trailing separator, so an empty list gives "".
            // Because the length check decides the first entry, a leading empty name is replaced
            // by the next name.
            string fileNames = "";
            foreach (DesignAreaFile df in list)
            {
                if (fileNames.Length == 0)
                {
                    fileNames = df.dwgFileName;
                }
                else
                {
                    fileNames = fileNames + "\r\n" + df.dwgFileName;
                }
            }

            return fileNames;
        }

        /// <summary>
        /// Use file id get file relation information object.
        /// </summary>
        /// <param name="refInfoList">The data list need to search.</param>
        /// <param name="dwgFileId">The id of the file.</param>
        /// <returns>The related data information.</returns>
        private RefMainDrawData GetRefInfoFromList(List<RefMainDrawData> refInfoList, string dwgFileId)
        {
            // objToStr normalises the id before the comparison. The scan returns the first record
            // whose dwgFileId matches exactly, or null when none does.
            dwgFileId = CommonUtil.objToStr(dwgFileId);

            RefMainDrawData result = null;

            foreach (RefMainDrawData refInfo in refInfoList)
            {
                if (dwgFileId.Equals(refInfo.dwgFileId))
                {
                    result = refInfo;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Check the file id is or not
        /// </summary>
        /// <param name="list">The data list.</param>
        /// <param name="fileId">The to check file id.</param>
        /// <returns>True/False</returns>
        private bool isInFileList(List<DesignAreaFile> list, string fileId)
        {
            // Compares each row's dwgFileId with fileId as given, with no normalisation, and stops
            // at the first match.
            bool flag = false;

            foreach (DesignAreaFile df in list)
            {
                if (df.dwgFileId.Equals(fileId))
                {
                    flag = true;
                    break;
                }
            }


            return flag;
        }

        #endregion

        #region 引用图工具

        /// <summary>
        /// 获取DWG图形及对应专业的列表
        /// </summary>
        /// <param name="fileList">已选中的DWG文件列表</param>
        /// <param name="projectid">项目Id</param>
        /// <param name="packageid">分包Id</param>
        /// <returns></returns>
        private static List<RefMainDrawData> GetRefInfoList(List<DesignAreaFile> fileList, string projectid, string packageid)
        {
            // Static, and does one relation request covering every selected file id. Which records
            // come back, and in what order, is decided by RefRelationManage.GetRefRelation.
            List<string> lstDwgFileId = new List<string>();

            foreach (DesignAreaFile df in fileList)
            {
                lstDwgFileId.Add(df.dwgFileId);
            }
            RefRelationManage refRelationManage = new RefRelationManage();

            // 查询已选中的DWG图形是否已被其它文档所引用。
            return refRelationManage.GetRefRelation(projectid, packageid, lstDwgFileId);
        }

        /// <summary>
        /// Get reference data information for standard check
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="packageId"></param>
        /// <param name="fileIds"></param>
        /// <returns></returns>
        private List<RefMainDrawData> GetRefRelationForStandardCheck(string projectId, string packageId, List<string> fileIds)
        {
            // Same relation request as GetRefInfoList, but the caller supplies the id list
            // directly.
            RefRelationManage refRelationManage = new RefRelationManage();

            return refRelationManage.GetRefRelation(projectId, packageId, fileIds);
        }

        /// <summary>
        /// Upload relation information into server.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="dwgFileDetailId"></param>
        /// <param name="projectId"></param>
        private void UploadRefRelation(RefMainDrawData data, string dwgFileDetailId, string projectId)
        {
            // A null record sends nothing. Errors are exported and not rethrown, so callers cannot
            // tell whether the server call succeeded.
            if (data == null)
            {
                return;
            }

            ProjectModel projectModel = new ProjectModel();

            try
            {
                projectModel.CreateDwgFileExternalReferenceRelation(data, dwgFileDetailId, projectId, ApplicationVariable.tokenInfo.access_token);
            }
            catch (System.Net.WebException exWeb)
            {
                ExceptionUtil.ExceptionExport(new BaseException(exWeb, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }

        }
        #endregion

        private void FinishedRespondingProjectChanged(
            string ProjectId, 
            List<ProjectPacket> lstPacket, 
            List<SubitemType> lstSubitemType)
        {
            // Fills both the finished-product and DD combo boxes for a new project, then reloads
            // their grids. An exception in the finished-product part skips the whole DD part.
            try
            {
                // Each id stays null when its source list is null or empty. The following lookups
                // then receive null.
                string packet_id = null;
                string batch_id = null;
                string subitem_type_id = null;

                // Set initiate finished product flag.
                finishedProductInit = true;
                bPDFDrawFileInit = true;

                // Set Packet Item.
                if (lstPacket != null && lstPacket.Count > 0)
                {
                    ProjectPacket pp = lstPacket[0];
                    packet_id = pp.projectPacketId;
                }

                // Set Batch Item.
                List<ProjectBatch> lstBatch = GetProjectBatchList(packet_id);
                // The batch list comes from the first packet only, and its first batch becomes the
                // default.
                if (lstBatch != null && lstBatch.Count > 0)
                {
                    ProjectBatch pb = lstBatch[0];
                    batch_id = pb.projectBatchId;
                }

                // Set SubItem Type.
                if (lstSubitemType != null && lstSubitemType.Count > 0)
                {
                    SubitemType st = lstSubitemType[0];
                    // The subitem list is then fetched for that packet, batch and first subitem
                    // type.
                    subitem_type_id = st.id.ToString();
                }

                // Get SubItem list.
                List<ProjectSubitem> lstSubitem = GetProjectSubitemList(packet_id, batch_id, subitem_type_id);

                #region 成果设定

                // Type, packet, batch and subitem are set in that order before
                // ShowFinishedFileList reads the selections.
                SetSubitem_cpTypeComboBox(lstSubitemType);

                SetPacket_cpComboBoxData(lstPacket);

                SetBatch_cpComboBoxData(lstBatch);

                SetSubitem_cpComboBoxData(lstSubitem);

                // Show DWG files in grid.
                ShowFinishedFileList();

                #endregion


                #region DD设定

                // The DD boxes receive the same lists, in the same order, before ShowPDFFileList
                // runs.
                SetSubitem_DD_TypeComboBox_Data(lstSubitemType);

                SetPacket_DD_ComboBox_Data(lstPacket);

                SetBatch_DD_ComboBoxData(lstBatch);

                SetSubitem_DD_ComboBoxData(lstSubitem);

                // Show  PDF files in grid.
                ShowPDFFileList();

                #endregion

            }
            catch (System.Net.WebException exWeb)
            {
                ExceptionUtil.ExceptionExport(new BaseException(exWeb, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Reset initiate finished product flag.
                finishedProductInit = false;
                bPDFDrawFileInit = false;
            }
        }

        #region MainPage_成果下载

        #region MainPage_GX_成果
        private void SetSubitem_cpComboBoxData(List<ProjectSubitem> lstSubitem)
        {
            // A null list leaves the box empty. An empty list is still bound but nothing is
            // selected. Otherwise the first subitem is selected.
            subitem_cpComboBox.ItemsSource = null;
            if (lstSubitem != null)
            {
                subitem_cpComboBox.ItemsSource = lstSubitem;

                if (lstSubitem != null && lstSubitem.Count > 0)
                {
                    subitem_cpComboBox.SelectedIndex = 0;
                }
            }
        }
        private void SetSubitem_DD_ComboBoxData(List<ProjectSubitem> lstSubitem)
        {
            // Same rules as the finished-product subitem box, applied to the DD subitem box.
            subitem_ComboBox_DD.ItemsSource = null;
            if (lstSubitem != null)
            {
                subitem_ComboBox_DD.ItemsSource = lstSubitem;

                if (lstSubitem != null && lstSubitem.Count > 0)
                {
                    subitem_ComboBox_DD.SelectedIndex = 0;
                }
            }
        }


        private void SetSubitem_cpTypeComboBox(List<SubitemType> lstSubitemType)
        {
            // Unlike the subitem setters, an empty type list is not bound at all. A non-empty list
            // selects its first type.
            subitem_cpTypeComboBox.ItemsSource = null;

            if (lstSubitemType != null && lstSubitemType.Count > 0)
            {
                subitem_cpTypeComboBox.ItemsSource = lstSubitemType;
                subitem_cpTypeComboBox.SelectedIndex = 0;
            }
        }

        #endregion

        #region MainPage_DD_图纸
        private void SetSubitem_DD_TypeComboBox_Data(List<SubitemType> lstSubitemType)
        {
            // Binds and selects the first type only when the list has items; otherwise the box
            // stays empty.
            subitem_TypeComboBox_DD.ItemsSource = null;


            if (lstSubitemType != null && lstSubitemType.Count > 0)
            {
                subitem_TypeComboBox_DD.ItemsSource = lstSubitemType;
                subitem_TypeComboBox_DD.SelectedIndex = 0;
            }
        }
        #endregion
        #endregion
    }
}
