// Stand-in for the document server: the PDF area (图档区), the PDFs plotted from finished drawings:
// plotting them in, listing a subitem's, showing one and removing them.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class PdfAreaApi
    {
        public static void Map(WebApplication app, Store store)
        {
            // The browser's view of a PDF: by its id, or the newest PDF of a drawing.
            app.MapGet("/pdf/show", (string projectId, string pdfFileId, string dwgFileId) =>
            {
                JObject pdf;
                lock (Api.Sync)
                {
                    pdf = store.Find("pdfFiles", ("projectId", projectId ?? "-"), ("pdfFileId", pdfFileId), ("dwgFileId", dwgFileId)).LastOrDefault();
                }
                string local = pdf == null ? null : FileApi.LocalPath(store, (string)pdf["pdfFileUrl"]);
                return local != null && File.Exists(local) ? Results.File(File.ReadAllBytes(local), "application/pdf") : Results.NotFound();
            });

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
                if (string.IsNullOrEmpty(projectId) || string.IsNullOrEmpty(dwgFileId) || string.IsNullOrEmpty(pdfFileName))
                {
                    return Api.Fail("项目、图纸或PDF文件名为空。");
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

            // The PDFs of a subitem by specialty and name, and the user's role in the subitem (a leader role first).
            Api.Post(app, "/api/pdfarea/list", (p, user) =>
            {
                string subitemId = (string)p["projectSubitemId"] ?? "-";
                JArray list = new JArray(store.Table("pdfFiles").OfType<JObject>().Select(r => Row(store, r)).Where(r => (string)r["projectSubitemId"] == subitemId)
                    .OrderBy(r => (string)r["specialtyCode"]).ThenBy(r => (string)r["pdfFileName"]));
                List<string> roles = store.Find("projectUsers", ("projectSubitemId", subitemId), ("userId", (string)user["userId"])).Select(u => (string)u["roleCode"]).ToList();
                return Api.Ok(new JObject { ["LIST"] = list, ["OBJ"] = roles.FirstOrDefault(r => FinishedApi.LeaderRoles.Contains(r)) ?? roles.FirstOrDefault() ?? "" });
            });

            // pdfFileIds (comma separated): each the user designed or leads the specialty of in its subitem; records and files go.
            Api.Post(app, "/api/pdfarea/batchRemove", (p, user) =>
            {
                List<JObject> pdfs = ((string)p["pdfFileIds"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(id => store.Find("pdfFiles", ("projectId", (string)p["projectId"] ?? "-"), ("pdfFileId", id)).FirstOrDefault()).ToList();
                foreach (JObject row in pdfs.Select(r => Row(store, r)))
                {
                    if ((string)row["designerUserId"] != (string)user["userId"] && !FinishedApi.Leads(store, row, (string)user["userId"]))
                    {
                        return Api.Fail("没有删除" + row["pdfFileName"] + "的权限。");
                    }
                }
                foreach (JObject pdf in pdfs)
                {
                    foreach (string url in new[] { "pdfFileUrl", "signFileUrl", "signSealFileUrl" }.Select(f => (string)pdf[f]).Where(u => !string.IsNullOrEmpty(u)))
                    {
                        File.Delete(FileApi.LocalPath(store, url));
                    }
                    store.Table("pdfFiles").Remove(pdf);
                }
                return Api.Ok(null);
            });
        }

        /// <summary>A PDF with what its drawing knows of it: packet, subitem, designer, specialty and its name.</summary>
        private static JObject Row(Store store, JObject pdf)
        {
            JObject row = (JObject)pdf.DeepClone();
            JObject dwg = store.Find("dwgFiles", ("dwgFileId", (string)pdf["dwgFileId"] ?? "-")).FirstOrDefault();
            foreach (string field in new[] { "projectPacketId", "projectSubitemId", "designerUserId", "designerUserName", "specialtyCode", "specialtyName" })
            {
                if (string.IsNullOrEmpty((string)row[field]))
                {
                    row[field] = dwg?[field];
                }
            }
            if (string.IsNullOrEmpty((string)row["specialtyName"]))
            {
                row["specialtyName"] = store.Find("specialties", ("specialtyCode", (string)row["specialtyCode"] ?? "-")).FirstOrDefault()?["specialtyName"];
            }
            return row;
        }
    }
}
