/*
 * A WPF window where a professional leader picks drawings and marks them as finished on the
 * server. On first activation it fetches the subitems the user is responsible for, then loads
 * drawings on a worker thread while a modal progress form waits on shared static progress fields.
 * Once the drawings are loaded, the batch combo is filled, and picking a batch rebuilds the
 * subitem list. Picking a subitem filters the drawing grid. Confirm sends the eligible drawing ids
 * to the server, then reloads the drawings without rebuilding the batch list.
 */
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CDCS_Model;

namespace TorraLix
{
    /// <summary>
    /// ConfirmFinishedProduct.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmFinishedProduct : Window
    {
        /// <summary>
        /// ProjectId and PackageId must be set before the window is first activated, because every
        /// server request made here takes one or both of them.
        /// </summary>
        public String ProjectId
        {
            get; set;
        }
        public String PackageId
        {
            get; set;
        }
        //用于窗体关闭控制
        public bool bAllowClosed { get; set; } = true;

        //用于判断是否需要对全选按键进行响应
        public bool bNeedResponseAllSelectedChanced { get; set; } = true;

        //用于判断是否第一次激活
        public bool bFirstActive { get; set; } = true;

        //相关分项列表
        private List<RelateSubitemData> allRelateSubitemList;

        //自己负责的分项编号
        private List<RelateSubitemData> ownedSubitemList = new List<RelateSubitemData>();

        //当前专业所有图纸列表
        private List<DesignFileListResultData> allDrawList = new List<DesignFileListResultData>();

        //获取需要更新的图纸id列表
        private String[] getUpdateDrawIds()
        {
            // Collects the ids to finalize from the checked subitems, or from the focused subitem
            // if none is checked. Example: A checked and B focused gives only A's drawings;
            // nothing checked with B focused gives B's drawings.
            String[] emptyResult = new String[0];
            List<String> resultIds = new List<String>();
            //如果所有分档列表为空或者长度为0，返回空值数组
            List<RelateSubitemData> sublist = (List<RelateSubitemData>)subitemListBox.ItemsSource;
            // The list box holds only the current batch's subitems, so ids never come from
            // subitems of another batch.
            if (sublist == null || sublist.Count == 0 || allDrawList == null || allDrawList.Count == 0)
            {
                return emptyResult;
            }
            List<RelateSubitemData> realSelectedSublist = new List<RelateSubitemData>();
            //选择所有勾选框为选中的 或者 列表中选中的(只有一个选中)
            foreach(RelateSubitemData subitem in sublist)
            {
                if (subitem.bSelected)
                {
                    realSelectedSublist.Add(subitem);
                }
            }
            if (realSelectedSublist.Count == 0)
            {
                RelateSubitemData selectedSubitem = (RelateSubitemData)subitemListBox.SelectedItem;
                if(selectedSubitem != null)
                {
                    realSelectedSublist.Add(selectedSubitem);
                }
            }
            //循环添加符合条件的更新图纸ID
            foreach (RelateSubitemData subitemdata in realSelectedSublist)
            {
                // Matching is a nested scan of every loaded drawing for each chosen subitem, so
                // the ids come out grouped by subitem order.
                foreach (DesignFileListResultData draw in allDrawList)
                {
                    if (subitemdata.projectSubitemId.Equals(draw.projectSubitemId))
                    {
                        // bCanSubmit and updateFileDetailId are filled in by
                        // MarkDrawsFlagandSetMessage, so only drawings it judged submittable are
                        // sent.
                        if(draw.bCanSubmit && draw.updateFileDetailId != "")
                        {
                            resultIds.Add(draw.updateFileDetailId);
                        }
                    }
                }
            }
            // An empty array makes updateFinishedFlag show a message and skip the server call.
            return resultIds.ToArray();
        }

        //进行图纸状态标记
        private void MarkDrawsFlagandSetMessage(List<DesignFileListResultData> drawList)
        {
            // Derives status text, the error and warning flags, and which file detail id a confirm
            // would send from dwgFinishedFlag and the previous version's fields. It mutates the
            // drawings in place.
            foreach(DesignFileListResultData data in drawList)
            {
                //初始化为正常
                data.bError = false;
                if (data.dwgFinishedFlag == 1)
                {
                    data.drawStatus = "已成品";
                }
                else if (data.dwgFinishedFlag == 2)
                {
                    // Flag 2 is submittable with the current file detail id.
                    data.drawStatus = "已提交";
                    data.bCanSubmit = true;
                    data.updateFileDetailId = data.dwgFileDetailId;
                }
                else if (data.dwgFinishedFlag == 0)
                {
                    //版本为0，显示为未提
                    if (data.preDwgFileVerJoin == 0)
                    {
                        data.drawStatus = "未提";
                        
                    }
                    else
                    {
                        //存在提交的历史版本
                        if(data.preDwgFinishedFlag == 2)
                        {
                            // Example: flag 0, preDwgFileVerJoin 3 and preDwgFinishedFlag 2 give a
                            // warning row that submits preDwgFileDetailId instead of the current
                            // id.
                            data.bCanSubmit = true;
                            data.bWarning  = true;
                            data.drawStatus = "有新版";
                            data.updateFileDetailId = data.preDwgFileDetailId;
                        }
                        else
                        {
                            data.drawStatus = "未提";
                        }
                    }
                }
                else
                {
                    // Any flag other than 0, 1 or 2 marks the drawing as an error. That error
                    // greys out its subitem in SetShowText and excludes it from select-all.
                    data.drawStatus = "";
                    data.msg = "标识错误";
                    data.bError = true;
                }
            }
        }

        //设置显示文件
        private void SetShowText(List<RelateSubitemData> dataList,List<DesignFileListResultData> allDrawList)
        {
            // Null is ignored; an empty list simply loops zero times.
            if(dataList == null)
            {
                return;
            }
            foreach(RelateSubitemData data in dataList)
            {
                //默认和类型显示一致
                data.showText = data.projectSubitemName;
                // A subitem with even one error drawing gets MESSAGE_E_216 appended to its name
                // and allowSelect set to false.
                bool error = existError(allDrawList,data.projectSubitemId);
                //是否允许编辑
                data.allowSelect = !error;
                if (error)
                {
                    data.showText = data.projectSubitemName + MessageConstant.MESSAGE_E_216;
                }
            }
        }

        //分项存在错误
        private bool existError(List<DesignFileListResultData> allDrawList, string projectSubitemId)
        {
            // Scans linearly and stops at the first error drawing of the subitem. It returns false
            // for an empty drawing list.
            bool bResult = false;
            foreach(DesignFileListResultData data in allDrawList)
            {
                if (projectSubitemId.Equals(data.projectSubitemId))
                {
                    if (data.bError)
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            return bResult;
        }

        //异常信息输出
        private void ExceptionExport(Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
        //显示图纸列表
        private void ShowDrawList()
        {
            // The grid is cleared first, so an early return below leaves it empty.
            dataGrid.ItemsSource = null;
            //类别 默认全部
            int type = 0;
            if (cbWarning.IsChecked == true)
            {
                type = 1;
            }
            // Checked after cbWarning, so when both boxes are ticked the error filter wins. cbAll
            // only shows all rows when the other two are unticked.
            if (cbError.IsChecked == true)
            {
                type = -1;
            }
            //获取当前分项
            RelateSubitemData subitemData = (RelateSubitemData)subitemListBox.SelectedItem;
            // No focused subitem, for instance while the batch list is being rebuilt, means no
            // rows.
            if(subitemData == null || allDrawList == null)
            {
                return;
            }
            List<DesignFileListResultData> showDrawList = new List<DesignFileListResultData>();
            foreach (DesignFileListResultData draw in allDrawList)
            {
                if (draw.projectSubitemId.Equals(subitemData.projectSubitemId))
                {
                    if(type == 0)
                    {
                        showDrawList.Add(draw);
                    }else if (type == -1)
                    {
                        if (draw.bError)
                        {
                            showDrawList.Add(draw);
                        }
                    }
                    else if (type == 1)
                    {
                        if (draw.bWarning)
                        {
                            showDrawList.Add(draw);
                        }
                    }
                }
            }
            // A fresh list is bound each time, so the grid always shows the current filter.
            dataGrid.ItemsSource = showDrawList;
        }

        //把专业批次显示展示
        private void ShowBathComboBox(ComboBox batchComboBox)
        {
            DesignAreaModel designAreaModel = new DesignAreaModel();
            // Runs on the worker thread, so the network call stays off the UI thread and every
            // control access goes through the Dispatcher.
            List<ProjectBatch> batchList = designAreaModel.getProjectBatchByProjectPacketId(PackageId, ApplicationVariable.tokenInfo.access_token);
            // Clearing first leaves the combo empty when the batch request returns null.
            batchComboBox.Dispatcher.Invoke(() =>
            {
                batchComboBox.ItemsSource = null;
            });
            if (batchList != null)
            {
                batchComboBox.Dispatcher.Invoke(() =>
                {
                    batchComboBox.ItemsSource = batchList;
                });
                batchComboBox.Dispatcher.Invoke(() =>
                {
                    // Selecting index 0 raises batchComboBox_SelectionChanged on the UI thread,
                    // which builds the subitem list from the drawings just loaded.
                    if (batchComboBox.Items.Count > 0)
                    {
                        batchComboBox.SelectedIndex = 0;
                    }
                });
            }
        }

        /// <summary>
        /// Worker thread body. It fetches each subitem's drawings into the shared list, marks them,
        /// then either refreshes the batch combo or re-triggers the subitem selection.
        /// </summary>
        private void loadDrawDatasAndBathComboBox(object obj)
        {
            try
            {
                // The slot order 0 to 6 must match how loadDrawList fills the array; a mismatch
                // fails at the casts.
                object[] param = (object[])obj;
                String projectId = (String)param[0];
                String packageId = (String)param[1];
                List<RelateSubitemData> releteSubitemList = (List<RelateSubitemData>)param[2];
                List<DesignFileListResultData> allDrawList = (List<DesignFileListResultData>)param[3];
                ComboBox batchComboBox = (ComboBox)param[4];
                bool bNeedRefreshBatch = (bool)param[5];
                ListBox subitemListBox = (ListBox)param[6];

                // This is the same list object as the window's allDrawList, so UI handlers see the
                // refilled data once the work is done.
                allDrawList.Clear();
                int length = releteSubitemList.Count;
                int index = 0;
                ProjectModel projectModel = new ProjectModel();
                //设置进度条总长
                CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(1, 100, CommonConstant.PROCESS_BAR_MAX_VALUE);
                foreach (RelateSubitemData data in releteSubitemList)
                {
                    // The index is pre-incremented, so the last subitem reports length out of
                    // length.
                    CommonConstant.processBarCurrentValue = CommonUtil.GetCurrentProcessValue(++index, length, CommonConstant.PROCESS_BAR_MAX_VALUE);
                    List<DesignFileListResultData> sublist = projectModel.getSubitemDwgList(projectId, packageId, data.projectSubitemId, ApplicationVariable.tokenInfo.access_token);
                    //需要自制绘制
                    if (sublist != null)
                    {
                        allDrawList.AddRange(sublist.Where(a => a.partsFlag == 2));
                    }
                }
                //标记图纸成品化状态
                MarkDrawsFlagandSetMessage(allDrawList);
                // True only on the first load. After a confirm, the batch and subitem lists are
                // kept and only the grid is refreshed.
                if (bNeedRefreshBatch)
                {
                    ShowBathComboBox(batchComboBox);
                }
                else
                {
                    //列表重新加载
                    subitemListBox.Dispatcher.Invoke(() => {
                        //保持原来列表焦点不变,重新赋值焦点会变化
                        //列表重新加载
                        int selectedIndex = subitemListBox.SelectedIndex;
                        //列表序号有效
                        if (selectedIndex >= 0 && subitemListBox.Items.Count > 0)
                        {
                            // Setting the same index again would not count as a change, so passing
                            // through -1 forces subitemListBox_SelectionChanged to redraw the grid
                            // with the reloaded drawings.
                            subitemListBox.SelectedIndex = -1;
                            subitemListBox.SelectedIndex = selectedIndex;
                        }
                    });
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Runs even after a failure, so the progress form is released and the progress
                // value is reset.
                CommonConstant.processBarForceCloseFlag = true;
                CommonConstant.processBarCurrentValue = 0;
            }
        }

        //加载相关分项数据
        private void loadRelateSubitem()
        {
            try
            {
                // A new empty list is assigned before any early return, so loadDrawList never
                // receives null here.
                allRelateSubitemList = new List<RelateSubitemData>();
                ProjectModel projectModel = new ProjectModel();

                ownedSubitemList.Clear();

                // A null reply means no responsibility data. The confirm button is disabled and
                // both subitem lists stay empty.
                GetResponsibleSubitemParaRequestData subitemData = projectModel.GetResponsibleSubitemInfo(ProjectId, PackageId);
                if(subitemData == null)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_E_273);
                    //按钮设置灰化
                    confirmButton.IsEnabled = false;
                    return;
                }
                //是否专业负责人
                bool bProfessionalIsLeader = false;
                // The user counts as a leader only when data.OBJ equals the main or minor leader
                // code.
                if(subitemData.data == null || subitemData.data.OBJ == null)
                {
                    bProfessionalIsLeader = false;
                }else if(CommonConstant.ATTR_PROFESSIONAL_MAIN_LEADER_CODE.Equals(subitemData.data.OBJ) || 
                    CommonConstant.ATTR_PROFESSIONAL_MINOR_LEADER_CODE.Equals(subitemData.data.OBJ))
                {
                    bProfessionalIsLeader = true;
                }
                if (!bProfessionalIsLeader)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_E_276);
                    //按钮设置灰化
                    confirmButton.IsEnabled = false;
                    return;
                }
                // The same RelateSubitemData objects go into both lists;
                // batchComboBox_SelectionChanged later intersects batch subitems with
                // ownedSubitemList.
                if (subitemData.data != null && subitemData.data.LIST != null)
                {
                    List<BriefProjectSubitem> ownSubitemList = subitemData.data.LIST;
                    foreach(BriefProjectSubitem sub in ownSubitemList)
                    {
                        RelateSubitemData subitem = new RelateSubitemData();
                        subitem.projectSubitemName = sub.projectSubitemName;
                        subitem.projectSubitemId = sub.projectSubitemId;
                        // Called before any drawings are loaded, so no error is found at this
                        // point and every subitem stays selectable.
                        allRelateSubitemList.Add(subitem);
                        //加载自己拥有的分项编号
                        ownedSubitemList.Add(subitem);
                    }
                }
                //设定显示文件名称
                SetShowText(allRelateSubitemList,allDrawList);
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        //构造函数
        public ConfirmFinishedProduct()
        {
            try
            {
                // Failures during XAML initialisation are reported through ExceptionUtil instead
                // of being thrown to the caller.
                InitializeComponent();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        //设置窗口特殊按键禁用
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // Handling Alt+Space stops the window's system menu from opening.
                if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space)
                {
                    e.Handled = true;
                }
                // 如果是Alt+F4，根据当前绑定窗体是否能关闭设置是否阻止
                else if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4)
                {
                    // Alt+F4 is marked handled, and the window kept open, when bAllowClosed is
                    // false.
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
                    // other
                    base.OnKeyDown(e);
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        //窗体关闭事件
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Together with the Alt+F4 handling in OnKeyDown, this blocks every way of closing
                // the window while bAllowClosed is false.
                if (!bAllowClosed)
                {
                    e.Cancel = true;
                    return;
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
        //取消按键关闭确认窗体
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close still goes through Window_Closing, so the cancel button also respects
                // bAllowClosed.
                Close();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        //加载图纸并展示
        public void loadDrawList(bool bNeedRefreshbatch)
        {
            try
            {
                // The list is emptied on the UI thread before the worker refills it, so the grid
                // never mixes old and new drawings.
                allDrawList.Clear();
                // Controls and lists are passed by reference inside the array; the worker writes
                // into allDrawList and reaches the controls through their Dispatchers.
                object[] param = new object[7];
                param[0] = ProjectId;
                param[1] = PackageId;
                param[2] = allRelateSubitemList;
                param[3] = allDrawList;
                param[4] = batchComboBox;
                param[5] = bNeedRefreshbatch;
                param[6] = subitemListBox;
                Thread thread = new Thread(new ParameterizedThreadStart(loadDrawDatasAndBathComboBox));
                // Cleared before the thread starts, so a worker that finishes very quickly still
                // leaves the flag set for the progress form.
                CommonConstant.processBarForceCloseFlag = false;
                // The worker runs concurrently with the modal dialog below, which shows its
                // progress.
                thread.Start(param);
                FrmProcess form = new FrmProcess();
                form.caption = MessageConstant.MESSAGE_I_224;
                // ShowDialog blocks here until the progress form closes, so code after
                // loadDrawList sees the reloaded drawings.
                form.ShowDialog();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Resetting again after the dialog leaves the shared progress state clean for the
                // next caller.
                CommonConstant.processBarForceCloseFlag = true;
                CommonConstant.processBarCurrentValue = 0;
            }
        }

        //成品化按键事件
        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The click does all of its work through updateFinishedFlag.
                updateFinishedFlag();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        //专业设计批次更改
        private void batchComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                
                //显示当前批次分项树
                string batchId = CommonUtil.objToStr(batchComboBox.SelectedValue);
                

                // Detaching the source first keeps handlers from working on stale subitems while
                // the list is rebuilt.
                subitemListBox.ItemsSource = null;
                // Suppresses allSelectCheckBox_Checked when it is raised by the reset below. The
                // flag is restored after the try block, so it is restored even on failure.
                bNeedResponseAllSelectedChanced = false;
                allSelectCheckBox.IsChecked = false;

                //根据批次索引出自己负责的分项
                String originAppDataType = "0";
                DesignAreaModel designParaModel = new DesignAreaModel();
                // Asks the server for this batch's subitems; the result keeps the server's order.
                List<ProjectSubitem> subitemList = designParaModel.getProjectSubitemByProjectBatchId(PackageId, batchId, originAppDataType, ApplicationVariable.tokenInfo.access_token);
                List<RelateSubitemData> showList = new List<RelateSubitemData>();
                // Only subitems that are in both this batch and ownedSubitemList are shown.
                // Example: batch S1, S2, S3 with owned S2, S4 shows only S2.
                foreach(ProjectSubitem sub in subitemList)
                {
                    foreach(RelateSubitemData sub1 in ownedSubitemList)
                    {
                        if (sub.projectSubitemId.Equals(sub1.projectSubitemId))
                        {
                            // New objects are created, so tick marks from a previous batch do not
                            // carry over.
                            RelateSubitemData subitemData = new RelateSubitemData();
                            subitemData.projectSubitemName = sub.projectSubitemName;
                            subitemData.projectSubitemId = sub.projectSubitemId;
                            showList.Add(subitemData);
                            break;
                        }
                    }
                }
                // This runs after the drawings are loaded, so subitems with error drawings are
                // marked here.
                SetShowText(showList,allDrawList);
                subitemListBox.ItemsSource = showList;
                if (subitemListBox.Items.Count > 0)
                {
                    // Focusing the first subitem raises subitemListBox_SelectionChanged and fills
                    // the grid.
                    subitemListBox.SelectedIndex = 0;
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            bNeedResponseAllSelectedChanced = true;
        }
        //筛选按键更改事件
        private void fiterChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // A change to any filter box rebuilds the grid for the focused subitem.
                ShowDrawList();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        //分项列表焦点改变
        private void subitemListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Each focus change rebuilds the grid from allDrawList without another server
                // call.
                ShowDrawList();
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        //窗体激活事件
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                if (bFirstActive)
                {
                    // Activated fires every time the window regains focus, so the flag limits
                    // loading to the first time. Subitems must load first because loadDrawList
                    // passes allRelateSubitemList to the worker.
                    bFirstActive = false;
                    //变更窗体展示
                    CDCD_JasonSerielData.AppEvents.DoEvents();
                    //加载相关分项数据
                    loadRelateSubitem();
                    //需要重新刷新下拉列表
                    loadDrawList(true);
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        //图纸成品化
        public void updateFinishedFlag()
        {
            try
            {
                String[] drawIds = getUpdateDrawIds();
                if (drawIds.Length == 0)
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_225);
                    return;
                }
                //调用接口进行成品化处理，禁用按键
                cancelButton.IsEnabled = false;
                // The server call runs on the UI thread, so these controls are disabled to prevent
                // reentry and batch or filter changes until it finishes.
                confirmButton.IsEnabled = false;
                batchComboBox.IsEnabled = false;
                cbAll.IsEnabled = false;
                cbWarning.IsEnabled = false;
                cbError.IsEnabled = false;
                int successCount = 0;
                int failureCount = 0;
                ProjectModel projectModel = new ProjectModel();
                // Each result entry counts as a success or failure; a null or empty result counts
                // as neither.
                List<UpdateFinishedFlagData> resultList = projectModel.updateFinishedFlagByProfessionalLeader(ProjectId,drawIds,ApplicationVariable.tokenInfo.access_token);
                if(resultList != null && resultList.Count > 0)
                {
                    foreach(UpdateFinishedFlagData data in resultList)
                    {
                        if (data.successFlag)
                        {
                            ++successCount;
                        }
                        else
                        {
                            ++failureCount;
                        }
                    }
                }
                //重新加载图纸列表
                loadDrawList(false);
                //存在问题提示
                if(failureCount > 0)
                {
                    // The reload has finished before this message appears. Example: 3 successes
                    // and 1 failure format MESSAGE_I_226 with 3 and 1, while zero failures show
                    // nothing.
                    MessageBox.Show(string.Format(MessageConstant.MESSAGE_I_226, successCount, failureCount));
                }
                
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                //解除按键禁用界面
                cancelButton.IsEnabled = true;
                // Runs on every path, including the early return when no ids are found.
                confirmButton.IsEnabled = true;
                batchComboBox.IsEnabled = true;
                cbAll.IsEnabled = true;
                cbWarning.IsEnabled = true;
                cbError.IsEnabled = true;
            }
        }
        
        //全选按键被选中事件
        private void allSelectCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // False only while batchComboBox_SelectionChanged resets the box.
                if (!bNeedResponseAllSelectedChanced)
                {
                    return;
                }
                // The focused index is saved because detaching ItemsSource below clears the
                // selection.
                int selectedIndex = subitemListBox.SelectedIndex;
                List<RelateSubitemData> sublist = (List<RelateSubitemData>)subitemListBox.ItemsSource;
                if (sublist == null) return;
                // The same handler applies both ticking and unticking according to the box's
                // current state.
                bool brealselected = (bool)allSelectCheckBox.IsChecked;
                // Detaching and reattaching the same list makes the list box redraw with the new
                // bSelected values.
                subitemListBox.ItemsSource = null;
                foreach(RelateSubitemData sub in sublist)
                {
                    if (brealselected)
                    {
                        // Ticking selects only subitems with allowSelect set, so subitems with
                        // error drawings stay unticked; unticking clears them all.
                        if (sub.allowSelect)
                        {
                            sub.bSelected = brealselected;
                        }
                        else
                        {
                            sub.bSelected = false;
                        }
                    }
                    else
                    {
                        sub.bSelected = brealselected;
                    }
                }
                subitemListBox.ItemsSource = sublist;
                //保持原来列表焦点不变,重新赋值焦点会变化
                //列表重新加载
                //列表序号有效
                if (selectedIndex >= 0)
                {
                    // Restores focus, which also raises subitemListBox_SelectionChanged and
                    // redraws the grid.
                    subitemListBox.SelectedIndex = selectedIndex;
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }
    }
}
