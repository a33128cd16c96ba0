// Stand-in for the document server: finished-product submit and the leader's confirm, the references
// between drawings, the subitems a user is responsible for, the catalogue frames and key orders, and the
// finished drawings of a subitem with those they reference.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class FinishedApi
    {
        /// <summary>The role codes of a specialty leader (main, minor).</summary>
        public static readonly string[] LeaderRoles = { "RD008", "RD021" };

        /// <summary>Whether the user leads the specialty of the record (a drawing or a PDF) in its subitem.</summary>
        public static bool Leads(Store store, JObject record, string userId)
        {
            return store.Find("projectUsers", ("projectId", (string)record["projectId"]), ("projectSubitemId", (string)record["projectSubitemId"] ?? "-"),
                ("specialtyCode", (string)record["specialtyCode"] ?? "-"), ("userId", userId)).Any(u => LeaderRoles.Contains((string)u["roleCode"]));
        }

        public static void Map(WebApplication app, Store store)
        {
            Api.Post(app, "/api/project/getMyDwgList", (p, user) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray(Drawings(store, p).Where(f => (string)f["designerUserId"] == (string)user["userId"]).Select(f => Row(store, f)))
            }));
            Api.Post(app, "/api/project/getSubitemDwgList", (p, _) => Api.Ok(new JObject { ["LIST"] = new JArray(Drawings(store, p).Select(f => Row(store, f))) }));

            // The drawings each given version references, and those drawings' records.
            Api.Post(app, "/api/project/getDwgFileExternalRefInfo", (p, _) =>
            {
                JArray refs = new JArray();
                List<JObject> files = new List<JObject>();
                foreach (JToken info in p["fileInfo"] ?? new JArray())
                {
                    foreach (JObject rel in store.Find("dwgRefs", ("dwgFileDetailId", (string)info["dwgFileDetailId"] ?? "-")))
                    {
                        JObject file = store.Find("dwgFiles", ("projectId", (string)p["projectId"]), ("dwgFileId", (string)rel["refDwgFileId"] ?? "-")).FirstOrDefault();
                        if (file == null)
                        {
                            continue;
                        }
                        refs.Add(new JObject { ["dwgFileDetailId"] = rel["dwgFileDetailId"], ["refDwgFileId"] = rel["refDwgFileId"] });
                        if (!files.Contains(file))
                        {
                            files.Add(file);
                        }
                    }
                }
                return Api.Ok(new JObject { ["LIST"] = refs, ["FILELIST"] = new JArray(files.Select(f => Row(store, f))) });
            });

            // Submit: drawing versions become submitted (2), component versions finished (1).
            Api.Post(app, "/api/project/updateDrawsFinishedFlag", (p, _) =>
            {
                List<(string id, int flag)> ids = Ids(p["designDetailIds"]).Select(id => (id, 2)).Concat(Ids(p["partDetailIds"]).Select(id => (id, 1))).ToList();
                string missing = ids.Select(i => i.id).FirstOrDefault(id => Version(store, (string)p["projectId"], id) == null);
                if (missing != null)
                {
                    return Api.Fail("图纸版本不存在：" + missing);
                }
                foreach ((string id, int flag) in ids)
                {
                    SetFlag(store, (string)p["projectId"], id, flag);
                }
                return Api.Ok(null);
            });

            // Confirm: a submitted version of a drawing whose subitem and specialty the user leads becomes finished.
            Api.Post(app, "/api/project/updateFinishedFlagByProfessionalLeader", (p, user) =>
            {
                JArray list = new JArray();
                foreach (JToken id in p["detailIds"] ?? new JArray())
                {
                    JObject version = Version(store, (string)p["projectId"], (string)id);
                    JObject file = version == null ? null : store.Find("dwgFiles", ("dwgFileId", (string)version["dwgFileId"])).First();
                    bool ok = version != null && ((int?)version["dwgFinishedFlag"] ?? 0) == 2 && Leads(store, file, (string)user["userId"]);
                    if (ok)
                    {
                        SetFlag(store, (string)p["projectId"], (string)id, 1);
                    }
                    list.Add(new JObject { ["dwgFileDetailId"] = id, ["successFlag"] = ok });
                }
                return Api.Ok(new JObject { ["LIST"] = list });
            });

            // The user's role in the packet (a leader role first) and the subitems the user leads.
            Api.Post(app, "/api/project/getResponsibleSubitemInfo", (p, user) =>
            {
                List<JObject> roles = store.Find("projectUsers", ("projectId", (string)p["projectId"] ?? "-"), ("projectPacketId", (string)p["projectPacketId"] ?? "-"), ("userId", (string)user["userId"])).ToList();
                List<JObject> leads = roles.Where(u => LeaderRoles.Contains((string)u["roleCode"])).ToList();
                JObject role = leads.FirstOrDefault() ?? roles.FirstOrDefault();
                JArray subitems = new JArray(leads.Select(u => (string)u["projectSubitemId"]).Distinct()
                    .Select(id => store.Find("subitems", ("projectSubitemId", id)).FirstOrDefault()).Where(s => s != null)
                    .Select(s => new JObject { ["projectSubitemId"] = s["projectSubitemId"], ["projectSubitemName"] = s["projectSubitemName"] }));
                return Api.Ok(new JObject { ["OBJ"] = role?["roleCode"], ["OBJ2"] = role?["specialtyCode"], ["LIST"] = subitems });
            });

            Api.Post(app, "/api/project/getFileIDByFileName", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray((p["fileNames"] ?? new JArray()).Select(name => new JObject
                {
                    ["dwgFileId"] = (string)store.Find("dwgFiles", ("projectId", (string)p["projectId"]), ("projectPacketId", (string)p["projectPacketId"]), ("dwgFileName", (string)name ?? "-"))
                        .FirstOrDefault(f => (int?)f["deleteFlag"] != 1)?["dwgFileId"] ?? "",
                    ["dwgFileName"] = name
                }))
            }));

            // The stored reference relation of each version, with the MD5 of the server's file.
            Api.Post(app, "/api/project/getRefRelationList", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray((p["dwgFileDetailIds"] ?? new JArray()).Select(id => Version(store, (string)p["projectId"], (string)id)).Where(v => v != null).Select(v => new JObject
                {
                    ["dwgFileId"] = v["dwgFileId"],
                    ["dwgFileDetailId"] = v["dwgFileDetailId"],
                    ["md5"] = v["md5"],
                    ["refList"] = v["refList"] ?? new JArray()
                }))
            }));

            Api.Post(app, "/api/drawframe/getCatalogDrawFrame", (p, _) => Api.Ok(new JObject { ["LIST"] = new JArray(store.Find("drawFrames").Where(f => (int?)f["catalogFlag"] == 1)) }));
            Api.Post(app, "/api/drawframe/getCatalogKeySortList", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray(store.Find("catalogKeySorts", ("specialtyCode", (string)p["specialtyCode"] ?? "-")).OrderBy(k => (int)k["sortNo"]))
            }));

            // The finished drawings of a subitem (specialties given or all; partsFlag 0: drawings and components)
            // at their latest finished version, grouped by specialty.
            Api.Post(app, "/api/project/getFinishedFileList", (p, _) =>
            {
                List<string> codes = (p["specialtyCodes"] as JArray ?? new JArray()).Select(c => (string)c).ToList();
                int partsFlag = (int?)p["partsFlag"] ?? 0;
                return Api.Ok(new JObject
                {
                    ["LIST"] = new JArray(store.Find("dwgFiles", ("projectSubitemId", (string)p["projectSubitemId"] ?? "-"))
                        .Where(f => (int?)f["deleteFlag"] != 1 && (codes.Count == 0 || codes.Contains((string)f["specialtyCode"])) && (partsFlag == 0 || (int?)f["partsFlag"] == partsFlag))
                        .Select(f => FinishedRow(store, f)).Where(r => r != null).OrderBy(r => (string)r["specialtyCode"]).ThenBy(r => (string)r["dwgFileName"]))
                });
            });

            // The given finished drawings and, through the references of their finished versions, the finished drawings they reference.
            Api.Post(app, "/api/project/getFormalXrefInfoList", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray(WithReferences(store, (string)p["projectId"], p["dwgFileIds"], f => FinishedRow(store, f)))
            }));
        }

        /// <summary>
        /// A drawing at one of its versions: that version's numbers and time, and the MD5s of the versions
        /// that kind picks, newest first.
        /// </summary>
        public static JObject VersionRow(Store store, JObject file, JObject version, Func<JObject, bool> kind)
        {
            JObject row = Row(store, file);
            foreach (string field in new[] { "dwgFileDetailId", "currentVersion", "temVersion", "md5", "dwgFileUpdateTime", "dwgFinishedFlag" })
            {
                row[field] = version[field] ?? row[field];
            }
            row["dwgFileVer"] = version["currentVersion"];
            row["dwgFileTmpVer"] = version["temVersion"];
            row["md5History"] = new JArray(store.Find("dwgVersions", ("dwgFileId", (string)file["dwgFileId"])).Where(kind)
                .OrderByDescending(v => (int)v["currentVersion"]).ThenByDescending(v => (int)v["temVersion"]).Select(v => v["md5"]));
            return row;
        }

        /// <summary>
        /// A drawing at its latest finished version (null when none is finished), with the state of the drawings
        /// that version references (0 latest, 1 a newer version not finished, 2 not finished) and whether it has PDFs.
        /// </summary>
        public static JObject FinishedRow(Store store, JObject file)
        {
            Func<JObject, bool> finished = v => (int?)v["dwgFinishedFlag"] == 1;
            JObject version = store.Find("dwgVersions", ("dwgFileId", (string)file["dwgFileId"] ?? "-")).Where(finished)
                .OrderByDescending(v => (int)v["currentVersion"]).ThenByDescending(v => (int)v["temVersion"]).FirstOrDefault();
            if (version == null)
            {
                return null;
            }
            JObject row = VersionRow(store, file, version, finished);
            List<int> states = store.Find("dwgRefs", ("dwgFileDetailId", (string)version["dwgFileDetailId"])).Select(rel => ProjectApi.RefStatus(store, (string)file["projectId"], rel)).Where(s => s >= 0).ToList();
            row["refExist"] = states.Count > 0;
            row["referencePartStatus"] = states.Count == 0 ? 0 : states.Max();
            row["pdfExist"] = store.Find("pdfFiles", ("projectId", (string)file["projectId"]), ("dwgFileId", (string)file["dwgFileId"])).Any();
            row["finishedTime"] = version["finishedTime"];
            return row;
        }

        /// <summary>
        /// The rows of the given drawings of a project and of the drawings their rows' versions reference, each once;
        /// a drawing without a row (deleted, or rowOf answers null) is left out.
        /// </summary>
        public static List<JObject> WithReferences(Store store, string projectId, JToken dwgFileIds, Func<JObject, JObject> rowOf)
        {
            List<JObject> rows = new List<JObject>();
            Queue<string> ids = new Queue<string>((dwgFileIds as JArray ?? new JArray()).Select(id => (string)id));
            HashSet<string> seen = new HashSet<string>();
            while (ids.Count > 0)
            {
                string id = ids.Dequeue();
                JObject file = string.IsNullOrEmpty(id) || !seen.Add(id) ? null : store.Find("dwgFiles", ("projectId", projectId ?? "-"), ("dwgFileId", id)).FirstOrDefault(f => (int?)f["deleteFlag"] != 1);
                JObject row = file == null ? null : rowOf(file);
                if (row == null)
                {
                    continue;
                }
                rows.Add(row);
                foreach (JObject rel in store.Find("dwgRefs").Where(r => !string.IsNullOrEmpty((string)row["dwgFileDetailId"]) && (string)r["dwgFileDetailId"] == (string)row["dwgFileDetailId"]))
                {
                    ids.Enqueue((string)rel["refDwgFileId"]);
                }
            }
            return rows;
        }

        /// <summary>The drawings of a subitem that are not deleted.</summary>
        private static IEnumerable<JObject> Drawings(Store store, JObject p)
        {
            return store.Find("dwgFiles", ("projectId", (string)p["projectId"] ?? "-"), ("projectPacketId", (string)p["projectPacketId"]), ("projectSubitemId", (string)p["projectSubitemId"] ?? "-"))
                .Where(f => (int?)f["deleteFlag"] != 1);
        }

        /// <summary>A drawing as the lists show it: its versions' MD5s newest first, and the latest earlier version that was submitted or finished.</summary>
        public static JObject Row(Store store, JObject file)
        {
            List<JObject> versions = store.Find("dwgVersions", ("dwgFileId", (string)file["dwgFileId"] ?? "-"))
                .OrderByDescending(v => (int)v["currentVersion"]).ThenByDescending(v => (int)v["temVersion"]).ToList();
            JObject pre = versions.FirstOrDefault(v => (string)v["dwgFileDetailId"] != (string)file["dwgFileDetailId"] && ((int?)v["dwgFinishedFlag"] ?? 0) > 0);
            JObject row = (JObject)file.DeepClone();
            row["dwgFileVer"] = file["currentVersion"];
            row["dwgFileTmpVer"] = file["temVersion"];
            row["dwgFinishedFlag"] = (int?)file["dwgFinishedFlag"] ?? 0;
            row["md5History"] = new JArray(versions.Where(v => !string.IsNullOrEmpty((string)v["md5"])).Select(v => v["md5"]));
            row["preDwgFileVerJoin"] = pre == null ? 0 : (int)pre["currentVersion"];
            row["preDwgFinishedFlag"] = pre == null ? 0 : (int)pre["dwgFinishedFlag"];
            row["preDwgFileDetailId"] = pre?["dwgFileDetailId"];
            row["pdfExist"] = store.Find("pdfFiles", ("projectId", (string)file["projectId"] ?? "-"), ("dwgFileId", (string)file["dwgFileId"])).Any();
            if (string.IsNullOrEmpty((string)row["dwgFileUpdateTime"]))
            {
                row.Remove("dwgFileUpdateTime");
            }
            return row;
        }

        private static IEnumerable<string> Ids(JToken csv)
        {
            return ((string)csv ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        private static JObject Version(Store store, string projectId, string detailId)
        {
            JObject version = store.Find("dwgVersions", ("dwgFileDetailId", detailId ?? "-")).FirstOrDefault();
            return version != null && store.Find("dwgFiles", ("projectId", projectId), ("dwgFileId", (string)version["dwgFileId"])).Any() ? version : null;
        }

        /// <summary>The finished state of a version; the drawing's own state when it is the current version.</summary>
        public static void SetFlag(Store store, string projectId, string detailId, int flag)
        {
            JObject version = Version(store, projectId, detailId);
            version["dwgFinishedFlag"] = flag;
            if (flag == 1)
            {
                version["finishedTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            foreach (JObject file in store.Find("dwgFiles", ("dwgFileId", (string)version["dwgFileId"]), ("dwgFileDetailId", detailId)))
            {
                file["dwgFinishedFlag"] = flag;
            }
        }
    }
}
