/*
 * Fills and reads the selector controls of two list pages, finished files and PDF drawings, and
 * turns the records fetched through ProjectModel into grid rows. In those rows a gray specialty
 * folder row comes before the first file of each specialty. Every id getter reads its ComboBox at
 * call time, so the combos must be filled before the fetch, build and grid methods run. Each build
 * method also fills a page-level field (FinishedProductFileList or PDFDrawFileList) that can hold
 * rows the grid does not show. Row colors come from comparing local copies with MD5 data. The last
 * two methods download and open a selected finished file, and save, sync and convert selected
 * design-area files to PDF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Application = System.Windows.Forms.Application;

using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using CDCS_Variable;

namespace TorraLix
{
    /// <summary>
    /// MainPage.xaml の相互作用ロジック
    /// </summary>
	public partial class MainPage : System.Windows.Controls.UserControl
	{
        /// <summary>
        /// 设定选择SubItem的数据
        /// </summary>
        /// <param name="lstPacket"></param>
        private void SetPacket_cpComboBoxData(List<ProjectPacket> lstPacket)
        {
            // The old items are dropped first, so a null or empty packet list leaves the combo
            // empty instead of showing the previous project's packets; the first entry is selected
            // only when at least one packet exists.
            packet_cpComboBox.ItemsSource = null;
            if (lstPacket != null && lstPacket.Count > 0)
            {
                // 设置成品文件SubItem ComboBox的数据
                packet_cpComboBox.ItemsSource = lstPacket;
                // 默认选中第一行
                packet_cpComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 设定选择SubItem的数据
        /// </summary>
        /// <param name="lstPacket"></param>
        private void SetPacket_DD_ComboBox_Data(List<ProjectPacket> lstPacket)
        {
            // Same pattern as the finished-file packet combo, applied to the PDF drawing page, so
            // the two pages keep separate packet selections.
            packet_ComboBox_DD.ItemsSource = null;
            if (lstPacket != null && lstPacket.Count > 0)
            {
                // 设置PDF图纸SubItem ComboBox的数据
                packet_ComboBox_DD.ItemsSource = lstPacket;
                // 默认选中第一行
                packet_ComboBox_DD.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 设定选择ProjectBatch的数据
        /// </summary>
        /// <param name="lstBatch"></param>
        private void SetBatch_cpComboBoxData(List<ProjectBatch> lstBatch)
		{
            // Unlike the packet setters, a non-null but empty batch list is still bound, which
            // gives an empty dropdown; only a null list leaves ItemsSource null.
            batch_cpComboBox.ItemsSource = null;
			if (lstBatch != null)
			{
                // 设置成品文件ProjectBatch ComboBox的数据
                batch_cpComboBox.ItemsSource = lstBatch;
                // 默认选中第一行
				if (lstBatch != null && lstBatch.Count > 0)
				{
                    batch_cpComboBox.SelectedIndex = 0;
				}
            }
		}

        /// <summary>
        /// 设定选择ProjectBatch的数据
        /// </summary>
        /// <param name="lstBatch"></param>
        private void SetBatch_DD_ComboBoxData(List<ProjectBatch> lstBatch)
        {
            batch_ComboBox_DD.ItemsSource = null;
            if (lstBatch != null)
            {
                // 设置PDF图图纸ProjectBatch ComboBox的数据
                batch_ComboBox_DD.ItemsSource = lstBatch;
                // 默认选中第一行
                if (lstBatch != null && lstBatch.Count > 0)
                {
                    batch_ComboBox_DD.SelectedIndex = 0;
                }
            }
        }

		/// <summary>
		/// 获取成品文件列表页面packetID
		/// </summary>
		private string GetFinishedProduct_PacketID()
        {
            // Nothing is cached: each call converts the combo's current SelectedValue, so two
            // calls can return different ids if the user changes the selection in between.
            return CommonUtil.objToStr(packet_cpComboBox.SelectedValue);
            
        }

        /// <summary>
        /// 获取PDF图纸列表页面packetID
        /// </summary>
        private string GetDrawFile_PacketID()
        {
            // The PDF page getters below all read their own combos (packet_ComboBox_DD,
            // batch_ComboBox_DD, subitem_*_DD), never the finished-file page's controls.
            return CommonUtil.objToStr(packet_ComboBox_DD.SelectedValue);

        }

        /// <summary>
        /// 是否专业合作
        /// </summary>
        /// <returns></returns>
        private bool GetDrawFile_SpecialtyCollaborationFlag()
        {
            // IsChecked is a nullable bool; the cast throws InvalidOperationException if the
            // checkbox is ever in the indeterminate (null) state, so the box must stay two-state.
            return (bool)specialtyCollaboration_CheckBox_DD.IsChecked;
           
        }

        /// <summary>
        /// 获取PDF图纸列表页面BatchID
        /// </summary>
        private string GetDrawFile_BatchID()
        {
            return CommonUtil.objToStr(batch_ComboBox_DD.SelectedValue);

        }

        /// <summary>
        /// 获取PDF图纸列表页面子项类型ID
        /// </summary>
        private string GetDrawFile_SubitemTypeID()
        {
            return CommonUtil.objToStr(subitem_TypeComboBox_DD.SelectedValue);

        }

        /// <summary>
        /// 获取PDF图纸列表页面子项ID
        /// </summary>
        private string GetDrawFile_SubitemID()
        {
            return CommonUtil.objToStr(subitem_ComboBox_DD.SelectedValue);

        }

		/// <summary>
		/// 获取成品文件列表页面BatchID
		/// </summary>
		private string GetFinishedProduct_BatchID()
		{
			return CommonUtil.objToStr(batch_cpComboBox.SelectedValue);
		}
        /// <summary>
        /// 获取成品文件列表页面子项类型ID
        /// </summary>
        private string GetFinishedProduct_SubitemTypeID()
        {
            return CommonUtil.objToStr(subitem_cpTypeComboBox.SelectedValue);
        }
		/// <summary>
		/// 获取成品文件列表页面子项ID
		/// </summary>
		private string GetFinishedProduct_SubitemID()
        {
            return CommonUtil.objToStr(subitem_cpComboBox.SelectedValue);
        }

        /// <summary>
        /// 获取成品文件列表页面零件标志
        /// </summary>
        /// <returns></returns>
        private int GetFinishedProduct_PartsFlag()
        {
            // Maps the radio buttons to the server flag: normal checked gives 2, the other button
            // gives 1, and neither checked falls back to the initial 2; example: only
            // rdoLingjian_Finished checked → 1.
            int iPartsFlag = 2;
            if ((bool)rdoNormal_Finished.IsChecked)
            {
                iPartsFlag = 2;
            }
            else if ((bool)rdoLingjian_Finished.IsChecked)
            {
                iPartsFlag = 1;
            }
            return iPartsFlag;
        }

        /// <summary>
        /// 是否专业合作
        /// </summary>
        /// <returns></returns>
        private bool GetFinishedProduct_SpecialtyCollaborationFlag()
        {
            // Same two-state requirement as the PDF page's collaboration checkbox.
            return (bool)specialtyCollaboration_cpCheckBox.IsChecked;
        }


        /// <summary>
        /// 取DB里保存的成品文件信息，并转换成画面的展示形式
        /// 将有文件和没有设计区域表示的专业的文件分开存储，然后组合到一起，呈现给用户。
        /// </summary>
        /// <param name="partsFlag"></param>
        /// <returns></returns>
        private List<FinishedDwgFileData> GetFinishedProductFileList(int partsFlag)
        {
            // retList collects files of specialties in GetAllFileSpecialty in server order;
            // fileList holds every other specialty and is appended at the end. Example: records
            // A1, X1, A2 where only A is in that array give A1, A2, X1.
            List<FinishedDwgFileData> retList = new List<FinishedDwgFileData>();
            // A1A9文件&其他文件隔离，避免显示的时候混到一起
            List<FinishedDwgFileData> fileList = new List<FinishedDwgFileData>();
            // 获取DB里保存的成品文件信息
            ProjectModel projectModel = new ProjectModel();
            try
            {
                // The subitem and specialty filters are taken from the current page selection and
                // the user's specialty list before the request is made.
                string subitemId = GetFinishedProduct_SubitemID();
                string[] specialtyCodeArray = this.GetFinishedFileSpecialty();
                string[] allSpecialtyCodeArray = this.GetAllFileSpecialty();

                List<FinishedDwgFileData> dbList = projectModel.GetFinishedFileList(subitemId, specialtyCodeArray, partsFlag, ApplicationVariable.tokenInfo.access_token);
                if (dbList != null)
                {
                    // 对取得的数据进行解析，转换成需要的数据
                    string strSpeCode = "";
                    // flag caches whether the current specialty belongs to allSpecialtyCodeArray;
                    // it is recomputed only when a record's specialtyCode differs from the
                    // previous record's.
                    bool flag = false;
                    foreach (FinishedDwgFileData data in dbList)
                    {
                        // Consecutive records of one specialty reuse the cached flag; a later
                        // return to an earlier specialty is simply looked up again, so record
                        // order does not change which list a record joins.
                        if (!data.specialtyCode.Equals(strSpeCode))
                        {
                            strSpeCode = data.specialtyCode;
                            if (allSpecialtyCodeArray.Contains(strSpeCode))
                            {
                                flag = true;
                            }
                            else
                            {
                                flag = false;
                            }
                        }

                        if (flag)
                        {
                            retList.Add(data);
                        }
                        else
                        {
                            fileList.Add(data);
                        }
                    }

                    // 在后面追加其他专业的文件信息
                    foreach (FinishedDwgFileData data in fileList)
                    {
                        retList.Add(data);
                    }
                }
            }
            catch (System.Net.WebException wex)
            {
                // Network failures are wrapped with ERROR_CODE.NetWorkError before export; either
                // way the method does not rethrow.
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
            }
            catch (Exception e)
            {
                ExceptionUtil.ExceptionExport(e);
            }
            // Never null: on an exception the caller gets whatever was collected before it,
            // possibly an empty list.
            return retList;
        }

        /// <summary>
        /// 获取成品文件列表页面成品文件数据
        /// </summary>
        /// <returns></returns>
        private List<FinishedDwgFileData> GetFinishedProductFileListForCreatePDF(string subitemId)
        {
            List<FinishedDwgFileData> retList = new List<FinishedDwgFileData>();
            ProjectModel projectModel = new ProjectModel();
            try
            {
                string[] specialtyCodeArray = GetFinishedFileSpecialty();
                // The parts flag is fixed at 2, the value GetFinishedProduct_PartsFlag returns for
                // the normal radio button, so this list ignores the page's radio buttons and keeps
                // the server's order without regrouping.
                List<FinishedDwgFileData> dbList = projectModel.GetFinishedFileList(subitemId, specialtyCodeArray, 2, ApplicationVariable.tokenInfo.access_token);
                if (dbList != null)
                {
                    retList.AddRange(dbList);
                }
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
            }
            catch (Exception e)
            {
                ExceptionUtil.ExceptionExport(e);
            }
            // Like GetFinishedProductFileList, returns an empty list rather than null when the
            // request fails.
            return retList;
        }

        /// <summary>
        /// 对获取的成品文件集合数据FileList进行组装，显示专业树和零件
        /// </summary>
        /// <param name="FileList"></param>
        /// <returns></returns>
        private List<FinishedDwgFileData> GetFinishedProductShowFileList(List<FinishedDwgFileData> FileList)
        {
            // The field is replaced by a new list on every call. It ends up holding every row the
            // page keeps, while the returned list holds only the rows to display. The incoming
            // FileData objects are modified in place.
            FinishedProductFileList = new List<FinishedDwgFileData>();
            List<FinishedDwgFileData> retFileList = new List<FinishedDwgFileData>();
            // 记录专业列表
            List<string> specialtyCodeList = new List<string>();
            // 本人负责的专业编号数组
            string[] haveTaskspecialtyArray = GetAllFileSpecialty();
            // 是否进行专业合作
            bool specialtyCollaborationFlag = GetFinishedProduct_SpecialtyCollaborationFlag();

            // Example, collaboration off, user owns A: input A(mine), A(other's), X gives the rows
            // [A header open, A(mine), X header closed]; the field also holds X. With
            // collaboration on, both lists are [A header, A(mine), A(other's)].
            if (FileList != null)
            {
                // 遍历成品文件集合数据FileList
                foreach (FinishedDwgFileData fileData in FileList)
                {
                    // 是否添加专业
                    if (!specialtyCodeList.Contains(fileData.specialtyCode))
                    {
                        // 记录新的专业编号
                        specialtyCodeList.Add(fileData.specialtyCode);

                        // 生成行显示数据对象，添加专业到List<FinishedDwgFileData>数组中
                        FinishedDwgFileData showSpeCode = new FinishedDwgFileData();
                        // A header row is a synthetic record: folderFlag true, folder column
                        // visible, file column hidden, gray text; only the specialty code and name
                        // are copied from the first file of that specialty.
                        showSpeCode.folderFlag = true;
                        showSpeCode.specialtyName = fileData.specialtyName;
                        showSpeCode.showFileFlag = Visibility.Hidden;
                        showSpeCode.showFolderFlag = Visibility.Visible;
                        showSpeCode.specialtyCode = fileData.specialtyCode;
                        showSpeCode.FgColor = System.Windows.Media.Colors.Gray;

                        // 如果自己负责这个专业，则这个专业默认打开(显示设计区)
                        if (haveTaskspecialtyArray.Contains(fileData.specialtyCode))
                        {
                            // Specialties the user owns get the open icon and a black fill and are
                            // always added to both lists.
                            showSpeCode.isOpened = true;
                            showSpeCode.iconPathData = CommonConstant.PATH_NAME_DATA_OPEN;
                            showSpeCode.iconPathFill = "Black";
                            retFileList.Add(showSpeCode);
                            FinishedProductFileList.Add(showSpeCode);
                        }
                        else
                        {
                            // Not-owned specialties get the closed icon with a transparent fill.
                            // Their header is kept only outside collaboration mode, so in that
                            // mode the specialty disappears entirely.
                            showSpeCode.isOpened = false;
                            showSpeCode.iconPathData = CommonConstant.PATH_NAME_DATA_CLOSE;
                            showSpeCode.iconPathFill = "TransParent";
                            // 非专业合作模式，不是自己负责的专业，不显示
                            if (!specialtyCollaborationFlag)
                            {
                                retFileList.Add(showSpeCode);
                                FinishedProductFileList.Add(showSpeCode);
                            }
                        }
                    }

                    // 生成行显示数据对象，添加文件到List<FinishedDwgFileData>数组中
                    fileData.showFileFlag = Visibility.Visible;
                    // Every file row gets the opposite visibility of a header row, so the grid
                    // template can tell the two kinds apart.
                    fileData.showFolderFlag = Visibility.Hidden;
                    fileData.folderFlag = false;

                    // 专业合作
                    if (specialtyCollaborationFlag)
                    {
                        // 文件专业为本人的时候才显示
                        if (haveTaskspecialtyArray.Contains(fileData.specialtyCode))
                        {
                            // In collaboration mode every file of an owned specialty is shown,
                            // whoever the designer is; other specialties' files are dropped from
                            // both lists.
                            retFileList.Add(fileData);
                            FinishedProductFileList.Add(fileData);
                        }
                    }
                    // 非专业合作
                    else
                    {
                        // 文件专业为本人时
                        if (haveTaskspecialtyArray.Contains(fileData.specialtyCode))
                        {
                            // 只显示自己当前任务的，不是自己任务其他人的不显示
                            if (fileData.designerUserId.Equals(CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId)))
                            {
                                retFileList.Add(fileData);
                                FinishedProductFileList.Add(fileData);
                            }
                        }
                        else
                        {
                            // A file of a specialty the user does not own is kept only in
                            // FinishedProductFileList, not in the returned rows, so only its
                            // closed header is displayed.
                            FinishedProductFileList.Add(fileData);
                        }
                    }
                }
            }

            // Order of the result follows the input order, with each header inserted right before
            // the first file of its specialty.
            return retFileList;
        }

        /// <summary>
        /// The caller's list is always cleared first, so an empty subitem selection yields an empty
        /// list and leaves roleCode untouched. Otherwise the model fills the list and roleCode, and
        /// reports through noPdfDrawFileFlg whether there are PDF drawings.
        /// </summary>
        private void GetPdfDrawFileInfoFromDB(List<PDFDrawFileData> pdfDrawFileList, ref string roleCode)
        {
            pdfDrawFileList.Clear();
            string subitemId = GetDrawFile_SubitemID();
            // Checked explicitly for both null and zero length before any request is made.
            if(subitemId == null || subitemId.Length == 0)
            {
                return;
            }

            bool noPdfDrawFileFlg = false;
            ProjectModel projectModel = new ProjectModel();
            // Both flags are passed by ref; noPdfDrawFileFlg starts false, so the E_274 message
            // appears only when the model sets it.
            projectModel.GetFileListForPdfArea(pdfDrawFileList, subitemId, ApplicationVariable.tokenInfo.access_token, ref noPdfDrawFileFlg, ref roleCode);
            if (noPdfDrawFileFlg)
            {
                System.Windows.MessageBox.Show(MessageConstant.MESSAGE_E_274);
            }
        }

        /// <summary>
        /// 对获取的PDF图纸集合数据进行组装，显示专业树和零件
        /// </summary>
        /// <param name="drawDataList"></param>
        /// <returns></returns>
        private void MakePdfDrawFileData(List<PDFDrawFileData> drawDataList, List<PDFDrawFileData> showDrawDataList)
        {
            // Both output lists are cleared up front, so they never keep rows from an earlier
            // subitem. PDFDrawFileList is cleared in place, not replaced as
            // FinishedProductFileList is.
            showDrawDataList.Clear();
            PDFDrawFileList.Clear();
            // A null input returns with both lists empty.
            if(drawDataList == null)
            {
                return;
            }

            List<string> specialtyCodeList = new List<string>();
            string[] haveTaskspecialtyArray = GetAllFileSpecialty();
            // The collaboration flag comes from the PDF page's own checkbox, independent of the
            // finished-file page.
            bool specialtyCollaborationFlag = GetDrawFile_SpecialtyCollaborationFlag();

            if (drawDataList != null)
            {
                // 为了不显示本人不负责的专业文件，将无关文件删除，只留本人负责的文件
                if (specialtyCollaborationFlag)
                {
                    // In collaboration mode the caller's drawDataList itself is pruned to the
                    // user's specialties. Walking from the end means a removal never shifts an
                    // element that is still to be visited.
                    for (int i = drawDataList.Count - 1; i >= 0; i--)
                    {
                        PDFDrawFileData drawfile = drawDataList[i];
                        if (!haveTaskspecialtyArray.Contains(drawfile.specialtyCode))
                        {
                            drawDataList.Remove(drawfile);
                        }
                    }
                }

                // 遍历PDF图纸集合数据drawDataList
                foreach (PDFDrawFileData drawFile in drawDataList)
                {
                    // 是否添加专业
                    if (!specialtyCodeList.Contains(drawFile.specialtyCode))
                    {
                        // 记录新的专业编号
                        specialtyCodeList.Add(drawFile.specialtyCode);

                        // 生成行显示数据对象，添加专业到List<PDFDrawFileData>数组中
                        PDFDrawFileData showSpeCode = new PDFDrawFileData();
                        // Header rows are built exactly as on the finished-file page: folder
                        // visible, file hidden, gray text, specialty code and name copied from the
                        // first drawing of the specialty.
                        showSpeCode.folderFlag = true;
                        showSpeCode.specialtyName = drawFile.specialtyName;
                        showSpeCode.showFileFlag = Visibility.Hidden;
                        showSpeCode.showFolderFlag = Visibility.Visible;
                        showSpeCode.specialtyCode = drawFile.specialtyCode;
                        showSpeCode.FgColor = System.Windows.Media.Colors.Gray;

                        // 如果自己负责这个专业，则这个专业默认打开(显示设计区)
                        if (haveTaskspecialtyArray.Contains(drawFile.specialtyCode))
                        {
                            // Owned specialty: open icon, black fill, added to both lists.
                            showSpeCode.isOpened = true;
                            showSpeCode.iconPathData = CommonConstant.PATH_NAME_DATA_OPEN;
                            showSpeCode.iconPathFill = "Black";
                            showDrawDataList.Add(showSpeCode);
                            PDFDrawFileList.Add(showSpeCode);
                        }
                        else
                        {
                            // A not-owned header can only get here outside collaboration mode,
                            // because the pruning above removed those drawings in collaboration
                            // mode.
                            showSpeCode.isOpened = false;
                            showSpeCode.iconPathData = CommonConstant.PATH_NAME_DATA_CLOSE;
                            showSpeCode.iconPathFill = "TransParent";
                            // 非专业合作模式，不是自己负责的专业，不显示
                            if (!specialtyCollaborationFlag)
                            {
                                showDrawDataList.Add(showSpeCode);
                                PDFDrawFileList.Add(showSpeCode);
                            }
                        }
                    }
                    
                    // 生成行显示数据对象，添加文件到List<PDFDrawFileData>数组中
                    drawFile.showFileFlag = Visibility.Visible;
                    // These three fields mark the record as a file row for the grid template.
                    drawFile.showFolderFlag = Visibility.Hidden;
                    drawFile.folderFlag = false;

                    // 专业合作
                    if (specialtyCollaborationFlag)
                    {
                        // 文件专业为本人的时候才显示
                        if (haveTaskspecialtyArray.Contains(drawFile.specialtyCode))
                        {
                            // After the pruning step every remaining drawing belongs to an owned
                            // specialty, so this check passes for all of them in collaboration
                            // mode.
                            showDrawDataList.Add(drawFile);
                            PDFDrawFileList.Add(drawFile);
                        }
                    }
                    // 非专业合作
                    else
                    {
                        // 文件专业为本人时
                        if (haveTaskspecialtyArray.Contains(drawFile.specialtyCode))
                        {
                            // 只显示自己当前任务的，不是自己任务其他人的不显示
                            if (drawFile.designerUserId.Equals(CommonUtil.objToStr(ApplicationVariable.userInfo.OBJ.userId)))
                            {
                                // Outside collaboration, drawings of owned specialties are shown
                                // only when the current user is their designer.
                                showDrawDataList.Add(drawFile);
                                PDFDrawFileList.Add(drawFile);
                            }
                        }
                        else
                        {
                            // Drawings of other specialties are kept only in PDFDrawFileList,
                            // under a closed header row.
                            PDFDrawFileList.Add(drawFile);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 成品文件列表画面显示
        /// </summary>
        /// <param name="fileList"></param>
        private void SetFinishedDataGridData(List<FinishedDwgFileData> fileList)
        {
            //DataGridのDataContextをnullで初期化
            finishedDataGrid.ItemsSource = null;
            //DataGridのDataContextに再セット
            if (fileList != null && fileList.Count > 0)
            {
                // The project, packet and subitem ids are read once for the whole loop; only the
                // specialty changes the local folder from row to row.
                string projectId = CommonUtil.objToStr(ProjectId);
                string packetId = GetFinishedProduct_PacketID();
                string subitemId = GetFinishedProduct_SubitemID();
                // 事前细节的检查和状态图标
                foreach (FinishedDwgFileData fileData in fileList)
                {
                    // Header rows have no file behind them and keep the gray color and icons they
                    // were built with.
                    if (!fileData.folderFlag)
                    {
                        string fileName = fileData.dwgFileName;
                        string speciatyCode = fileData.specialtyCode;
                        string localDir = CommonUtil.GetLocalDwgFinishFilePath(projectId, packetId, subitemId, speciatyCode);
                        // The local path is the finished-file folder for this
                        // project/packet/subitem/specialty, passed through ToRealDirectory, with
                        // the DWG name appended directly.
                        string localPath = FileUtil.ToRealDirectory(localDir) + fileName;
                        // 检查本地有没有该文件文件
                        if (FileUtil.IsFileExist(localPath))
                        {
                            // LT1 - 计算并比较MD5，得出判断，判断后的结果颜色存入FgColor变量，用于表示
                            Color checkResult = CheckLocalFileStatusByMd5(fileData.md5History, localPath);
                            // The color from the MD5 history check becomes the row color;
                            // localPath is set only when the file exists, otherwise it keeps
                            // whatever value it had.
                            fileData.FgColor = checkResult;

                            // 没下载或只有发行图的图档用于打开的路径
                            fileData.localPath = localPath;
                        }
                        else
                        {
                            // 如果没下载，设置为灰色
                            fileData.FgColor = Colors.Gray;
                        }

                        // 显示装配文件图标
                        bool hasAsemble = fileData.assembleType > 0;
                        // Any assembleType above zero shows the assembly icon; zero or negative
                        // shows the general-file icon.
                        if (hasAsemble)
                        {
                            fileData.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_ASSEMBLY);
                        }
                        else
                        {
                            fileData.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_GENERAL_FILE);
                        }

                        // 显示参考零件状态图标
                        if (fileData.referencePartStatus == 0)
                        {
                            // Only the status values 0, 1 and 2 set a reference icon; any other
                            // value leaves refImageIndex unchanged.
                            fileData.refImageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_CORRECT);
                        }
                        else if (fileData.referencePartStatus == 1)
                        {
                            fileData.refImageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_WARNING);
                        }
                        else if (fileData.referencePartStatus == 2)
                        {
                            fileData.refImageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_ERROR);
                        }

                        // 被存上次输出客户PDF图标
                        if (fileData.pdfExist)
                        {
                            // The PDF icon is set only when pdfExist is true and is never cleared
                            // here.
                            fileData.pdfImageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_PDF_IMAGE);
                        }
                    }
                }

                //DataGridのDataContextをセット
                finishedDataGrid.ItemsSource = fileList;
            }
        }

        /// <summary>
        /// PDF图纸列表画面显示
        /// </summary>
        /// <param name="dataList"></param>
        private void SetDrawFileDataGridData(List<PDFDrawFileData> dataList)
        {
            //DataGridのDataContextをnullで初期化
            this.pdfDrawFile_DataGrid.ItemsSource = null;
            // Returns with the grid already emptied; an empty list also leaves it empty.
            if (dataList == null)
            {
                return;
            }

            //DataGridのDataContextに再セット
            if (dataList != null && dataList.Count > 0)
            {
                // 修订后的检查&状态图标
                // 工程ID
                string projectId = CommonUtil.objToStr(ProjectId);
                // 子项ID
                string subitemId = GetDrawFile_SubitemID();
                // 分区ID
                string packetId = GetDrawFile_PacketID();

                foreach (PDFDrawFileData drawFile in dataList)
                {
                    if (!drawFile.folderFlag)
                    {
                        // 文件名 - 简便起见不复制了，直接引用
                        string fileName = drawFile.pdfFileName;
                        // 专业代码
                        string specialtyCode = drawFile.specialtyCode;
                        // The ids come from the PDF page's combos. The path is built like the DWG
                        // path, using the PDF folder and pdfFileName.
                        string localDir = CommonUtil.GetLocalPdfFilePath(projectId, packetId, subitemId, specialtyCode);
                        string localPath = FileUtil.ToRealDirectory(localDir) + fileName;

                        // 检查本地有没有同名PDF文件文件
                        if (FileUtil.IsFileExist(localPath))
                        {
                            // D4 - 比较Dwg文件的MD5实现检查
                            if (GetLocalPdfIsLatest(drawFile.drawMd5code, localPath))
                            {
                                // Black when GetLocalPdfIsLatest accepts the local file against
                                // drawMd5code, red when it does not, gray (below) when no local
                                // copy exists.
                                drawFile.FgColor = Colors.Black;

                            }
                            else
                            {
                                drawFile.FgColor = Colors.Red;

                            }
                        }
                        else
                        {
                            // 如果没下载，设置为灰色
                            drawFile.FgColor = Colors.Gray;
                        }
                    }
                }

                //DataGridのDataContextをセット
                this.pdfDrawFile_DataGrid.ItemsSource = dataList;
            }
        }

        /// <summary>
        /// 成品文件下载和打开 - B
        /// </summary>
        private void OpenFinishedFile()
        {
            // Project, packet and subitem must all be selected before anything is opened.
            string projectId = CommonUtil.objToStr(this.ProjectId);
            string packetId = this.GetFinishedProduct_PacketID();
            string subitemId = this.GetFinishedProduct_SubitemID();

            // Any empty id stops with I_010 before the grid selection is read.
            if (projectId.Equals("") || packetId.Equals("") || subitemId.Equals(""))
            {
                System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_010);
                return;
            }

            // Only the focused row is handled; with no focus row nothing happens and no message is
            // shown.
            FinishedDwgFileData finishedFileData = GetFinishedFocusRow();
            if (finishedFileData == null)
            {
                return;
            }
            // 将选择的数据放入List，便于进行相同的处理
            List<FinishedDwgFileData> tmpList = new List<FinishedDwgFileData>();
            // Wrapping the single row in a list lets it go through GetLatestFormalDWGInfo, which
            // takes lists.
            tmpList.Add(finishedFileData);

            List<FinishedDwgFileData> orginLatestFormalFileList = new List<FinishedDwgFileData>();
            List<FinishedDwgFileData> tmpLatestFormalFileList = new List<FinishedDwgFileData>();

            // Fills the two output lists. Per the comments below, tmpLatestFormalFileList holds
            // formal drawings already in the user's own download folder, and
            // orginLatestFormalFileList holds those that are not.
            GetLatestFormalDWGInfo(tmpList, orginLatestFormalFileList, tmpLatestFormalFileList);
            string userId = ApplicationVariable.userInfo.OBJ.userId;
            // BA - 处理已经在自己下载目录发行图纸&&没有2种情况的文件
            foreach (FinishedDwgFileData fileData in tmpLatestFormalFileList)
            {
                // The already-present files are handled first, with the last argument false.
                DownloadFormalDwgFileOverlay(fileData, projectId, packetId, userId, false);
            }

            // BB - 处理自己下载目录里没有的发行图纸
            foreach (FinishedDwgFileData fileData in orginLatestFormalFileList)
            {
                // Then the files missing from the download folder, with the last argument true.
                DownloadFormalDwgFileOverlay(fileData, projectId, packetId, userId, true);
            }
        }


        private string[] GetFinishedFileSpecialty()
        {
            // Returns null when GetSpecialtyList returns null, and an empty array when that list
            // is empty.
            string[] specialtyArray = null;
            List<ProjectSpecialty> speList = GetSpecialtyList();
            if(speList != null)
            {
                // Codes keep the order of the specialty list; example: specialties S1, S2 give
                // ["S1", "S2"].
                specialtyArray = new string[speList.Count];
                for(int i=0; i<speList.Count; i++)
                {
                    ProjectSpecialty sp = speList[i];
                    specialtyArray[i] = sp.specialtyCode;
                }
            }

            return specialtyArray;
        }

        // 创建DXF文件 - V1.2版本引入的新方法，并且该方法只在设计区PDF转换界面调用
        private void CreateDesignFilePdf()
        {
            // Needs an active AutoCAD document; without one the method returns silently.
            Document curDoc = CADUtil.GetActiveDoc();
            if(curDoc == null) return;
            // DD1 - 获取要转PDF的文件集合
            List<DesignAreaFile> designFileList = getSelectDesignFileItems();
            UserInfoData userInfo = ApplicationVariable.userInfo;
            // With no selected design files, W_001 is shown and nothing else runs.
            if((designFileList == null) || (designFileList.Count <= 0))
            {
                System.Windows.MessageBox.Show(MessageConstant.MESSAGE_W_001);
                return;
            }
            // DD2 - 挑选能转的图纸
            //       挑选条件：1.没锁  2.操作者是最后编辑者
            List<DesignAreaFile> canCreatePdfList = this.GetDesignCanCreatePdfList(designFileList);
            // The message is informational only: when some but not all files qualify it is shown
            // and the qualifying files go on; when none qualify the method stops after it.
            if(canCreatePdfList.Count != designFileList.Count)
            {
                // 如果转换的不是全部，询问是否继续
                System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_237);
                // 如果一个也不能转，终止
                if(canCreatePdfList.Count == 0)
                {
                    return;
                }
            }

            // Packet and subitem come from the design-area combos (packetComboBox,
            // subitemComboBox), not from the finished-file or PDF pages.
            string packetId = CommonUtil.objToStr(packetComboBox.SelectedValue);
            string subitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);
            string projectId = CommonUtil.objToStr(this.ProjectId);

            // DD4 - 已经被AutoCAD打开并且进行过编辑的图纸，询问是否要存盘返回服务器并继续
            if(this.ExistDesignFileOpenandIsEdited(canCreatePdfList))
            {
                // Any answer other than Yes abandons the whole conversion before any file is
                // touched.
                MessageBoxResult dr 
                    = System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_238, "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (dr != MessageBoxResult.Yes)
                {
                    return;
                }
                else
                {
                    // 是 - 进行文件返回
                    foreach (DesignAreaFile selectedRow in canCreatePdfList)
                    {
                        string specialtyCode = CommonUtil.objToStr(selectedRow.specialtyCode);
                        string dwgFileId = CommonUtil.objToStr(selectedRow.dwgFileId);
                        string dwgFileName = CommonUtil.objToStr(selectedRow.dwgFileName);

                        string localDir = CommonUtil.GetLocalDwgFilePath(projectId, packetId, subitemId, specialtyCode);
                        // Unlike the grid methods, this path is the directory from
                        // GetLocalDwgFilePath with the name appended directly, without
                        // ToRealDirectory.
                        string localFilePath = localDir + dwgFileName;

                        // Only files already open in AutoCAD are activated. Each edited one is
                        // closed, and saved only if the user answers yes. Any exception is
                        // reported and the other files still get processed.
                        if (this.isFileIdInOpenList(selectedRow.dwgFileId, (int)DwgFileTypeEnum.DesignFile))
                        {
                            bool isEdited = false;
                            bool saveFlag = false;
                            try
                            {
                                // If the file cannot be activated, isEdited stays false, so the
                                // user gets no save prompt for it and it is not closed.
                                if (CADUtil.SetActiveFile(localFilePath))
                                {
                                    if (CADUtil.GetCurdocIsEdited())
                                    {
                                        isEdited = true;
                                    }
                                }

                                if (isEdited)
                                {
                                    dr =
                                        System.Windows.MessageBox.Show("是否将改动保存到 " + localFilePath, "提示",
                                            MessageBoxButton.YesNo, MessageBoxImage.Question);
                                    if (dr == MessageBoxResult.Yes)
                                    {
                                        saveFlag = true;
                                    }
                                    // An edited file is always closed; saveFlag only decides
                                    // whether its changes are written first.
                                    CADUtil.CloseFileWithSaveFlag(localFilePath, saveFlag);
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionUtil.ExceptionExport(ex);
                            }
                        }

                    }
                }
            }

            // Runs before the second check, so whatever it processes is done before the open and
            // edited state is tested again.
            CDCD_JasonSerielData.AppEvents.DoEvents();

            // 判断补丁文件是否正常，如果不正常提示客户提出更新请求补丁文件
            if (ExistDesignFileOpenandIsEdited(canCreatePdfList))
            {
                // If any selected file is still open and edited after the closing pass, the method
                // stops without a message.
                return;
            }

            CDCD_JasonSerielData.AppEvents.DoEvents();
            // 补丁说明 - 1.需要更新补丁STAR.tx 2.unlockpc3.lsp
            if (!CADUtil.ExistPc3File())
            {
                // A missing PC3 file stops the process with I_246, before the CTB dialog opens.
                System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_246);
                return;
            }

            // DD6 - 通过画面让操作者选择需要使用的CTB
            SelectCtbFileWnd ctbWin = new SelectCtbFileWnd();
            // パラメータ：　PdfCreate ダイアログ表示位置
            HwndSource hwndSource = PresentationSource.FromDependencyObject(this) as HwndSource;
            // The CTB dialog is owned by the host window when it sits in an HwndSource; otherwise
            // it is shown without an owner.
            if (hwndSource != null)
            {
                System.Windows.Interop.WindowInteropHelper wndHelper = new System.Windows.Interop.WindowInteropHelper(ctbWin);
                wndHelper.Owner = hwndSource.Handle;
            }
            bool? retFlag = ctbWin.ShowDialog();
            // Cancelling the CTB dialog stops here, before any server call.
            if (retFlag == false)
            {
                return;
            }
            string selCtbFile = ctbWin.SelectCtbFile;
            // DD7 - 生成要检索DwgFileId列表的功能
            string fileIdList = "";
            // Builds a comma-separated id list; example: F1, F2, F3 give "F1,F2,F3".
            // canCreatePdfList is non-empty here, so the result is never empty.
            foreach(DesignAreaFile file in canCreatePdfList)
            {
                if(fileIdList.Length == 0)
                {
                    fileIdList = file.dwgFileId;
                }
                else
                {
                    fileIdList = fileIdList + "," + file.dwgFileId; 
                }                
            }
            // DD8 - 子画面最新性检查V1.2 - V13变更包：获取最新版本信息的API设计变更
            List<DesignFileListResultData> originDbData = GetLatestDesignDwgFileInfoByFileId(projectId, fileIdList);
            // Without latest-version data the method returns silently, before the progress bar is
            // started.
            if(originDbData == null || originDbData.Count == 0)
            {
                return;
            }
            // 将API返回的结果集转换为程序使用的结果集
            List<DesignAreaFile> latestDesignFileList = ConvertToDesignList(originDbData);

            // EE - 实现对结果集里获得的文件的MD5比较
            //      注意：EE完成后只生成用于专业文件上下载以及存储的数据，不要进行其他动作
            List<DesignAreaFile> needUploadFileList = new List<DesignAreaFile>();
            List<DesignAreaFile> needDownLoadFileList = new List<DesignAreaFile>();
            // The latest server state is compared with the local files to split them into files to
            // download and files to upload; only lists are built, nothing is transferred yet.
            this.GetDownLoadandUploadDesignFileList(latestDesignFileList, needDownLoadFileList, needUploadFileList
                , subitemId);

            // FF - 子项的上传和下载流程开始之前要显示进度条
            if ((needDownLoadFileList.Count + needUploadFileList.Count) > 0)
            {
                // The bar's maximum is transfers plus one; example: 2 downloads and 1 upload give
                // 4. It is started only when at least one transfer is pending.
                CADUtil.StartBarProgress(MessageConstant.MESSAGE_I_241, needDownLoadFileList.Count + needUploadFileList.Count + 1, 0);
            }

            try
            {
                // The counter is passed by value as 0 to the download step, then raised by the
                // download count before the upload; example: 2 downloads → the upload gets 2.
                int iCloseAcadCount = 0;

                // FF2 - 下载需要下载的文件并且打开
                DownLoadDesignDrawFiles(needDownLoadFileList, subitemId, iCloseAcadCount);

                #region  AT检查开始 - 目的是在文件上传之前先检查，检查无误之后再上传
                // The MD5 check runs after the downloads and before any upload; if any file fails
                // it, the file names follow I_231 in one message and nothing is uploaded.
                List<DesignAreaFile> notLegalFileList 
                    = this.GetNotLegalMD5FileList(latestDesignFileList, this.ProjectId, packetId, subitemId);
                string messageStr = this.GetFileName(notLegalFileList);
                if (messageStr.Length > 0)
                {
                    messageStr = MessageConstant.MESSAGE_I_231 + "\r\n" + messageStr;
                    System.Windows.MessageBox.Show(messageStr);
                    return;
                }
                #endregion  AT检查结束

                // FF3 - 上传需要上传的文件
                iCloseAcadCount = iCloseAcadCount + needDownLoadFileList.Count;
                // A false result from the upload stops the process; the finally block still closes
                // the progress bar.
                if (!this.UpLoadDesignDrawFiles(needUploadFileList, projectId, packetId,
                    subitemId, iCloseAcadCount))
                {
                    return;
                }
                    
                // The server data is fetched again only after uploads, so the PDF step sees the
                // uploaded versions; otherwise the DD8 result is reused.
                if (needUploadFileList.Count > 0)
                {
                    originDbData = GetLatestDesignDwgFileInfoByFileId(projectId, fileIdList);
                }

                CreatePDFInfo pdfInfo = new CreatePDFInfo();
                // The object is placed in ApplicationVariable.createPDFInfo before its fields are
                // set; since it is the same object, the filled values are visible through that
                // variable.
                ApplicationVariable.createPDFInfo = pdfInfo;
                // For this design-area path finishedFileList stays null, designFileList carries
                // the server data and type is set to 1.
                pdfInfo.finishedFileList = null;
                pdfInfo.designFileList = originDbData;
                pdfInfo.type = 1;
                pdfInfo.projectId = projectId;
                pdfInfo.projectPacketId = CommonUtil.objToStr(packetComboBox.SelectedValue);
                pdfInfo.projectSubitemId = CommonUtil.objToStr(subitemComboBox.SelectedValue);
                pdfInfo.ctbFilename = selCtbFile;
            }
            catch (System.Net.WebException wex)
            {
                // Any failure in the sync block ends the method here, so CreatePdfFile never runs
                // on incomplete data.
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
                return;
            }
            catch (Exception e)
            {
                ExceptionUtil.ExceptionExport(e);
                return;
            }
            finally
            {
                // 强制关闭进度条
                CADUtil.StopShowBarProgress();
            }

            // DD9 - 子画面获得的数据作为DD7的参数生成PDF文件
            try
            {
                // CreatePdfFile is called with no CreatePDFInfo argument; ownerErrorList is filled
                // by it and then shown in the result window.
                bool hasWarning = false;
                List<NameandError> ownerErrorList = new List<NameandError>();
                CreatePDFModel.CreatePdfFile(ref hasWarning, ownerErrorList);

                ShowCreatePdfResultWnd showResultWnd = new ShowCreatePdfResultWnd();
                showResultWnd.ShowDrawInfo(ownerErrorList);
                showResultWnd.ShowDialog();
                // The design file list is refreshed only after the modal result window closes; on
                // an exception it is not refreshed.
                this.refreshDesignFileList();
            }
            catch (System.Net.WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
    }
}
