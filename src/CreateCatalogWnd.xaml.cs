/*
 * Builds a drawing catalog for one specialty in a WPF dialog and keeps it as an in-memory list of
 * rows. On first activation it loads the scale list, the catalog frame templates and the user's
 * specialties. Selecting a specialty downloads each chosen DWG that is missing locally or matches
 * an older MD5. It then reads frame attributes from every local file into rows, sorts them by the
 * specialty's key order and numbers them. The shared list drawCodeAndNameList is the grid's
 * ItemsSource: move, insert, delete, select and "insert from subitem" all edit it, then renumber
 * or re-sort the view. The create button validates the input, fetches the chosen frame file and
 * closes with DialogResult true, after which the caller reads the results through the public
 * getters.
 */
namespace TorraLix
{
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;
    using CDCS_Util;
    using System.Collections.Generic;
    using Autodesk.AutoCAD.DatabaseServices;
    using System;
    using System.Linq;
    using CDCS_Model;
    using CDCD_JasonSerielData;
    using CDCS_Static;

    /// <summary>
    /// 创建图纸目录
    ///
    /// 功能描述：
    /// 图纸目录左下方的归档图框，算子
///     如果没有，就是归档图框模板文件中的第一个
///     如果 有，用户自行选择
///     可以把某专业的下的归档图卡，全部插入到目录头部
///     图纸目录在内存中插入行，删除行，上移，下移
    /// </summary>
    public partial class CreateCatalogWnd : Window
    {
        /// <summary>
        /// 检查本地文件与服务器最新文件是否相同 md5History.First为最新文件md5
        /// </summary>
        /// <param name="md5History"></param>
        /// <param name="localDwgFile"></param>
        private int CheckLocalFileStatusByMd5(List<string> md5History, string localDwgFile)
        {
            // Starts at 1 but every branch below overwrites it. The result is 0 when the local
            // hash equals the newest entry, 1 when it equals an older entry, and -1 when it
            // matches none or the history is empty. For example, history ["a","b"] with local "b"
            // gives 1.
            int nRetStatus = 1;

            // The file is hashed before the history is checked, so even an empty history costs a
            // full read; md5History itself must not be null, since Count is read on it. The
            // comparisons below are ordinal and case-sensitive, so hashes must use the same letter
            // case on both sides.
            String localMd5 = FileUtil.GetFileMD5(localDwgFile);
            // 获取最新的文件md5
            if (md5History.Count > 0)
            {
                // 如果本地文件md5同服务器最新文件md5一致
                if (localMd5.Equals(md5History.First()))
                {
                    // 0 文件存在且是最新
                    nRetStatus = 0;
                }
                else if (md5History.Exists(t => t.Equals(localMd5)))
                {
                    // 1 文件存在 但不是最新
                    nRetStatus = 1;
                }
                else
                {
                    // -1 文件不存在
                    nRetStatus = -1;
                }
            }
            else
            {
                // With no history there is nothing to compare against, so the file is treated as
                // unknown (-1); DownLoadDwgs does not download for -1 and keeps the existing file.
                nRetStatus = -1;
            }

            return nRetStatus;
        }

        /// <summary>
        /// 下载一个dwg图纸文件
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="packageId"></param>
        /// <param name="subitemId"></param>
        /// <param name="item"></param>
        private void DownLoadDwg(string projectId, string packageId, string subitemId, CDCD_JasonSerielData.DesignAreaFile item)
        {
            // A null entry yields no download and no relation update.
            if (item == null)
            {
                return;
            }

                // Application-wide object; the reference relations fetched after the download are
                // stored into it.
                CDCD_JasonSerielData.StandardCheckCommonValue standardCheckCommonValue = CDCS_Static.ApplicationVariable.standardCheckCommonValue;

                // 这里存在有两种情况，一是project-design和project-tz都下载一遍，dwgFileId相同，但文件相同版本号不同，那么是可以的
                // 还一种情况，project-design有一张图纸，project-tz有相同dwgFileId的图纸，那么是在project-design下载的基础上，再进行增量下载
                // 这种情况，一个文件被下载多次。
                string localSpecialtyCode = CDCS_Util.CommonUtil.objToStr(item.specialtyCode);
                // The local target is the folder returned by GetLocalDwgFilePath with the file
                // name appended directly. No separator is added, so that folder string has to end
                // with one.
                string dwgFileId = CDCS_Util.CommonUtil.objToStr(item.dwgFileId);
                string dwgFileDetailId = CDCS_Util.CommonUtil.objToStr(item.dwgFileDetailId);
                string dwgFileName = CDCS_Util.CommonUtil.objToStr(item.dwgFileName);

                // 本地文件路径
                string localDwgFilePath = CDCS_Util.CommonUtil.GetLocalDwgFilePath(projectId, packageId, subitemId, localSpecialtyCode);
                // 本地文件物理路径
                string localFullPathToFileName = localDwgFilePath + dwgFileName;

                // 创建文件夹
                if (CDCS_Util.FileUtil.CreateFolder(localDwgFilePath))
                {
                    //----------------------------------------------------
                    // 根据图纸ID生成下载url
                    string serverDwgFileUrl = CDCS_Util.CommonUtil.GetServerDwgFileUrl(projectId, packageId, subitemId, localSpecialtyCode)
                        + CDCS_Util.CommonUtil.GetServerDwgFileName(dwgFileId, item.currentVersion, item.temVersion);

                    // DownloadDwgFile takes parallel arrays of URL, output path and update time,
                    // so a single file is passed as one-element arrays. The URL is the specialty's
                    // server folder plus a name built from dwgFileId, currentVersion and
                    // temVersion.
                    string[] url = new string[1];
                    string[] output = new string[1];
                    string[] updateTime = new string[1];
                    url[0] = serverDwgFileUrl;
                    output[0] = localFullPathToFileName;
                    // The server's update time is passed in this fixed text form alongside the
                    // file.
                    updateTime[0] = item.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");

                    UtilModel utilModel = new UtilModel();
                    // The download's outcome is not inspected; the relation lookup below runs
                    // regardless.
                    utilModel.DownloadDwgFile(url, output, updateTime);

                    List<string> detailIds = new List<string>();
                    detailIds.Add(dwgFileDetailId);
                    ProjectModel projectModel = new ProjectModel();
                    // Asks the server for the reference relations of just this file's detail id.
                    List<RefMainDrawData> refRelationList = projectModel.GetRefRelationList(projectId, detailIds, CDCS_Static.ApplicationVariable.tokenInfo.access_token);

                    if (refRelationList != null && refRelationList.Count > 0)
                    {
                        foreach (RefMainDrawData refData in refRelationList)
                        {
                            // When the check passes, only this one relation is wrapped in a
                            // one-element list and written to the shared store. The loop then
                            // breaks, so at most one relation is recorded per download.
                            if (dwgFileDetailId.Equals(item.dwgFileDetailId))
                            {
                                List<RefMainDrawData> items = new List<RefMainDrawData>();
                                items.Add(refData);
                                standardCheckCommonValue.InsertOrUpdateRefRelation(refData, projectId, packageId, items);

                                break;
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// 下载多个dwg图纸文件
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="packageId"></param>
        /// <param name="selectSubitemId"></param>
        /// <param name="fileIds"></param>
        /// <param name="tempDesignFile"></param>
        private void DownLoadDwgs(string projectId, string packageId, string selectSubitemId,
            string[] allSpcodes, string[] tzSpcodes,
            List<string> fileIds, List<CDCD_JasonSerielData.DesignAreaFile> tempDesignFile)
        {
            // A null or empty selection means nothing to fetch, and tempDesignFile is left
            // untouched.
            if (fileIds == null || fileIds.Count == 0)
            {
                // 如果没有选择图纸文件
                return;
            }

            // 该设计师的所有设计文件
            DesignAreaModel model = new DesignAreaModel();
            // Fetches this user's file list for the subitem from the server; only entries whose
            // dwgFileId is in fileIds are processed below.
            List<CDCD_JasonSerielData.DesignAreaFile> tmpFileList = model.getProjectSubitemFileListNew(
                selectSubitemId,
                allSpcodes,
                tzSpcodes,
                2,
                0,
                CDCS_Static.ApplicationVariable.userInfo.OBJ.userId,
                CDCS_Static.ApplicationVariable.tokenInfo.access_token);
            // If the server list cannot be obtained, no progress bar is shown and nothing is
            // added.
            if (tmpFileList == null)
            {
                return;
            }

            // The bar range is the number of requested ids plus one; the position advances once
            // per matching file. The finally block closes the bar even if a download throws.
            CADUtil.StartBarProgress("下载文件", fileIds.Count + 1, 0);
            try
            {
                int barValue = 0;
                foreach (CDCD_JasonSerielData.DesignAreaFile item in tmpFileList)
                {
                    // 只处理选择的图纸文件
                    if (fileIds.IndexOf(item.dwgFileId) < 0)
                    {
                        continue;
                    }

                    CADUtil.SetBarProgressCurPos(++barValue);
                    // Every selected entry is collected, whether or not it is downloaded.
                    // LoadedFileDrawCode therefore later reads attributes from files that were
                    // already up to date too.
                    tempDesignFile.Add(item);

                    string localSpecialtyCode = CDCS_Util.CommonUtil.objToStr(item.specialtyCode);
                    string dwgFileId = CDCS_Util.CommonUtil.objToStr(item.dwgFileId);
                    string dwgFileName = CDCS_Util.CommonUtil.objToStr(item.dwgFileName);
                    string localDwgFilePath = CDCS_Util.CommonUtil.GetLocalDwgFilePath(projectId, packageId, selectSubitemId, localSpecialtyCode);
                    string localFullPathToFileName = localDwgFilePath + dwgFileName;

                    // Decision table: no local file → download; status 1 (older version) →
                    // download; status 0 (current) or -1 (unknown hash) → keep the local file as
                    // it is.
                    Boolean bDown = false;
                    // 判断本地文件是否存在
                    // 如果存在
                    if (CDCS_Util.FileUtil.IsFileExist(localFullPathToFileName))
                    {
                        // 判断该文件是否需要更新
                        int nStatus = CheckLocalFileStatusByMd5(item.md5History, localFullPathToFileName);
                        if (nStatus > 0)
                        {
                            bDown = true;
                        }
                    }
                    else
                    {
                        bDown = true;
                    }

                    if (bDown)
                    {
                        DownLoadDwg(projectId, packageId, selectSubitemId, item);
                    }
                }
            }
            finally
            {
                CADUtil.StopShowBarProgress();
            }
        }

        /// <summary>
        /// 图纸上下移动时，交换位置
        /// </summary>
        /// <param name="order"></param>
        /// <param name="selectRow"></param>
        private void ExchangeNode(int order, DwgFileWithDrawCode selectRow)
        {
            // Swaps the selected row with its neighbour in the list. Order 1 moves it up, -1 moves
            // it down, and any other value does nothing. For example, [A,B,C] with B selected and
            // order 1 becomes [B,A,C].
            int index = drawCodeAndNameList.IndexOf(selectRow);

            // Moving up at index 0 is a no-op.
            if (order == 1)
            {
                // 上移
                if (index > 0)
                {
                    DwgFileWithDrawCode tmp = drawCodeAndNameList[index - 1];
                    drawCodeAndNameList[index] = tmp;
                    drawCodeAndNameList[index - 1] = selectRow;
                }
            }
            else if (order == -1)
            {
                // 下移
                if (index < drawCodeAndNameList.Count - 1)
                {
                    DwgFileWithDrawCode tmp = drawCodeAndNameList[index + 1];
                    drawCodeAndNameList[index] = tmp;
                    drawCodeAndNameList[index + 1] = selectRow;
                }
            }

        }

        /// <summary>
        /// 根据grid中的顺序，重新生产sortValue值，重新刷新grid
        /// </summary>
        private void MakeNewSortValueAndRefreshGrid()
        {
            // Renumbers from 1 in current list order, so rows [A,B,C] get the width-3 strings for
            // 1, 2 and 3. RefreshGrid sorts on sortValue, so without this step a swap or insert
            // would not change what the grid shows.
            int index = 0;
            foreach (DwgFileWithDrawCode item in drawCodeAndNameList)
            {
                item.sortValue = CommonUtil.ConvertStringToWidth((++index).ToString(), 3);
            }
            RefreshGrid();
        }

        /// <summary>
        /// 初始化专业列表
        /// </summary>
        /// <returns></returns>
        private System.Data.DataTable initSpecialtyTable()
        {
            // 根据当前用户的专业列表创建数据表
            System.Data.DataTable tmpSpecialty = new System.Data.DataTable();
            // The column names are the ones the specialty combo box binds to as display member and
            // selected value.
            tmpSpecialty.Columns.Add(new System.Data.DataColumn("spCode", typeof(String)));
            tmpSpecialty.Columns.Add(new System.Data.DataColumn("spName", typeof(String)));
            List<UserSpecialty> usList = CDCS_Static.ApplicationVariable.userInfo.OBJ.userSpecialtyList;
            // If the user has no specialty list, an empty table is returned and the combo box gets
            // no entries.
            if (usList != null)
            {
                for (int index = 0; index < usList.Count; index++)
                {
                    System.Data.DataRow dr = tmpSpecialty.NewRow();
                    UserSpecialty us = usList[index];
                    dr["spCode"] = us.specialtyCode;
                    dr["spName"] = us.specialtyName;
                    tmpSpecialty.Rows.Add(dr);
                }
            }
            return tmpSpecialty;
        }

        /// <summary>
        /// 初始化图框模板列表
        /// </summary>
        /// <returns></returns>
        private List<DrawFrame> initDrawFrameTemplateTable()
        {
            return GetDrawFrameList();
        }

        /// <summary>
        /// 获取目录图框模板列表
        /// </summary>
        /// <returns></returns>
        private List<DrawFrame> GetDrawFrameList()
        {
            // Stays null on any failure, so callers must accept a null list.
            List<DrawFrame> retList = null;

            try
            {
                DrawFrameModel model = new DrawFrameModel();
                // Each template gets a local path of the standard frame folder plus
                // drawframeFileName plus ".dwg". DownLoadCatalogFile later saves the server copy
                // under exactly this path.
                retList = model.GetCatalogDrawFrame();

                if (retList != null)
                {
                    foreach (DrawFrame item in retList)
                    {
                        // 本地名称
                        item.dramFrameLocalPath = CDCS_Util.CommonUtil.GetLocalStandardDrawFramePath() + item.drawframeFileName + ".dwg";
                    }
                }
            }
            catch (System.Net.WebException webex)
            {
                // Network errors are reported with the NetWorkError code, while other exceptions
                // go through the general handler below.
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
                retList = null;
            }
            catch (System.Exception ex)
            {
                // Any failure is reported and leaves the list null. The combo box is then empty
                // and the create button reports MESSAGE_E_258.
                ExceptionUtil.ExceptionExport(ex);
                retList = null;
            }

            return retList;
        }

        /// <summary>
        /// 初始化模板下拉列表
        /// </summary>
        private void initTemplateComboBox()
        {
        }

        /// <summary>
        /// 如果目录框本地文件不存在则下载文件
        /// </summary>
        /// <param name="selectItem"></param>
        private void DownLoadCatalogFile(CDCD_JasonSerielData.DrawFrame selectItem)
        {
            // Downloads only when no local file exists at that path; an existing local template is
            // never refreshed here.
            if (!CDCS_Util.FileUtil.IsFileExist(selectItem.dramFrameLocalPath))
            {
                // The server copy is addressed by drawframeFileId, while the local copy is named
                // by drawframeFileName, so the two names can differ.
                string strServerUrl = CDCS_Util.CommonUtil.GetServerStandardDrawFrameUrl() + selectItem.drawframeFileId + ".dwg";

                string[] url = new string[1];
                string[] output = new string[1];
                string[] updateTime = new string[1];
                url[0] = strServerUrl;
                output[0] = selectItem.dramFrameLocalPath;
                // The template's createTime string is passed as the file's update time.
                updateTime[0] = selectItem.createTime;

                // If the folder cannot be created, nothing is downloaded and no message is shown.
                if (CDCS_Util.FileUtil.CreateFolder(CDCS_Util.CommonUtil.GetLocalStandardDrawFramePath()))
                {
                    UtilModel utilModel = new UtilModel();
                    utilModel.DownloadDwgFile(url, output, updateTime);
                }
            }
        }

        /// <summary>
        /// 获取图纸图号
        /// </summary>
        /// <param name="specialtyCode"></param>
        /// <param name="designFile"></param>
        /// <param name="drawCodeList"></param>
        /// <param name="selectSubitemId"></param>
        private void LoadedFileDrawCode(string specialtyCode, List<CDCD_JasonSerielData.DesignAreaFile> designFile, List<DwgFileWithDrawCode> drawCodeList, string selectSubitemId)
        {
            // Only files of the given specialty are used, compared case-sensitively; specialtyCode
            // must not be null. Paths are built with this window's projectId and packageId and the
            // passed subitem, matching where DownLoadDwgs stored them.
            foreach (CDCD_JasonSerielData.DesignAreaFile item in designFile)
            {
                if (!specialtyCode.Equals(item.specialtyCode))
                {
                    continue;
                }

                string dwgFileId = CDCS_Util.CommonUtil.objToStr(item.dwgFileId);
                string dwgFileName = CDCS_Util.CommonUtil.objToStr(item.dwgFileName);
                string localDwgFilePath = CDCS_Util.CommonUtil.GetLocalDwgFilePath(projectId, packageId, selectSubitemId, specialtyCode);
                string localFullPathToFileName = localDwgFilePath + dwgFileName;

                // 如果本地文件存在
                if (CDCS_Util.FileUtil.IsFileExist(localFullPathToFileName))
                {
                    // 从dwg中获取图框属性（图号，图名，子项）
                    List<DrawFrameAttributeInfo> retList = CDCS_Util.CADUtil.GetDrawFrameAttributeInfoFromDwgFile_New(localFullPathToFileName);
                    if (retList == null || retList.Count == 0)
                    {
                        continue;
                    }
                    // 填写图纸目录Grid列表
                    foreach (DrawFrameAttributeInfo dataItem in retList)
                    {
                        // One row is added per frame found, so a DWG holding three frames adds
                        // three rows that share the same dwgFileName; all new rows start selected.
                        DwgFileWithDrawCode tmpData = new DwgFileWithDrawCode();
                        tmpData.bSelected = true;
                        tmpData.drawCode = dataItem.drawCode;
                        tmpData.dwgFileName = dwgFileName;

                        tmpData.drawName = dataItem.drawName;
                        tmpData.subitemName = dataItem.subitemName;

                        drawCodeList.Add(tmpData);
                    }
                }
            }
        }

        /// <summary>
        /// 填充图框模板列表下拉框
        /// </summary>
        private void Loaded_DrawFrameTemplatecomboBox()
        {
            // The old source is cleared before the new list is bound; when the list is null, the
            // combo box stays empty and SelectedItem is null.
            drawFramecomboBox.ItemsSource = null;

            List<DrawFrame> tmpTemplate = initDrawFrameTemplateTable();

            drawFramecomboBox.ItemsSource = tmpTemplate;
            drawFramecomboBox.DisplayMemberPath = "drawframeFileName";
            // SelectedValue gives the local path, but GetSelectDrawFrame reads SelectedItem, the
            // whole DrawFrame object.
            drawFramecomboBox.SelectedValuePath = "dramFrameLocalPath";

            // The first template is preselected, so a user who changes nothing gets the first
            // catalog frame.
            if (tmpTemplate != null && tmpTemplate.Count > 0)
            {
                drawFramecomboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 刷新Grid
        /// </summary>
        private void RefreshGrid()
        {
            // The list is a plain List, which sends no change notice. Clearing and re-adding the
            // sort description makes the view re-read and re-sort it, which is how edits become
            // visible.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(drawCodeGrid.ItemsSource);
            dataView.SortDescriptions.Clear();
            SortDescription s = new SortDescription("sortValue", ListSortDirection.Ascending);
            dataView.SortDescriptions.Add(s);
        }

        /// <summary>
        /// 检查字符串是否为数字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool IsInteger(string value)
        {
            // Accepts only digit strings that contain at least one non-zero digit. "1", "007" and
            // "10" pass; "", "0", "000", "-1" and "1.5" fail. No numeric parse happens, so very
            // long digit strings also pass.
            string p = @"^[0-9]*[1-9][0-9]*$";
            return Regex.IsMatch(value, p);
        }

        /// <summary>
        /// 取得子项目的图纸标记集
        /// </summary>
        /// <param name="subitem"></param>
        /// <returns></returns>
        private List<DrawFrameAttrDataForDwgFile> GetSubitemDrawFrameAttrData(string packageId, string subitem, string specialtyCode)
        {
            // Always returns a list, empty when the server gives null or nothing, so the public
            // attrDataList never becomes null through this path.
            List<DrawFrameAttrDataForDwgFile> retAttrData = new List<DrawFrameAttrDataForDwgFile>();

            DrawFrameModel model = new DrawFrameModel();
            List<DrawFrameAttrDataForDwgFile> tmpData = model.getDrawFrameAttrData(packageId, subitem, specialtyCode, CDCS_Static.ApplicationVariable.tokenInfo.access_token);

            if (tmpData != null && tmpData.Count > 0)
            {
                retAttrData.AddRange(tmpData);
            }
            return retAttrData;
        }

        /// <summary>
        /// 加载专业的key排序
        /// </summary>
        /// <param name="specialtyCode"></param>
        /// <returns></returns>
        private List<CatalogKeySort> LoadCatalogKeySort(string specialtyCode)
        {
            DrawFrameModel model = new DrawFrameModel();
            // The result is passed as is to SortDrawCodeByKey, and may be null.
            return model.GetCatalogKeySortList(specialtyCode);
        }

        /// <summary>
        /// 判断生成目录的序号和图纸目录张数是否为数子；
        /// </summary>
        /// <returns></returns>
        private bool VerAandXhIsLegal()
        {
            // The sequence field is checked first, so when both fields are invalid only
            // MESSAGE_E_260 is shown.
            string xh = editXH.Text.Trim().ToString();
            if (!IsInteger(xh))
            {
                System.Windows.MessageBox.Show(CDCS_Static.MessageConstant.MESSAGE_E_260);
                return false;
            }

            string ver = editVer.Text.Trim().ToString();
            if (!IsInteger(ver))
            {
                System.Windows.MessageBox.Show(CDCS_Static.MessageConstant.MESSAGE_E_261);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 检查图号是否重复被使用；电子出图时用到的文件名将根据图号命名
        /// </summary>
        /// <returns></returns>
        private bool DrawCodeIsReused()
        {
            // Checks every row, selected or not; rows with a null or empty drawCode are skipped,
            // so several blank inserted rows never conflict. It stops at the first repeat: codes
            // ["A-01","","A-01"] show one message for A-01 and return true. Matching is exact and
            // case-sensitive.
            bool bRet = false;
            List<string> tmpList = new List<string>();

            if (drawCodeAndNameList != null)
            {
                foreach (DwgFileWithDrawCode item in drawCodeAndNameList)
                {
                    if (item.drawCode == null || item.drawCode.Length == 0)
                    {
                        continue;
                    }

                    if (tmpList.IndexOf(item.drawCode) >= 0)
                    {
                        bRet = true;
                        System.Windows.MessageBox.Show("图号：" + item.drawCode + "，重复使用");
                        break;
                    }
                    tmpList.Add(item.drawCode);
                }
            }
            return bRet;
        }


        /// <summary>
        /// 填充专业下拉列表
        /// </summary>
        private void Loaded_SpecialtyListcomboBox()
        {
            specialtyListcomboBox.ItemsSource = null;

            System.Data.DataTable tmpSpecialty = initSpecialtyTable();

            // The table's columns spCode and spName feed the value and display paths set just
            // below.
            specialtyListcomboBox.ItemsSource = tmpSpecialty.DefaultView;
            specialtyListcomboBox.DisplayMemberPath = "spName";
            specialtyListcomboBox.SelectedValuePath = "spCode";

            // Selecting the first specialty raises SelectionChanged, which performs the first
            // download and fills the grid.
            specialtyListcomboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// This and the following ids are set by the caller before the dialog is shown; subitemId,
        /// projectId and packageId locate both server and local files.
        /// </summary>
        public string subitemId { get; set; }

        public string subitemName { get; set; }

        public string projectId { get; set; }

        public string packageId { get; set; }

        /// <summary>
        /// Passed unchanged to the subitem picker opened by the "insert from subitem" button.
        /// </summary>
        public List<ProjectSubitem> subitemList { get; set; }

        /// <summary>
        /// The dwgFileIds downloaded and listed whenever the specialty changes; null or empty
        /// leaves the grid empty.
        /// </summary>
        public List<string> selectFileIds { get; set; }

        /// <summary>
        /// Both code arrays are forwarded to the server file-list query and to the subitem picker.
        /// </summary>
        public string[] allSpcodes { get; set; }

        public string[] tzSpcodes { get; set; }

        /// <summary>
        /// 首次激活窗体的标志
        /// </summary>
        private bool bFirstActive { get; set; } = true;

        /// <summary>
        /// 专业分类的key排序
        /// </summary>
        private List<CatalogKeySort> catalogKeySortlist = null;

        /// <summary>
        /// 图纸名称和图号的列表
        /// </summary>
        private List<DwgFileWithDrawCode> drawCodeAndNameList = new List<DwgFileWithDrawCode>();

        /// <summary>
        /// 设计文件列表
        /// </summary>
        private List<DesignAreaFile> designFile = new List<DesignAreaFile>();

        /// <summary>
        /// 图号标记属性
        /// </summary>
        public List<DrawFrameAttrDataForDwgFile> attrDataList { get; set; } = new List<DrawFrameAttrDataForDwgFile>();

        /// <summary>
        /// 显示窗体
        /// </summary>
        public CreateCatalogWnd()
        {
            // Exceptions from InitializeComponent are only reported, so the window object still
            // exists even if its layout failed to load.
            try
            {
                InitializeComponent();
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 窗体初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// 图纸上移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btUP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DwgFileWithDrawCode selectRow = (DwgFileWithDrawCode)drawCodeGrid.SelectedItem;
                if (selectRow != null)
                {
                    // The swap alone would not move the row on screen, because the grid sorts by
                    // sortValue; renumbering after it makes the new order take effect.
                    ExchangeNode(1, selectRow);
                    MakeNewSortValueAndRefreshGrid();
                }
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 图纸下移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DwgFileWithDrawCode selectRow = (DwgFileWithDrawCode)drawCodeGrid.SelectedItem;
                if (selectRow != null)
                {
                    ExchangeNode(-1, selectRow);
                    MakeNewSortValueAndRefreshGrid();
                }
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btInsert_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DwgFileWithDrawCode selectRow = (DwgFileWithDrawCode)drawCodeGrid.SelectedItem;
                if (selectRow != null)
                {
                    if (drawCodeAndNameList != null)
                    {
                        // The blank row goes right after the selection, so [A,B] with A selected
                        // becomes [A,new,B] numbered 1, 2, 3. The new row has no code or name,
                        // only the selected flag.
                        int index = drawCodeAndNameList.IndexOf(selectRow);
                        DwgFileWithDrawCode newRow = new DwgFileWithDrawCode();
                        newRow.bSelected = true;
                        drawCodeAndNameList.Insert(index + 1, newRow);
                        MakeNewSortValueAndRefreshGrid();
                    }
                }
                else
                {
                    // 列表第一个
                    if (drawCodeAndNameList != null)
                    {
                        // With no selection, the blank row is put at the top.
                        DwgFileWithDrawCode newRow = new DwgFileWithDrawCode();
                        newRow.bSelected = true;
                        drawCodeAndNameList.Insert(0, newRow);
                        MakeNewSortValueAndRefreshGrid();
                    }
                }
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DwgFileWithDrawCode selectRow = (DwgFileWithDrawCode)drawCodeGrid.SelectedItem;
                if (selectRow != null)
                {
                    if (drawCodeAndNameList != null)
                    {
                        // The row is removed without renumbering; the remaining sortValues keep
                        // their order with a gap, for example 1 and 3.
                        drawCodeAndNameList.Remove(selectRow);
                        RefreshGrid();
                    }
                }
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (drawCodeAndNameList != null)
                {
                    foreach (DwgFileWithDrawCode item in drawCodeAndNameList)
                    {
                        // The flag is set on every row, hidden or blank ones too; re-sorting the
                        // view redraws the rows with the new values.
                        item.bSelected = true;
                    }
                    RefreshGrid();
                }
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 全不选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btUnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (drawCodeAndNameList != null)
                {
                    foreach (DwgFileWithDrawCode item in drawCodeAndNameList)
                    {
                        // Clearing every flag means GetSelectDrawCodeList returns nothing until
                        // rows are ticked again.
                        item.bSelected = false;
                    }
                    RefreshGrid();
                }
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 从文件中插入图纸图号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btInsertFromSubitem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    // Without a chosen specialty the picker is never opened.
                    string specialtyCode = CDCS_Util.CommonUtil.objToStr(specialtyListcomboBox.SelectedValue);
                    // 该专业目录下没有图纸
                    if (specialtyCode == "" || specialtyCode.Length == 0)
                    {
                        return;
                    }

                    // 从某个子项目中选择该专业下的图纸
                    GetDrawCodeFromSubItemWnd getDrawCodeFromSubItemWnd = new GetDrawCodeFromSubItemWnd();
                    // The picker gets the same subitem list, code arrays, specialty and project as
                    // this window.
                    getDrawCodeFromSubItemWnd.subitemList = subitemList;
                    getDrawCodeFromSubItemWnd.allSpcodes = allSpcodes;
                    getDrawCodeFromSubItemWnd.tzSpcodes = tzSpcodes;
                    getDrawCodeFromSubItemWnd.specialtyCode = specialtyCode;
                    getDrawCodeFromSubItemWnd.projectId = projectId;

                    // Only a confirmed picker (true) changes the list; cancel or close leaves the
                    // grid as it is.
                    if (getDrawCodeFromSubItemWnd.ShowDialog() == true)
                    {
                        // The wait cursor is restored by the outer finally, even on an exception.
                        this.Cursor = System.Windows.Input.Cursors.Wait;

                        // 指定子项目下的图号列表
                        List<string> tmp = getDrawCodeFromSubItemWnd.GetSelectDrawIdList();
                        string selectSubitemId = getDrawCodeFromSubItemWnd.GetSelectSubitemId();
                        CDCD_JasonSerielData.AppEvents.DoEvents();
                        // 置空图纸图号与名称列表
                        drawCodeGrid.ItemsSource = null;
                        // The grid is detached before the list changes. Here the picked rows are
                        // appended to the current ones rather than replacing them, so rows already
                        // present stay.
                        List<CDCD_JasonSerielData.DesignAreaFile> tmpFileList = new List<CDCD_JasonSerielData.DesignAreaFile>();
                        // 加载目录上增加的专业下的所有图号
                        DownLoadDwgs(projectId, packageId, selectSubitemId, allSpcodes, tzSpcodes, tmp, tmpFileList);
                        // Files are downloaded into and read from the picked subitem's folder, the
                        // same id in both calls; the merged list is then key-sorted and
                        // renumbered.
                        LoadedFileDrawCode(specialtyCode, tmpFileList, drawCodeAndNameList, selectSubitemId);

                        // 重置排序并刷新Grid
                        CDCS_Util.CommonUtil.SortDrawCodeByKey(catalogKeySortlist, drawCodeAndNameList);
                        drawCodeGrid.ItemsSource = drawCodeAndNameList;
                        MakeNewSortValueAndRefreshGrid();
                    }
                }
                catch (System.Net.WebException webex)
                {
                    ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
                }
                catch (System.Exception ex)
                {
                    ExceptionUtil.ExceptionExport(ex);
                }
            }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        #region 事件响应函数
        /// <summary>
        /// 窗体初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Initialized(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 窗体激活
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                // Activated fires each time the window regains focus, so this flag keeps the combo
                // boxes and grid from being reloaded on every switch back.
                if (bFirstActive)
                {
                    // 首次激活窗体
                    bFirstActive = false;
                    CDCD_JasonSerielData.AppEvents.DoEvents();

                    // 比例列表加载
                    cobScale.ItemsSource = CommonConstant.ScaleDict.Keys;
                    // The scale list is the key set of ScaleDict, and its first entry is
                    // preselected.
                    cobScale.SelectedIndex = 0;

                    // 图框模板下拉列表加载
                    Loaded_DrawFrameTemplatecomboBox();
                    // 专业下拉列表加载
                    Loaded_SpecialtyListcomboBox();
                }
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 专业发生变更时，重新加载目录图纸grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void specialtyListcomboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The grid is detached first; if no specialty is selected, it stays empty while
                // drawCodeAndNameList keeps its old rows.
                drawCodeGrid.ItemsSource = null;

                string specialtyCode = CDCS_Util.CommonUtil.objToStr(specialtyListcomboBox.SelectedValue);
                if (specialtyCode == "" || specialtyCode.Length == 0)
                {
                    return;
                }

                // 加载图纸分类排序表
                catalogKeySortlist = LoadCatalogKeySort(specialtyCode);

                // 获取服务器图纸文件（当本地工作组没有对应专业文件时）
                List<CDCD_JasonSerielData.DesignAreaFile> tmpFileList = new List<CDCD_JasonSerielData.DesignAreaFile>();
                // Downloads the caller's selectFileIds for the window's own subitem; only files
                // that are missing or older are fetched.
                DownLoadDwgs(projectId, packageId, subitemId, allSpcodes, tzSpcodes, selectFileIds, tmpFileList);

                // Unlike the subitem insert, a specialty change replaces the whole list, so manual
                // inserts, moves and deletes are lost.
                drawCodeAndNameList.Clear();
                LoadedFileDrawCode(specialtyCode, tmpFileList, drawCodeAndNameList, subitemId);

                // 重置排序并刷新Grid
                CDCS_Util.CommonUtil.SortDrawCodeByKey(catalogKeySortlist, drawCodeAndNameList);
                // The list is rebound, then renumbered. If any earlier step throws, attrDataList
                // keeps the previous specialty's data.
                drawCodeGrid.ItemsSource = drawCodeAndNameList;
                MakeNewSortValueAndRefreshGrid();

                // 获取某个专业某个子项目下的全部图纸的标记集
                attrDataList = GetSubitemDrawFrameAttrData(packageId, subitemId, specialtyCode);
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult is allowed only when the window was opened with ShowDialog;
                // otherwise WPF throws InvalidOperationException, which is reported below.
                DialogResult = false;
                Close();
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 创建目录按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btCreateCatalog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 获取信息 选择情况，
                // 图框模板是否选择
                DrawFrame slectDrawFrame = GetSelectDrawFrame();
                // Checks run in order and stop at the first failure: a frame is chosen, at least
                // one row is ticked, the sequence and version are positive digit strings, and no
                // code repeats. Only then is a file downloaded.
                if (slectDrawFrame == null)
                {
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_E_258);
                    return;
                }

                // 图纸图号是否至少选择一个
                List<DwgFileWithDrawCode> selectCodeList = GetSelectDrawCodeList();
                if (selectCodeList.Count == 0)
                {
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_E_259);
                    return;
                }

                // 判断生成目录的样式序号和目录张数是否合法
                if (!VerAandXhIsLegal())
                {
                    return;
                }

                // 判断图号是否被复用
                if (DrawCodeIsReused())
                {
                    return;
                }

                // 下载需要的文件
                DownLoadCatalogFile(slectDrawFrame);

                // 退出
                DialogResult = true;
                // A result of true tells the caller that the getters below hold checked values.
                Close();
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 取得选择的比例
        /// </summary>
        /// <returns></returns>
        public string GetSelectScale()
        {
            try
            {
                // With nothing selected, SelectedItem is null; the resulting exception is reported
                // and "1:1" is returned.
                return cobScale.SelectedItem.ToString();
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
                return "1:1";
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return "1:1";
            }
        }

        /// <summary>
        /// 返回专业选择的图纸图号列表
        /// </summary>
        /// <returns></returns>
        public List<DwgFileWithDrawCode> GetSelectDrawCodeList()
        {
            try
            {
                // Returns the same row objects, in list order; changes to them also change the
                // grid's rows.
                List<DwgFileWithDrawCode> ret = new List<DwgFileWithDrawCode>();
                if (drawCodeAndNameList != null)
                {
                    foreach (DwgFileWithDrawCode item in drawCodeAndNameList)
                    {
                        if (item.bSelected) ret.Add(item);
                    }
                }
                return ret;
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
                return new List<DwgFileWithDrawCode>();
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return new List<DwgFileWithDrawCode>();
            }
        }

        /// <summary>
        /// 返回选择的图框模板
        /// </summary>
        /// <returns></returns>
        public DrawFrame GetSelectDrawFrame()
        {
            try
            {
                // Null when no template is selected, for example when the template list failed to
                // load.
                return (DrawFrame)drawFramecomboBox.SelectedItem;
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
                return null;
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return null;
            }
        }

        /// <summary>
        /// 返回输入的序号
        /// </summary>
        /// <returns></returns>
        public string GetXH()
        {
            try
            {
                // Returns the trimmed text as typed; it is validated only in the create handler,
                // not here.
                return editXH.Text.Trim().ToString();
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
                return "";
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return "";
            }
        }

        /// <summary>
        /// 返回输入的版本
        /// </summary>
        /// <returns></returns>
        public string GetVer()
        {
            try
            {
                // Same as GetXH: trimmed input, checked only by VerAandXhIsLegal before the dialog
                // closes with true.
                return editVer.Text.Trim().ToString();
            }
            catch (System.Net.WebException webex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webex, ERROR_CODE.NetWorkError));
                return "";
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return "";
            }
        }
        #endregion
    }
}
