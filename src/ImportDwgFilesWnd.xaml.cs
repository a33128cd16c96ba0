/*
 * A WPF window that lets the user pick .dwg files and import them into the current project for one
 * of the logged-in user's specialties. Each imported file is copied into a local workspace folder,
 * registered in the server database and uploaded to the server. BtnOpen_Click builds the row
 * collection dwgs, which the grid, the checkboxes and the import thread all share. BtnOK_Click
 * fixes the specialty and target folder through GetSelectedSpecialCode and then starts
 * ImportThread on a background thread, which sends every UI change back through the Dispatcher. A
 * failure is written onto its row instead of stopping the batch, and two value converters turn row
 * state into grid images and checkbox values.
 */
using Autodesk.AutoCAD.ApplicationServices;
using CDCD_JasonSerielData;
using CDCS_JsonFileUtil;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using DataGrid = System.Windows.Controls.DataGrid;
using DragEventArgs = System.Windows.DragEventArgs;
using MessageBox = System.Windows.MessageBox;

namespace TorraLix
{
    /// <summary>
    /// ImportDwgFilesWnd.xaml 的交互逻辑
    /// </summary>
    public partial class ImportDwgFilesWnd : System.Windows.Window
    {
        /// <summary>
        /// Supplies the project, packet and subitem IDs used both for the local folder and for the
        /// server registration.
        /// </summary>
        private ProjectInfoInMainpage projectInfo;
        private ImportDrawType drawType;
        /// <summary>
        /// Set by GetSelectedSpecialCode. Paths are built by joining this value directly to a row's
        /// NewName, so it must already end with a directory separator.
        /// </summary>
        String workSpaceDwgPath;
        /// <summary>
        /// Set together with workSpaceDwgPath on the UI thread, and read later by the import thread
        /// for registration and upload URLs.
        /// </summary>
        UserSpecialty CurSpecialty;
        /// <summary>
        /// Null until the user confirms a file selection. Each confirmed selection replaces it with
        /// a new collection.
        /// </summary>
        ObservableCollection<ImportDwgModel> dwgs = null;

        /// <summary>
        /// Position of the rename column in dataGrid. The rename checkbox handlers show and hide
        /// this column.
        /// </summary>
        int indexOfRenameCol = 1;
        /// <summary>
        /// A null prInfo is reported through ExceptionExport instead of being thrown to the caller.
        /// InitializeComponent is then skipped, so the caller still gets a window object.
        /// </summary>
        public ImportDwgFilesWnd(ProjectInfoInMainpage prInfo,ImportDrawType drawType)
        {
            try
            {
                if (prInfo == null)
                {
                    throw new ArgumentNullException("ProjectInfoInMainpage");
                }
                this.InitializeComponent();
                this.projectInfo = prInfo;
                this.drawType = drawType;
                this.progress.Visibility = System.Windows.Visibility.Collapsed;
                // OK stays disabled until BtnOpen_Click has loaded at least one selection.
                this.btnOK.IsEnabled = false;
                this.InitData();
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Adds a suffix to the title for the two known draw types; any other value leaves the
        /// title unchanged. It then fills the specialty list.
        /// </summary>
        private void InitData()
        {
            switch (drawType)
            {
                case ImportDrawType.NotParts:
                    this.Title += "-[常规图]";
                    break;
                case ImportDrawType.Parts:
                    this.Title += "-[零件图]";
                    break;
            }
            LoadUserSpecialty();
        }

        /// <summary>
        /// The null-conditional chain treats missing user info the same as an empty list: an alert
        /// is shown and every action is disabled. Otherwise the first specialty is preselected.
        /// </summary>
        private void LoadUserSpecialty()
        {
            List<UserSpecialty> userSpecialtyList = ApplicationVariable.userInfo?.OBJ?.userSpecialtyList;
            if (userSpecialtyList == null || userSpecialtyList.Count == 0)
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(MessageConstant.MESSAGE_E_275);
                this.DisableButtons();
                return;
            }
            this.cobMajor.ItemsSource = userSpecialtyList;
            this.cobMajor.SelectedIndex = 0;
        }
        /// <summary>
        /// 根据专业下拉框的值判断目标打开路径
        /// </summary>
        private void GetSelectedSpecialCode()
        {
            // Saves the selection and the folder derived from it into fields. This way the import
            // thread reads plain values instead of the ComboBox.
            UserSpecialty specialty = this.cobMajor.SelectedItem as UserSpecialty;
            if (specialty == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(MessageConstant.MESSAGE_I_247);
                this.DisableButtons();
                return;
            }
            this.CurSpecialty = specialty;
            // The local folder is keyed by project, packet, subitem and specialty code, so
            // choosing a different specialty changes the target folder.
            this.workSpaceDwgPath = CommonUtil.GetLocalDwgFilePath(
                this.projectInfo.Projectid,
                this.projectInfo.ProjectPacket.projectPacketId,
                this.projectInfo.CurSubitem.projectSubitemId,
                specialty.specialtyCode
                );
        }

        private void DisableButtons()
        {
            this.btnOpen.IsEnabled = false;
            this.ckbRename.IsEnabled = false;
            this.btnOK.IsEnabled = false;
        }

        /// <summary>
        /// Reverses the 300-unit widening that CkbRename_Checked applies. The Unchecked handler
        /// calls this only while the column is visible.
        /// </summary>
        private void HideRenameCol()
        {
            this.Width -= 300;
            this.dataGrid.Columns[indexOfRenameCol].Visibility = Visibility.Collapsed;
        }

        #region 进度条功能
        /// <summary>
        /// 显示
        /// </summary>
        private void ShowProgressBar()
        {
            // Posted with BeginInvoke because the import thread calls it. The maximum counts every
            // row, but SetProgressCurValue advances only for rows that finish, so the bar reaches
            // its end only when every row succeeds.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.progress.Maximum = dwgs.Count;
                this.progress.Visibility = System.Windows.Visibility.Visible;
            }));
        }

        /// <summary>
        /// 上移当前数量
        /// </summary>
        /// <param name="dwg"></param>
        private void SetProgressCurValue(ImportDwgModel dwg)
        {
            // Adds one per finished row and scrolls the grid to that row. Because the call is
            // posted asynchronously, it may run after the loop has already moved on to later rows.
            Dispatcher.BeginInvoke(new Action(() => {
                progress.Value++;
                this.dataGrid.ScrollIntoView(dwg, this.dataGrid.Columns[0]);
            }));
        }
        /// <summary>
        /// 关闭
        /// </summary>
        private void HideProgressBar()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Resets the value so that the next run starts again from zero.
                this.progress.Value = 0;
                this.progress.Visibility = System.Windows.Visibility.Collapsed;
            }));
        }
        #endregion

        #region 导图功能
        /// <summary>
        /// 新线程,导图
        /// ps:线程中除重新加载datagrid外不得更改界面
        /// </summary>
        private void ImportThread()
        {
            // Runs on a worker thread. Each row goes through the check, then the copy,
            // registration and upload, then the reference record. dwgFileId is a single variable
            // that DoImport overwrites for each successful row.
            try
            {
                if (dwgs == null) return;
                this.ShowProgressBar();

                string dwgFileId = "";
                foreach (var dwg in dwgs)
                {
                    try
                    {
                        // Rows already imported are skipped, so pressing OK again retries only the
                        // rows that failed.
                        if (dwg.IsOK == true) continue;
                        if (!this.DwgFileInvalidCheck(dwg)) continue;
                        // A failed DoImport skips the rest of the row, so a row never reaches
                        // SaveLocalRefInfo with an ID left over from an earlier row.
                        if (!this.DoImport(dwg, ref dwgFileId)) continue;
                        // Failures here are reported through ExceptionExport and do not change the
                        // row, which the upload has already marked IsOK.
                        this.SaveLocalRefInfo(dwg, dwgFileId);
                        Thread.Sleep(100);
                        SetProgressCurValue(dwg);
                    }
                    catch (Exception e)
                    {
                        // An exception from any step is shown on its row, and the loop continues
                        // with the next file.
                        dwg.SetErrInfo(e.Message);
                    }
                }
                this.HideProgressBar();
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Runs even when setup throws, so OK is enabled again after every run.
                Dispatcher.BeginInvoke(new Action(() => this.btnOK.IsEnabled = true));
            }
        }

        /// <summary>
        /// dwg文件非法性检查
        /// </summary>
        /// <param name="dwg"></param>
        private bool DwgFileInvalidCheck(ImportDwgModel dwg)
        {
            // Item1 null means the version could not be read, and Item2 then holds the reason.
            // Item1 true means the file was saved by a newer version than the running AutoCAD, and
            // it is rejected.
            var dwgVersionInfo = AcDocumentTools.IsDwgVersionHigherThanCurrent(dwg.OldFullName);
            if (dwgVersionInfo.Item1 == null)
            {
                dwg.SetErrInfo(dwgVersionInfo.Item2);
                return false;
            }
            else if (dwgVersionInfo.Item1 == true)
            {
                dwg.SetErrInfo(MessageConstant.MESSAGE_I_039);
                return false;
            }
            // Rejects a source file that already sits in the target folder.
            if (this.workSpaceDwgPath == dwg.PathName)
            {
                dwg.SetErrInfo(MessageConstant.MESSAGE_E_277);
                return false;
            }
            // Rejects a name that already exists in the target folder, so an existing workspace
            // file is never overwritten.
            if (File.Exists(this.workSpaceDwgPath + dwg.NewName))
            {
                dwg.SetErrInfo(MessageConstant.MESSAGE_E_014);
                return false;
            }
            if (!FileUtil.IsValidFileName(dwg.NewName, out string errorInfo))
            {
                dwg.SetErrInfo(errorInfo);
                return false;
            }
            // 如果文件只读则先修改成非只读
            if (FileUtil.IsFileReadOnly(dwg.OldFullName))
            {
                var isChangeToNotReadOnly = FileUtil.RemoveFileReadOnly(dwg.OldFullName);
                // This is the only check that changes the source file. It runs last, so a file
                // rejected earlier keeps its read-only attribute.
                if (!isChangeToNotReadOnly.Item1)
                {
                    dwg.SetErrInfo($"只读属性移除失败,Err={isChangeToNotReadOnly.Item2}");
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// 保存本地参考信息
        /// </summary>
        /// <param name="dwg"></param>
        /// <param name="dwgFileId"></param>
        /// <returns></returns>
        private bool SaveLocalRefInfo(ImportDwgModel dwg, String dwgFileId)
        {
            try
            {
                // The MD5 is taken from the copy in the workspace, not from the source file.
                var md5 = FileUtil.GetFileMD5(this.workSpaceDwgPath + dwg.NewName);
                // Sends a one-entry list with the server file ID and hash, keyed by project and
                // packet. Any exception is reported and turned into false.
                RefRelationManage refRelationManage = new RefRelationManage();
                List<RefMainDrawData> refMains = new List<RefMainDrawData>();
                RefMainDrawData refMain = new RefMainDrawData();
                refMain.dwgFileId = dwgFileId;
                refMain.md5 = md5;
                refMains.Add(refMain);
                refRelationManage.insertOrUpdateRefRelation(this.projectInfo.Projectid, this.projectInfo.ProjectPacket.projectPacketId, refMains);
                return true;
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
                return false;
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return false;
            }
        }
        /// <summary>
        /// 导入并上传图纸
        /// </summary>
        /// <param name="dwg"></param>
        /// <param name="dwgFileId"></param>
        /// <returns></returns>
        private bool DoImport(ImportDwgModel dwg, ref string dwgFileId)
        {
            // Works in two stages: copy and register, then upload. The finally block also runs
            // when an exception escapes, cleaning up before the exception reaches ImportThread's
            // per-row catch.
            Tuple<bool, string, string> res = null;
            try
            {
                res = this.ImportDwgToLocalProjectPathAndDb(dwg);
                if (!res.Item1) return false;
                if (!this.UploadDwgToNas(dwg, res.Item2, res.Item3)) return false;
            }
            finally
            {
                // A row that was not imported takes back its copy and its server record, so a
                // retry is not rejected as an existing file.
                if (dwg.IsOK != true)
                {
                    FileUtil.DeleteFile(this.workSpaceDwgPath + dwg.NewName);
                    // Item1 true means a database record was created, so it is deleted by the ID
                    // in Item2.
                    if (res != null && res.Item1) new CreateDWGModel().DeleteDwgFileInfoByDwgFileID(res.Item2);
                }
            }
            // Reached only when both stages succeed. The server ID is handed back for
            // SaveLocalRefInfo, and any earlier error text is cleared.
            dwgFileId = res.Item2;
            dwg.ErrInfo = null;
            return true;
        }

        /// <summary>
        /// 保存文件至本地，并更新数据库信息
        /// </summary>
        /// <param name="dwg"></param>
        private Tuple<bool, string, string> ImportDwgToLocalProjectPathAndDb(ImportDwgModel dwg)
        {
            // Returns (success, server file ID, returnWord). Item3 is passed on as
            // UploadDwgToNas's dwgFileDetailId.
            CreateDWGModel model = new CreateDWGModel();
            // The copy happens before the database call; DoImport removes it when registration
            // fails.
            if (!model.CreateDwgFile(dwg.OldFullName, this.workSpaceDwgPath, dwg.NewName))
            {
                dwg.ErrInfo = "dwg文件复制失败";
                return new Tuple<bool, string, string>(false, null, null);
            }

            // Request fields for the new record. A new file is registered as version "1" with
            // temporary version "0", which matches the GetServerDwgFileName(dwgFileID, 1, 0) name
            // used for the upload.
            Hashtable hash = new Hashtable();
            hash.Add("projectId", this.projectInfo.Projectid);
            hash.Add("projectPacketId", this.projectInfo.ProjectPacket.projectPacketId);
            hash.Add("projectPacketName", this.projectInfo.ProjectPacket.projectPacketName);
            hash.Add("projectSubitemId", this.projectInfo.CurSubitem.projectSubitemId);
            hash.Add("projectSubitemName", this.projectInfo.CurSubitem.projectSubitemName);
            hash.Add("specialtyCode", this.CurSpecialty.specialtyCode);
            hash.Add("specialtyName", this.CurSpecialty.specialtyName);
            hash.Add("designerUserId", ApplicationVariable.userInfo.OBJ.userId);
            hash.Add("designerUserName", ApplicationVariable.userInfo.OBJ.userName);
            hash.Add("dwgFileName", dwg.NewName);
            hash.Add("dwgFileVer", "1");
            hash.Add("dwgFileTmpVer", "0");
            var url = CommonUtil.GetServerDwgFileUrl(this.projectInfo.Projectid,
                this.projectInfo.ProjectPacket.projectPacketId,
                this.projectInfo.CurSubitem.projectSubitemId,
                this.CurSpecialty.specialtyCode
                );
            hash.Add("dwgServerUrl", url.Substring(24));
            hash.Add("dwgFileType", "0");
            hash.Add("dwgProofreadFlag", "0");
            hash.Add("dwgFinishedFlag", "0");
            // The timestamp and MD5 are read from the copy that was just written, not from the
            // source file.
            hash.Add("dwgFileUpdateTime", File.GetLastWriteTime(this.workSpaceDwgPath + dwg.NewName).ToString("yyyy-MM-dd HH:mm:ss"));
            hash.Add("subitemType", this.projectInfo.CurSubitem.subitemType);
            hash.Add("partsFlag", dwg.ImportDrawType.GetHashCode());
            hash.Add("md5", FileUtil.GetFileMD5(this.workSpaceDwgPath + dwg.NewName));

            String id = "";
            string returnWord = "";
            // The ID and returnWord come back through ref parameters, not a return value, so
            // success is judged only by the ID that follows.
            model.CreateDwgFileToDB(hash, ApplicationVariable.tokenInfo.access_token, ref id,ref returnWord);
            // A null, empty or "0" ID counts as a failed registration.
            if (id == null || id.Equals("") || id.Equals("0"))
            {
                // Raises an alert on the UI thread, once per failing row.
                Dispatcher.Invoke(new Action(() => Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(MessageConstant.MESSAGE_E_012)));
                dwg.ErrInfo = "dwg文件信息入库失败";
                return new Tuple<bool, string, string>(false, null, null);
            }
            return new Tuple<bool, string, string>(true, id, returnWord);
        }

        /// <summary>
        /// 将图纸上传到nas
        /// </summary>
        /// <param name="dwg"></param>
        /// <param name="dwgFileID"></param>
        /// <param name="dwgFileDetailId"></param>
        private bool UploadDwgToNas(ImportDwgModel dwg, string dwgFileID, string dwgFileDetailId)
        {
            // Uploads the local copy to the same server folder URL that was registered. The file
            // name is built from the new ID, version 1 and temporary version 0.
            UtilModel utilModel = new UtilModel();
            var url = CommonUtil.GetServerDwgFileUrl(this.projectInfo.Projectid,
                this.projectInfo.ProjectPacket.projectPacketId,
                this.projectInfo.CurSubitem.projectSubitemId, 
                this.CurSpecialty.specialtyCode
                );

            bool uploadResult = utilModel.UploadDwgFile(url, CommonUtil.GetServerDwgFileName(dwgFileID, 1, 0), this.workSpaceDwgPath + dwg.NewName);
            if (!uploadResult)
            {
                dwg.SetErrInfo(MessageConstant.MESSAGE_I_004);
                return false;
            }
            // This is the only place a row becomes IsOK. DoImport's cleanup and ImportThread's
            // skip both depend on it.
            dwg.IsOK = true;
            return true;
        }
        #endregion

        #region 控件事件
        /// <summary>
        /// Resets every row's NewName to the source file's name, then widens the window and shows
        /// the rename column. With no rows it returns early and the column stays hidden, which is
        /// why Unchecked checks visibility first.
        /// </summary>
        private void CkbRename_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dwgs == null || this.dwgs.Count == 0) return;

                foreach (ImportDwgModel dwg in dwgs)
                {
                    dwg.NewName = Path.GetFileName(dwg.OldFullName);

                }
                this.Width += 300;
                this.dataGrid.Columns[indexOfRenameCol].Visibility = Visibility.Visible;
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void CkbRename_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a column that Checked showed (and widened the window for) is hidden again,
                // so the width stays balanced.
                if (this.dataGrid.Columns[indexOfRenameCol].Visibility != Visibility.Visible) return;
                this.HideRenameCol();
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancelling the dialog keeps the current list. Confirming replaces it completely,
                // dropping earlier results and IsOK flags.
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Multiselect = true;//支持多文件选择
                dialog.Filter = "dwg文件|*.dwg";
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.dwgs = new ObservableCollection<ImportDwgModel>();
                    foreach (string temp in dialog.FileNames)
                    {
                        // Each row starts with the window's draw type as its part flag.
                        this.dwgs.Add(new ImportDwgModel(temp, this.drawType));
                    }
                    this.dataGrid.ItemsSource = dwgs;
                    this.btnOK.IsEnabled = true;
                }
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs on the UI thread before the worker starts, because it reads the ComboBox.
                this.GetSelectedSpecialCode();
                // Runs on a separate thread so the UI stays responsive; OK is disabled until the
                // run ends, so a second click cannot start a second run over the same list.
                this.btnOK.IsEnabled = false;
                var importThread = new Thread(new ThreadStart(this.ImportThread));
                importThread.Start();
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 设置零件标识
        /// </summary>
        private void ckbAllPartFlag_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dwgs == null) return;
                foreach (ImportDwgModel dwg in dwgs)
                {
                    dwg.ImportDrawType = ImportDrawType.Parts;
                }
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 取消零件标识
        /// </summary>
        private void ckbAllPartFlag_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dwgs == null) return;
                foreach (ImportDwgModel dwg in dwgs)
                {
                    dwg.ImportDrawType = ImportDrawType.NotParts;
                }
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void btnCancl_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }

    /// <summary>
    /// 装配图参考转换状态装换器
    /// </summary>
    public class ImportStausToImgConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null) return null;
                bool con = (bool)value;
                if (con)
                {
                    return CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_CORRECT);
                }
                return CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_ERROR);
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
                return null;
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return null;
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 零件种类装换器
    /// </summary>
    public class PartFlagToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                int partFlag = (int)value;
                return partFlag == (int)ImportDrawType.Parts;
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
                return false;
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return (bool)value ? (int)ImportDrawType.Parts : (int)ImportDrawType.NotParts;
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
                return (int)ImportDrawType.NotParts;
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return (int)ImportDrawType.NotParts;
            }
        }
    }
}
