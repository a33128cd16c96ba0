// Stand-in for the document server: the formal, temporary and baseline versions of a drawing.
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class FileHistoryApi
    {
        public static void Map(WebApplication app, Store store)
        {
            Api.Post(app, "/api/history/formal", (p, _) => Versions(store, p, v => (int)v["temVersion"] == 0));
            Api.Post(app, "/api/history/temp", (p, _) => Versions(store, p, v => (int)v["temVersion"] > 0));
            Api.Post(app, "/api/history/baseline", (p, _) =>
            {
                JObject file = File(store, p);
                JArray list = new JArray();
                foreach (JObject member in store.Find("baseLineDwgs", ("dwgFileId", (string)p["dwgFileId"])))
                {
                    JObject line = store.Find("baseLines", ("baseLineId", (string)member["baseLineId"]), ("projectPacketId", (string)p["projectPacketId"])).FirstOrDefault();
                    if (file != null && line != null)
                    {
                        list.Add(Row(file, member, line["baseLineName"]));
                    }
                }
                return Api.Ok(new JObject { ["LIST"] = list });
            });
        }

        /// <summary>
        /// A drawing file uploaded to dwg/p/pk/s/sp/id_ver_tmp.dwg is that version of the drawing record id:
        /// the version is recorded (or its record refreshed) and a newer one becomes the drawing's current version.
        /// </summary>
        public static void RecordUpload(Store store, string path, string local, JObject user)
        {
            string[] parts = Path.GetFileNameWithoutExtension(path).Split('_');
            int ver, tmp;
            lock (Api.Sync)
            {
                JObject file = parts.Length == 3 && parts[0].Length > 0 ? store.Find("dwgFiles", ("dwgFileId", parts[0])).FirstOrDefault() : null;
                if (!path.StartsWith("dwg/") || file == null || !int.TryParse(parts[1], out ver) || !int.TryParse(parts[2], out tmp))
                {
                    return;
                }
                JObject version = store.Find("dwgVersions", ("dwgFileId", parts[0])).FirstOrDefault(v => (int)v["currentVersion"] == ver && (int)v["temVersion"] == tmp);
                if (version == null)
                {
                    version = new JObject { ["dwgFileId"] = parts[0], ["dwgFileDetailId"] = store.NewId(), ["currentVersion"] = ver, ["temVersion"] = tmp };
                    store.Table("dwgVersions").Add(version);
                }
                using (FileStream stream = System.IO.File.OpenRead(local))
                {
                    version["md5"] = Convert.ToHexString(MD5.HashData(stream)).ToLower();
                }
                version["dwgFileUpdateTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                version["userId"] = user["userId"];
                version["userName"] = user["userName"];
                if (ver > ((int?)file["currentVersion"] ?? 0) || (ver == ((int?)file["currentVersion"] ?? 0) && tmp >= ((int?)file["temVersion"] ?? 0)))
                {
                    foreach (string field in new[] { "dwgFileDetailId", "currentVersion", "temVersion", "md5", "dwgFileUpdateTime", "dwgFinishedFlag" })
                    {
                        file[field] = version[field];
                    }
                }
            }
        }

        private static JObject File(Store store, JObject p)
        {
            return string.IsNullOrEmpty((string)p["dwgFileId"]) ? null : store.Find("dwgFiles", ("projectId", (string)p["projectId"]), ("dwgFileId", (string)p["dwgFileId"])).FirstOrDefault();
        }

        /// <summary>Newest first.</summary>
        private static JObject Versions(Store store, JObject p, Func<JObject, bool> kind)
        {
            JObject file = File(store, p);
            JArray list = new JArray();
            if (file != null)
            {
                foreach (JObject version in store.Find("dwgVersions", ("dwgFileId", (string)p["dwgFileId"])).Where(kind)
                    .OrderByDescending(v => (int)v["currentVersion"]).ThenByDescending(v => (int)v["temVersion"]))
                {
                    list.Add(Row(file, version, null));
                }
            }
            return Api.Ok(new JObject { ["LIST"] = list });
        }

        private static JObject Row(JObject file, JObject version, JToken baseLineName)
        {
            return new JObject
            {
                ["dwgFileId"] = file["dwgFileId"],
                ["dwgFileDetailId"] = version["dwgFileDetailId"],
                ["dwgFileName"] = file["dwgFileName"],
                ["specialtyCode"] = file["specialtyCode"],
                ["currentVersion"] = version["currentVersion"],
                ["temVersion"] = version["temVersion"],
                ["md5"] = version["md5"],
                ["dwgFileUpdateTime"] = version["dwgFileUpdateTime"],
                ["userName"] = version["userName"],
                ["baseLineName"] = baseLineName
            };
        }
    }
}
