/*
 * Dialog that lists each ready local drive with its free space and returns the drive the user
 * picks. showDriveList fills listValue, keyed by drive root name, and binds that same dictionary
 * as the ListBox source, so it must run before the list shows anything. The confirm handler keeps
 * the dialog open until a row is selected, and either button ends the dialog by setting
 * DialogResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CDCS_Static;
using TorraLix.Com;
using CDCD_JasonSerielData;
using CDCS_Util;

namespace TorraLix
{
    /// <summary>
    /// SelectDriveListWnd.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectDriveListWnd : Window
    {
        private string oldLocalPath { get; set; } = "";

        /// <summary>
        /// Maps drive root names such as C:\ to display text; being the ListBox source, its
        /// enumeration order is also the row order getSelectDrive relies on.
        /// </summary>
        private Dictionary<string, string> listValue = new Dictionary<string, string>();

        public SelectDriveListWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Net.WebException ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        public void showDriveList()
        {
            // 1024^3 is 1,073,741,824 and fits in int; dividing the long byte count by it
            // truncates, so 1.9 GB free shows as 1GB and anything under 1 GB gives 0.
            var GB = 1024 * 1024 * 1024;//定义GB的计算常量
            Int64 freeSize = 0;//存储剩余空间

            try
            {
                // Appending a backslash turns a value like C: into C:\, the form DriveInfo.Name
                // uses, so the system drive is found by string equality.
                String systemDrive = Environment.GetEnvironmentVariable("systemdrive") + "\\";
                //获取本地驱动器
                DriveInfo[] fenqu = DriveInfo.GetDrives();
                String freeInfo = "";
                String specInfo = "";
                foreach (DriveInfo fq1 in fenqu)
                {//读取每个盘的信息并显示
                    // Drives that are not ready, such as an empty optical drive, are skipped
                    // because reading their free space throws.
                    if (!fq1.IsReady)
                    {
                        continue;
                    }
                    freeSize = fq1.TotalFreeSpace / GB;//计算剩余空间大小，以GB为单位
                    specInfo = "";
                    if (fq1.Name.Equals(systemDrive))
                    {
                        specInfo = "(系统盘)";
                    }
                    if (freeSize == 0)
                    {
                        freeInfo = "可用空间小于1GB";
                    }
                    else
                    {
                        freeInfo =  "可用空间:" + freeSize.ToString() + "GB";
                    }
                    // Dictionary.Add throws on a key already present; the catch below then shows
                    // the message and ends the loop, keeping the drives added so far.
                    listValue.Add(fq1.Name,specInfo + freeInfo);
                }
            }
            catch (Exception ex)
            {
                ExceptionExport(ex);
            }
            
            // Bound outside the try so whatever was collected before a failure is still listed.
            this.listBox.ItemsSource = listValue;

        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender">引起事件的源</param>
        /// <param name="e">包含了所有触发程序的事件数据</param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender">引起事件的源</param>
        /// <param name="e">包含了所有触发程序的事件数据</param>
        private void confirButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when no row is chosen; the dialog stays open after the
                // message.
                if (this.listBox.SelectedIndex == -1)
                {
                    MessageBox.Show(CDCS_Static.MessageConstant.MESSAGE_I_227);
                    return;
                }

                this.DialogResult = true;
            }
            catch (System.Net.WebException ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(ex);
            }

        }


        /// <summary>
        /// 异常处理返回
        /// </summary>
        /// <param name="ex">异常</param>
        private void ExceptionExport(Exception ex)
        {
            MessageBox.Show(ex.Message);
        }

        /// <summary>
        /// 获取选择的驱动器名
        /// </summary>
        /// <returns>选择的驱动器名</returns>
        public String getSelectDrive()
        {
            // 选择的索引
            Int32 index = this.listBox.SelectedIndex;
            // 如果没有选择,则返回空
            if (index == -1) return "";
            // 返回选择的驱动器名
            return listValue.ElementAt(index).Key;
        }
    }
}
