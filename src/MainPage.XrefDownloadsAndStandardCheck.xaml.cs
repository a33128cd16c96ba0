/*
 * Works out which selected drawings to open and which are only referenced, by asking the server
 * for xref records. It downloads design or formal DWG files when the local copy is missing or its
 * MD5 no longer matches the server history, then opens them in AutoCAD and records them in the
 * shared open-file list. It also resolves reference file names to server IDs, checks baseline and
 * leader permissions from project roles, and runs the standard check on a worker thread while a
 * modal progress dialog reads the shared progress flags. For PDF creation it marks which finished
 * files need downloading, downloads them, re-checks them, drops failures and hands the rest to a
 * modeless plotting window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using CDCS_Variable;
using Autodesk.AutoCAD.Windows;
using CDCS_JsonFileUtil;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using CDCS_Static;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Util;
using System.Windows;

namespace TorraLix
{
    public partial class MainPage : UserControl
    {
        //通过本地方式获取选择图纸的最新信息
        private void GetLatestDesignDWGInfo(List<DesignAreaFile> gridSelectDWGList, List<DesignAreaFile> openDWGList, List<DesignAreaFile> xrefDWGList)
        {
            // Both output lists are cleared first, so callers can reuse the same instances;
            // anything they held before is lost.
            openDWGList.Clear();
            xrefDWGList.Clear();
            // The selected drawings' IDs are collected in grid order and sent to the server in one
            // request.
            List<string> dwgIdList = new List<string>();
            foreach (DesignAreaFile area in gridSelectDWGList)
            {
                dwgIdList.Add(area.dwgFileId);
            }

            string userId = CDCS_Static.ApplicationVariable.userInfo.OBJ.userId;
            ProjectModel model = new ProjectModel();
            //默认需要打开全部
            openDWGList.AddRange(gridSelectDWGList);

            // By default every selected drawing is opened, so an empty or null server answer
            // leaves openDWGList equal to the selection and xrefDWGList empty.
            List<DesignAreaFile> refList = model.GetDesignXrefInfoList(ProjectId, userId, dwgIdList);
            if (refList != null && refList.Count > 0)
            {
                // Once the server returns records, the open list is rebuilt from those records
                // alone. A record whose ID was selected is opened; every other record is a
                // referenced drawing. Example: select A and B, server returns A, B and C, so A and
                // B are opened and C goes to the xref list.
                openDWGList.Clear();
                foreach (DesignAreaFile xref in refList)
                {
                    if (ExistDwgIdInDesignList(xref.dwgFileId, gridSelectDWGList))
                    {
                        openDWGList.Add(xref);
                    }
                    else
                    {
                        xrefDWGList.Add(xref);
                    }
                }
            }
        }
        //通过本地方式获取选择图纸的最新信息
        private void GetLatestFormalDWGInfo(List<FinishedDwgFileData> selectedList, List<FinishedDwgFileData> openDWGList, List<FinishedDwgFileData> xrefDWGList)
        {
            // Same split as GetLatestDesignDWGInfo, but for finished (formal) drawings, using the
            // formal xref query and the formal ID lookup.
            openDWGList.Clear();
            xrefDWGList.Clear();
            List<string> dwgIdList = new List<string>();
            foreach (FinishedDwgFileData area in selectedList)
            {
                dwgIdList.Add(area.dwgFileId);
            }

            string userId = CDCS_Static.ApplicationVariable.userInfo.OBJ.userId;
            ProjectModel model = new ProjectModel();
            openDWGList.AddRange(selectedList);

            // A null or empty answer keeps the full selection as the open list. Otherwise the open
            // list holds only the server records whose IDs were selected, and the rest become
            // xrefs.
            List<FinishedDwgFileData> refList = model.GetFormalXrefInfoList(ProjectId, userId, dwgIdList);
            if (refList != null && refList.Count > 0)
            {
                openDWGList.Clear();
                foreach (FinishedDwgFileData xref in refList)
                {
                    if (ExistDwgIdInFormalList(xref.dwgFileId, selectedList))
                    {
                        openDWGList.Add(xref);
                    }
                    else
                    {
                        xrefDWGList.Add(xref);
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan by dwgFileId using case-sensitive string equality; it stops at the first
        /// match, so duplicate IDs in the list do not matter.
        /// </summary>
        private bool ExistDwgIdInDesignList(string dwgId, List<DesignAreaFile> dwgList)
        {
            bool bExist = false;
            foreach (DesignAreaFile area in dwgList)
            {
                if (dwgId.Equals(area.dwgFileId))
                {
                    bExist = true;
                    break;
                }
            }
            return bExist;
        }

        /// <summary>
        /// Same lookup as ExistDwgIdInDesignList, over finished-file records.
        /// </summary>
        private bool ExistDwgIdInFormalList(string dwgId, List<FinishedDwgFileData> selectedList)
        {
            bool bExist = false;
            foreach (FinishedDwgFileData area in selectedList)
            {
                if (dwgId.Equals(area.dwgFileId))
                {
                    bExist = true;
                    break;
                }
            }
            return bExist;
        }
        ////下载dwg文件及其相应参照关系数据文件
        private void DownloadDwgFileAndRefRelationOverlay(DesignAreaFile dwgNode, string projectid, string packageid, string userId, bool bNeedOpen)
        {
            //dwgNode包含的只有dwgID,文件名，本地路径需要根据dwgID到服务器上获得文件的信息，通过传入本地路径进行dwg文件的加载
            //获取该dwg的本地路径和其参照文件的路径标高是经过DWG文件的存储规则得到的.
            string specialtyCode = CDCS_Util.CommonUtil.objToStr(dwgNode.specialtyCode);
            // objToStr turns each node field into a string before it is used to build the local
            // path, the server path and the request arguments.
            string dwgFileId = CDCS_Util.CommonUtil.objToStr(dwgNode.dwgFileId);
            string dwgFileName = CDCS_Util.CommonUtil.objToStr(dwgNode.dwgFileName);
            string projectSubitemId = CDCS_Util.CommonUtil.objToStr(dwgNode.projectSubitemId);
            string detailId = CDCS_Util.CommonUtil.objToStr(dwgNode.dwgFileDetailId);

            // The local folder is derived from project, package, subitem and specialty code, so
            // every drawing in the same specialty shares one folder. The file name is appended
            // directly, so the returned path must already end in a separator.
            string dwgLocalPath = CDCS_Util.CommonUtil.GetLocalDwgFilePath(projectid, packageid, projectSubitemId, specialtyCode);
            string localFileName = dwgLocalPath + dwgFileName;
            //通过判断DWG的状态，确定下载相关文件的标高对于DWG并不是每次都需要下载的
            OpenedFileListManage openManage = ApplicationVariable.openFileManage;
            // If the drawing is already registered as an open design file, the method only asks
            // AutoCAD to open the local path again and returns. It skips the download check and
            // does not register the file a second time.
            OpenFileInfo openFileInfo = openManage.GetOpenFileInfoByFileID(dwgFileId, (int)DwgFileTypeEnum.DesignFile);
            if (openFileInfo != null)
            {
                CADUtil.OpenFile(localFileName);
                return;
            }

            bool bNeedDownload = false;
            // Three outcomes of the MD5 check: a positive flag means the local file is an older
            // known version and is replaced; zero keeps it; a negative flag means it matches no
            // known version.
            if (FileUtil.IsFileExist(localFileName))
            {
                //参照关系、dwg
                int localFileStatusFlag = CheckLocalFileStatusFlagByMd5(dwgNode.md5History, localFileName);
                if (localFileStatusFlag > 0)
                {
                    bNeedDownload = true;
                }
                else if (localFileStatusFlag < 0)
                {
                    //自己签出自己一定为0，其他情况全部重下
                    if (!userId.Equals(dwgNode.designerUserId))
                    {
                        bNeedDownload = true;
                    }

                }
            }
            else
            {
                bNeedDownload = true;
            }
            if (bNeedDownload)
            {
                // Downloading only happens if the target folder can be created or already exists;
                // if CreateFolder fails, nothing is downloaded and the open step below finds
                // whatever file is already on disk.
                if (FileUtil.CreateFolder(dwgLocalPath))
                {
                    string serverfileUrl = CDCS_Util.CommonUtil.GetServerDwgFileUrl(projectid, packageid, projectSubitemId, specialtyCode);
                    // The server file name is built from the file ID plus the current and
                    // temporary version numbers, so the download fetches that exact version.
                    string serverFileNameWithoutPath = CDCS_Util.CommonUtil.GetServerDwgFileName(dwgFileId, dwgNode.currentVersion, dwgNode.temVersion);
                    string dwgServerFileUrl = serverfileUrl + serverFileNameWithoutPath;
                    string[] fileUrl = new string[] { dwgServerFileUrl };
                    string[] fileLocalName = new string[] { localFileName };
                    // The update time is sent as text in a fixed 24-hour year-month-day format.
                    // Each array holds one element, and the URL, local name and time line up by
                    // index.
                    string[] fileUpdateTime = new string[] { dwgNode.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss") };
                    DownloadDwgFileAndRefRelation(fileUrl, fileLocalName, fileUpdateTime, this.ProjectId, packageid, detailId, dwgNode.designerUserId, "");

                    //下载dwg文件关联的参照dwg文件及参照相应文件并返回参照关系
                }
            }
            //由于不涉及返回的dwg的节点信息，所以对表格单元部分不进行设置
            //打开dwg
            if (bNeedOpen)
            {
                // Opening requires the file on disk. A failed download with no earlier copy
                // quietly skips opening, and the file is added to the open-file list only when
                // AutoCAD reports a successful open.
                if (FileUtil.IsFileExist(localFileName))
                {
                    bool bOpen = CADUtil.OpenFile(localFileName);
                    if (bOpen)
                        addFileToOpenFileList(projectid, packageid, projectSubitemId, specialtyCode, dwgFileId, localFileName, dwgNode.designerUserId, dwgNode.partsFlag, (int)DwgFileTypeEnum.DesignFile);
                }
            }
        }

        /// <summary>
        /// Counterpart of DownloadDwgFileAndRefRelationOverlay for finished drawings, stored under
        /// the finished-file folder. It does not use the designer exception, and the download does
        /// not fetch reference-relation data.
        /// </summary>
        private void DownloadFormalDwgFileOverlay(FinishedDwgFileData dwgNode, string projectid, string packageid, string userId, bool bNeedOpen)
        {
            //dwgNode包含的只有dwgID,文件名，本地路径需要根据dwgID到服务器上获得文件的信息，通过传入本地路径进行dwg文件的加载
            //获取该dwg的本地路径和其参照文件的路径标高是经过DWG文件的存储规则得到的.
            string specialtyCode = dwgNode.specialtyCode;
            string dwgFileId = CDCS_Util.CommonUtil.objToStr(dwgNode.dwgFileId);
            string projectSubitemId = CDCS_Util.CommonUtil.objToStr(dwgNode.projectSubitemId);
            string dwgFileName = dwgNode.dwgFileName;
            // The version fields are turned into strings and then parsed back with int.Parse, so
            // they must hold plain integers or a FormatException is thrown before any download or
            // open happens.
            string currentVersion = CDCS_Util.CommonUtil.objToStr(dwgNode.currentVersion);
            string temVersion = CDCS_Util.CommonUtil.objToStr(dwgNode.temVersion);
            DateTime dwgFileUpdateTime = dwgNode.dwgFileUpdateTime;

            string dwgLocalPath = CDCS_Util.CommonUtil.GetLocalDwgFinishFilePath(projectid, packageid, projectSubitemId, specialtyCode);

            string localFileName = dwgLocalPath + dwgFileName;

            //服务器地址
            string serverfileUrl = CDCS_Util.CommonUtil.GetServerDwgFileUrl(projectid, packageid, projectSubitemId, specialtyCode);
            string serverFileNameWithoutPath = CDCS_Util.CommonUtil.GetServerDwgFileName(dwgFileId, int.Parse(currentVersion), int.Parse(temVersion));

            string dwgServerFileUrl = serverfileUrl + serverFileNameWithoutPath;
            string[] fileUrl = new string[] { dwgServerFileUrl };
            string[] fileLocalName = new string[] { localFileName };
            string[] fileUpdateTime = new string[] { dwgNode.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss") };

            //通过判断DWG的状态，确定下载相关文件的标高对于DWG并不是每次都需要下载的
            OpenedFileListManage openManage = ApplicationVariable.openFileManage;
            // An already open formal file is left alone: the method returns without opening it
            // again or checking its version.
            OpenFileInfo openFileInfo = openManage.GetOpenFileInfoByFileID(dwgFileId, (int)DwgFileTypeEnum.FormalFile);
            if (openFileInfo != null)
            {
                return;
            }
            bool bNeedDownload = false;
            int localFileStatusFlag = 0;
            if (!FileUtil.IsFileExist(localFileName))
            {
                bNeedDownload = true;
            }
            else
            {
                // Any result other than zero, whether an older known version or an unknown MD5,
                // triggers a fresh download, so a local finished file is kept only when it matches
                // exactly.
                localFileStatusFlag = CheckLocalFileIsLatestByMd5(dwgNode.md5History, localFileName);
                //只要不相等 全部重下
                if (localFileStatusFlag != 0)
                {
                    bNeedDownload = true;
                }
            }
            if (bNeedDownload)
            {
                if (FileUtil.CreateFolder(dwgLocalPath))
                {
                    DownloadFinishedDwgFile(fileUrl, fileLocalName, fileUpdateTime);
                }
            }
            //由于不涉及返回的dwg的节点信息，所以对表格单元部分不进行设置
            //打开dwg
            if (bNeedOpen)
            {
                // Nothing is registered if AutoCAD fails to open the file.
                if (!CADUtil.OpenFile(localFileName))
                {
                    return;
                }
                // The file is registered only when the newly active document's path equals the
                // local file name. The comparison is an exact, case-sensitive string match, so the
                // same file under a differently written path is not recorded.
                string strActiveDoc = GetActiveDocFile();
                if (localFileName.Equals(strActiveDoc))
                {
                    addFileToOpenFileList(projectid, packageid, projectSubitemId, specialtyCode, dwgFileId, localFileName, dwgNode.designerUserId, dwgNode.partsFlag, (int)DwgFileTypeEnum.FormalFile);
                }
            }
        }

        /// <summary>
        /// 通过参照数据列表获取引用的所有的的文件名，不允许重复
        /// </summary>
        /// <param name="refDataList"></param>
        /// <returns></returns>
        private static List<String> GetRefFileNameList(List<RefMainDrawData> refDataList)
        {
            // Collects the distinct reference file names that have pathType 0; entries with any
            // other pathType are ignored. Example: refs x.dwg(0), y.dwg(1), x.dwg(0) give [x.dwg].
            // Duplicates are checked with IndexOf, which is case-sensitive and scans the list each
            // time.
            List<String> refFileNameList = new List<String>();
            foreach (RefMainDrawData refMainData in refDataList)
            {
                List<RefDrawData> refList = refMainData.refList;

                // Main entries with no reference list are skipped, so an empty or all-null input
                // gives an empty result rather than an error.
                if (null == refList || refList.Count == 0)
                {
                    continue;
                }

                foreach (RefDrawData refData in refList)
                {
                    if (0 != refData.pathType)
                    {
                        continue;
                    }

                    if (refFileNameList.IndexOf(refData.refFileName) < 0)
                    {
                        refFileNameList.Add(refData.refFileName);
                    }
                }
            }
            return refFileNameList;
        }
        /// <summary>
        /// 通过文件的名称获取文件的ID
        /// </summary>
        /// <param name="fileNames">文件名称列表</param>
        /// <param name="resultList">文件ID列表</param>
        /// <param name="bError">当前接口是否成功</param>
        private void GetFileIdByName(String projectId, String packageId, List<String> fileNames, List<FileIDandName> resultList, ref bool bError)
        {
            // bError is reset on entry and set only by a caught exception. An empty result with
            // bError false therefore means no names were sent or nothing matched.
            bError = false;
            //通过文件的名字和图纸包获取到相应的文件ID;
            resultList.Clear();
            ProjectModel model = new ProjectModel();
            List<FileIDandName> getResultList = new List<FileIDandName>();
            if (null == fileNames
                || 0 == fileNames.Count)
            {
                return;
            }

            try
            {
                // The request sends the current access token. A null reply leaves resultList empty
                // without setting bError.
                getResultList =
                    model.GetFileIDByFileName(projectId, packageId, fileNames, ApplicationVariable.tokenInfo.access_token);
                if (getResultList != null)
                {
                    resultList.AddRange(getResultList);
                }
            }
            catch (System.Net.WebException ex)
            {
                bError = true;
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                bError = true;
                ExceptionUtil.ExceptionExport(ex);
            }

        }

        /// <summary>
        /// 通过接口回来的参数更新参照关系中的对应的响应的数据
        /// </summary>
        /// <param name="requestfileNameInfoList"></param>
        /// <param name="dwgRefList"></param>
        private static void UpdateFileId(List<FileIDandName> requestfileNameInfoList, List<RefMainDrawData> dwgRefList)
        {
            // Nothing is changed when either list is null or empty.
            if (null == requestfileNameInfoList
                || 0 == requestfileNameInfoList.Count
                || null == dwgRefList
                || 0 == dwgRefList.Count)
            {
                return;
            }
            foreach (RefMainDrawData refMainData in dwgRefList)
            {
                List<RefDrawData> refList = refMainData.refList;

                if (null == refList || refList.Count == 0)
                {
                    continue;
                }

                foreach (RefDrawData refData in refList)
                {
                    // For each reference, the first answer with a non-empty ID and an exactly
                    // equal file name supplies refDwgFileId and sets isGetFileId. Answers with an
                    // empty ID are skipped, so a later duplicate name with a real ID can still
                    // match. References with no match keep their previous values.
                    foreach (FileIDandName idName in requestfileNameInfoList)
                    {
                        if (null == idName.dwgFileId || 0 == idName.dwgFileId.Length)
                        {
                            continue;
                        }
                        if (refData.refFileName.Equals(idName.dwgFileName))
                        {
                            refData.refDwgFileId = idName.dwgFileId;
                            refData.isGetFileId = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据专业号获取相应的文件列表
        /// </summary>
        /// <param name="uploadFileList"></param>
        /// <param name="specialtyCode">指定的专业号</param>
        private void GetSelectFileForBaseLine(List<DesignAreaFile> uploadFileList, string specialtyCode)
        {
            // Filters the list in place, keeping only entries whose specialtyCode equals the given
            // code. The loop runs from the end so that RemoveAt does not shift entries that have
            // not been checked yet. An entry with a null specialtyCode causes a
            // NullReferenceException here.
            for (int i = uploadFileList.Count - 1; i >= 0; i--)
            {
                if (!uploadFileList[i].specialtyCode.Equals(specialtyCode))
                {
                    uploadFileList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// 判断用户是否由权限设置基线的信息
        /// </summary>
        /// <param name="bAllow">是否有权限的结果</param>
        /// <param name="subitemid">当前子项</param>
        /// <param name="projectId">当前项目</param>
        /// <param name="packageId">当前图纸包</param>
        private void AllowSetBaseLineInfo(ref bool bAllow, String subitemid, string projectId, string packageId)
        {
            // Access is granted only when the given subitem ID is among the subitems the server
            // lists for this project and package. The caller must read bAllow, because the method
            // also shows its own message for both refusal and failure.
            bAllow = false;
            ProjectModel model = new ProjectModel();
            try
            {
                List<RelateSubitemData> subItemList = model.getRelateSubitemList(projectId, packageId, ApplicationVariable.tokenInfo.access_token);
                if (null != subItemList && subItemList.Count > 0)
                {
                    foreach (RelateSubitemData subItem in subItemList)
                    {
                        if (subItem.projectSubitemId.Equals(subitemid))
                        {
                            bAllow = true;
                            break;
                        }
                    }
                }

                if (!bAllow)
                {
                    // Refusal shows MESSAGE_E_268; the catch below shows MESSAGE_E_267, so the
                    // user can tell "no permission" from "could not check".
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_E_268);
                }
            }
            catch (Exception ex)
            {
                bAllow = false;
                System.Windows.MessageBox.Show(MessageConstant.MESSAGE_E_267);
            }
        }

        /// <summary>
        /// 章节专业负责人只能进行基线创建
        /// </summary>
        /// <returns></returns>
        private bool IsAllowedToCreatBaseline()
        {
            // Allows baseline creation when the user holds a main or minor professional-leader
            // role anywhere in the project, without filtering by package or subitem. A null role
            // list counts as not allowed.
            string projectId = this.ProjectId.ToString();
            string userId = ApplicationVariable.userInfo.OBJ.userId;
            ProjectModel projectModel = new ProjectModel();
            List<UserProjectRoleData> userProjectRoleList = projectModel.GetUserProjectRoleList(projectId, userId, ApplicationVariable.tokenInfo.access_token);
            if (userProjectRoleList != null)
            {
                List<string> AllowedRoleList = new List<string>() { CommonConstant.ATTR_PROFESSIONAL_MAIN_LEADER_CODE, CommonConstant.ATTR_PROFESSIONAL_MINOR_LEADER_CODE };
                foreach (UserProjectRoleData roleListData in userProjectRoleList)
                {
                    if (AllowedRoleList.Contains(roleListData.roleCode))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 创建一个线程来实现进度条效果
        /// </summary>
        private void StartThreadForStandardCheck(string ProjectId, string projectPacketId, string projectSubitemId, string dwgFileIds)
        {
            try
            {
                // The array order is a contract with DownloadDataForStandardCheck: index 0
                // project, 1 file IDs, 2 package, 3 subitem. Note that package and file IDs are
                // not in the order of this method's parameters.
                object[] parameters = new object[4]; 

                parameters[0] = ProjectId;
                parameters[1] = dwgFileIds;
                parameters[2] = projectPacketId;
                parameters[3] = projectSubitemId;
                Thread thread = new Thread(new ParameterizedThreadStart(DownloadDataForStandardCheck));
                // The worker is marked STA because it finally shows the result window through
                // ShowStandardCheckForm, and WPF windows need an STA thread.
                thread.TrySetApartmentState(ApartmentState.STA);
                //启动线程之前先将进度条消失标志设为false
                CommonConstant.processBarForceCloseFlag = false;
                thread.Start(parameters);

                // ShowDialog blocks this thread until the progress window closes, while the worker
                // updates the shared progress value in the background.
                FrmProcess f = new FrmProcess();
                f.caption = MessageConstant.MESSAGE_I_224;
                f.ShowDialog();

            }
            catch
            {
                MessageBox.Show(MessageConstant.MESSAGE_E_252);
            }
            finally
            {
                //确保进度条会消失
                CommonConstant.processBarForceCloseFlag = true;
                CommonConstant.processBarCurrentValue = 0;
            }
        }

        /// <summary>
        /// 下载图纸文件，进行标准化检查
        /// </summary>
        private void DownloadDataForStandardCheck(object obj)
        {
            try
            {
                #region 初始化数据
                
                // Runs on the worker thread. The cast and index order must match the array built
                // in StartThreadForStandardCheck.
                object[] parameters = (object[])obj;
                string ProjectId = (string)parameters[0];
                string dwgFileIds = (string)parameters[1];
                string projectPacketId = (string)parameters[2];
                string projectSubitemId = (string)parameters[3];
                // Progress is spread over ten steps: one each for frame types, file info, list
                // setup and config plus need-list, three for the file download, then one each for
                // reading attributes, checking and marking. Tracing the increments gives 1, 2, 3,
                // 4, 7, 8, 9, 10, so the bar reaches TOTAL_STEP at the end.
                int TOTAL_STEP = 10;
                int currentStep = 0;

                //进度条示意
                StandardCheckModel model = new StandardCheckModel();
                // The reference-relation delegates are stored in the global ApplicationVariable
                // before any check runs, so later steps can reach this page's
                // GetRefRelationForStandardCheck and InsertOrUpdateRefRelation through that shared
                // value.
                StandardCheckCommonValue standardCheckCommonValue = new StandardCheckCommonValue();
                //指定获取参照关系方式
                standardCheckCommonValue.GetRefRelation = new StandardCheckCommonValue.FunctionGetRefRelation(GetRefRelationForStandardCheck);
                //指定更新或新建参照关系方式
                standardCheckCommonValue.InsertOrUpdateRefRelation = new StandardCheckCommonValue.FunctionUpdateRefRelation(InsertOrUpdateRefRelation);
                //赋值
                ApplicationVariable.standardCheckCommonValue = standardCheckCommonValue;


                List<DrawFrameCheckResultInfo> resultInfoList = new List<DrawFrameCheckResultInfo>();
                List<CheckData> AllDwgFileList = new List<CheckData>();
                
                //获取图框类型
                List<DrawFrame> drawFrameList = model.GetDrawFrameList();
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++currentStep, TOTAL_STEP, CommonConstant.PROCESS_BAR_MAX_VALUE);
                //获取图纸包内子项下指定专业的dwg文件信息列表
                List<DesignFileListResultData> DWGFileList = model.GetLatestDwgFileInfoByFileId(ProjectId, dwgFileIds);
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++currentStep, TOTAL_STEP, CommonConstant.PROCESS_BAR_MAX_VALUE);
                List<CheckData> NeedDownList = new List<CheckData>();
                // AllDwgFileList is filled from the server file info, and NeedDownList is then
                // filled from it; model calls communicate by changing these lists in place.
                model.InitDataList(AllDwgFileList, DWGFileList);
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++currentStep, TOTAL_STEP, CommonConstant.PROCESS_BAR_MAX_VALUE);

                //下载标准配置文件
                List<StandardCheckConfigsData> configs = model.DownLoadStandardCheckConfigs();
                model.GetNeedDownList(AllDwgFileList, NeedDownList);
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++currentStep, TOTAL_STEP, CommonConstant.PROCESS_BAR_MAX_VALUE);
                model.DownLoadDrawFiles(NeedDownList);
                // The download counts as three steps, so after step 4 the value jumps straight to
                // step 7 instead of moving by one.
                currentStep += 3;
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(currentStep, TOTAL_STEP, CommonConstant.PROCESS_BAR_MAX_VALUE);
                
                //读取本地图纸配置文件，获取图纸标记及版本号等
                model.ReadDwgAttrList(AllDwgFileList);
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++currentStep, TOTAL_STEP, CommonConstant.PROCESS_BAR_MAX_VALUE);
                //检查图纸
                model.ChechDwgList(AllDwgFileList, configs, ProjectId, projectPacketId, projectSubitemId);
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++currentStep, TOTAL_STEP, CommonConstant.PROCESS_BAR_MAX_VALUE);
                //根据图纸的标记和问题出现的次数来完善图纸标记
                model.MarkDrawsFlagandSetMessage(AllDwgFileList, resultInfoList);
                // SetDrawSize uses the frame types fetched in the first step together with the
                // marked results.
                model.SetDrawSize(drawFrameList, resultInfoList);
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++currentStep, TOTAL_STEP, CommonConstant.PROCESS_BAR_MAX_VALUE);
                // The result window opens modally from this worker thread, so the worker stays
                // alive until the user closes it. The finally block, which closes the progress
                // bar, runs only after that.
                ShowStandardCheckForm(ProjectId, projectPacketId, projectSubitemId, resultInfoList);
                #endregion
            }
            catch
            {
                MessageBox.Show(MessageConstant.MESSAGE_E_252);
            }
            finally
            {
                //确保进度条会消失
                CommonConstant.processBarForceCloseFlag = true;
                CommonConstant.processBarCurrentValue = 0;
            }
        }
        //展示检查结果
        private void ShowStandardCheckForm(string ProjectId, string projectPacketId, string projectSubitemId, List<DrawFrameCheckResultInfo> resultInfoList)
        {
            // The result window receives the project, package and subitem context along with the
            // check results before it is shown modally.
            StandardCheckWnd swc = new StandardCheckWnd();
            swc.ProjectId = ProjectId;
            swc.projectPacketId = projectPacketId;
            swc.projectSubitemId = projectSubitemId;
            swc.ResultInfoList = resultInfoList;
            swc.ShowDialog();
        }

        /// <summary>
        /// 更新参照关系
        /// </summary>
        /// <param name="data">被更新的参照</param>
        /// <param name="projectId">项目ID</param>
        /// <param name="packageId">图纸包ID</param>
        /// <param name="mainDrawDataList">被更新的参照</param>
        private void InsertOrUpdateRefRelation(RefMainDrawData data, string projectId, string packageId, List<RefMainDrawData> mainDrawDataList)
        {
            // The ID status is updated on the single changed entry first; then the whole list is
            // written through a new RefRelationManage instance.
            RefRelationManage.UpdateFileIdStatus(data);
            RefRelationManage m = new RefRelationManage();
            m.insertOrUpdateRefRelation(projectId, packageId, mainDrawDataList);
        }



        /// <summary>
        /// 刷新设计库列表
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="packageid">图纸包ID</param>
        /// <param name="subitemid">子项ID</param>
        private void RefreshDesignGrid(string projectId, string packageid, string subitemid)
        {
            try
            {
                // Dispatcher.Invoke runs the check on the grid's UI thread and waits for it, so
                // callers on background threads can use this method safely with the WPF controls.
                designDataGrid.Dispatcher.Invoke(new Action(() =>
                {
                    string curPackageId = CommonUtil.objToStr(this.packetComboBox.SelectedValue);
                    string curSubItemId = CommonUtil.objToStr(this.subitemComboBox.SelectedValue);
                    // The grid is reloaded only if the project, package and subitem that changed
                    // are still the ones selected; if the user has moved to another package or
                    // subitem meanwhile, the change is ignored.
                    if (ProjectId.Equals(projectId) && curPackageId.Equals(packageid) && curSubItemId.Equals(subitemid))
                    {
                        refreshDesignFileList();
                    }
                }));
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 获取当前用户是否是专业负责人
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="projectId"></param>
        /// <param name="userId"></param>
        /// <param name="bError"></param>
        /// <param name="bProfessionalLeader"></param>
        private void GetCurUserIdIsProfessionalLeader(string packageId, string projectId, string userId, string subItemId,
            ref bool bError, ref bool bProfessionalLeader)
        {
            // Both output flags are reset first. bError is set only when the role list comes back
            // null; an empty list is a normal "not a leader" answer.
            bProfessionalLeader = false;
            bError = false;
            List<UserProjectRoleData> listResult = GetRoleList(projectId, userId);
            if (null == listResult)
            {
                bError = true;
            }
            else
            {
                foreach (UserProjectRoleData data in listResult)
                {
                    // Unlike IsAllowedToCreatBaseline, a role counts only if it belongs to this
                    // exact package and subitem. Roles from other packages or subitems are skipped
                    // before the role code is checked.
                    if (!packageId.Equals(data.projectPacketId))
                    {
                        continue;
                    }

                    if (!subItemId.Equals(data.projectSubitemId))
                    {
                        continue;
                    }

                    if (CommonConstant.ATTR_PROFESSIONAL_MAIN_LEADER_CODE.Equals(data.roleCode) ||
                        CommonConstant.ATTR_PROFESSIONAL_MINOR_LEADER_CODE.Equals(data.roleCode))
                    {
                        bProfessionalLeader = true;
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Passes the server result through unchanged, including null, which
        /// GetCurUserIdIsProfessionalLeader treats as an error.
        /// </summary>
        private List<UserProjectRoleData> GetRoleList(string projectId, string userId)
        {
            ProjectModel model = new ProjectModel();
            return model.GetUserProjectRoleList(projectId, userId, ApplicationVariable.tokenInfo.access_token);
        }

        //展示dwg文件用来创建PDF
        private void ShowDwgFileForCreatePDF(ObservableCollection<FinishedFileCreatePDFDataInfo> dataList, string projectId, string packageId, string subitemId)
        {
            // The window is shown modally through AutoCAD. Only a DialogResult of true continues
            // to the download step, using the window's useList; cancelling or closing does
            // nothing.
            BatchPlotToPdfAreaWnd batchPlotToPdfAreaWnd = new BatchPlotToPdfAreaWnd(dataList);
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(batchPlotToPdfAreaWnd);
            if (batchPlotToPdfAreaWnd.DialogResult == true)
            {
                List<FinishedFileCreatePDFDataInfo> useList = batchPlotToPdfAreaWnd.useList;
                //下载用到的文件
                DownFinishedDwgFile(useList, projectId, packageId, subitemId);
            }

        }

        /// <summary>
        /// 根据本地文件的md5校验列表来检查文件状态
        /// </summary>
        /// <param name="md5History"></param>
        /// <param name="localDwgFile"></param>
        /// <returns></returns>
        private int CheckFileStatusByMd5List(List<string> md5History, string localDwgFile)
        {
            //本地文件的md5
            string localMd5 = FileUtil.GetFileMD5(localDwgFile);

            // Compares the local file's MD5 with the server history, newest first. Example:
            // history [A, B, C], local A gives 0 (latest); local C gives 1 (older known version);
            // local D gives -1 (unknown). An empty history also gives -1.
            if (md5History.Count > 0)
            {
                //第一个元素为最新的md5
                string latest = md5History.First();
                //本地文件md5值为最新的列表中的第一个
                if (localMd5.Equals(latest))
                {
                    return 0;
                }
                else
                {   //列表中存在本地的字段，说明是要更新的
                    // Exists scans the whole list, including the first entry, which has already
                    // failed to match, so a 1 always means an older entry matched.
                    if (md5History.Exists(t => t.Equals(localMd5)))
                    {
                        return 1;
                    }
                    else  //如果本地md5不存在列表中，文件问题
                    {
                        return -1;
                    }
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// 判断文件是否下载，并对FileInfo中相关数据进行处理
        /// </summary>
        /// <param name="node"></param>
        /// <param name="dwgInfo"></param>
        private void SetFinishedFileCreatePDFDataInfo(FinishedFileCreatePDFDataInfo node, FinishedDwgFileData dwgInfo, string projectId, string packageId, string subitemid)
        {
            // Sets the node's local path and download state from the file on disk.
            // DownFinishedDwgFile calls it again after downloading to re-check the state.
            String dwgName = dwgInfo.dwgFileName;
            String specialtyCode = dwgInfo.specialtyCode;
            //本地路径
            string dwgLocalPath = CommonUtil.GetLocalDwgFinishFilePath(projectId, packageId, subitemid, specialtyCode);
            // ToRealDirectory is applied to the folder before the name is appended, so the full
            // path is joined correctly.
            string dwgLocalFullFile = FileUtil.ToRealDirectory(dwgLocalPath) + dwgName;
            //修改：设置本地路径
            node.dwgLocalPath = dwgLocalFullFile;
            //判断是否下载
            if (FileUtil.IsFileExist(dwgLocalFullFile))
            {
                int verStatus = CheckFileStatusByMd5List(dwgInfo.md5History, dwgLocalFullFile);
                //如果为0，设置文件已下载并且是当前最新
                if (0 != verStatus)
                {
                    node.BNeedDown = true;
                    node.VerIsLow = true;
                    node.bDownLoadOK = false;

                }
                else
                {
                    node.BNeedDown = false;
                    node.VerIsLow = false;
                    node.VerImageIndex = CDCS_Util.CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_CORRECT);
                    node.bDownLoadOK = true;
                }
            }
            else//本地没有文件
            {
                node.BNeedDown = true;
                node.VerIsLow = true;
                node.bDownLoadOK = false;

            }
        }



        //将创建pdf用到的文件列表内部文件进行下载
        private void GetLatestFinishedDwgInfoForCreatePDF(List<DwgIDWithDrawInfo> dataList, string projectId, string packageId, string subitemId)
        {
            //获取成品文件信息
            List<FinishedDwgFileData> dwgList = GetFinishedProductFileListForCreatePDF(subitemId);
            // A null finished-file list stops the flow without a message, and no PDF window opens.
            if (null == dwgList)
            {
                return;
            }

            List<FinishedFileCreatePDFDataInfo> needCreatePDFDataList = new List<FinishedFileCreatePDFDataInfo>();

            //列表形式有序的获取dwg   便于获取diglist中需要创建pdf的图纸信息
            foreach (DwgIDWithDrawInfo oneData in dataList)
            {
                foreach (FinishedDwgFileData dwg in dwgList)
                {
                    //dwgList中必然包含dataList中的数据
                    if (oneData.DwgId.Equals(dwg.dwgFileId))
                    {
                        //设置创建PDFDataInfo扩展数据类型
                        FinishedFileCreatePDFDataInfo tempData = new FinishedFileCreatePDFDataInfo(dwg);
                        // Each matched drawing starts selected and carries all the PDF names
                        // grouped for it by PushDrawInfo.
                        tempData.BSelected = true;
                        //设置配置的数据
                        SetFinishedFileCreatePDFDataInfo(tempData, dwg, projectId, packageId, subitemId);
                        tempData.createDrawNameList.AddRange(oneData.DrawInfoList);
                        needCreatePDFDataList.Add(tempData);
                        break;
                    }
                }

            }

            DownFinishedDwgFile(needCreatePDFDataList, projectId, packageId, subitemId);

        }
        //根据信息列表下载未下载文件
        private void DownFinishedDwgFile(List<FinishedFileCreatePDFDataInfo> dataList, string projectId, string packageId, string subitemId)
        {
            // An empty list returns at once, so no PDF window opens.
            if (dataList.Count == 0)
            {
                return;
            }

            //记录需要下载的图纸信息
            List<FinishedDwgFileData> needDownDwgList = new List<FinishedDwgFileData>();
            // Only entries flagged BNeedDown by SetFinishedFileCreatePDFDataInfo are sent for
            // download.
            foreach (FinishedFileCreatePDFDataInfo fileINfo in dataList)
            {
                //如果该图纸需要下载
                if (fileINfo.BNeedDown)
                {
                    FinishedDwgFileData dwgData = fileINfo.DwgFileData;
                    needDownDwgList.Add(dwgData);
                }
            }

            //如果没有需要下载的，直接到展示界面
            if (needDownDwgList.Count > 0)
            {
                //下载成品文件列表中的最新文件列表
                DownFinishedLatestFileList(needDownDwgList, projectId, packageId, subitemId);
                //根据返回的信息设置DwgFileData的信息
                foreach (FinishedFileCreatePDFDataInfo fileInfo in dataList)
                {
                    FinishedDwgFileData dwgData = fileInfo.DwgFileData;
                    SetFinishedFileCreatePDFDataInfo(fileInfo, dwgData, projectId, packageId, subitemId);

                }
                //验证文件拷贝下载情况   文件未下载， 无法定位
                string strNotFind = "";
                // Entries still flagged are removed and their names collected. The loop runs
                // backwards so that removal does not skip entries, which also lists the names in
                // reverse order: with failures b then c, the message shows c above b.
                for (int i = dataList.Count - 1; i >= 0; i--)
                {
                    FinishedFileCreatePDFDataInfo fileCreatePDFInfo = dataList[i];
                    if (fileCreatePDFInfo.BNeedDown)
                    {
                        if (strNotFind.Length == 0)
                        {
                            strNotFind = fileCreatePDFInfo.dwgFileName;
                        }
                        else
                        {
                            strNotFind = strNotFind + "\r\n" + fileCreatePDFInfo.dwgFileName;
                        }
                        dataList.Remove(fileCreatePDFInfo);
                    }
                }


                if (strNotFind.Length > 0)
                {
                    System.Windows.MessageBox.Show("如下文件下载失败:\r\n" + strNotFind);
                }

            }


            // The modeless window receives only the entries that are ready. When every download
            // fails, no window opens after the failure message.
            if (dataList.Count > 0)
            {
                BatchPlotToPdfAreaDfWnd t = new BatchPlotToPdfAreaDfWnd(dataList);
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessWindow(t);
            }
        }



        /// <summary>
        /// 将需要创建pdf的文件放入需要创建的文件列表中
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="drawInfo"></param>
        private void PushDrawInfo(List<DwgIDWithDrawInfo> dataList, PDFDrawFileData drawInfo)
        {
            // Groups PDF names by drawing ID. Example: pushing (d1, p1), (d2, p2), (d1, p3) gives
            // d1 → [p1, p3] and d2 → [p2]. A repeated PDF name for the same drawing is added
            // again.
            bool bExist = false;
            foreach (DwgIDWithDrawInfo data in dataList)
            {
                if (data.DwgId.Equals(drawInfo.dwgFileId))
                {
                    data.DrawInfoList.Add(drawInfo.pdfFileName);
                    bExist = true;
                    break;
                }
            }

            //如果不存在，插入一个
            if (!bExist)
            {
                DwgIDWithDrawInfo t = new DwgIDWithDrawInfo();
                t.DwgId = drawInfo.dwgFileId;
                t.DrawInfoList.Add(drawInfo.pdfFileName);
                dataList.Add(t);
            }
        }

        /// <summary>
        /// 通过浏览器展示pdf
        /// </summary>
        private void ShowPdfUseWeb()
        {
            // Nothing happens when no row is selected or the selected row is a folder.
            PDFDrawFileData pdfValue = (PDFDrawFileData)this.pdfDrawFile_DataGrid.SelectedItem;
            if (null == pdfValue)
            {
                return;
            }
            if (!pdfValue.folderFlag)
            {
                //调用浏览器打开文件
                String showUrl = CommonConstant.SHOW_PDF_URL + "?" + "projectId=" + this.ProjectId + "&" + "pdfFileId=" + pdfValue.pdfFileId;
                ShellExecute(0, "open", showUrl, "", "", 1);
            }



        }
    }
}
