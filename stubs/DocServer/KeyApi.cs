// Stand-in for the document server: new primary keys, unique across the server.
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class KeyApi
    {
        public static void Map(WebApplication app, Store store)
        {
            Api.Post(app, "/api/key/new", (p, _) => Api.Ok(new JObject { ["ID"] = store.NewId() }));
        }
    }
}
