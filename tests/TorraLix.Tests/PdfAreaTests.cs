/*
 * Tests the server-side rules for plotting PDFs and storing layer standards, with calls that go
 * through the client models to the document server started by the shared fixture. xUnit builds a
 * new instance of the class for each test, so the constructor logs in before every test and sets
 * the token that the model calls use. UploadPdf puts a real file on the server so that an insert
 * has a pdfFileUrl to record. Allowed wraps the project-level plot check and returns its print
 * flags by position. WriteXlsx builds a minimal spreadsheet package so that updateLaytransStandard
 * has a sheet to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Xunit;

namespace TorraLix.Tests
{
    [Collection("server")]
    public class PdfAreaTests
    {
        private readonly ServerFixture server;

        public PdfAreaTests(ServerFixture server)
        {
            this.server = server;
            // The login stores the session in ApplicationVariable, and server.Token reads it back,
            // so it must happen before any call that passes the token.
            server.Login();
        }

        /// <summary>Uploads a PDF under a new key as the area window does; returns the path under files/.</summary>
        private string UploadPdf(string content)
        {
            // The NAS folder is built from fixed project, packet, subitem and specialty codes, so
            // every upload from this helper goes to the same folder.
            string nasPath = CommonUtil.GetNasPdfFilePath("P001", "PK001", "S001", "JG");
            // The file name comes from a freshly generated primary key, so repeated calls within
            // one run do not overwrite each other.
            string pdfName = new DrawFrameModel().getPrimaryKeyId() + ".pdf";
            string local = Path.Combine(server.Root, pdfName);
            File.WriteAllText(local, content);
            Assert.True(new UtilModel().UploadDwgFile(nasPath, pdfName, local));
            // The NAS_SERVER_PATH prefix is cut off to give the relative form stored in
            // pdfFileUrl; for nasPath = NAS_SERVER_PATH + "a/b/" the result is "a/b/<key>.pdf",
            // which assumes nasPath starts with that prefix.
            return nasPath.Substring(CommonConstant.NAS_SERVER_PATH.Length) + pdfName;
        }

        private static List<bool> Allowed(params (string dwgFileId, string pdfFileName)[] frames)
        {
            // Every frame is checked under project P001 in a single request, one request entry per
            // tuple.
            IsPdfAllowedPlotedInfo reply = ProjectModel.IsAllowedPlotDwgToPdfArea(new IsPdfAllowedPlotedInfo("P001", frames.Select(f => new IsPdfAllowedPlotReqData(f.dwgFileId, f.pdfFileName)).ToList()));
            // The flags are read by position, so the assertions depend on the reply keeping the
            // order of the request.
            return reply.file.Select(f => f.printFlag).ToList();
        }

        [Fact]
        public void AnInsertedPdfNameIsRefusedToOtherDrawingsOnly()
        {
            // A new GUID in the name keeps earlier rows on the shared server, which lives for the
            // whole collection, from already holding this name.
            string name = "JG-" + Guid.NewGuid().ToString("N") + ".pdf";
            // Before anything is recorded, the same name is open to both drawings.
            Assert.Equal(new List<bool> { true, true }, Allowed(("DA", name), ("DB", name)));

            DataOfDwgPlotedToPDFArea data = new DataOfDwgPlotedToPDFArea { projectId = "P001", dwgFileId = "DA", pdfFileName = name, drawCode = "JG-01", specialtyCode = "JG", drawMd5code = "x", pdfFileUrl = UploadPdf("%PDF-1.4") };
            Assert.True(ProjectModel.InsertToDbAfterPlotedToPdfAaea(data));

            // After DA records the name, DA may still plot it, DB is refused that name, and DB may
            // still plot a different name.
            Assert.Equal(new List<bool> { true, false, true }, Allowed(("DA", name), ("DB", name), ("DB", "other-" + name)));
            data.dwgFileId = "DB";
            // Reusing the same record for DB is also refused at insert time, not only by the check
            // above.
            Assert.False(ProjectModel.InsertToDbAfterPlotedToPdfAaea(data));
        }

        [Fact]
        public void ALayerStandardIsStoredForAKnownSpecialtyFromItsSheet()
        {
            LaytransStandardModel model = new LaytransStandardModel();
            // The specialty list must contain JG with the name used below, since the update calls
            // pass that code and name pair.
            Assert.Contains(model.getSpecialtyList(server.Token), s => s.specialtyCode == "JG" && s.specialtyName == "结构");

            string xlsx = Path.Combine(server.Root, "laytrans.xlsx");
            // The first row is the header and the second row is one mapping from source layer to
            // standard layer.
            WriteXlsx(xlsx, "图层", new[] { new[] { "原图层", "标准图层" }, new[] { "WALL", "A-WALL" } });
            // The sheet is addressed by its name followed by "$".
            Assert.True(model.updateLaytransStandard(xlsx, "图层$", "JG", "结构", server.Token));
            // A sheet name that is not in the workbook makes the update return false.
            Assert.False(model.updateLaytransStandard(xlsx, "Sheet9$", "JG", "结构", server.Token));
            // A specialty code that is not known makes the update return false, even with a valid
            // sheet.
            Assert.False(model.updateLaytransStandard(xlsx, "图层$", "XX", "无", server.Token));
        }

        /// <summary>The smallest workbook: one sheet of inline strings.</summary>
        private static void WriteXlsx(string path, string sheetName, string[][] rows)
        {
            // Row numbers are 1-based and column letters come from 'A' + c, so the value at
            // rows[1][1] lands in cell "B2". This scheme only reaches 26 columns.
            string cells = string.Concat(rows.Select((row, r) => "<row r=\"" + (r + 1) + "\">"
                + string.Concat(row.Select((v, c) => "<c r=\"" + (char)('A' + c) + (r + 1) + "\" t=\"inlineStr\"><is><t>" + v + "</t></is></c>")) + "</row>"));
            // The five parts are the minimum that a reader needs to find the worksheet: content
            // types, a root relationship to the workbook, the workbook naming its single sheet,
            // the workbook relationship to sheet1, and the sheet data.
            Dictionary<string, string> parts = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
                ["_rels/.rels"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                ["xl/workbook.xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"" + sheetName + "\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" + cells + "</sheetData></worksheet>"
            };
            // In Create mode, ZipFile.Open fails if the file already exists.
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, string> part in parts)
                {
                    // Disposing the writer closes the entry stream before the next entry is
                    // created, because an archive in Create mode allows only one entry to be open
                    // at a time.
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                    {
                        writer.Write(part.Value);
                    }
                }
            }
        }
    }
}
