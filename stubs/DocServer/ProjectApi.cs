// Stand-in for the document server: project list, members, designer, new file names, reference status.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class ProjectApi
    {
        public static void Map(WebApplication app, Store store)
        {
            // year 0 with cmd "" is every year; cmd "年前" is the years before year; bCollect false leaves out finished projects.
            Api.Post(app, "/api/project/list", (p, _) =>
            {
                int year = (int?)p["year"] ?? 0;
                string cmd = (string)p["cmd"] ?? "";
                string search = (string)p["search"] ?? "";
                JArray list = new JArray(store.Find("projects").Where(r =>
                    (year == 0 || (cmd == "年前" ? (int)r["year"] < year : (int)r["year"] == year))
                    && ((bool?)p["bCollect"] == true || (int?)r["finishFlag"] != 1)
                    && (((string)r["projectCode"]).Contains(search) || ((string)r["projectName"]).Contains(search))));
                return Api.Ok(new JObject { ["LIST"] = list });
            });

            Api.Post(app, "/api/project/users", (p, _) =>
            {
                JArray list = new JArray(store.Find("projectUsers", ("projectId", (string)p["projectId"]), ("projectPacketId", (string)p["projectPacketId"]),
                        ("specialtyCode", (string)p["specialtyCode"]))
                    .GroupBy(r => (string)r["userId"]).Select(g => new JObject { ["userId"] = g.Key, ["userName"] = g.First()["userName"] }));
                return Api.Ok(new JObject { ["LIST"] = list });
            });

            Api.Post(app, "/api/project/updDesigner", (p, _) =>
            {
                List<JObject> files = ((JArray)p["dwgFileIds"] ?? new JArray())
                    .Select(id => string.IsNullOrEmpty((string)id) ? null : store.Find("dwgFiles", ("projectId", (string)p["projectId"]), ("dwgFileId", (string)id)).FirstOrDefault()).ToList();
                if (files.Count == 0 || files.Contains(null) || string.IsNullOrEmpty((string)p["designerUserId"]))
                {
                    return Api.Fail("图纸或设计人不存在。");
                }
                foreach (JObject file in files)
                {
                    file["designerUserId"] = p["designerUserId"];
                    file["designerUserName"] = p["designerUserName"];
                }
                return Api.Ok(null);
            });

            // Each name as sent (without ".dwg"); used when a drawing of the packet has that name.
            Api.Post(app, "/api/project/allowCreateFileNames", (p, _) =>
            {
                List<string> used = store.Find("dwgFiles", ("projectId", (string)p["projectId"]), ("projectPacketId", (string)p["projectPacketId"]))
                    .Where(r => (int?)r["deleteFlag"] != 1).Select(r => Path.GetFileNameWithoutExtension((string)r["dwgFileName"])).ToList();
                JArray list = new JArray(((JArray)p["dwgFileNames"] ?? new JArray()).Select(n => new JObject
                {
                    ["dwgFileName"] = n,
                    ["bused"] = used.Contains((string)n, StringComparer.OrdinalIgnoreCase)
                }));
                return Api.Ok(new JObject { ["LIST"] = list });
            });

            // The files a finished drawing version references: 0 latest, 1 a newer version not finished, 2 not finished.
            Api.Post(app, "/api/project/refDetailInfo", (p, _) =>
            {
                JArray list = new JArray();
                foreach (JObject rel in store.Find("dwgRefs").Where(r => (string)r["dwgFileDetailId"] == (string)p["dwgFileDetailId"]))
                {
                    JObject file = store.Find("dwgFiles", ("projectId", (string)p["projectId"]), ("dwgFileId", (string)rel["refDwgFileId"])).FirstOrDefault();
                    if (file == null)
                    {
                        continue;
                    }
                    int status = (int?)file["dwgFinishedFlag"] != 1 ? 2 : (string)file["dwgFileDetailId"] == (string)rel["refDwgFileDetailId"] ? 0 : 1;
                    list.Add(new JObject
                    {
                        ["refDwgFileId"] = file["dwgFileId"],
                        ["dwgFileName"] = file["dwgFileName"],
                        ["currentVersion"] = file["currentVersion"],
                        ["refStatus"] = status
                    });
                }
                return Api.Ok(new JObject { ["LIST"] = list });
            });
        }
    }
}
