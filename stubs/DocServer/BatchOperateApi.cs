// Stand-in for the document server: what the batch operations ask for, the PDFs of a drawing
// (the plotted ones and the signed ones) and the subitems a user takes part in.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class BatchOperateApi
    {
        public static void Map(WebApplication app, Store store)
        {
            // Every PDF of the drawing; pdfFileUrl is the path under /files/.
            Api.Post(app, "/api/batch/basePdfInfo", (p, _) => PdfList(store, p, "pdfFileUrl"));

            // The signed PDFs of the drawing.
            Api.Post(app, "/api/batch/qmPdfInfo", (p, _) => PdfList(store, p, "signFileUrl"));

            // The subitems of the packet the user takes part in, in any role.
            Api.Post(app, "/api/project/getRelateSubitemList", (p, user) =>
            {
                List<string> ids = store.Find("projectUsers", ("projectId", (string)p["projectId"] ?? "-"), ("projectPacketId", (string)p["projectPacketId"] ?? "-"), ("userId", (string)user["userId"]))
                    .Select(u => (string)u["projectSubitemId"]).Distinct().ToList();
                JArray list = new JArray(store.Find("subitems", ("projectId", (string)p["projectId"] ?? "-"), ("projectPacketId", (string)p["projectPacketId"] ?? "-"))
                    .Where(s => ids.Contains((string)s["projectSubitemId"]))
                    .Select(s => new JObject { ["projectSubitemId"] = s["projectSubitemId"], ["projectSubitemName"] = s["projectSubitemName"] }));
                return Api.Ok(new JObject { ["LIST"] = list });
            });
        }

        private static JObject PdfList(Store store, JObject p, string urlField)
        {
            JObject dwg = store.Find("dwgFiles", ("projectId", (string)p["projectId"]), ("dwgFileId", (string)p["dwgFileId"])).FirstOrDefault();
            if (dwg == null)
            {
                return Api.Fail("图纸不存在。");
            }
            JArray list = new JArray(store.Find("pdfFiles", ("projectId", (string)p["projectId"]), ("dwgFileId", (string)p["dwgFileId"]))
                .Where(r => !string.IsNullOrEmpty((string)r[urlField]))
                .Select(r => new JObject { ["dwgFileName"] = dwg["dwgFileName"], ["pdfFileName"] = r["pdfFileName"], ["pdfFileUrl"] = r[urlField] }));
            return Api.Ok(new JObject { ["LIST"] = list });
        }
    }
}
