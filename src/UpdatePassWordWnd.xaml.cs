/*
 * Dialog that asks for a new password twice and compares the two entries. It reads both
 * PasswordBox controls as plain strings. When they differ it shows a message in infoLabel and
 * stays open. Cancel simply closes the window.
 */
using CDCS_Util;
using System;
using System.Net;
using System.Windows;

namespace TorraLix
{
    /// <summary>
    /// UpdatePassWordWnd.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePassWordWnd : Window
    {


        public UpdatePassWordWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (WebException webException)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webException));
            }
            catch (Exception e)
            {
                ExceptionUtil.ExceptionExport(e);
            }
        }




        /// <summary>
        /// 取消按钮
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes without setting DialogResult, so a caller using ShowDialog gets false.
                this.Close();
            }
            catch (WebException webException)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webException));
            }
            catch (Exception e2)
            {
                ExceptionUtil.ExceptionExport(e2);
            }
        }
        /// <summary>
        /// 确定按钮
        /// </summary>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each SecurePassword is copied to a BSTR and then to a managed string, so the two
                // entries can be compared with string.Equals, which is ordinal and case-sensitive.
                IntPtr p = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(passwordBox.SecurePassword);
                string st = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(p);
                IntPtr p2 = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(passwordBox1.SecurePassword);
                string st2 = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(p2);
                if (st.Equals(st2))
                {
                }
                else
                {
                    // A mismatch is reported in the label instead of a message box, and the window
                    // stays open for another try.
                    this.infoLabel.Content = "两次输入的密码不一致,请重新输入!";
                }
            }
            catch (WebException webException)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webException));
            }
            catch (Exception e2)
            {
                ExceptionUtil.ExceptionExport(e2);
            }
        }

    }
}
