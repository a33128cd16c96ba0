// Stand-in for the document server: registering a new drawing of the design area (imported or
// created; its file follows by PUT as version 1_0), and the specialties of a project.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class DwgRecordApi
    {
        public static void Map(WebApplication app, Store store)
        {
            // One name per packet, subitem and specialty among the drawings not deleted.
            Api.Post(app, "/api/design/createDwgFileToDB", (p, _) =>
            {
                string name = (string)p["dwgFileName"];
                if (string.IsNullOrEmpty(name) || !store.Find("subitems", ("projectId", (string)p["projectId"] ?? "-"), ("projectSubitemId", (string)p["projectSubitemId"] ?? "-")).Any())
                {
                    return Api.Fail("图纸信息不完整。");
                }
                if (store.Find("dwgFiles", ("projectId", (string)p["projectId"]), ("projectPacketId", (string)p["projectPacketId"]), ("projectSubitemId", (string)p["projectSubitemId"]),
                    ("specialtyCode", (string)p["specialtyCode"] ?? "-")).Any(f => (int?)f["deleteFlag"] != 1 && string.Equals((string)f["dwgFileName"], name, StringComparison.OrdinalIgnoreCase)))
                {
                    return Api.Fail("已存在同名文件。");
                }
                JObject file = (JObject)p.DeepClone();
                file.Remove("dwgFileVer");
                file.Remove("dwgFileTmpVer");
                file["dwgFileId"] = store.NewId();
                file["relationUUID"] = store.NewId();
                file["currentVersion"] = int.TryParse((string)p["dwgFileVer"], out int ver) ? ver : 1;
                file["temVersion"] = int.TryParse((string)p["dwgFileTmpVer"], out int tmp) ? tmp : 0;
                file["partsFlag"] = int.TryParse((string)p["partsFlag"], out int parts) ? parts : 2;
                file["dwgFinishedFlag"] = int.TryParse((string)p["dwgFinishedFlag"], out int finished) ? finished : 0;
                file["dwgFileDetailId"] = "";
                file["referenceFlag"] = 0;
                file["deleteFlag"] = 0;
                store.Table("dwgFiles").Add(file);
                return Api.Ok(new JObject { ["OBJ"] = new JObject { ["dwgFileId"] = file["dwgFileId"], ["relationUUID"] = file["relationUUID"] } });
            });

            // The specialties that have members in the project.
            Api.Post(app, "/api/design/getProjectSpecialtyByProjectId", (p, _) =>
            {
                HashSet<string> codes = store.Find("projectUsers", ("projectId", (string)p["projectId"] ?? "-")).Select(u => (string)u["specialtyCode"]).ToHashSet();
                return Api.Ok(new JObject { ["LIST"] = new JArray(store.Find("specialties").Where(s => codes.Contains((string)s["specialtyCode"]))) });
            });
        }
    }
}
