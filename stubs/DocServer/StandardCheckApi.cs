// Stand-in for the document server: the standard check: its configuration files, the latest
// version of the checked drawings and the signatures of the drawings that passed.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class StandardCheckApi
    {
        public static void Map(WebApplication app, Store store)
        {
            Api.Post(app, "/api/standardcheck/configs", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray(store.Find("standardCheckConfigs", ("specialtyCode", (string)p["specialtyCode"])))
            }));

            // dwgFileIds: comma separated; ids of other projects or deleted drawings are left out.
            Api.Post(app, "/api/project/getLatestDwgFileInfoByFileId", (p, _) =>
            {
                List<string> ids = ((string)p["dwgFileIds"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
                return Api.Ok(new JObject
                {
                    ["LIST"] = new JArray(ids.Select(id => store.Find("dwgFiles", ("projectId", (string)p["projectId"] ?? "-"), ("dwgFileId", id)).FirstOrDefault())
                        .Where(f => f != null && (int?)f["deleteFlag"] != 1).Select(f => FinishedApi.Row(store, f)))
                });
            });

            // The signatures replace those stored for the same version; the drawing is marked as checked.
            Api.Post(app, "/api/project/signatureCheck", (p, user) =>
            {
                JArray list = p["LIST"] as JArray ?? new JArray();
                List<JObject> files = list.Select(s => store.Find("dwgFiles", ("projectId", (string)s["projectId"] ?? "-"), ("dwgFileId", (string)s["dwgFileId"] ?? "-")).FirstOrDefault()).ToList();
                if (list.Count == 0 || files.Contains(null))
                {
                    return Api.Fail("图纸不存在。");
                }
                foreach (string detailId in list.Select(s => (string)s["dwgFileDetailId"]).Distinct().ToList())
                {
                    foreach (JObject old in store.Find("signatures", ("dwgFileDetailId", detailId ?? "")).Where(s => (string)s["dwgFileDetailId"] == detailId).ToList())
                    {
                        store.Table("signatures").Remove(old);
                    }
                }
                foreach (JObject signature in list.OfType<JObject>())
                {
                    JObject record = (JObject)signature.DeepClone();
                    record["userId"] = user["userId"];
                    record["checkTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    store.Table("signatures").Add(record);
                }
                foreach (JObject file in files)
                {
                    file["standardCheck"] = true;
                }
                return Api.Ok(null);
            });
        }
    }
}
