// Stand-in for the document server: the PDF area (图档区), the PDFs plotted from finished drawings.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class PdfAreaApi
    {
        public static void Map(WebApplication app, Store store)
        {
            // A PDF name belongs to one drawing in a project's PDF area: a frame whose PDF name is
            // already held by another drawing is refused; the drawing's own PDF may be plotted again.
            Api.Post(app, "/api/pdfarea/isAllowedPlot", (p, _) =>
            {
                string projectId = (string)p["projectId"];
                JArray answers = new JArray();
                foreach (JObject item in (p["file"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    string dwgFileId = (string)item["dwgFileId"];
                    string pdfFileName = (string)item["pdfFileName"];
                    bool held = store.Find("pdfFiles", ("projectId", projectId)).Any(r => (string)r["pdfFileName"] == pdfFileName && (string)r["dwgFileId"] != dwgFileId);
                    answers.Add(new JObject { ["dwgFileId"] = dwgFileId, ["pdfFileName"] = pdfFileName, ["printFlag"] = !held });
                }
                return Api.Ok(new JObject { ["projectId"] = projectId, ["file"] = answers });
            });

            // The PDF of a frame, uploaded under /files/ at pdfFileUrl, is recorded with its drawing
            // and MD5; plotting the same frame of the drawing again replaces the record.
            Api.Post(app, "/api/pdfarea/insert", (p, user) =>
            {
                string projectId = (string)p["projectId"];
                string dwgFileId = (string)p["dwgFileId"];
                string pdfFileName = (string)p["pdfFileName"];
                string pdfFileUrl = (string)p["pdfFileUrl"];
                if (string.IsNullOrEmpty(projectId) || string.IsNullOrEmpty(dwgFileId) || string.IsNullOrEmpty(pdfFileName))
                {
                    return Api.Fail("项目、图纸或PDF文件名为空。");
                }
                if (string.IsNullOrEmpty(pdfFileUrl) || !File.Exists(FileApi.LocalPath(store, pdfFileUrl)))
                {
                    return Api.Fail("PDF文件不存在。");
                }
                if (store.Find("pdfFiles", ("projectId", projectId)).Any(r => (string)r["pdfFileName"] == pdfFileName && (string)r["dwgFileId"] != dwgFileId))
                {
                    return Api.Fail("图档区已有其他图纸的同名PDF。");
                }
                JObject record = store.Find("pdfFiles", ("projectId", projectId), ("dwgFileId", dwgFileId), ("pdfFileName", pdfFileName)).FirstOrDefault();
                if (record == null)
                {
                    record = new JObject { ["pdfFileId"] = store.NewId(), ["signFileUrl"] = null, ["signSealFileUrl"] = null };
                    store.Table("pdfFiles").Add(record);
                }
                foreach (string field in new[] { "projectId", "dwgFileId", "pdfFileName", "drawingFrame", "drawingFrameSize", "designerUserId", "designerUserName", "specialtyCode", "specialtyName", "drawCode", "drawMd5code", "pdfFileUrl" })
                {
                    record[field] = p[field];
                }
                JObject dwg = store.Find("dwgFiles", ("dwgFileId", dwgFileId)).FirstOrDefault();
                if (dwg != null)
                {
                    record["projectPacketId"] = dwg["projectPacketId"];
                    record["projectSubitemId"] = dwg["projectSubitemId"];
                }
                record["userId"] = user["userId"];
                record["userName"] = user["userName"];
                record["pdfFileUpdateTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                return Api.Ok(new JObject { ["pdfFileId"] = record["pdfFileId"] });
            });
        }
    }
}
