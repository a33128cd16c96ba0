// Stand-in for the document server: files moved by URL, kept in the files folder.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class FileApi
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapPut("/files/{**path}", async (string path, HttpContext context) =>
            {
                string local = LocalPath(store, path);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                using (FileStream file = File.Create(local))
                {
                    await context.Request.Body.CopyToAsync(file);
                }
                FileHistoryApi.RecordUpload(store, path, local, (JObject)context.Items["user"]);
                return Results.Ok();
            });
            app.MapGet("/files/{**path}", (string path) =>
            {
                string local = LocalPath(store, path);
                return File.Exists(local) ? Results.File(File.ReadAllBytes(local), "application/octet-stream") : Results.NotFound();
            });
        }

        /// <summary>Where a file of that server path is kept.</summary>
        public static string LocalPath(Store store, string path)
        {
            return Path.GetFullPath(Path.Combine(store.FilesFolder, path.Replace('\\', '/')));
        }
    }
}
