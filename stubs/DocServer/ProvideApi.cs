// Stand-in for the document server: hand-over (提资) state of a drawing.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class ProvideApi
    {
        public static void Map(WebApplication app, Store store)
        {
            Api.Post(app, "/api/provide/update", (p, _) =>
            {
                JObject file = store.Find("dwgFiles", ("projectId", (string)p["projectId"]), ("dwgFileId", (string)p["dwgFileID"])).FirstOrDefault();
                if (file == null || string.IsNullOrEmpty((string)p["dwgFileID"]))
                {
                    return Api.Fail("图纸不存在。");
                }
                file["referenceFlag"] = int.Parse((string)p["referenceFlag"]);
                file["referenceContent"] = p["referenceContent"];
                return Api.Ok(null);
            });
        }
    }
}
