using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Xunit;

namespace TorraLix.Tests
{
    /// <summary>
    /// Drawings that keep what they hold: frames, plots, the standard check and binding (issue 12).
    /// </summary>
    [Collection("server")]
    public class DrawingTests
    {
        private readonly ServerFixture server;

        public DrawingTests(ServerFixture server)
        {
            this.server = server;
            server.Login();
            ApplicationVariable.workSpace = Path.Combine(server.Root, "work12");
        }

        /// <summary>
        /// A drawing created from the JG template, opened, given the library frame A3标准图框 with
        /// these values as DrawFrameWnd inserts it, then saved on closing.
        /// </summary>
        private string DrawingWithFrame(string name, Hashtable values)
        {
            string local = CommonUtil.GetLocalDwgFilePath("P001", "PK001", "S001", "JG") + name;
            new CreateDWGModel().DownloadTemplate(CommonUtil.GetServerStandardTemplateUrl() + "JG/结构模板.dwg", local);
            Assert.True(CADUtil.OpenFile(local));
            DrawFrame frame = new DrawFrameModel().getDrawFrameAndAttributeList(server.Token, false).Single(f => f.drawframeFileName == "A3标准图框");
            string frameFile = CommonUtil.GetLocalStandardDrawFramePath() + frame.drawframeFileId + ".dwg";
            new UtilModel().DownloadDwgFile(new[] { CommonUtil.GetServerStandardDrawFrameUrl() + frame.drawframeFileId + ".dwg" }, new[] { frameFile });
            CADUtil.InsertingDrawFrame(frameFile, frame.drawframeFileName, new Point3d(1000, 0, 0), new Scale3d(1), 0, values);
            CADUtil.CloseFileWithSaveFlag(local, true);
            return local;
        }

        [Fact]
        public void AFrameInsertedAndSavedIsReadBackWithItsValues()
        {
            string local = DrawingWithFrame("结施-11.dwg", new Hashtable { { "图号", "结施-11" }, { "图纸名称", "板配筋图" }, { "子项名", "1#楼" } });

            DrawFrameAttributeInfo info = Assert.Single(CADUtil.GetDrawFrameAttributeInfoFromDwgFile_New(local));
            Assert.Equal(("结施-11", "板配筋图", "1#楼"), (info.drawCode, info.drawName, info.subitemName));
            PlotDrawFrame plot = Assert.Single(BatchPlotFactory.GetPlotDrawFramesInDwg(local));
            Assert.Equal(("A3标准图框", "A3", "结施-11.pdf"), (plot.DrawFrameName, plot.DrawFrameSizeName, plot.TargetFileName));
            Assert.Equal((1000.0, 0.0, 1420.0, 297.0), (plot.PlotWindow.MinPoint.X, plot.PlotWindow.MinPoint.Y, plot.PlotWindow.MaxPoint.X, plot.PlotWindow.MaxPoint.Y));
        }
    }
}
