// Stand-in for the document server: the layer-translation standards, one for each specialty.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class LaytransApi
    {
        public static void Map(WebApplication app, Store store)
        {
            Api.Post(app, "/api/laytrans/specialtyList", (p, _) => Api.Ok(new JObject { ["LIST"] = new JArray(store.Find("specialties")) }));

            // The rows of the uploaded sheet become the specialty's standard, replacing the old one.
            Api.Post(app, "/api/laytrans/update", (p, user) =>
            {
                string specialtyCode = (string)p["specialtyCode"];
                if (string.IsNullOrEmpty(specialtyCode) || !store.Find("specialties", ("specialtyCode", specialtyCode)).Any())
                {
                    return Api.Fail("专业不存在。");
                }
                JArray layers = p["layers"] as JArray;
                if (layers == null || layers.Count == 0)
                {
                    return Api.Fail("没有图层转换的数据。");
                }
                JArray table = store.Table("laytransStandards");
                foreach (JObject old in store.Find("laytransStandards", ("specialtyCode", specialtyCode)).ToList())
                {
                    table.Remove(old);
                }
                table.Add(new JObject
                {
                    ["specialtyCode"] = specialtyCode,
                    ["specialtyName"] = p["specialtyName"],
                    ["sheetName"] = p["sheetName"],
                    ["layers"] = layers,
                    ["userId"] = user["userId"],
                    ["updateTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                });
                return Api.Ok(new JObject { ["COUNT"] = layers.Count });
            });
        }
    }
}
