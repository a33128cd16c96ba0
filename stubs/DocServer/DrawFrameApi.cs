// Stand-in for the document server: the standard frame library (frames with their attributes; the
// frame files are PUT to files/drawframe/<id>.dwg) and the frame attribute values per packet,
// subitem and specialty.
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class DrawFrameApi
    {
        public static void Map(WebApplication app, Store store)
        {
            // withCatalog false: without the catalogue frames.
            Api.Post(app, "/api/drawframe/getDrawFrameAndAttributeList", (p, _) => Api.Ok(new JObject
            {
                ["LIST"] = new JArray(store.Find("drawFrames").Where(f => (bool?)p["withCatalog"] == true || (int?)f["catalogFlag"] != 1)
                    .OrderBy(f => (string)f["drawframeFileName"], StringComparer.Ordinal).Select(Frame))
            }));

            // A frame of the same name is replaced (new file id, md5 and attributes); the paper size is taken from the name (A0..A4).
            Api.Post(app, "/api/drawframe/updateDrawFrameAndAttribute", (p, _) =>
            {
                string name = ((string)p["drawframeFileName"] ?? "").Trim();
                if (name.Length == 0 || string.IsNullOrEmpty((string)p["drawframeFileId"]))
                {
                    return Api.Fail("图框名称或文件ID为空。");
                }
                JObject frame = store.Find("drawFrames").FirstOrDefault(f => ((string)f["drawframeFileName"] ?? "").Trim() == name);
                if (frame == null)
                {
                    frame = new JObject { ["drawframeFileName"] = name };
                    store.Table("drawFrames").Add(frame);
                }
                Match size = Regex.Match(name, "A[0-4]");
                frame["drawframeFileId"] = p["drawframeFileId"];
                frame["folder"] = p["folder"];
                frame["md5"] = p["md5"];
                frame["drawSize"] = size.Success ? size.Value : "";
                frame["createTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                frame["attributeList"] = p["attributeList"] as JArray ?? new JArray();
                return Api.Ok(new JObject { ["OBJ"] = Frame(frame) });
            });

            Api.Post(app, "/api/drawframe/removeDrawFrame", (p, _) =>
            {
                JObject frame = store.Find("drawFrames").FirstOrDefault(f => ((string)f["drawframeFileName"] ?? "").Trim() == ((string)p["drawframeFileName"] ?? "").Trim());
                if (frame == null)
                {
                    return Api.Fail("图框不存在。");
                }
                store.Table("drawFrames").Remove(frame);
                return Api.Ok(null);
            });

            // The stored values of the packet (for the subitem and the specialty, or for all of them), then
            // 工程名称, 子项名 and 专业 from the records when no value is stored.
            Api.Post(app, "/api/drawframe/getDrawFrameAttrData", (p, _) =>
            {
                string packetId = (string)p["projectPacketId"] ?? "-";
                string subitemId = (string)p["projectSubitemId"];
                string specialtyCode = (string)p["specialtyCode"];
                List<JObject> values = store.Find("drawFrameAttrValues", ("projectPacketId", packetId))
                    .Where(v => Matches(v, "projectSubitemId", subitemId) && Matches(v, "specialtyCode", specialtyCode))
                    .Select(v => new JObject { ["attributeKey"] = v["attributeKey"], ["attributeType"] = (int?)v["attributeType"] ?? 0, ["attributeValue"] = v["attributeValue"] })
                    .ToList();
                JObject packet = store.Find("packets", ("projectPacketId", packetId)).FirstOrDefault();
                JObject project = packet == null ? null : store.Find("projects", ("projectId", (string)packet["projectId"])).FirstOrDefault();
                JObject subitem = store.Find("subitems", ("projectSubitemId", subitemId ?? "-")).FirstOrDefault();
                JObject specialty = store.Find("specialties", ("specialtyCode", specialtyCode ?? "-")).FirstOrDefault();
                foreach ((string key, JToken value) in new[] { ("工程名称", project?["projectName"]), ("子项名", subitem?["projectSubitemName"]), ("专业", specialty?["specialtyName"]) })
                {
                    if (value != null && !values.Any(v => (string)v["attributeKey"] == key))
                    {
                        values.Add(new JObject { ["attributeKey"] = key, ["attributeType"] = 0, ["attributeValue"] = value });
                    }
                }
                return Api.Ok(new JObject { ["LIST"] = new JArray(values) });
            });
        }

        private static bool Matches(JObject record, string field, string value)
        {
            return string.IsNullOrEmpty((string)record[field]) || (string)record[field] == value;
        }

        private static JObject Frame(JObject frame)
        {
            JObject row = (JObject)frame.DeepClone();
            row["attributeList"] = frame["attributeList"] ?? new JArray();
            return row;
        }
    }
}
