/*
 * Drives the AutoCAD-side helpers on real drawing files. The tests build a drawing from the JG
 * template with a library frame inserted, read frame attributes and plot windows back, and
 * batch-plot frames to PDF. They also run the standard-check steps and bind an external reference.
 * DrawingWithFrame and Download produce local drawings that the tests then open, read, plot or
 * bind. Every OpenFile call is followed by CloseFileWithSaveFlag in the same method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Xunit;

namespace TorraLix.Tests
{
    /// <summary>
    /// Drawings that keep what they hold: frames, plots, the standard check and binding.
    /// </summary>
    [Collection("server")]
    public class DrawingTests
    {
        /// <summary>
        /// Shared fixture that supplies the root folder, the login and the token.
        /// </summary>
        private readonly ServerFixture server;

        public DrawingTests(ServerFixture server)
        {
            this.server = server;
            server.Login();
            ApplicationVariable.workSpace = Path.Combine(server.Root, "workDrawing");
        }

        /// <summary>
        /// A drawing created from the JG template, opened, given the library frame A3标准图框 with
        /// these values as DrawFrameWnd inserts it (the drawing is then edited), then saved on closing.
        /// </summary>
        private string DrawingWithFrame(string name, Hashtable values)
        {
            // The target lies in the local folder for P001/PK001/S001/JG, so the standard check
            // can find the drawing under that subitem and specialty.
            string local = CommonUtil.GetLocalDwgFilePath("P001", "PK001", "S001", "JG") + name;
            new CreateDWGModel().DownloadTemplate(CommonUtil.GetServerStandardTemplateUrl() + "JG/结构模板.dwg", local);
            Assert.True(CADUtil.OpenFile(local));
            DrawFrame frame = new DrawFrameModel().getDrawFrameAndAttributeList(server.Token, false).Single(f => f.drawframeFileName == "A3标准图框");
            // The frame file is stored locally under its drawframeFileId, the same key used on the
            // server.
            string frameFile = CommonUtil.GetLocalStandardDrawFramePath() + frame.drawframeFileId + ".dwg";
            new UtilModel().DownloadDwgFile(new[] { CommonUtil.GetServerStandardDrawFrameUrl() + frame.drawframeFileId + ".dwg" }, new[] { frameFile });
            // Inserts at (1000, 0, 0) with scale 1 and rotation 0. The first test's A3 plot
            // window, from x 1000 to 1420 and y 0 to 297, is this point plus a 420 by 297 sheet.
            CADUtil.InsertingDrawFrame(frameFile, frame.drawframeFileName, new Point3d(1000, 0, 0), new Scale3d(1), 0, values);
            Assert.True(CADUtil.GetCurdocIsEdited());
            CADUtil.CloseFileWithSaveFlag(local, true);
            return local;
        }

        /// <summary>A seeded drawing of 1#楼/结构 (version 1_0) downloaded from the server to local.</summary>
        private static string Download(string dwgFileId, string local)
        {
            // The server name uses version 1 and temporary version 0, the version of the seeded
            // drawings.
            Assert.True(new UtilModel().DownloadDwgFile(new[] { CommonUtil.GetServerDwgFileUrl("P001", "PK001", "S001", "JG") + CommonUtil.GetServerDwgFileName(dwgFileId, 1, 0) }, new[] { local }));
            return local;
        }

        [Fact]
        public void AFrameInsertedAndSavedIsReadBackWithItsValues()
        {
            string local = DrawingWithFrame("结施-11.dwg", new Hashtable { { "图号", "结施-11" }, { "图纸名称", "板配筋图" }, { "子项名", "1#楼" } });
            // Item1 of the tuple is false when the saved file is not in a newer DWG version than
            // the running one.
            Assert.False(AcDocumentTools.IsDwgVersionHigherThanCurrent(local).Item1);
            Assert.True(CADUtil.OpenFile(local));
            // A freshly opened, saved file must not report edits, so it is closed without saving.
            Assert.False(CADUtil.GetCurdocIsEdited());
            CADUtil.CloseFileWithSaveFlag(local, false);

            DrawFrameAttributeInfo info = Assert.Single(CADUtil.GetDrawFrameAttributeInfoFromDwgFile_New(local));
            Assert.Equal(("结施-11", "板配筋图", "1#楼"), (info.drawCode, info.drawName, info.subitemName));
            PlotDrawFrame plot = Assert.Single(BatchPlotFactory.GetPlotDrawFramesInDwg(local));
            // The PDF target name is the frame's drawing code plus ".pdf".
            Assert.Equal(("A3标准图框", "A3", "结施-11.pdf"), (plot.DrawFrameName, plot.DrawFrameSizeName, plot.TargetFileName));
            Assert.Equal((1000.0, 0.0, 1420.0, 297.0), (plot.PlotWindow.MinPoint.X, plot.PlotWindow.MinPoint.Y, plot.PlotWindow.MaxPoint.X, plot.PlotWindow.MaxPoint.Y));
        }

        [Fact]
        public void EachFrameIsPlottedToItsOwnPdfHoldingItsDrawCode()
        {
            // TargetPath ends with a separator because it is joined to TargetFileName by plain
            // concatenation when the PDF is read.
            BatchPlotFactory factory = new BatchPlotFactory { TargetPath = Path.Combine(server.Root, "plots") + Path.DirectorySeparatorChar };
            Directory.CreateDirectory(factory.TargetPath);
            string[] ids = { "DF601", "DF602" };
            foreach (string id in ids)
            {
                string local = Download(id, CommonUtil.GetLocalDwgFilePath("P001", "PK001", "S001", "JG") + id + ".dwg");
                PlotDwgFile file = new PlotDwgFile(FileUtil.ToLocalPath(local));
                // The frames are collected from each drawing before plotting; DoBantchPlot then
                // plots every collected frame of every file.
                file.PlotDrawFrames.AddRange(BatchPlotFactory.GetPlotDrawFramesInDwg(local));
                factory.PlotDwgFiles.Add(file);
            }
            factory.DoBantchPlot();

            foreach (PlotDrawFrame frame in factory.PlotDwgFiles.Select(f => Assert.Single(f.PlotDrawFrames)))
            {
                Assert.True(frame.IsSuccess);
                // The drawing code is searched for in the PDF text as the uppercase hex of its
                // UTF-16 big-endian bytes.
                Assert.Contains(Convert.ToHexString(Encoding.BigEndianUnicode.GetBytes(frame.DrawCode)), File.ReadAllText(factory.TargetPath + frame.TargetFileName));
            }
            // Output order follows the order the files were added: DF601 gives 结施-01.pdf and DF602
            // gives 结施-02.pdf.
            Assert.Equal(new[] { "结施-01.pdf", "结施-02.pdf" }, factory.PlotDwgFiles.Select(f => f.PlotDrawFrames[0].TargetFileName));
        }

        [Fact]
        public void TheStandardCheckReadsTheFramesRefusingADesignerNotAssignedAndPassingTheRightOne()
        {
            StandardCheckModel model = new StandardCheckModel();
            DesignFileListResultData seeded = new ProjectModel().getMyDwgList("P001", "PK001", "S001", server.Token).Single(d => d.dwgFileId == "DF601");
            string local = DrawingWithFrame("结施-12.dwg", new Hashtable { { "图号", "结施-12" }, { "图纸名称", "楼梯详图" }, { "设计", "王五" } });
            DesignFileListResultData edited = new DesignFileListResultData { projectId = "P001", projectPacketId = "PK001", projectSubitemId = "S001", specialtyCode = "JG", dwgFileId = "SC12", dwgFileName = "结施-12.dwg", dwgFileVer = 1, partsFlag = 2 };
            List<CheckData> all = new List<CheckData>();
            // The steps run in this order. Build one CheckData per drawing, in input order (seeded
            // first, then edited), pick those needing download, fetch them, read their frame
            // attributes, then check them against the downloaded configs.
            model.InitDataList(all, new List<DesignFileListResultData> { seeded, edited });
            List<CheckData> needDown = new List<CheckData>();
            model.GetNeedDownList(all, needDown);
            model.DownLoadDrawFiles(needDown);
            model.ReadDwgAttrList(all);
            model.ChechDwgList(all, model.DownLoadStandardCheckConfigs(), "P001", "PK001", "S001");

            Assert.Equal("结施-01", Assert.Single(all[0].drawFrameAttributeInfoList).drawCode);
            Assert.Empty(all[0].errorList);
            // The edited drawing's designer value is not an assigned person, so its error names
            // its drawing code and that value.
            Assert.Contains("图号结施-12：设计“王五”不是指定的人员", all[1].errorList);
        }

        [Fact]
        public void ADrawingIsBoundWithItsReferenceFoundBesideIt()
        {
            string folder = Path.Combine(server.Root, "bind") + Path.DirectorySeparatorChar;
            string main = Download("DF601", folder + "结施-01.dwg");
            // The main drawing holds one external reference, 梁构件.
            Assert.Equal("梁构件", Assert.Single(CADUtil.GetDwgXrefFielList(main)).xrefName);
            // BindXrefFiles returns a message instead of binding when the referenced drawing is
            // not in the main drawing's folder.
            Assert.Equal("参照文件未找到：梁构件", CADUtil.BindXrefFiles(main, folder + "out.dwg", DwgVersion.AC1027));

            Download("DF603", folder + "梁构件.dwg");
            // An empty string is success. Binding empties the output's reference list, and the
            // frame attributes survive in it.
            Assert.Equal("", CADUtil.BindXrefFiles(main, folder + "out.dwg", DwgVersion.AC1800));
            Assert.False(AcDocumentTools.IsDwgVersionHigherThanCurrent(folder + "out.dwg").Item1);
            Assert.Empty(CADUtil.GetDwgXrefFielList(folder + "out.dwg"));
            Assert.Equal("结施-01", Assert.Single(CADUtil.GetDrawFrameAttributeInfoFromDwgFile_New(folder + "out.dwg")).drawCode);
        }
    }
}
