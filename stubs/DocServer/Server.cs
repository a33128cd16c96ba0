// Stand-in for the document server: builds the web application with every endpoint.
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging;

namespace DocServer
{
    public static class Server
    {
        /// <summary>
        /// The application, seeded from data.json (or dataFile); uploaded files go to filesFolder.
        /// </summary>
        public static WebApplication Create(string[] args, string dataFile = null, string filesFolder = null)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            WebApplication app = builder.Build();
            Store store = Store.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"),
                filesFolder ?? Path.Combine(Path.GetTempPath(), "DocServerFiles"));
            Api.UseToken(app, store);
            LoginApi.Map(app, store);
            FileApi.Map(app, store);
            ProjectApi.Map(app, store);
            BaseLineApi.Map(app, store);
            TemplateApi.Map(app, store);
            FileHistoryApi.Map(app, store);
            ProvideApi.Map(app, store);
            BatchOperateApi.Map(app, store);
            FinishedApi.Map(app, store);
            DesignApi.Map(app, store);
            PdfAreaApi.Map(app, store);
            KeyApi.Map(app, store);
            LaytransApi.Map(app, store);
            DrawFrameApi.Map(app, store);
            StandardCheckApi.Map(app, store);
            DwgRecordApi.Map(app, store);
            return app;
        }
    }
}
