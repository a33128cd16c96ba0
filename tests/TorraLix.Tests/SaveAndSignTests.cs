/*
 * Runs the AutoCAD database API inside tests to check two flows. The first is that saving an
 * opened design drawing writes its new MD5 and its external references into the drawing's
 * reference relation on the server. The second is that batch signing writes signer names into
 * drawings whose frames name them and logs the rest as failures. The constructor points the
 * workspace at a folder under the fixture root and creates the local design folder, and NewDrawing
 * saves empty drawings there.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CDCD_JasonSerielData;
using CDCS_JsonFileUtil;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using CDCS_Variable;
using Xunit;

namespace TorraLix.Tests
{
    [Collection("server")]
    public class SaveAndSignTests
    {
        /// <summary>
        /// The value is in the form returned by GetLocalDwgFilePath. It goes through
        /// FileUtil.ToLocalPath before every disk access here, but is passed as is to
        /// CloseFileWithSaveFlag and SignatureFactory.
        /// </summary>
        private readonly string folder;

        public SaveAndSignTests(ServerFixture server)
        {
            ApplicationVariable.workSpace = Path.Combine(server.Root, "workSave");
            folder = CommonUtil.GetLocalDwgFilePath("P001", "PK001", "S001", "JG");
            Directory.CreateDirectory(FileUtil.ToLocalPath(folder));
        }

        /// <summary>An empty drawing saved at name in the design folder; returns its path.</summary>
        private string NewDrawing(string name)
        {
            string path = FileUtil.ToLocalPath(folder + name);
            // The arguments build a default drawing with no document attached, so the file can be
            // written without opening it in the editor.
            using (Database db = new Database(true, true))
            {
                db.SaveAs(path, DwgVersion.AC1032);
            }
            return path;
        }

        [Fact]
        public void SavingAnOpenedDesignDrawingGivesItsRelationTheSavedMd5AndReferences()
        {
            string beam = NewDrawing("梁构件.dwg"), local = NewDrawing("结施-保存.dwg");
            // The MD5 of the freshly saved file stands for the downloaded copy; the relation
            // starts with this value, so any later change shows the save updated it.
            string downloaded = FileUtil.GetFileMD5(local);
            RefRelationManage relations = new RefRelationManage();
            relations.insertOrUpdateRefRelation("P001", "PK001", new List<RefMainDrawData> { new RefMainDrawData { dwgFileId = "DSAVE", md5 = downloaded } });
            Assert.True(CADUtil.OpenFile(local));
            // Registering the open file under DSAVE as a design file is what links the later save
            // to the DSAVE relation row.
            ApplicationVariable.openFileManage.addFile("P001", "PK001", "S001", "JG", "DSAVE", local, "U001", 0, (int)DwgFileTypeEnum.DesignFile);

            // Attaching an xref gives the save a reference to record.
            CADUtil.GetActiveDoc().Database.AttachXref(beam, "梁构件");
            CADUtil.CloseFileWithSaveFlag(local, true);

            RefMainDrawData saved = Assert.Single(relations.GetRefRelation("P001", "PK001", new List<string> { "DSAVE" }));
            Assert.NotEqual(downloaded, saved.md5);
            Assert.Equal(FileUtil.GetFileMD5(local), saved.md5);
            // The relation holds the referenced file name with path type 0.
            Assert.Equal(("梁构件.dwg", 0), saved.refList.Select(r => (r.refFileName, r.pathType)).Single());
        }

        [Fact]
        public void ExportSignsTheFramesThatNameSignersAndLogsADrawingWithoutThemAsNotSigned()
        {
            // The frame drawing carries the two attribute tags that InsertingDrawFrame fills.
            string frame = Path.Combine(ApplicationVariable.workSpace, "frame.dwg");
            using (Database db = new Database(true, true))
            {
                BlockTableRecord model = (BlockTableRecord)((BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite);
                model.AppendEntity(new AttributeDefinition { Tag = "图号" });
                model.AppendEntity(new AttributeDefinition { Tag = "设计" });
                db.SaveAs(frame, DwgVersion.AC1032);
            }
            // One drawing gets a designer name and the other gets an empty value, so there is one
            // success case and one failure case.
            foreach ((string name, string designer) in new[] { ("结施-签名.dwg", "张三"), ("结施-无签名.dwg", "") })
            {
                Assert.True(CADUtil.OpenFile(NewDrawing(name)));
                // The attribute values are matched to the frame's tags by the Hashtable keys.
                CADUtil.InsertingDrawFrame(frame, "A1图框", Point3d.Origin, new Scale3d(1), 0, new Hashtable { { "图号", name }, { "设计", designer } });
                CADUtil.CloseFileWithSaveFlag(folder + name, true);
            }

            List<CommonFileNodeForBathOperateNode> files = new[] { "结施-签名.dwg", "结施-无签名.dwg" }.Select(n => new CommonFileNodeForBathOperateNode { dwgFileName = n }).ToList();
            IList<DwgFileLog> logs = new SignatureFactory(folder, files).DoSign();

            // The logs come back in the order of the files list, and the drawing with an empty
            // designer fails with its message.
            Assert.Equal(new[] { (true, ""), (false, "图框中没有签名人") }, logs.Select(l => (l.IsSuccess, l.Info)));
            // An empty database is opened, and then the signed file is read into it to look for a
            // text entity holding the designer's name in model space.
            using (Database db = new Database(false, true))
            {
                db.ReadDwgFile(FileUtil.ToLocalPath(folder + "结施-签名.dwg"), FileOpenMode.OpenForReadAndAllShare, true, "");
                BlockTableRecord model = (BlockTableRecord)((BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead);
                Assert.Contains(model.Select(id => id.GetObject(OpenMode.ForRead)).OfType<DBText>(), t => t.TextString == "张三");
            }
        }
    }
}
