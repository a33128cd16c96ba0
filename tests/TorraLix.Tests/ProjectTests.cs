/*
 * Checks the project queries and updates against the data seeded on the document server: the
 * project list, the members of each specialty, reassigning designers, baselines, templates, the
 * flags for names already in use, and upload history. Each test logs in through the constructor,
 * and the expected values depend on the seeded projects P001 and P002, users U001 and U002, and
 * drawings D301 and D302. The fixture is shared and the tests run one at a time, so uploads and
 * baselines written here stay on the server for any later test in the collection.
 */
using System.Collections;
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
    public class ProjectTests
    {
        private readonly ServerFixture server;

        public ProjectTests(ServerFixture server)
        {
            this.server = server;
            server.Login();
        }

        [Fact]
        public void ProjectListIsAnswered()
        {
            // The list must hold exactly P001 and P002, in that order.
            ProjectRequestData reply = new ProjectModel().getProjectList(0, "", true, "", server.Token);
            Assert.Equal(new[] { "P001", "P002" }, reply.data.LIST.Select(p => p.projectId));
        }

        [Fact]
        public void MembersBySpecialtyAndDesignerReassigned()
        {
            ProjectModel model = new ProjectModel();
            // Membership is filtered by specialty: JG has two users in packet PK001, while JZ has
            // only one.
            Assert.Equal(new[] { "U001", "U002" }, model.getProjectUserList("P001", "PK001", "JG", server.Token).data.LIST.Select(u => u.userId));
            Assert.Equal(new[] { "李四" }, model.getProjectUserList("P001", "PK001", "JZ", server.Token).data.LIST.Select(u => u.userName));
            // Reassigning D302 to U001 and then to U002 checks that both succeed and leaves D302
            // with U002 at the end.
            Assert.Equal(CommonConstant.REQ_STATUS_CODE_OK, model.updDWGDesigner("P001", new[] { "D302" }, "U001", "张三", server.Token).code);
            Assert.Equal(CommonConstant.REQ_STATUS_CODE_OK, model.updDWGDesigner("P001", new[] { "D302" }, "U002", "李四", server.Token).code);
            // A single unknown drawing id in the list makes the whole call return a code other
            // than OK.
            Assert.NotEqual(CommonConstant.REQ_STATUS_CODE_OK, model.updDWGDesigner("P001", new[] { "D302", "NONE" }, "U001", "张三", server.Token).code);
        }

        [Fact]
        public void BaselineCreatedListedLatestAndGivenDrawings()
        {
            ProjectModel model = new ProjectModel();
            string errMsg;
            // The first element of the returned list is the new baseline, and its baseLineId is
            // used by SetBaseLineDwgs below.
            CreateBaseLineRequestDataList created = model.CreateBaseLine("P001", "PK001", "JG", "第一版基线", "U001", "张三", out errMsg)[0];
            // A second baseline with the same name in the same packet and specialty returns null
            // and sets errMsg.
            Assert.Null(model.CreateBaseLine("P001", "PK001", "JG", "第一版基线", "U001", "张三", out errMsg));
            Assert.Contains("已存在", errMsg);
            model.CreateBaseLine("P001", "PK001", "JG", "第二版基线", "U001", "张三", out errMsg);

            List<CreateBaseLineRequestDataList> latest = model.GetLatestBaseLine("P001", "PK001", "JG");
            // The latest baselines come newest first.
            Assert.Equal(new[] { "第二版基线", "第一版基线" }, latest.Select(b => b.baseLineName));
            // Baselines are kept per packet, so PK002 has none.
            Assert.Empty(model.GetLatestBaseLine("P001", "PK002", "JG"));

            Assert.True(model.SetBaseLineDwgs(created.baseLineId, "P001", "PK001", "U001", new List<string> { "D301" }));
            // A list holding a null drawing id is refused.
            Assert.False(model.SetBaseLineDwgs(created.baseLineId, "P001", "PK001", "U001", new List<string> { null }));
            // Single() asserts that exactly one baseline holds D301.
            FileHistoryVer held = new FileHistoryModel().getBaseLineFileListByDwgFileId("P001", "PK001", "D301", server.Token).Single();
            Assert.Equal("第一版基线", held.baseLineName);
        }

        [Fact]
        public void TemplatesBySpecialty()
        {
            // The reply has a key only for codes that have templates, so GPS is absent rather than
            // mapped to an empty list.
            Hashtable templates = new CreateDWGModel().getTemplateListBySPCodes(new[] { "ALL", "JG", "GPS" }, server.Token);
            Assert.Equal(2, ((List<TemplateInfo>)templates["ALL"]).Count);
            Assert.Equal("结构模板.dwg", ((List<TemplateInfo>)templates["JG"]).Single().templateFileName);
            Assert.False(templates.ContainsKey("GPS"));
        }

        [Fact]
        public void NamesUsedInThePacketAreFlagged()
        {
            ProjectModel model = new ProjectModel();
            // Names come back in request order, and each one is flagged if a drawing in the packet
            // already uses it.
            List<AllowCreateFileNameResultData> names = model.GetAllowCreateFileNames("P001", "PK001", new List<string> { "结构平面图", "新图纸" }).data.LIST;
            Assert.Equal(new[] { "结构平面图", "新图纸" }, names.Select(n => n.dwgFileName));
            Assert.Equal(new[] { true, false }, names.Select(n => n.bused));
            // The flag is scoped to the packet, so the same name is free in PK002.
            Assert.False(model.GetAllowCreateFileNames("P001", "PK002", new List<string> { "结构平面图" }).data.LIST[0].bused);
        }

        [Fact]
        public void UploadsMakeFormalAndTemporaryHistoryAndAVersionDownloads()
        {
            UtilModel util = new UtilModel();
            string url = CommonUtil.GetServerDwgFileUrl("P001", "PK001", "S001", "JG");
            // The three uploads are versions (1,0), (1,1) and (2,0); the second number is the
            // temporary version.
            foreach (int[] v in new[] { new[] { 1, 0 }, new[] { 1, 1 }, new[] { 2, 0 } })
            {
                // One local file is overwritten each pass, and its content names the version so
                // the download can be told apart.
                string local = Path.Combine(server.Root, "up.dwg");
                File.WriteAllText(local, "dwg " + v[0] + "." + v[1]);
                util.UploadDwgFile(url, CommonUtil.GetServerDwgFileName("D301", v[0], v[1]), local);
            }

            FileHistoryModel history = new FileHistoryModel();
            // Formal history lists only the uploads whose temporary version is 0, newest first: 2
            // then 1.
            Assert.Equal(new[] { 2, 1 }, history.getFileHistoryVerList("P001", "D301", server.Token).Select(h => h.currentVersion));
            // Temporary history holds only the 1.1 upload.
            FileHistoryVer temp = history.getFileTempHistoryVerList("P001", "D301", server.Token).Single();
            Assert.Equal(new[] { 1, 1 }, new[] { temp.currentVersion, temp.temVersion });
            // The name comes from the drawing record, not from the uploaded file name.
            Assert.Equal("结构平面图.dwg", temp.dwgFileName);

            string down = Path.Combine(server.Root, "down", temp.dwgFileName);
            // The URL is rebuilt from the versions of the temporary entry, so the download must be
            // the 1.1 upload.
            util.DownloadDwgFile(new[] { url + CommonUtil.GetServerDwgFileName("D301", temp.currentVersion, temp.temVersion) }, new[] { down });
            Assert.Equal("dwg 1.1", File.ReadAllText(down));
            Assert.Equal(FileUtil.GetFileMD5(down), temp.md5);
        }
    }
}
