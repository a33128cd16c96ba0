// Stand-in for the document server: the design area: uploads of new drawing versions with their
// references, packets, batches, subitem types, the subitems of a batch, the drawings of a subitem,
// the newest version of drawings and the drawings they reference.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class DesignApi
    {
        public static void Map(WebApplication app, Store store)
        {
            // After the file's PUT (which records the version): the version's references, its finished state
            // (partsFlag 2 submitted, 1 finished), the drawing's name (after a rename) and, with signatures, the passed standard check.
            Api.Post(app, "/api/design/uploadDesignFile", (p, user) =>
            {
                JObject file = store.Find("dwgFiles", ("projectId", (string)p["projectId"]), ("dwgFileId", (string)p["dwgFileId"] ?? "-")).FirstOrDefault();
                JObject version = file == null ? null : store.Find("dwgVersions", ("dwgFileId", (string)file["dwgFileId"]))
                    .FirstOrDefault(v => (int)v["currentVersion"] == (int)p["currentVersion"] && (int)v["temVersion"] == (int)p["temVersion"]);
                if (version == null)
                {
                    return Api.Fail("文件未上传。");
                }
                if ((string)version["md5"] != (string)p["md5"])
                {
                    return Api.Fail("上传的文件不完整。");
                }
                SetRefs(store, version, p["refList"] as JArray);
                if (!string.IsNullOrEmpty((string)p["dwgFileName"]))
                {
                    file["dwgFileName"] = p["dwgFileName"];
                }
                int partsFlag = (int?)p["partsFlag"] ?? 0;
                FinishedApi.SetFlag(store, (string)file["projectId"], (string)version["dwgFileDetailId"], partsFlag == 2 ? 2 : partsFlag == 1 ? 1 : 0);
                if (p["signatureList"] is JArray signatures && signatures.Count > 0)
                {
                    version["signatureList"] = signatures;
                    file["standardCheck"] = true;
                }
                return Api.Ok(new JObject { ["OBJ"] = version["dwgFileDetailId"] });
            });

            Api.Post(app, "/api/design/getProjectBatchByProjectPacketId", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray(store.Find("batches", ("projectPacketId", (string)p["projectPacketId"] ?? "-")))
            }));

            // subitemType "0" (or none): every type.
            Api.Post(app, "/api/design/getProjectSubitemByProjectBatchId", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray(store.Find("subitems", ("projectPacketId", (string)p["projectPacketId"] ?? "-"), ("projectBatchId", (string)p["projectBatchId"] ?? "-"),
                    ("subitemType", (string)p["subitemType"] == "0" ? null : (string)p["subitemType"])))
            }));

            // The drawings of a subitem in the given specialties (all when none are given); partsFlag 0: drawings and components.
            Api.Post(app, "/api/design/getProjectSubitemFileListNew", (p, _) =>
            {
                List<string> codes = new[] { p["allSpcodes"], p["tzSpcodes"] }.OfType<JArray>().SelectMany(a => a.Select(c => (string)c)).ToList();
                int partsFlag = (int?)p["partsFlag"] ?? 0;
                return Api.Ok(new JObject
                {
                    ["LIST"] = new JArray(store.Find("dwgFiles", ("projectSubitemId", (string)p["projectSubitemId"] ?? "-"))
                        .Where(f => (int?)f["deleteFlag"] != 1 && (codes.Count == 0 || codes.Contains((string)f["specialtyCode"])) && (partsFlag == 0 || (int?)f["partsFlag"] == partsFlag))
                        .Select(f => FinishedApi.Row(store, f)))
                });
            });

            Api.Post(app, "/api/design/getProjectPacketByProjectID", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray(store.Find("packets", ("projectId", (string)p["projectId"] ?? "-")))
            }));

            Api.Post(app, "/api/design/getSubitemType", (p, _) => Api.Ok(new JObject { ["LIST"] = new JArray(store.Find("subitemTypes")) }));

            // The current version of each drawing given.
            Api.Post(app, "/api/design/getNewestDWGFile", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray((p["dwgFileIds"] as JArray ?? new JArray()).Select(id => string.IsNullOrEmpty((string)id) ? null
                        : store.Find("dwgFiles", ("projectId", (string)p["projectId"] ?? "-"), ("dwgFileId", (string)id)).FirstOrDefault(f => (int?)f["deleteFlag"] != 1))
                    .Where(f => f != null).Select(f => FinishedApi.Row(store, f)))
            }));

            // Takes back the record of a new drawing whose file did not reach the server: the designer's, with its versions.
            Api.Post(app, "/api/design/deleteDwgFileInfoByDwgFileID", (p, user) =>
            {
                JObject file = string.IsNullOrEmpty((string)p["dwgFileId"]) ? null : store.Find("dwgFiles", ("dwgFileId", (string)p["dwgFileId"])).FirstOrDefault();
                if (file == null || (string)file["designerUserId"] != (string)user["userId"])
                {
                    return Api.Fail("图纸不存在。");
                }
                foreach (JObject version in store.Find("dwgVersions", ("dwgFileId", (string)file["dwgFileId"])).ToList())
                {
                    SetRefs(store, version, null);
                    store.Table("dwgVersions").Remove(version);
                }
                store.Table("dwgFiles").Remove(file);
                return Api.Ok(null);
            });

            // The given drawings and the drawings their versions reference: the user's own at the current version,
            // the others' at their latest formal version (the current one while they have none).
            Api.Post(app, "/api/design/getDesignXrefInfoList", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray(FinishedApi.WithReferences(store, (string)p["projectId"], p["dwgFileIds"], f =>
                {
                    Func<JObject, bool> formal = v => (int)v["temVersion"] == 0;
                    JObject version = (string)f["designerUserId"] == (string)p["userId"] ? null : store.Find("dwgVersions", ("dwgFileId", (string)f["dwgFileId"])).Where(formal)
                        .OrderByDescending(v => (int)v["currentVersion"]).FirstOrDefault();
                    return version == null ? FinishedApi.Row(store, f) : FinishedApi.VersionRow(store, f, version, formal);
                }))
            }));
        }

        /// <summary>The references of a version (null: none), kept with it and as one record per referenced drawing.</summary>
        public static void SetRefs(Store store, JObject version, JArray refList)
        {
            refList = refList ?? new JArray();
            version["refList"] = refList;
            foreach (JObject old in store.Find("dwgRefs", ("dwgFileDetailId", (string)version["dwgFileDetailId"])).ToList())
            {
                store.Table("dwgRefs").Remove(old);
            }
            foreach (JToken r in refList.Where(r => !string.IsNullOrEmpty((string)r["refDwgFileId"])))
            {
                JObject refFile = store.Find("dwgFiles", ("dwgFileId", (string)r["refDwgFileId"])).FirstOrDefault();
                store.Table("dwgRefs").Add(new JObject
                {
                    ["dwgFileDetailId"] = version["dwgFileDetailId"],
                    ["refDwgFileId"] = r["refDwgFileId"],
                    ["refDwgFileDetailId"] = refFile?["dwgFileDetailId"]
                });
            }
        }
    }
}
