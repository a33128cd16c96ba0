/*
 * Manages the list of standard drawing frames: it lists them with their attributes, deletes the
 * selected one by name, and adds a new one from a .dwg file. Adding closes this window and reads
 * attributes from the file. It then starts a worker thread that gets a new key id, uploads the
 * file as that id plus ".dwg", and updates the frame record. Meanwhile FrmProcess is shown
 * modally, and the worker reports through the static CommonConstant progress value and force-close
 * flag. A fresh instance of this window is then opened. A successful upload records its name in
 * ApplicationVariable.lastUploadDrawFrameName, which showDrawFrameList uses to preselect that
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;

namespace TorraLix
{
    /// <summary>
    /// StandradDrawFrameWnd.xaml 的交互逻辑
    /// </summary>
    public partial class StandradDrawFrameWnd : Window
    {
        /// <summary>
        /// Last list fetched by GetDrawFrameList; it is null until the first fetch and is replaced
        /// on every refetch.
        /// </summary>
        private List<DrawFrame> allDrawFrameList;
        /// <summary>
        /// 获取图框列表
        /// </summary>
        /// <returns></returns>
        private List<DrawFrame> GetDrawFrameList()
        {
            DrawFrameModel model = new DrawFrameModel();
            // Every call goes to the server with the current access token; the result is both
            // returned and cached.
            List<DrawFrame> list = model.getDrawFrameAndAttributeList(ApplicationVariable.tokenInfo.access_token, false);
            allDrawFrameList = list;
            return list;
        }
        /// <summary>
        /// 显示图框列表
        /// </summary>
        private void showDrawFrameList()
        {
            // Refetches and rebinds, then clears the name label and attribute grid.
            // drawFramelistView_SelectionChanged fills them again once the selection below is set.
            List<DrawFrame> list = GetDrawFrameList();
            drawFramelistView.ItemsSource = list;
            drawFrameNameLabel.Content = "";
            drawFrameAttributeDataGrid.ItemsSource = null;
            ///默认显示最近上传的图集
            if (ApplicationVariable.lastUploadDrawFrameName.Equals(""))
            {
                drawFramelistView.SelectedIndex = 0;
                return;
            }
            // Matching trims both sides, so a recorded "A3 " selects an entry "A3". FindIndex
            // gives the first match or -1, and -1 falls back to index 0.
            int index = list.FindIndex(a => a.drawframeFileName.Trim().Equals(ApplicationVariable.lastUploadDrawFrameName.Trim()));
            if (index >= 0)
            {
                drawFramelistView.SelectedIndex = index;
            }
            else
            {
                drawFramelistView.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 检查指点的图框名称是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool checkDrawFrameNameExist(string name)
        {
            // Names are compared after trimming, so " A " and "A" count as the same name. An empty
            // cache gives false; a list that failed to load is fetched again.
            bool result = false;
            // Equals here is case-sensitive, so "a3" and "A3" differ. The loop does not stop
            // early; any match makes the result true.
            foreach (DrawFrame frame in allDrawFrameList ?? GetDrawFrameList())
            {
                if (name.Trim().Equals(frame.drawframeFileName.Trim()))
                {
                    result = true;
                }
            }
            return result;
        }

        public StandradDrawFrameWnd()
        {
            try
            {
                InitializeComponent();
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        /// <summary>
        /// 异常信息输出
        /// </summary>
        /// <param name="ex"></param>
        private void ExceptionExport(Exception ex)
        {
            // Shows only the exception's message text in a message box.
            System.Windows.MessageBox.Show(ex.Message);
        }

        /// <summary>
        /// 在线程中更新图框以及图框属性
        /// </summary>
        /// <param name="obj"></param>
        private void ThreadForUpdateDrawFrame(object obj)
        {
            // Array layout must match addButton_Click: [0] the full chosen path, [1] the file name
            // with extension, [2] the name without extension, [3] the attribute list. Here
            // tempFileName holds the full path, unlike the variable of the same name in
            // addButton_Click.
            object[] param = (object[])obj;
            string tempFileName = CommonUtil.objToStr(param[0]);//临时文件位置
            string fileName = CommonUtil.objToStr(param[1]);//图框文件名称（含扩展名）
            string drawFrameFileName = CommonUtil.objToStr(param[2]);//图框名称
            List<DrawframeAttribute> attrList = (List<DrawframeAttribute>)param[3];
            try
            {
                DrawFrameModel model = new DrawFrameModel();
                //获取图框文件的主键id
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(1, 5, CommonConstant.PROCESS_BAR_MAX_VALUE);
                string primaryKeyId = model.getPrimaryKeyId();
                // An empty key id stops the add before anything is uploaded, and the failure
                // message is shown.
                if (!primaryKeyId.Equals(""))
                {
                    CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(2, 5, CommonConstant.PROCESS_BAR_MAX_VALUE);
                    //计算图框文件的md5
                    string md5Str = FileUtil.GetFileMD5(tempFileName);
                    //Mongodb上传地址
                    string uploadUri = CommonUtil.GetServerStandardDrawFrameUrl();
                    //生成的Mongodb文件名
                    string dwgFileName = primaryKeyId.Trim() + ".dwg";
                    //上传
                    UtilModel utilModel = new UtilModel();
                    bool uploadResult = utilModel.UploadDwgFile(uploadUri, dwgFileName, tempFileName);
                    //上传成功
                    if (uploadResult)
                    {
                        //上传成功后，更新图框及图框属性
                        CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(3, 5, CommonConstant.PROCESS_BAR_MAX_VALUE);
                        CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(4, 5, CommonConstant.PROCESS_BAR_MAX_VALUE);
                        // The storage folder is sent as NAS_STANDARD_FOLD and
                        // NAS_STANDARD_DRAWFRAME_FOLD joined by backslashes, with a trailing
                        // backslash.
                        DrawFrame frame = model.updateDrawFrameAndAttribute(primaryKeyId.Trim(), drawFrameFileName, CommonConstant.NAS_STANDARD_FOLD + "\\" + CommonConstant.NAS_STANDARD_DRAWFRAME_FOLD + "\\", md5Str, attrList,ApplicationVariable.tokenInfo.access_token);
                        // Success requires a returned frame whose id equals the new key. Only then
                        // is the name recorded, so the reopened window preselects it.
                        if (frame != null && frame.drawframeFileId != null && frame.drawframeFileId.Equals(primaryKeyId.Trim()))
                        {
                            CommonConstant.processBarCurrentValue = CommonConstant.PROCESS_BAR_MAX_VALUE;
                            ApplicationVariable.lastUploadDrawFrameName = drawFrameFileName;
                        }
                        else
                        {
                            // A key, upload or update failure each shows the same failure message;
                            // exceptions are reported instead through ExceptionUtil.
                            System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_119);
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_119);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_119);
                }
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // 关闭进行条
                CommonConstant.processBarForceCloseFlag = true;
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes without changing anything; the list has no pending edits to save.
                this.Close();
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDlg = new System.Windows.Forms.OpenFileDialog();
                // The chosen path is checked in stages: a .dwg extension, then a non-empty name,
                // then a duplicate name, before any upload starts.
                System.Windows.Forms.DialogResult dialogResult = openFileDlg.ShowDialog();
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    if (openFileDlg.FileName != null && openFileDlg.FileName.Length > 0)
                    {
                        // Only the exact endings ".dwg" and ".DWG" pass, so a file ending ".Dwg"
                        // is rejected.
                        if (!CommonUtil.objToStr(openFileDlg.FileName).EndsWith(".dwg") && !CommonUtil.objToStr(openFileDlg.FileName).EndsWith(".DWG"))
                        {
                            System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_110);
                            return;
                        }
                        // The buttons stay disabled through the add. Cancelled or invalid paths
                        // below enable them again.
                        addButton.IsEnabled = false;
                        deleteButton.IsEnabled = false;
                        cancelButton.IsEnabled = false;
                        //上传
                        string tempFileName = "";
                        string drawFrameFileName = "";
                        // Split always returns at least one element, so the last segment is the
                        // file name. For example "C:\f\A3.dwg" gives "A3.dwg".
                        string[] name = openFileDlg.FileName.Split('\\');

                        if (name.Count() > 0)
                        {
                            tempFileName = name[name.Count() - 1].Trim();
                            //获得图框文件名
                            drawFrameFileName = tempFileName.Remove(tempFileName.Count() - 4, 4);
                        }

                        if (!tempFileName.Equals("") && !drawFrameFileName.Equals(""))
                        {
                            //检查名字是否存在
                            if (checkDrawFrameNameExist(drawFrameFileName))
                            {
                                System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_112, MessageConstant.MESSAGE_I_111, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                                if (result == System.Windows.MessageBoxResult.OK)
                                {
                                    // This window closes before the upload. Attributes are read
                                    // from the local file, then the worker starts with the four
                                    // parameters.
                                    this.Close();
                                    //获取图框文件属性
                                    DrawFrameModel model = new DrawFrameModel();
                                    List<DrawframeAttribute> attrList = model.getDrawFrameAttributes(openFileDlg.FileName, drawFrameFileName);
                                    object[] param = new object[4];
                                    param[0] = CommonUtil.objToStr(openFileDlg.FileName);
                                    param[1] = CommonUtil.objToStr(tempFileName);
                                    param[2] = CommonUtil.objToStr(drawFrameFileName);
                                    param[3] = attrList;
                                    Thread thread = new Thread(new ParameterizedThreadStart(ThreadForUpdateDrawFrame));
                                    // The flag is cleared before the worker starts, which sets it
                                    // back to true when it ends; the finally block below also sets
                                    // it and resets the progress value whether the add succeeds or
                                    // fails.
                                    CommonConstant.processBarForceCloseFlag = false;
                                    thread.Start(param);
                                    FrmProcess processFrom = new FrmProcess();
                                    processFrom.caption = MessageConstant.MESSAGE_I_117;
                                    // Blocks until the progress dialog closes.
                                    processFrom.ShowDialog();
                                    // A new instance reloads the list from the server in
                                    // Window_Initialized. The finally block below runs only after
                                    // this modal window closes too.
                                    StandradDrawFrameWnd frm = new StandradDrawFrameWnd();
                                    frm.ShowDialog();
                                }
                                else
                                {
                                    addButton.IsEnabled = true;
                                    deleteButton.IsEnabled = true;
                                    cancelButton.IsEnabled = true;
                                }
                            }
                            else
                            {
                                // A new name follows the same steps as a confirmed duplicate:
                                // close, read attributes, start the worker, show progress, reopen.
                                this.Close();
                                //获取图框文件属性
                                DrawFrameModel model = new DrawFrameModel();
                                List<DrawframeAttribute> attrList = model.getDrawFrameAttributes(openFileDlg.FileName, drawFrameFileName);

                                object[] param = new object[4];
                                param[0] = CommonUtil.objToStr(openFileDlg.FileName);
                                param[1] = CommonUtil.objToStr(tempFileName);
                                param[2] = CommonUtil.objToStr(drawFrameFileName);
                                param[3] = attrList;
                                Thread thread = new Thread(new ParameterizedThreadStart(ThreadForUpdateDrawFrame));
                                CommonConstant.processBarForceCloseFlag = false;
                                thread.Start(param);
                                FrmProcess processFrom = new FrmProcess();
                                processFrom.caption = MessageConstant.MESSAGE_I_117;
                                processFrom.ShowDialog();
                                StandradDrawFrameWnd frm = new StandradDrawFrameWnd();
                                frm.ShowDialog();
                            }
                        }
                        else
                        {
                            addButton.IsEnabled = true;
                            deleteButton.IsEnabled = true;
                            cancelButton.IsEnabled = true;
                            System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_118);
                        }
                    }
                    else
                    {
                        // An OK result with an empty path shows W_001, and the buttons were never
                        // disabled.
                        System.Windows.MessageBox.Show(MessageConstant.MESSAGE_W_001);
                    }
                }
                else
                {
                    // Dialog cancelled: the buttons were not disabled yet, so this leaves them
                    // enabled.
                    addButton.IsEnabled = true;
                    deleteButton.IsEnabled = true;
                    cancelButton.IsEnabled = true;
                }
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Runs on every exit from this handler, including the early return for a wrong
                // extension. It resets the progress value to 0.
                CommonConstant.processBarForceCloseFlag = true;
                CommonConstant.processBarCurrentValue = 0;
            }
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The server call identifies the frame by its name, not its id; an empty or
                // missing name shows I_114 instead.
                DrawFrame frame = (DrawFrame)drawFramelistView.SelectedItem;
                if (frame != null && frame.drawframeFileName != null && !frame.drawframeFileName.Equals(""))
                {
                    System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show(MessageConstant.MESSAGE_I_113 + frame.drawframeFileName, MessageConstant.MESSAGE_I_111, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (result == System.Windows.MessageBoxResult.OK)
                    {
                        addButton.IsEnabled = false;
                        deleteButton.IsEnabled = false;
                        cancelButton.IsEnabled = false;
                        DrawFrameModel model = new DrawFrameModel();
                        // The call runs on the UI thread while the buttons are disabled; they are
                        // enabled again before the result is shown.
                        bool onResult = model.removeDrawFrame(frame.drawframeFileName,ApplicationVariable.tokenInfo.access_token);
                        addButton.IsEnabled = true;
                        deleteButton.IsEnabled = true;
                        cancelButton.IsEnabled = true;
                        if (onResult)
                        {
                            System.Windows.Forms.MessageBox.Show(MessageConstant.MESSAGE_I_115);
                            // On success the list is refetched, which also refreshes the name
                            // cache and reapplies the default selection.
                            showDrawFrameList();
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(MessageConstant.MESSAGE_I_116);
                        }
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(MessageConstant.MESSAGE_I_114);
                }
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }


        private void Window_Initialized(object sender, EventArgs e)
        {
            try
            {
                // Fills the list as soon as the window is initialized. A failed fetch is reported
                // and leaves the list empty.
                showDrawFrameList();
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void drawFramelistView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DrawFrame frame = (DrawFrame)drawFramelistView.SelectedItem;
                // An empty or nameless selection, as after rebinding, leaves the label and
                // attribute grid as showDrawFrameList last set them.
                if (frame != null && frame.drawframeFileName != null && !frame.drawframeFileName.Equals(""))
                {
                    drawFrameNameLabel.Content = frame.drawframeFileName;
                    drawFrameAttributeDataGrid.ItemsSource = frame.attributeList;
                }
            }
            catch (WebException wex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(wex, ExceptionConstant.CANNOT_CONNECT_SERVER));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
    }
}
