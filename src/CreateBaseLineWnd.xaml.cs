/*
 * Dialog that asks for a baseline name and creates the baseline through
 * ProjectModel.CreateBaseLine. The caller fills the public project, packet, specialty and user
 * properties before showing the window. OnOK trims the typed name and rejects it if empty, then
 * passes it with those properties to CreateBaseLine. On success it stores the first returned entry
 * in BaseLineNode and sets DialogResult to true; Cancel sets it to false. Each handler sends a
 * WebException, or any other exception, to ExceptionUtil.ExceptionExport.
 */
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorraLix
{
    /// <summary>
    /// CreateBaseLineWnd.xaml 的交互逻辑
    /// </summary>
    public partial class CreateBaseLineWnd : Window
    {
        /// <summary>
        /// These five values go unchanged into the service call in CreateBaseLine and are not
        /// checked here, so they must be set before OK is pressed.
        /// </summary>
        public string projectId { get; set; }
        public string projectPacketId { get; set; }
        public string specialtyCode { get; set; }
        public string createUserId { get; set; }
        public string createUserName { get; set; }

        /// <summary>
        /// Set only after a successful OK, to the first entry of the service result. After a cancel
        /// or a failed call it keeps its earlier value (null on a fresh window), so read it only
        /// when ShowDialog returned true.
        /// </summary>
        public CreateBaseLineRequestDataList BaseLineNode { get; set; }

        public CreateBaseLineWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                Close();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // The finally block restores the arrow cursor, so every return path below resets it,
            // including the early validation return.
            this.Cursor = Cursors.Wait;
            try
            {
                string baseLineName = txtBaseLineName.Text.Trim();
                // A name made only of spaces trims to length 0 and is rejected here without
                // contacting the service. The dialog stays open so the user can retype.
                if (baseLineName.Length == 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_E_263);
                    return;
                }

                List<CreateBaseLineRequestDataList> baseList = new List<CreateBaseLineRequestDataList>();
                string errMsg;
                // The shown text is whatever the service call wrote to errMsg. Setting
                // DialogResult closes a window opened with ShowDialog.
                if (!CreateBaseLine(baseList, baseLineName, out errMsg) || baseList.Count == 0)
                {
                    MessageBox.Show(errMsg);
                    this.DialogResult = false;
                    return;
                }

                BaseLineNode = baseList[0];
                this.DialogResult = true;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private bool CreateBaseLine(List<CreateBaseLineRequestDataList> baseList, string baseLineName, out string errMsg)
        {
            // The caller's list is emptied first, so afterwards it holds only this call's entries;
            // a true result means at least one entry was appended.
            baseList.Clear();

            ProjectModel projectModel = new ProjectModel();
            List<CreateBaseLineRequestDataList> jsonList = projectModel.CreateBaseLine(projectId, projectPacketId, specialtyCode, baseLineName,
                createUserId, createUserName, out errMsg);
            if (jsonList != null && jsonList.Count > 0)
            {
                baseList.AddRange(jsonList);
                return true;
            }
            return false;
        }


    }
}
