/*
 * Checks the project model's lists of a designer's own drawings, the external-reference lookups,
 * the finished and submitted flags, and the catalog ordering against seeded server data. The
 * submit test changes finished flags on the server and switches to the second seeded account
 * partway through. It logs back in with the default account at the end, so later tests in the
 * collection run as the default user again.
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
    public class FinishedProductTests
    {
        private readonly ServerFixture server;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own ProjectModel.
        /// </summary>
        private readonly ProjectModel project = new ProjectModel();

        public FinishedProductTests(ServerFixture server)
        {
            this.server = server;
            server.Login();
        }

        [Fact]
        public void MyDrawingsAreTheUsersOwnInThatSubitemWithTheirVersionsAndEarlierSubmit()
        {
            List<DesignFileListResultData> mine = project.getMyDwgList("P001", "PK001", "S001", server.Token);
            Assert.Contains(mine, d => d.dwgFileId == "DF601");
            // DF603 is listed as a part (partsFlag 1) beside the ordinary drawings.
            Assert.Contains(mine, d => d.dwgFileId == "DF603" && d.partsFlag == 1);
            Assert.DoesNotContain(mine, d => d.dwgFileId == "D302" || d.dwgFileId == "DF604");
            Assert.All(mine, d => Assert.True(d.designerUserId == "U001" && d.projectSubitemId == "S001" && d.bDownloadSuceess));

            DesignFileListResultData newer = mine.Single(d => d.dwgFileId == "DF602");
            Assert.Equal("965c890d9c157bf25e40f2e8125680c6", newer.md5History.Last());
            // For DF602, the earlier submitted version's number, finished flag and detail id come
            // with the row.
            Assert.Equal(new object[] { 1, 2, "DD602A" }, new object[] { newer.preDwgFileVerJoin, newer.preDwgFinishedFlag, newer.preDwgFileDetailId });
            Assert.Contains(project.getSubitemDwgList("P001", "PK001", "S001", server.Token), d => d.dwgFileId == "D302");
        }

        [Fact]
        public void ExternalReferencesOfADrawingComeWithTheReferencedDrawingsAndReplaceTheLists()
        {
            GetDwgRelateFileInfoPara para = new GetDwgRelateFileInfoPara { projectId = "P001", projectPacketId = "PK001" };
            para.fileInfo.Add(new DwgIdInfo { dwgFileId = "DF601", dwgFileDetailId = "DD601B" });
            List<DwgFileExternalRefInfo> refs = new List<DwgFileExternalRefInfo>();
            List<DesignFileListResultData> files = new List<DesignFileListResultData>();
            bool bError = false;
            project.GetDwgFileExternalRefInfo(para, server.Token, ref bError, refs, files);
            // The second call with the same lists still leaves one reference and one file, so each
            // call replaces the lists' contents instead of appending.
            project.GetDwgFileExternalRefInfo(para, server.Token, ref bError, refs, files);

            Assert.False(bError);
            // Each reference is reported as the referring version's detail id and the referenced
            // drawing's id.
            Assert.Equal("DD601B:DF603", string.Join(",", refs.Select(r => r.dwgFileDetailId + ":" + r.refDwgFileId)));
            Assert.Equal("梁构件.dwg", files.Single().dwgFileName);
            RefMainDrawData relation = project.GetRefRelationList("P001", new List<string> { "DD601B" }, server.Token).Single();
            Assert.Equal(files.Single().dwgFileName, relation.refList.Single().refFileName);
            // Ids come back in the order of the names, and a name with no drawing gets an empty
            // id.
            Assert.Equal(new[] { "DF603", "" }, project.GetFileIDByFileName("P001", "PK001", new List<string> { "梁构件.dwg", "无.dwg" }, server.Token).Select(f => f.dwgFileId));
        }

        [Fact]
        public void SubmitSetsTheFinishedStateAndOnlyTheLeaderConfirmsASubmittedVersion()
        {
            // 成品标识：图纸为已提交，构件为已成品
            project.updateDrawsFinishedFlag("P001", "DD601B", "DD603A", server.Token);
            List<DesignFileListResultData> mine = project.getMyDwgList("P001", "PK001", "S001", server.Token);
            Assert.Equal(2, mine.Single(d => d.dwgFileId == "DF601").dwgFinishedFlag);
            Assert.Equal(1, mine.Single(d => d.dwgFileId == "DF603").dwgFinishedFlag);
            // An unknown detail id makes the update throw.
            Assert.ThrowsAny<Exception>(() => project.updateDrawsFinishedFlag("P001", "NOSUCH", "", server.Token));

            // The default account is not the specialty leader, so its confirmation reports
            // successFlag false.
            Assert.False(project.updateFinishedFlagByProfessionalLeader("P001", new[] { "DD601B" }, server.Token).Single().successFlag);
            server.Login("lisi", "654321");
            List<UpdateFinishedFlagData> result = project.updateFinishedFlagByProfessionalLeader("P001", new[] { "DD601B", "DD603A" }, server.Token);
            // As leader, the submitted drawing is confirmed, while the part, which holds the
            // finished state rather than the submitted one, is refused.
            Assert.Equal(new[] { true, false }, result.Select(r => r.successFlag));
            Assert.Equal(1, project.getSubitemDwgList("P001", "PK001", "S001", server.Token).Single(d => d.dwgFileId == "DF601").dwgFinishedFlag);
            // Restores the default login for the tests that follow.
            server.Login();
        }

        [Fact]
        public void CatalogRowsFollowTheSpecialtysKeyOrder()
        {
            DrawFrameModel frames = new DrawFrameModel();
            List<CatalogKeySort> keys = frames.GetCatalogKeySortList("JG");
            Assert.Equal(new[] { "结总", "基施", "结施" }, keys.Select(k => k.key));
            Assert.Contains(frames.GetCatalogDrawFrame(), f => f.drawframeFileName == "A3图纸目录");

            List<DwgFileWithDrawCode> rows = new[] { "结施-02", "基施-01", "XX-1", "结总-01", "结施-01" }.Select(c => new DwgFileWithDrawCode { drawCode = c }).ToList();
            // Sorts in place by the order of the key each code starts with, then by code within a
            // key. 结总-01, 基施-01, 结施-01 and 结施-02 follow the keys, and XX-1, which matches no key,
            // goes last.
            CommonUtil.SortDrawCodeByKey(keys, rows);
            Assert.Equal(new[] { "结总-01", "基施-01", "结施-01", "结施-02", "XX-1" }, rows.Select(r => r.drawCode));
        }
    }
}
