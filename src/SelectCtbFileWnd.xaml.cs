/*
 * Lets the user choose one ctb file name from a combo box filled from CADUtil.GetCtbFileList when
 * the window loads, and returns it through SelectCtbFile with a true dialog result. Cancel returns
 * false without touching SelectCtbFile. The handlers catch only WebException and
 * Autodesk.AutoCAD.Runtime.Exception, so any other exception passes out of the handler.
 */
using CDCD_JasonSerielData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Runtime;
using CDCS_Util;
namespace TorraLix
{
    /// <summary>
    /// SelectCtbFileWnd.xaml 的交互逻辑
    /// </summary>
    public partial class SelectCtbFileWnd : Window
    {
        public string SelectCtbFile { get; set; }
        public SelectCtbFileWnd()
        {
            try
            {
                InitializeComponent();

            }
            catch (WebException ex1)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex1));

            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex2)
            {
                ExceptionUtil.ExceptionExport(ex2);


            }
        }
        /// <summary>
        /// Sets DialogResult to false so the caller sees a cancel. This handler has no catch.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// If the combo text is null or empty, the method returns early and leaves the window open
        /// so the user can pick again. Text holds the display column, which here is the same
        /// ctbFile column used as the value.
        /// </summary>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SelectCtbFile = this.ctbFileComboBox.Text;
                if (this.SelectCtbFile == null || this.SelectCtbFile.Length == 0)
                {
                    return;
                }
                this.DialogResult = true;
                this.Close();


            }
            catch (WebException ex1)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex1));

            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex2)
            {
                ExceptionUtil.ExceptionExport(ex2);


            }

        }


        /// <summary>
        /// Builds a one-column table with one row per name from CADUtil.GetCtbFileList, kept in
        /// list order. A null or empty list gives a table that has the column but no rows.
        /// </summary>
        private DataTable InitCtbFileList()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("ctbFile", typeof(string)));
            List<string> fileNameList = CADUtil.GetCtbFileList();
            if (fileNameList != null && fileNameList.Count > 0)
            {
                foreach (string ctbFile in fileNameList)
                {
                    DataRow dr = dt.NewRow();
                    dr["ctbFile"] = ctbFile;
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }
        /// <summary>
        /// Clears ItemsSource first, then binds the table view with ctbFile as both the display and
        /// the value column. The first row is selected only when one exists.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                AppEvents.DoEvents();
                this.ctbFileComboBox.ItemsSource = null;
                DataTable ctbFileDataTable = this.InitCtbFileList();
                this.ctbFileComboBox.ItemsSource = ctbFileDataTable.DefaultView;
                this.ctbFileComboBox.DisplayMemberPath = "ctbFile";
                this.ctbFileComboBox.SelectedValuePath = "ctbFile";
                if (ctbFileDataTable.Rows.Count > 0)
                {
                    this.ctbFileComboBox.SelectedIndex = 0;
                }
                AppEvents.DoEvents();
            }
            catch (WebException ex1)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex1));

            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex2)
            {
                ExceptionUtil.ExceptionExport(ex2);


            }

        }
    }
}
