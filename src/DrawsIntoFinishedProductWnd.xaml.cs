using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;

using CDCS_Model;
using CDCS_Util;
using CDCS_Static;

using CDCD_JasonSerielData;
using CDCS_JsonFileUtil;
using System.Windows.Controls.Primitives;

namespace TorraLix
{
    /// <summary>
    /// DrawsIntoFinishedProductWnd.xaml 的交互逻辑
    /// </summary>
    public partial class DrawsIntoFinishedProductWnd : Window
    {
        /// <summary>
        /// Project and package ids go into every server request and into local and server file
        /// paths; they, SubitemId and UserId must be set before the window is first activated,
        /// because activation starts loading.
        /// </summary>
        public string ProjectId { get; set; }
        public string PackageId { get; set; }

        public string SubitemId { get; set; }
        /// <summary>
        /// UserId is compared with each child file's designerUserId in SetDrawChildNodeCanSelect;
        /// it must not be null there, since Equals is called on it.
        /// </summary>
        public string UserId { get; set; }

        //当前所有图纸列表
        List<DesignFileListResultData> gPartList = new List<DesignFileListResultData>();
        /// <summary>
        /// Drawings with partsFlag 2 from the last load, which become the tree roots. The same list
        /// instances are handed to worker threads and refilled in place, so these fields must not
        /// be reassigned.
        /// </summary>
        List<DesignFileListResultData> gDesignList = new List<DesignFileListResultData>();
        /// <summary>
        /// Reference entries returned by the server for the roots that can be submitted; AddChild
        /// matches them to roots by dwgFileDetailId.
        /// </summary>
        List<DwgFileExternalRefInfo> gRefInfoList = new List<DwgFileExternalRefInfo>();
        /// <summary>
        /// File records for the referenced drawings, looked up by dwgFileId when child nodes are
        /// built.
        /// </summary>
        List<DesignFileListResultData> gDwgFileList = new List<DesignFileListResultData>();
        /// <summary>
        /// Root nodes bound to the tree's ItemsSource, each holding its referenced files in Nodes;
        /// GetSelectDwgList and TreeCheckBox_Click read it on the UI thread after loading.
        /// </summary>
        List<DrawsIntoFinishedProductTreeNode> gTreeNodesList = new List<DrawsIntoFinishedProductTreeNode>();

        /// <summary>
        /// While false, Alt+F4 in OnKeyDown and any close in Window_Closing are cancelled;
        /// confirmButton_Click sets it false for the duration of a submission and restores it
        /// afterwards.
        /// </summary>
        public bool bAllowClosed
        {
            get;
            set;
        } = true;


        /// <summary>
        /// Becomes true once confirmButton_Click starts a submission that has at least one finished
        /// id or upload; it is not reset to false here.
        /// </summary>
        public bool bNeedRefresh
        {
            get;
            set;
        } = false;

        /// <summary>
        /// Activated fires every time the window regains focus, including after the modal progress
        /// dialog closes, so this flag limits the initial load to the first activation.
        /// </summary>
        private bool bFirstActive
        {
            get;
            set;
        } = true;


        /// <summary>
        /// Errors from InitializeComponent are exported instead of thrown, so the constructor
        /// always returns.
        /// </summary>
        public DrawsIntoFinishedProductWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        #region 文件处理
        /// <summary>
        /// Returns the sign of comparing the server time with the local file's last write time,
        /// both formatted to whole seconds: positive when the server is newer, negative when the
        /// local file is newer, and zero when both fall in the same second or reading the local
        /// time fails.
        /// </summary>
        public int CheckLocalFileStatus(DateTime serverFileUpdateTime, string localDwgFile)
        {
            DateTime localFileUpdateTime;
            string localFileUpdateTimeStr;
            string serverFileUpdateTimeStr;
            int iTimeCompare;
            try
            {
                localFileUpdateTime = FileUtil.GetFileLastWriteTime(localDwgFile);
                // The fixed, zero-padded format makes string order match time order, and dropping
                // milliseconds makes times within one second equal, e.g. 10:00:00.2 and 10:00:00.9
                // compare as 0.
                localFileUpdateTimeStr = localFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
                serverFileUpdateTimeStr = serverFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
                iTimeCompare = serverFileUpdateTimeStr.CompareTo(localFileUpdateTimeStr);
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
                // Failure returns 0, which callers cannot tell apart from matching times.
                iTimeCompare = 0;
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                iTimeCompare = 0;
            }

            return iTimeCompare;
        }
        #endregion

        #region MainWindow事件
        /// <summary>
        /// With Alt held, WPF reports the pressed key as Key.System and puts the real key in
        /// SystemKey, which is why both checks read SystemKey.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {

                // Alt+Space is swallowed so the window's system menu cannot be opened.
                if ((Keyboard.Modifiers == ModifierKeys.Alt) && (e.SystemKey == Key.Space))
                {
                    e.Handled = true;
                }
                else
                {
                    if ((Keyboard.Modifiers == ModifierKeys.Alt) && (e.SystemKey == Key.F4))
                    {
                        // Alt+F4 is blocked only while bAllowClosed is false; otherwise it is left
                        // unhandled so the default close proceeds.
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
                        // Only keys other than Alt+Space and Alt+F4 reach the base handler.
                        base.OnKeyDown(e);
                    }
                }
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Catches closes that do not come from Alt+F4, such as the title bar button or a Close
        /// call, and cancels them while bAllowClosed is false.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!bAllowClosed)
            {
                e.Cancel = true;
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult closes a window shown with ShowDialog; on a window not
                // shown as a dialog WPF throws InvalidOperationException, which the catch below
                // exports.
                DialogResult = false;
                this.Close();
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void TabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        #endregion

        #region 白图服务器操作
        /// <summary>
        /// Unlike ExceptionUtil.ExceptionExport used elsewhere, this helper only shows the message
        /// text in a message box.
        /// </summary>
        private void ExceptionExport(Exception ex)
        {
            MessageBox.Show(ex.Message);
        }

        /// <summary>
        /// Collects dwgFileId from each item in list order; duplicates and null ids are kept.
        /// </summary>
        private static List<string> GetIDList(List<DesignFileListResultData> list)
        {
            List<string> retIDList = new List<string>();
            foreach (DesignFileListResultData fileItem in list)
            {
                retIDList.Add(fileItem.dwgFileId);
            }
            return retIDList;
        }

        // 本地文件与服务器不一致
        private List<DesignFileListResultData> GetNotLegalMD5FileList(List<DesignFileListResultData> fileList, string projectid, string packageid)
        {
            // Returns the files whose local copy does not match the MD5 held for that file id in
            // the local reference relation store, which DownLoadDrawFiles fills with the server's
            // MD5.
            List<DesignFileListResultData> notLegalList = new List<DesignFileListResultData>();
            List<string> idList = GetIDList(fileList);
            RefRelationManage refMag = new RefRelationManage();
            // Relations are read once for all ids before the loop; this call sits outside the try,
            // so its exceptions go to the caller.
            List<RefMainDrawData> localRefRelations = refMag.GetRefRelation(projectid, packageid, idList);
            
            try
            {
                string filename;
                string specialtyCode;
                string localfilepath;
                string fullPath;
                string localMD5;
                RefMainDrawData drawRelations;

                foreach (DesignFileListResultData fileItem in fileList)
                {
                    filename = fileItem.dwgFileName;
                    specialtyCode = fileItem.specialtyCode;

                    localfilepath = CommonUtil.GetLocalDwgFilePath(projectid, packageid, fileItem.projectSubitemId, specialtyCode);
                    fullPath = FileUtil.ToRealDirectory(localfilepath) + filename;
                    localMD5 = null;
                    try
                    {
                        localMD5 = FileUtil.GetFileMD5(fullPath);
                    }
                    catch (Exception)
                    {
                        // 读不出的文件按MD5不一致处理，其余文件照常检查
                    }

                    drawRelations = GetRefInfoFromList(localRefRelations, fileItem.dwgFileId);

                    // A file counts as mismatched when it has no stored relation, the relation has
                    // no MD5, or the MD5 differs from the local one; an unreadable local file
                    // leaves localMD5 null and so lands here whenever a stored MD5 exists.
                    if ((drawRelations == null) || (drawRelations.md5 == null) || !drawRelations.md5.Equals(localMD5))
                    {
                        notLegalList.Add(fileItem);
                    }
                }
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            // If the loop throws, the files found so far are still returned and the files not yet
            // checked are treated as matching.
            return notLegalList;
        }
        /// <summary>
        /// Linear search returning the first relation whose dwgFileId equals the given id, or null
        /// when none does.
        /// </summary>
        private RefMainDrawData GetRefInfoFromList(List<RefMainDrawData> refInfoList,string dwgFileId)
        {
            dwgFileId = CommonUtil.objToStr(dwgFileId);
            RefMainDrawData retData = null;
            foreach (RefMainDrawData jsonItem in refInfoList)
            {
                if (dwgFileId.Equals(jsonItem.dwgFileId))
                {
                    retData = jsonItem;
                    break;
                }
            }
            return retData;
        }


        /// <summary>
        /// Reads the stored relations for every file in fileList in one call, the same lookup
        /// GetNotLegalMD5FileList makes.
        /// </summary>
        private static List<RefMainDrawData> GetRefInfoList(List<DesignFileListResultData> fileList, string projectid, string packageid)
        {
            List<string> idList = GetIDList(fileList);
            RefRelationManage refMag = new RefRelationManage();
            return refMag.GetRefRelation(projectid, packageid, idList);
        }
        /// <summary>
        /// Linear search by dwgFileId; an item with a null dwgFileId throws NullReferenceException
        /// before later items are checked.
        /// </summary>
        private bool isInFileList(List<DesignFileListResultData> list, string fileId)
        {
            bool isIn = false;
            foreach (DesignFileListResultData item in list)
            {
                if (item.dwgFileId.Equals(fileId))
                {
                    isIn = true;
                    break;
                }
            }
            return isIn;
        }
        /// <summary>
        /// Joins the file names with CRLF for a message box body, so a.dwg and b.dwg become two
        /// lines and an empty list gives an empty string; a leading empty name is dropped, because
        /// the next name replaces the still-empty string.
        /// </summary>
        private string GetFileName(List<DesignFileListResultData> list)
        {
            string fileNameString = "";
            foreach (DesignFileListResultData item in list)
            {
                if (fileNameString.Length == 0)
                {
                    fileNameString = item.dwgFileName;
                }
                else
                {
                    fileNameString = fileNameString + "\r\n" + item.dwgFileName;
                }
            }

            return fileNameString;
        }

        /// <summary>
        /// Gathers the distinct referenced file names with pathType 0 across all main drawings;
        /// names are matched exactly and case-sensitively, so two drawings both referencing x.dwg
        /// yield one entry.
        /// </summary>
        private static List<string> GetRefFileNameList(List<RefMainDrawData> refDataList)
        {
            List<string> returnList = new List<string>();
            foreach (RefMainDrawData item in refDataList)
            {
                List<RefDrawData> refList = item.refList;
                if ((refList == null) || (refList.Count == 0))
                {
                    continue ;
                }
                foreach (RefDrawData dataItem in refList)
                {
                    if (dataItem.pathType != 0)
                    {
                        continue ;
                    }

                    if (returnList.IndexOf(dataItem.refFileName) < 0)
                    {
                        returnList.Add(dataItem.refFileName);
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// resultList is cleared first, so after an early return or a failed call it is empty.
        /// bError becomes true only when the server call throws; a null or empty name list returns
        /// with no request and bError false.
        /// </summary>
        private static void GetFileIdByName(string projectId,string packageId, List<string> fileNames, List<FileIDandName> resultList,ref bool bError)
        {
            bError = false;
            resultList.Clear();
            ProjectModel projectModel = new ProjectModel();
            List<FileIDandName> list = new List<FileIDandName>();
            if ((fileNames == null) || (fileNames.Count == 0))
            {
                return;
            }
            try
            {
                list = projectModel.GetFileIDByFileName(projectId, packageId, fileNames, ApplicationVariable.tokenInfo.access_token);
                // A null reply is treated like an empty one.
                if (list != null)
                {
                    resultList.AddRange(list);
                }
            }
            catch 
            {
                bError = true;
            }
        }

        /// <summary>
        /// Writes server file ids into the in-memory reference entries by exact name match, taking
        /// the first reply entry with a non-empty id; refs without a match are left unchanged.
        /// These same objects later reach uploadDesignFile through GetRefInfoFromList.
        /// </summary>
        private static void UpdateFileId(List<FileIDandName> requestfileNameInfoList, List<RefMainDrawData> dwgRefList)
        {
            if ((requestfileNameInfoList == null) || (requestfileNameInfoList.Count == 0) || (dwgRefList == null) || (dwgRefList.Count == 0))
            {
                return;
            }
            foreach (RefMainDrawData item in dwgRefList)
            {
                List<RefDrawData> list = item.refList;
                if ((list == null) || (list.Count == 0))
                {
                    continue ;
                }
                foreach (RefDrawData data in list)
                {
                    foreach (FileIDandName nameItem in requestfileNameInfoList)
                    {
                        if ((nameItem.dwgFileId == null) || (nameItem.dwgFileId.Length == 0))
                        {
                            continue ;
                        }
                        // Refs of every path type are matched here, so a ref whose pathType is not
                        // 0 also receives an id when its name equals one requested for a pathType
                        // 0 ref.
                        if (data.refFileName.Equals(nameItem.dwgFileName))
                        {
                            data.refDwgFileId = nameItem.dwgFileId;
                            data.isGetFileId = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only root nodes are searched; the children inside each root's Nodes are not visited, so
        /// a child's id finds nothing unless a root has the same id.
        /// </summary>
        private DrawsIntoFinishedProductTreeNode GetTreeNodeByID(string nodeId, List<DrawsIntoFinishedProductTreeNode> treeNodesList)
        {
            DrawsIntoFinishedProductTreeNode retTreeNode = null;
            foreach(DrawsIntoFinishedProductTreeNode treeItem in treeNodesList)
            {
                if (treeItem.NodeId.Equals(nodeId))
                {
                    retTreeNode = treeItem;
                    break;
                }
            }
            return retTreeNode;
        }
        #endregion

        #region 文件提资流程
        /// <summary>
        /// Fills the five legend images with the same icons SetDrawNodeCanSelect assigns to nodes;
        /// an image whose file is missing keeps its XAML default.
        /// </summary>
        private void ShowImage()
        {
            
            if (FileUtil.IsFileExist(CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_UN_CHECK)))
            {
                this.image_1.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_UN_CHECK)));
                this.image_1.ToolTip = "未标准检查";
            }

            if (FileUtil.IsFileExist(CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_LOCAL_NEW)))
            {
                this.image_2.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_LOCAL_NEW)));
                this.image_2.ToolTip = "本地文件新";
            }

            if (FileUtil.IsFileExist(CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_FINISHED)))
            {
                this.image_3.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_FINISHED)));
                this.image_3.ToolTip = "已成品";
            }

            if (FileUtil.IsFileExist(CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_REPEAT_REQUEST)))
            {
                this.image_4.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_REPEAT_REQUEST)));
                this.image_4.ToolTip = "已成品提交";
            }

            if (FileUtil.IsFileExist(CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_ERROR_FLAG)))
            {
                this.image_5.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_ERROR_FLAG)));
                this.image_5.ToolTip = "错误状态";
            }
        }

        /// <summary>
        /// Fetches the subitem's drawings with the current access token; on failure the message is
        /// shown and null is returned, which splitteDrawList treats as an empty list.
        /// </summary>
        private List<DesignFileListResultData> getSubitemDraws()
        {
            ProjectModel projectModel = new ProjectModel();
            List<DesignFileListResultData> ret = null;

            try
            {
                ret = projectModel.getMyDwgList(ProjectId, PackageId, SubitemId, ApplicationVariable.tokenInfo.access_token);
            }
            catch (Exception ex)
            {
                ExceptionExport(ex);
            }

            return ret;
        }
        #endregion

        #region 界面数据
        private bool getCheckValue(DependencyObject parent)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                CheckBox checkElement = child as CheckBox;
                if (checkElement == null)
                {
                    return getCheckValue(child);
                }
                else
                {
                    return checkElement.IsChecked.Value;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets every CheckBox found under parent in the visual tree; the search does not descend
        /// into a CheckBox's own children.
        /// </summary>
        private void setCheckValue(DependencyObject parent, bool value)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                CheckBox checkElement = child as CheckBox;
                if (checkElement == null)
                {
                    setCheckValue(child, value);
                }
                else
                {
                    checkElement.IsChecked = value;
                }
            }
        }


        /// <summary>
        /// The first MD5 in md5History is treated as the current server version. Returns 0 when the
        /// local file matches it, 1 when it matches a later history entry, and -1 when it matches
        /// none or the history is empty. For example, with history A, B, C a local B gives 1 and a
        /// local D gives -1.
        /// </summary>
        private int CheckLocalFileStatusByMd5(List<string> md5History, string localDwgFile)
        {
            //检查本地文件MD5
            string localMd5 = FileUtil.GetFileMD5(localDwgFile);

            // md5History must not be null, and errors from hashing the local file propagate to the
            // caller.
            if (md5History.Count > 0)
            {
                string firstMd5 = md5History.First();

                if (localMd5.Equals(firstMd5))
                {
                    return 0; //文件不变
                }
                else
                {
                    if (md5History.Exists(t => t.Equals(localMd5)))
                    {
                        return 1; //本地文件老版本
                    }
                    else
                    {
                        return -1; //本地文件新版本
                    }
                }
            }
            else
            {
                return -1; //本地文件新版本
            }
        }
        #endregion

        #region 数据导入
        /// <summary>
        /// Items of gPartList with bSelected set, in list order.
        /// </summary>
        private List<DesignFileListResultData> GetPartSelectedList()
        {
            List<DesignFileListResultData> selectedList = new List<DesignFileListResultData>();

            foreach (DesignFileListResultData item in gPartList)
            {
                if (item.bSelected)
                {
                    selectedList.Add(item);
                }
            }
            return selectedList;
        }

        /// <summary>
        /// Items of gDesignList with bSelected set, in list order.
        /// </summary>
        private List<DesignFileListResultData> GetDesignSelectedList()
        {
            List<DesignFileListResultData> selectedList = new List<DesignFileListResultData>();
            foreach (DesignFileListResultData item in gDesignList)
            {
                if (item.bSelected)
                {
                    selectedList.Add(item);
                }
            }
            return selectedList;
        }

        /// <summary>
        /// Clears both output lists, then routes each item by partsFlag: 1 goes to partList with
        /// standardCheck forced true, 2 goes to designList, and any other value is dropped from
        /// both.
        /// </summary>
        private void splitteDrawList(List<DesignFileListResultData> dataList, List<DesignFileListResultData> partList, List<DesignFileListResultData> designList)
        {
            partList.Clear();
            designList.Clear();

            if ((dataList == null) || (dataList.Count == 0))
            {
                return;
            }

            foreach (DesignFileListResultData item in dataList)
            {
                 // A temporary version of 0 marks the item finished; bFinished is set only here,
                 // and CheckVerandNeedDownload clears it when the local copy is newer than
                 // anything in the server history.
                 if (item.dwgFileTmpVer == 0)
                {
                    item.bFinished = true;
                }

                if (item.partsFlag == 1)
                {
                    item.standardCheck = true;
                    partList.Add(item);
                }
                else if (item.partsFlag == 2)
                {
                    designList.Add(item);
                }
            }
        }
        #endregion

        #region 界面处理
        /// <summary>
        /// Sets list-level flags for design items by the first matching rule: standard check
        /// missing, local copy newer, download failed, then dwgFinishedFlag. Only dwgFinishedFlag 0
        /// leaves an item enabled. These bSelected values feed cobSelectAll_Click and
        /// GetDesignSelectedList; the tree keeps its own IsCheck.
        /// </summary>
        private void MarkDrawsFlagandSetMessage(List<DesignFileListResultData> drawList)
        {
            foreach (DesignFileListResultData drawItem in drawList)
            {
                if (drawItem.standardCheck == false)
                {
                    drawItem.bEnabled = false;
                    drawItem.bSelected = false;
                    drawItem.drawStatus = "未检查";
                    drawItem.msg = "需要先完成标准检查";
                }
                else if (drawItem.localFileIsLast)
                {
                    drawItem.bEnabled = false;
                    drawItem.bSelected = false;
                    drawItem.drawStatus = "本地有新版";
                    drawItem.msg = "需要先完成标准检查";
                }
                else if (drawItem.bDownloadSuceess == false)
                {
                    drawItem.bEnabled = false;
                    drawItem.bSelected = false;
                    drawItem.drawStatus = "";
                    drawItem.msg = "下载失败";
                }
                else
                {
                    if (drawItem.dwgFinishedFlag == 1)
                    {
                        drawItem.bEnabled = false;
                        drawItem.bSelected = false;
                        drawItem.drawStatus = "已成品";
                    }
                    else if (drawItem.dwgFinishedFlag == 2)
                    {
                        drawItem.bEnabled = false;
                        drawItem.bSelected = false;
                        drawItem.drawStatus = "已提交";
                    }
                    else if (drawItem.dwgFinishedFlag == 0)
                    {
                        // An item with preDwgFileVerJoin 0 starts selected; any other value leaves
                        // it enabled but unselected.
                        if (drawItem.preDwgFileVerJoin == 0)
                        {
                            drawItem.bEnabled = true;
                            drawItem.bSelected = true;
                            drawItem.drawStatus = "未提";
                        }
                        else
                        {
                            // Only this branch clears msg; the other enabled branch keeps whatever
                            // msg the item had.
                            drawItem.bEnabled = true;
                            drawItem.bSelected = false;
                            drawItem.drawStatus = "有新版";
                            drawItem.msg = "";
                        }
                    }
                    else
                    {
                        drawItem.bEnabled = false;
                        drawItem.bSelected = false;
                        drawItem.drawStatus = "";
                        drawItem.msg = "标识错误";
                    }
                }
            }
        }

        /// <summary>
        /// Parts are always disabled; only bSelected, drawStatus and msg vary. There is no
        /// standard-check rule because splitteDrawList sets standardCheck on every part, and a
        /// dwgFinishedFlag of 2 falls to the last branch.
        /// </summary>
        private void markPartsFlagandSetMessage(List<DesignFileListResultData> partList)
        {
            foreach (DesignFileListResultData drawItem in partList)
            {
                drawItem.bEnabled = false;

                // A newer local copy is preselected, ahead of the download and finished checks.
                if (drawItem.localFileIsLast)
                {
                    drawItem.bSelected = true;
                    drawItem.drawStatus = "有新版";
                }
                else if (drawItem.bDownloadSuceess == false)
                {
                    drawItem.bSelected = false;
                    drawItem.drawStatus = "";
                    drawItem.msg = "下载失败";
                }
                else if (drawItem.dwgFinishedFlag == 1)
                {
                    drawItem.bSelected = false;
                    drawItem.drawStatus = "已成品";
                }
                else if (drawItem.dwgFinishedFlag == 0)
                {
                    if (drawItem.preDwgFileVerJoin == 0)
                    {
                        drawItem.bSelected = true;
                        drawItem.drawStatus = "未提";
                    }
                    else
                    {
                        drawItem.bSelected = true;
                        drawItem.drawStatus = "有新版";
                    }
                }
                else
                {
                    drawItem.bSelected = false;
                    drawItem.drawStatus = "";
                    drawItem.msg = "标识错误";
                }

            }
        }
        #endregion

        #region 数据导出
        /// <summary>
        /// Builds the submit selection from the tree: checked enabled roots go to designList,
        /// checked enabled children to partList. A file already in either list by dwgFileId is
        /// skipped, so a file under two roots, or both root and child, is taken once at its first
        /// position.
        /// </summary>
        private void GetSelectDwgList(List<DesignFileListResultData> designList, List<DesignFileListResultData> partList)
        {
            designList.Clear();
            partList.Clear();
            foreach (DrawsIntoFinishedProductTreeNode treenode in gTreeNodesList)
            {
                if (!treenode.IsEnable)
                {
                    // Disabled roots are skipped together with their children; CreateTreeNodes
                    // adds children only to enabled roots anyway.
                    continue;
                }

                if (treenode.IsCheck)
                {
                    DesignFileListResultData data = treenode.Data;
                    if (!DwgIsUsed(data,designList,partList))
                    {
                        designList.Add(data);
                    }
                }
                // Children are examined even when their root is unchecked.
                List<DrawsIntoFinishedProductTreeNode> childDraws = treenode.Nodes;
                foreach (DrawsIntoFinishedProductTreeNode childNode in childDraws)
                {
                    if (!childNode.IsEnable)
                    {
                        continue;
                    }

                    if (childNode.IsCheck)
                    {
                        DesignFileListResultData data = childNode.Data;
                        if (!DwgIsUsed(data, designList, partList))
                        {
                            partList.Add(data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear check of both lists by dwgFileId, searching designList first.
        /// </summary>
        private bool DwgIsUsed(DesignFileListResultData curNode, List<DesignFileListResultData> designList,List<DesignFileListResultData> partList)
        {
            bool isUse = false;
            foreach (DesignFileListResultData item in designList)
            {
                if (item.dwgFileId.Equals(curNode.dwgFileId))
                {
                    isUse = true;
                    break;
                }
            }

            if (!isUse)
            {
                foreach (DesignFileListResultData item in partList)
                {
                    if (item.dwgFileId.Equals(curNode.dwgFileId))
                    {
                        isUse = true;
                        break;
                    }
                }
            }

            return isUse;
        }

        /// <summary>
        /// Walks backwards so removing an item does not shift the indices still to be visited.
        /// idList holds the same objects taken from FileList, so Contains finds them through the
        /// type's Equals.
        /// </summary>
        private void RemoveNotLegalItem(List<DesignFileListResultData> FileList, List<DesignFileListResultData> idList)
        {
            for (int i = FileList.Count - 1; i >= 0; i--)
            {
                DesignFileListResultData item = FileList[i];
                if (idList.Contains(item))
                {
                    FileList.Remove(item);
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread started by confirmButton_Click while FrmProcess is open. param
        /// holds the comma-joined finished part ids, the finished design ids, the upload list and
        /// loadData's own parameter array, in that order.
        /// </summary>
        private void submitFinished(object obj)
        {
            try
            {
                object[] param = (object[])obj;
                string partDetailIds = (string)param[0];
                string designDetailIds = (string)param[1];
                List<DesignFileListResultData> uploadList = (List<DesignFileListResultData>)param[2];
                object reloadParams = param[3];
                string finishErrorMsg = "";
                string uploadErrorMsg = "";
                int iPhaseCount = 0;
                if (partDetailIds.Length > 0 || designDetailIds.Length > 0)
                {
                    iPhaseCount = 1;
                }

                List<DesignFileListResultData> needDownloadDwglist = new List<DesignFileListResultData>();
                // Only upload items flagged bNeedDownload during loading are downloaded.
                GetNeedDownloadDwglist(uploadList, needDownloadDwglist);
                // The progress total is one step for the finished-flag request when any ids exist,
                // plus one per upload and one per download. For example, ids present, 3 uploads
                // and 2 downloads give 6 steps: step 1 is the flag request, steps 2 and 3 the
                // downloads, steps 4 to 6 the uploads.
                iPhaseCount = iPhaseCount + uploadList.Count + needDownloadDwglist.Count;
                int iCurrent = 0;

                if (partDetailIds.Length > 0 || designDetailIds.Length > 0)
                {
                    try
                    {
                        CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++iCurrent, iPhaseCount, CommonConstant.PROCESS_BAR_MAX_VALUE);
                        ProjectModel projectModel = new ProjectModel();
                        // A failed flag request only records finishErrorMsg; downloading and
                        // uploading still run.
                        projectModel.updateDrawsFinishedFlag(ProjectId, designDetailIds, partDetailIds, ApplicationVariable.tokenInfo.access_token);
                    }
                    catch
                    {
                        finishErrorMsg = MessageConstant.MESSAGE_I_222;
                    }
                }

                // Downloads come before the MD5 check because DownLoadDrawFiles stores the server
                // MD5 that GetNotLegalMD5FileList compares against.
                DownLoadDrawFiles(needDownloadDwglist, ref iCurrent, iPhaseCount);

                //检查下载文件的MD5是否和服务器端一致
                List<DesignFileListResultData> notLegalList = GetNotLegalMD5FileList(uploadList, ProjectId, PackageId);
                //1.去掉上传文件中不一致的文件
                RemoveNotLegalItem(uploadList, notLegalList);

                //2.把不一致的文件名显示在MessageBox中
                string notLegalMessage = GetFileName(notLegalList);
                // The mismatched names are shown, and the remaining files go on to upload.
                if (notLegalMessage.Length > 0)
                {
                    notLegalMessage = MessageConstant.MESSAGE_I_231 + "\r\n" + notLegalMessage;
                    MessageBox.Show(notLegalMessage);
                }


                // Relations are read after the mismatched files are removed, so only files still
                // to be uploaded are included.
                List<RefMainDrawData> dwgRefList =  GetRefInfoList(uploadList, ProjectId, PackageId);
                List<FileIDandName> requestfileNameInfoList =  new List<FileIDandName>();
                bool bError = false;
                List<string> refNameList = GetRefFileNameList(dwgRefList);
                GetFileIdByName(ProjectId, PackageId, refNameList, requestfileNameInfoList, ref bError);
                // If resolving referenced file ids fails, progress jumps to the maximum and
                // nothing is uploaded or reloaded; the finally block below still closes the
                // progress dialog.
                if (bError)
                {
                    CommonConstant.processBarCurrentValue = CommonConstant.PROCESS_BAR_MAX_VALUE;
                    MessageBox.Show(MessageConstant.MESSAGE_I_258);
                    return;
                }
                // Fills refDwgFileId on the relations that uploadDesignFile receives.
                UpdateFileId(requestfileNameInfoList, dwgRefList);


                DesignAreaModel designAreaModel = new DesignAreaModel();
                foreach (DesignFileListResultData item in uploadList)
                {
                    string projectPacketId = CommonUtil.objToStr(item.projectPacketId);
                    string projectSubitemId = CommonUtil.objToStr(item.projectSubitemId);
                    string special_code = CommonUtil.objToStr(item.specialtyCode);
                    string dwgFileId = CommonUtil.objToStr(item.dwgFileId);


                    int dwgFileVer = item.dwgFileVer;
                    int dwgFileTmpVer = item.dwgFileTmpVer;

                    bool plotFlag = false;

                    bool IsShowMessage = false;

                    // The upload becomes the next formal version with temporary version 0; e.g.
                    // version 4 with temporary version 2 is uploaded as version 5, temporary 0,
                    // under the server name built from those numbers.
                    dwgFileVer++;
                    dwgFileTmpVer = 0;

                    int iPartsFlag = 0;
                    // partsFlag 1 uploads with flag 1 and no message, partsFlag 2 with flag 2 and
                    // a message; any other value sends 0 and no message.
                    if (item.partsFlag == 1)
                    {
                        iPartsFlag = 1;
                        IsShowMessage = false;
                    }
                    else if (item.partsFlag == 2)
                    {
                        iPartsFlag = 2;
                        IsShowMessage = true;
                    }

                    string fileName = CommonUtil.objToStr(item.dwgFileName);
                    string path = CommonUtil.GetLocalDwgFilePath(ProjectId, projectPacketId, projectSubitemId, special_code);

                    string localfilepath = path + fileName;

                    string updateFileName = CommonUtil.GetServerDwgFileName(dwgFileId, dwgFileVer, dwgFileTmpVer);
                    string uploadurl = CommonUtil.GetServerDwgFileUrl(ProjectId, projectPacketId, projectSubitemId, special_code);

                    DesignAreaFile uploadinfo = new DesignAreaFile();
                    uploadinfo.localPath = localfilepath;
                    uploadinfo.projectId = ProjectId;
                    uploadinfo.dwgFileDetailId = item.dwgFileDetailId;
                    uploadinfo.dwgFileId = item.dwgFileId;
                    uploadinfo.projectPacketId = item.projectPacketId;

                    // May be null when no relation is stored for this file; it is passed on as is.
                    RefMainDrawData currentUpload = GetRefInfoFromList(dwgRefList, dwgFileId); 



                    string returnstatu = designAreaModel.uploadDesignFile(uploadinfo, dwgFileVer, FileUtil.GetFileLastWriteTime(localfilepath), uploadurl, updateFileName, true, plotFlag, "", ApplicationVariable.tokenInfo.access_token, currentUpload, iPartsFlag, IsShowMessage, null);
                    // A failed upload only records uploadErrorMsg; the loop continues with the
                    // next file.
                    if (!CommonConstant.UPLOAD_SUCCESS_FLAG.Equals(returnstatu))
                    {
                        uploadErrorMsg = MessageConstant.MESSAGE_I_223;
                    }

                    // Progress advances after each upload whether or not it succeeded.
                    CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++iCurrent, iPhaseCount, CommonConstant.PROCESS_BAR_MAX_VALUE);
                }


                // Reloads on this same thread with the parameter array from confirmButton_Click,
                // rebuilding gTreeNodesList and rebinding the tree; the part and design lists it
                // refills are those carried in reloadParams. loadData's finally also sets
                // processBarForceCloseFlag.
                loadData(reloadParams);

                // The success message appears only when at least one step ran and neither error
                // text was set; the error texts themselves are not displayed here.
                if (iCurrent > 0)
                {
                    if (finishErrorMsg.Length == 0 && uploadErrorMsg.Length == 0)
                    {
                        MessageBox.Show(MessageConstant.MESSAGE_I_221);
                    }
                }
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // loadData is skipped when a step above throws, so the progress dialog is told to
                // close here as well.
                CommonConstant.processBarForceCloseFlag = true;
            }
        }

        /// <summary>
        /// Collects the items that CheckVerandNeedDownload marked with bNeedDownload, in list
        /// order.
        /// </summary>
        private void GetNeedDownloadDwglist(List<DesignFileListResultData> uploadList, List<DesignFileListResultData> needDownloadDwglist)
        {
            needDownloadDwglist.Clear();
            foreach(DesignFileListResultData item in uploadList)
            {
                if (item.bNeedDownload)
                {
                    needDownloadDwglist.Add(item);
                }
            }
        }
        /// <summary>
        /// Collects unfinished parts first and then unfinished designs; finished items are
        /// submitted as ids by GetFinishedIs instead, so each selected item takes exactly one of
        /// the two routes.
        /// </summary>
        private List<DesignFileListResultData> getNeedUploadList(List<DesignFileListResultData> partList, List<DesignFileListResultData> designList)
        {
            List<DesignFileListResultData> retList = new List<DesignFileListResultData>();
            foreach (DesignFileListResultData item in partList)
            {
                if (item.bFinished)
                {
                    continue;
                }
                else
                    retList.Add(item);
            }

            foreach (DesignFileListResultData item in designList)
            {
                if (item.bFinished)
                {
                    continue;
                }
                else
                    retList.Add(item);
            }

            return retList;
        }

        /// <summary>
        /// Joins dwgFileDetailId of the finished items with commas, e.g. details d1 and d2 give
        /// d1,d2; with none finished the result is empty, which submitFinished reads as no flag
        /// request.
        /// </summary>
        private string GetFinishedIs(List<DesignFileListResultData> dataList)
        {
            string fileids = "";
            foreach (DesignFileListResultData item in dataList)
            {
                if (item.bFinished)
                {
                    if (fileids.Length == 0)
                    {
                        fileids = item.dwgFileDetailId;
                    }
                    else
                    {
                        fileids = fileids + "," + item.dwgFileDetailId;
                    }
                }
            }
            return fileids;
        }
        #endregion

        #region 数据界面显示
        /// <summary>
        /// Starts loadData on a worker thread and blocks in the modal progress dialog until it
        /// closes. Resetting processBarForceCloseFlag to false before the thread starts keeps the
        /// dialog from closing at once; loadData's finally sets it back to true.
        /// </summary>
        private void StartThreadLoadDataForInit()
        {
            try
            {
                // Slot order must match the casts at the top of loadData.
                object[] param = new object[6];

                param[0] = gPartList;
                param[1] = gDesignList;
                param[2] = this.drawsIntoFinishedProductTree;
                param[3] = this.gRefInfoList;
                param[4] = this.gDwgFileList;
                param[5] = this.gTreeNodesList;

                Thread td = new Thread(new ParameterizedThreadStart(loadData));
                CommonConstant.processBarForceCloseFlag = false;
                td.Start(param);
                FrmProcess frmProcess = new FrmProcess();
                frmProcess.caption = MessageConstant.MESSAGE_I_224;
                // ShowDialog keeps the UI message loop running, which lets the worker's
                // Dispatcher.Invoke calls on the tree complete.
                frmProcess.ShowDialog();
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Leaves the shared progress state closed and at zero for the next use.
                CommonConstant.processBarForceCloseFlag = true;
                CommonConstant.processBarCurrentValue = 0;
            }
        }
        // 提资的文件分成两个队列，一个是结构图纸，一个是常规文件。
        private void loadData(object obj)
        {
            // Both StartThreadLoadDataForInit and submitFinished pass arrays in this slot order.
            object[] param = (object[])obj;
            // These locals shadow the fields of the same name, so the method only touches the
            // lists it was given.
            List<DesignFileListResultData> gPartList = (List<DesignFileListResultData>)param[0];
            List<DesignFileListResultData> gDesignList = (List<DesignFileListResultData>)param[1];
            List<DesignFileListResultData> gCanUploadList = new List<DesignFileListResultData>();
            TreeView drawsIntoFinishedProductTree = (TreeView)param[2];
            List<DwgFileExternalRefInfo> gRefInfoList = (List<DwgFileExternalRefInfo>)param[3];
            List<DesignFileListResultData> gDwgFileList = (List<DesignFileListResultData>)param[4];
            List<DrawsIntoFinishedProductTreeNode> treeNodesList = (List<DrawsIntoFinishedProductTreeNode>)param[5];

            gPartList.Clear();
            gDesignList.Clear();

            // Each phase moves the shared progress value forward, to a third, two thirds and then
            // all of PROCESS_BAR_MAX_VALUE.
            int iPhasesCount = 3; // [获取提资文件1],[确定可以提资文件2],[获取文件关系3]
            int iCurrent = 0;
            // treeNodesList is a plain List, so the tree cannot see changes made to it in place;
            // setting ItemsSource to null here and back to the list in the finally forces the tree
            // to rebind to the rebuilt nodes. Both assignments run on the UI thread through the
            // Dispatcher.
            drawsIntoFinishedProductTree.Dispatcher.Invoke((Action)(() =>
                    drawsIntoFinishedProductTree.ItemsSource = null
            ));
            treeNodesList.Clear();

            try
            {
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++iCurrent, iPhasesCount, CommonConstant.PROCESS_BAR_MAX_VALUE);
                List<DesignFileListResultData> uploadList = getSubitemDraws();
                splitteDrawList(uploadList, gPartList, gDesignList);

                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++iCurrent, iPhasesCount, CommonConstant.PROCESS_BAR_MAX_VALUE);
                // The order matters: MakeFileLatestandNeedDownloadFlag sets localFileIsLast and
                // bNeedDownload, MarkDrawsFlagandSetMessage reads localFileIsLast, and
                // GetCanUploadFileDrawsList filters on it. Only design items go through these
                // steps; parts keep the flags splitteDrawList gave them.
                MakeFileLatestandNeedDownloadFlag(gDesignList);
                MarkDrawsFlagandSetMessage(gDesignList);
                GetCanUploadFileDrawsList(gDesignList, gCanUploadList);

                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++iCurrent, iPhasesCount, CommonConstant.PROCESS_BAR_MAX_VALUE);
                bool bError = false;
                // References are requested only for drawings that can be submitted, which are
                // exactly the roots SetDrawNodeCanSelect enables, so every root that receives
                // children has reference data.
                GetDwgRelateFileInfoList(gCanUploadList, ref bError, gRefInfoList, gDwgFileList);
                if (bError)
                {
                    MessageBox.Show("获取参照关系异常");
                    this.Dispatcher.Invoke(() => this.Close());
                }

                // Roots are built for every design item, but children only for enabled roots.
                CreateTreeNodes(gDesignList, gRefInfoList, gDwgFileList, treeNodesList);
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Runs even when loading fails: the progress dialog is told to close, progress
                // returns to zero and the tree is rebound to whatever nodes were built.
                CommonConstant.processBarForceCloseFlag = true;
                CommonConstant.processBarCurrentValue = 0;
                drawsIntoFinishedProductTree.Dispatcher.Invoke((Action)(() =>
                    drawsIntoFinishedProductTree.ItemsSource = treeNodesList
                ));
            }
        }


        /// <summary>
        /// Sets a child node's state by the first matching rule: partsFlag 2 files are never
        /// submitted here; a newer local copy or an unfinished file is enabled and checked only
        /// when the current user is its designer; finished files and any other flag, including 2,
        /// are disabled. IsCheck is cleared first, so disabled branches end unchecked.
        /// </summary>
        private void SetDrawChildNodeCanSelect(DrawsIntoFinishedProductTreeNode drawNode)
        {
            DesignFileListResultData data = drawNode.Data;
            drawNode.IsCheck = false;

            if (data.partsFlag == 2)
            {
                drawNode.IsEnable = false;
                drawNode.NodeName = drawNode.NodeName;
                drawNode.Tip = "常规文件，不在这里提交";
            }
            else if (data.localFileIsLast)
            {
                // UserId.Equals needs a non-null UserId; a null designerUserId simply fails the
                // match.
                if (UserId.Equals(data.designerUserId))
                {
                    drawNode.IsEnable = true;
                    drawNode.IsCheck = true;
                    drawNode.Tip = "可以提交";
                    drawNode.Icon = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_LOCAL_NEW);
                }
                else
                {
                    drawNode.IsEnable = false;
                    drawNode.IsCheck = false;
                    drawNode.Tip = "别人的文件，不能提交";
                    drawNode.NodeName = drawNode.NodeName;
                }
            }
            else if (data.dwgFinishedFlag == 1)
            {
                drawNode.IsEnable = false;
                drawNode.IsCheck = false;
                drawNode.Tip = "已成品";
                drawNode.Icon = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_FINISHED);
            }
            else if (data.dwgFinishedFlag == 0)
            {
                if (UserId.Equals(data.designerUserId))
                {
                    drawNode.IsEnable = true;
                    drawNode.IsCheck = true;
                    drawNode.Tip = "可以提交";
                }
                else
                {
                    drawNode.IsEnable = false;
                    drawNode.IsCheck = false;
                    drawNode.Tip = "别人的文件，不能提交";
                    drawNode.NodeName = drawNode.NodeName;
                }
            }
            else
            {
                drawNode.IsEnable = false;
                drawNode.Tip = "错误状态，不能提交";
                drawNode.Icon = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_ERROR_FLAG);
            }
        }

        /// <summary>
        /// Sets a root node's state with the same rule order as MarkDrawsFlagandSetMessage; only
        /// dwgFinishedFlag 0 with a passed standard check and no newer local copy enables and
        /// checks the root. Disabled branches leave IsCheck as CreateTreeNodes set it, false.
        /// </summary>
        private void SetDrawNodeCanSelect(DrawsIntoFinishedProductTreeNode drawNode)
        {
            DesignFileListResultData data = drawNode.Data;

            if (data.standardCheck == false)
            {
                drawNode.IsEnable = false;
                drawNode.Tip = "未标准检查";
                drawNode.Icon = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_UN_CHECK);
            }
            else if (data.localFileIsLast)
            {
                drawNode.IsEnable = false;
                drawNode.Tip = "本地文件新，不能提交";
                drawNode.Icon = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_LOCAL_NEW);
            }
            else if (data.dwgFinishedFlag == 1)
            {
                drawNode.IsEnable = false;
                drawNode.Tip = "已成品";
                drawNode.Icon = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_FINISHED);
            }
            else if (data.dwgFinishedFlag == 2)
            {
                drawNode.IsEnable = false;
                drawNode.Tip = "已提交";
                drawNode.Icon = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_REPEAT_REQUEST);
            }
            else if (data.dwgFinishedFlag == 0)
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
                drawNode.Icon = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_DWG_ERROR_FLAG);
            }
        }
        /// <summary>
        /// Rebuilds the roots in designList order; each root starts unchecked and disabled before
        /// SetDrawNodeCanSelect decides its state.
        /// </summary>
        private void CreateTreeNodes(List<DesignFileListResultData> designList, List<DwgFileExternalRefInfo> refInfoList, List<DesignFileListResultData> dwgFileList, List<DrawsIntoFinishedProductTreeNode> treeNodesList)
        {
            treeNodesList.Clear();
            foreach (DesignFileListResultData item in designList)
            {
                DrawsIntoFinishedProductTreeNode treNode = new DrawsIntoFinishedProductTreeNode(item);
                treeNodesList.Add(treNode);

                treNode.NodeName = item.dwgFileName;
                treNode.IsCheck = false;
                treNode.IsEnable = false;
                treNode.Icon = "";
                treNode.NodeType = NodeType.StructureNode;

                SetDrawNodeCanSelect(treNode);

                // Only enabled roots get children, matching the set GetCanUploadFileDrawsList sent
                // to the reference query.
                if (treNode.IsEnable)
                {
                    AddChild(treNode, refInfoList, dwgFileList);
                }
            }
        }

        /// <summary>
        /// Adds one child per reference entry whose dwgFileDetailId equals the root's; entries
        /// whose referenced file is missing from dwgFileList are skipped. Repeated entries for one
        /// file give repeated children, which GetSelectDwgList later collapses by dwgFileId.
        /// </summary>
        private void AddChild(DrawsIntoFinishedProductTreeNode drawNode, List<DwgFileExternalRefInfo> refInfoList, List<DesignFileListResultData> dwgFileList)
        {
            if ((refInfoList == null) || (dwgFileList == null))
            {
                return;
            }
            DesignFileListResultData data = drawNode.Data;
            foreach (DwgFileExternalRefInfo item in refInfoList)
            {
                if (data.dwgFileDetailId.Equals(item.dwgFileDetailId))
                {
                    DesignFileListResultData childDwgInfo = GetDwgInfoById(item.refDwgFileId, dwgFileList);
                    if (childDwgInfo == null)
                    {
                        continue;
                    }
                    DrawsIntoFinishedProductTreeNode childNode = new DrawsIntoFinishedProductTreeNode(childDwgInfo);
                    childNode.NodeName = childDwgInfo.dwgFileName;
                    // These defaults are overwritten by SetDrawChildNodeCanSelect, which starts by
                    // clearing IsCheck.
                    childNode.IsCheck = true;
                    childNode.IsEnable = false;
                    childNode.Icon = "";
                    childNode.NodeType = NodeType.LeafNode;

                    // Children did not pass through MakeFileLatestandNeedDownloadFlag, so their
                    // localFileIsLast and bNeedDownload flags are set here before the node state
                    // reads them.
                    CheckVerandNeedDownload(childDwgInfo);

                    SetDrawChildNodeCanSelect(childNode);

                    drawNode.Nodes.Add(childNode);
                }
            }
        }

        /// <summary>
        /// 找不到时返回null，调用方必须处理。
        /// </summary>
        private DesignFileListResultData GetDwgInfoById(string dwgFileId, List<DesignFileListResultData> dwgFileList)
        {
            DesignFileListResultData childDwgInfo = null;
            foreach (DesignFileListResultData item in dwgFileList)
            {
                if (dwgFileId.Equals(item.dwgFileId))
                {
                    childDwgInfo = item;
                    break;
                }
            }
            return childDwgInfo;
        }
        /// <summary>
        /// Sends one request with the project, the package and the id pair of each file;
        /// para.fileInfo must already hold a list, since items are added to it directly.
        /// </summary>
        private void GetDwgRelateFileInfoList(List<DesignFileListResultData> fileList, ref bool bError, List<DwgFileExternalRefInfo> refInfoList, List<DesignFileListResultData> dwgFileList)
        {
            GetDwgRelateFileInfoPara para = new GetDwgRelateFileInfoPara();
            para.projectId = ProjectId;
            para.projectPacketId = PackageId;

            List<DwgIdInfo> fileInfo = para.fileInfo;
            foreach (DesignFileListResultData item in fileList)
            {
                DwgIdInfo idInfo = new DwgIdInfo();
                idInfo.dwgFileId = item.dwgFileId;
                idInfo.dwgFileDetailId = item.dwgFileDetailId;
                fileInfo.Add(idInfo);
            }

            ProjectModel projectModel = new ProjectModel();
            // The reply fills refInfoList and dwgFileList, and bError reports a failed request.
            projectModel.GetDwgFileExternalRefInfo(para, ApplicationVariable.tokenInfo.access_token, ref bError, refInfoList, dwgFileList);
        }

        /// <summary>
        /// Keeps, in source order, the items that passed the standard check, have no newer local
        /// copy and have dwgFinishedFlag 0; dataList is cleared first.
        /// </summary>
        private void GetCanUploadFileDrawsList(List<DesignFileListResultData> sourceList, List<DesignFileListResultData> dataList)
        {
            dataList.Clear();
            foreach (DesignFileListResultData item in sourceList)
            {
                if(!item.standardCheck)
                {
                    continue;
                }

                if (item.localFileIsLast)
                {
                    //本地存在则可能要上传
                    continue;
                }

                if (item.dwgFinishedFlag == 1)
                {
                    continue;
                }

                if (item.dwgFinishedFlag == 2)
                {
                    continue;
                }

                if (item.dwgFinishedFlag == 0)
                {
                    dataList.Add(item);
                }
                else
                {
                    continue;
                }


            }
        }
        /// <summary>
        /// Items that failed the standard check are skipped and keep their default download and
        /// local flags.
        /// </summary>
        private void MakeFileLatestandNeedDownloadFlag(List<DesignFileListResultData> sourceList)
        {
            foreach (DesignFileListResultData item in sourceList)
            {
                if (!item.standardCheck)
                {
                    continue ;
                }

                CheckVerandNeedDownload(item);
            }
        }

        /// <summary>
        /// Compares the local copy with the server MD5 history: an older known version sets
        /// bNeedDownload; an unknown MD5 sets localFileIsLast and clears bFinished, so the file is
        /// uploaded instead of only flagged; a match changes nothing. With no local copy a download
        /// is needed unless the item is finished. With history A, B a local B needs download and a
        /// local X counts as newer. bNeedDownload and localFileIsLast are only ever set to true
        /// here.
        /// </summary>
        private void CheckVerandNeedDownload(DesignFileListResultData dw)
        {
            string special_code = CommonUtil.objToStr(dw.specialtyCode);
            string dwgfilename = CommonUtil.objToStr(dw.dwgFileName);

            string path = CommonUtil.GetLocalDwgFilePath(dw.projectId, dw.projectPacketId, dw.projectSubitemId, special_code);
            string localfilepath = path + dwgfilename;
            if (FileUtil.IsFileExist(localfilepath))
            {
                int iCheckStatus = CheckLocalFileStatusByMd5(dw.md5History, localfilepath);
                if (iCheckStatus > 0)
                {
                    dw.bNeedDownload = true;
                }
                else if (iCheckStatus < 0)
                {
                    dw.localFileIsLast = true;
                    dw.bFinished = false;
                }
            }
            else
            {
                if (!dw.bFinished)
                {
                    dw.bNeedDownload = true;
                }
            }
        }

        /// <summary>
        /// Downloads each listed file to its local path and stores the server's reference relation,
        /// including its MD5, in the local relation store. A failed folder creation, or any
        /// exception during download or relation update, marks bDownloadSuceess false and moves on
        /// to the next file.
        /// </summary>
        private void DownLoadDrawFiles(List<DesignFileListResultData> needdownList,ref int iCurrent, int iCount)
        {
            UtilModel utilModel = new UtilModel();
            foreach (DesignFileListResultData item in needdownList)
            {
                string special_code = CommonUtil.objToStr(item.specialtyCode);
                string dwg_file_id = CommonUtil.objToStr(item.dwgFileId);
                string dwgfilename = CommonUtil.objToStr(item.dwgFileName);
                string dwgdetailid = CommonUtil.objToStr(item.dwgFileDetailId);
                string path = CommonUtil.GetLocalDwgFilePath(item.projectId, item.projectPacketId, item.projectSubitemId, special_code);
                string localfilepath = path + dwgfilename;

                // Progress advances before each attempt, so failed downloads still count as steps;
                // iCurrent is shared with submitFinished through ref.
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++iCurrent, iCount, CommonConstant.PROCESS_BAR_MAX_VALUE);
                if (FileUtil.CreateFolder(path))
                {
                    // The remote path is the server folder plus the name built from the current
                    // version and temporary version.
                    string remoteFileNmae = CommonUtil.GetServerDwgFileUrl(item.projectId, item.projectPacketId, item.projectSubitemId, special_code) + CommonUtil.GetServerDwgFileName(dwg_file_id, item.dwgFileVer, item.dwgFileTmpVer);
                    // DownloadDwgFile takes parallel arrays, so each file is sent as one-element
                    // arrays.
                    string[] remoteFile = new string[1];
                    string[] localFile = new string[1];
                    string[] fileUpdatetime = new string[1];
                    remoteFile[0] = remoteFileNmae;
                    localFile[0] = localfilepath;
                    // The server update time uses the same second-precision format as
                    // CheckLocalFileStatus.
                    fileUpdatetime[0] = item.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");

                    try
                    {
                        utilModel.DownloadDwgFile(remoteFile, localFile, fileUpdatetime);

                        List<string> fileids = new List<string>();
                        fileids.Add(dwgdetailid);
                        ProjectModel projectModel = new ProjectModel();
                        // Relations are fetched for this one detail id, and only the entry with
                        // the same dwgFileDetailId is stored.
                        List<RefMainDrawData> refresult = projectModel.GetRefRelationList(item.projectId, fileids, ApplicationVariable.tokenInfo.access_token);
                        if ((refresult != null) && (refresult.Count > 0))
                        {
                            foreach (RefMainDrawData refItem in refresult)
                            {
                                if (dwgdetailid.Equals(refItem.dwgFileDetailId))
                                {//保存的MD5只能是服务器的文件MD5，不能是本地的MD5
                                    List<RefMainDrawData> dwgRefList = new List<RefMainDrawData>();
                                    dwgRefList.Add(refItem);

                                    //刷新文件状态信息
                                    RefRelationManage.UpdateFileIdStatus(refItem);

                                    RefRelationManage refMana = new RefRelationManage();
                                    refMana.insertOrUpdateRefRelation(item.projectId, item.projectPacketId, dwgRefList);
                                    break;
                                }
                            }
                        }

                    }
                    catch
                    {
                        // Exceptions from the download or the relation update are swallowed after
                        // marking the item.
                        item.bDownloadSuceess = false;
                    }
                }
                else
                {
                    item.bDownloadSuceess = false;
                }
            }
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// bFirstActive is cleared before loading starts, so later activations, such as the one
        /// after the progress dialog closes, do not start a second load.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {

                if (bFirstActive)
                {
                    AppEvents.DoEvents();
                    bFirstActive = false;
                    ShowImage();
                    StartThreadLoadDataForInit();
                }
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Applies the header check box to the list-level bSelected flags of enabled design items;
        /// an indeterminate state changes nothing, and tree node IsCheck values are not touched.
        /// </summary>
        private void cobSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (gDesignList == null)
                    return;

                CheckBox cb = sender as CheckBox;

                if (cb.IsChecked == true)
                {
                    foreach (DesignFileListResultData item in gDesignList)
                    {
                        if (item.bEnabled)
                            item.bSelected = true;
                    }
                }
                if (cb.IsChecked == false)
                {
                    foreach (DesignFileListResultData item in gDesignList)
                        if (item.bEnabled)
                            item.bSelected = false;
                }
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Copies a root check box's value to its enabled children, except partsFlag 2 files. The
        /// check box Tag holds the node id, and only roots can be found by it; an indeterminate
        /// value counts as unchecked, since Convert.ToBoolean gives false for null.
        /// </summary>
        private void TreeCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cb = (CheckBox)sender;
                string nodeId = (string)cb.Tag;

                DrawsIntoFinishedProductTreeNode curSelectNode = GetTreeNodeByID(nodeId, gTreeNodesList);
                if (curSelectNode == null)
                {
                    return;
                }

                List<DrawsIntoFinishedProductTreeNode> childList = curSelectNode.Nodes;
                bool checkValue = Convert.ToBoolean(cb.IsChecked);
                foreach (DrawsIntoFinishedProductTreeNode item in childList)
                {
                    DesignFileListResultData data = item.Data;
                    if (data.partsFlag == 2)
                    {//常规文件暂不选中
                        continue;
                    }
                    if (!item.IsEnable)
                    {
                        continue;
                    }
                    item.IsCheck = checkValue;
                }
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Disables the buttons and tree, collects the checked nodes and splits them into finished
        /// ids and unfinished uploads. With nothing to send the controls are re-enabled at once;
        /// otherwise submitFinished runs on a worker thread while the modal progress dialog blocks
        /// here.
        /// </summary>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                this.confirmButton.IsEnabled = false;
                this.cancelButton.IsEnabled = false;
                drawsIntoFinishedProductTree.IsEnabled = false;

                List<DesignFileListResultData> designList = new List<DesignFileListResultData>();
                List<DesignFileListResultData> partList = new List<DesignFileListResultData>();

                // Checked children fill partList and checked roots fill designList.
                GetSelectDwgList(designList, partList);

                string finishedPartIds = GetFinishedIs(partList);
                string finishedDesignIds = GetFinishedIs(designList);
                List<DesignFileListResultData> uploadList = getNeedUploadList(partList, designList);

                // Closing is blocked before the worker starts and restored in the finally, after
                // the progress dialog has closed.
                bAllowClosed = false;
                if (finishedPartIds.Length > 0 || finishedDesignIds.Length > 0 || uploadList.Count > 0)
                {
                    bNeedRefresh = true;
                    try
                    {
                        object[] param = new object[4];
                        param[0] = finishedPartIds;
                        param[1] = finishedDesignIds;
                        param[2] = uploadList;

                        // Same slot order as StartThreadLoadDataForInit, so submitFinished can
                        // hand it straight to loadData; slots 0 and 1 carry the selected lists
                        // rather than the fields.
                        object[] param2 = new object[6];

                        param2[0] = partList;
                        param2[1] = designList;
                        param2[2] = this.drawsIntoFinishedProductTree;
                        param2[3] = this.gRefInfoList;
                        param2[4] = this.gDwgFileList;
                        param2[5] = this.gTreeNodesList;

                        param[3] = param2;
                        Thread td = new Thread(new ParameterizedThreadStart(submitFinished));
                        // The flag is reset before the thread starts so the dialog does not close
                        // at once; submitFinished sets it back to true in its finally.
                        CommonConstant.processBarForceCloseFlag = false;
                        td.Start(param);
                        FrmProcess frmProcess = new FrmProcess();
                        frmProcess.caption = MessageConstant.MESSAGE_I_220;
                        frmProcess.ShowDialog();
                    }
                    finally
                    {
                        // Restores the controls and closing even if starting the worker or showing
                        // the dialog throws.
                        CommonConstant.processBarForceCloseFlag = true;
                        CommonConstant.processBarCurrentValue = 0;
                        this.confirmButton.IsEnabled = true;
                        this.cancelButton.IsEnabled = true;
                        bAllowClosed = true;
                        drawsIntoFinishedProductTree.IsEnabled = true;
                    }
                }
                else
                {
                    this.confirmButton.IsEnabled = true;
                    this.cancelButton.IsEnabled = true;
                    bAllowClosed = true;
                    drawsIntoFinishedProductTree.IsEnabled = true;
                }
            }
            catch (System.Net.WebException ex3)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex3));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        #endregion
    }
}
