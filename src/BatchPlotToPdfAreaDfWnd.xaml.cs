/*
 * Lets the user pick drawing frames from a set of drawings, plots the chosen frames to PDF, and
 * stores each PDF on the NAS with a database record. The constructor reads each drawing's frames
 * into a two-level tree of drawings and their frames. The OK handler turns the checked frames into
 * a BatchPlotFactory job, removes the frames the server refuses, plots the rest into the temp
 * folder, then uploads and registers each PDF that plotted successfully. The result for each frame
 * is appended to mLogs, which is cleared at the start of a run and passed to the result window.
 */
using Autodesk.AutoCAD.ApplicationServices;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace TorraLix
{
    /// <summary>
    /// BatchPlotToPdfAreaDfWnd.xaml 的交互逻辑
    /// </summary>
    public partial class BatchPlotToPdfAreaDfWnd : Window
    {
        /// <summary>
        /// Entries supplied by the caller; later lookups by drawing file name read project, file id
        /// and upload metadata from them.
        /// </summary>
        private List<FinishedFileCreatePDFDataInfo> mDwgFiles;
        /// <summary>
        /// Plot output folder. Path.GetTempPath ends with a separator, so frame file names are
        /// appended to it directly to form local PDF paths.
        /// </summary>
        string TargetFilePath = Path.GetTempPath();
        /// <summary>
        /// Rebuilt by each ReadTree call, so it holds only the current selection; the permission
        /// check, the plot and the upload all work on it.
        /// </summary>
        BatchPlotFactory mBatchPlotFactory = null;
        /// <summary>
        /// Success or failure entries for each frame, shown in BatchPlotPdfResultWnd after a run.
        /// </summary>
        List<DwgFileLog> mLogs = new List<DwgFileLog>();

        public BatchPlotToPdfAreaDfWnd(List<FinishedFileCreatePDFDataInfo> dwgFiles)
        {
            try
            {
                mDwgFiles = dwgFiles;
                this.InitializeComponent();
                this.InitData();
            }
            catch (System.Net.WebException ex)
            {
                // Network failures are wrapped in BaseException before export; any other error is
                // exported unchanged, and the window keeps whatever tree was built before the
                // error.
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        //init data
        private void InitData()
        {
            // With no input the tree stays empty, and CreateTree is never reached.
            if (mDwgFiles == null)
                return;

            if (mDwgFiles.Count == 0)
                return;

            List<DwgFileModel> tempDwgFiles = new List<DwgFileModel>();
            foreach (FinishedFileCreatePDFDataInfo dwg in mDwgFiles)
            {
                DwgFileModel aDwgFile = new DwgFileModel(dwg.dwgLocalPath);

                // A drawing whose frames come back null is left out of the tree entirely.
                List<PlotDrawFrame> drawFrames = BatchPlotFactory.GetPlotDrawFramesInDwg(dwg.dwgLocalPath);
                if (drawFrames == null)
                {
                    continue;
                }
                else
                {
                    foreach (PlotDrawFrame draw in drawFrames)
                    {
                        // A non-empty createDrawNameList keeps only the frames whose
                        // TargetFileName is in it; an empty list keeps every frame.
                        if (dwg.createDrawNameList.Count > 0)
                        {
                            if (dwg.createDrawNameList.Contains(draw.TargetFileName))
                                aDwgFile.DrawFrames.Add(draw);
                        }
                        else
                            aDwgFile.DrawFrames.Add(draw);
                    }

                    // A drawing with no frames left after filtering gets no tree node.
                    if (aDwgFile.DrawFrames.Count == 0)
                        continue;
                    tempDwgFiles.Add(aDwgFile);
                }
            }

            CreateTree(tempDwgFiles);
        }

        //create tree
        private void CreateTree(List<DwgFileModel> dwgs)
        {
            if (dwgs == null || dwgs.Count == 0)
                return;

            List<TreeNode> nodes = new List<TreeNode>();

            // Drawing nodes are numbered from 1 and frame nodes from 1000, and frameId is not
            // reset per drawing. For example, drawings with 2 and 3 frames give node 1 with frames
            // 1000 and 1001, and node 2 with frames 1002 to 1004.
            int id = 1;
            int frameId = 1000;
            foreach (DwgFileModel dwg in dwgs)
            {
                // Drawing nodes are roots (ParentId 0) and carry the full path in Data; ReadTree
                // reads this path back with ToString.
                nodes.Add(new TreeNode
                {
                    Id = id,
                    Name = dwg.Name,
                    ParentId = 0,
                    Data = dwg.FullName
                });

                // Sorts in place with PlotDrawFrame's own comparison, so frames appear in that
                // order under their drawing.
                dwg.DrawFrames.Sort();
                foreach (PlotDrawFrame drawFrame in dwg.DrawFrames)
                {
                    // Frame nodes carry the PlotDrawFrame object itself, which ReadTree casts back
                    // out of Data.
                    nodes.Add(new TreeNode
                    {
                        Id = frameId,
                        Name = drawFrame.TargetFileName,
                        ParentId = id,
                        Data = drawFrame
                    });

                    frameId++;
                }

                id++;
            }

            // nodes is non-empty here because dwgs held at least one drawing, and each drawing
            // adds its node first; index 0 is therefore the first drawing's node.
            nodes[0].IsChecked = true;

            if (null != commonTreeView)
                this.commonTreeView.SetItemsSourceData(nodes, p => p.Name,
                                                   p => p.Id, p => p.ParentId);
        }

        private void ReadTree()
        {
            // A new factory on each call discards any selection left over from an earlier click.
            mBatchPlotFactory = new BatchPlotFactory();

            //treeItem
            foreach (var treeItem in commonTreeView.ItemsSourceData)
            {
                // Only top-level items are visited, and their Tag is cast back to the TreeNode
                // built in CreateTree; items without children are skipped.
                if (treeItem.Children.Count == 0)
                    continue;

                string dwgPath = ((TreeNode)treeItem.Tag).Data.ToString();
                PlotDwgFile file = new PlotDwgFile(dwgPath);

                //tree child item
                foreach (var child in treeItem.Children)
                {
                    // Only checked frames are collected, and a drawing with none checked is not
                    // added to the job.
                    if (!child.IsChecked)
                        continue;

                    PlotDrawFrame frame = (PlotDrawFrame)((TreeNode)child.Tag).Data;
                    file.PlotDrawFrames.Add(frame);
                }

                if (file.PlotDrawFrames.Count > 0)
                    mBatchPlotFactory.PlotDwgFiles.Add(file);
            }
        }

        //refresh treeView
        private void RefreshTree()
        {
            // Clears the tree and rebuilds it from mDwgFiles, which reads the frames from each
            // drawing again.
            this.commonTreeView.ItemsSourceData.Clear();
            this.InitData();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Wait;

                ReadTree();

                // With nothing checked the handler returns without plotting and the window stays
                // open; the finally block still restores the cursor.
                if (mBatchPlotFactory.PlotDwgFiles == null || mBatchPlotFactory.PlotDwgFiles.Count == 0)
                {
                    return;
                }
                // Cleared before the permission check because that check already writes refusal
                // entries.
                mLogs.Clear();

                // Runs before plotting so that refused frames are removed from the job and never
                // plotted.
                CheckIsAllowedPlotedToPdfArea();

                mBatchPlotFactory.TargetPath = TargetFilePath;

                mBatchPlotFactory.DoBantchPlot();

                // Runs after plotting because it reads each frame's IsSuccess and the PDF written
                // under TargetFilePath.
                UploadFileAndUpdateDb();

                // The window closes before the result window opens modally with the collected
                // logs.
                this.Close();
                BatchPlotPdfResultWnd dlg = new BatchPlotPdfResultWnd(mLogs);
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(dlg);
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void CheckIsAllowedPlotedToPdfArea()
        {
            List<IsPdfAllowedPlotReqData> reqDatas = new List<IsPdfAllowedPlotReqData>();
            foreach (PlotDwgFile aFile in mBatchPlotFactory.PlotDwgFiles)
            {
                // This is null when the drawing name does not match exactly one input entry, and
                // the requests are still built with it.
                string dwgFileid = GetDwgFileIdByDwgNameFromUIData(aFile.FileName);
                foreach (PlotDrawFrame frame in aFile.PlotDrawFrames)
                {
                    reqDatas.Add(new IsPdfAllowedPlotReqData(dwgFileid, frame.TargetFileName));
                }
            }


            // The project id comes from the first input entry only, so all selected drawings are
            // sent as one project.
            IsPdfAllowedPlotedInfo lFile = new IsPdfAllowedPlotedInfo(GetProjectIdFromUIData(), reqDatas);
            IsPdfAllowedPlotedInfo isPlotFile = ProjectModel.IsAllowedPlotDwgToPdfArea(lFile);
            // If the service returns null, no frame is removed and every selected frame goes on to
            // be plotted.
            if (isPlotFile == null)
                return;

            foreach (IsPdfAllowedPlotReqData file in isPlotFile.file)
            {
                // Each refused name is removed from every drawing in the job and logged as not
                // allowed.
                if (!file.printFlag)
                {
                    DealNotAllowedToPdfArea(file.pdfFileName);
                }
            }
        }

        private void UploadFileAndUpdateDb()
        {
            foreach (PlotDwgFile aFile in mBatchPlotFactory.PlotDwgFiles)
            {
                FinishedDwgFileData dwgMoreData = GetDwgFileDataFromUIData(aFile.FileName);

                // A drawing without a unique metadata match is skipped, and its frames get no log
                // entry at all.
                if (dwgMoreData == null)
                {
                    continue;
                }

                string nasServerPath = CommonUtil.GetNasPdfFilePath(dwgMoreData.projectId, dwgMoreData.projectPacketId, dwgMoreData.projectSubitemId, dwgMoreData.specialtyCode);

                foreach (PlotDrawFrame df in aFile.PlotDrawFrames)
                {
                    // Frames that failed to plot are logged with the factory's error text and are
                    // not uploaded.
                    if (!df.IsSuccess)
                    {
                        mLogs.Add(new DwgFileLog(df.TargetFileName, false, df.ErrorInfo));
                    }
                    else
                    {
                        // Advances the shared progress counter that ShowProgressDlg resets and
                        // sizes.
                        CommonConstant.processBarCurrentValue++;
                        string localFileName = TargetFilePath + df.TargetFileName;
                        // The NAS copy is named with a newly generated id, so its name differs
                        // from the local TargetFileName; both names reach UpdateDb.
                        string pdfName = new DrawFrameModel().getPrimaryKeyId() + ".pdf";
                        // The database row is written only after a successful upload. Each helper
                        // logs its own failure, so nothing more is needed here.
                        if (!UploadPdfToNas(nasServerPath, pdfName, localFileName)) { continue; }
                        if (!UpdateDb(dwgMoreData, df, localFileName, nasServerPath, pdfName)) { continue; }
                    }
                }
            }
        }

        private bool UploadPdfToNas(string nasServerPath, string nasPdfFileName, string localFileName)
        {
            try
            {
                // The missing-file and upload-failure entries are keyed by the generated NAS name
                // rather than the frame's TargetFileName.
                if (!File.Exists(localFileName))
                {
                    mLogs.Add(new DwgFileLog(nasPdfFileName, false, "未找到pdf打印结果文件！ "));
                    return false;
                }
                UtilModel util = new UtilModel();
                bool result = util.UploadDwgFile(nasServerPath, nasPdfFileName, localFileName);

                //详细失败原因
                if (!result)
                {
                    mLogs.Add(new DwgFileLog(nasPdfFileName, false, "pdf文件上传nas失败！ "));
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // An exception becomes a failure entry with message and stack trace, so the
                // remaining frames are still processed.
                mLogs.Add(new DwgFileLog(nasPdfFileName, false, "pdf文件上传nas异常！ " + ex.Message + ex.StackTrace));
                return false;
            }
        }

        private bool UpdateDb(FinishedDwgFileData dwgMoreData, PlotDrawFrame df, string localFileName, string nasPdfFilePath, string nasPdfName)
        {
            try
            {
                // The MD5 is taken from the local PDF. pdfFileUrl drops the first
                // NAS_SERVER_PATH.Length characters of the folder and appends the NAS name; with a
                // 10-character prefix, the folder is kept from index 10 on. A folder shorter than
                // the prefix throws, which the catch logs as a failure.
                DataOfDwgPlotedToPDFArea dataOfDwgPlotToPdf = new DataOfDwgPlotedToPDFArea()
                {
                    projectId = dwgMoreData.projectId,
                    dwgFileId = dwgMoreData.dwgFileId,
                    pdfFileName = df.TargetFileName,
                    drawingFrame = df.DrawFrameName,
                    drawingFrameSize = df.DrawFrameSizeName,
                    designerUserId = dwgMoreData.designerUserId,
                    designerUserName = dwgMoreData.designerUserName,
                    specialtyCode = dwgMoreData.specialtyCode,
                    specialtyName = dwgMoreData.specialtyName,
                    drawCode = df.DrawCode,
                    drawMd5code = FileUtil.GetFileMD5(localFileName),
                    pdfFileUrl = nasPdfFilePath.Substring(CommonConstant.NAS_SERVER_PATH.Length) + nasPdfName
                };
                bool result = ProjectModel.InsertToDbAfterPlotedToPdfAaea(dataOfDwgPlotToPdf);
                //详细失败原因
                if (!result)
                {
                    mLogs.Add(new DwgFileLog(df.TargetFileName, false, "DB更新失败！ "));
                    return false;
                }
                // Only this line logs a frame as succeeded, with an empty message.
                mLogs.Add(new DwgFileLog(df.TargetFileName, true, ""));
                return true;
            }
            catch (Exception ex)
            {
                mLogs.Add(new DwgFileLog(df.TargetFileName, false, "Db更新异常！ " + ex.Message + ex.StackTrace));
                return false;
            }

        }

        private FinishedDwgFileData GetDwgFileDataFromUIData(string dwgFileName)
        {
            if (mDwgFiles == null)
                return null;
            // Matches on the exact dwgFileName. Zero matches and duplicate matches both return
            // null.
            var useData = from a in mDwgFiles where a.dwgFileName == dwgFileName select a;
            if (useData == null || useData.Count() != 1)
                return null;
            return useData.ToList()[0].DwgFileData;
        }
        private string GetDwgFileIdByDwgNameFromUIData(string dwgFileName)
        {
            FinishedDwgFileData dwg = GetDwgFileDataFromUIData(dwgFileName);
            if (dwg == null)
                return null;
            return dwg.dwgFileId;
        }
        private string GetProjectIdFromUIData()
        {
            // Returns an empty string when there are no entries or the first entry has no
            // DwgFileData.
            if (mDwgFiles == null || mDwgFiles.Count == 0)
                return "";
            if (mDwgFiles[0].DwgFileData == null)
                return "";
            return mDwgFiles[0].DwgFileData.projectId;
        }


        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void DealNotAllowedToPdfArea(string pdfFileName)
        {
            // Drawings emptied by this method stay in PlotDwgFiles with zero frames.
            if (mBatchPlotFactory.PlotDwgFiles == null)
                return;
            foreach (PlotDwgFile a in mBatchPlotFactory.PlotDwgFiles)
            {
                for (int i = 0; i < a.PlotDrawFrames.Count; i++)
                {
                    PlotDrawFrame dd = a.PlotDrawFrames[i];
                    if (dd.TargetFileName == pdfFileName)
                    {
                        // The i-- makes the loop check the same index again, because it now holds
                        // the next frame. With [A, B, B, C] and B refused, i goes from 1 to 0 and
                        // back to 1, so the second B is removed too.
                        a.PlotDrawFrames.RemoveAt(i--);
                        mLogs.Add(new DwgFileLog(dd.TargetFileName, false, "不允许打印至图档区"));
                    }
                }

            }
        }


        #region -- for progressDialog
        private void ShowProgressDlg()
        {
            FrmProcess dlg = new FrmProcess();
            // Sizes the progress bar by the factory's PDF count and resets the counter that
            // UploadFileAndUpdateDb advances; the dialog is then shown modally.
            CommonConstant.PROCESS_BAR_MAX_VALUE = mBatchPlotFactory.PdfFilesCount;
            CommonConstant.processBarCurrentValue = 0;
            dlg.ShowDialog();
        }
        #endregion
    }
}
