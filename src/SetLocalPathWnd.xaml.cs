/*
 * Lets the user choose a working-folder path, either by picking a drive (which fills in a
 * CDCS_WORK folder on it) or by editing the text box, and saves it when confirmed. A confirmed
 * path is written through IniManageModel and also placed in ApplicationVariable.workSpace. The
 * caller can set bMustSetPath so the dialog cannot be dismissed until a path has been confirmed.
 * The closing handler and the cancel button both read bConfirm and bMustSetPath to decide whether
 * to let the window close.
 */
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using System;
using System.Net;
using System.Windows;
using System.Windows.Forms;
using Label = System.Windows.Controls.Label;
using TextBox = System.Windows.Controls.TextBox;
using Window = System.Windows.Window;

namespace TorraLix
{
    /// <summary>
    /// SetLocalPathWnd.xaml 的交互逻辑
    /// </summary>
    public partial class SetLocalPathWnd : Window
    {
        /// <summary>
        /// Only a successful confirm sets this to true; together with bMustSetPath it decides
        /// whether the window may close.
        /// </summary>
        private bool bConfirm = false;
        private string oldLocalPath = "";
        /// <summary>
        /// The caller sets this before showing the window; when true, the window cannot be closed
        /// until a path has been confirmed.
        /// </summary>
        public bool bMustSetPath = false;
        public SetLocalPathWnd()
        {
            try
            {
                InitializeComponent();
                // This handler also runs when DialogResult is assigned, because that assignment
                // closes the window, so the confirm and cancel paths pass through it too.
                this.Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
            }
            catch (WebException webException)
            {
                // WebExceptions are wrapped in BaseException before export, and all other
                // exceptions are exported as they are; the WebException clause has to come before
                // the general one, which would otherwise catch it.
                ExceptionUtil.ExceptionExport(new BaseException(webException));
            }
            catch (Exception e)
            {
                ExceptionUtil.ExceptionExport(e);
            }
        }

        public void SetLocalPath(string localPath)
        {
            try
            {
                this.localPathTextBox.Text = localPath;
                // Keeps the value as it was handed in, separately from whatever the user later
                // types into the box.
                this.oldLocalPath = localPath;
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

        private string getPath()
        {
            // Trimmed, so a box holding only spaces counts as empty when the user confirms.
            return CommonUtil.Trim(this.localPathTextBox.Text);
        }

        /// <summary>
        /// 弹出文件夹对话框
        /// </summary>
        private void showFolderBrowserDialog()
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            string v_path = getPath();
            // The dialog is only seeded from the box when it is non-empty, so an empty box leaves
            // the dialog at its default starting folder.
            if (v_path != null && v_path.Length != 0)
            {
                folderBrowserDialog.SelectedPath = v_path;
            }
            System.Windows.Forms.DialogResult dr = folderBrowserDialog.ShowDialog();
            // Any result other than OK leaves the text box unchanged.
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                this.localPathTextBox.Text = folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// 选择按钮
        /// </summary>
        private void selectPathButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectDriveListWnd dlg = new SelectDriveListWnd();
                dlg.showDriveList();
                Nullable<bool> result = dlg.ShowDialog();
                if (result == true)
                {
                    // "CDCS_WORK" is appended with no separator of its own, so any separator must
                    // come from FileUtil.ToRealDirectory; the path only goes into the text box and
                    // nothing is saved until confirm.
                    this.localPathTextBox.Text = FileUtil.ToRealDirectory(dlg.getSelectDrive()) + "CDCS_WORK";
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

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // An ordinary close passes through; a mandatory, unconfirmed close shows the
                // message and is cancelled, which keeps the dialog open.
                if (this.bMustSetPath && !this.bConfirm)
                {
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_212);
                    e.Cancel = true;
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

        /// <summary>
        /// 取消按钮
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Repeats the closing rule so the message appears without a close attempt; when
                // allowed, assigning false closes the dialog and ShowDialog returns false.
                if (this.bMustSetPath && !this.bConfirm)
                {
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_212);
                }
                else
                {
                    this.DialogResult = false;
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
        /// <summary>
        /// 确定按钮
        /// </summary>
        private void confirButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string _localPath = getPath();
                // A path that is empty after trimming shows a message and returns, leaving the
                // window open and bConfirm false.
                if (_localPath == null || _localPath.Length == 0)
                {
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_007);
                    return;
                }
                IniManageModel iniManageModel = new IniManageModel();
                // If SetWorkSpace throws, the steps below are skipped, so the global, bConfirm and
                // the dialog all stay as they were and the error is exported.
                iniManageModel.SetWorkSpace(_localPath);
                ApplicationVariable.workSpace = _localPath;
                // This must come before assigning DialogResult, which closes the window and runs
                // Window_Closing; there a still-false bConfirm would cancel the close when
                // bMustSetPath is set.
                this.bConfirm = true;
                this.DialogResult = true;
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
