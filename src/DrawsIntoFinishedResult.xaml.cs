/*
 * Shows a list of drawing results in a grid, with the total file count and the number of files
 * whose bFinished is set. The caller must set resultList and then call ShowDrawInfo to display it.
 */
using CDCD_JasonSerielData;
using CDCS_Util;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;

namespace TorraLix
{
    /// <summary>
    /// DrawsIntoFinishedResult.xaml 的交互逻辑
    /// </summary>
    public partial class DrawsIntoFinishedResult : Window
    {
        /// <summary>
        /// Must be assigned before ShowDrawInfo. If it is null, showMessage throws and the error is
        /// reported through ExceptionUtil.
        /// </summary>
        public List<FinishedDrawInfo> resultList
        {
            get; set;
        }
        //显示提示消息
        private void showMessage(List<FinishedDrawInfo> draws)
        {
            // The two labels show the list's Count and the number of entries with bFinished set.
            label_Files.Content = "文件总数:" + (draws.Count)+"个";
            int successCount = 0;
            foreach(FinishedDrawInfo draw in draws)
            {
                if (draw.bFinished)
                {
                    ++successCount;
                }
            }
            label_Finished.Content = "进成品成功:" + successCount+"个";
        }

        public DrawsIntoFinishedResult()
        {
            try
            {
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

        public void ShowDrawInfo()
        {
            try
            {
                // Clearing the source first makes the grid rebind even when the same list object
                // is assigned again.
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = resultList;
                //显示图纸数量
                showMessage(resultList);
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
        /// Only closes the window; it does not change resultList.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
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

        
    }
}
