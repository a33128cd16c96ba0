/*
 * Exercises the standard drawing-frame library and drawing registration against the shared server
 * fixture. The tests add, replace and remove a frame with its attribute names, and read the
 * attribute values a frame would be filled with for a packet, subitem and specialty. They also
 * register an imported drawing and round-trip its file, and store a standard-check result. Each
 * constructor logs in and sets the workspace before any model runs. xUnit runs the classes of the
 * "server" collection one after another, so a test here sees whatever server state earlier tests
 * left behind.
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
using Newtonsoft.Json;
using Xunit;

namespace TorraLix.Tests
{
    /// <summary>
    /// Frames, standard check, DWG import and the local reference relations.
    /// </summary>
    [Collection("server")]
    public class DrawFrameImportTests
    {
        /// <summary>
        /// Shared fixture that supplies the root folder for local files, the login and the access
        /// token that every model call passes.
        /// </summary>
        private readonly ServerFixture server;

        public DrawFrameImportTests(ServerFixture server)
        {
            this.server = server;
            // The token read later through server.Token comes from this login, so it must run
            // before any test body.
            server.Login();
            // The static workspace is set per class ("workImport" here, "workDrawing" in
            // DrawingTests), so it holds whichever class was constructed last.
            ApplicationVariable.workSpace = Path.Combine(server.Root, "workImport");
        }

        /// <summary>
        /// Writes plain text under Root/import/name, creating the folder first, and returns the
        /// full path. The content only has to be stable so that MD5 values and byte comparisons
        /// stay predictable.
        /// </summary>
        private string LocalFile(string name, string text)
        {
            string path = Path.Combine(server.Root, "import", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void FrameAddedWithItsAttributesIsListedWithThemReplacedByNameThenRemoved()
        {
            DrawFrameModel model = new DrawFrameModel();
            string file = LocalFile("正式图A1测试.dwg", "AC1032 frame");
            List<DrawframeAttribute> attrs = new[] { "图号1", "比例", "设计" }.Select(n => new DrawframeAttribute { drawframeAttributeName = n }).ToList();
            // A fresh key: the frame file is uploaded as key + ".dwg" before the record is
            // written, and the saved record must carry the same key back.
            string id = model.getPrimaryKeyId();
            Assert.True(new UtilModel().UploadDwgFile(CommonUtil.GetServerStandardDrawFrameUrl(), id + ".dwg", file));
            DrawFrame saved = model.updateDrawFrameAndAttribute(id, "正式图A1测试", "STANDARD\\DRAWFRAME\\", FileUtil.GetFileMD5(file), attrs, server.Token);
            Assert.Equal(id, saved.drawframeFileId);
            // No size argument is passed, and the frame name is the only input holding A1, so the
            // size is expected to come from the name.
            Assert.Equal("A1", saved.drawSize);

            DrawFrame listed = model.getDrawFrameAndAttributeList(server.Token, false).Single(f => f.drawframeFileName == "正式图A1测试");
            Assert.Equal(new[] { "图号1", "比例", "设计" }, listed.attributeList.Select(a => a.drawframeAttributeName));
            // With false as the second argument, the catalog frame A3图纸目录 is left out of the list;
            // FinishedProductTests reads it through GetCatalogDrawFrame instead.
            Assert.DoesNotContain(model.getDrawFrameAndAttributeList(server.Token, false), f => f.drawframeFileName == "A3图纸目录");

            // Saving the same name again under a new key, with an empty MD5, no upload and only
            // the first attribute, must replace the entry. Single() then finds exactly one frame
            // with the new key and one attribute.
            string newId = model.getPrimaryKeyId();
            Assert.NotEqual(id, newId);
            model.updateDrawFrameAndAttribute(newId, "正式图A1测试", "STANDARD\\DRAWFRAME\\", "", attrs.Take(1).ToList(), server.Token);
            listed = model.getDrawFrameAndAttributeList(server.Token, false).Single(f => f.drawframeFileName == "正式图A1测试");
            Assert.Equal(newId, listed.drawframeFileId);
            Assert.Single(listed.attributeList);

            // Removal is by name: it returns true when a frame was removed and false on the second
            // call, when nothing is left.
            Assert.True(model.removeDrawFrame("正式图A1测试", server.Token));
            Assert.DoesNotContain(model.getDrawFrameAndAttributeList(server.Token, false), f => f.drawframeFileName == "正式图A1测试");
            Assert.False(model.removeDrawFrame("正式图A1测试", server.Token));
        }

        [Fact]
        public void FrameAttributeValuesAreThoseOfThePacketSubitemAndSpecialty()
        {
            DrawFrameModel model = new DrawFrameModel();
            // ToDictionary throws on a repeated key, so this also requires each attribute key to
            // appear once for JG.
            Dictionary<string, DrawFrameAttrDataForDwgFile> jg = model.getDrawFrameAttrData("PK001", "S001", "JG", server.Token).ToDictionary(a => a.attributeKey);
            Assert.Equal("施工图", jg["设计阶段"].attributeValue);
            Assert.Equal("滨江住宅小区", jg["工程名称"].attributeValue);
            Assert.Equal("1#楼", jg["子项名"].attributeValue);
            Assert.Equal("结构", jg["专业"].attributeValue);
            // Signature attributes carry a non-zero attributeType, and their value is a JSON array
            // of SignatureUser rather than plain text.
            Assert.NotEqual(0, jg["设计"].attributeType);
            Assert.Equal("张三", JsonConvert.DeserializeObject<List<SignatureUser>>(jg["设计"].attributeValue)[0].userDisplayName);

            List<DrawFrameAttrDataForDwgFile> jz = model.getDrawFrameAttrData("PK001", "S001", "JZ", server.Token);
            Assert.Equal("李四", JsonConvert.DeserializeObject<List<SignatureUser>>(jz.Single(a => a.attributeKey == "设计").attributeValue)[0].userDisplayName);
            // Subitem S002 has no designer entry for JG, but project-level values such as 设计阶段 are
            // still returned.
            List<DrawFrameAttrDataForDwgFile> other = model.getDrawFrameAttrData("PK001", "S002", "JG", server.Token);
            Assert.DoesNotContain(other, a => a.attributeKey == "设计");
            Assert.Contains(other, a => a.attributeKey == "设计阶段");
        }

        [Fact]
        public void ImportedDrawingGetsARecordAndItsFileDownloadsBackAndTheNameIsThenTaken()
        {
            string source = LocalFile("导入图.dwg", "AC1027 imported drawing");
            string workDir = CommonUtil.GetLocalDwgFilePath("P001", "PK001", "S002", "JG");
            CreateDWGModel model = new CreateDWGModel();
            // CreateDwgFile copies the source into the local folder for P001/PK001/S002/JG; the
            // byte comparison further down checks that the copy is unchanged.
            Assert.True(model.CreateDwgFile(source, workDir, "导入图.dwg"));
            string local = FileUtil.ToLocalPath(workDir + "导入图.dwg");
            Hashtable hash = new Hashtable
            {
                { "projectId", "P001" }, { "projectPacketId", "PK001" }, { "projectSubitemId", "S002" }, { "specialtyCode", "JG" },
                { "designerUserId", "U001" }, { "designerUserName", "张三" }, { "dwgFileName", "导入图.dwg" }, { "dwgFileVer", "1" },
                { "dwgFileTmpVer", "0" }, { "partsFlag", (int)ImportDrawType.NotParts }, { "md5", FileUtil.GetFileMD5(local) }
            };
            string id = "", relation = "";
            // The new drawing id and its relation value come back through the ref arguments; an
            // empty id means nothing was registered.
            model.CreateDwgFileToDB(hash, server.Token, ref id, ref relation);
            Assert.False(string.IsNullOrEmpty(id));
            // The server file name is built from the id with version 1 and temporary version 0,
            // matching dwgFileVer "1" and dwgFileTmpVer "0" in the fields above.
            Assert.True(new UtilModel().UploadDwgFile(CommonUtil.GetServerDwgFileUrl("P001", "PK001", "S002", "JG"), CommonUtil.GetServerDwgFileName(id, 1, 0), local));

            DesignFileListResultData record = new ProjectModel().GetLatestDwgFileInfoByFileId("P001", id, server.Token).Single();
            Assert.Equal("导入图.dwg", record.dwgFileName);
            // The first MD5 in the history is the one sent at registration.
            Assert.Equal(FileUtil.GetFileMD5(local), record.md5History[0]);
            Assert.Equal(2, record.partsFlag);
            string back = Path.Combine(server.Root, "back", "导入图.dwg");
            // Downloads the uploaded file to Root/back so its bytes can be compared with the
            // original source file.
            new UtilModel().DownloadDwgFile(new[] { CommonUtil.GetServerDwgFileUrl("P001", "PK001", "S002", "JG") + CommonUtil.GetServerDwgFileName(id, 1, 0) }, new[] { back });
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(back));

            string again = "", relation2 = "";
            // Registering the same fields again leaves the id empty, because the file name is
            // already taken in that place.
            model.CreateDwgFileToDB(hash, server.Token, ref again, ref relation2);
            Assert.Equal("", again);
        }

        [Fact]
        public void SignatureCheckIsStoredForTheDrawingAndRefusedForAnUnknownOne()
        {
            ProjectModel model = new ProjectModel();
            // The seeded drawing D101 starts with standardCheck false, so the later true can only
            // come from SignatureCheck.
            Assert.False(model.GetLatestDwgFileInfoByFileId("P001", "D101", server.Token).Single().standardCheck);
            SignatureFileResultData data = new SignatureFileResultData
            {
                projectId = "P001", projectPacketId = "PK001", projectSubitemId = "S001", specialtyCode = "JG",
                dwgFileId = "D101", dwgFileDetailId = "DD101", standardCheck = true, designerUserName = "张三", drawCode = "结施-01"
            };
            Assert.True(model.SignatureCheck(new List<SignatureFileResultData> { data }, server.Token));
            // Read back through StandardCheckModel, which is called here without a token.
            Assert.True(new StandardCheckModel().GetLatestDwgFileInfoByFileId("P001", "D101").Single().standardCheck);

            data.dwgFileId = "NONE";
            // Assert.Throws requires exactly System.Exception, not a subclass, when the drawing id
            // is unknown.
            Assert.Throws<Exception>(() => model.SignatureCheck(new List<SignatureFileResultData> { data }, server.Token));
        }
    }
}
