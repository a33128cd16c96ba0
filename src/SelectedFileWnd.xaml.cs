/*
 * A WPF dialog lets the user pick a .dwg source file, edit the target file name, choose a
 * specialty and set a parts flag; the caller reads the choices from public members once
 * DialogResult is true. The caller must fill the parallel arrays spCodes and spNames before the
 * window loads, because Window_Loaded builds the specialty list from them through
 * initSpecialtyTable. The confirm button starts disabled and is enabled after a file has been
 * chosen. Confirming checks again that the file is not in use and that the target name ends in
 * .dwg.
 */
#region using 语句

using CDCS_Util;
using System;
using System.Data;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

#endregion using 语句

namespace TorraLix
{
    /// <summary>
    /// SelectedFileWnd.xaml 的交互逻辑
    /// </summary>

    ///////////////////////////////////////////////////////
    /// 功 能：选择文件窗口
    ///////////////////////////////////////////////////////

    public partial class SelectedFileWnd : Window
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isPartsType">拆图参数</param>
        public SelectedFileWnd(bool isPartsType = false)
        {
            // Every handler in this class follows the same pattern: a WebException is wrapped with
            // ERROR_CODE.NetWorkError, other exceptions are passed to
            // ExceptionUtil.ExceptionExport, and neither is rethrown.
            try
            {
                InitializeComponent();
                IsPartsType = isPartsType;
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

        //所专业代码
        public string[] spCodes;
        //所专业
        public string[] spNames;
        //所选择的专业
        public string selectSpecialtyCode;
        public string selectSpecialtyName;
        /// <summary>
        /// Full path of the chosen file; only btnFileSelect_Click sets it, so it stays null until a
        /// file is picked.
        /// </summary>
        public string SourceFileFullName;
        /// <summary>
        /// 取源文件名（不含目录）
        /// </summary>
        /// <returns></returns>
        public string SourceFileName
        {
            // Path.GetFileName returns null for a null path, so this is null before any selection.
            get { return System.IO.Path.GetFileName(SourceFileFullName); }
        }

        /// <summary>
        /// 目标文件名
        /// </summary>
        public string TargetFileName
        {
            // Starts as the picked file's name, but the user may edit it, so it can differ from
            // SourceFileName.
            get { return fileNameTextBox.Text; }
        }

        /// <summary>
        /// 是否拆图类型
        /// </summary>
        public bool IsPartsType { get; set; }


        /// <summary>
        /// 拆图类型标志
        /// </summary>
        public string partsFlag;

        /// <summary>
        /// 取消按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false; //dialog的返回结果
            this.Close();      //关闭窗口
        }

        /// <summary>
        /// 确定按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checked again here because the file may have been opened after it was selected;
                // the message box leaves the dialog open.
                if (FileUtil.IsFileInUse(this.SourceFileFullName))
                {
                    MessageBox.Show(CDCS_Static.MessageConstant.MESSAGE_I_034);
                    return;
                }
                //判断输入的文件名是否为*.dwg
                if (!".dwg".Equals(System.IO.Path.GetExtension(this.TargetFileName), StringComparison.OrdinalIgnoreCase))
                {
                    // The extension comparison ignores case, so "plan.DWG" passes, while
                    // "plan.dwg.bak" (extension ".bak") ends up here with an inline error and the
                    // dialog stays open.
                    this.txtErrInfo.Text = CDCS_Static.MessageConstant.MESSAGE_I_035;
                    return;
                }

                // SelectedValue yields spCode because SelectedValuePath is "spCode", and Text
                // yields the displayed spName.
                selectSpecialtyCode = CommonUtil.objToStr(specialtyListcomboBox.SelectedValue);
                selectSpecialtyName = CommonUtil.objToStr(specialtyListcomboBox.Text);

                // IsChecked is a nullable bool, so an indeterminate (null) state is treated as
                // unchecked and gives "2".
                if (cbParts.IsChecked == true)
                {
                    partsFlag = "1";
                }
                else
                {
                    partsFlag = "2";
                }

                // The selected specialty and partsFlag are only set on this path, so callers
                // should read them only when ShowDialog returns true.
                this.DialogResult = true; //dialog的返回结果
                this.Close();      //关闭窗口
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
        /// 初始化所属专业下拉列表
        /// </summary>
        /// <returns>
        /// DataTable:所属专业下拉列表
        /// </returns>
        private DataTable initSpecialtyTable()
        {
            //加载所属专业下拉列表
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("spCode", typeof(string)));
            dataTable.Columns.Add(new DataColumn("spName", typeof(string)));
            // The row count comes from spCodes, so spNames must be at least as long. A null
            // spCodes throws here, and Window_Loaded's catch reports it.
            int loopCt = spCodes.Length;
            for (int i = 0; i < loopCt; i++)
            {
                DataRow dataRow = dataTable.NewRow();
                dataRow["spCode"] = spCodes[i];
                dataRow["spName"] = spNames[i];
                dataTable.Rows.Add(dataRow);
            }
            return dataTable;
        }

        /// <summary>
        /// 窗口加载事件
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //加载所属专业下拉列表
                specialtyListcomboBox.ItemsSource = null;
                DataTable specialtyTable = this.initSpecialtyTable();
                // Binding the DefaultView lets the combo box read the spName and spCode columns by
                // the paths set next.
                this.specialtyListcomboBox.ItemsSource = specialtyTable.DefaultView;
                this.specialtyListcomboBox.DisplayMemberPath = "spName";
                this.specialtyListcomboBox.SelectedValuePath = "spCode";
                this.specialtyListcomboBox.SelectedIndex = 0;
                // Stays disabled until btnFileSelect_Click sees a non-empty source path.
                this.confirmButton.IsEnabled = false;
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
        /// 文件选择按钮单击事件
        /// </summary>
        private void btnFileSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog;

                openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Multiselect = false;
                openFileDialog.Filter = "DWG文件(*.dwg)|*.dwg";
                // If the user cancels, an earlier SourceFileFullName is kept unchanged.
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.SourceFileFullName = openFileDialog.FileName;
                    // Setting Text raises fileNameTextBox_TextChanged synchronously, which may
                    // clear txtErrInfo. The in-use warning below is therefore written after it so
                    // that it is not wiped.
                    fileNameTextBox.Text = openFileDialog.SafeFileName;
                    //判断文件是否被打开
                    if (FileUtil.IsFileInUse(this.SourceFileFullName))
                    {
                        // This only warns; confirm is still enabled, and the repeated check in
                        // confirmButton_Click is what blocks it.
                        this.txtErrInfo.Text = CDCS_Static.MessageConstant.MESSAGE_I_034;
                    }
                }
                // Runs whether or not the picker was cancelled, so an earlier selection keeps
                // confirm enabled.
                if (this.SourceFileFullName != null && !this.SourceFileFullName.Equals(""))
                {
                    this.confirmButton.IsEnabled = true;
                }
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
        /// 文件名文本改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fileNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                string fileName = this.fileNameTextBox.Text;
                string errStr;
                // Runs on every keystroke. Any message set earlier, including the in-use warning,
                // is replaced by the validation error or cleared when the name is valid.
                if (!FileUtil.IsValidFileName(fileName, out errStr))
                {
                    this.txtErrInfo.Text = errStr;
                }
                else
                {
                    this.txtErrInfo.Text = null;
                }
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
