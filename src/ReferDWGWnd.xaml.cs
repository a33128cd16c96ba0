/*
 * Lets the user pick reference drawings from a server-side file list and set insertion options,
 * then hands the choices back through public fields when the window closes with DialogResult true.
 * On load it resets its inputs, fills the subitem combo box and one checkbox per project
 * specialty, then checks the partial checkbox so getReferFileList runs. getReferFileList queries
 * DesignAreaModel with the current subitem, the specialty codes in lstSpCode and partFlag, then
 * drops files whose referenceFlag is 0 or that already appear in xrefDataList. Every handler that
 * changes the subitem, specialty or partial filter rebuilds the list the same way. Confirm parses
 * rotation, insertion point and scale into angle, insPt and scale3D for the caller to read along
 * with selectReferDwgFileList, selectSubitemID and attachedType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Geometry;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using System.Data;
using Autodesk.AutoCAD.ApplicationServices;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TorraLix
{
    /// <summary>
    /// ReferDWGWnd.xaml 的交互逻辑
    /// </summary>
    public partial class ReferDWGWnd : Window
    {
        public string projectID;
        /// <summary>
        /// Overwritten from the subitem combo box's SelectedValue each time getReferFileList runs,
        /// so a value set before the window loads is replaced once the list loads.
        /// </summary>
        public string subitemID;
        /// <summary>
        /// Passed as the first argument to the subitem query and to the local drawing path builder.
        /// </summary>
        public string packetID;
        public string projectBatchID;
        public string subitemTypeID;
        /// <summary>
        /// Drawings already attached; DwgIsUsed matches file names against their xrefPathName so
        /// those files are hidden from the selectable list. Set by the caller before loading or
        /// through SetXrefDataGrid.
        /// </summary>
        public List<XrefData> xrefDataList;//已选附着简图列表
        public string currentFileName;
        /// <summary>
        /// Copied from the combo box only when confirm succeeds, so it reflects the subitem shown
        /// at that moment.
        /// </summary>
        public string selectSubitemID;//选中的子项ID
        /// <summary>
        /// Filled on confirm from the grid's SelectedItems, so it holds the highlighted rows, not
        /// the first-column checkboxes that getSelectedRows reads.
        /// </summary>
        public IList selectReferDwgFileList;//选择附着的简图列表
        /// <summary>
        /// Index applied to the subitem combo box after it is filled; the default picks the first
        /// subitem.
        /// </summary>
        public int selectIdx = 0;//切换子项后，子项Combobox要选中的下拉项idx
        /// <summary>
        /// angle, insPt, scale3D and attachedType are results of confirm; until it succeeds they
        /// keep these defaults, including a scale of 0,0,0, so the caller reads them only after
        /// DialogResult is true.
        /// </summary>
        public double angle = 0.0;//插入角度
        public Point3d insPt = new Point3d(0.0, 0.0, 0.0);//插入基点
        public Scale3d scale3D = new Scale3d(0.0, 0.0, 0.0);//插入比例
        public bool attachedType = true;//附着类型
        /// <summary>
        /// 1 while the partial checkbox is checked, 2 while it is unchecked; passed unchanged to
        /// the file list query.
        /// </summary>
        private int partFlag = 1;
        /// <summary>
        /// Specialty codes sent to the file list query; Window_Loaded seeds it with the user's own
        /// specialties and the specialty checkbox handlers rebuild it.
        /// </summary>
        private List<string> lstSpCode;//专业code
        /// <summary>
        /// Built by InitSpecialtyArea; each box's Tag holds its specialty code.
        /// </summary>
        private List<CheckBox> specialtyCheckList;//专业按钮集合
        /// <summary>
        /// Matches the signature of SetXrefDataGrid, so that method can be passed as an instance of
        /// this delegate.
        /// </summary>
        public delegate void SetXrefDataGridHandler(List<XrefData> lstXref);
        /// <summary>
        /// 构造
        /// </summary>
        public ReferDWGWnd()
        {
            // Exceptions from loading the XAML are exported rather than rethrown, so the object is
            // still created even if its controls failed to load.
            try
            {
                InitializeComponent();
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 获取专业缺省选择项目
        /// </summary>
        /// <returns></returns>
        private List<string> GetinitSpecilties()
        {
            // Codes of the current user's specialties; used as the initial filter and to decide
            // which specialty boxes start checked.
            return ApplicationVariable.userInfo.OBJ.userSpecialtyList.Select(x => x.specialtyCode).ToList();
        }

        #region 界面事件
        /// <summary>
        /// 切换子项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void subitemsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.getReferFileList();
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 勾选部分附着
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void showPartDwgCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The query receives 1 for the partial list; the unchecked handler sends 2.
                this.partFlag = 1;
                this.getReferFileList();
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 取消部分附着
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void showPartDwgCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                this.partFlag = 2;
                this.getReferFileList();
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        ///  Check事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void specialtyCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rebuilt from the state of every box rather than by adding or removing only the
                // sender's code, so the list always matches what is checked and a repeated tag is
                // kept once; with no box checked the query gets an empty array.
                this.lstSpCode = new List<string>();
                foreach (var checkbox in specialtyCheckList)
                {
                    if (checkbox.IsChecked == true)
                    {
                        string speCode = CommonUtil.objToStr(checkbox.Tag);
                        if (!this.lstSpCode.Contains(speCode))
                        {
                            this.lstSpCode.Add(speCode);
                        }
                    }
                }

                this.getReferFileList();
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// UnCheck事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void specialtyCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same rebuild as the checked handler, so the list now lacks the box just cleared.
                this.lstSpCode = new List<string>();
                foreach (var checkbox in specialtyCheckList)
                {
                    if (checkbox.IsChecked == true)
                    {
                        string speCode = CommonUtil.objToStr(checkbox.Tag);
                        if (!this.lstSpCode.Contains(speCode))
                        {
                            this.lstSpCode.Add(speCode);
                        }
                    }
                }

                this.getReferFileList();
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion

        /// <summary>
        /// 判断是否已被使用
        /// </summary>
        /// <param name="dwgFileName">简图图号</param>
        /// <returns>是否已被使用</returns>
        private bool DwgIsUsed(String dwgFileName)
        {
            bool isUsed = false;

            // A null or empty attached list means no drawing is in use.
            if (this.xrefDataList == null || this.xrefDataList.Count == 0)
            {
                return isUsed;
            }


            foreach (var xrefData in this.xrefDataList)
            {
                // Entries without a path cannot match and are skipped.
                if (xrefData.xrefPathName == null || xrefData.xrefPathName.Length == 0)
                {
                    continue;
                }

                // Suffix match against the full path, e.g. a path ending in \A-01.dwg matches the
                // file name A-01.dwg; the first hit ends the loop.
                if (xrefData.xrefPathName.EndsWith(dwgFileName))
                {
                    isUsed = true;
                    break;
                }
            }

            return isUsed;
        }

        /// <summary>
        /// 返回当前附件图纸列表表的选择项
        /// </summary>
        /// <returns>附件图纸列表</returns>
        private List<DesignAreaFile> getSelectedRows()
        {
            List<DesignAreaFile> list = new List<DesignAreaFile>();

            // Reads checkbox state from the generated visual rows, not from the bound items.
            for (int i = 0; i < this.referFileListDataGrid.Items.Count; i++)
            {
                // Containers exist only for generated rows; a row without one, such as one
                // scrolled out of view under virtualization, returns null and its check state is
                // not read.
                var rowConsignee = (DataGridRow)this.referFileListDataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (rowConsignee == null)
                {
                    continue;
                }

                // Column 0 is expected to hold a CheckBox; the cast below throws if it holds
                // anything else.
                FrameworkElement frameworkElement = this.referFileListDataGrid.Columns[0].GetCellContent(rowConsignee);
                if (frameworkElement == null)
                {
                    continue;
                }

                CheckBox states = (CheckBox)frameworkElement;

                if (states.IsChecked == true)
                {
                    list.Add((DesignAreaFile)this.referFileListDataGrid.Items[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// 得到本地图纸路径
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private string getLocalFile(DesignAreaFile file)
        {
            string retStr = "";
            // With an empty subitem id the result is an empty string rather than a path.
            if (!this.subitemID.Equals(""))
            {
                string specialtyCode = CommonUtil.objToStr(file.specialtyCode);
                string dwgFileName = CommonUtil.objToStr(file.dwgFileName);
                // Directory built from the packet, the subitem and the file's specialty, passed
                // through ToRealDirectory, with the drawing file name appended directly.
                retStr = FileUtil.ToRealDirectory(CommonUtil.GetLocalDwgFilePath(packetID, this.packetID, this.subitemID, specialtyCode)) + dwgFileName;
            }
            return retStr;
        }

        /// <summary>
        ///  子项列表
        /// </summary>
        private void InitSubitemCombobox()
        {
            DesignAreaModel areaMod = new DesignAreaModel();
            // Subitems for this batch and subitem type, requested with the current access token.
            List<ProjectSubitem> subitemsList = areaMod.getProjectSubitemByProjectBatchId(this.packetID, this.projectBatchID, this.subitemTypeID, ApplicationVariable.tokenInfo.access_token);
            // A null result leaves the combo box as it was, which is empty after Window_Loaded.
            if (subitemsList != null)
            {
                this.subitemsComboBox.ItemsSource = subitemsList;
                // Selecting an item here can raise SelectionChanged, which reloads the file list,
                // so lstSpCode has to be set before this runs.
                this.subitemsComboBox.SelectedIndex = this.selectIdx;
            }
        }

        /// <summary>
        /// 初始化专业列表
        /// </summary>
        private void InitSpecialtyArea()
        {
            DesignAreaModel areaMod = new DesignAreaModel();
            List<ProjectSpecialty> pSp = areaMod.getProjectSpecialtyByProjectId(this.projectID, ApplicationVariable.tokenInfo.access_token);
            // Cleared and rebuilt on each call, so repeated calls don't stack duplicate boxes.
            this.specialtylistpanel.Children.Clear();
            this.specialtyCheckList = new List<CheckBox>();
            if (pSp != null && pSp.Count > 0)
            {
                foreach (var p in pSp)
                {
                    CheckBox cb = new CheckBox();
                    cb.Content = p.specialtyName;
                    cb.Tag = p.specialtyCode;
                    // The initial state is set before the handlers are attached, so building the
                    // panel does not trigger one reload per box.
                    cb.IsChecked = GetinitSpecilties().Contains(p.specialtyCode);
                    cb.Checked += specialtyCheckBox_Checked;
                    cb.Unchecked += specialtyCheckBox_Unchecked;
                    cb.Margin = new System.Windows.Thickness(0, 0, 10, 0);
                    this.specialtyCheckList.Add(cb);
                    this.specialtylistpanel.Children.Add(cb);
                }
            }
        }

        /// <summary>
        /// 交互取得选定附件列表
        /// </summary>
        public void getReferFileList()
        {
            try
            {
                // The subitem id is re-read from the combo box on every reload.
                this.subitemID = CommonUtil.objToStr(this.subitemsComboBox.SelectedValue);
                // No extra subitem ids are sent with the query.
                string[] subitemIds = new string[0];
                string userId = ApplicationVariable.userInfo.OBJ.userId;
                DesignAreaModel areaMod = new DesignAreaModel();
                // lstSpCode must be non-null here; a null list throws, the error is exported and
                // the grid keeps its previous contents.
                List<DesignAreaFile> allRefs = areaMod.getProjectSubitemFileListNew(this.subitemID, subitemIds, this.lstSpCode.ToArray(), this.partFlag, 0, userId, ApplicationVariable.tokenInfo.access_token);
                //去掉referenceFlag=0的以及已被使用的
                if (allRefs != null)
                {
                    // Walking backward lets files be removed in place without skipping any:
                    // removing index 1 of 3 moves index 2 down, which a forward loop would step
                    // past.
                    for (int i = allRefs.Count - 1; i >= 0; i--)
                    {
                        DesignAreaFile file = allRefs[i];
                        if (file.referenceFlag == 0)
                        {
                            allRefs.Remove(file);
                            continue;
                        }

                        //已存在于附着列表中的去掉
                        if (DwgIsUsed(file.dwgFileName))
                        {
                            allRefs.Remove(file);
                        }
                    }
                }
                // A null result clears the grid.
                this.referFileListDataGrid.ItemsSource = allRefs;
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 交互取得附着图纸列表
        /// </summary>
        public void SetXrefDataGrid(List<XrefData> lstXref)
        {
            try
            {
                this.xrefDataList = lstXref;
                // Cleared first so the grid rebinds even when the same list instance is passed
                // again, and stays empty for a null or empty list. The selectable list is not
                // refreshed here, so files that have just been attached stay listed until
                // getReferFileList runs again.
                this.finishedReferFileDataGrid.ItemsSource = null;
                if (this.xrefDataList != null && this.xrefDataList.Count > 0)
                {
                    this.finishedReferFileDataGrid.ItemsSource = this.xrefDataList;
                }
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        #region 按钮
        /// <summary>
        /// Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resets inputs to their defaults: attach mode, rotation 0, insertion at the
                // origin and a scale of 1 on each axis.
                this.subitemsComboBox.ItemsSource = null;
                this.specialtylistpanel.Children.Clear();
                this.referFileListDataGrid.ItemsSource = null;
                this.attachXrefRadioButton.IsChecked = true;
                this.rotationTextBox.Text = "0";
                this.insertXTextBox.Text = "0";
                this.insertYTextBox.Text = "0";
                this.insertZTextBox.Text = "0";
                this.insertScaleXTextBox.Text = "1";
                this.insertScaleYTextBox.Text = "1";
                this.insertScaleZTextBox.Text = "1";
                this.rotationTextBox.Text = "0";
                this.onScreencheckBox.IsChecked = false;
                // Forced false so the change near the end of this method goes from false to true.
                this.showPartDwgCheckBox.IsChecked = false;
                // Must be set before the combo box is filled, since a selection change there
                // reloads the list with these codes.
                this.lstSpCode = GetinitSpecilties();
                this.currentFileLabel.Content = this.currentFileName;
                if (this.xrefDataList != null && this.xrefDataList.Count > 0)
                {
                    this.finishedReferFileDataGrid.ItemsSource = this.xrefDataList;
                }
                this.InitSubitemCombobox();
                this.InitSpecialtyArea();
                // Going from false to true raises Checked, which sets partFlag to 1 and performs
                // the initial reload now that subitems and specialties exist.
                this.showPartDwgCheckBox.IsChecked = true;
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 选择插入基点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onScreencheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Prompts for a point in the drawing and writes its coordinates to the text boxes;
                // confirm parses those boxes later, so the user can still edit them.
                Point3d pt = CADUtil.getUserSelectPoint();
                this.insertXTextBox.Text = CommonUtil.objToStr(pt.X);
                this.insertYTextBox.Text = CommonUtil.objToStr(pt.Y);
                this.insertZTextBox.Text = CommonUtil.objToStr(pt.Z);
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult requires the window to have been shown with ShowDialog;
                // otherwise it throws and the error is exported.
                this.DialogResult = false;
                this.Close();
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the grid's highlighted rows; a checked row that is not highlighted is not
                // included.
                this.selectReferDwgFileList = this.referFileListDataGrid.SelectedItems;

                // With nothing highlighted, a warning is shown and the window stays open.
                if (this.selectReferDwgFileList.Count > 0)
                {
                    //图纸列表
                    this.selectSubitemID = CommonUtil.objToStr(this.subitemsComboBox.SelectedValue);

                    //角度
                    this.angle = double.Parse(this.rotationTextBox.Text);

                    //插入点
                    double x = double.Parse(this.insertXTextBox.Text);
                    // Non-numeric text makes double.Parse throw; the exception is exported and the
                    // window stays open, but fields assigned before the failing parse, such as
                    // angle, keep their new values.
                    double y = double.Parse(this.insertYTextBox.Text);
                    double z = double.Parse(this.insertZTextBox.Text);
                    this.insPt = new Point3d(x, y, z);

                    //缩放比
                    double sx = double.Parse(this.insertScaleXTextBox.Text);
                    double sy = double.Parse(this.insertScaleYTextBox.Text);
                    double sz = double.Parse(this.insertScaleZTextBox.Text);
                    this.scale3D = new Scale3d(sx, sy, sz);

                    //附着类型
                    this.attachedType = this.attachXrefRadioButton.IsChecked.Value ? true : false;

                    // Set only after every value has parsed, so a true result means all the result
                    // fields were filled from this confirm.
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    MessageBox.Show(MessageConstant.MESSAGE_W_004);//''请选择要外部参照的简图！''
                }
            }
            catch (System.Net.WebException webE)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webE, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion
    }
}
