/*
 * Shows a list of ConfigFileInfo records in a grid and closes when cancel is pressed. The caller
 * creates the window, passes the list through SetDataList, and then shows it. Each method sends a
 * WebException, wrapped in a BaseException, or any other exception as it is, to
 * ExceptionUtil.ExceptionExport instead of letting it escape.
 */
using CDCD_JasonSerielData;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using CDCS_Util;

namespace TorraLix
{
    /// <summary>
    /// ConfigFilerResultWnd.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigFilerResultWnd : Window
    {
        public ConfigFilerResultWnd()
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
        /// <summary>
        /// The grid displays the list object itself, so the list should be complete before this
        /// call. A null list leaves the grid empty. Later additions to a List are not shown,
        /// because List raises no change notifications.
        /// </summary>
        public void SetDataList(List<ConfigFileInfo> dataList)
        {
            try
            {
                this.dataGrid.ItemsSource =dataList;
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

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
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

        }
    }
}
