/*
 * Dialog for renaming a DWG file. The caller passes the current name to setOldFileName, shows the
 * dialog, and on a true DialogResult reads the trimmed new name from getNewFileName. The name is
 * checked on each edit, with the validator's message shown under the box, and again on Confirm,
 * which closes only for a valid name. Cancel closes without setting DialogResult.
 */
using Autodesk.AutoCAD.ApplicationServices;
using CDCS_Util;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TorraLix
{
    public partial class RenameDwgFileNameWnd: Window
    {
        /// <summary>
        /// Starts empty so it is never null before setOldFileName stores a name.
        /// </summary>
        public string oldFileName { get; set; } = "";

        public RenameDwgFileNameWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Shows the name in both boxes and selects all of the editable copy, so typing replaces it
        /// at once. A null name throws at the Length call after the boxes are set, and oldFileName
        /// then keeps its previous value.
        /// </summary>
        public void setOldFileName(string fileName)
        {
            try
            {
                oldFileNameEdit.Text = fileName;
                newFileNameEidt.Text = fileName;
                newFileNameEidt.Focus();
                newFileNameEidt.Select(0, fileName.Length);
                oldFileName = fileName;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// Returns "" instead of throwing when reading the box fails, so callers always get a
        /// string.
        /// </summary>
        public string getNewFileName()
        {
            try
            {
                // Surrounding spaces are removed, so " plan " is returned as "plan".
                return CommonUtil.objToStr(newFileNameEidt.Text).Trim();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
                return "";
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return "";
            }
        }
        /// <summary>
        /// Validates the trimmed name, unlike the live check, which sees the raw text. An invalid
        /// name shows an AutoCAD alert and keeps the dialog open.
        /// </summary>
        private void confirButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string newFileName = getNewFileName();
                string errMsg;
                if (!FileUtil.IsValidFileName(newFileName, out errMsg))
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(errMsg);
                    return;
                }
                this.DialogResult = true;
                this.Close();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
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
                // Closing without setting DialogResult makes ShowDialog return false.
                this.Close();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Runs on every edit and writes the validator's message into txtError, or clears it when
        /// the name is valid. It only informs the user and never disables Confirm.
        /// </summary>
        private void newFileNameEidt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox tb=sender as TextBox;
                string errMsg;
                if (!FileUtil.IsValidFileName(tb.Text, out errMsg))
                {
                    txtError.Text = errMsg;
                }
                else
                {
                    txtError.Text = null;
                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
    }
}
