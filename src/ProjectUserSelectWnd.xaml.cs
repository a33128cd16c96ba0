/*
 * Lets the user pick one member of a project from a combo box and returns the choice as a dialog
 * result. The caller sets projectId, packageId and spCode before the window loads. Window_Loaded
 * then asks ProjectModel for the user list with the current access token and binds it. The confirm
 * button copies the selected id and display name into userId and userName. Handler exceptions go
 * to ExceptionUtil.ExceptionExport, with a WebException first wrapped in a BaseException.
 */
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using System;
using System.Data;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace TorraLix
{
    /// <summary>
    /// ProjectUserSelectWnd.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectUserSelectWnd : Window
    {
        /// <summary>
        /// These are inputs read by Window_Loaded. They must be set before the window is shown,
        /// because the request is made only once, on load.
        /// </summary>
        public string projectId;
        public string packageId;
        public string spCode;
        /// <summary>
        /// These are outputs filled by updateButton_Click only when the user confirms. After a
        /// cancel they keep whatever value they had, which is null unless set.
        /// </summary>
        public string userId;
        public string userName;

        public ProjectUserSelectWnd()
        {
            try
            {
                InitializeComponent();

            }
            catch (WebException ex1)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex1));

            }
            catch (Exception ex2)
            {
                ExceptionUtil.ExceptionExport(ex2);


            }
        }
        private DataTable initComboxProgramHeadTable()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("displayStartProgram", typeof(string)));
            dataTable.Columns.Add(new DataColumn("startCommand", typeof(string)));
            return dataTable;
        }
        /// <summary>
        /// Copies each UserInfo into a two-column table so the combo displays userName and yields
        /// userID as its selected value, then preselects the first row. A null or empty LIST leaves
        /// the combo unbound with nothing selected. A null data member throws, and the catch in
        /// Window_Loaded reports it.
        /// </summary>
        private void bindUserComboBox(UserInfoListRequestData uird)
        {
            if (uird.data.LIST != null && uird.data.LIST.Count > 0)
            {
                DataTable dt = new DataTable();
                dt.Columns.Add(new DataColumn("userID", typeof(string)));
                dt.Columns.Add(new DataColumn("userName", typeof(string)));
                foreach (UserInfo bi in uird.data.LIST)
                {
                    DataRow dr = dt.NewRow();
                    dr["userID"] = bi.userId;
                    dr["userName"] = bi.userName;
                    dt.Rows.Add(dr);//添加一行
                }
                this.userComboBox.ItemsSource = dt.DefaultView;
                this.userComboBox.DisplayMemberPath = "userName";
                this.userComboBox.SelectedValuePath = "userID";
                this.userComboBox.SelectedIndex = 0;
            }


        }

        private void Window_Initialized(object sender, EventArgs e)
        {

        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                this.Close();
            }
            catch (WebException ex1)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex1));

            }
            catch (Exception ex2)
            {
                ExceptionUtil.ExceptionExport(ex2);


            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ProjectModel projectModel = new ProjectModel();
                UserInfoListRequestData uird = projectModel.getProjectUserList(this.projectId, this.packageId, this.spCode, ApplicationVariable.tokenInfo.access_token);
                bindUserComboBox(uird);
            }
            catch (WebException ex1)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex1));

            }
            catch (Exception ex2)
            {
                ExceptionUtil.ExceptionExport(ex2);


            }
        }

        private void updateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedValue comes from the userID column and Text shows the userName column,
                // following the paths set in bindUserComboBox.
                this.userId = CommonUtil.objToStr(this.userComboBox.SelectedValue);
                this.userName = CommonUtil.objToStr(this.userComboBox.Text);
                this.DialogResult = true;
                this.Close();
            }
            catch (WebException ex1)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex1));

            }
            catch (Exception ex2)
            {
                ExceptionUtil.ExceptionExport(ex2);


            }
        }
    }
}
