/*
 * Lets the user choose drawing frames from local DWG files and batch-plot them to PDF. The stage
 * radio buttons set mIsPlotCurrentSubItem and run InitData. InitData loads the .ctb plot styles,
 * scans each selected stage's local folder for DWGs, reads their frames through BatchPlotFactory
 * and builds a three-level tree of stage, DWG and frame. On OK, ReadTree gathers the checked
 * frames into a new BatchPlotFactory, which plots them into the chosen folder. The window then
 * closes and shows the factory's log list in BatchPlotPdfResultWnd as a modal window.
 */
using CDCS_Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using CDCS_Util;
using Encoding = System.Text.Encoding;
using FileStream = System.IO.FileStream;
using CDCD_JasonSerielData;
using CDCS_Static;

using System.Linq;
using WPF = System.Windows.Controls;
using WinForm = System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TorraLix
{
    /// <summary>
    /// BatchPlotPdfWnd.xaml 的交互逻辑
    /// </summary>
    public partial class BatchPlotPdfWnd : Window
    {

        /// <summary>
        /// Appended to the folder picked in btnSelectPath_Click as the output subfolder name.
        /// </summary>
        string mProjectName;
        /// <summary>
        /// Project id, packet id and specialty together locate each stage's local drawing folder.
        /// </summary>
        string mProjectId;
        string mPacketId;
        List<ProjectSubitem> mSubitemList;
        ProjectSubitem mCurSubitem;
        string mUserSpecailty;

        /// <summary>
        /// The tree is not built here; it is filled by InitData, which the stage radio-button
        /// handlers call.
        /// </summary>
        public BatchPlotPdfWnd(string projectName, string projectId, string packetId, List<CDCD_JasonSerielData.ProjectSubitem> subitemList, ProjectSubitem curSubitem, string userSpecailty)
        {
            // The finally block restores the arrow cursor even when initialization throws.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                mProjectName = projectName;
                mProjectId = projectId;
                mPacketId = packetId;
                mSubitemList = subitemList;
                mCurSubitem = curSubitem;
                mUserSpecailty = userSpecailty;

                InitializeComponent();
                this.rbtn_CurSubItem.IsChecked = true;
            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// True limits scanning to mCurSubitem; false scans every stage in mSubitemList.
        /// </summary>
        bool mIsPlotCurrentSubItem = true;
        /// <summary>
        /// Null until OK is clicked; ReadTree replaces it with a fresh factory each time, so
        /// earlier selections never carry over.
        /// </summary>
        private BatchPlotFactory mBatchPlotFactory = null;
        /// <summary>
        /// Builds the tree from DWG files found under each stage's local folder; stages whose
        /// folder is missing are skipped, and with nothing left the tree is emptied.
        /// </summary>
        private void InitData()
        {
            // Runs before the early return, so plot styles load even when there are no stages.
            SetPlotStyleData();
            // On a null or empty stage list CreateTree is not called, so the tree keeps its
            // previous contents.
            if (mSubitemList == null || mSubitemList.Count == 0) return;

            var subItemModels = new List<SubItemModel>();
            foreach (var subItem in mSubitemList)
            {
                //mIsPlotCurrentSubItem:T出当前设计阶段的DWG；F出当前专业所有阶段的图框
                if (mIsPlotCurrentSubItem)
                {
                    if (subItem != mCurSubitem) continue;
                }

                var itemModel = new SubItemModel(subItem.projectSubitemName);

                string subItemLocalPath = FileUtil.GetLocalDesignMajorPath(mProjectId, mPacketId, subItem.projectSubitemId, mUserSpecailty);

                DirectoryInfo folder = new DirectoryInfo(subItemLocalPath);
                if (!folder.Exists) continue;

                ReadDrawFramesInDwgs(folder, itemModel);
                // A stage whose folder exists but holds no framed DWGs is still added, as a node
                // with no children.
                subItemModels.Add(itemModel);
            }

            CreateTree(subItemModels);
        }
        /// <summary>
        /// 读取图框信息
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="subItemModel"></param>
        private void ReadDrawFramesInDwgs(DirectoryInfo folder, SubItemModel subItemModel)
        {
            // Only files directly in the folder are scanned, not subfolders.
            foreach (var dwgfi in folder.GetFiles())
            {
                try
                {
                    // Upper-casing makes the extension test case-insensitive, so both ".dwg" and
                    // ".DWG" pass.
                    if (dwgfi.Extension?.ToUpper() != ".DWG") continue;

                    if (dwgfi.Name.Contains("_recover.")) continue;

                    // Item1 null means the version check itself failed and Item2 holds the
                    // message; true means the file is newer than the running AutoCAD. In both
                    // cases the file is reported and skipped.
                    var versionResult = AcDocumentTools.IsDwgVersionHigherThanCurrent(dwgfi.FullName);

                    if (versionResult.Item1 == null)
                    {
                        Application.ShowAlertDialog(versionResult.Item2);
                        continue;
                    }
                    if (versionResult.Item1 == true)
                    {
                        Application.ShowAlertDialog(dwgfi.Name + " " + MessageConstant.MESSAGE_I_040);
                        continue;
                    }



                    var dwgModel = new DwgFileModel(dwgfi.FullName);

                    var drawFrames = BatchPlotFactory.GetPlotDrawFramesInDwg(dwgfi.FullName);
                    foreach (var drawFrame in drawFrames)
                        dwgModel.DrawFrames.Add(drawFrame);

                    // A DWG with no frames gets no node, so every DWG node in the tree has frame
                    // children.
                    if (dwgModel.DrawFrames.Count != 0) // 不必生成没有图框的节点信息
                        subItemModel.DwgFiles.Add(dwgModel);
                }
                catch (Exception ex)
                {
                    // A failure on one file is reported and the loop moves on to the next file.
                    Application.ShowAlertDialog(dwgfi.Name + MessageConstant.MESSAGE_E_279 + ex.Message);
                }
            }
        }
        private void SetPlotStyleData()
        {
            // The path ends in a backslash; the Substring trims it for the existence check, e.g.
            // "...\Plot Styles\" becomes "...\Plot Styles". A missing folder leaves the combo box
            // untouched.
            string styleDir = CADUtil.GetLocalUserPath() + @"Plotters\Plot Styles\";
            if (!Directory.Exists(styleDir.Substring(0, styleDir.Length - 1))) return;
            DirectoryInfo styleDirInfo = new DirectoryInfo(styleDir);

            var styleFileNames = new List<string>();
            foreach (var fi in styleDirInfo.GetFiles())
            {
                // Only .ctb files are offered, matched case-insensitively; files with any other
                // extension are ignored.
                if (fi.Extension.ToUpper() == ".CTB")
                {
                    styleFileNames.Add(fi.Name);
                }

            }

            // 如果没有打印样式文件就会异常,所以要进行该判断
            if (cobPlotStyle != null)
            {
                cobPlotStyle.ItemsSource = styleFileNames;
                cobPlotStyle.SelectedIndex = 0;
            }

        }
        /// <summary>
        /// Ids come from three counters that are shared across all stages: stages from 1, DWGs from
        /// 1000 and frames from 10000. For example, two stages with two and one DWGs give stage ids
        /// 1 and 2 and DWG ids 1000, 1001 and 1002. These ranges stay distinct while there are
        /// fewer than 999 stages and 9000 DWGs.
        /// </summary>
        private void CreateTree(List<SubItemModel> subs)
        {
            if (subs == null) return;

            List<TreeNode> nodes = new List<TreeNode>();
            int subitenId = 1;
            int dwgId = 1000;
            int drawFrameId = 10000;
            foreach (var sub in subs)
            {
                nodes.Add(new TreeNode { Id = subitenId, Name = sub.Name, ParentId = 0 });

                foreach (var dwgFile in sub.DwgFiles)
                {
                    // Data carries the DWG's full path, which ReadTree reads back through
                    // ToString.
                    nodes.Add(new TreeNode { Id = dwgId, Name = dwgFile.Name, ParentId = subitenId, Data = dwgFile.FullName });

                    // Sorts in place using PlotDrawFrame's default ordering, so both the tree and
                    // the later plot follow that order.
                    dwgFile.DrawFrames.Sort();//将图框排序
                    foreach (var drawFrame in dwgFile.DrawFrames)
                    {
                        // Data carries the PlotDrawFrame itself, which ReadTree casts back when
                        // the frame is checked.
                        nodes.Add(new TreeNode { Id = drawFrameId, Name = drawFrame.TargetFileName, ParentId = dwgId, Data = drawFrame });
                        drawFrameId++;
                    }
                    dwgId++;
                }
                subitenId++;
            }
            // Each stage adds its node first, so nodes[0] is the first stage node.
            if (nodes.Count > 0) nodes[0].IsChecked = true;

            // 加这个判断是为了防止txt这个节点列表为空时，会抛异常，所以要进行该判断
            if (this.commonTreeView != null)
                this.commonTreeView.SetItemsSourceData(nodes,
                    p => p.Name,
                    p => p.Id,
                    p => p.ParentId);
        }

        /// <summary>
        /// Walks root items as stages, their children as DWGs and grandchildren as frames, and
        /// assumes each item's Tag is the TreeNode it was built from. Only checked frames are
        /// collected, and DWGs with none checked are left out of the factory.
        /// </summary>
        private void ReadTree()
        {
            mBatchPlotFactory = new BatchPlotFactory();
            foreach (var item in commonTreeView.ItemsSourceData)
            {
                if (item.Children.Count == 0) continue;
                foreach (var childItem in item.Children)
                {
                    if (childItem.Children.Count == 0) continue;
                    var plotDwgFile = new PlotDwgFile(((TreeNode)childItem.Tag).Data.ToString());//包含DWG全路径

                    foreach (var grandchildItem in childItem.Children)
                    {
                        if (!grandchildItem.IsChecked) continue;
                        var drawFrame = (PlotDrawFrame)((TreeNode)grandchildItem.Tag).Data;
                        plotDwgFile.PlotDrawFrames.Add(drawFrame);
                    }

                    if (plotDwgFile.PlotDrawFrames.Count > 0) mBatchPlotFactory.PlotDwgFiles.Add(plotDwgFile);
                }
            }
        }
        /// <summary>
        /// Clears the current items before rebuilding, so stale nodes go even if InitData returns
        /// early.
        /// </summary>
        private void RefreshTree()
        {
            this.commonTreeView.ItemsSourceData.Clear();
            this.InitData();
        }

        /// <summary>
        /// Filled by the folder picker, but on OK it is overwritten from txtPath.Text, so a path
        /// typed by hand takes precedence.
        /// </summary>
        string TargetFilePath;
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtPath.Text))
                {
                    Application.ShowAlertDialog(MessageConstant.MESSAGE_I_028);
                    return;
                }
                // An empty tree ends the click silently, with no message.
                if (commonTreeView.ItemsSourceData == null || commonTreeView.ItemsSourceData.Count == 0) return;
                ReadTree();

                // PdfFilesCount below 1 means no frame was checked.
                if (mBatchPlotFactory.PdfFilesCount < 1)
                {
                    Application.ShowAlertDialog(MessageConstant.MESSAGE_I_033);
                    return;
                }

                TargetFilePath = txtPath.Text;
                // Creates any missing parent folders and does nothing if the folder already
                // exists.
                Directory.CreateDirectory(TargetFilePath);
                // The factory expects a trailing separator, so "D:\out\ProjA" becomes
                // "D:\out\ProjA\".
                mBatchPlotFactory.TargetPath = TargetFilePath + @"\";
                // The text of the combo box is the chosen .ctb file name.
                mBatchPlotFactory.StyleSheetName = cobPlotStyle.Text;
                mBatchPlotFactory.DoBantchPlot();

                // This window closes before the result window is shown modally with the factory's
                // log list.
                this.Close();
                BatchPlotPdfResultWnd win = new BatchPlotPdfResultWnd(mBatchPlotFactory.LogList);
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(win);

            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }
        private void btnSelectPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WinForm.FolderBrowserDialog dialog = new WinForm.FolderBrowserDialog();
                if (dialog.ShowDialog() == WinForm.DialogResult.OK)
                {
                    // E.g. picking "D:\out" for project "ProjA" gives "D:\out\ProjA".
                    TargetFilePath = dialog.SelectedPath + @"\";
                    TargetFilePath += mProjectName;
                    txtPath.Text = TargetFilePath;
                }
            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }
        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void rbtn_CurSubItem_Checked(object sender, RoutedEventArgs e)
        {

           

            try
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                this.rbtn_CurSubItem = (WPF.RadioButton)sender;
                // IsChecked is a nullable bool; a radio button raising Checked reports true, which
                // selects current-stage-only mode.
                mIsPlotCurrentSubItem = (bool)rbtn_CurSubItem.IsChecked;
                this.InitData();
            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }
        private void rbtn_AllSubItem_Checked(object sender, RoutedEventArgs e)
        {

         

            try
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                this.rbtn_AllSubItem = (WPF.RadioButton)sender;
                // Negated, so checking "all stages" sets current-stage-only mode to false before
                // the rebuild.
                mIsPlotCurrentSubItem = !(bool)rbtn_AllSubItem.IsChecked;
                this.InitData();
            }
            catch (System.Net.WebException fex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new BaseException(fex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Rescans the stage folders, so DWG files added or changed on disk since the last scan
            // are picked up.
            this.InitData();
        }
    }
}
