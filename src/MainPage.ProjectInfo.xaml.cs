/*
 * Supports the main page's project panel. It asks the project model whether a drawing name is
 * still free in a package, and builds a snapshot of the selected project, packet and sub-item from
 * the page's combo boxes. It also selects a file row in the design grid, either by drawing id or
 * by file name. Test menu handlers fill the finished-product grid through the finished-area
 * manager, or send it a specialty update.
 */
using Autodesk.AutoCAD.ApplicationServices;
using CDCD_JasonSerielData;
using CDCS_JsonFileUtil;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using WinForms = System.Windows.Forms;

namespace TorraLix {
    public partial class MainPage : UserControl {

        /// <summary>
        /// Callback type that takes one untyped argument.
        /// </summary>
        public delegate void MethodP(object obj);

        #region 私有函数

        /// <summary>
        /// Reports through two ref flags. bError is true when the call throws, the response or its
        /// data is null, or the code is not the OK constant. bAllow is true only when the returned
        /// list holds an entry whose name matches and whose bused flag is false. Both are reset
        /// first, so a missing match or an empty list leaves bAllow false. For example, "A1.dwg" is
        /// queried as "A1", and an entry "a1" with bused false allows it.
        /// </summary>
        private void AllowCreateFileName(string projectId, string packageId, string fileName, ref bool bError, ref bool bAllow) {
            ProjectModel model = new ProjectModel();

            bError = false;
            bAllow = false;

            try {
                var files = new List<string>();
                // The extension is removed so that the query and the later name match both use the
                // bare drawing name.
                fileName = FileUtil.GetFileNameWithoutExtension(fileName);
                files.Add(fileName);
                AllowCreateFileNameResultRequestData res = model.GetAllowCreateFileNames(projectId, packageId, files);
                if (res != null && res.data != null && CommonConstant.REQ_STATUS_CODE_OK.Equals(res.code)) {
                    var fileList = res.data.LIST;
                    if (fileList != null && fileList.Count > 0) {
                        var anode = GetNodeByName(fileList, fileName);
                        if (anode != null) {
                            bAllow = !anode.bused;
                        }
                    }
                    else {
                        bAllow = false;
                    }
                }
                else {
                    bError = true;
                }
            }
            catch {
                bError = true;
            }
        }

        /// <summary>
        /// Linear scan that returns the first entry whose dwgFileName equals the name, ignoring
        /// case under the current culture. It returns null when nothing matches.
        /// </summary>
        private AllowCreateFileNameResultData GetNodeByName(List<AllowCreateFileNameResultData> fileList, string fileName) {
            AllowCreateFileNameResultData node = null;
            foreach (AllowCreateFileNameResultData anode in fileList) {
                if (fileName.Equals(anode.dwgFileName, StringComparison.CurrentCultureIgnoreCase)) {
                    node = anode;
                    break;
                }
            }
            return node;
        }

        private void SetDesignFileSelectRow(string dwgFileId) {
            if (designDataGrid.ItemsSource == null) {
                return;
            }
            for (int i = 0; i < designDataGrid.Items.Count; i++) {
                // Rows that have no generated container, such as rows virtualized out of view,
                // come back null and are skipped. A match can therefore only be found among
                // realized rows.
                var row = (DataGridRow)designDataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (row == null) {
                    continue;
                }
                var fileData = (DesignAreaFile)row.DataContext;
                if (fileData == null) {
                    continue;
                }
                // Folder rows are skipped, so only file rows are compared by id.
                if (fileData.folderFlag) {
                    continue;
                }
                if (fileData.dwgFileId.Equals(dwgFileId)) {
                    // The grid first selects and scrolls to its last item, and only then to the
                    // matched row.
                    designDataGrid.SelectedItem = designDataGrid.Items[designDataGrid.Items.Count - 1];
                    designDataGrid.CurrentColumn = designDataGrid.Columns[0];
                    designDataGrid.ScrollIntoView(designDataGrid.SelectedItem, designDataGrid.CurrentColumn);
                    designDataGrid.Focus();
                    designDataGrid.SelectedItem = fileData;
                    designDataGrid.CurrentColumn = designDataGrid.Columns[0];
                    designDataGrid.ScrollIntoView(designDataGrid.SelectedItem, designDataGrid.CurrentColumn);

                    break;
                }
            }
        }

        /// <summary>
        /// 获得主界面工程Id，阶段，专业，子项等信息
        /// </summary>
        /// <returns></returns>
        public ProjectInfoInMainpage GetProjectInfoFromMainPage() {
            // Alerts are shown only for a missing project id, packet or sub-item. A failed cast,
            // or an ItemsSource that is not a List<ProjectSubitem>, returns null without any
            // message.
            if (string.IsNullOrEmpty(ProjectId)) {
                Application.ShowAlertDialog("主页面projectId为空");
                return null;
            }

            if (packetComboBox.ItemsSource == null || packetComboBox.SelectedItem == null) {
                Application.ShowAlertDialog("主页面packet为空");
                return null;
            }

            ProjectPacket Packet = packetComboBox.SelectedItem as ProjectPacket;
            if (Packet == null) {
                return null;
            }

            if (subitemComboBox.ItemsSource == null || subitemComboBox.SelectedItem == null) {
                Application.ShowAlertDialog("主页面子项为空");
                return null;
            }

            ProjectSubitem CurSubItem = subitemComboBox.SelectedItem as ProjectSubitem;
            if (CurSubItem == null) {
                return null;
            }

            List <ProjectSubitem> items = subitemComboBox.ItemsSource as List<ProjectSubitem>;
            if (items == null) {
                return null;
            }

            ProjectInfoInMainpage res = new ProjectInfoInMainpage {
                Projectid = ProjectId,
                PhaseName = ProjectPhaseName,
                ProjectPacket = Packet,
                CurSubitem = subitemComboBox.SelectedItem as ProjectSubitem,
            };
            // The full sub-item list from the combo box is copied into the result alongside the
            // current selection.
            res.SubItemList.AddRange(items);
            return res;
        }
        #endregion

        #region 成果区域文件变化通知
        /// <summary>
        /// Matches the first item whose dwgFileName equals the name exactly, so case counts.
        /// Nothing happens when the ItemsSource is not a List&lt;DesignAreaFile&gt; or no name
        /// matches.
        /// </summary>
        private void SelectNewFileOfDesignArea(string newFilename) {
            var listData = designDataGrid.ItemsSource as List<DesignAreaFile>;
            if (listData == null) return;
            var newFileData = listData.FirstOrDefault(a => a.dwgFileName == newFilename);
            //如果找到，则选中.
            if (newFileData != null) {
                designDataGrid.SelectedItem = newFileData;
                designDataGrid.ScrollIntoView(newFileData);
            }
        }
        #endregion 成果区域文件变化通知

        #region 测试            

        /// <summary>
        /// 绑定测试点击功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BindAndUpdateTest(object sender, RoutedEventArgs e) {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null) return;

            // The handler branches on the clicked menu item's Name, and any other name does
            // nothing.
            if (menuItem.Name == "bingDataTest") {
                int flag = GetFinishedProduct_PartsFlag();
                List<FinishedDwgFileData> fileData = GetFinishedProductFileList(flag);

                // The manager receives the file list and the project info before the style and
                // foreground passes run. The project info can be null when the page checks fail.
                // Files is bound to the grid only after all four steps.
                this.finishAreaDataMgr.SetFileList(fileData);              
                this.finishAreaDataMgr.SetProjectInfo(GetProjectInfoFromMainPage());
                this.finishAreaDataMgr.DealFileItemStyle();
                this.finishAreaDataMgr.DealFileItemForGround();
                //绑定数据
                this.finishedDataGrid.ItemsSource = this.finishAreaDataMgr.Files;
            }
            else if (menuItem.Name == "updateBindTest") {
                 // Sends a fixed specialty string with a null second argument to the manager,
                 // without rebinding the grid.
                 this.finishAreaDataMgr.UpdateSpecialty("测试",null);
            }
        }
        #endregion
    }
}
