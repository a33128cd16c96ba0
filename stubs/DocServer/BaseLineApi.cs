// Stand-in for the document server: baselines of a packet and specialty, and the drawing versions put into them.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class BaseLineApi
    {
        public static void Map(WebApplication app, Store store)
        {
            Api.Post(app, "/api/baseline/create", (p, _) =>
            {
                string name = ((string)p["baseLineName"] ?? "").Trim();
                if (name.Length == 0)
                {
                    return Api.Fail("基线名称不能为空。");
                }
                if (Of(store, p).Any(r => (string)r["baseLineName"] == name))
                {
                    return Api.Fail("基线名称已存在：" + name);
                }
                JObject line = new JObject
                {
                    ["baseLineId"] = store.NewId(),
                    ["baseLineName"] = name,
                    ["createTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    ["projectId"] = p["projectId"],
                    ["projectPacketId"] = p["projectPacketId"],
                    ["specialtyCode"] = p["specialtyCode"],
                    ["createUserId"] = p["createUserId"],
                    ["createUserName"] = p["createUserName"]
                };
                store.Table("baseLines").Add(line);
                return Api.Ok(new JObject { ["LIST"] = new JArray(line) });
            });

            // Newest first.
            Api.Post(app, "/api/baseline/latest", (p, _) =>
            {
                JArray list = new JArray(Of(store, p).Reverse());
                return Api.Ok(new JObject { ["LIST"] = list });
            });

            // Each drawing goes into the baseline with its current version.
            Api.Post(app, "/api/baseline/setDwgs", (p, user) =>
            {
                JObject line = store.Find("baseLines", ("baseLineId", (string)p["baseLineId"])).FirstOrDefault();
                List<JObject> files = ((JArray)p["dwgFileIds"] ?? new JArray())
                    .Select(id => string.IsNullOrEmpty((string)id) ? null : store.Find("dwgFiles", ("projectId", (string)p["projectId"]), ("dwgFileId", (string)id)).FirstOrDefault()).ToList();
                if (line == null || string.IsNullOrEmpty((string)p["baseLineId"]) || files.Count == 0 || files.Contains(null))
                {
                    return Api.Fail("基线或图纸不存在。");
                }
                JArray members = store.Table("baseLineDwgs");
                foreach (JObject file in files)
                {
                    members.Where(r => (string)r["baseLineId"] == (string)line["baseLineId"] && (string)r["dwgFileId"] == (string)file["dwgFileId"]).ToList().ForEach(r => r.Remove());
                    members.Add(new JObject
                    {
                        ["baseLineId"] = line["baseLineId"],
                        ["dwgFileId"] = file["dwgFileId"],
                        ["dwgFileDetailId"] = file["dwgFileDetailId"],
                        ["currentVersion"] = file["currentVersion"],
                        ["temVersion"] = file["temVersion"],
                        ["userId"] = p["userId"]
                    });
                }
                return Api.Ok(null);
            });
        }

        private static IEnumerable<JObject> Of(Store store, JObject p)
        {
            return store.Find("baseLines", ("projectId", (string)p["projectId"]), ("projectPacketId", (string)p["projectPacketId"]),
                ("specialtyCode", (string)p["specialtyCode"]));
        }
    }
}
