/*
 * Shows the outcome of a PDF generation run. ShowDrawInfo puts the list of NameandError entries
 * into the grid and sets the status label, and the cancel button closes the window. Exceptions in
 * ShowDrawInfo go to ExceptionUtil.ExceptionExport.
 */
using CDCD_JasonSerielData;
using TorraLix;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using CDCS_Util;

namespace TorraLix
{
    /// <summary>
    /// ShowCreatePdfResultWnd.xaml 的交互逻辑
    /// </summary>
    public partial class ShowCreatePdfResultWnd : Window
    {
        public ShowCreatePdfResultWnd()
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
        public void ShowDrawInfo(List<NameandError> resultList)
        {
            try
            {
                // Resetting to null first makes the grid rebind even when the same list instance
                // is passed in again.
                this.dataGrid.ItemsSource = null;
                this.dataGrid.ItemsSource = resultList;
                string txt = "生成PDF结束";
                // The label always has the same prefix. A null or empty list adds a no-error
                // suffix, and any other list adds a suffix that points to the entries below.
                if (resultList == null || resultList.Count == 0)
                {
                    this.error_lab.Content = txt + ",无异常信息";
                }
                else
                {
                    this.error_lab.Content = txt + ",异常信息如下：";
                }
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
            this.Close();
        }
    }
}
