/*
 * Shows the results of a drawing standard check and, on first activation, submits the files
 * without errors to the server. The caller fills ResultInfoList, where NodeFlag 0 rows are files
 * and NodeFlag 1 rows are frames of a file, plus the project, packet and subitem ids.
 * Window_Activated runs ShowMeg to fill the labels and grid, then ConfirmResult starts
 * StandardCheckConfirm on a worker thread and blocks in a modal FrmProcess. The worker and the
 * progress form share only CommonConstant's static progress value and force-close flag; the worker
 * uploads or re-signs files, then asks ApplicationVariable to refresh the design grid.
 */
using System;
using System.Collections.Generic;
using CDCD_JasonSerielData;
using System.Windows;
using CDCS_Util;
using CDCS_Model;
using TorraLix.Com;
using CDCS_Static;
using CDCS_JsonFileUtil;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Controls;

namespace TorraLix
{
    /// <summary>
    /// StandardCheckWnd.xaml の相互作用ロジック
    /// </summary>
    public partial class StandardCheckWnd : Window
    {
        // 状态提示（警告）
        private const int Msg_Warning = 1;
        
        // 状态提示（错误）
        private const int Msg_Error = 2;

        // 窗口激活时是否是首次被激活
        private bool bFirstActive = true;

        // 结果列表
        public List<DrawFrameCheckResultInfo> ResultInfoList { get; set; }
        // 项目ID
        public string ProjectId { get; set; }
        // 项目阶段ID
        public string projectPacketId { get; set; }
        // 项目专业ID
        public string projectSubitemId { get; set; }

        /// <summary>
        /// 选择之后但是在点击确定之前主文件id
        /// </summary>
        public string dwgFileIds { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public StandardCheckWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Net.WebException ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 打开文件，并关联图框
        /// </summary>
        /// <param name="sender">引起事件的源</param>
        /// <param name="e">不包括任何事件数据</param>
        private void ShowInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedItem is null when no row is chosen; the grid holds only the file rows
                // ShowMeg bound, so the cast fits any selection.
                DrawFrameCheckResultInfo result = (DrawFrameCheckResultInfo)dataGrid.SelectedItem;
                if (result != null)
                {
                    CheckData _CD = result.CD;
                    List<DrawFrameCheckResultInfo> _DrawFrameList = new List<DrawFrameCheckResultInfo>();
                    foreach (DrawFrameCheckResultInfo info in this.ResultInfoList)
                    {
                        CheckData tmpCD = info.CD;
                        // A frame row belongs to the selected file when its CheckData equals the
                        // file's; only NodeFlag 1 rows are handed to the detail window.
                        if (tmpCD.Equals(_CD))
                        {
                            if (info.NodeFlag == 1)
                            {
                                _DrawFrameList.Add(info);
                            }
                        }
                    }
                    StandardCheckDrawFrameWnd fm = new StandardCheckDrawFrameWnd();
                    fm.DwgFile = result;
                    fm.DrawFrameList = _DrawFrameList;
                    fm.ShowDialog();
                }
            }
            catch (System.Net.WebException ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }


        /// <summary>
        /// 窗口被激活触发
        /// </summary>
        /// <param name="sender">引起事件的源</param>
        /// <param name="e">不包括任何事件数据</param>
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                // Activated fires each time the window regains focus; the flag limits the summary
                // and the submission to the first activation.
                if (this.bFirstActive)
                {
                    AppEvents.DoEvents();
                    this.bFirstActive = false;
                    // ShowMeg runs first so the counts and grid are filled before ConfirmResult
                    // opens the modal progress dialog.
                    ShowMeg(ResultInfoList);
                    ConfirmResult();
                }
            }
            catch (System.Net.WebException ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// 异常处理返回
        /// </summary>
        /// <param name="ex">异常</param>
        private void ExceptionExport(Exception ex)
        {
            MessageBox.Show(ex.ToString());
        }
        /// <summary>
        /// 向专用数据保存文件
        /// </summary>
        private void ConfirmResult()
        {
            // A frame whose size is still the unknown key stops submission before the worker
            // starts, leaving the window open for the user.
            if (ExistUnknownDrawSize(ResultInfoList))
            {
                MessageBox.Show(MessageConstant.MESSAGE_I_255);
                return;
            }

            try
            {
                cancelButton.IsEnabled = false;
                // The worker gets its inputs as one object array because ParameterizedThreadStart
                // takes a single object; StandardCheckConfirm unpacks it by position in this
                // order.
                object[] pValue ={ ResultInfoList, ProjectId, projectPacketId };

                Thread th = new Thread(StandardCheckConfirm);
                // Cleared before the worker starts and the progress form polls; the finally blocks
                // leave it true after each run, which would otherwise close the new progress form
                // on its first poll.
                CommonConstant.processBarForceCloseFlag = false;
                th.Start(pValue);
                // 启动进行条
                FrmProcess frmProcess = new FrmProcess();
                frmProcess.caption = MessageConstant.MESSAGE_I_234;
                // ShowDialog blocks this handler until the progress thread closes the form, after
                // the worker sets the force-close flag or the value reaches the maximum.
                frmProcess.ShowDialog();
                
            }
            catch (System.Net.WebException ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Reset here as well as in the worker, so the shared progress state ends closed
                // and at zero even when starting the thread or the form fails.
                CommonConstant.processBarForceCloseFlag = true;
                CommonConstant.processBarCurrentValue = 0;
                cancelButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Fills resultList in place with server file ids for the given names and reports failure
        /// through bError rather than throwing. resultList is cleared first, so a null or empty
        /// name list gives an empty result with bError false; an exception from the server call
        /// sets bError and leaves resultList empty, since AddRange is not reached.
        /// </summary>
        private static void GetFileIdByName(string projectId, string packageId, List<string> fileNames, List<FileIDandName> resultList, ref Boolean bError)
        {
            bError = false;
            resultList.Clear();
            ProjectModel projectModel = new ProjectModel();
            List<FileIDandName> tmpResultList = new List<FileIDandName>();
            if (fileNames == null || fileNames.Count == 0)
            {
                return;
            }
            try {
                tmpResultList = projectModel.GetFileIDByFileName(projectId, packageId, fileNames, CDCS_Static.ApplicationVariable.tokenInfo.access_token);

                if (tmpResultList != null)
                {
                    resultList.AddRange(tmpResultList);
                }
            }
            catch
            {
                bError = true;
            }
        }

        /// <summary>
        /// Collects distinct reference file names across all main drawings in first-seen order,
        /// keeping only references with pathType 0; two drawings both referencing a.dwg yield one
        /// entry.
        /// </summary>
        private static List<string> GetRefFileNameList(List<RefMainDrawData> refDataList)
        {
            List<string> refNameList = new List<string>();

            foreach (RefMainDrawData refData in refDataList)
            {
                List<RefDrawData> refList = refData.refList;

                if (refList == null || refList.Count == 0) continue;

                foreach (RefDrawData rd in refList)
                {
                    if (rd.pathType != 0)
                    {
                        continue;
                    }

                    if (refNameList.IndexOf(rd.refFileName) < 0)
                    {
                        refNameList.Add(rd.refFileName);
                    }
                }
            }
            return refNameList;
        }

        /// <summary>
        /// Writes server ids onto each reference whose refFileName equals a returned dwgFileName
        /// and marks it with isGetFileId; returned entries with a null or empty id are ignored and
        /// the first match wins. Every reference is compared, not only those with pathType 0, and a
        /// reference with no match keeps its current refDwgFileId.
        /// </summary>
        private static void UpdateFileId(List<FileIDandName> requestfileNameInfoList, List<RefMainDrawData> dwgRefList)
        {
            if (requestfileNameInfoList == null || requestfileNameInfoList.Count == 0 || dwgRefList == null || dwgRefList.Count == 0)
            {
                return;
            }

            foreach (RefMainDrawData refData in dwgRefList)
            {
                List<RefDrawData> refList = refData.refList;

                if (refList == null || refList.Count == 0) continue;

                foreach (RefDrawData rd in refList)
                {
                    foreach (FileIDandName rawInfo in requestfileNameInfoList){
                        if (rawInfo.dwgFileId == null || rawInfo.dwgFileId.Length == 0)
                        {
                            continue;
                        }
                        if (rd.refFileName.Equals(rawInfo.dwgFileName)){
                            rd.refDwgFileId = rawInfo.dwgFileId;
                            rd.isGetFileId = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 是否存在需要手动输入的图幅
        /// </summary>
        /// <param name="ResultInfoList">标准检查结果</param>
        /// <returns>true:存在，false:不存在</returns>
        private Boolean ExistUnknownDrawSize(List<DrawFrameCheckResultInfo> ResultInfoList)
        {
            Boolean bExist = false;

            foreach (DrawFrameCheckResultInfo drawFrameInfo in ResultInfoList)
            {
                CheckData result = drawFrameInfo.CD;

                //OTHER文件夹下图纸不查图框 
                if (result.GetImageType() == 2)
                {
                    continue;
                }
                // Only frame rows carry a frame size; the first one equal to UNKNOWN_DRAW_SIZE_KEY
                // ends the scan with true.
                if (drawFrameInfo.NodeFlag == 1)
                {
                    if (CommonConstant.UNKNOWN_DRAW_SIZE_KEY.Equals(drawFrameInfo.drawingFrame))
                    {
                        bExist = true;
                        break;
                    }
                }
            }
            return bExist;
        }
        /// <summary>
        /// 取得要上传的列表
        /// </summary>
        /// <param name="ResultInfoList">标准检查结果</param>
        /// <returns>要上传的列表</returns>
        private List<CheckData> GetNeedUploadList(List<DrawFrameCheckResultInfo> ResultInfoList)
        {
            // Keeps file rows that need a standard check and have no error; those whose local copy
            // is the latest go here and the rest go to GetOnlyUpdateList, so the two lists never
            // overlap.
            List<CheckData> list = new List<CheckData>();
            foreach (DrawFrameCheckResultInfo drawFrameInfo in ResultInfoList)
            {
                if (drawFrameInfo.NodeFlag != 0)
                {
                    continue;
                }
                // 需要标准检查
                CheckData cd = drawFrameInfo.CD;
                if (!cd.bNeedStandardCheck)
                {
                    continue;
                }
                // 没有错误并且是最新的文件
                if (cd.localFileIsLast && !drawFrameInfo.bExistError)
                {
                    list.Add(cd);
                }
            }

            return list;
        }

        /// <summary>
        /// 取得需要提交文件签名的列表
        /// </summary>
        /// <param name="ResultInfoList">标准检查结果</param>
        /// <returns>需要提交文件签名的列表</returns>
        private List<CheckData> GetOnlyUpdateList(List<DrawFrameCheckResultInfo> ResultInfoList)
        {
            // Same filter as GetNeedUploadList with localFileIsLast negated: these files are not
            // uploaded, only their signature data is sent.
            List<CheckData> list = new List<CheckData>();
            foreach (DrawFrameCheckResultInfo drawFrameInfo in ResultInfoList)
            {
                if (drawFrameInfo.NodeFlag != 0)
                {
                    continue;
                }
                // 需要标准检查
                CheckData cd = drawFrameInfo.CD;
                if (!cd.bNeedStandardCheck)
                {
                    continue;
                }
                // 没有错误并且不是最新的文件
                if (!cd.localFileIsLast && !drawFrameInfo.bExistError)
                {
                    list.Add(cd);
                }
            }

            return list;
        }

        /// <summary>
        /// 标准检查（文件提交）
        /// </summary>
        /// <param name="obj">向线程传递的obj参数</param>
        private void StandardCheckConfirm(object obj)
        {
            // Set once either list has work; read after the finally, so the grid refresh runs only
            // after the progress form has been told to close.
            Boolean bNeedRefresh = false;
            try
            {
                // Unpacks the array built in ConfirmResult by position: results, project id,
                // packet id; the refresh at the end uses the window properties instead.
                object[] pValue = (object[])obj;
                // 获取标准检查结果
                List<DrawFrameCheckResultInfo> checkResult = (List<DrawFrameCheckResultInfo>)pValue[0];
                // 获取项目Id
                string projectId = (string)pValue[1];
                // 获取阶段Id
                string packageId = (string)pValue[2];

                // 获取需要上传的文件
                // 获取只更新库上的文件签名的列表
                List<CheckData> needUploadList = GetNeedUploadList(checkResult);
                List<CheckData> onlyUpdateList = GetOnlyUpdateList(checkResult);
                List<RefMainDrawData> refInfoList = new List<RefMainDrawData>();
                // Reference lookup and file-id resolution are needed only for uploads; with
                // signature updates alone refInfoList stays empty.
                if (needUploadList.Count > 0)
                {
                    // 从附加服务器取得存在的参照情报
                    refInfoList = GetRefInfoList(needUploadList, projectId, packageId);
                    // 根据专业和图纸原始文件名，取服务器上对应专业文件夹下得到图纸Id信息
                    List<FileIDandName> requestfileNameInfoList = new List<FileIDandName>();
                    Boolean bGetFileIdError = false;
                    // 取得所有要查询的文件
                    List<String> names = GetRefFileNameList(refInfoList);
                    // 取得所有文件的文件id
                    GetFileIdByName(projectId, packageId, names, requestfileNameInfoList, ref bGetFileIdError);
                    // On a lookup failure nothing is submitted: setting the value to the maximum
                    // lets the progress poll close the form, and the return still passes through
                    // finally.
                    if (bGetFileIdError)
                    {
                        // 关闭进行条
                        CommonConstant.processBarCurrentValue = CommonConstant.PROCESS_BAR_MAX_VALUE;
                        MessageBox.Show(MessageConstant.MESSAGE_I_258);
                        return;
                    }
                    //将文件Id赋值给参照情报对象
                    UpdateFileId(requestfileNameInfoList, refInfoList);
                }
                // 用于进度条计算
                Int32 total = 0;
                // total is the denominator passed with processCount to GetCurrentProcessValue; 2
                // signature updates and 3 uploads give 5, and processCount runs from 1 to 5 across
                // both loops.
                total = onlyUpdateList.Count + needUploadList.Count;
                Int32 processCount = 0;
                
                // 需要信任签名更新操作
                if (onlyUpdateList.Count > 0)
                {
                    bNeedRefresh = true;
                    foreach (CheckData cd in onlyUpdateList)
                    {
                        try
                        {
                            // Counted before the server call, so a file that fails still advances
                            // the bar; the catch reports it and the loop moves on.
                            processCount++;
                            List<SignatureFileResultData> dataList = CreateSignatureFileResultData(cd);
                            CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(processCount, total, CommonConstant.PROCESS_BAR_MAX_VALUE);
                            ProjectModel pm = new ProjectModel();
                            pm.SignatureCheck(dataList, CDCS_Static.ApplicationVariable.tokenInfo.access_token);
                        }
                        catch (Exception ex)
                        {
                            ExceptionExport(ex);
                        }
                    }
                }
                // 需要上传文件
                if (needUploadList.Count > 0)
                {
                    bNeedRefresh = true;
                    DesignAreaModel da = new DesignAreaModel();
                    foreach (CheckData cd in needUploadList)
                    {
                        string packetId = CommonUtil.objToStr(cd.projectPacketId);
                        string subItemId = CommonUtil.objToStr(cd.projectSubitemId);
                        string speciltyCode = CommonUtil.objToStr(cd.specialtyCode);
                        string dwgFileId = CommonUtil.objToStr(cd.dwgFileId);
                        Int32 ver = cd.dwgFileVer;
                        // 取得图纸版本
                        Int32 tmpVer = cd.dwgFileTmpVer;
                        Boolean bReExamin = false;

                        // 版本号加1
                        ver = ver + 1;
                        // The temporary version is reset to 0 for the server file name, so a file
                        // at version 3 is uploaded as version 4 with temporary version 0.
                        tmpVer = 0;
                        Int32 fileVersion = 0;

                        String fileName = CommonUtil.objToStr(cd.dwgFileName);
                        String localPath = CommonUtil.GetLocalDwgFilePath(projectId, packetId, subItemId, speciltyCode);
                        String userFilePath = localPath + fileName;
                        String serverFileName = CommonUtil.GetServerDwgFileName(dwgFileId, ver, tmpVer);
                        String serverFileUrl = CommonUtil.GetServerDwgFileUrl(projectId, packetId, subItemId, speciltyCode);

                        DesignAreaFile file1 = new DesignAreaFile();
                        file1.localPath = userFilePath;
                        file1.projectId = projectId;
                        file1.dwgFileDetailId = cd.dwgFileDetailId;
                        file1.dwgFileId = cd.dwgFileId;
                        file1.projectPacketId = cd.projectPacketId;
                        // Null when the reference data has no entry for this file id; that null is
                        // passed on to the upload unchanged.
                        RefMainDrawData refDrawData = GetRefInfoFromList(refInfoList, dwgFileId);
                        List<SignatureFileResultData> dataList = CreateSignatureFileResultData(cd);
                        try
                        {
                            // 进行文件上传处理
                            string dirPath = da.uploadDesignFile(file1, ver, FileUtil.GetFileLastWriteTime(userFilePath), serverFileUrl, serverFileName, true, bReExamin, "", CDCS_Static.ApplicationVariable.tokenInfo.access_token, refDrawData, fileVersion, true, dataList);
                        }
                        catch (Exception ex)
                        {
                            ExceptionExport(ex);
                        }
                        // Counted after the upload attempt whether it succeeded or threw, so
                        // processCount reaches total once every file has been tried.
                        processCount++;
                        CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(processCount, total, CommonConstant.PROCESS_BAR_MAX_VALUE);
                    }
                }

                // This return exits after the finally runs, so a null shared value skips the grid
                // refresh below.
                if (ApplicationVariable.standardCheckCommonValue == null)
                {
                    return;
                }
            }
            catch (System.Net.WebException ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // 关闭进行条
                CommonConstant.processBarForceCloseFlag = true;
                // With the force flag set, the progress form closes on its next poll even though
                // the value drops to 0; ConfirmResult resets both fields again after ShowDialog
                // returns.
                CommonConstant.processBarCurrentValue = 0;
            }

            if (bNeedRefresh)
            {
                // Runs on the worker thread and uses this window's id properties, not the values
                // from the array.
                ApplicationVariable.RefreshDesignGrid(ProjectId, projectPacketId, projectSubitemId);
            }
        }

        /// <summary>
        /// Builds one signature record per frame attribute entry of the file, copying the file ids
        /// plus that frame's signer names, drawing code and drawing name. A file with no entries
        /// still yields one record holding only its ids and standardCheck true.
        /// </summary>
        private List<SignatureFileResultData> CreateSignatureFileResultData(CheckData item)
        {
            Boolean bHaveValue = false;
            List<SignatureFileResultData> _dataList = new List<SignatureFileResultData>();
            List<DrawFrameAttributeInfo> infoList = item.drawFrameAttributeInfoList;

            foreach (DrawFrameAttributeInfo info in infoList)
            {
                bHaveValue = true;
                SignatureFileResultData data = new SignatureFileResultData();
                data.projectId = item.projectId;
                data.projectPacketId = item.projectPacketId;
                data.projectSubitemId = item.projectSubitemId;
                data.specialtyCode = item.specialtyCode;
                data.dwgFileId = item.dwgFileId;
                data.standardCheck = true;
                data.dwgFileDetailId = item.dwgFileDetailId;
                data.examineApproveUserName = info.examineApproveUserName;
                data.projectLeaderUserName = info.projectLeaderUserName;
                data.professionalLeaderUserName = info.professionalLeaderUserName;
                data.examineUserName = info.examineUserName;
                data.proofreadUserName = info.proofreadUserName;
                data.designerUserName = info.designerUserName;
                data.drawingUserName = info.drawingUserName;
                data.signatureBuildingUserName = info.signatureBuildingUserName;
                data.signatureStructureUserName = info.signatureStructureUserName;
                data.signatureDrainageUserName = info.signatureDrainageUserName;
                data.signatureHeatingUserName = info.signatureHeatingUserName;
                data.signatureElectricalUserName = info.signatureElectricalUserName;
                data.drawCode = info.drawCode;
                data.drawName = info.drawName;
                _dataList.Add(data);
            }

            if (!bHaveValue)
            {
                SignatureFileResultData data1 = new SignatureFileResultData();
                data1.projectId = item.projectId;
                data1.projectPacketId = item.projectPacketId;
                data1.projectSubitemId = item.projectSubitemId;
                data1.specialtyCode = item.specialtyCode;
                data1.dwgFileId = item.dwgFileId;
                data1.standardCheck = true;
                data1.dwgFileDetailId = item.dwgFileDetailId;
                _dataList.Add(data1);
            }

            return _dataList;
        }
        /// <summary>
        /// 从文件参照关系列表中，根据主图文件Id，取得参照关系的情报
        /// </summary>
        /// <param name="refInfoList">文件参照关系列表</param>
        /// <param name="dwgFileId">主图文件Id</param>
        /// <returns>参照关系的情报</returns>
        private RefMainDrawData GetRefInfoFromList(List<RefMainDrawData> refInfoList, string dwgFileId)
        {
            // Returns the first entry whose dwgFileId equals the converted id, or null when none
            // does or the list is empty.
            dwgFileId = CommonUtil.objToStr(dwgFileId);
            RefMainDrawData refMainData = null;
            foreach (RefMainDrawData item in refInfoList)
            {
                if (dwgFileId.Equals(item.dwgFileId))
                {
                    refMainData = item;
                    break;
                }
            }
            return refMainData;
        }

        /// <summary>
        /// 从文件参照关系库中，取得要提交的文件的参照情报
        /// </summary>
        /// <param name="needUploadList">需要上传的列表</param>
        /// <param name="projectid">项目Id</param>
        /// <param name="packageid">阶段Id</param>
        /// <returns>附加服务器上的文件相关情报</returns>
        private static List<RefMainDrawData> GetRefInfoList(List<CheckData> needUploadList, string projectid, string packageid)
        {
            // All upload candidates are queried at once by their file ids; StandardCheckConfirm
            // later picks each file's entry out with GetRefInfoFromList.
            List<string> idList = GetIDList(needUploadList);
            RefRelationManage rrManage = new RefRelationManage();
            return rrManage.GetRefRelation(projectid, packageid, idList);
        }

        /// <summary>
        /// 取得文件Id列表
        /// </summary>
        /// <param name="needUploadList">需要上传的列表</param>
        /// <returns>文件Id列表</returns>
        private static List<string> GetIDList(List<CheckData> needUploadList)
        {
            // Keeps list order and any duplicates; the ids are passed as they are, without the
            // objToStr conversion used elsewhere.
            List<string> idList = new List<string>();
            foreach (CheckData cd in needUploadList)
            {
                idList.Add(cd.dwgFileId);
            }
            return idList;
        }

        /// <summary>
        /// 显示状态提示
        /// </summary>
        /// <param name="ResultInfoList">标准检查结果</param>
        private void ShowMeg(List<DrawFrameCheckResultInfo> ResultInfoList)
        {
            Int32 cc = 0;
            Int32 errorC = 0;
            Int32 warningC = 0;
            // Labels are reset to their bare captions before counting, so a failure in the loop
            // leaves no stale numbers.
            this.totalCount_lab.Content = "检查文件：";
            this.totalError_lab.Content = "错误文件：";
            this.totalWarning_lab.Content = "警告文件：";
            List<DrawFrameCheckResultInfo> tmpAllList = new List<DrawFrameCheckResultInfo>();
            foreach (DrawFrameCheckResultInfo info in ResultInfoList)
            {
                // Only file rows are counted and shown; frame rows are reached through the detail
                // window opened by ShowInfo_Click.
                if (info.NodeFlag != 0)
                {
                    continue;
                }
                tmpAllList.Add(info);
                cc++;
                CheckData result = info.CD;
                // The totals add per-file child counts, so a file with 3 errors adds 3, not 1, to
                // the error label.
                errorC = errorC + result.ChildrenErrorCount();
                warningC = warningC + result.ChildrenWarningCount();
            }

            this.totalCount_lab.Content = "检查文件：" + cc.ToString();
            this.totalError_lab.Content = "错误文件：" + errorC.ToString();
            this.totalWarning_lab.Content = "警告文件：" + warningC.ToString();
            // msgLab is only ever shown here, never hidden, so it stays visible once any file has
            // errors.
            if (errorC > 0)
            {
                this.msgLab.Visibility = Visibility.Visible;
            }
            this.dataGrid.ItemsSource = tmpAllList;
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender">引起事件的源</param>
        /// <param name="e">包含了所有触发程序的事件数据</param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult closes the window when it was opened with ShowDialog.
                this.DialogResult = false;
            }
            catch (System.Net.WebException ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                // 异常处理
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender">引起事件的源</param>
        /// <param name="e">包含了所有触发程序的事件数据</param>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            // 不做操作
        }
    }
}
