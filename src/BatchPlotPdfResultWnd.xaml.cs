/*
 * Shows the per-DWG plot logs after a batch plot, numbering each grid row. A converter in the same
 * file turns a success flag into the path of a correct or error icon.
 */
using CDCS_Model;
using CDCS_Util;
using CDCS_Util.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TorraLix
{
    /// <summary>
    /// BatchPlotPdfResultWnd.xaml 的交互逻辑
    /// </summary>
    public partial class BatchPlotPdfResultWnd : Window
    {

        public BatchPlotPdfResultWnd(IList<DwgFileLog> logs)
        {
            try
            {

                InitializeComponent();


                // A null list leaves the DataContext unset, so the grid stays empty.
                if (logs != null) resultDatagrid.DataContext = logs;
            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 序号列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void resultDatagrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row is labelled 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }

    /// <summary>
    /// 图标转换器
    /// </summary>
    public class PlotStatusToSourceConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed directly, so a null or non-bool value throws instead of falling
            // back to an icon.
            bool isSuccessed = (bool)value;
            if (isSuccessed)
                return CommonUtil.GetImagePath(CDCS_Static.CommonConstant.IMAGE_NAME_REF_CORRECT);
            else
                return CommonUtil.GetImagePath(CDCS_Static.CommonConstant.IMAGE_NAME_REF_ERROR);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; the grid never writes an icon back into a status.
            throw new NotSupportedException();
        }
    }
}
