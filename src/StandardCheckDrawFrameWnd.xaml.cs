/*
 * Shows the result of a drawing frame check. The caller sets DwgFile and DrawFrameList, and on
 * load the window prints DwgFile.Msg in the text box and lists the frame entries in the grid.
 * Handlers pass exceptions to ExceptionUtil.ExceptionExport, wrapping a WebException in a
 * BaseException.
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
    /// StandardCheckDrawFrameWnd.xaml 的交互逻辑
    /// </summary>
    public partial class StandardCheckDrawFrameWnd : Window
    {
        public StandardCheckDrawFrameWnd()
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
        /// Both must be set before the window loads. They are read once in Window_Loaded and are
        /// not watched afterwards.
        /// </summary>
        public DrawFrameCheckResultInfo DwgFile { get; set; }
        public List<DrawFrameCheckResultInfo> DrawFrameList { get; set; }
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
            try
            {
                // A null DwgFile throws here and the generic catch reports it, so the grid is not
                // filled either.
                this.msgBox.Text = "dwg检测信息:"+this.DwgFile.Msg;
                this.dataGrid.ItemsSource =this.DrawFrameList;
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
