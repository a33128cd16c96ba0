/*
 * Starts the document server once for the "server" test collection, writes a plug-in config
 * pointing at it, and removes everything when the collection ends. The assembly attribute runs all
 * tests serially, since they share the static ApplicationVariable state. Login stores the token
 * and user from a successful reply in that state, and Token reads it back.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorraLix.Tests
{
    /// <summary>
    /// The document server stand-in on a free loopback port, and a plug-in folder under a
    /// temporary folder whose config points at it.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        private readonly WebApplication app;

        /// <summary>
        /// Each fixture instance gets its own temporary root.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "TorraLixTests" + Guid.NewGuid().ToString("N"));

        public ServerFixture()
        {
            Directory.CreateDirectory(Path.Combine(Root, "plugin"));
            Directory.CreateDirectory(Path.Combine(Root, "config"));
            // Port 0 lets the operating system choose a free port; the real address is known only
            // after Start.
            app = DocServer.Server.Create(new[] { "--urls", "http://127.0.0.1:0" }, null, Path.Combine(Root, "files"));
            app.Start();
            // The config is written after Start so that it holds the bound URL, with a trailing
            // slash added.
            File.WriteAllText(Path.Combine(Root, "config", CommonConstant.CONFIGNAME), "[SERVER]\nURL=" + app.Urls.First() + "/\n");
            ApplicationVariable.applicationPath = Path.Combine(Root, "plugin") + Path.DirectorySeparatorChar;
        }

        /// <summary>Logs in as LoginWnd does and keeps the session.</summary>
        public Hashtable Login(string user = "zhangsan", string password = "123456")
        {
            Hashtable reply = new LoginModel().loginVertify(user, CommonUtil.AesEncrypt(password, CommonConstant.AES_KEY));
            // Only a verify flag of "0" stores the session; any other reply leaves the earlier
            // session in place.
            if ("0".Equals(reply["verifyflag"]))
            {
                ApplicationVariable.tokenInfo = (TokenInfo)reply["tokeninfo"];
                ApplicationVariable.userInfo = (UserInfoData)reply["userinfo"];
            }
            return reply;
        }

        /// <summary>
        /// This throws if no login has succeeded yet, because tokenInfo is then unset.
        /// </summary>
        public string Token { get { return ApplicationVariable.tokenInfo.access_token; } }

        public void Dispose()
        {
            app.StopAsync().Wait();
            // The server is stopped before its files folder, which lives under Root, is deleted.
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// This name must match the [Collection("server")] on each test class for them to share this
    /// single fixture.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
