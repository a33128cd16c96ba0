/*
 * Shows the candidate files in a grid whose ItemsSource is the caller's collection, and lets the
 * user mark them one by one or all at once through BSelected. Confirm copies the marked entries
 * into the public useList and sets DialogResult to true; cancel sets it to false and leaves
 * useList as it was.
 */
using CDCD_JasonSerielData;
using CDCS_Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace TorraLix
{
    /// <summary>
    /// BatchPlotToPdfAreaWnd.xaml 的交互逻辑
    /// </summary>
    public partial class BatchPlotToPdfAreaWnd : Window
    {
        /// <summary>
        /// Filled only by the confirm handler, and public so it can be read once the dialog has
        /// closed.
        /// </summary>
        public List<FinishedFileCreatePDFDataInfo> useList = new List<FinishedFileCreatePDFDataInfo>();
        /// <summary>
        /// Same instance as the grid's ItemsSource; the confirm and select-all handlers read and
        /// write its BSelected flags.
        /// </summary>
        private ObservableCollection<FinishedFileCreatePDFDataInfo> dataList;
        public BatchPlotToPdfAreaWnd(ObservableCollection<FinishedFileCreatePDFDataInfo> fileList)
        {
            try
            {
                this.InitializeComponent();
                if (this.DataGrid != null)
                    this.DataGrid.ItemsSource = fileList;
                dataList = fileList;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }


        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers show 1-based positions, so the first row is labelled 1.
            e.Row.Header = (e.Row.GetIndex() + 1);
        }

        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DialogResult is set before the list is built, but the rest of the handler still
                // runs. Clear drops entries from any earlier fill, so the list always reflects the
                // current marks.
                this.DialogResult = true;
                this.Close();

                useList.Clear();
                foreach (FinishedFileCreatePDFDataInfo fInfo in dataList)
                {
                    if (fInfo.BSelected)
                    {
                        useList.Add(fInfo);
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// 批量选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cobSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cbox = (CheckBox)sender;
                // An indeterminate (null) check state counts as false, so it unmarks every row.
                bool boxValue = cbox.IsChecked == true;

                if (dataList != null)
                {
                    foreach (FinishedFileCreatePDFDataInfo fInfo in dataList)
                    {
                        fInfo.BSelected = boxValue;
                     }
                }
            }
            catch (System.Net.WebException ex)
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
