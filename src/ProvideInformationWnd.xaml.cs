/*
 * Runs a dialog for choosing which design files to provide, filtered by specialty. Before showing
 * it, the caller fills the public fields: the parallel spCodes/spNames arrays, provideList,
 * provideUserID and provideUserName. Window_Loaded builds the specialty combo box, labels each of
 * the provider's files by referenceFlag, binds the files of the provider and first specialty to
 * the grid, and marks them all selected through BSelected. Changing the specialty rebinds the grid
 * the same way. The provide button writes the chosen files, memo, specialty, provide type and
 * message flag back to public fields and closes with DialogResult true; the caller reads those
 * fields afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;

namespace TorraLix
{
    /// <summary>
    /// ProvideInformationWnd.xaml 的交互逻辑
    /// </summary>
    public partial class ProvideInformationWnd : Window
    {
        /// <summary>
        /// Parallel with spNames by index. spNames must have at least as many entries as this
        /// array, or initSpecialtyTable throws.
        /// </summary>
        public string[] spCodes;
        public string[] spNames;
        /// <summary>
        /// Set from the radio buttons in provideInfoButton_Click: 1 for init, 2 for final 1, 3 for
        /// final 2.
        /// </summary>
        public int provideType = 1;
        public string provideUserID;
        public string provideUserName;
        public bool messageFlag = false;
        /// <summary>
        /// Every element must be a DesignAreaFile, because the foreach loops cast each item to that
        /// type.
        /// </summary>
        public IList provideList;
        /// <summary>
        /// Filled only by provideInfoButton_Click with the rows whose BSelected is true.
        /// </summary>
        public IList selectProvideList;
        public string provideContent;
        public string selectSpecialtyCode;
        public string selectSpecialtyName;


        public ProvideInformationWnd()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }


        /// <summary>
        /// Passes a throwaway checked CheckBox as the sender to cbSelectAll_Click, so every bound
        /// row gets BSelected = true without touching the header checkbox on screen.
        /// </summary>
        private void InitDefaultSelectAll()
        {
            CheckBox selectall = new CheckBox();
            selectall.IsChecked = true;
            cbSelectAll_Click(selectall, new RoutedEventArgs());
        }

        /// <summary>
        /// 全部选上
        /// </summary>
        /// <param name="dataGridName">被选上的DataGrid表格</param>
        private void selectAllChecked(DataGrid dataGridName)
        {
            // SelectAll only highlights rows. The loop then ticks the checkbox cells, but only for
            // rows whose containers exist; rows that are not generated are skipped.
            dataGridName.SelectAll();
            for (int i = 0; i < dataGridName.Items.Count; ++i)
            {
                //DataGrid layout时不会创建row及之下的object，所以根据i直接获取的row可能会是null
                DependencyObject dependencyObject =
                    dataGridName.ItemContainerGenerator.ContainerFromIndex(i);
                if (dependencyObject == null) { continue; }
                DataGridRow row = (DataGridRow)dependencyObject;
                if (row == null) { continue; }

                //获取了row，但考虑到datagrid突然删除行的情况，row没被布局，cellcontent获取的是null
                FrameworkElement cellContent = provideDrawsDataGrid.Columns[0].GetCellContent(row);
                if (cellContent == null) { continue; }

                CheckBox itemIsSelected = (CheckBox)cellContent;
                if (itemIsSelected.IsChecked == false)
                {
                    itemIsSelected.IsChecked = true;
                }
            }
        }

        private void selectAllUnChecked(DataGrid dataGridName)
        {
            // Same walk as selectAllChecked, but it clears the highlight and unticks the column-0
            // checkboxes of generated rows.
            dataGridName.UnselectAll();
            for (int i = 0; i < dataGridName.Items.Count; ++i)
            {
                //DataGrid layout时不会创建row及之下的object，所以根据i直接获取的row可能会是null
                DependencyObject dependencyObject =
                    dataGridName.ItemContainerGenerator.ContainerFromIndex(i);
                if (dependencyObject == null) { continue; }
                DataGridRow row = (DataGridRow)dependencyObject;
                if (row == null) { continue; }

                //获取了row，但考虑到datagrid突然删除行的情况，row没被布局，cellcontent获取的是null
                FrameworkElement cellContent = dataGridName.Columns[0].GetCellContent(row);
                if (cellContent == null) { continue; }

                CheckBox itemIsSelected = (CheckBox)cellContent;
                if (itemIsSelected.IsChecked == true)
                {
                    itemIsSelected.IsChecked = false;
                }
            }
        }


        /// <summary>
        /// Builds one row per index of spCodes, in array order. Window_Loaded then selects the
        /// first row by default.
        /// </summary>
        private DataTable initSpecialtyTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("spCode", typeof(string)));
            dt.Columns.Add(new DataColumn("spName", typeof(string)));
            int size = spCodes.Length;
            for (int i = 0; i < size; i++)
            {
                DataRow row = dt.NewRow();
                row["spCode"] = spCodes[i];
                row["spName"] = spNames[i];
                dt.Rows.Add(row);
            }
            return dt;
        }


        private void Window_Initialized(object sender, EventArgs e)
        {

        }

        private void specialtyListcomboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedValue yields spCode because Window_Loaded set SelectedValuePath to
                // "spCode".
                selectSpecialtyCode = CommonUtil.objToStr(specialtyListcomboBox.SelectedValue);
                List<DesignAreaFile> sourceLists = new List<DesignAreaFile>();
                // Keeps a file only if it belongs to the provider and to the chosen specialty. For
                // example, with provideUserID "u1" and specialty "A", file (u1, A) is kept, while
                // (u2, A) and (u1, B) are dropped.
                foreach (DesignAreaFile designAreaFile in provideList)
                {
                    //不是供图人上提供的资料
                    if (!CommonUtil.objToStr(designAreaFile.designerUserId).Equals(CommonUtil.objToStr(provideUserID)))
                    {
                        continue;
                    }
                    //不是选中专业的资料
                    if (!designAreaFile.specialtyCode.Equals(selectSpecialtyCode))
                    {
                        continue;
                    }
                    sourceLists.Add(designAreaFile);
                }
                // Clearing ItemsSource first makes the grid drop its old rows before the new list
                // is attached.
                provideDrawsDataGrid.ItemsSource = null;
                provideDrawsDataGrid.ItemsSource = sourceLists;
                // Every row shown after a specialty change starts selected again, whatever was
                // ticked before.
                InitDefaultSelectAll();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //Combobox 选择清空
                specialtyListcomboBox.ItemsSource = null;

                provideInfoUserLabel.Content = "";
                provideInfoMemoTextBox.Text = "";
                provideDrawsDataGrid.ItemsSource = null;
                sendMessageCheckBox.IsChecked = false;

                DataTable dtSpecialty = initSpecialtyTable();
                specialtyListcomboBox.ItemsSource = dtSpecialty.DefaultView;
                specialtyListcomboBox.DisplayMemberPath = "spName";
                specialtyListcomboBox.SelectedValuePath = "spCode";
                // Setting SelectedIndex raises SelectionChanged, which filters the grid once. The
                // code below then rebinds it after the referenceContent labels have been set.
                specialtyListcomboBox.SelectedIndex = 0;


                provideInfoUserLabel.Content = provideUserName;
                sendMessageCheckBox.IsChecked = false;
                initRadioBtn.IsChecked = true;
                selectSpecialtyCode = CommonUtil.objToStr(specialtyListcomboBox.SelectedValue);
                List<DesignAreaFile> sourceLists = new List<DesignAreaFile>();
                foreach (DesignAreaFile designAreaFile in provideList)
                {
                    //不是供图人上提供的资料
                    if (!CommonUtil.objToStr(designAreaFile.designerUserId).Equals(CommonUtil.objToStr(provideUserID)))
                    {
                        continue;
                    }
                    // Maps flags 0–3 to display labels; any other value leaves referenceContent
                    // unchanged. Labels are set on all of the provider's files before the
                    // specialty filter, so rows shown after a specialty change already carry them.
                    if (designAreaFile.referenceFlag == 0)
                    {
                        designAreaFile.referenceContent = "未提";
                    }
                    else if (designAreaFile.referenceFlag == 1)
                    {
                        designAreaFile.referenceContent = "初转";
                    }
                    else if (designAreaFile.referenceFlag == 2)
                    {
                        designAreaFile.referenceContent = "终转1";
                    }
                    else if (designAreaFile.referenceFlag == 3)
                    {
                        designAreaFile.referenceContent = "终转2";
                    }
                    //不是选中专业的资料
                    if (!designAreaFile.specialtyCode.Equals(selectSpecialtyCode))
                    {
                        continue;
                    }
                    sourceLists.Add(designAreaFile);
                }
                provideDrawsDataGrid.ItemsSource = sourceLists;

                InitDefaultSelectAll();


            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void cbSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cb = (CheckBox)sender;
                // IsChecked is nullable, so only true selects; false or null clears BSelected on
                // every item.
                bool selectAll = cb.IsChecked == true;
                if (null != provideDrawsDataGrid.ItemsSource)
                {
                    // Sets the BSelected data flag on the bound items themselves, unlike the
                    // allSelectCheckBox handlers, which tick the visible cells.
                    foreach (DesignAreaFile itemSource in provideDrawsDataGrid.ItemsSource as List<DesignAreaFile>)
                    {
                        itemSource.BSelected = selectAll;
                    }
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void provideInfoButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selection comes from BSelected, not from the grid's row highlight. A null
                // ItemsSource throws here, and the catch below reports it.
                selectProvideList = (provideDrawsDataGrid.ItemsSource as List<DesignAreaFile>).Where(x => x.BSelected).ToList();
                if (null == selectProvideList || selectProvideList.Count == 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_012);
                    return;
                }
                provideContent = provideInfoMemoTextBox.Text;
                selectSpecialtyCode = CommonUtil.objToStr(specialtyListcomboBox.SelectedValue);
                // Text returns the displayed spName, which pairs with the spCode read just above.
                selectSpecialtyName = CommonUtil.objToStr(specialtyListcomboBox.Text);
                // The checks run in order, so a later checked button wins. If none is checked,
                // provideType keeps its previous value, which starts at 1.
                if (initRadioBtn.IsChecked == true)
                {
                    provideType = 1;
                }
                if (finalRadioBtn1.IsChecked == true)
                {
                    provideType = 2;
                }
                if (finalRadioBtn2.IsChecked == true)
                {
                    provideType = 3;
                }
                if (sendMessageCheckBox.IsChecked == true)
                {
                    messageFlag = true;
                }
                else
                {
                    messageFlag = false;
                }
                // The caller should read the output fields only when DialogResult is true; cancel
                // sets it to false.
                this.DialogResult = true;
                Close();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        private void allSelectCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                selectAllChecked(provideDrawsDataGrid);
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void allSelectCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                selectAllUnChecked(provideDrawsDataGrid);
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
    }
}
