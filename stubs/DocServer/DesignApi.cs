// Stand-in for the document server: the design area: uploads of new drawing versions with their
// references, batches, the subitems of a batch and the drawings of a subitem.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class DesignApi
    {
        public static void Map(WebApplication app, Store store)
        {
            // After the file's PUT (which records the version): the version's references, its finished state
            // (partsFlag 2 submitted, 1 finished) and, with signatures, the passed standard check.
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
                JArray refList = p["refList"] as JArray ?? new JArray();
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
        }
    }
}
