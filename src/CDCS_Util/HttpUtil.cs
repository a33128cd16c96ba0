/*
 * Talks to the server through WebClient instances that CreateClient sets up with UTF-8 encoding
 * and, when a token is given, a token header. Post serializes its parameter to JSON, sends it to
 * the INI-configured base URL plus api, and parses the reply. UploadFile sends raw bytes with PUT,
 * and DownloadFile creates the target folder first. Exceptions are not caught here.
 */
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CDCS_Util
{
    /// <summary>
    /// 与服务器的通信；网络错误以WebException抛出
    /// </summary>
    public static class HttpUtil
    {
        /// <summary>
        /// 以JSON提交请求，返回应答 {code, data}
        /// </summary>
        public static JObject Post(string api, object param, string token)
        {
            using (WebClient client = CreateClient(token))
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                string reply = client.UploadString(CommonUtil.GetServerUrl() + api, JsonConvert.SerializeObject(param));
                // JObject.Parse throws if the reply is not a JSON object.
                return JObject.Parse(reply);
            }
        }

        public static void UploadFile(string url, string localFile, string token)
        {
            using (WebClient client = CreateClient(token))
            {
                client.UploadData(url, "PUT", File.ReadAllBytes(localFile));
            }
        }

        /// <summary>
        /// 下载到本地文件（覆盖），目录不存在时创建
        /// </summary>
        public static void DownloadFile(string url, string localFile, string token)
        {
            localFile = FileUtil.ToLocalPath(localFile);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localFile)));
            using (WebClient client = CreateClient(token))
            {
                client.DownloadFile(url, localFile);
            }
        }

        private static WebClient CreateClient(string token)
        {
            WebClient client = new WebClient();
            client.Encoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(token))
            {
                // A null or empty token adds no header.
                client.Headers["token"] = token;
            }
            return client;
        }
    }
}
