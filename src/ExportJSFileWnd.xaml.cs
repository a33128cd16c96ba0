/*
 * A WPF dialog that displays the project name and drawing-package name it was given. The caller
 * fills the public fields, then Window_Loaded passes them to init, which copies the two names into
 * labels; the cancel button closes the window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;
using CDCS_Model;
using CDCS_JsonFileUtil;
using System.Windows.Forms;

namespace TorraLix
{
    /// <summary>
    /// 导出JS文件界面.xaml 的交互逻辑
    /// </summary>
    public partial class ExportJSFileWnd : Window
    {
        /// <summary>
        /// The caller must set ProjectName and PackageName before the Loaded event, because init
        /// reads them only once and later changes do not refresh the labels.
        /// </summary>
        public string ProjectID;//项目id
        public string ProjectName;//项目名称
        public string PackageID;//图纸包id
        public string PackageName;//图纸包名称
        public ExportJSFileWnd()
        {
            InitializeComponent();
        }
        /// <summary>
        ///取消按钮
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Close ends the dialog directly, with no confirmation step.
            this.Close();
        }
        /// <summary>
        ///确定按钮
        /// </summary>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        ///选择项目时，下拉框切换
        /// </summary>
        private void cmbProject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        ///界面启动，初始化数据
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The Loaded event fires after the controls are built, so the labels exist here.
            init();
        }
        /// <summary>
        ///初始化
        /// </summary>
        private void init()
        {
            // A null name leaves the label blank.
            label.Content = ProjectName;
            label_Copy.Content = PackageName;
        }
        private void bindSubitem()
        {
        }
        /// <param name="dataList">相关扩展属性集合</param>
        /// <param name="allDrawList">图纸包下的所有图纸详细信息集合</param>
        private void setShowText(List<RelateSubitemData> dataList,List<DesignFileListResultData> allDrawList)
        {
        }
    }
}
