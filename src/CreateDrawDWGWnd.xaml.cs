/*
 * Lets the user build a list of new drawing files, each tied to a specialty and a template, and
 * checks that list before the dialog closes with a true result. The caller fills the public fields
 * (specialty codes and names, project and package ids, existing files) before showing the window,
 * and Window_Loaded turns them into the specialty combo, the template combo and the source-file
 * list. Each Add click or double-click appends a NewDrawFileInfo row to fileList, which is bound
 * to the grid where names can be edited and rows deleted. Confirm runs the name checks, one of
 * them a server query, and GetFileList then hands the same collection back to the caller. Handlers
 * log failures through ExceptionUtil instead of letting them escape, wrapping a WebException in
 * BaseException first.
 */
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Data;

namespace TorraLix
{
    /// <summary>
    /// CreateDrawDWGWnd.xaml 的交互逻辑
    /// </summary>
    public partial class CreateDrawDWGWnd : Window
    {
        /// <summary>
        /// Parallel arrays filled by the caller: spNames[i] is the text shown for code spCodes[i].
        /// initSpecialtyTable reads both at the same index, so spNames must hold at least as many
        /// entries as spCodes.
        /// </summary>
        public String[] spCodes = null;
        public String[] spNames = null;
        /// <summary>
        /// projectid and packageid are sent with the names to GetAllowCreateFileNames when
        /// FileNameIsLegal checks them against the server.
        /// </summary>
        public String projectid = null;
        public String packageid = null;
        public String subitemid = null;

        /// <summary>
        /// Existing files offered as sources for copy-based rows. It is read only by
        /// InitListFileListBox, which runs from Window_Loaded, so it must be set before the window
        /// loads.
        /// </summary>
        public List<DesignAreaFile> curFileList = null;
        /// <summary>
        /// Rows the user is building. It is bound to dataGrid in Window_Loaded and GetFileList
        /// returns this same instance, so edits made in the grid are exactly what the caller
        /// receives.
        /// </summary>
        private ObservableCollection<NewDrawFileInfo> fileList = new ObservableCollection<NewDrawFileInfo>();

        public String selectSpecialtyCode = null; // 专业code
        public String selectSpecialtyName = null; // 专业name
        public String newFileName = null; // 新建文件名
        public String templateFileName = null; // 模板文件名
        public String partsFlag = null; // 创建构件文件标识

        /// <summary>
        /// Any failure while building the XAML is logged rather than thrown, so the constructor
        /// still returns a window object to the caller.
        /// </summary>
        public CreateDrawDWGWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception e)
            {
                ExceptionUtil.ExceptionExport(e);
            }
        }
        /// <summary>
        /// Fills the source list with a new list holding curFileList's items, so the list box never
        /// holds the caller's list; null or empty input gives an empty box. dwgFileName serves as
        /// both the shown text and the SelectedValue.
        /// </summary>
        private void InitListFileListBox()
        {
            List<DesignAreaFile> fileItemList = new List<DesignAreaFile>();
            if (curFileList != null && curFileList.Count > 0)
            {
                foreach (DesignAreaFile da in curFileList)
                {
                    fileItemList.Add(da);
                }
            }
            FilelistBox.ItemsSource = fileItemList;
            FilelistBox.DisplayMemberPath = "dwgFileName";
            FilelistBox.SelectedValuePath = "dwgFileName";
        }
        /// <summary>
        /// Confirm may close the dialog only when every stage in FileNameIsLegal passes.
        /// </summary>
        private bool AllowClose()
        {
            return this.FileNameIsLegal();
        }
        /// <summary>
        /// 检验文件名是否合法
        /// </summary>
        /// <returns></returns>
        private bool FileNameIsLegal()
        {
            // Stages run in order and stop at the first failure: empty list, blank names,
            // duplicates within the list, then names already used on the server. Only the last
            // stage needs the network, and it runs only when the earlier ones pass.
            bool isClose = true;
            if (fileList.Count == 0)
            {
                MessageBox.Show(MessageConstant.MESSAGE_I_248);
                return false;
            }

            // Names are trimmed in place, so the grid and the caller see the trimmed values
            // afterwards, and " a " and "a" count as duplicates below.
            foreach (NewDrawFileInfo ndfi in fileList)
            {
                string tmpNewFileName = CommonUtil.Trim(ndfi.drawDwgFileName);
                ndfi.drawDwgFileName = tmpNewFileName;

               
            }

            // 文件名称非空检查
            bool isNullable = false;
            foreach (NewDrawFileInfo ndfi in fileList)
            {
                String n = ndfi.drawDwgFileName;
                // A name made only of spaces is empty after trimming and is rejected here.
                if (n.Length == 0)
                {
                    isNullable = true;
                    isClose = false;
                    break;
                }
            }
            if (isNullable)
            {
                MessageBox.Show(MessageConstant.MESSAGE_I_006);
            }
            else
            {
                // 本地重复文件名检查
                List<String> newFileNameList = new List<String>();
                foreach (NewDrawFileInfo ndfi in fileList)
                {
                    String n = ndfi.drawDwgFileName;
                    // List.IndexOf compares names exactly and case-sensitively, so "A" and "a"
                    // both pass this check.
                    if (newFileNameList.IndexOf(n) >= 0)
                    {
                        MessageBox.Show("文件名重复：" + n);
                        isClose = false;
                        break;
                    }
                    newFileNameList.Add(n);
                }
            }
            if (isClose)
            {
                // 面板重复文件名检查
                List<String> checkFileNameList = new List<String>();
                foreach (NewDrawFileInfo ndfi in fileList)
                {
                    checkFileNameList.Add(ndfi.drawDwgFileName);
                }
                try
                {
                    ProjectModel model = new ProjectModel();
                    AllowCreateFileNameResultRequestData data = model.GetAllowCreateFileNames(this.projectid, this.packageid, checkFileNameList);
                    // If the reply is missing or its code is not OK, the names are not checked and
                    // the dialog stays open, as when the server cannot be reached.
                    if (data != null && data.data != null && CommonConstant.REQ_STATUS_CODE_OK.Equals(data.code))
                    {
                        List<AllowCreateFileNameResultData> sFileList = data.data.LIST;
                        if (sFileList != null && sFileList.Count > 0)
                        {
                            foreach (NewDrawFileInfo ndfi in fileList)
                            {
                                // Matching is by exact name. A row the reply does not mention
                                // keeps the isUsed value it already had, which may come from an
                                // earlier Confirm click.
                                AllowCreateFileNameResultData node = this.GetNodeByName(sFileList, ndfi.drawDwgFileName);
                                if (node != null)
                                {
                                    ndfi.isUsed = node.bused;
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new Exception(MessageConstant.MESSAGE_I_213);
                    }
                    // Collects every used name into one message. For used names A and B the text
                    // becomes a line break and A, then a comma, a line break and B, so each name
                    // sits on its own line.
                    string usedFiles = "";
                    foreach (NewDrawFileInfo ndfi in fileList)
                    {
                        if (ndfi.isUsed == false)
                        {
                            continue;
                        }
                        isClose = false;
                        if (usedFiles.Length == 0)
                        {
                            usedFiles = "\r\n" + ndfi.drawDwgFileName;
                        }
                        else
                        {
                            usedFiles = usedFiles + ",\r\n" + ndfi.drawDwgFileName;
                        }
                    }
                    if (usedFiles.Length > 0)
                    {
                        MessageBox.Show("文件名已存在不允许重复使用：" + usedFiles);
                    }
                }
                catch
                {
                    isClose = false;
                    MessageBox.Show(MessageConstant.MESSAGE_I_213);
                }
            }
            return isClose;
        }

        /// <summary>
        /// Appends one row to fileList with a fresh GUID as fileID and ".dwg" as the extension.
        /// Callers pass operateType 0 with the chosen source file and its base name, or operateType
        /// 1 with no source file and an empty name that the user must fill in before Confirm
        /// accepts it.
        /// </summary>
        private void CreateNewFile(String fileName, String sourceFile, String specialtyCode, int operateType, DesignAreaFile data, String template)
        {
            NewDrawFileInfo ndfi = new NewDrawFileInfo();
            ndfi.drawDwgFileName = fileName;
            ndfi.expandName = ".dwg";
            ndfi.operateType = operateType;
            ndfi.sourceFile = sourceFile;
            ndfi.specialtyCode = specialtyCode;
            ndfi.fileID = Guid.NewGuid().ToString();
            ndfi.data = data;
            ndfi.template = template;
            fileList.Add(ndfi);
            // Count - 1 is the index of the row just added, so the new row becomes the selected
            // one.
            dataGrid.SelectedIndex = fileList.Count - 1;
        }

        /// <summary>
        /// 根据文件名在文件列表中查找同名节点
        /// 如果存在  返回该节点
        /// 如果不存在  返回null
        /// </summary>
        /// <param name="fileList"> 文件列表 </param>
        /// <param name="fileName"> 文件名 </param>
        /// <returns></returns>
        private AllowCreateFileNameResultData GetNodeByName(List<AllowCreateFileNameResultData> fileList, String fileName)
        {
            AllowCreateFileNameResultData obj = null;
            foreach (AllowCreateFileNameResultData ftri in fileList)
            {
                // fileName is the receiver here, so an entry whose dwgFileName is null compares
                // false instead of throwing.
                if (fileName.Equals(ftri.dwgFileName))
                {
                    obj = ftri;
                    break;
                }
            }
            return obj;
        }

        /// <summary>
        /// 初始化专业列表
        /// </summary>
        /// <returns></returns>
        private DataTable initSpecialtyTable()
        {
            // Builds one row per specialty with columns spCode and spName, which Window_Loaded
            // binds as the combo's value and display paths.
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("spCode", typeof(String)));
            dt.Columns.Add(new DataColumn("spName", typeof(String)));
            // A null spCodes throws here. Window_Loaded catches and logs the exception, so the
            // specialty combo stays empty and the later loading steps are skipped.
            int spSize = spCodes.Length;
            for (int i = 0; i < spSize; i++)
            {
                DataRow row = dt.NewRow();
                row["spCode"] = spCodes[i];
                row["spName"] = spNames[i];
                dt.Rows.Add(row);
            }
            return dt;
        }

        private DataTable initTemplateTable(List<TemplateInfo> lsttemplate)
        {
            // Each row pairs a template's file name with its server path. The combo binds only
            // fileName, as both text and value.
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("fileName", typeof(String)));
            dt.Columns.Add(new DataColumn("filePath", typeof(String)));
            foreach (TemplateInfo tpl in lsttemplate)
            {
                DataRow row = dt.NewRow();
                row["fileName"] = tpl.templateFileName;
                row["filePath"] = tpl.serverPath;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// A specialty change clears the template combo and reloads it. confirmButton comes back on
        /// only if the reload finds templates.
        /// </summary>
        private void specialtyListcomboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            templeteListcomboBox.ItemsSource = null;
            initTemplateComboBox();
        }
        /// <summary>
        /// 复制模版文件列表
        /// </summary>
        /// <returns></returns>
        private List<TemplateInfo> CopyTemplateInfoList(List<TemplateInfo> lsttemplate)
        {
            // Returns a new list holding the same TemplateInfo objects; null or empty input gives
            // an empty list.
            List<TemplateInfo> myList = new List<TemplateInfo>();
            if (lsttemplate != null && lsttemplate.Count > 0)
            {
                foreach (TemplateInfo tpl in lsttemplate)
                {
                    myList.Add(tpl);
                }
            }
            return myList;
        }

        private void initTemplateComboBox()
        {
            // This local array hides the spCodes field and holds only TEMPLATE_SPALL_CODE, so the
            // templates requested are the same whichever specialty is selected.
            String[] spCodes = new String[1];
            spCodes[0] = CommonConstant.TEMPLATE_SPALL_CODE;
            CreateDWGModel model = new CreateDWGModel();
            // The returned table is keyed by code, and the entry for TEMPLATE_SPALL_CODE is cast
            // to List<TemplateInfo>.
            Hashtable ht = model.getTemplateListBySPCodes(spCodes, ApplicationVariable.tokenInfo.access_token);
            if (ht.ContainsKey(spCodes[0]))
            {
                List<TemplateInfo> lsttemplate = (List<TemplateInfo>)ht[spCodes[0]];
                if (lsttemplate != null && lsttemplate.Count > 0)
                {
                    List<TemplateInfo> myList = CopyTemplateInfoList(lsttemplate);
                    DataTable ds = initTemplateTable(myList);
                    templeteListcomboBox.ItemsSource = ds.DefaultView;
                    templeteListcomboBox.DisplayMemberPath = "fileName";
                    templeteListcomboBox.SelectedValuePath = "fileName";
                    // Preselecting the first template gives button_Click a template name to append
                    // to the local template folder path.
                    templeteListcomboBox.SelectedIndex = 0;
                    confirmButton.IsEnabled = true;
                }
                else
                {
                    // With no templates Confirm stays disabled, so the dialog can only be
                    // cancelled until a reload finds some.
                    confirmButton.IsEnabled = false;
                }
            }
            else
            {
                confirmButton.IsEnabled = false;
            }
        }


        /// <summary>
        /// DialogResult is set to true only after every check passes. Otherwise the dialog stays
        /// open and the user's rows are kept.
        /// </summary>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (AllowClose())
                {
                    this.DialogResult = true;
                    this.Close();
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

        private void dataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                // Row headers are 1-based: the row at index 0 shows 1.
                e.Row.Header = e.Row.GetIndex() + 1;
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
        /// Builds the template path by appending the selected template name to the local standard
        /// template folder, then adds one row. If "use file" is checked but nothing is selected in
        /// the list, no row is added and no message is shown.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String lsPath = CommonUtil.GetLocalStandardTemplatePath() + CommonUtil.objToStr(this.templeteListcomboBox.SelectedValue);
                String specialtyCode = CommonUtil.objToStr(this.specialtyListcomboBox.SelectedValue);
                // A specialty must be chosen before any row is added; the double-click path
                // applies the same check.
                if (specialtyCode.Trim().Length == 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_247);
                    return;
                }
                if (rbUseFile.IsChecked == true)
                {
                    if (FilelistBox.SelectedIndex >= 0)
                    {
                        DesignAreaFile item = FilelistBox.SelectedItem as DesignAreaFile;
                        // The new name defaults to the source file's name without its extension.
                        CreateNewFile(FileUtil.GetFileNameWithoutExtension(item.dwgFileName), lsPath, specialtyCode, 0, item, lsPath);
                    }
                }
                else
                {
                    // Blank row: empty name, no source DesignAreaFile and operateType 1, with the
                    // template path as both source and template.
                    CreateNewFile("", lsPath, specialtyCode, 1, null, lsPath);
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
        /// The two radio buttons switch the source list on or off. A disabled list box gets no
        /// double-clicks, so FilelistBox_MouseDoubleClick can add rows only in "use file" mode.
        /// </summary>
        private void rbUseFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (rbUseFile.IsChecked == true)
                {
                    FilelistBox.IsEnabled = true;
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

        private void rbUnUseFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (rbUnUseFile.IsChecked == true)
                {
                    FilelistBox.IsEnabled = false;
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

        private void DeletFileNode(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes the row whose Delete button was clicked.
                int idx = fileList.IndexOf(((Button)sender).DataContext as NewDrawFileInfo);
                // IndexOf returns -1 when the clicked button's DataContext is not a row of
                // fileList, including when the cast gives null, and then nothing is removed.
                if (idx > -1)
                {
                    NewDrawFileInfo ndfi = fileList[idx];
                    fileList.Remove(ndfi);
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
        /// Order matters here: the specialty table is bound before the template combo is filled,
        /// and confirmButton starts disabled, so only initTemplateComboBox finding templates can
        /// enable it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                specialtyListcomboBox.ItemsSource = null;
                templeteListcomboBox.ItemsSource = null;
                DataTable ds = initSpecialtyTable();
                specialtyListcomboBox.ItemsSource = ds.DefaultView;
                specialtyListcomboBox.DisplayMemberPath = "spName";
                specialtyListcomboBox.SelectedValuePath = "spCode";
                specialtyListcomboBox.SelectedIndex = 0;
                confirmButton.IsEnabled = false;
                initTemplateComboBox();
                // Binding the ObservableCollection makes rows that are added or removed later
                // appear in the grid without rebinding.
                dataGrid.ItemsSource = fileList;
                this.InitListFileListBox();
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
        /// A double-click adds a copy-based row for the clicked file, with the same specialty check
        /// and path building as button_Click.
        /// </summary>
        private void FilelistBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListBox listBox = sender as ListBox;
                if (listBox != null && listBox.SelectedItem != null)
                {
                    String specialtyCode = CommonUtil.objToStr(this.specialtyListcomboBox.SelectedValue);
                    if (specialtyCode.Trim().Length == 0)
                    {
                        MessageBox.Show(MessageConstant.MESSAGE_I_247);
                        return;
                    }
                    String lsPath = CommonUtil.GetLocalStandardTemplatePath() + CommonUtil.objToStr(this.templeteListcomboBox.SelectedValue);
                    DesignAreaFile item = listBox.SelectedItem as DesignAreaFile;
                    CreateNewFile(FileUtil.GetFileNameWithoutExtension(item.dwgFileName), lsPath, specialtyCode, 0, item, lsPath);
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

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DialogResult false tells the code that opened the dialog that it ended without
                // confirmation.
                this.DialogResult = false;
                this.Close();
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


        private void Window_Initialized(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Returns the live collection, not a copy, so the caller sees names as trimmed and isUsed
        /// values as set by the last check.
        /// </summary>
        public ObservableCollection<NewDrawFileInfo> GetFileList()
        {
            try
            {
                return fileList;
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
                return new ObservableCollection<NewDrawFileInfo>();
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return new ObservableCollection<NewDrawFileInfo>();
            }
        }
    }
}
