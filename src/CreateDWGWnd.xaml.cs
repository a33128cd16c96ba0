/*
 * Collects the inputs for a new DWG drawing. The caller fills the specialty arrays, the existing
 * file names and the parts flag, shows the dialog, and reads the public result fields after a true
 * DialogResult. On load the specialties are bound to one combo box, and each specialty change
 * fetches that specialty's templates with the current access token to fill the second combo box,
 * enabling Confirm only when templates exist. Confirm builds the ".dwg" name and checks it for
 * validity and against the existing names, closing only when both checks pass. Every handler
 * exports a WebException wrapped with the health-check message, and any other exception as it is.
 */
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TorraLix
{
    public partial class CreateDWGWnd:Window
    {
        /// <summary>
        /// 专业代码
        /// </summary>
        public string[] spCodes;

        /// <summary>
        /// 专业名称
        /// </summary>
        public string[] spNames;

        /// <summary>
        /// 文件名称列表
        /// </summary>
        public string[] fileNames;

        /// <summary>
        /// 选择专业代码
        /// </summary>
        public string selectSpecialtyCode;

        /// <summary>
        /// 选择专业名称
        /// </summary>
        public string selectSpecialtyName;

        /// <summary>
        /// 新文件名
        /// </summary>
        public string newFileName;

        /// <summary>
        /// 模板文件名
        /// </summary>
        public string templateFileName;

        /// <summary>
        /// Copied into the parts check box on load, so the caller sets it before showing the window
        /// to preset that choice.
        /// </summary>
        public Boolean bPartsFlag = false;

        /// <summary>
        /// 部件的标志
        /// </summary>
        public string partsFlag;

        /// <summary>
        /// Fills the template combo box for the currently selected specialty. The single selected
        /// code is wrapped in an array for getTemplateListBySPCodes, the returned Hashtable is
        /// looked up by that same code, and its value is cast to a List of TemplateInfo.
        /// </summary>
        private void initTemplateComboBox()
        {
            string[] spCode2 = { CommonUtil.objToStr(specialtyListcomboBox.SelectedValue) };
            CreateDWGModel cm = new CreateDWGModel();
            Hashtable hashTemp = cm.getTemplateListBySPCodes(spCode2, ApplicationVariable.tokenInfo.access_token);

            // A missing key, a null list or an empty list all leave Confirm disabled, so no
            // drawing can be confirmed without a template.
            if (hashTemp.ContainsKey(spCode2[0])) {
                List<TemplateInfo> templateList = (List<TemplateInfo>)hashTemp[spCode2[0]];
                if (templateList != null && templateList.Count > 0) {
                    DataTable templateDT = initTemplateTable(templateList);
                    // Both the displayed text and the selected value are the template's fileName,
                    // which confirmButton_Click copies into templateFileName; the filePath column
                    // is carried but neither shown nor selected.
                    templeteListcomboBox.ItemsSource = templateDT.DefaultView;
                    templeteListcomboBox.DisplayMemberPath = "fileName";
                    templeteListcomboBox.SelectedValuePath = "fileName";
                    // Preselects the first template so a value exists even if the user never opens
                    // the list.
                    templeteListcomboBox.SelectedIndex = 0;
                    confirmButton.IsEnabled = true;
                } else {
                    confirmButton.IsEnabled = false;
                }
            } else {
                confirmButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// 初期化专业List
        /// </summary>
        /// <returns></returns>
        private DataTable initSpecialtyTable()
        {
            // Builds one row per specialty code, pairing spCodes[i] with spNames[i]; spNames must
            // be at least as long as spCodes, or indexing it throws. For example, codes {"A","B"}
            // with names {"X","Y"} give rows (A,X) and (B,Y).
            DataTable specialtyDataTable = new DataTable();
            specialtyDataTable.Columns.Add(new DataColumn("spCode", typeof(string)));
            specialtyDataTable.Columns.Add(new DataColumn("spName", typeof(string)));
            int iSPCount = spCodes.Length;
            for (int iSPLoop = 0; iSPLoop < iSPCount; iSPLoop++) {
                DataRow newRow = specialtyDataTable.NewRow();
                newRow["spCode"] = spCodes[iSPLoop];
                newRow["spName"] = spNames[iSPLoop];
                specialtyDataTable.Rows.Add(newRow);
            }
            return specialtyDataTable;
        }

        /// <summary>
        /// One row per TemplateInfo, in list order, so the combo box lists templates in the order
        /// the model returned them.
        /// </summary>
        private DataTable initTemplateTable(List<TemplateInfo> lsttemplate)
        {
            DataTable templateDataTable = new DataTable();
            templateDataTable.Columns.Add(new DataColumn("fileName", typeof(string)));
            templateDataTable.Columns.Add(new DataColumn("filePath", typeof(string)));
            foreach (TemplateInfo tinfo in lsttemplate) {
                DataRow newRow = templateDataTable.NewRow();
                newRow["fileName"] = tinfo.templateFileName;
                newRow["filePath"] = tinfo.serverPath;
                templateDataTable.Rows.Add(newRow);
            }
            return templateDataTable;
        }

        /// <summary>
        /// Binds the specialties, displaying spName and keeping spCode as the value, then selects
        /// the first one and loads its templates. Confirm starts disabled and is enabled only when
        /// initTemplateComboBox finds templates.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try {
                specialtyListcomboBox.ItemsSource = null;
                templeteListcomboBox.ItemsSource = null;

                DataTable specialtyDataTable = initSpecialtyTable();
                specialtyListcomboBox.ItemsSource = specialtyDataTable.DefaultView;
                specialtyListcomboBox.DisplayMemberPath = "spName";
                specialtyListcomboBox.SelectedValuePath = "spCode";
                specialtyListcomboBox.SelectedIndex = 0;
                confirmButton.IsEnabled = false;

                initTemplateComboBox();
                cbParts.IsChecked = bPartsFlag;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Each specialty change clears the template list and requests templates again for the
        /// newly selected code, which decides afresh whether Confirm is enabled.
        /// </summary>
        private void specialtyListcomboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try {
                templeteListcomboBox.ItemsSource = null;
                initTemplateComboBox();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            
        }

        public CreateDWGWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void templeteListcomboBox_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void templeteListcomboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A false DialogResult tells the caller to ignore the result fields.
                DialogResult = false;
                this.Close();
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Shows a message and stays open when the name box is blank or whitespace. Otherwise it
        /// fills all result fields first and then validates; on any failure the fields keep the new
        /// values but the dialog stays open.
        /// </summary>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(fileNameTextBox.Text))
                {
                    // The extension is always appended, so the validity and duplicate checks both
                    // see the full name. For example, entering "plan" gives newFileName
                    // "plan.dwg".
                    newFileName = CommonUtil.Trim(fileNameTextBox.Text) + ".dwg";
                    templateFileName = CommonUtil.objToStr(templeteListcomboBox.SelectedValue);
                    selectSpecialtyCode = CommonUtil.objToStr(specialtyListcomboBox.SelectedValue);
                    // A combo box's Text shows the DisplayMemberPath value, so this is the
                    // specialty name rather than its code.
                    selectSpecialtyName = CommonUtil.objToStr(specialtyListcomboBox.Text);
                    // "1" when the parts box is checked; "2" when it is unchecked or
                    // indeterminate, since a null IsChecked also falls to the else branch.
                    if (cbParts.IsChecked == true)
                    {
                        partsFlag = "1";
                    }
                    else
                    {
                        partsFlag = "2";
                    }

                    string errMsg;
                    // An invalid name raises an AutoCAD alert with the validator's message, then
                    // focuses and selects the text box so the user can retype it.
                    if (!FileUtil.IsValidFileName(newFileName, out errMsg))
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(errMsg);
                        fileNameTextBox.Focus();
                        fileNameTextBox.SelectAll();
                        return;
                    }

                    //文件名不重复则可以继续，否则提示存在同名文件。
                    Boolean fileNameExistFlag = true;
                    // The flag stays true only when no trimmed entry of fileNames equals the new
                    // name, with case counting: an existing "plan.dwg" blocks "plan.dwg" but not
                    // "Plan.dwg". fileNames must be assigned by the caller, or this loop throws.
                    foreach (string fileName in fileNames)
                    {
                        if (CommonUtil.Trim(fileName).Equals(newFileName))
                        {
                            fileNameExistFlag = false;
                            break;
                        }
                    }
                    if(fileNameExistFlag)
                    {

                    }
                    else {
                        // Shown when an existing name matches; the dialog stays open.
                        MessageBox.Show(MessageConstant.MESSAGE_E_008);
                    }
                    if (fileNameExistFlag)
                    {
                        // Reached only by a valid, unused name, and reports true to the caller.
                        DialogResult = true;
                        this.Close();
                    }
                }
                else
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_270);
                }
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
        }
    }
}
