// Stand-in for the document server: request and reply plumbing shared by every endpoint.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class Api
    {
        public const string CODE_OK = "1000";
        public const string CODE_FAIL = "2000";

        /// <summary>One call at a time works on the records.</summary>
        public static readonly object Sync = new object();

        /// <summary>Every call but the login and the browser's PDF view carries the token that the login returned.</summary>
        public static void UseToken(WebApplication app, Store store)
        {
            app.Use(async (context, next) =>
            {
                string token = context.Request.Headers["token"];
                JObject user = null;
                lock (Sync)
                {
                    if (token != null)
                    {
                        store.Tokens.TryGetValue(token, out user);
                    }
                }
                if (user == null && context.Request.Path != "/api/login" && context.Request.Path != "/pdf/show")
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
                context.Items["user"] = user;
                await next();
            });
        }

        /// <summary>A JSON call: the body's fields in, {code, data} out.</summary>
        public static void Post(WebApplication app, string path, Func<JObject, JObject, JObject> handler)
        {
            app.MapPost(path, async (HttpContext context) =>
            {
                string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                JObject param = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                JObject reply;
                lock (Sync)
                {
                    reply = handler(param, (JObject)context.Items["user"]);
                }
                return Results.Text(reply.ToString(Formatting.None), "application/json");
            });
        }

        public static JObject Ok(object data)
        {
            return new JObject { ["code"] = CODE_OK, ["data"] = data == null ? null : JToken.FromObject(data) };
        }

        public static JObject Fail(string message)
        {
            return new JObject { ["code"] = CODE_FAIL, ["data"] = new JObject { ["MSG"] = message } };
        }
    }
}
