/*
 * Dialog that assigns the caller's selected drawing files to a baseline. The caller sets the
 * project, packet, specialty, user and uploadFileList properties before showing it. On load it
 * fetches the latest baselines through ProjectModel into the shared baseList, formats their names
 * and binds them to the combo box, and binds the file list to the grid. Creating a baseline in
 * CreateBaseLineWnd replaces the choices with that single new baseline. Confirm sends the chosen
 * baseline id and the file ids to SetBaseLineDwgs and closes with DialogResult true only when that
 * call succeeds; cancel closes with false.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;

namespace TorraLix
{
    /// <summary>
    /// SetBaseLineFilesWnd.xaml 的交互逻辑
    /// </summary>
    public partial class SetBaseLineFilesWnd : Window
    {
        /// <summary>
        /// 项目id
        /// </summary>
        public string projectId { get; set; }
        /// <summary>
        /// 项目包id
        /// </summary>
        public string projectPacketId { get; set; }
        /// <summary>
        /// 专业代码
        /// </summary>
        public string specialtyCode { get; set; }
        /// <summary>
        /// 用户id
        /// </summary>
        public string createUserId { get; set; }
        /// <summary>
        /// 用户名称
        /// </summary>
        public string createUserName { get; set; }
        /// <summary>
        /// 设置基线选中的文件
        /// </summary>
        public List<DesignAreaFile> uploadFileList { get; set; }

        /// <summary>
        /// 子项id
        /// </summary>
       public string subitemid{get;set;}

        /// <summary>
        /// Holds the baselines bound to baseNameComBox. Window_Loaded and createBaseLine_Click
        /// clear and refill this same instance rather than replacing it.
        /// </summary>
        private List<CreateBaseLineRequestDataList> baseList = new List<CreateBaseLineRequestDataList>();
        /// <summary>
        /// 设置数据源
        /// </summary>
        /// <param name="baseList"></param>
        private void SetDataSource(List<CreateBaseLineRequestDataList> baseList)
        {
            // This rewrites baseLineName on the items themselves. An item passed here twice would
            // get the time appended twice.
            SetBaseLineShowText(baseList);
            this.baseNameComBox.ItemsSource = null;
            this.baseNameComBox.ItemsSource = baseList;
            this.baseNameComBox.DisplayMemberPath = "baseLineName";
            // confirmButton_Click reads SelectedValue, which this path makes the baseline's id.
            this.baseNameComBox.SelectedValuePath = "baseLineId";
            //默认选择第一条
            if (baseList.Count > 0)
            {
                // With no baselines SelectedIndex stays -1, and bAllowClose then blocks
                // confirming.
                this.baseNameComBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 获取基线数据
        /// </summary>
        /// <param name="baseList"></param>
        private void GetBaseLines(List<CreateBaseLineRequestDataList> baseList, ref bool bError)
        {
            // Clears the list and refills it with the server result. A null or empty result leaves
            // it empty with bError false; any exception is swallowed, leaving it empty with bError
            // true.
            bError = false;
            baseList.Clear();
            ProjectModel M_ProjectModel = new ProjectModel();
            try
            {
                List<CreateBaseLineRequestDataList> rtn_baseList =
                    M_ProjectModel.GetLatestBaseLine(this.projectId, this.projectPacketId, this.specialtyCode);

                if (rtn_baseList != null && rtn_baseList.Count > 0)
                {
                    baseList.AddRange(rtn_baseList);
                }
            }
            catch
            {
                bError = true;
            }
        }

        /// <summary>
        /// 设置基线显示的文本
        /// </summary>
        /// <param name="baseList"></param>
        private void SetBaseLineShowText(List<CreateBaseLineRequestDataList> baseList)
        {
            foreach (CreateBaseLineRequestDataList itemData in baseList)
            {
                // The name is passed to CommonUtil.FillBlankBothEnds with width 70, and the
                // creation time is appended in the culture's general short date and time ("g")
                // pattern.
                itemData.baseLineName = CommonUtil.FillBlankBothEnds(itemData.baseLineName, 70) + itemData.createTime.ToString("g");
            }
        }

        /// <summary>
        /// 判断是否允许关闭对话框        
        /// </summary>
        /// <returns></returns>
        private bool bAllowClose()
        {
            // Checks run in order, and only the first failure's message is shown. A missing
            // baseline selection is reported even when no files were given.
            bool bReturn = true;

            //基线选择框必须有可选的内容            
            if (this.baseNameComBox.SelectedIndex < 0)
            {
                bReturn = false;
                System.Windows.MessageBox.Show(MessageConstant.MESSAGE_E_264);
                return bReturn;
            }
            //必须有图纸被选择
            if (this.uploadFileList == null || this.uploadFileList.Count == 0)
            {
                bReturn = false;
                System.Windows.MessageBox.Show(MessageConstant.MESSAGE_E_269);
                return bReturn;
            }
            return bReturn;
        }

        /// <summary>
        /// 获取dwg文件id列表
        /// </summary>
        /// <param name="uploadFileList"></param>
        /// <returns></returns>
        private List<string> GetDwgIdList(List<DesignAreaFile> uploadFileList)
        {
            // Yields one id per file in list order, keeping duplicates; a null or empty list gives
            // an empty list.
            List<string> dwgIdList = new List<string>();
            if (uploadFileList == null || uploadFileList.Count == 0)
            {
                return dwgIdList;
            }
            foreach (DesignAreaFile item in uploadFileList)
            {
                dwgIdList.Add(item.dwgFileId);
            }
            return dwgIdList;
        }
        public SetBaseLineFilesWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void createBaseLine_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The new window receives the same project and user context so its baseline is
                // created in the same scope.
                CreateBaseLineWnd cbl_window = new CreateBaseLineWnd();
                cbl_window.projectId = this.projectId;
                cbl_window.projectPacketId = this.projectPacketId;
                cbl_window.specialtyCode = this.specialtyCode;
                cbl_window.createUserId = this.createUserId;
                cbl_window.createUserName = this.createUserName;
                bool? nbReuslt = cbl_window.ShowDialog();
                // ShowDialog returns bool?, so only an explicit true counts as created; false or
                // null leaves the current list untouched.
                if (nbReuslt.HasValue && nbReuslt == true)
                {
                    CreateBaseLineRequestDataList newData = cbl_window.BaseLineNode;

                    if (newData != null)
                    {
                        // On success the list holds only the new baseline, which SetDataSource
                        // then selects.
                        baseList.Clear();
                        baseList.Add(newData);
                        SetDataSource(baseList);
                    }
                }
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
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
                // DialogResult is set before closing so the caller's ShowDialog returns false.
                this.DialogResult = false;
                this.Close();
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (bAllowClose())
                {
                    // bAllowClose has already ensured an item is selected, so SelectedValue comes
                    // from a real entry.
                    string baseLineId = this.baseNameComBox.SelectedValue.ToString();
                    List<string> dwgIdList = GetDwgIdList(this.uploadFileList);
                    ProjectModel M_ProjectModel = new ProjectModel();
                    // Only on success does the dialog close with true; on failure the message is
                    // shown and the dialog stays open for another try.
                    if (M_ProjectModel.SetBaseLineDwgs(baseLineId, this.projectId, this.projectPacketId, this.createUserId, dwgIdList))
                    {
                        System.Windows.MessageBox.Show(MessageConstant.MESSAGE_E_270);
                        this.DialogResult = true;
                        this.Close();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(MessageConstant.MESSAGE_E_271);
                    }
                }
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.baseNameComBox.ItemsSource = null;
                baseList.Clear();

                bool bError = false;
                // A failed fetch is shown to the user, but SetDataSource still runs on the empty
                // list, so the dialog opens with no baselines and only creating one allows
                // confirming.
                this.GetBaseLines(baseList, ref bError);
                //出现异常
                if (bError)
                {
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_E_266);
                }
                SetDataSource(baseList);
                this.uploadDwgsDataGrid.ItemsSource = null;
                // uploadFileList must be assigned before the window loads, or the grid binds null.
                this.uploadDwgsDataGrid.ItemsSource = this.uploadFileList;
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
    }
}
