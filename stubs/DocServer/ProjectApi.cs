// Stand-in for the document server: project list, members, designer, new file names, reference status,
// a user's roles, deleting and renaming a drawing, and the references of a version.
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
                    list.Add(new JObject
                    {
                        ["refDwgFileId"] = file["dwgFileId"],
                        ["dwgFileName"] = file["dwgFileName"],
                        ["currentVersion"] = file["currentVersion"],
                        ["refStatus"] = RefStatus(store, (string)p["projectId"], rel)
                    });
                }
                return Api.Ok(new JObject { ["LIST"] = list });
            });

            // Every role the user holds in the project.
            Api.Post(app, "/api/project/getUserProjectRoleList", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray(store.Find("projectUsers", ("projectId", (string)p["projectId"] ?? "-"), ("userId", (string)p["userId"] ?? "-")).Select(u => new JObject
                {
                    ["roleCode"] = u["roleCode"],
                    ["projectPacketId"] = u["projectPacketId"],
                    ["projectSubitemId"] = u["projectSubitemId"],
                    ["specialtyCode"] = u["specialtyCode"]
                }))
            }));

            // Of the specialties sps (comma separated), those in which the user holds roleCode in the subitem.
            Api.Post(app, "/api/project/getSubitemSpecialtyDynamicRoleExist", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray(((string)p["sps"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct()
                    .Where(sp => store.Find("projectUsers", ("projectId", (string)p["projectId"] ?? "-"), ("projectSubitemId", (string)p["subitemId"] ?? "-"), ("specialtyCode", sp),
                        ("userId", (string)p["userId"] ?? "-"), ("roleCode", (string)p["roleCode"] ?? "-")).Any()))
            }));

            Api.Post(app, "/api/project/getAllowLogicalDel", (p, user) =>
            {
                JObject file = Drawing(store, p);
                return file == null ? Api.Fail("图纸不存在。") : Api.Ok(new JObject { ["allowFlag"] = MayDelete(store, file, (string)user["userId"]) });
            });

            // The drawing stays, flagged as deleted.
            Api.Post(app, "/api/project/logicallyDelDWG", (p, user) =>
            {
                JObject file = Drawing(store, p);
                if (file == null)
                {
                    return Api.Fail("图纸不存在。");
                }
                if (!MayDelete(store, file, (string)user["userId"]))
                {
                    return Api.Fail("没有删除该图纸的权限。");
                }
                file["deleteFlag"] = 1;
                file["deleteUserId"] = user["userId"];
                file["deleteTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                return Api.Ok(null);
            });

            // Its designer may give the drawing (by its current version) a name no other drawing of the packet has.
            Api.Post(app, "/api/project/getAllowRenameDWGFile", (p, user) =>
            {
                string name = (string)p["dwgFileName"];
                JObject file = string.IsNullOrEmpty((string)p["dwgFileDetailId"]) ? null : store.Find("dwgFiles", ("projectId", (string)p["projectId"] ?? "-"), ("dwgFileDetailId", (string)p["dwgFileDetailId"]))
                    .FirstOrDefault(f => (int?)f["deleteFlag"] != 1);
                if (file == null || string.IsNullOrEmpty(name))
                {
                    return Api.Fail("图纸不存在。");
                }
                if ((string)file["designerUserId"] != (string)user["userId"])
                {
                    return Api.Fail("只允许重命名自己绘制的图纸。");
                }
                if (store.Find("dwgFiles", ("projectId", (string)file["projectId"]), ("projectPacketId", (string)file["projectPacketId"]))
                    .Any(f => f != file && (int?)f["deleteFlag"] != 1 && string.Equals((string)f["dwgFileName"], name, StringComparison.OrdinalIgnoreCase)))
                {
                    return Api.Fail("图纸包中已存在同名文件。");
                }
                return Api.Ok(null);
            });

            // dwgFileDetailId is a version, or the relationUUID a new drawing was given (then its current version).
            Api.Post(app, "/api/project/createDwgFileExternalReferenceRelation", (p, _) =>
            {
                string id = (string)p["dwgFileDetailId"];
                JObject version = string.IsNullOrEmpty(id) ? null : store.Find("dwgVersions", ("dwgFileDetailId", id)).FirstOrDefault();
                if (version == null && !string.IsNullOrEmpty(id))
                {
                    JObject created = store.Find("dwgFiles", ("relationUUID", id)).FirstOrDefault();
                    version = created == null || string.IsNullOrEmpty((string)created["dwgFileDetailId"]) ? null : store.Find("dwgVersions", ("dwgFileDetailId", (string)created["dwgFileDetailId"])).FirstOrDefault();
                }
                if (version == null || !store.Find("dwgFiles", ("projectId", (string)p["projectId"] ?? "-"), ("dwgFileId", (string)version["dwgFileId"])).Any())
                {
                    return Api.Fail("图纸版本不存在。");
                }
                DesignApi.SetRefs(store, version, p["refList"] as JArray);
                return Api.Ok(new JObject { ["OBJ"] = version["dwgFileDetailId"] });
            });
        }

        /// <summary>State of a referenced drawing: 0 the version referenced is its finished current one, 1 it has a newer version, 2 it is not finished; -1 it is not in the project.</summary>
        public static int RefStatus(Store store, string projectId, JObject rel)
        {
            JObject file = store.Find("dwgFiles", ("projectId", projectId), ("dwgFileId", (string)rel["refDwgFileId"] ?? "-")).FirstOrDefault();
            if (file == null)
            {
                return -1;
            }
            return (int?)file["dwgFinishedFlag"] != 1 ? 2 : (string)file["dwgFileDetailId"] == (string)rel["refDwgFileDetailId"] ? 0 : 1;
        }

        /// <summary>The drawing (not deleted) of the project.</summary>
        private static JObject Drawing(Store store, JObject p)
        {
            return string.IsNullOrEmpty((string)p["dwgFileId"]) ? null
                : store.Find("dwgFiles", ("projectId", (string)p["projectId"] ?? "-"), ("dwgFileId", (string)p["dwgFileId"])).FirstOrDefault(f => (int?)f["deleteFlag"] != 1);
        }

        /// <summary>A drawing not handed over is deleted by its designer; a handed-over one by a leader of its specialty in its subitem.</summary>
        private static bool MayDelete(Store store, JObject file, string userId)
        {
            if (((int?)file["referenceFlag"] ?? 0) == 0)
            {
                return (string)file["designerUserId"] == userId;
            }
            return FinishedApi.Leads(store, file, userId);
        }
    }
}
