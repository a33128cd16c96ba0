/*
 * Runs the standard-check pipeline step by step. InitDataList turns design-file records into
 * CheckData, GetNeedDownList sorts local copies by MD5, DownLoadDrawFiles fetches drawings, and
 * ChechDwgList checks frames and layers against configs. MarkDrawsFlagandSetMessage then flattens
 * the results into rows, and SetDrawSize fills in the frame sizes. The constructor logs in and
 * moves the workspace under the fixture root, so local copies land in a folder that is removed
 * with it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Xunit;

namespace TorraLix.Tests
{
    [Collection("server")]
    public class StandardCheckTests
    {
        private readonly ServerFixture server;
        private readonly StandardCheckModel model = new StandardCheckModel();

        public StandardCheckTests(ServerFixture server)
        {
            this.server = server;
            server.Login();
            ApplicationVariable.workSpace = Path.Combine(server.Root, "workCheck");
        }

        /// <summary>
        /// partsFlag 2 marks a drawing to check and 1 one that is skipped, as the SCE and SCI
        /// assertions show; md5History lists the server's MD5s, newest first.
        /// </summary>
        private static DesignFileListResultData Dwg(string id, int partsFlag, params string[] md5History)
        {
            return new DesignFileListResultData
            {
                projectId = "P001", projectPacketId = "PK001", projectSubitemId = "S001", specialtyCode = "JG",
                dwgFileId = id, dwgFileDetailId = "DD" + id, dwgFileName = id + ".dwg", dwgFileVer = 1, partsFlag = partsFlag,
                md5History = md5History.ToList()
            };
        }

        private static string WriteLocal(CheckData cd, string content)
        {
            // The folder is created first because InitDataList only computes the local path.
            Directory.CreateDirectory(Path.GetDirectoryName(FileUtil.ToLocalPath(cd.localPath)));
            File.WriteAllText(FileUtil.ToLocalPath(cd.localPath), content);
            return FileUtil.GetFileMD5(cd.localPath);
        }

        private static DrawFrameAttributeInfo Frame(string frameName, params (string tag, string value)[] atts)
        {
            // ToDictionary throws on a repeated tag, so each tag may appear only once. A missing
            // 图号 or 图纸名称 becomes "".
            Dictionary<string, string> dict = atts.ToDictionary(a => a.tag, a => a.value);
            return new DrawFrameAttributeInfo
            {
                drawFrameName = frameName, attributes = dict, drawCode = dict.GetValueOrDefault("图号", ""), drawName = dict.GetValueOrDefault("图纸名称", "")
            };
        }

        [Fact]
        public void LocalCopiesAreSortedByTheirMd5IntoDownloadAndLocallyNewer()
        {
            List<CheckData> all = new List<CheckData>();
            model.InitDataList(all, new List<DesignFileListResultData>
            {
                Dwg("SCA", 2, "m1"), Dwg("SCB", 2), Dwg("SCC", 2), Dwg("SCD", 2, "m1"), Dwg("SCE", 1)
            });
            // In these cases, SCA has no local copy, and SCB's local MD5 is the newest in its
            // history.
            string md5B = WriteLocal(all[1], "latest");
            all[1].md5History = new List<string> { md5B, "old" };
            // SCC's local MD5 matches only an older entry, so it is stale.
            string md5C = WriteLocal(all[2], "older");
            all[2].md5History = new List<string> { "new", md5C };
            // SCD's content matches nothing in its history, so it counts as newer locally.
            WriteLocal(all[3], "edited here");

            List<CheckData> needDown = new List<CheckData>();
            model.GetNeedDownList(all, needDown);

            // Only the drawings with a missing or stale copy are downloaded. SCE is left out even
            // though it has no file, because it needs no check.
            Assert.Equal(new[] { "SCA", "SCC" }, needDown.Select(c => c.dwgFileId));
            Assert.Equal(new[] { false, false, false, true, false }, all.Select(c => c.localFileIsLast));
            Assert.False(all[4].bNeedStandardCheck);
        }

        [Fact]
        public void DrawingsAreDownloadedAndAFailedDownloadIsReportedAsError()
        {
            List<CheckData> all = new List<CheckData>();
            model.InitDataList(all, new List<DesignFileListResultData> { Dwg("SCF", 2), Dwg("SCG", 2) });
            string serverFile = Path.Combine(server.Root, "scf.dwg");
            File.WriteAllText(serverFile, "server copy");
            // Only SCF is uploaded, as version 1.0 to match dwgFileVer 1, so the download of SCG
            // has nothing to fetch.
            new UtilModel().UploadDwgFile(CommonUtil.GetServerDwgFileUrl("P001", "PK001", "S001", "JG"), CommonUtil.GetServerDwgFileName("SCF", 1, 0), serverFile);

            model.DownLoadDrawFiles(all);
            // The configs are empty; the downloaded SCF is plain text, so it holds no frame.
            model.ChechDwgList(all, new List<StandardCheckConfigsData>(), "P001", "PK001", "S001");

            Assert.Equal("server copy", File.ReadAllText(FileUtil.ToLocalPath(all[0].localPath)));
            Assert.Equal(new[] { "图纸中没有图框" }, all[0].errorList);
            Assert.Equal(new[] { "图纸下载失败" }, all[1].errorList);
        }

        [Fact]
        public void FramesAreCheckedAgainstThePacketValuesAndLayersAgainstTheSpecialtyConfig()
        {
            List<StandardCheckConfigsData> configs = model.DownLoadStandardCheckConfigs();
            List<CheckData> all = new List<CheckData>();
            model.InitDataList(all, new List<DesignFileListResultData> { Dwg("SCH", 2), Dwg("SCI", 1) });
            CheckData cd = all[0];
            // Every value in the first frame is valid except an empty 专业负责人, which gives only a
            // warning.
            cd.drawFrameAttributeInfoList.Add(Frame("A1图框", ("图号", "结施-01"), ("图纸名称", "基础平面图"), ("设计", "张三"), ("设计阶段", "施工图"), ("专业负责人", "")));
            // The second frame repeats the first frame's drawing code, has the wrong stage and
            // names an unassigned designer, which gives three errors. Its missing 专业负责人 tag raises
            // nothing.
            cd.drawFrameAttributeInfoList.Add(Frame("自定义图框", ("图号", "结施-01"), ("图纸名称", ""), ("设计", "王五"), ("设计阶段", "方案")));
            // Under the JG config, only TEMP is flagged.
            cd.layerList.AddRange(new[] { "0", "S-AXIS", "TEMP" });

            model.ChechDwgList(all, configs, "P001", "PK001", "S001");
            List<DrawFrameCheckResultInfo> results = new List<DrawFrameCheckResultInfo>();
            model.MarkDrawsFlagandSetMessage(all, results);
            model.SetDrawSize(new List<DrawFrame> { new DrawFrame { drawframeFileName = "A1图框", drawSize = "A1" } }, results);

            Assert.Empty(cd.drawFrameAttributeInfoList[0].errorList);
            Assert.Equal(new[] { "专业负责人未签名" }, cd.drawFrameAttributeInfoList[0].warningList);
            Assert.Equal(new[] { "图号重复", "设计阶段应为“施工图”", "设计“王五”不是指定的人员" }, cd.drawFrameAttributeInfoList[1].errorList);
            Assert.Contains("图层“TEMP”不符合标准", cd.warningList);
            // Only the three frame errors are counted; warnings are not.
            Assert.Equal(3, cd.ChildrenErrorCount());
            // Drawing rows have NodeFlag 0 and frame rows have 1. A frame name not in the size
            // list gets UNKNOWN_DRAW_SIZE_KEY, and SCI's row shows no error.
            Assert.Equal(new[] { (0, "SCH.dwg", "", true), (1, "结施-01", "A1", false), (1, "结施-01", CommonConstant.UNKNOWN_DRAW_SIZE_KEY, true), (0, "SCI.dwg", "", false) },
                results.Select(r => (r.NodeFlag, r.Name, r.drawingFrame, r.bExistError)));
            Assert.Equal("构件不需要标准检查", results[3].Msg);
        }
    }
}
