// Stand-in for the document server: drawing templates by specialty.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class TemplateApi
    {
        public static void Map(WebApplication app, Store store)
        {
            Api.Post(app, "/api/template/list", (p, _) =>
            {
                List<string> codes = ((JArray)p["specialtyCodes"] ?? new JArray()).Select(c => (string)c).ToList();
                JArray list = new JArray(store.Find("templates").Where(r => codes.Contains((string)r["specialtyCode"])));
                return Api.Ok(new JObject { ["LIST"] = list });
            });
        }
    }
}
