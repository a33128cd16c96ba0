/*
 * Shows a batch-operation result list, stored as JSON in a file, in a DataGrid, and opens that
 * same file as text on request. SetFileName keeps the path and, when it is not blank, runs Init.
 * Init checks that the file exists and probes whether it can be opened read-write, then reads the
 * whole file, deserializes it into BindDWGResultInfo items and binds them to the grid.
 * DataGrid_LoadRow shades each row by whether it carries an error. Init reports failures in a
 * message box; every other method passes them to ExceptionUtil.ExceptionExport, wrapping
 * WebException in BaseException first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using CDCD_JasonSerielData;
using CDCS_Util;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CDCS_Static;

namespace TorraLix
{
    /// <summary>
    /// BatchOperateResultWnd.xaml 的交互逻辑
    /// </summary>
    public partial class BatchOperateResultWnd : Window
    {

        /// <summary>
        /// _lopen returns -1 on failure, so its int result is wrapped in an IntPtr and compared
        /// against this value.
        /// </summary>
        public readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        //自定义文件名
        private string fileName = "";


        /// <summary>
        /// Exceptions from InitializeComponent are exported rather than rethrown, so the window is
        /// still constructed even if its content failed to load.
        /// </summary>
        public BatchOperateResultWnd()
        {
            try
            {
                InitializeComponent();

            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }


        /// <summary>
        /// 设置标题
        /// </summary>
        /// <param name="value"></param>
        public void SetTitile(string value)
        {
            try
            {
                this.Title = value;

            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// A blank or whitespace-only value is still stored, but Init is skipped, so the grid keeps
        /// whatever it showed before.
        /// </summary>
        public void SetFileName(string value)
        {
            try
            {
                fileName = value;

                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    Init();
                }
            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void Init()
        {

            try
            {


                // A missing file shows a message and returns before the grid is touched.
                if (!File.Exists(fileName))
                {
                    MessageBox.Show("文件不存在!");
                    return;
                }

                // The handle only serves as a probe: with read-write access and no share denial,
                // the open fails when another process holds the file in a way that blocks
                // read-write access. It is closed right after the check.
                IntPtr vHandle = new IntPtr(_lopen(@fileName, OF_READWRITE | OF_SHARE_DENY_NONE));

                if (vHandle == HFILE_ERROR)
                {
                    MessageBox.Show("文件被占用！");
                    CloseHandle(vHandle);
                    return;
                }

                //关闭文件
                CloseHandle(vHandle);

                // Malformed JSON throws inside this block and ends up in the catch below; a JSON
                // null yields a null list and an empty grid.
                using (FileStream stream = File.OpenRead(fileName))
                {
                    stream.Position = 0;
                    StreamReader sr = new StreamReader(stream);
                    string strTmp = sr.ReadToEnd();

                    List<BindDWGResultInfo> dataList = JsonConvert.DeserializeObject<List<BindDWGResultInfo>>(strTmp);

                    // Clearing the source first drops the old binding before the newly
                    // deserialized list is assigned.
                    BatchOperateResultDataGrid.ItemsSource = null;

                    BatchOperateResultDataGrid.ItemsSource = dataList;
                  


                }



            }
            catch (Exception ex)
            {
                // MessageBox.Show takes the text first and the caption second, so here the
                // exception message is the body and "出现异常" is the title.
                System.Windows.MessageBox.Show(string.Format("{0}", ex.Message), "出现异常");
            }


        }

        /// <summary>
        /// 显示日志文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void showlogButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Uses whatever path SetFileName stored, which is an empty string if it was never
                // called.
                OpenTxtFileWindow otfw = new OpenTxtFileWindow(fileName);

                otfw.Show();

            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }


        }


        /// <summary>
        /// Imported Win32 call; it returns a file handle as an int, or -1 if the open fails.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "_lopen")]

       public static extern int _lopen(string lpPathName, int iReadWrite);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
        public static extern bool CloseHandle(IntPtr hObject);


        /* OpenFile() Flags */


		public const int OF_READWRITE = 2;
		/// <summary>
		/// Win32 OpenFile flags: 2 asks for read-write access and 0x40 denies no sharing to other
		/// openers.
		/// </summary>
		public const int OF_SHARE_DENY_NONE = 0x40;



		/// <summary>
		/// Rows are grey when errorInfo is set and white otherwise; items that are not
		/// BindDWGResultInfo keep the default background.
		/// </summary>
		private void DataGrid_LoadRow(object sender, DataGridRowEventArgs e)
        {
            try
            {

                DataGridRow row = e.Row;
                if (row == null) return;

                BindDWGResultInfo node = e.Row.Item as BindDWGResultInfo;

                if (node == null) return;


                if (!string.IsNullOrEmpty(node.errorInfo))
                {
                    // Each branch sets the background explicitly, so a row container that is
                    // reused for another item does not keep the previous colour.
                    row.Background = new SolidColorBrush(Colors.LightGray);

                }
                else
                {
                    row.Background = new SolidColorBrush(Colors.White);
                }




            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }


        /// <summary>
        /// Only closes the window; nothing is saved or returned to the caller.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();

            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 设置显示datagrid的list
        /// </summary>
        /// <param name="dataList"></param>
        public void SetDataGridDataSource(List<BindDWGResultInfo> dataList)
        {


        }

    }
}
