using System;
using System.Windows;

namespace TorraLix
{
    /// <summary>
    /// UploadFileWnd.xaml 的交互逻辑
    /// </summary>
    public partial class UploadFileWnd : Window
    {
        /// <summary>
        /// Starts false. BackButton_Click sets it to true.
        /// </summary>
        public bool IsBack = false;

        /// <summary>
        /// 构造
        /// </summary>
        public UploadFileWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Net.WebException webE)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new CDCS_Util.BaseException(webE, 0));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        #region 按钮
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DialogResult false makes ShowDialog return false.
                this.DialogResult = false;
                this.Close();
            }
            catch (System.Net.WebException webE)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new CDCS_Util.BaseException(webE, 0));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DialogResult true makes ShowDialog return true, which the caller reads as a
                // confirmed upload.
                this.DialogResult = true;
                this.Close();
            }
            catch (System.Net.WebException webE)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new CDCS_Util.BaseException(webE, 0));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 返回删除图纸
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes without setting DialogResult, so ShowDialog returns false, the same as
                // cancel; IsBack tells the caller it was back.
                this.IsBack = true;
                this.Close();
            }
            catch (System.Net.WebException webE)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new CDCS_Util.BaseException(webE, 0));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion


    }
}
