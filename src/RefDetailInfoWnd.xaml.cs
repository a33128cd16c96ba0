/*
 * Fills in a display message for each reference record from its status code and shows the records
 * in RefDataGrid. SetData rewrites the msg field of the given items in place and then binds the
 * same list to the grid. The confirm button only closes the window. Each entry point reports a
 * WebException through ExceptionUtil as a server-connection failure and passes any other exception
 * on unchanged.
 */
using System;
using System.Collections.Generic;
using System.Net;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;


namespace TorraLix
{
    /// <summary>
    /// RefDetailInfoWnd.xaml 的交互逻辑
    /// </summary>
    public partial class RefDetailInfoWnd : System.Windows.Window
    {
        /// <summary>
        /// Sets msg from refStatus: 0 gets the latest-version text, 1 a warning, 2 an error. Any
        /// other status leaves msg as it was, and a null list does nothing.
        /// </summary>
        private void SetMsg(List<DwgRefDetailInfoRequestListData> refList)
        {
            if (refList == null)
                return;
            foreach (DwgRefDetailInfoRequestListData item in refList)
            {
                if (item.refStatus == 0)
                {
                    item.msg = "最新版";
                }
                else if (item.refStatus == 1)
                {
                    item.msg = "警告：有最新版未进成品";
                }
                else if (item.refStatus == 2)
                {
                    item.msg = "错误：该文件未进成品";
                }


            }

        }

        public RefDetailInfoWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 设置窗口数据
        /// </summary>
        /// <param name="refList"></param>
        public void SetData(List<DwgRefDetailInfoRequestListData> refList)
        {
            try
            {
                // Clearing the source first makes the grid rebuild its rows even when refList is
                // the instance already bound, since List<T> raises no change notifications.
                RefDataGrid.ItemsSource = null;
                // The messages are written before rebinding so the new rows show them.
                SetMsg(refList);
                RefDataGrid.ItemsSource = refList;
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void confirmButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
    }
}
