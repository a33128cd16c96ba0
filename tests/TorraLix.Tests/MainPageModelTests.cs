/*
 * Exercises the models behind MainPage against seeded server data. The tests cover cascaded
 * packet, batch and subitem lookups, delete and rename permissions, and project roles. They also
 * register new drawings with their references and version history, take back a registration whose
 * file never arrived, remove PDFs and save per-user area selections. The Register helper is shared
 * by three tests that need a fresh drawing under S002/JG. Tests that switch to the second seeded
 * account log back in with the default one before they end.
 */
using System;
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
    /// <summary>
    /// The models behind MainPage. Its rows (DesignAreaFile, FinishedDwgFileData, PDFDrawFileData) carry WPF types,
    /// so lists of them are read as the server answers them.
    /// </summary>
    [Collection("server")]
    public class MainPageModelTests
    {
        private readonly ServerFixture server;
        /// <summary>
        /// Per-test instances of the models, since xUnit builds a new class instance for each test.
        /// </summary>
        private readonly ProjectModel project = new ProjectModel();
        private readonly DesignAreaModel design = new DesignAreaModel();

        public MainPageModelTests(ServerFixture server)
        {
            this.server = server;
            server.Login();
        }

        [Fact]
        public void PacketsBatchesAndSubitemsOfAProjectCascade()
        {
            Assert.Equal(new[] { "PK001", "PK002" }, design.getProjectPacketByProjectID("P001", server.Token).Select(p => p.projectPacketId));
            Assert.Equal("教学楼", Assert.Single(design.getProjectPacketByProjectID("P002", server.Token)).projectPacketName);
            Assert.Equal("B001", Assert.Single(design.getProjectBatchByProjectPacketId("PK001", server.Token)).projectBatchId);
            // The third argument filters the subitems: "0" gives both subitems of batch B001, and
            // "2" gives none.
            Assert.Equal(new[] { "S001", "S002" }, design.getProjectSubitemByProjectBatchId("PK001", "B001", "0", server.Token).Select(s => s.projectSubitemId));
            Assert.Empty(design.getProjectSubitemByProjectBatchId("PK001", "B001", "2", server.Token));
        }

        [Fact]
        public void SubitemTypesAndTheSpecialtiesWithMembersInTheProject()
        {
            Assert.Equal(new[] { "1:单体", "2:总图" }, design.GetSubitemType(server.Token).Select(t => t.id + ":" + t.subitemTypeName));
            Assert.Equal(new[] { "JZ", "JG" }, design.getProjectSpecialtyByProjectId("P001", server.Token).Select(s => s.specialtyCode));
        }

        [Fact]
        public void OwnDrawingIsDeletedByItsDesignerAHandedOverOneByTheSpecialtyLeader()
        {
            bool bError, bAllow;
            // GetAllowLogicalDel reports an error flag and a permission flag through out
            // parameters. The designer may delete the own drawing D801 but not the handed-over
            // DF601.
            project.GetAllowLogicalDel("P001", "D801", "U001", out bError, out bAllow);
            Assert.Equal((false, true), (bError, bAllow));
            project.GetAllowLogicalDel("P001", "DF601", "U001", out bError, out bAllow);
            Assert.False(bAllow);

            server.Login("lisi", "654321");
            // For the second account the permissions are reversed: D801 is refused and DF601 is
            // allowed.
            project.GetAllowLogicalDel("P001", "D801", "U002", out bError, out bAllow);
            Assert.Equal((false, false), (bError, bAllow));
            project.GetAllowLogicalDel("P001", "DF601", "U002", out bError, out bAllow);
            Assert.True(bAllow);
            UpdateDWGFileNameRequestData refused = project.LogicallyDelDWG("P001", "D801");
            // The refused deletion comes back as a non-OK code with a message, not as an
            // exception.
            Assert.NotEqual(CommonConstant.REQ_STATUS_CODE_OK, refused.code);
            Assert.False(string.IsNullOrEmpty(refused.data.MSG));

            server.Login();
            Assert.Equal(CommonConstant.REQ_STATUS_CODE_OK, project.LogicallyDelDWG("P001", "D801").code);
            project.GetAllowLogicalDel("P001", "D801", "U001", out bError, out bAllow);
            // After deletion, the error flag is set, because the drawing can no longer be found.
            Assert.True(bError);
            Assert.Empty(project.GetLatestDwgFileInfoByFileId("P001", "D801", server.Token));
        }

        [Fact]
        public void RenameIsAllowedToTheDesignerForANameFreeInThePacket()
        {
            Assert.Equal(CommonConstant.REQ_STATUS_CODE_OK, project.getAllowRenameDWGFile("P001", "DD604A", "结施-03改.dwg").code);
            AllowRenameDWGFileNameRequestData taken = project.getAllowRenameDWGFile("P001", "DD604A", "结施-01.dwg");
            // A name already used in the packet gives this message instead of the OK code.
            Assert.Equal("图纸包中已存在同名文件。", taken.data.MSG);
            server.Login("lisi", "654321");
            // The second account is not the designer of DD604A, so even a free name is refused.
            Assert.NotEqual(CommonConstant.REQ_STATUS_CODE_OK, project.getAllowRenameDWGFile("P001", "DD604A", "结施-03改.dwg").code);
            server.Login();
        }

        [Fact]
        public void RolesOfAUserInAProjectAndTheSubitemSpecialtiesHeLeads()
        {
            Assert.Equal(new[] { "designer:JZ", "RD008:JG" }, project.GetUserProjectRoleList("P001", "U002", server.Token).Select(r => r.roleCode + ":" + r.specialtyCode));
            Assert.Empty(project.GetUserProjectRoleList("P002", "U002", server.Token));
            SubitemSpecialtyDynamicRoleExistRequestData data = new SubitemSpecialtyDynamicRoleExistRequestData
            {
                projectId = "P001", subitemId = "S001", roleCode = CommonConstant.ATTR_PROFESSIONAL_MAIN_LEADER_CODE, userId = "U002", sps = "JG,JZ"
            };
            // Of the specialties listed in sps, only JG comes back, the one where U002 holds the
            // leader role in S001.
            Assert.Equal(new[] { "JG" }, project.GetSubitemSpecialtyDynamicRoleExist(data, server.Token));
            data.userId = "U001";
            Assert.Empty(project.GetSubitemSpecialtyDynamicRoleExist(data, server.Token));
        }

        /// <summary>Registers a drawing of S002/JG as the new-drawing job does.</summary>
        private (string id, string relation, string local) Register(string name, bool upload)
        {
            // The content includes the name, so each registered drawing has its own MD5.
            string local = Path.Combine(server.Root, "register", name);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(local, name + " v1");
            // Unlike the import test, partsFlag is sent here as the string "2".
            Hashtable fields = new Hashtable
            {
                { "projectId", "P001" }, { "projectPacketId", "PK001" }, { "projectSubitemId", "S002" }, { "specialtyCode", "JG" }, { "designerUserId", "U001" },
                { "designerUserName", "张三" }, { "dwgFileName", name }, { "dwgFileVer", "1" }, { "dwgFileTmpVer", "0" }, { "partsFlag", "2" }, { "md5", FileUtil.GetFileMD5(local) }
            };
            string id = "", relation = "";
            new CreateDWGModel().CreateDwgFileToDB(fields, server.Token, ref id, ref relation);
            // With upload false, the record exists on the server without its file, the case the
            // take-back test needs.
            if (upload)
            {
                new UtilModel().UploadDwgFile(CommonUtil.GetServerDwgFileUrl("P001", "PK001", "S002", "JG"), CommonUtil.GetServerDwgFileName(id, 1, 0), local);
            }
            return (id, relation, local);
        }

        [Fact]
        public void ReferencesOfANewDrawingAreStoredWithItsFirstVersionAndReadBack()
        {
            (string id, string relation, string local) = Register("结施-参照.dwg", true);
            RefMainDrawData data = new RefMainDrawData
            {
                dwgFileId = id, md5 = FileUtil.GetFileMD5(local),
                refList = new List<RefDrawData> { new RefDrawData { refFileName = "梁构件.dwg", refDwgFileId = "DF603", pathType = 0, isGetFileId = true } }
            };
            // The relation value from the registration ties the references to the first version;
            // an unknown relation makes the call throw.
            Assert.True(project.CreateDwgFileExternalReferenceRelation(data, relation, "P001", server.Token));
            Assert.ThrowsAny<Exception>(() => project.CreateDwgFileExternalReferenceRelation(data, "NOSUCH", "P001", server.Token));

            // Ids are joined with a comma, and the first row is expected to be the new drawing at
            // version 1_0.
            DesignFileListResultData latest = project.GetLatestDwgFileInfoByFileId("P001", id + ",D101", server.Token).First();
            Assert.Equal((id, 1, 0), (latest.dwgFileId, latest.dwgFileVer, latest.dwgFileTmpVer));
            NewestDwgFile newest = Assert.Single(design.getNewestDWGFile("P001", new[] { id }, server.Token));
            Assert.Equal((1, 0), (newest.dwgFileVer, newest.dwgFileTmpVer));
            // References are read back by the latest version's detail id, with the MD5 and the
            // reference list as stored.
            RefMainDrawData back = Assert.Single(project.GetRefRelationList("P001", new List<string> { latest.dwgFileDetailId }, server.Token));
            Assert.Equal(data.md5, back.md5);
            Assert.Equal("DF603:梁构件.dwg", string.Join(",", back.refList.Select(r => r.refDwgFileId + ":" + r.refFileName)));
        }

        [Fact]
        public void OwnDrawingsLatestIsJudgedOverItsFormalAndTemporaryVersions()
        {
            (string id, _, string local) = Register("结施-获取新版.dwg", true);
            string url = CommonUtil.GetServerDwgFileUrl("P001", "PK001", "S002", "JG");
            string v10 = FileUtil.GetFileMD5(local);
            File.WriteAllText(local, "v1 temp 1");
            // A temporary version 1_1 and then a formal version 2_0 are uploaded, each with
            // different content, so each has its own MD5.
            new UtilModel().UploadDwgFile(url, CommonUtil.GetServerDwgFileName(id, 1, 1), local);
            string v11 = FileUtil.GetFileMD5(local);
            File.WriteAllText(local, "v2");
            new UtilModel().UploadDwgFile(url, CommonUtil.GetServerDwgFileName(id, 2, 0), local);

            // as MainPage's 获取新版 joins them for the user's own drawing
            FileHistoryModel history = new FileHistoryModel();
            List<FileHistoryVer> versions = history.getFileTempHistoryVerList("P001", id, server.Token);
            versions.AddRange(history.getFileHistoryVerList("P001", id, server.Token));
            // The temporary and formal histories are joined into one list, and the latest across
            // both is 2_0.
            FileHistoryVer latest = CommonUtil.GetLastestVerFromHistoryList(versions);
            Assert.Equal((2, 0), (latest.currentVersion, latest.temVersion));
            // An MD5 of an older version (1_0 or 1_1) gives status 0, the latest version's MD5
            // gives 1, and one found in no version gives 2.
            Assert.Equal(new[] { 0, 0, 1, 2 }, new[] { v10, v11, latest.md5, "edited" }.Select(md5 => CommonUtil.AnalyseFileVerStatus(md5, versions)));
        }

        [Fact]
        public void ARegistrationWhoseFileDidNotArriveIsTakenBack()
        {
            (string id, _, _) = Register("结施-未上传.dwg", false);
            // Deletion succeeds once; afterwards the record is gone from both lookups, and a
            // second deletion returns false.
            Assert.True(new CreateDWGModel().DeleteDwgFileInfoByDwgFileID(id));
            Assert.Empty(project.GetLatestDwgFileInfoByFileId("P001", id, server.Token));
            Assert.Empty(design.getNewestDWGFile("P001", new[] { id }, server.Token));
            Assert.False(new CreateDWGModel().DeleteDwgFileInfoByDwgFileID(id));
        }

        [Fact]
        public void PdfsOfASubitemAreRemovedWithTheirFilesByTheirDesigner()
        {
            // The PDF's stored file lies under the fixture root, at
            // files/pdf/project/packet/subitem/specialty.
            string stored = Path.Combine(server.Root, "files", "pdf", "P001", "PK001", "S002", "JG", "PDF801.pdf");
            server.Login("lisi", "654321");
            // The second account is not the designer, so the batch is refused and the file stays.
            Assert.False(project.BatchRemovePdf("P001", "PDF801,PDF802"));
            Assert.True(File.Exists(stored));
            server.Login();
            // Ids are passed as one comma-joined string, and the designer's removal also deletes
            // the stored file.
            Assert.True(project.BatchRemovePdf("P001", "PDF801,PDF802"));
            Assert.False(File.Exists(stored));
        }

        [Fact]
        public void AreaSelectionsAreSavedPerUserAndReadBack()
        {
            IniManageModel ini = new IniManageModel();
            // Each value is stored under the user id, so another user's read finds nothing.
            ini.WritePacketNameOfDesignArea("U801", "一期");
            ini.WriteSubitemNameOfDesignArea("U801", "2#楼");
            ini.WritePacketNameOfFinishArea("U801", "二期");
            ini.WriteSubitemNameOfPdfArea("U801", "总平面");
            ini.SetProjectID("U801", "P001");
            Assert.Equal(new[] { "一期", "2#楼", "二期", "总平面", "P001" },
                new[] { ini.GetPacketNameOfDesignArea("U801"), ini.GetSubitemNameOfDesignArea("U801"), ini.GetPacketNameOfFinishArea("U801"), ini.GetSubitemNameOfPdfArea("U801"), ini.GetProjectID("U801") });
            // IsNullOrEmpty accepts either an empty or a null reply for a user with nothing saved.
            Assert.True(string.IsNullOrEmpty(ini.GetPacketNameOfDesignArea("U802")));
        }
    }
}
