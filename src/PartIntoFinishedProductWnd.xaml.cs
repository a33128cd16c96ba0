/*
 * Lets the user pick component drawings of one project subitem and either flag them as finished
 * products on the server or upload their local files as a new version. On first activation, a
 * worker thread fetches the subitem's file list, keeps only entries with partsFlag 1, downloads
 * files whose local copy is missing or an older server version, and rebuilds the flat node list
 * bound to the tree, while a modal progress dialog runs on the UI thread. On confirm, checked and
 * enabled nodes are split in two. Already-finished entries are sent as one comma-joined detail-ID
 * string, and the rest are uploaded one by one after an MD5 check against locally stored reference
 * data. Progress goes through shared static fields on CommonConstant, and the bAllowClosed flag
 * blocks closing while a submission runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CDCD_JasonSerielData;
using CDCS_Static;
using System.Windows.Media;
using System.Linq;
using CDCS_Model;
using System.Net;
using System.ComponentModel;
using Util = CDCS_Util;

namespace TorraLix
{
    
    public partial class PartIntoFinishedProductWnd
    {
        /// <summary>
        /// Identify the project, package and subitem whose files are loaded; getSubitemDraws and
        /// the submit path read them from the worker thread, so they must be set before the window
        /// is first activated.
        /// </summary>
        public string ProjectId { get; set; }
        public string PackageId { get; set; }
        public string SubitemId { get; set; }
        /// <summary>
        /// Read by OnKeyDown for Alt+F4 and by Window_Closing; confirmButton_Click clears it while
        /// a submission runs and sets it back in its finally block or when there is nothing to
        /// submit.
        /// </summary>
        public bool bAllowClosed { get; set; } = true;

        /// <summary>
        /// Set to true once a submission has been started and never reset here, so code holding the
        /// window can read it after the window closes.
        /// </summary>
        public bool bNeedRefresh { get; set; } = false;

        /// <summary>
        /// Makes Window_Activated start the load only once, although Activated can fire many times
        /// over the window's life.
        /// </summary>
        bool bFirstActive { get; set; } = true;

        public PartIntoFinishedProductWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (WebException ex)
            {
                // WebException is wrapped in BaseException with a 0 argument before export, while
                // other exceptions are exported as they are; the handlers below repeat this
                // two-catch pattern.
                Util.ExceptionUtil.ExceptionExport(new Util.BaseException(ex, 0));
            }
            catch (Exception ex)
            {
                Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 异常处理
        /// </summary>
        /// <param name="ex"></param>
        void ExceptionExport(Exception ex)
        {
            // Shows only the message text in a plain box, unlike
            // Util.ExceptionUtil.ExceptionExport; GetNotLegalMD5FileList and getSubitemDraws
            // report through it.
            MessageBox.Show(ex.Message);
        }

        /// <summary>
        /// Holds the component entries of the current load; passed by reference into loadData,
        /// which clears and refills it on the worker thread, and read by GetPartSelectedList for
        /// bSelected items.
        /// </summary>
        private List<DesignFileListResultData> partList = new List<DesignFileListResultData>();

        /// <summary>
        /// 启动线程加载数据信息
        /// </summary>
        private void threadLoadData()
        {
            try
            {
                // The shared lists and the tree are bundled into one object array because a
                // parameterized thread start takes a single object; loadData unpacks them by index
                // in this order.
                object[] parameters = new object[]{
                    partList,
                    drawsIntoFinishedProductTree,
                    gTreeNodesList
                };
                System.Threading.Thread threadTask = new System.Threading.Thread(loadData);
                // Cleared before the worker starts; both loadData and the finally block below set
                // it back to true when the work ends.
                CommonConstant.processBarForceCloseFlag = false;
                threadTask.Start(parameters);
                //这个线程是用来加载表格中数据
                //同时启动进度条，这个是用来显示加载数据的进度
                FrmProcess frmProcess = new FrmProcess();
                frmProcess.caption = MessageConstant.MESSAGE_I_224;
                // ShowDialog blocks here in a nested message loop, which still processes the
                // Dispatcher.Invoke calls that loadData makes from the worker thread to clear and
                // rebind the tree.
                frmProcess.ShowDialog();
            }
            catch (WebException ex)
            {
                Util.ExceptionUtil.ExceptionExport(new Util.BaseException(ex, 0));
            }
            catch (Exception ex)
            {
                Util.ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                //表明任务结束，可以关闭进度条了
                CommonConstant.processBarForceCloseFlag = true;
                //重置进度纤度值
                CommonConstant.processBarCurrentValue = 0;
            }
        }

        /// <summary>
        /// 线程方式加载数据
        /// </summary>
        /// <param name="obj"></param>
        private void loadData(object obj)
        {
            // Runs on a worker thread, and is also called directly from submitFinished's thread
            // with that call's own arrays; every access to the TreeView goes through its
            // Dispatcher.
            object[] parameters = (object[])obj;
            List<DesignFileListResultData> partList = (List<DesignFileListResultData>)parameters[0];
            TreeView dataTree = (TreeView)parameters[1];
            List<DrawsIntoFinishedProductTreeNode> treeNodesList = (List<DrawsIntoFinishedProductTreeNode>)parameters[2];
            //清除数据
            partList.Clear();
            // Unbinding before the lists change keeps the tree from showing nodes while
            // treeNodesList is cleared and refilled below; Invoke waits until the UI thread has
            // done it.
            dataTree.Dispatcher.Invoke(() =>
            {
                dataTree.ItemsSource = null;
            });

            try
            {
                //刷新进度值
                CommonConstant.processBarCurrentValue = Util.CommonUtil.GetCurrentProcessValue(1, 100, CommonConstant.PROCESS_BAR_MAX_VALUE);
                // Null when the server call fails; splitteDrawList then leaves partList empty, so
                // the tree ends up bound to an empty node list.
                List<DesignFileListResultData> drawsList = getSubitemDraws();
                //分割出构件和图纸
                splitteDrawList(drawsList, partList);

                // Every entry that reaches partList has standardCheck set by splitteDrawList, so
                // getNeedDownList decides only by local file presence and MD5.
                List<DesignFileListResultData> needdownList = new List<DesignFileListResultData>();
                //将需要下载的添加到数组中,将状态为最新的的本地图纸文件状态修改已成提交状态
                getNeedDownList(partList, needdownList);

                // Failures of each download or reference fetch are caught inside and only clear
                // bDownloadSuceess on the entry, which SetDrawNodeCanSelect later turns into a
                // disabled node.
                downLoadDrawFiles(needdownList);
                //文件下载完毕后
                CreateShowData(partList, treeNodesList);
               
            }
            catch (WebException ex)
            {
                Util.ExceptionUtil.ExceptionExport(new Util.BaseException(ex, 0));
            }
            catch (Exception ex)
            {
                Util.ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Runs whether loading succeeded or not, so the tree is always rebound, possibly
                // to a partly filled or empty node list after an error.
                CommonConstant.processBarForceCloseFlag = true;
                CommonConstant.processBarCurrentValue = 0;
                dataTree.Dispatcher.Invoke(() =>
                {
                    dataTree.ItemsSource = treeNodesList;
                });
            }
        }

        /// <summary>
        /// 提取文件ID
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        static List<string> GetIDList(List<DesignFileListResultData> list)
        {
            // Keeps list order and duplicates; a null dwgFileId is added as null.
            List<string> result = new List<string>();
            foreach (DesignFileListResultData item in list)
            {
                result.Add(item.dwgFileId);
            }
            return result;
        }

        /// <summary>
        /// 本地附件MD5码不一样，不能提交
        /// </summary>
        private List<DesignFileListResultData> GetNotLegalMD5FileList(List<DesignFileListResultData> fileList,string projectid,string packageid,string subitemid)
        {
            List<DesignFileListResultData> result = new List<DesignFileListResultData>();
            List<string> idList = GetIDList(fileList);
            // Reference records for all IDs are read in one call from the store that
            // downLoadDrawFiles writes with insertOrUpdateRefRelation, then matched per file with
            // GetRefInfoFromList.
            CDCS_JsonFileUtil.RefRelationManage manager = new CDCS_JsonFileUtil.RefRelationManage();
            List<RefMainDrawData> refDataList = manager.GetRefRelation(projectid, packageid, idList);

            try
            {
                foreach (DesignFileListResultData item in fileList)
                {
                    string fileName = item.dwgFileName;
                    string dwgFileId = item.dwgFileId;
                    string specialtyCode = item.specialtyCode;
                    string localPath = Util.CommonUtil.GetLocalDwgFilePath(projectid, packageid, subitemid, specialtyCode);
                    string filePath = Util.FileUtil.ToRealDirectory(localPath) + fileName;

                    // Stays null when the file cannot be hashed, so that file is rejected by the
                    // check below.
                    string md5 = null;
                    try
                    {
                        md5 = Util.FileUtil.GetFileMD5(filePath);
                    }
                    catch (Exception)
                    {
                        // 读不出的文件按MD5不一致处理，其余文件照常检查
                    }
                    RefMainDrawData refData = GetRefInfoFromList(refDataList,dwgFileId);
                    // An entry is rejected when no record exists, the record has no MD5, or its
                    // MD5 differs from the local hash; string Equals is ordinal and
                    // case-sensitive, and it returns false for a null local hash.
                    if (refData == null || refData.md5 == null || !refData.md5.Equals(md5))
                    {
                        result.Add(item);
                    }
                }
            }catch(Exception ex)
            {
                // An error outside the per-file hashing stops the loop, and the entries rejected
                // so far are still returned.
                ExceptionExport(ex);
            }
            
            return result;
        }

        /// <summary>
        /// 根据文件ID获取主图纸信息
        /// </summary>
        /// <param name="refInfoList"></param>
        /// <param name="dwgFileId"></param>
        /// <returns></returns>
        private RefMainDrawData GetRefInfoFromList(List<RefMainDrawData> refInfoList,string dwgFileId)
        {
            // Returns the first record whose dwgFileId equals the given ID after it passes through
            // objToStr, or null when none matches, including for an empty list.
            dwgFileId = Util.CommonUtil.objToStr(dwgFileId);
            RefMainDrawData result = null;
            foreach(RefMainDrawData item in refInfoList)
            {
                if (dwgFileId.Equals(item.dwgFileId))
                {
                    result = item;
                    break;
                }
            }
            return result;
        }


        private static List<RefMainDrawData> GetRefInfoList(List<DesignFileListResultData> fileList, string projectid, string packageid)
        {
            // Same lookup as in GetNotLegalMD5FileList but static; submitFinished uses it to get
            // the record attached to each upload.
            List<string> idList = GetIDList(fileList);
            CDCS_JsonFileUtil.RefRelationManage manager = new CDCS_JsonFileUtil.RefRelationManage();
            return manager.GetRefRelation(projectid, packageid, idList);
        }

        /// <summary>
        /// 判断文件是否在临时文件列表中存在
        /// </summary>
        /// <param name="list"></param>
        /// <param name="fileId"></param>
        /// <returns></returns>
        private bool isInFileList(List<DesignFileListResultData> list, string fileId)
        {
            // Linear search by dwgFileId that stops at the first match; Equals is called on each
            // item's ID, so entries need a non-null dwgFileId.
            bool result = false;
            foreach (DesignFileListResultData item in list)
            {
                if (item.dwgFileId.Equals(fileId))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 根据文件列表取得文件名字符串
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private string GetFileName(List<DesignFileListResultData> list)
        {
            // Joins names with CRLF, one per line; an empty list yields an empty string, which
            // confirmButton_Click treats as nothing to report. While the result is still empty, an
            // empty name leaves it empty, so the next name gets no separator before it.
            string result = "";
            foreach (DesignFileListResultData item in list)
            {
                if (result.Length == 0)
                {
                    result = item.dwgFileName;
                }
                else
                {
                    result = result + "\r\n" + item.dwgFileName;
                }
            }
            return result;
        }

        /// <summary>
        /// 取得所有关联文件的名字
        /// </summary>
        /// <param name="refDataList"></param>
        /// <returns></returns>
        private static List<string> GetRefFileNameList(List<RefMainDrawData> refDataList)
        {
            // Collects distinct reference file names across all records, in first-seen order;
            // records with a null or empty refList are skipped.
            List<string> result = new List<string>();
            foreach (RefMainDrawData item in refDataList)
            {
                List<RefDrawData> refList = item.refList;
                if (refList == null || refList.Count == 0)
                {
                    continue;
                }
                foreach (RefDrawData refItem in refList)
                {
                    // Only references with pathType 0 are collected, so other path types are never
                    // looked up on the server.
                    if (refItem.pathType != 0)
                    {
                        continue;
                    }
                    // List IndexOf uses ordinal string equality, so names that differ only in case
                    // are kept as separate entries.
                    if (result.IndexOf(refItem.refFileName) < 0)
                    {
                        result.Add(refItem.refFileName);
                    }
                }
                
            }
            return result;
        }

        private static void GetFileIdByName(string projectId, string packageId, List<string> fileNames, List<FileIDandName> resultList, ref bool bError)
        {
            // Results go out through the caller's list and the ref flag: the list is always
            // cleared first, and a null or empty name list returns with no error and no server
            // call.
            bError = false;
            resultList.Clear();
            ProjectModel model = new ProjectModel();
            List<FileIDandName> tempList = new List<FileIDandName>();
            if (fileNames == null || fileNames.Count == 0)
            {
                return;
            }
            try
            {
                // An exception of any type from the server call is swallowed and reported only
                // through bError; a null reply leaves resultList empty without an error.
                tempList = model.GetFileIDByFileName(projectId,packageId, fileNames, ApplicationVariable.tokenInfo.access_token);
                if (tempList != null)
                {
                    resultList.AddRange(tempList);
                }
            }catch
            {
                bError = true;
            }
        }

        private static void UpdateFileId(List<FileIDandName> requestfileNameInfoList, List<RefMainDrawData> dwgRefList)
        {
            // Does nothing when either list is null or empty, so references keep whatever
            // refDwgFileId they already had.
            if (requestfileNameInfoList == null || requestfileNameInfoList.Count == 0 || dwgRefList == null || dwgRefList.Count==0)
            {
                return;
            }
            foreach (RefMainDrawData item in dwgRefList)
            {
                List<RefDrawData> refList = item.refList;
                if (refList == null||refList.Count==0)
                {
                    continue;
                }
                foreach (RefDrawData refItem in refList)
                {
                    foreach (FileIDandName nameItem in requestfileNameInfoList)
                    {
                        // Name entries whose ID came back null or empty are skipped, so a
                        // reference that matches only such an entry stays unresolved and its
                        // isGetFileId is not set.
                        if (nameItem.dwgFileId == null || nameItem.dwgFileId.Length == 0)
                        {
                            continue;
                        }
                        // The first name entry equal to the reference's file name wins, by ordinal
                        // comparison. Because each reference scans the full name list, two
                        // references to the same name in different records both get the same ID.
                        if (refItem.refFileName.Equals(nameItem.dwgFileName))
                        {
                            refItem.refDwgFileId = nameItem.dwgFileId;
                            refItem.isGetFileId = true;
                            break;
                        }

                    }
                }

            }
        }


        /// <summary>
        /// 展示图片
        /// </summary>
        private void ShowImage()
        {
            //新版文件
            if (Util.FileUtil.IsFileExist(Util.CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_LOCAL_NEW)))
            {
                // Each legend image is set only when its image file exists; a missing file leaves
                // that legend empty and loads nothing.
                image_1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Util.CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_LOCAL_NEW)));
                image_1.ToolTip = "本地文件有新版";
            }
            //已成品
            if (Util.FileUtil.IsFileExist(Util.CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_FINISHED)))
            {
                image_2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Util.CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_FINISHED)));
                image_2.ToolTip = "已成品";
            }
            //下载失败或者错误状态
            if (Util.FileUtil.IsFileExist(Util.CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_ERROR_FLAG)))
            {
                image_3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Util.CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_ERROR_FLAG)));
                image_3.ToolTip = "下载失败或错误状态";
            }
        }

        /// <summary>
        /// 取得需要下载到本地的图纸
        /// </summary>
        private void getNeedDownList(List<DesignFileListResultData> sourceList, List<DesignFileListResultData> dataList)
        {
            // Sorts each entry into one of three outcomes: added to dataList for download, marked
            // as having a newer local copy, or left alone.
            foreach (DesignFileListResultData item in sourceList)
            {
                string specialtyCode = Util.CommonUtil.objToStr(item.specialtyCode);
                string fileName = Util.CommonUtil.objToStr(item.dwgFileName);
                string localPath = Util.CommonUtil.GetLocalDwgFilePath(item.projectId, item.projectPacketId, item.projectSubitemId, specialtyCode);
                string localDwgFile = localPath + fileName;
                //不是已发布的文件，不需要进行处理
                if (!item.standardCheck)
                {
                    
                }
                else if (Util.FileUtil.IsFileExist(localDwgFile))
                {
                    // Compares against the server's MD5 history: 0 leaves the entry alone, a
                    // positive value queues a download that overwrites the local copy, and a
                    // negative value means the local file matches no server version.
                    int checkFlag = CheckLocalFileStatusByMd5(item.md5History, localDwgFile);
                    //大于0表示本地文件是服务器旧版，需要下载
                    if (checkFlag > 0)
                    {
                        dataList.Add(item);
                    }
                    else if (checkFlag < 0)
                    {
                        //服务器版本比本地文件要旧，不允许
                        item.localFileIsLast = true;
                        // Clearing bFinished sends a checked entry to the upload list instead of
                        // the finished-ID string in confirmButton_Click, and localFileIsLast makes
                        // SetDrawNodeCanSelect show it as a newer local version.
                        item.bFinished = false;
                    }
                }
                else
                {
                    //成品状态不用下载
                    if (!item.bFinished)
                    {
                        // A missing local file is downloaded unless the entry counts as finished,
                        // which splitteDrawList sets for temporary version 0, so finished entries
                        // without a local copy stay absent locally.
                        dataList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 下载需要的图纸
        /// </summary>
        /// <param name="needdownList"></param>
        private void downLoadDrawFiles(List<DesignFileListResultData> needdownList)
        {
            UtilModel util = new UtilModel();
            // i counts entries started, not entries that succeeded, so progress moves on even for
            // failed downloads; with 4 entries the progress helper is called with 1, 2, 3 and 4
            // out of 4.
            int i = 0, iMaxCount = needdownList.Count;
            //依次下载每张图纸
            foreach (DesignFileListResultData item in needdownList)
            {
                string specialtyCode = Util.CommonUtil.objToStr(item.specialtyCode);
                string dwgFileId = Util.CommonUtil.objToStr(item.dwgFileId);
                string fileName = Util.CommonUtil.objToStr(item.dwgFileName);
                string detailKeyId = Util.CommonUtil.objToStr(item.dwgFileDetailId);
                string localPath = Util.CommonUtil.GetLocalDwgFilePath(item.projectId, item.projectPacketId, item.projectSubitemId, specialtyCode);
                string localDwgFile = localPath + fileName;

                //每下载1个，进度条增加一定的比例
                CommonConstant.processBarCurrentValue = Util.CommonUtil.GetCurrentProcessValue(++i, iMaxCount, CommonConstant.PROCESS_BAR_MAX_VALUE);
                //创建本地文件夹
                if (Util.FileUtil.CreateFolder(localPath))
                {
                    //构建文件URL
                    string drawUrl = Util.CommonUtil.GetServerDwgFileUrl(item.projectId, item.projectPacketId, item.projectSubitemId, specialtyCode) +
                        Util.CommonUtil.GetServerDwgFileName(dwgFileId, item.dwgFileVer, item.dwgFileTmpVer);
                    //构建下载的参数
                    string[] drawFileUrl = new string[1];
                    string[] drawLocalFile = new string[1];
                    string[] updateTime = new string[1];

                    drawFileUrl[0] = drawUrl;
                    drawLocalFile[0] = localDwgFile;
                    // The downloader takes parallel arrays, so one file is passed as one-element
                    // arrays; the server update time uses the same fixed format that
                    // CheckLocalFileStatus compares.
                    updateTime[0] = item.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    try
                    {
                        //下载图纸(如果图纸已存在,则会覆盖本地的文件)
                        util.DownloadDwgFile(drawFileUrl, drawLocalFile, updateTime);
                        //下载变更关联文件信息
                        List<string> idList = new List<string>();
                        idList.Add(detailKeyId);
                        ProjectModel projectModel = new ProjectModel();
                        // After the download, the reference relation for this entry's detail ID is
                        // fetched. Only the record whose dwgFileDetailId matches is stored
                        // locally, after UpdateFileIdStatus runs on it.
                        List<RefMainDrawData> resDataList = projectModel.GetRefRelationList(item.projectId, idList, ApplicationVariable.tokenInfo.access_token);
                        if (resDataList != null && resDataList.Count > 0)
                        {
                            foreach (RefMainDrawData resData in resDataList)
                            {
                                if (detailKeyId.Equals(resData.dwgFileDetailId))
                                {
                                    List<RefMainDrawData> refDataList = new List<RefMainDrawData>();
                                    refDataList.Add(resData);
                                    CDCS_JsonFileUtil.RefRelationManage.UpdateFileIdStatus(resData);
                                    CDCS_JsonFileUtil.RefRelationManage manager = new CDCS_JsonFileUtil.RefRelationManage();
                                    manager.insertOrUpdateRefRelation(item.projectId, item.projectPacketId, refDataList);
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Any failure in the download or the reference fetch marks the entry
                        // failed and moves on, so a file that downloaded but whose reference fetch
                        // failed is also marked failed.
                        item.bDownloadSuceess = false;
                        continue;
                    }
                }
                else
                {
                    // When the local folder cannot be created, the entry is marked failed without
                    // trying the download.
                    item.bDownloadSuceess = false;
                    continue;
                }
            }
        }

        
        /// <summary>
        /// 删除非法的条目
        /// </summary>
        /// <param name="FileList"></param>
        /// <param name="idList"></param>
        private void RemoveNotLegalItem(List<DesignFileListResultData> FileList,List<DesignFileListResultData> idList)
        {
            // Walks from the end so that removing an entry does not shift the indices still to be
            // visited; idList holds objects taken from FileList itself, so each Contains match
            // removes that entry.
            for (int dataSetRow = FileList.Count - 1; dataSetRow >= 0; dataSetRow--)
            {
                
                DesignFileListResultData rowData = FileList[dataSetRow];
                if (idList.Contains(rowData))
                {
                    FileList.Remove(rowData);
                }
            }
        }

        /// <summary>
        /// 将成品列表和上传文件列表一次提交
        /// </summary>
        /// <param name="obj"></param>
        private void submitFinished(object obj)
        {
            // Runs on the worker thread started by confirmButton_Click. The parameters hold the
            // comma-joined finished detail IDs, the entries to upload, and the array loadData
            // needs to reload the tree afterwards.
            object[] parameters = (object[])obj;
            string finishDwgIds = (string)parameters[0];
            List<DesignFileListResultData> postList = (List<DesignFileListResultData>)parameters[1];

            object[] refParams = (object[])parameters[2];

            string finishErrorMsg = "";
            string uploadErrorMsg = "";

            //此处遍历选中的文件，将需要提交的文件ID组装为URL需要的格式
            int totalStep = 0;
            // For example, a non-empty finishDwgIds and 3 upload entries give totalStep 4: the
            // finished-flag call is step 1 and the uploads are steps 2 to 4.
            int currentStep = 0;
            //需要设定成品
            if (finishDwgIds.Length > 0)
            {
                totalStep = 1;
            }

            //需要提交的文件数组
            totalStep = totalStep + postList.Count;

            if (finishDwgIds.Length > 0)
            {
                //设置进度条
                try
                {
                    //更新进度显示值
                    CommonConstant.processBarCurrentValue = Util.CommonUtil.GetCurrentProcessValue(++currentStep, totalStep, CommonConstant.PROCESS_BAR_MAX_VALUE);
                    ProjectModel projectModel = new ProjectModel();
                    // All finished IDs go in one server call with an empty second argument; a
                    // failure of any kind only records a message, and the uploads still run.
                    projectModel.updateDrawsFinishedFlag(ProjectId, "", finishDwgIds, ApplicationVariable.tokenInfo.access_token);
                }
                catch
                {
                    finishErrorMsg = MessageConstant.MESSAGE_I_222;
                }
            }
            //上传图纸文件 遍历集合提交
            //获取关联文件信息
            List<RefMainDrawData> dwgRefList = GetRefInfoList(postList, ProjectId, PackageId);
            List<FileIDandName> requestfileNameInfoList = new List<FileIDandName>();
            bool bError = false;
            //从关联文件中抽取文件名
            List<string> refFileNameList = GetRefFileNameList(dwgRefList);
            //从服务端取得文件ID
            GetFileIdByName(ProjectId,PackageId, refFileNameList, requestfileNameInfoList, ref bError);

            // If the name lookup threw, the method returns here before any upload and before
            // loadData, so the tree is not reloaded and no summary message appears, although the
            // finished-flag call may already have been made.
            if (bError)
            {
                CommonConstant.processBarCurrentValue = CommonConstant.PROCESS_BAR_MAX_VALUE;
                MessageBox.Show(MessageConstant.MESSAGE_I_258);
                return;
            }

            //用已获取的文件ID更新参照关联文件
            UpdateFileId(requestfileNameInfoList, dwgRefList);

            //进行构件或者图纸提交
            DesignAreaModel designAreaModel = new DesignAreaModel();
            foreach (DesignFileListResultData dwgItem in postList)
            {
                string projectPacketId = Util.CommonUtil.objToStr(dwgItem.projectPacketId);
                string projectSubitemId = Util.CommonUtil.objToStr(dwgItem.projectSubitemId);
                string specialtyCode = Util.CommonUtil.objToStr(dwgItem.specialtyCode);
                string fileKeyId = Util.CommonUtil.objToStr(dwgItem.dwgFileId);
                int version = dwgItem.dwgFileVer;
                int tmpVersion = dwgItem.dwgFileTmpVer;

                bool bAddAttachedFile = false;
                // Each upload is sent as the next main version with temporary version 0; for
                // example, dwgFileVer 3 and dwgFileTmpVer 2 become version 4, temporary 0, and the
                // server file name is built from those values.
                version++;
                tmpVersion = 0;

                //附件标记1表示构件，2表示图纸(当前图纸有部分不是构件和图纸，则使用0值
                int partFlag = 0;
                // partFlag keeps only the values 1 and 2 and maps any other partsFlag to 0.
                if (dwgItem.partsFlag == 1)
                {
                    partFlag = 1;
                }
                else if (dwgItem.partsFlag == 2)
                {
                    partFlag = 2;
                }
                //上传图纸文件
                string dwgFileName = Util.CommonUtil.objToStr(dwgItem.dwgFileName);
                string localPath = Util.CommonUtil.GetLocalDwgFilePath(ProjectId, projectPacketId, projectSubitemId, specialtyCode);
                string localFile = localPath + dwgFileName;

                string serverFileName = Util.CommonUtil.GetServerDwgFileName(fileKeyId, version, tmpVersion);
                string serverUrl = Util.CommonUtil.GetServerDwgFileUrl(ProjectId, projectPacketId, projectSubitemId, specialtyCode);
                DesignAreaFile file = new DesignAreaFile();
                file.localPath = localFile;
                file.projectId = this.ProjectId;
                file.dwgFileDetailId = dwgItem.dwgFileDetailId;
                file.dwgFileId = dwgItem.dwgFileId;
                file.projectPacketId = dwgItem.projectPacketId;
                // May be null when the store has no record for the ID; it is passed to the upload
                // as it is.
                RefMainDrawData refData = GetRefInfoFromList(dwgRefList, fileKeyId);
                string ret = null;
                try
                {
                    ret = designAreaModel.uploadDesignFile(file, version, Util.FileUtil.GetFileLastWriteTime(localFile), serverUrl,
                        serverFileName, true, bAddAttachedFile, "", ApplicationVariable.tokenInfo.access_token, refData, partFlag, false,null);
                }
                catch (Exception)
                {
                }
                // A failed or throwing upload does not stop the loop. All files are tried, and a
                // single shared message is shown at the end.
                if (!CommonConstant.UPLOAD_SUCCESS_FLAG.Equals(ret))
                {
                    uploadErrorMsg = MessageConstant.MESSAGE_I_223;
                }
                //更新进度显示值
                CommonConstant.processBarCurrentValue = Util.CommonUtil.GetCurrentProcessValue(++currentStep, totalStep, CommonConstant.PROCESS_BAR_MAX_VALUE);
            }
            //重新加载图纸信息，再次显示提交状态
            loadData(refParams);

            // If anything was submitted, currentStep is above zero, so a message always follows a
            // submission; when both error messages are set they are joined with a comma.
            if (currentStep > 0)
            {
                if (finishErrorMsg.Length > 0 || uploadErrorMsg.Length>0 )
                {
                    string thisErrorMsg = finishErrorMsg;
                    if (uploadErrorMsg.Length > 0)
                    {
                        if (thisErrorMsg.Length > 0)
                        {
                            thisErrorMsg = thisErrorMsg + "," + uploadErrorMsg;
                        }
                        else
                        {
                            thisErrorMsg = uploadErrorMsg;
                        }
                    }
                    MessageBox.Show(thisErrorMsg);
                }
                else
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_221);
                }
            }
        }

        /// <summary>
        /// 取得可以提交的文件列表
        /// </summary>
        /// <param name="partList"></param>
        /// <returns></returns>
        private List<DesignFileListResultData> getNeedUploadList(List<DesignFileListResultData> partList)
        {
            // Keeps list order and drops every entry with bFinished set; GetFinishedIs handles
            // those instead, so the two lists split the selection without overlap.
            List<DesignFileListResultData> resultList = new List<DesignFileListResultData>();
            foreach (DesignFileListResultData item in partList)
            {
                //筛选出可以提交的文件
                //已成品的文件不需要上传
                if (item.bFinished)
                {
                    continue;
                }
                resultList.Add(item);
            }

            return resultList;
        }

        /// <summary>
        /// 取得已成品图纸的ID列表
        /// </summary>
        /// <param name="dataList"></param>
        /// <returns></returns>
        private string GetFinishedIs(List<DesignFileListResultData> dataList)
        {
            // Builds a comma-separated list of the dwgFileDetailId values of finished entries; two
            // finished entries with detail IDs a and b give "a,b". With none, the empty string
            // makes submitFinished skip the finished-flag call.
            string result = "";
            foreach (DesignFileListResultData item in dataList)
            {
                if (item.bFinished)
                {
                    if (result.Length == 0)
                    {
                        result = item.dwgFileDetailId;
                    }
                    else
                    {
                        result = result + "," + item.dwgFileDetailId;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 检查本地文件的状态
        /// </summary>
        /// <param name="serverFileUpdateTime"></param>
        /// <param name="localDwgFile"></param>
        /// <returns>0表示相同， 大于0则说明服务器更新，小 于0则说明本地文件更新</returns>
        public int CheckLocalFileStatus(DateTime serverFileUpdateTime, string localDwgFile)
        {
            //获取本地文件更新时间
            DateTime localFileUpdateTime = CDCS_Util.FileUtil.GetFileLastWriteTime(localDwgFile);

            //转成字符串方便比较
            string lastWriteTime = localFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
            //服务器时间转换为字符串
            string serverFileUpdateTimeStr = serverFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
            // Both times use the same fixed-width format with the largest unit first, so string
            // order matches time order at one-second resolution. Only the sign of the result
            // matters, and times within the same second compare as equal.
            return serverFileUpdateTimeStr.CompareTo(lastWriteTime);
        }

        /// <summary>
        /// 比较文件的MD5码
        /// </summary>
        /// <param name="md5History"></param>
        /// <param name="localDwgFile"></param>
        /// <returns></returns>
        private int CheckLocalFileStatusByMd5(List<string> md5History, string localDwgFile)
        {
            string localMd5 = Util.FileUtil.GetFileMD5(localDwgFile);
            // The first history element is taken as the current server version and later ones as
            // older versions. For history A, B, C: a local hash A gives 0, B gives 1, and D gives
            // -1; an empty history also gives -1.
            if (md5History.Count > 0)
            {
                string firstItem = md5History.First();
                if (localMd5.Equals(firstItem))
                {
                    //主版本相同
                    return 0;
                }
                else
                {
                    if (md5History.Exists(t => t.Equals(localMd5)))
                    {
                        //主图纸是服务器旧版
                        return 1;
                    }
                    else
                    {
                        //本地版本比较新
                        return -1;
                    }
                }
            }
            else
            {
                //本地版本比较新
                return -1;
            }
        }

        /// <summary>
        /// 取得用户选择区域中的图纸列表
        /// </summary>
        /// <returns></returns>
        private List<DesignFileListResultData> GetDrawSelectedList()
        {
            // Returns a new, empty list.
            List<DesignFileListResultData> list = new List<DesignFileListResultData>();

            return list;
        }

        /// <summary>
        /// 取得用户选择区域中的构件列表
        /// </summary>
        /// <returns></returns>
        private List<DesignFileListResultData> GetPartSelectedList()
        {
            // Reads bSelected on the shared partList field, not the check state of the tree nodes.
            List<DesignFileListResultData> list = new List<DesignFileListResultData>();
            foreach (DesignFileListResultData item in partList)
            {
                if (item.bSelected)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        private void chechDrawList(List<DesignFileListResultData> drawList)
        {
        }

        /// <summary>
        /// 分割出构件和图纸
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="partList"></param>
        private void splitteDrawList(List<DesignFileListResultData> dataList,
            List<DesignFileListResultData> partList)
        {
            
            // partList is cleared even when dataList is null or empty, so a failed fetch leaves no
            // stale entries.
            partList.Clear();
            if (dataList == null || dataList.Count == 0) return;
            foreach (DesignFileListResultData item in dataList)
            {
                //临时版本号为0，视为以前的成品，默认为已成品
                if (item.dwgFileTmpVer == 0)
                    item.bFinished = true;
                // Entries whose partsFlag is not 1 are dropped; bFinished is still set on them
                // when the temporary version is 0, but they never reach partList.
                if (item.partsFlag == 1)
                {
                    item.standardCheck = true;
                    //1表示挂在构件节点下的文件
                    partList.Add(item);
                }
            }
        }

        /// <summary>
        /// 标记文件是否可以进行提交
        /// </summary>
        /// <param name="drawList"></param>
        private void markDrawsFlagandSetMessage(List<DesignFileListResultData> drawList)
        {
            // Checks run in a fixed priority: missing standard check, newer local copy, failed
            // download, then dwgFinishedFlag. Only flag 0 enables the entry, and every branch
            // leaves bSelected false.
            foreach (DesignFileListResultData item in drawList)
            {
                //文件完成标记设置
                //没有进行标准检查的文件
                if (!item.standardCheck)
                {
                    item.bEnabled = false;
                    item.bSelected = false;
                    item.drawStatus = "未检查";
                    item.msg = "需要先完成标准检查";
                    continue;
                }
                else if (item.localFileIsLast)
                {
                    item.bEnabled = false;
                    item.bSelected = false;
                    item.drawStatus = "本地有新版";
                    item.msg = "需要先完成标准检查";
                    continue;
                }
                else if (!item.bDownloadSuceess)
                {
                    item.bEnabled = false;
                    item.bSelected = false;
                    item.drawStatus = "";
                    item.msg = "下载失败";
                    continue;
                }
                //已经成品的文件
                if (item.dwgFinishedFlag == 1)
                {
                    item.bEnabled = false;
                    item.bSelected = false;
                    item.drawStatus = "已成品";
                    continue;
                }
                else if (item.dwgFinishedFlag == 2)
                {
                    item.bEnabled = false;
                    item.bSelected = false;
                    item.drawStatus = "已提交";
                    continue;
                }
                else if (item.dwgFinishedFlag == 0)
                {
                    //版本冲突检查
                    if (item.preDwgFileVerJoin == 0)
                    {
                        //没有提交过，则可以直接提交
                        item.bEnabled = true;
                        item.bSelected = false;
                        item.drawStatus = "未提";
                    }
                    else
                    {
                        //文件有新版本，暂时可以提交
                        item.bEnabled = true;
                        item.bSelected = false;
                        item.drawStatus = "有新版";
                        item.msg = "";
                    }
                    continue;
                }
                else
                {
                    //当后续状态出现时可以添加处理
                    item.bEnabled = false;
                    item.bSelected = false;
                    item.drawStatus = "";
                    item.msg = "标识错误";
                    continue;
                }
                
            }
        }

        /// <summary>
        /// loadData binds this list as the tree's ItemsSource, and confirmButton_Click reads
        /// IsEnable and IsCheck from these nodes, so the selection comes from the nodes rather than
        /// from the data entries.
        /// </summary>
        List<DrawsIntoFinishedProductTreeNode> gTreeNodesList = new List<DrawsIntoFinishedProductTreeNode>();

        /// <summary>
        /// 将文件列表转换为树节点
        /// </summary>
        /// <param name="partList"></param>
        /// <param name="treeNodesList"></param>
        private void CreateShowData(List<DesignFileListResultData> partList, List<DrawsIntoFinishedProductTreeNode> treeNodesList)
        {
            // Clearing first keeps repeated loads from piling up nodes. Each entry becomes one
            // flat StructureNode in partList order, starting unchecked and disabled before
            // SetDrawNodeCanSelect sets its final state.
            treeNodesList.Clear();
            foreach(DesignFileListResultData item in partList)
            {
                DrawsIntoFinishedProductTreeNode treeNode = new DrawsIntoFinishedProductTreeNode(item);
                treeNodesList.Add(treeNode);

                treeNode.NodeName = item.dwgFileName;
                treeNode.IsCheck = false;
                treeNode.IsEnable = false;
                treeNode.Icon = "";
                treeNode.NodeType = NodeType.StructureNode;
                SetDrawNodeCanSelect(treeNode);

            }
        }

        /// <summary>
        /// 设置当前图纸节点是否可以被选中
        /// </summary>
        /// <param name="drawNode"></param>
        private void SetDrawNodeCanSelect(DrawsIntoFinishedProductTreeNode drawNode)
        {
            // The first matching case wins: newer local copy, failed download, finished flag 1,
            // flag 0, then anything else. A newer-local node is enabled but stays unchecked from
            // CreateShowData, while a flag-0 node is enabled and checked, so it is submitted on
            // confirm unless the user clears it.
            DesignFileListResultData item = drawNode.Data;
            //产生新文件版本提示
            if (item.localFileIsLast)
            {
                drawNode.IsEnable = true;
                drawNode.Tip = "本地文件有新版";
                drawNode.Icon = CDCS_Util.CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_LOCAL_NEW);
            }
            else if (!item.bDownloadSuceess)
            {
                drawNode.IsCheck = false;
                drawNode.IsEnable = false;
                drawNode.Icon = CDCS_Util.CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_ERROR_FLAG);
                drawNode.Tip = "下载失败";
            }
            else if (item.dwgFinishedFlag == 1)
            {
                drawNode.IsEnable = false;

                drawNode.Tip = "已成品";
                drawNode.Icon = CDCS_Util.CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_FINISHED);
            }
            else if (item.dwgFinishedFlag == 0)
            {
                drawNode.IsEnable = true;
                drawNode.IsCheck = true;
                drawNode.Tip = "可以提交";
                drawNode.Icon = "";
            }
            else
            {
                drawNode.IsEnable = false;
                drawNode.Tip = "错误状态，不能提交";
                drawNode.Icon = CDCS_Util.CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_ERROR_FLAG);
            }
        }
        /// <summary>
        /// 取得小区内所有图纸
        /// </summary>
        /// <returns></returns>
        private List<DesignFileListResultData> getSubitemDraws()
        {
            CDCS_Model.ProjectModel model = new CDCS_Model.ProjectModel();

            //调用服务接口从服务器上获取 文件数据
            List<DesignFileListResultData> resultList = null;
            // Any exception is shown through ExceptionExport and null is returned, which loadData
            // passes on to splitteDrawList.
            try
            {
                resultList = model.getMyDwgList(ProjectId, PackageId, SubitemId, ApplicationVariable.tokenInfo.access_token);
            }
            catch (Exception ex)
            {
                ExceptionExport(ex);
            }

            return resultList;
        }

        /// <summary>
        /// 按照鼠标点击遍历binding的所有checkbox
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        private bool getCheckValue(DependencyObject parent)
        {
            // Returns at the first child of each visual level: a CheckBox child gives its
            // IsChecked value, any other child is searched in turn, and a node with no children
            // gives false.
            int count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                CheckBox checkbox = child as CheckBox;
                if (checkbox == null)
                {
                    return getCheckValue(child);
                }
                else
                {
                    return checkbox.IsChecked.Value;
                }
            }

            return false;
        }

        /// <summary>
        /// 全选和反选
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="value"></param>
        private void setCheckValue(DependencyObject parent, bool value)
        {
            // Visits the whole visual subtree depth-first and sets every CheckBox found, without
            // descending into a CheckBox's own children.
            int count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                CheckBox checkbox = child as CheckBox;
                if (checkbox == null)
                {
                    setCheckValue(child, value);
                }
                else
                {
                    checkbox.IsChecked = value;
                }
            }
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing still passes through Window_Closing, which cancels it while bAllowClosed
                // is false.
                DialogResult = false;
                Close();
            }
            catch (WebException ex)
            {
                Util.ExceptionUtil.ExceptionExport(new Util.BaseException(ex, 0));
            }
            catch (Exception ex)
            {
                Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void TabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// 窗口第一次激活时加载数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                if (bFirstActive)
                {
                    AppEvents.DoEvents();
                    ShowImage();
                    // Cleared before threadLoadData so that any activation while or after the
                    // progress dialog shows does not start the load again.
                    bFirstActive = false;
                    threadLoadData();
                }
            }
            catch (WebException ex)
            {
                Util.ExceptionUtil.ExceptionExport(new Util.BaseException(ex, 0));
            }
            catch (Exception ex)
            {
                Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 屏蔽Alt+Space，按设置处理Alt+F4
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // Alt+Space is always swallowed, and Alt+F4 is swallowed only while bAllowClosed
                // is false; every other key goes to the base handler.
                if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space)
                {
                    e.Handled = true;
                }
                else if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4)
                {
                    if (!bAllowClosed)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        e.Handled = false;
                    }
                }
                else
                {
                    base.OnKeyDown(e);
                }
            }
            catch (WebException ex)
            {
                Util.ExceptionUtil.ExceptionExport(new Util.BaseException(ex, 0));
            }
            catch (Exception ex)
            {
                Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 处理中不允许关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Cancels every close attempt, including Alt+F4 and the cancel button, while a
                // submission is running.
                if (!bAllowClosed)
                {
                    e.Cancel = true;
                    return;
                }
            }
            catch (WebException ex)
            {
                Util.ExceptionUtil.ExceptionExport(new Util.BaseException(ex, 0));
            }
            catch (Exception ex)
            {
                Util.ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 确定按钮，将选中的文件设为成品或提交
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both buttons are disabled first so a second click cannot start another
                // submission; each path below that does not throw re-enables them.
                confirmButton.IsEnabled = false;
                cancelButton.IsEnabled = false;
                List<DesignFileListResultData> selectedList = new List<DesignFileListResultData>();
                //收集可用并且选中的节点
                foreach (DrawsIntoFinishedProductTreeNode node in gTreeNodesList)
                {
                    // Only nodes that are both enabled and checked count, so a checked node that
                    // is disabled is ignored.
                    if (node.IsEnable && node.IsCheck)
                    {
                        DesignFileListResultData data = node.Data;
                        selectedList.Add(data);
                    }
                }
                // Finished entries contribute their detail IDs to one string, and the rest become
                // upload candidates that are then filtered by the MD5 check.
                string finishDwgIds = GetFinishedIs(selectedList);
                List<DesignFileListResultData> postList = getNeedUploadList(selectedList);
                //本地文件MD5码与关联信息不一致，不能提交
                List<DesignFileListResultData> notLegalList = GetNotLegalMD5FileList(postList, ProjectId, PackageId, SubitemId);
                // Rejected entries are dropped from postList and named together in one message;
                // the finished IDs are not affected by this check.
                RemoveNotLegalItem(postList, notLegalList);
                string notLegalNames = GetFileName(notLegalList);
                if (notLegalNames.Length > 0)
                {
                    notLegalNames = MessageConstant.MESSAGE_I_231 + "\r\n" + notLegalNames;
                    MessageBox.Show(notLegalNames);
                }
                // Cleared before deciding whether there is any work, and each branch below sets it
                // back.
                bAllowClosed = false;
                if (finishDwgIds.Length > 0 || postList.Count > 0)
                {
                    bNeedRefresh = true;
                    try
                    {
                        // refParams gives loadData selectedList as the list to clear and refill
                        // after the submit, together with the tree and the shared node list.
                        object[] parameters = new object[3];
                        parameters[0] = finishDwgIds;
                        parameters[1] = postList;
                        object[] refParams = new object[]{
                            selectedList,
                            drawsIntoFinishedProductTree,
                            gTreeNodesList
                        };
                        parameters[2] = refParams;
                        System.Threading.Thread threadTask = new System.Threading.Thread(submitFinished);
                        CommonConstant.processBarForceCloseFlag = false;
                        threadTask.Start(parameters);
                        //启动进度条
                        FrmProcess frmProcess = new FrmProcess();
                        frmProcess.caption = MessageConstant.MESSAGE_I_220;
                        // Blocks until the progress dialog ends, so the buttons and closing stay
                        // locked for the whole submission until the finally restores them.
                        frmProcess.ShowDialog();
                    }
                    catch (WebException ex)
                    {
                        Util.ExceptionUtil.ExceptionExport(new Util.BaseException(ex, 0));
                    }
                    catch (Exception ex)
                    {
                        Util.ExceptionUtil.ExceptionExport(ex);
                    }
                    finally
                    {
                        //表明任务结束，可以关闭进度条了
                        CommonConstant.processBarForceCloseFlag = true;
                        CommonConstant.processBarCurrentValue = 0;
                        confirmButton.IsEnabled = true;
                        cancelButton.IsEnabled = true;
                        bAllowClosed = true;
                    }
                }
                else
                {
                    confirmButton.IsEnabled = true;
                    cancelButton.IsEnabled = true;
                    bAllowClosed = true;
                }
            }
            catch (WebException ex)
            {
                Util.ExceptionUtil.ExceptionExport(new Util.BaseException(ex, 0));
            }
            catch (Exception ex)
            {
                Util.ExceptionUtil.ExceptionExport(ex);
            }
        }
    }
}
