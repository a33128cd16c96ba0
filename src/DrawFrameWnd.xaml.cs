/*
 * Runs a WPF dialog inside AutoCAD where the user picks a drawing-frame template from a list
 * fetched from a server, fills in its attribute values, chooses scale, angle and target space, and
 * then queues an AutoCAD command to insert it. When the window initializes, it loads the frame
 * list and the recently used names from an INI file. If the current drawing has an open-file
 * record, it also fetches that drawing's attribute data. It then starts a worker thread that
 * downloads missing or MD5-mismatched DWG files while a modal progress form runs; the two share
 * static progress values in CommonConstant. Selecting a list item rebuilds the attribute panel,
 * and confirming stores a CurrentLayoutSettings in mCurrentDrawFrameSettings before sending the
 * command string. Closing the window writes up to 15 recent names back to the INI file, and
 * picking a block reference in the drawing copies its attribute values into the panel.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TorraLix
{
    #region 图框表格设置窗口

    /// <summary>
    /// 操作图框表格窗口业务逻辑
    /// </summary>
    public partial class DrawFrameWnd : Window
    {
        #region 变量

        /// <summary>
        /// Holds the full server list loaded in InitData, and every filtered view is derived from
        /// it. The worker thread receives this same list object and writes dramFrameLocalPath onto
        /// its DrawFrame items, which confirmButton_Click reads later.
        /// </summary>
        private List<DrawFrame> drawFrameList = null; //需要显示的列表
        /// <summary>
        /// Ordered most recent first, because AddRecentDrawFrame inserts at index 0. It stays null
        /// until the INI file supplies names or the first confirm adds one, and while it is null
        /// the recent view shows nothing.
        /// </summary>
        private List<string> RecentUsedFrameNames = null; //最近使用的图框名称列表

        /// <summary>
        /// 当前选中的图框表格项
        /// </summary>
        public DrawFrame CurrentDrawFrame = null;

        /// <summary>
        /// 是否插入到模型空间
        /// </summary>
        private bool InsertTntoModelSpace
        {
            // IsChecked is a nullable bool, so this cast assumes the radio button never reports an
            // indeterminate state; InitData checks rbtnInsert2Model so it starts as true.
            get { return (bool)rbtnInsert2Model.IsChecked; }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 项目信息数据
        /// </summary>
        public ProjectInfoInMainpage ProjectInfo { get; set; }

        #endregion

        #region 事件处理

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Initialized(object sender, EventArgs e)
        {
            // The steps run in a fixed order: list and controls first, then per-drawing attribute
            // data, then the blocking download pass.
            try
            {
                // InitData must run first, because the download thread and the recent view both
                // read drawFrameList and RecentUsedFrameNames, which it fills.
                InitData();

                string localPath = CADUtil.getCurrentFileLocalPath();
                // Looks up the open-file record for the active drawing. Attribute data is fetched
                // by its packet, subitem and specialty only when a record exists; otherwise
                // drawFrameAttrDateForCurrentDrawList stays null and is handed to each attribute
                // panel as null.
                OpenFileInfo openFileinfo = ApplicationVariable.openFileManage.GetOpenFileInfoByFileName(CADUtil.getCurrentFileLocalPath());

                if (openFileinfo != null)
                {
                    DrawFrameModel model = new DrawFrameModel();
                    drawFrameAttrDateForCurrentDrawList = model.getDrawFrameAttrData(openFileinfo.packetID, openFileinfo.subitemId, openFileinfo.specialtyCode, ApplicationVariable.tokenInfo.access_token);
                }

                // With an empty or missing list, no thread starts and no progress form appears;
                // the finally block still resets the shared progress state.
                if (this.drawFrameList != null && this.drawFrameList.Count() > 0)
                {
                    // ParameterizedThreadStart passes a single object, so the list is wrapped in
                    // an array, and ThreadForGetNewestDrawFrame unpacks element 0.
                    object[] obj = new object[1];
                    obj[0] = this.drawFrameList;

                    //创建一个新线程，并设置相应线程有一个object型的参数
                    System.Threading.Thread childthread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(ThreadForGetNewestDrawFrame));
                    // The thread starts before the modal form is shown. ShowDialog blocks this
                    // handler while the worker reports through
                    // CommonConstant.processBarCurrentValue, which it sets to
                    // PROCESS_BAR_MAX_VALUE after the last item.
                    childthread.Start(obj);
                    // Cleared just before the dialog opens, and set back to true in finally
                    // whatever the outcome.
                    CommonConstant.processBarForceCloseFlag = false;
                    FrmProcess frm = new FrmProcess();
                    frm.caption = MessageConstant.MESSAGE_I_120;
                    frm.ShowDialog();
                }

            }
            catch (System.Net.WebException webError)
            {
                // Network errors are wrapped in BaseException before export and other errors are
                // exported as they are; the handlers below follow the same pattern, so failures
                // are reported instead of propagating out of event handlers.
                ExceptionUtil.ExceptionExport(new BaseException(webError));
            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
            finally
            {
                // Runs even when loading or downloading fails, so the static progress flag and
                // value do not carry over to the next progress dialog.
                CommonConstant.processBarForceCloseFlag = true;
                CommonConstant.processBarCurrentValue = 0;

            }
        }

        /// <summary>
        /// 获取最近打开的图框表格名称列表
        /// </summary>
        private void LoadRcentedUsedDrawFramesFromIni()
        {
            // Walks up from the application path with GetParent and then Parent;
            // WriteRcentUsedDrawFramesToIni builds the same path, so reads and writes target the
            // same file.
            string iniFilePath = System.IO.Directory.GetParent(FileUtil.ToRealDirectory(CommonUtil.GetApplicationPath())).Parent.FullName;
            
            string workDir = FileUtil.ToRealDirectory(iniFilePath) + CommonConstant.CONFIGFOLD + "\\"+ CommonConstant.CONFIGNAME;

            // If the config file is missing, RecentUsedFrameNames stays null.
            if (!System.IO.File.Exists(workDir))
                return;

            string section = CommonConstant.RECENTDRAWFRAMES_SECTION;
            string countStr = IniUtil.ReadValue(section, "Count", workDir);

            // A missing or empty Count key also leaves the list null rather than empty.
            if (string.IsNullOrEmpty(countStr))
                return;

            // A non-numeric Count makes int.Parse throw, and the exception travels through
            // InitData to Window_Initialized's catch, so no download pass runs.
            int count = int.Parse(countStr);
            RecentUsedFrameNames = new List<string>();
            // Keys are numbered from zero: Count=3 reads frame0, frame1 and frame2, in that order,
            // which keeps most-recent-first ordering.
            for (int i = 0; i < count; i++)
                RecentUsedFrameNames.Add(IniUtil.ReadValue(section, "frame" + i.ToString(), workDir));
        }

        /// <summary>
        /// Saving happens on every close, including the close triggered by the cancel button.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                WriteRcentUsedDrawFramesToIni();

            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));

            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
        }

        /// <summary>
        /// 向配置文件写入缓存
        /// </summary>
        private void WriteRcentUsedDrawFramesToIni()
        {
            // With nothing to save, the INI file is left untouched, so names written earlier
            // remain.
            if (RecentUsedFrameNames == null || RecentUsedFrameNames.Count == 0)
                return;

            string iniFilePath = System.IO.Directory.GetParent(FileUtil.ToRealDirectory(CommonUtil.GetApplicationPath())).Parent.FullName;
            string workDir = FileUtil.ToRealDirectory(iniFilePath) + CommonConstant.CONFIGFOLD +"\\"+ CommonConstant.CONFIGNAME;

            // Only writes into an existing config file and never creates one.
            if (!System.IO.File.Exists(workDir))
                return;

            string section = CommonConstant.RECENTDRAWFRAMES_SECTION;
            // The in-memory list can grow without limit during a session, but at most 15 names are
            // saved. For example, 20 names write Count=15 and frame0 to frame14; older keys beyond
            // that stay in the file but are never read, because reading stops at Count.
            int count = Math.Min(15, RecentUsedFrameNames.Count);

            IniUtil.WriteValue(section, "Count", count.ToString(), workDir);
            for (int i = 0; i < count; i++)
                IniUtil.WriteValue(section, "frame" + i.ToString(), RecentUsedFrameNames[i], workDir);
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without an active AutoCAD document, the click does nothing.
                if (!AcDocumentTools.HasActiveAcDoc())
                    return;

                DrawFrame selectItem = (DrawFrame)this.drawFramelistView.SelectedItem;

                // Without a selection, a warning is shown and the buttons are never disabled.
                if (selectItem == null)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    return;
                }

                // Both buttons are disabled while files download and settings are built; finally
                // re-enables them on every later path, including the early return when attHash is
                // null.
                confirmButton.IsEnabled = false;
                cancelButton.IsEnabled = false;

                //如果本地没有图框表格文件，从服务器端下载
                if (!FileUtil.IsFileExist(selectItem.dramFrameLocalPath))
                    DownLoadDrawFrameDwgFile(selectItem);

                // The attribute values come from the panel built for the current selection; a null
                // result aborts before any command is sent.
                Hashtable attHash = attUC.getDrawframeAtts();
               

                if (attHash == null)
                    return;

                // Reads the angle and scale controls into mRotateAngle and mInsertScale so the
                // settings below pick up the current UI values.
                GetCurAngle();
                GetCurScale();

                // The path, block name and paper size come from CurrentDrawFrame, which
                // drawFramelistView_SelectionChanged assigns when the selected item has a
                // non-empty drawframeFileName. InsertPoint uses mInsertPoint, initialised to
                // Point3d.Origin.
                mCurrentDrawFrameSettings = new CurrentLayoutSettings()
                {
                    DramFrameLocalPath = CurrentDrawFrame.dramFrameLocalPath,
                    DrawframeBlockName = CurrentDrawFrame.drawframeFileName,
                    PaperSizeName = CurrentDrawFrame.drawSize,

                    InsertPoint = mInsertPoint,
                    Scale = mInsertScale,
                    InsertAngel = mRotateAngle,

                    AttHashtable = attHash
                };

                Document activeDoc = Application.DocumentManager.MdiActiveDocument;
                // The trailing space acts as Enter in AutoCAD's command line, so the command runs
                // as soon as the string is processed.
                string cmd = InsertTntoModelSpace ? "InsertDrawFrameToModelSpace " : "InsertDrawFrameToPaperSpace ";
                // SendStringToExecute queues the string, and AutoCAD runs it after this handler
                // returns, so the settings field must already be filled here.
                activeDoc.SendStringToExecute(cmd, true, false, true);
                // The frame is recorded as recent only after the command has been queued; an
                // exception earlier skips this.
                AddRecentDrawFrame();
            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));
            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
            finally
            {
                confirmButton.IsEnabled = true;
                cancelButton.IsEnabled = true;
            }

        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises Window_Closing, which saves the recent-frame names.
            this.Close();
        }

        /// <summary>
        /// 获取图框填充内容
        /// </summary>
        /// <param name="attributeList"></param>
        /// <returns></returns>
        public Hashtable getDrawframeAttrInputContent(List<DrawframeAttribute> attributeList)
        {
            try
            {
                
                // Maps each attribute name to the value of the input control whose Tag equals that
                // name.
                Hashtable drawFrameAttrNameAndContentMap = new Hashtable();
                // Each child of attUC is cast to StackPanel, and only panels with exactly two
                // children are examined, with the input control at index 1. A child of any other
                // type throws, and the method returns null.
                UIElementCollection itemsControl = attUC.Children;
                foreach (DrawframeAttribute attribute in attributeList)
                {
                    string attrName = attribute.drawframeAttributeName;
                    Object attrValue = null;
                    // Every panel is scanned for every attribute. If several controls carry the
                    // same Tag, the last match wins; if none match, the value stays null.
                    foreach (UIElement item in itemsControl)
                    {
                        StackPanel stackPanel = (StackPanel)item;
                        if(stackPanel.Children.Count==2)
                        {
                            UIElement element = stackPanel.Children[1];
                            // The match is on the exact runtime type name, so a subclass of
                            // TextBox or ComboBox would not be recognised.
                            if (element.GetType().Name.Equals("TextBox"))
                            {
                                TextBox textBox = (TextBox)element;
                                string attValue = CommonUtil.objToStr(textBox.Tag);
                                if (attValue.Equals(attrName))
                                    attrValue = textBox.Text;

                            }
                            else if(element.GetType().Name.Equals("ComboBox"))
                            {
                                ComboBox comboBox = (ComboBox)element;
                                string attValue = CommonUtil.objToStr(comboBox.Tag);
                                if (attValue.Equals(attrName))
                                    attrValue = comboBox.SelectedItem;
                                    
                            }
                        }
                    }
                    // Duplicate attribute names keep only the first entry. For example, the names
                    // A, A, B give a table with two keys.
                    if(!drawFrameAttrNameAndContentMap.ContainsKey(attrName))
                        drawFrameAttrNameAndContentMap.Add(attrName, attrValue);
                }
                return drawFrameAttrNameAndContentMap;
            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));
                // Callers must handle a null result, which means an exception was exported.
                return null;
            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
                return null;
            }
        }

        /// <summary>
        /// 线程 获取服务器上最新的图框表格文件
        /// </summary>
        /// <param name="obj"></param>
        private void ThreadForGetNewestDrawFrame(object obj)
        {
            // Starts from an empty list, so a missing or malformed argument skips the loop but
            // still drives progress to the maximum.
            List<DrawFrame> drawFrameList = new List<DrawFrame>();
            object[] objs = (object[])obj;
            if (objs != null && objs.Count() > 0 && objs[0] != null)
            {
                drawFrameList = (List<DrawFrame>)objs[0];
            }
            int i = 0;
            foreach (DrawFrame drawFrame in drawFrameList)
            {
                // The local file is named after drawframeFileName while the server URL uses
                // drawframeFileId, so the two paths need not share a base name.
                string dramFrameOfLocalPath = CommonUtil.GetLocalStandardDrawFramePath() + drawFrame.drawframeFileName + ".dwg";
                string dramFrameOfServerPath = CommonUtil.GetServerStandardDrawFrameUrl() + drawFrame.drawframeFileId + ".dwg";

                // Written onto the shared DrawFrame object so confirmButton_Click and
                // DownLoadDrawFrameDwgFile know where the file lives.
                drawFrame.dramFrameLocalPath = dramFrameOfLocalPath;
                string[] downUrl = { dramFrameOfServerPath };
                string[] saveFile = { dramFrameOfLocalPath };
                //日期主要用于改图的时候，文件名一样，为了让本地文件更新，每次需要重新下载。
                string[] createDates = new string[] { CommonUtil.objToStr(drawFrame.createTime) };
                UtilModel utilM = new UtilModel();
                // A missing local file is downloaded. An existing one is downloaded again only
                // when its MD5 differs from the server's value. In both cases the download is
                // skipped if the folder cannot be created.
                if (!FileUtil.IsFileExist(dramFrameOfLocalPath) )
                {
                    if (FileUtil.CreateFolder(CommonUtil.GetLocalStandardDrawFramePath()))
                    {
                        utilM.DownloadDwgFile(downUrl, saveFile, createDates);
                    }
                    // Progress is computed from the zero-based index i before it is incremented,
                    // over the total item count.
                    CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(i, drawFrameList.Count(), CommonConstant.PROCESS_BAR_MAX_VALUE);

                }
                else
                {
                      // checkMD5 also returns false when no hash can be computed for the file,
                      // which forces a new download.
                      bool isValid = checkMD5(dramFrameOfLocalPath, CommonUtil.objToStr(drawFrame.md5));
                      if(!isValid)
                    {
                        if (FileUtil.CreateFolder(CommonUtil.GetLocalStandardDrawFramePath()))
                        {
                            utilM.DownloadDwgFile(downUrl, saveFile, createDates);
                        }
                    }
                        CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(i, drawFrameList.Count(), CommonConstant.PROCESS_BAR_MAX_VALUE);

                    }

                i++;

            }
            // Set after the loop so the progress form sees completion even when some items were
            // skipped.
            CommonConstant.processBarCurrentValue = CommonConstant.PROCESS_BAR_MAX_VALUE;
        }

        /// <summary>
        /// 选中图框表格列表中项目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void drawFramelistView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DrawFrame item = (DrawFrame)this.drawFramelistView.SelectedItem;

                // Items with a null or empty file name are ignored, leaving the current panel and
                // CurrentDrawFrame unchanged.
                if (item != null && item.drawframeFileName != null && !item.drawframeFileName.Equals(""))
                {
                    //加载用户信息等表格标题
                    drawFrameNameLabel.Content = item.drawframeFileName;
                    //清空表格属性信息
                    drawFrameAttributeDataPanel.Children.Clear();
                    //加载当前用户信息
                    showDrawframeAttributeContent(item.attributeList, drawFrameAttrDateForCurrentDrawList);

                    // Assigned only after the new panel has been built; if building it throws,
                    // CurrentDrawFrame keeps the previous item.
                    CurrentDrawFrame = item;
                }
            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));

            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
        }

        /// <summary>
        /// 设置所绘图纸属性和标准图框内容
        /// </summary>
        /// <param name="attributeList"></param>
        /// <param name="drawFrameAttrDateList"></param>
        private void showDrawframeAttributeContent(List<DrawframeAttribute> attributeList,List<DrawFrameAttrDataForDwgFile> drawFrameAttrDateList)
        {
            // Each selection replaces the attribute panel, so values typed for a previous frame
            // are not carried over.
            attUC = null;
            attUC = new DrawFrameAttPanelUC(ProjectInfo, attributeList, drawFrameAttrDateForCurrentDrawList);
            // Seeds the panel's scale from the combo box; later changes reach it through
            // cobScale_SelectionChanged.
            attUC.Scale = cobScale.Text;
            drawFrameAttributeDataPanel.Children.Add(attUC);

        }

        /// <summary>
        /// 获取图框表格List
        /// </summary>
        /// <returns></returns>
        private List<DrawFrame> getDrawFrameList()
        {
            DrawFrameModel model = new DrawFrameModel();
            // Fetches frames with their attribute lists using the session access token; a failure
            // here surfaces in Window_Initialized's catch.
            return model.getDrawFrameAndAttributeList(ApplicationVariable.tokenInfo.access_token, false);
        }

        /// <summary>
        /// 设置要显示的图框列表
        /// </summary>
        /// <returns></returns>
        private List<DrawFrame> showDrawFrameList()
        {
            // Where is lazy, so the filtered view re-reads drawFrameList each time the list view
            // enumerates it. The kRecent type leaves ItemsSource as it is.
            if (mDrawFrameType == DrawFrameType.kFormal)
                drawFramelistView.ItemsSource = drawFrameList.Where(a => a.drawframeFileName.StartsWith(CommonConstant.DRAW_FORMALVIEW_KEY));
            if (mDrawFrameType == DrawFrameType.kSmall)
                drawFramelistView.ItemsSource = drawFrameList.Where(a => a.drawframeFileName.StartsWith(CommonConstant.DRAW_INFORMAL_LIST_KEY));

            drawFrameNameLabel.Content = "";
            // Returns the unfiltered list, not the filtered view.
            return drawFrameList;
        }

        /// <summary>
        /// 验证md5值
        /// </summary>
        /// <param name="localfile"></param>
        /// <param name="md5"></param>
        /// <returns></returns>
        private bool checkMD5(string localfile, string md5)
        {

            bool flag = false;
            string localFileMd5 = FileUtil.GetFileMD5(localfile);
            // The comparison is ordinal and case-sensitive, so the server hash and the local hash
            // must use the same hex letter case to match.
            if (localFileMd5 != null && localFileMd5.Equals(md5))
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 切换不同的图框列表类型
        /// </summary>
        private void RefreshDrawFrameList()
        {
            // Without a loaded list, the view is left as it was rather than cleared.
            if (drawFrameList == null || drawFrameList.Count == 0)
                return;

            // Clearing first means a recent view with no stored names ends up empty instead of
            // showing the previous filter.
            drawFramelistView.ItemsSource = null;

            switch (mDrawFrameType)
            {
                case DrawFrameType.kRecent:
                    if (RecentUsedFrameNames != null)
                    {
                        List<DrawFrame> recentFrames = new List<DrawFrame>();

                        // The result follows RecentUsedFrameNames order, most recent first. Stored
                        // names absent from the server list are dropped, and a name shared by
                        // several server entries adds each of them.
                        foreach (string name in RecentUsedFrameNames)
                            recentFrames.AddRange(drawFrameList.Where(a => a.drawframeFileName == name));
                        drawFramelistView.ItemsSource = recentFrames;
                    }
                    break;
                case DrawFrameType.kFormal:
                    drawFramelistView.ItemsSource = drawFrameList.Where(a => a.drawframeFileName.StartsWith(CommonConstant.DRAW_FORMALVIEW_KEY));
                    break;
                case DrawFrameType.kSmall:
                    drawFramelistView.ItemsSource = drawFrameList.Where(a => a.drawframeFileName.StartsWith(CommonConstant.DRAW_INFORMAL_LIST_KEY));
                    break;
                default:
                    break;
            }

            // Only the title label is cleared; the attribute panel and CurrentDrawFrame still
            // refer to the last selection.
            drawFrameNameLabel.Content = "";
        }

        #endregion

        #region 变量

        /// <summary>
        /// Attribute data stored for the active drawing; it stays null when the drawing has no
        /// open-file record.
        /// </summary>
        private List<DrawFrameAttrDataForDwgFile> drawFrameAttrDateForCurrentDrawList = null;

        /// <summary>
        /// Filled by confirmButton_Click right before the insert command string is sent.
        /// </summary>
        public CurrentLayoutSettings mCurrentDrawFrameSettings;

        /// <summary>
        /// Stays null until the first valid selection and is replaced on each later one.
        /// </summary>
        private DrawFrameAttPanelUC attUC;
        /// <summary>
        /// Static, so every instance of this window shares it; InitData checks rbtnRecent on each
        /// open, which sets it back to kRecent through the Checked handler.
        /// </summary>
        private static DrawFrameType mDrawFrameType = DrawFrameType.kRecent;

        /// <summary>
        /// Kept between picks, so a failed or empty pick leaves the previous values available for
        /// pasting.
        /// </summary>
        private Dictionary<string, string> mPickedAttsDict = null; //拾取到的属性块属性
        private Point3d mInsertPoint = Point3d.Origin; //插入点
        private Scale3d mInsertScale = new Scale3d(1.0); //插入比例
        /// <summary>
        /// Stored in radians; GetCurAngle converts the degrees typed in cobAngle.
        /// </summary>
        private double mRotateAngle = 0.0; //旋转角度（弧度）

        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        public DrawFrameWnd()
        {
            try
            {
                
                // Exceptions from loading the XAML are exported instead of thrown, so construction
                // always returns a window.
                InitializeComponent();

            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));
            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
        }

        private void InitData()
        {
            // A network call; its exceptions reach Window_Initialized's catch before any control
            // below is set.
            drawFrameList = getDrawFrameList();
            LoadRcentedUsedDrawFramesFromIni();
            // Must follow the two loads above, because checking this radio button runs
            // rbtnRecent_Checked, which filters drawFrameList by RecentUsedFrameNames.
            rbtnRecent.IsChecked = true;

            //初始化比例和角度下拉列表
            cobScale.ItemsSource = CommonConstant.ScaleDict.Keys;
            // Selects the first key in the dictionary's enumeration order.
            cobScale.SelectedIndex = 0;

            // "0" is the only preset angle; GetCurAngle parses whatever text the combo box holds.
            cobAngle.Items.Add("0");
            cobAngle.SelectedIndex = 0;

            // Model space is the default insertion target, so the scale combo starts enabled.
            rbtnInsert2Model.IsChecked = true;
        }

        /// <summary>
        /// 下载图框表格Dwg格式文件
        /// </summary>
        /// <param name="selectItem"></param>
        private void DownLoadDrawFrameDwgFile(DrawFrame selectItem)
        {
            // 获取服务器上标准图框表格的url
            string drawFrameUrl = CommonUtil.GetServerStandardDrawFrameUrl() + selectItem.drawframeFileId + ".dwg";
            // Built the same way as in ThreadForGetNewestDrawFrame, but with no MD5 check, because
            // it is called only when the local file is missing.
            string[] downUrl = { drawFrameUrl };

            // 获取本地指定图框表格本地存储路径
            string[] saveFile = { selectItem.dramFrameLocalPath };
            //日期主要用于改图的时候，文件名一样，为了让本地文件更新，每次需要重新下载。
            string[] createTimes = new string[] { selectItem.createTime };

            // 创建本地存储图框表格的文件夹
            if (FileUtil.CreateFolder(CommonUtil.GetLocalStandardDrawFramePath()))
            {
                // 下载图框表格并存储到本地
                UtilModel utilM = new UtilModel();
                // Nothing is downloaded when CreateFolder returns false; confirm then goes on with
                // whatever file exists at the local path.
                utilM.DownloadDwgFile(downUrl, saveFile,createTimes);

            }
        }

        /// <summary>
        /// 拾取属性块
        /// </summary>
        /// <returns></returns>
        private bool PickAtts()
        {
            if (!AcDocumentTools.HasActiveAcDoc())
                return false;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor myEditor = doc.Editor;
            // Prompts for a single entity in the drawing and accepts only block references.
            PromptEntityOptions promptEntityOptions2 = new PromptEntityOptions(MessageConstant.MESSAGE_I_259);
            // AutoCAD requires the reject message to be set before AddAllowedClass, or the call
            // throws.
            promptEntityOptions2.SetRejectMessage(MessageConstant.MESSAGE_I_260);
            // Passing false for exactMatch also accepts classes derived from BlockReference.
            promptEntityOptions2.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult per= myEditor.GetEntity(promptEntityOptions2);
            // Cancelling or any non-OK result returns false, so btnPickAtt_Click skips pasting.
            if (per.Status != PromptStatus.OK)
                return false;

            // The attribute read runs inside an open transaction, which is committed once reading
            // ends.
            using (Transaction myT = db.TransactionManager.StartTransaction())
            {
                Dictionary<string, string> attsDict = BlockTools.GetAttributesInBlockReference(per.ObjectId);
                // A block without attributes keeps the earlier dictionary but still returns true,
                // so the paste then uses older values or shows the empty alert.
                if (attsDict != null && attsDict.Count > 0)
                {
                    // Copied so later changes to the helper's dictionary do not affect the stored
                    // snapshot.
                    mPickedAttsDict = new Dictionary<string, string>(attsDict);
                }
                myT.Commit();
            }
            return true;
        }

        /// <summary>
        /// 属性快照
        /// </summary>
        private void PasteAtts()
        {
            // With no snapshot, an AutoCAD alert is shown and nothing changes.
            if(mPickedAttsDict == null || mPickedAttsDict.Count == 0)
            {
                Application.ShowAlertDialog(MessageConstant.MESSAGE_I_037);
                return;
            }

            // Without a selected frame, there is no panel to paste into.
            if (attUC == null)
                return;

            attUC.PasteAttributeValue(mPickedAttsDict);

            // Keeps the combo box consistent with a scale pasted into the panel, but only when
            // that value is one of the combo's items.
            if (cobScale.Items.Contains(attUC.Scale))
                cobScale.SelectedItem = attUC.Scale;
        }

        /// <summary>
        /// 刷新属性快照
        /// </summary>
        /// <param name="attDict"></param>
        public void SetAttPickDict(Dictionary<string, string> attDict)
        {
            // A null or empty dictionary leaves both the snapshot and the button unchanged.
            if (attDict == null || attDict.Count == 0)
                return;

            // Copied so the caller's dictionary can change later without affecting the snapshot.
            mPickedAttsDict = new Dictionary<string, string>(attDict);

            // Enables picking and pasting once a snapshot exists.
            btnPickAtt.IsEnabled = true;
        }

        /// <summary>
        /// 拾取成功后，重新赋值控件属性
        /// </summary>
        private void ModifyAttributeValue()
        {
            // Matches each input control's Tag against the picked attribute names, in the same
            // two-child panel layout as getDrawframeAttrInputContent.
            UIElementCollection itemsControl = drawFrameAttributeDataPanel.Children;
            foreach (UIElement item in itemsControl)
            {
                StackPanel stackPanel = (StackPanel)item;
                if (stackPanel.Children.Count == 2)
                {
                    UIElement element = stackPanel.Children[1];
                    if (element.GetType().Name.Equals("TextBox"))
                    {
                        TextBox textBox = (TextBox)element;
                        // Tag.ToString() throws on a control whose Tag is null.
                        if (mPickedAttsDict.Keys.Contains(textBox.Tag.ToString()))
                        {
                            textBox.Text = mPickedAttsDict[textBox.Tag.ToString()];
                            // A picked "比例" attribute also selects the matching scale in cobScale,
                            // when that value is one of its items.
                            if (textBox.Tag.ToString() == "比例")
                            {
                                if (cobScale.Items.Contains(textBox.Text))
                                    cobScale.SelectedItem = mPickedAttsDict[textBox.Tag.ToString()];
                            }
                        }
                    }


                    if (element.GetType().Name.Equals("ComboBox"))
                    {
                        ComboBox comboBox = (ComboBox)element;
                        if (mPickedAttsDict.Keys.Contains(comboBox.Tag.ToString()))
                        {
                            // ComboBox values are not matched against existing users. Each call
                            // appends a new SignatureUser carrying only the display name to the
                            // bound list and selects it, so repeated calls add repeated entries.
                            SignatureUser sig = new SignatureUser();
                            // 先获取CAD图框中属性的值，再根据属性的值构建一个新的 下拉框里的值Combox之所以要重新构建，是由于不喜欢把属性和ID绑在一起
                            string resolvedUserName = mPickedAttsDict[comboBox.Tag.ToString()];
                            sig.userDisplayName = resolvedUserName;
                            // The cast expects the ItemsSource to be a List<SignatureUser>; any
                            // other source type throws.
                            List<SignatureUser> userList = (List<SignatureUser>)comboBox.ItemsSource;
                            userList.Add(sig);
                            comboBox.ItemsSource = userList;
                            comboBox.SelectedItem = sig;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将当前图框加入最近使用列表
        /// </summary>
        private void AddRecentDrawFrame()
        {
            if (RecentUsedFrameNames == null)
                RecentUsedFrameNames = new List<string>();

            // Moves the name to the front. For example, [B, A, C] becomes [A, B, C] after
            // confirming A, so no name appears twice.
            string frameName = CurrentDrawFrame.drawframeFileName;
            if (RecentUsedFrameNames.Contains(frameName))
                RecentUsedFrameNames.Remove(frameName);

            RecentUsedFrameNames.Insert(0, frameName);
        }

        /// <summary>
        /// 获取当前选择的比例
        /// </summary>
        private void GetCurScale()
        {
            string scaleText = cobScale.Text.Trim();
            // Unknown text leaves mInsertScale at its previous value, which is 1.0 before any
            // change.
            if (CommonConstant.ScaleDict.Keys.Contains(scaleText))
                mInsertScale = CommonConstant.ScaleDict[scaleText];
        }

        /// <summary>
        /// 获取当前输入的角度
        /// </summary>
        private void GetCurAngle()
        {
            string angleText = cobAngle.Text.Trim();
            double angle;
            // Unparseable text leaves angle at 0, so the rotation becomes zero; parsing uses the
            // current culture.
            double.TryParse(angleText, out angle);
            mRotateAngle = CommonUtil.Degree2Randian(angle);
        }

        /// <summary>
        /// 界面切换拾取或粘贴属性块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPickAtt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window is hidden so the user can select a block in the drawing; finally
                // shows it again after success, cancellation or error.
                this.Hide();
                if (PickAtts())
                {
                    PasteAtts();
                }
            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));

            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
            finally
            {
                this.Show();
            }
        }

        /// <summary>
        /// 插入到布局
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnInsert2Layout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Layout insertion fixes the scale at 1:1. SelectedItem changes only if "1:1" is
                // one of the combo's items, and disabling stops the user from changing it.
                cobScale.SelectedItem = "1:1";
                cobScale.IsEnabled = false;
            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));

            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
        }

        /// <summary>
        /// 插入到模型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnInsert2Model_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Re-enables the combo but keeps whatever scale the layout option set.
                cobScale.IsEnabled = true;
            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));

            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
        }

        /// <summary>
        /// 比例值改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cobScale_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (attUC != null)
                {
                    // Passes the new scale to the attribute panel. If SelectedItem is null,
                    // ToString throws, and the error is exported without updating the panel.
                    attUC.Scale = ((ComboBox)sender).SelectedItem.ToString();
                }
            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));

            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
        }

        /// <summary>
        /// 粘贴属性块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCopyAtts_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pastes the last picked snapshot without prompting for a new block.
                PasteAtts();
            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));

            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
        }

        /// <summary>
        /// 显示最近使用的图框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnRecent_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rb = sender as RadioButton;

                // The handler runs only for a checked button, and the guard skips any other state.
                if (rb.IsChecked == true)
                {
                    // The static type must be set before RefreshDrawFrameList, which switches on
                    // it.
                    mDrawFrameType = DrawFrameType.kRecent;
                    RefreshDrawFrameList();
                }
            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));

            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
        }

        /// <summary>
        /// 显示正式图框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnFormal_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rb = sender as RadioButton;

                if (rb.IsChecked == true)
                {
                    // The static type must be set before RefreshDrawFrameList, which switches on
                    // it.
                    mDrawFrameType = DrawFrameType.kFormal;
                    RefreshDrawFrameList();
                }
            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));
            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
        }

        /// <summary>
        /// 显示小图框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtSmall_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rb = sender as RadioButton;

                if (rb.IsChecked == true)
                {
                    // The static type must be set before RefreshDrawFrameList, which switches on
                    // it.
                    mDrawFrameType = DrawFrameType.kSmall;
                    RefreshDrawFrameList();
                }
                    
            }
            catch (System.Net.WebException webError)
            {
                ExceptionUtil.ExceptionExport(new BaseException(webError));
            }
            catch (Exception err)
            {
                ExceptionUtil.ExceptionExport(err);
            }
        }
    }

    #endregion
}
