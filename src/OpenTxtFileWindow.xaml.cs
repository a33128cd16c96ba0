/*
 * A window that shows a text file read-only in a RichTextBox. Init first checks that the file
 * exists. It then opens the file for a moment through the Win32 _lopen call to find out whether
 * another process holds it, closing that handle straight away. Only after that does it read the
 * whole file as UTF-8 and load it as plain text. Every failure ends with a message box or
 * ExceptionExport, and the window stays open but empty.
 */
using CDCS_Util;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TorraLix
{
    /// <summary>
    /// OpenTxtFileWindow.xaml的交互逻辑
    /// </summary>
    public partial class OpenTxtFileWindow : Window
    {
        public OpenTxtFileWindow(String fileName)
        {
            try
            {
                this.InitializeComponent();
                // Set before Init because Init reads the path from this field.
                this.fileName = fileName;
                this.Init();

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


        //创建文件句柄的变量
        public readonly IntPtr HFILE_ERROR = new IntPtr(-1);
        /// <summary>
        /// Combined in Init to ask for read-write access with no sharing restriction. The probe
        /// fails when another process has the file open in a way that denies that access.
        /// </summary>
        public const int OF_READWRITE = 2;
        public const int OF_SHARE_DENY_NONE = 0x40;
        private String fileName = "";

        [DllImport("kernel32.dll")]
        public static extern int _lopen(string lpPathName, int iReadWrite);
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);
        private void Init()
        {
            try
            {
                if (!System.IO.File.Exists(this.fileName))
                {
                    MessageBox.Show("文件不存在!");
                    return;
                }

                // An _lopen result of -1 matches HFILE_ERROR and is taken to mean the file is in
                // use.
                IntPtr vHandle = new IntPtr(_lopen(this.fileName, OF_READWRITE | OF_SHARE_DENY_NONE));
                if (vHandle == HFILE_ERROR)
                {
                    MessageBox.Show("文件被占用！");
                    CloseHandle(vHandle);
                    return;
                }
                else
                {
                    CloseHandle(vHandle);
                }

                FileStream fileStream = File.OpenRead(this.fileName);
                TextRange textRange = new TextRange(loadTxtRichTextBox.Document.ContentStart, loadTxtRichTextBox.Document.ContentEnd);
                String type = DataFormats.Text;
                using (fileStream)
                {
                    StreamReader inStream = new StreamReader(fileStream, Encoding.UTF8);
                    // The range covers the whole document, so loading replaces any content already
                    // there. The text is decoded as UTF-8, encoded back to UTF-8 bytes and loaded
                    // as DataFormats.Text.
                    textRange.Load(new MemoryStream(Encoding.UTF8.GetBytes(inStream.ReadToEnd())), type);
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

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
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
    }
}
