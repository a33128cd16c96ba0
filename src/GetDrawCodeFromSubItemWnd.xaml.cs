/*
 * Dialog for picking drawings from a project sub-item, limited to one specialty. The caller sets
 * the public properties, including subitemList and specialtyCode, before showing it. On first
 * activation the sub-item combo is filled and its first entry selected, which fires
 * cbSubItem_SelectionChanged. That handler fetches the sub-item's files through DesignAreaModel,
 * keeps those whose specialty matches in dataList, binds the grid and sorts it by a generated
 * position key. After Insert closes the dialog with true, the caller reads GetSelectDrawIdList and
 * GetSelectSubitemId.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CDCS_Model;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;
using System.Windows.Controls;

namespace TorraLix
{
    /// <summary>
    /// GetDrawCodeFromSubItemWnd.xaml 的交互逻辑
    /// </summary>
    public partial class GetDrawCodeFromSubItemWnd : Window
    {
        public string projectId { get; set; }

        /// <summary>
        /// Bound to the combo only once, on first activation, so assigning a new list afterwards
        /// does not change the combo.
        /// </summary>
        public List<ProjectSubitem> subitemList { get; set; }

        public string specialtyCode { get; set; }

        /// <summary>
        /// allSpcodes and tzSpcodes go unchanged to getProjectSubitemFileListNew. specialtyCode is
        /// applied afterwards, as a filter on the returned files.
        /// </summary>
        public string[] allSpcodes { get; set; }

        public string[] tzSpcodes { get; set; }

        private bool bFirstActive { get; set; } = true;

        /// <summary>
        /// Rows shown in the grid. The same instance is cleared and refilled on each sub-item
        /// change, and its bSelected flags are read by Insert and by GetSelectDrawIdList.
        /// </summary>
        List<DwgFileWithDrawCode> dataList = new List<DwgFileWithDrawCode>();

        public GetDrawCodeFromSubItemWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void LoadSubitemBox()
        {
            this.cbSubItem.ItemsSource = this.subitemList;
            if (this.subitemList != null && this.subitemList.Count > 0)
            {
                // Selecting index 0 raises SelectionChanged, so the first sub-item's drawings load
                // at once. A null or empty list leaves nothing selected and the grid empty.
                this.cbSubItem.SelectedIndex = 0;
            }
        }





        /// <summary>
        /// Returns the dwgFileId of every ticked row, in dataList order. Nothing ticked, or an
        /// exception, yields an empty list rather than null.
        /// </summary>
        public List<string> GetSelectDrawIdList()
        {
            try
            {
                List<string> selectDrawList = new List<string>();
                foreach (DwgFileWithDrawCode drawInfo in dataList)
                {
                    if (drawInfo.bSelected)
                    {
                        selectDrawList.Add(drawInfo.dwgFileId);
                    }
                }

                return selectDrawList;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
                return new List<string>();
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return new List<string>();
            }
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
            Close();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void btInsert_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool retVal = false;
                // Insert closes with true only when at least one row is ticked. Otherwise it shows
                // a message and the dialog stays open.
                foreach (DwgFileWithDrawCode drawInfo in dataList)
                {
                    if (drawInfo.bSelected)
                    {
                        retVal = true;
                        break;
                    }
                }
                if (retVal == false)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_271);
                }

                if (retVal)
                {
                    this.DialogResult = true;
                    Close();
                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Initialized(object sender, EventArgs e)
        {

        }

        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                // Activated fires every time the window regains focus. The flag limits loading to
                // the first time, so returning to the dialog keeps the current sub-item and ticks.
                if (this.bFirstActive)
                {
                    this.bFirstActive = false;
                    AppEvents.DoEvents();
                    LoadSubitemBox();
                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void cbSubItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The grid is unbound and the rows cleared first, so a sub-item with no id leaves
                // it empty instead of keeping the previous rows.
                drawCodeGrid.ItemsSource = null;
                dataList.Clear();
                string subitemId = CommonUtil.objToStr(this.cbSubItem.SelectedValue);
                if (subitemId == "" || subitemId.Length == 0)
                {
                    return;
                }

                // The fetched files are filtered by specialty into the shared dataList, and the
                // same list instance becomes the grid source.
                List<DesignAreaFile> dwgList = DownLoadDwgInfo(subitemId);
                CreateDrawGridDataList(specialtyCode, dwgList, dataList);
                drawCodeGrid.ItemsSource = dataList;

                MakeNewSortValueAndRefreshGrid();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ExceptionEnum.DataProvider_Exception_GetDataFail));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void MakeNewSortValueAndRefreshGrid()
        {
            // Each row gets a key made from its 1-based position, formatted to width 3 by
            // CommonUtil.ConvertStringToWidth. The third row's key comes from "3".
            int columnNO = 0;
            foreach (DwgFileWithDrawCode drawCodeInfo in dataList)
            {
                columnNO++;
                drawCodeInfo.sortValue = CommonUtil.ConvertStringToWidth(columnNO.ToString(), 3);
            }

            RefreshGrid();
        }

        private void RefreshGrid()
        {
            // Needs drawCodeGrid.ItemsSource to be bound, which holds because this is only reached
            // after binding. Clearing first keeps a single ascending sort on sortValue across
            // repeated refreshes.
            System.ComponentModel.ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(drawCodeGrid.ItemsSource);

            view.SortDescriptions.Clear();
            System.ComponentModel.SortDescription sd2 = new System.ComponentModel.SortDescription("sortValue", System.ComponentModel.ListSortDirection.Ascending);
            view.SortDescriptions.Add(sd2);
        }


        private List<DesignAreaFile> DownLoadDwgInfo(string subitemId)
        {
            // A null service result becomes an empty list, so callers never receive null.
            List<DesignAreaFile> retDwgList = new List<DesignAreaFile>();

            DesignAreaModel designAreaModel = new DesignAreaModel();

            // 获取 dwg 图纸
            List<DesignAreaFile> dwgList = designAreaModel.getProjectSubitemFileListNew(subitemId, allSpcodes, tzSpcodes, 2, 0,
                ApplicationVariable.userInfo.OBJ.userId, ApplicationVariable.tokenInfo.access_token);
            if (dwgList != null)
            {
                retDwgList.AddRange(dwgList);
            }

            return retDwgList;
        }

        private void CreateDrawGridDataList(string specialtyCode,List<DesignAreaFile> dwgList, List<DwgFileWithDrawCode> dataList)
        {
            // The dataList parameter is emptied again here. A file is kept only when its
            // specialtyCode string equals this window's specialtyCode exactly; any other value,
            // including null, drops the file.
            dataList.Clear();
            if (dwgList == null)
            {
                return;
            }

            foreach (DesignAreaFile item in dwgList)
            {
                if (specialtyCode.Equals(item.specialtyCode))
                {
                    DwgFileWithDrawCode dwgInfo = new DwgFileWithDrawCode();
                    dwgInfo.dwgFileId = item.dwgFileId;
                    dwgInfo.dwgFileName = item.dwgFileName;
                    dwgInfo.dwgFileDetailId = item.dwgFileDetailId;
                    dataList.Add(dwgInfo);
                }
            }
        }

        /// <summary>
        /// Reads the combo's current value through CommonUtil.objToStr, the same conversion the
        /// selection handler uses. The result therefore names the sub-item whose drawings were on
        /// screen at close.
        /// </summary>
        public string GetSelectSubitemId()
        {
            return CommonUtil.objToStr(this.cbSubItem.SelectedValue);
        }
    }
}
