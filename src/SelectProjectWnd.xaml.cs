/*
 * Shows a dialog for picking one project from a list fetched through ProjectModel, filtered by a
 * year radio button and a search text. When the grid initializes, it labels and tags six year
 * radio buttons relative to the current year, then loads the list. Radio clicks, the search button
 * and Return in the search box all reload through loadProjectList, which reads the UI into a
 * SearchCondition and passes it to loadData. Confirm or a row double-click copies the selected row
 * into prData and the three project properties, sets DialogResult to true and closes. The file
 * also declares a layout-settings struct, three enums and the SearchCondition class.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Util;
using CDCS_Static;

namespace TorraLix
{
    /// <summary>
    /// SelectProjectWnd.xaml 的交互逻辑
    /// </summary>
    public partial class SelectProjectWnd : Window
    {
        /// <summary>
        /// These are filled only by FinishSelectionOfProject from the chosen row, so they stay null
        /// if the window closes any other way.
        /// </summary>
        public string ProjectId { get; set; }
        public string ProjectCode { get; set; }
        public string ProjectName { get; set; }
        public ProjectData prData { get; set; }

        // 年份单选按钮。
        private List<RadioButton> yearRadioList = new List<RadioButton>();
        // 范围单选按钮。
        private List<RadioButton> scopeRadioList = new List<RadioButton>();

        public SelectProjectWnd()
        {
            try{
            // Exceptions are reported through ExceptionUtil.ExceptionExport instead of
            // propagating, with WebException wrapped in BaseException first, so the constructor
            // still returns.
            InitializeComponent();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Step1：设置年份单选按钮，并取得项目一览数据。
        /// </summary>
        private void Grid_Initialized(object sender, EventArgs e)
        {
            // allYear is never added to yearRadioList, so when it is checked getSearchCondition
            // finds no checked button in the list and keeps year at 0.
            try{
            // 将“全部”年份单选按钮的标识设置为“0”
            this.allYear.Tag = 0;

            // 年份单选按钮赋值。
            int nowYear = DateTime.Now.Year;
            int nowYear1 = 0;

            // 今年。
            nowYear1 = nowYear;
            // For a current year N, this button shows "N年" and carries the tag string "N", which
            // getSearchCondition later parses back with int.Parse.
            yearCheckBox1.Content = nowYear1.ToString() + "年";
            yearCheckBox1.Tag = nowYear1.ToString();
            yearRadioList.Add(yearCheckBox1);

            // 前1年。
            nowYear1 = nowYear - 1;
            yearCheckBox2.Content = nowYear1.ToString() + "年";
            yearCheckBox2.Tag = nowYear1.ToString();
            yearRadioList.Add(yearCheckBox2);

            // 前2年。
            nowYear1 = nowYear - 2;
            yearCheckBox3.Content = nowYear1.ToString() + "年";
            yearCheckBox3.Tag = nowYear1.ToString();
            yearRadioList.Add(yearCheckBox3);

            // 前3年。
            nowYear1 = nowYear - 3;
            yearCheckBox4.Content = nowYear1.ToString() + "年";
            yearCheckBox4.Tag = nowYear1.ToString();
            yearRadioList.Add(yearCheckBox4);

            // 前4年。
            nowYear1 = nowYear - 4;
            yearCheckBox5.Content = (nowYear - 4).ToString() + "年";
            yearCheckBox5.Tag = nowYear1.ToString();
            yearRadioList.Add(yearCheckBox5);

            // 前4年以前。
            nowYear1 = nowYear - 4;
            // The sixth button shares the tag of the fifth (current year minus 4). Only the "前" in
            // its content tells them apart, and getSearchCondition checks for that character to
            // set cmd to "年前".
            yearCheckBox6.Content = (nowYear - 4).ToString() + "年前";
            yearCheckBox6.Tag = nowYear1.ToString();
            yearRadioList.Add(yearCheckBox6);

            // 取得项目一览数据。
            loadProjectList();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        
        /// <summary>
        /// The grid is rebound only when the response is non-null, its code equals
        /// REQ_STATUS_CODE_OK and its LIST is non-null. In every other case the grid silently keeps
        /// its previous rows.
        /// </summary>
        private void loadData(int year, string cmd, bool bCollect, string search)
        {
            // 取得项目一览数据。
            ProjectModel projectModel = new ProjectModel();
            // The access token comes from the shared ApplicationVariable.tokenInfo, so a token
            // must already be stored before this window loads data.
            ProjectRequestData projectRequestData = projectModel.getProjectList(year, cmd, bCollect, search, ApplicationVariable.tokenInfo.access_token);
            if (projectRequestData != null)
            {
                if (CommonConstant.REQ_STATUS_CODE_OK.Equals(projectRequestData.code))
                {
                    List<ProjectData> lstProject = projectRequestData.data.LIST;
                    if (lstProject != null)
                    {
                        // Assigning ItemsSource replaces the whole list rather than appending, and
                        // focus moves to the grid so the keyboard can select a row.
                        this.projectDataGrid.ItemsSource = lstProject;
                        this.projectDataGrid.Focus();
                    }
                }
            }
        }
        
        // 根据现有条件导入项目列表
        private void loadProjectList()
        {
            // A fresh condition is built on each call, so every reload reflects only the current
            // radio and text state.
            SearchCondition condition = new SearchCondition();
            // 取得搜索条件。
            getSearchCondition(condition);
            // 项目列表。
            loadData(condition.year, condition.cmd, condition.bCollect, condition.search);
        }
        
        // 取得搜索条件(搜索value)
        private void getSearchCondition(SearchCondition condition)
        {
            // year stays 0 and cmd stays empty when no button in yearRadioList is checked.
            int year = 0;
            string cmd = "";
            // bCollect is always true here; no control in this window changes it.
            bool bCollect = true;
            string search = CommonUtil.objToStr(this.searchValueText.Text).Trim();

            // The loop stops at the first checked button, so the list order decides which year
            // wins if more than one is checked.
            foreach (RadioButton rb in yearRadioList)
            {
                if (rb.IsChecked == true)
                {
                    string s = rb.Content.ToString();
                    year = int.Parse(rb.Tag.ToString());
                    // For the sixth button, the content "M年前" contains "前", so the result is year
                    // M with cmd "年前". The fifth button, "M年", gives year M with an empty cmd.
                    if (s.Contains("前"))
                    {
                        cmd = "年前";
                    }
                    break;
                }
            }

            condition.year = year;
            condition.bCollect = bCollect;
            condition.cmd = cmd;
            condition.search = search;
        }

        private void radionClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // 取得项目一览数据。
                loadProjectList();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void cancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void confirmClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // 光标沙漏。
                this.Cursor = Cursors.Wait; 

                // With no row selected, nothing happens and the window stays open. The finally
                // block restores the arrow cursor either way.
                if (projectDataGrid.SelectedItem != null)
                {
                    FinishSelectionOfProject();
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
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

        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // 光标沙漏。
                this.Cursor = Cursors.Wait; 

                // This follows the same path as confirmClick, so confirming and double-clicking
                // behave the same.
                if (projectDataGrid.SelectedItem != null)
                {
                    FinishSelectionOfProject();
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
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

        /// <summary>
        /// The handler is empty, so selection changes have no effect until the user confirms or
        /// double-clicks.
        /// </summary>
        private void projectDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        
        private void search_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 重新加载（直接删除之前的数据，重新加载）
                loadProjectList();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void searchValueText_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return reuses the search button path, passing the key event arguments through as
                // the RoutedEventArgs.
                search_Click(sender, e);
            }
        }

        // 结束项目选择。
        private void FinishSelectionOfProject()
        {
            // 如果选择的项目为合计行，则不更新选择。
            ProjectData pd = this.projectDataGrid.SelectedItem as ProjectData;
            // The "as" cast yields null when the selected item is not a ProjectData. In that case
            // a message is shown and the dialog stays open.
            if (pd == null)
            {
                MessageBox.Show(MessageConstant.MESSAGE_I_219);//未选择项目。
            }
            else
            {
                // 取得所选的项目数据。
                this.prData = pd;
                ProjectId = prData.projectId;
                ProjectCode = prData.projectCode;
                ProjectName = prData.projectName;
                // Callers should read prData and the three properties only after the dialog result
                // is true.
                DialogResult = true;
                Close();
            }
        }
    }

    /// <summary>
    /// 结构体定义(用于记录当前布局的那些设置)
    /// </summary>
    public struct CurrentLayoutSettings
    {
        /// <summary>
        /// The struct holds plain fields only, and this file never reads or writes them.
        /// </summary>
        public string DramFrameLocalPath;
        public string DrawframeBlockName;
        public string PaperSizeName;
        public Autodesk.AutoCAD.Geometry.Point3d InsertPoint;
        public Autodesk.AutoCAD.Geometry.Scale3d Scale;
        public double InsertAngel;
        public System.Collections.Hashtable AttHashtable;
    }

    /// <summary>
    /// 图框样式分类
    /// </summary>
    enum DrawFrameType
    {
        /// <summary>
        /// kFormal and kSmall take the implicit values 1 and 2.
        /// </summary>
        kRecent = 0,        //新
        kFormal,            //旧
        kSmall,             //小图
    }

    // 阶层种类
    public enum NodeType
    {
        RootNode,
        LeafNode,
        StructureNode,
    };

    // PDF的种类
    public enum PdfType
    {
        /// <summary>
        /// kSigned and kSealed take the implicit values 1 and 2.
        /// </summary>
        kNormal = 0,
        kSigned,
        kSealed,
    }

    /// <summary>
    /// 检索条件
    /// </summary>
    class SearchCondition
    {
        // 年份
        public int year { get; set; }

        // 年份小于查询
        public string cmd { get; set; }

        // true:包含已完成的项目／false:不包含已完成的项目
        public bool bCollect { get; set; }

        // 搜索
        public string search { get; set; }
    }

}
