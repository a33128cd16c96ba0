/*
 * Dialog that lists the stored versions of one drawing and lets the user download them, or open
 * one in AutoCAD. The constructor records the project and drawing ids, and the caller sets
 * packageid and subitemid through the public fields. On load the rbReal radio button is
 * re-checked. Each radio's Checked handler calls one of three Bind methods, which fetch a version
 * list from FileHistoryModel with the current access token and show or hide grid columns 1, 2 and
 * 4 for that mode. The download button and the double-click both build the server file URL from
 * these ids and the selected row's version fields.
 */
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using System.IO;

namespace TorraLix
{
    /// <summary>
    /// FileHistoryWnd.xaml 的交互逻辑
    /// </summary>
    public partial class FileHistoryWnd : Window
    {
        /// <summary>
        /// An empty string marks an unset id. The download and open handlers stop while projectID,
        /// packageid or subitemid is empty, and the radio handlers load nothing while projectID is
        /// empty.
        /// </summary>
        public string projectID = "";
        public string dwgFileID = "";
        public int view = 0;
        public string packageid="";
        public string subitemid="";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="projectID">选中图纸的项目ID</param>
        /// <param name="dwgFileID">选中图纸的图纸主ID</param>
        public FileHistoryWnd(string projectID, string dwgFileID)
        {
            try
            {
                this.projectID = projectID;
                this.dwgFileID = dwgFileID;
                InitializeComponent();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// This constructor leaves projectID empty, so the radio handlers query nothing unless
        /// projectID is assigned before a radio changes state.
        /// </summary>
        public FileHistoryWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = false;
                Close();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void btnGetVerFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three location ids are needed to build both the local and the server paths
                // below, so the handler stops with a message if any is missing.
                if (projectID.Equals("") || packageid.Equals("") || subitemid.Equals(""))
                {
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_010);
                    return;
                }

                // Every selected row is handled on its own; a failure to create the folder for one
                // row does not stop the others.
                System.Collections.IList dwgList = this.uploadDwgsDataGrid.SelectedItems;
                UtilModel model = new UtilModel();
                if (dwgList == null || dwgList.Count <= 0)
                {
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    return;
                }

                foreach (FileHistoryVer verFile in dwgList)
                {
                    string         sSpecID    = verFile.specialtyCode;
                    string         sFileName  = verFile.dwgFileName;
                    // The local target depends on the row's own specialty code, so rows of
                    // different specialties can land in different folders.
                    string         sSavePath  = CDCS_Util.CommonUtil.GetLocalDwgFilePath(projectID, packageid, subitemid , sSpecID);
                    string         LocalFile    = sSavePath + sFileName;
                    string         sServerPath = CDCS_Util.CommonUtil.GetServerDwgFileUrl(projectID, packageid, subitemid, sSpecID);
                    // The server file name always uses the window's dwgFileID; only the
                    // currentVersion and temVersion come from the row.
                    string         ServerFiles  = sServerPath + CDCS_Util.CommonUtil.GetServerDwgFileName(dwgFileID, verFile.currentVersion, verFile.temVersion);

                    string[]       ServerPath = { ServerFiles };
                    string[]       LocalPath  = { LocalFile };
                    
                    // With no local copy, the folder is created and the file is downloaded without
                    // asking; if folder creation fails, the row is skipped silently. An existing
                    // local copy is overwritten only after the user answers Yes.
                    if (!FileUtil.IsFileExist(LocalFile))
                    {
                        if (!FileUtil.CreateFolder(sSavePath))
                            continue;

                        model.DownloadDwgFile(ServerPath, LocalPath);
                        // The completion message appears once per downloaded row, so selecting
                        // three rows can show three messages.
                        System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_021);
                    }
                    else
                    {
                        if (System.Windows.MessageBox.Show(MessageConstant.MESSAGE_C_001, "下载", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            model.DownloadDwgFile(ServerPath, LocalPath);
                            System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_021);
                        }
                    }

                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void Window_Initialized(object sender, EventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting false and then true forces a state change, so rbReal_Checked runs and
                // the real-version list loads even when the XAML already marks rbReal as checked.
                this.rbReal.IsChecked = false;
                this.rbReal.IsChecked = true;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void rbReal_Click(object sender, RoutedEventArgs e)
        {
        }

        private void rbTemp_Click(object sender, RoutedEventArgs e)
        {
      }

        private void rbReal_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a project id there is nothing to query, so the grid keeps its current
                // contents.
                if (this.projectID == null || this.projectID.Equals(""))
                    return;

                BindRealVerGrid();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void rbTemp_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.projectID == null || this.projectID.Equals(""))
                    return;

                BindTempVerGrid();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void rbBaseLineVer_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.projectID == null || this.projectID.Equals(""))
                    return;

                BindBaseLineVerGrid();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void uploadDwgsDataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The finally block restores the cursor on every path, including the early returns.
            this.Cursor = Cursors.Wait;
            try
            {
                //点击打开到临时存储
                if (projectID.Equals("") || packageid.Equals("") || subitemid.Equals(""))
                {
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_010);
                    return;
                }

                FileHistoryVer verFile = uploadDwgsDataGrid.SelectedItem as FileHistoryVer;
                if (verFile == null)
                {
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    return;
                }
                // Unlike the download button, this writes the chosen version to the system temp
                // folder, under the name returned by FileUtil.AddTimeInfoToFileName. The
                // project-local copy is left untouched.
                string LocalFile = CommonUtil.GetSystemTempFolder() + FileUtil.AddTimeInfoToFileName(verFile.dwgFileName);
                string sServerPath = CDCS_Util.CommonUtil.GetServerDwgFileUrl(projectID, packageid, subitemid, verFile.specialtyCode);
                string ServerFiles = sServerPath + CDCS_Util.CommonUtil.GetServerDwgFileName(dwgFileID, verFile.currentVersion, verFile.temVersion);

                UtilModel model = new UtilModel();
                model.DownloadDwgFile(new string[] { ServerFiles }, new string[] { LocalFile });

                // A download that produced no file without throwing is caught here, and the user
                // gets an AutoCAD alert instead of an attempt to open a missing path.
                if (System.IO.File.Exists(LocalFile) == false)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(MessageConstant.MESSAGE_I_036);
                    return;
                }
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Open(LocalFile);
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// The grid is unbound before the service call, so if the call throws, the previous mode's
        /// rows are not left on screen. A null or empty result also leaves the grid empty. Real
        /// mode shows column 1 and hides columns 2 and 4.
        /// </summary>
        private void BindRealVerGrid()
        {
            this.uploadDwgsDataGrid.ItemsSource = null;
            FileHistoryModel model = new FileHistoryModel();
            List<FileHistoryVer> verFileList = model.getFileHistoryVerList(projectID, dwgFileID, ApplicationVariable.tokenInfo.access_token);

            this.uploadDwgsDataGrid.ItemsSource = null;
            this.uploadDwgsDataGrid.Columns[1].Visibility = Visibility.Visible;
            this.uploadDwgsDataGrid.Columns[2].Visibility = System.Windows.Visibility.Hidden;
            this.uploadDwgsDataGrid.Columns[4].Visibility = System.Windows.Visibility.Hidden;
            if (verFileList != null && verFileList.Count > 0)
            {
                this.uploadDwgsDataGrid.ItemsSource = verFileList;
            }
        }

        /// <summary>
        /// Temporary-version mode: of the three toggled columns, only column 2 is shown.
        /// </summary>
        private void BindTempVerGrid()
        {
            this.uploadDwgsDataGrid.ItemsSource = null;
            FileHistoryModel model = new FileHistoryModel();
            List<FileHistoryVer> verFileList = model.getFileTempHistoryVerList(projectID, dwgFileID, ApplicationVariable.tokenInfo.access_token);

            this.uploadDwgsDataGrid.ItemsSource = null;
            this.uploadDwgsDataGrid.Columns[1].Visibility = Visibility.Hidden;
            this.uploadDwgsDataGrid.Columns[2].Visibility = Visibility.Visible;
            this.uploadDwgsDataGrid.Columns[4].Visibility = Visibility.Hidden;
            if (verFileList != null && verFileList.Count > 0)
            {
                this.uploadDwgsDataGrid.ItemsSource = verFileList;
            }
        }

        /// <summary>
        /// Baseline mode shows columns 1 and 4, and it is the only one of the three queries that
        /// also passes packageid.
        /// </summary>
        private void BindBaseLineVerGrid()
        {
            this.uploadDwgsDataGrid.ItemsSource = null;
            FileHistoryModel model = new FileHistoryModel();
            List<FileHistoryVer> verFileList = model.getBaseLineFileListByDwgFileId(projectID,packageid,dwgFileID, ApplicationVariable.tokenInfo.access_token);

            this.uploadDwgsDataGrid.ItemsSource = null;
            this.uploadDwgsDataGrid.Columns[1].Visibility = Visibility.Visible;
            this.uploadDwgsDataGrid.Columns[2].Visibility = Visibility.Hidden;
            this.uploadDwgsDataGrid.Columns[4].Visibility = Visibility.Visible;
            if (verFileList != null && verFileList.Count > 0)
            {
                this.uploadDwgsDataGrid.ItemsSource = verFileList;
            }
        }
    }
}
