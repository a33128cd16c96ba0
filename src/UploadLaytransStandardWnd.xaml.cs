/*
 * Uploads a spreadsheet for a chosen specialty. On construction it fetches the specialty list with
 * the current access token, binds the list to the combo box and preselects the user's first
 * specialty. The user picks an .xls or .xlsx file and enters a sheet name. Upload checks the path,
 * extension and sheet name, closes the window, then calls updateLaytransStandard and reports
 * success or failure in a message box. A single LaytransStandardModel instance serves both the
 * list fetch and the upload.
 */
using CDCS_Model;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using CDCS_Static;
using CDCS_Util;
using System.Windows.Forms;

namespace TorraLix
{
    /// <summary>
    /// UploadLaytransStandardWnd.xaml 的交互逻辑
    /// </summary>
    public partial class UploadLaytransStandardWnd : Window
    {
        /// <summary>
        /// The same instance is used to load the specialty list and to perform the upload.
        /// </summary>
        private LaytransStandardModel ulsModel = new LaytransStandardModel();
        public UploadLaytransStandardWnd()
        {
            try
            {
                InitializeComponent();
                // Runs inside the constructor's try block, so if the fetch fails the error is
                // exported and the window is still created with an unfilled combo box.
                InitSpecialtyComboBox();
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

        public void SetLocalPath(string localPath)
        {
            try
            {
                this.localPathTextBox.Text = localPath;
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
        /// 加载专业列表ComboBox
        /// </summary>
        private void InitSpecialtyComboBox()
        {
            // Reads ApplicationVariable.tokenInfo and, below, ApplicationVariable.userInfo, so
            // both must already be filled in when the window is constructed.
            List<CDCD_JasonSerielData.Specialty> list = ulsModel.getSpecialtyList(ApplicationVariable.tokenInfo.access_token);
            this.comboBox.ItemsSource = list;
            List<CDCD_JasonSerielData.UserSpecialty> userSpecialtyList = ApplicationVariable.userInfo.OBJ.userSpecialtyList;
            // Only the first entry of the user's specialties is used for preselection; a null or
            // empty list leaves nothing selected.
            if (userSpecialtyList != null && userSpecialtyList.Count > 0)
            {
                string UserspecialtyName = CommonUtil.objToStr(userSpecialtyList[0].specialtyName);
                int index = 0;
                // The loop does not stop at a match, so the last matching row wins: with names [A,
                // B, A] and user specialty A, SelectedIndex ends at 2.
                foreach(var iter_row in list)
                {
                    if (iter_row.specialtyName.Equals(UserspecialtyName))
                    {
                        this.comboBox.SelectedIndex = index;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// 选择文件按钮
        /// </summary>
        private void selectFileButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                DialogResult result = ofd.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // An OK result with an empty file name shows warning W_001 instead of filling
                    // the box.
                    if (ofd.FileName != null && ofd.FileName.Length > 0)
                    {
                        // EndsWith is case-sensitive here, so "plan.XLSX" is rejected with I_014
                        // and the text box keeps its old value.
                        if (!CDCS_Util.CommonUtil.objToStr(ofd.FileName).EndsWith(".xls") && !CDCS_Util.CommonUtil.objToStr(ofd.FileName).EndsWith(".xlsx"))
                        {
                            System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_014);
                        }
                        else
                        {
                            this.localPathTextBox.Text = ofd.FileName;
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    }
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
        /// 上传按钮
        /// </summary>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string _localPath = CommonUtil.objToStr(this.localPathTextBox.Text);
                if (_localPath != null && _localPath.Length > 0)
                {
                    // The extension is checked again because SetLocalPath can fill the box without
                    // going through the file picker's check.
                    if (!_localPath.EndsWith(".xls") && !_localPath.EndsWith(".xlsx"))
                    {
                        System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_014);
                    }
                    else
                    {
                        // The combo box's SelectedValue is sent as the specialty code and its
                        // visible Text as the name.
                        string _specialtyCode = CommonUtil.objToStr(this.comboBox.SelectedValue);
                        string _specialtyName = CommonUtil.objToStr(this.comboBox.Text);
                        
                        // The sheet name is not trimmed, so a name made only of spaces passes this
                        // check.
                        if (!CommonUtil.objToStr(this.sheetNameTextBox.Text).Equals(""))
                        {
                            // A "$" is appended to the typed name, so "Sheet1" is sent as
                            // "Sheet1$".
                            string _sheetName = CommonUtil.objToStr(this.sheetNameTextBox.Text) + "$";
                            // The window closes before the upload, so the outcome messages appear
                            // after it is gone; if updateLaytransStandard throws, the error is
                            // exported with the window already closed.
                            this.Close();
                            bool result = ulsModel.updateLaytransStandard(_localPath, _sheetName, _specialtyCode, _specialtyName,
                                ApplicationVariable.tokenInfo.access_token);
                            if (result)
                            {
                                System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_015);
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_016);
                            }
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(MessageConstant.MESSAGE_W_101);
                        }
                    }
                }
                else
                {
                    // An empty path gets the same warning W_001 as an empty file pick.
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_W_001);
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
