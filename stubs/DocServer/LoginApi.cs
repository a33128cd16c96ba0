// Stand-in for the document server: login against the users of data.json.
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public static class LoginApi
    {
        public static void Map(WebApplication app, Store store)
        {
            Api.Post(app, "/api/login", (p, _) =>
            {
                JObject user = store.Find("users", ("userLoginName", (string)p["userLoginName"])).FirstOrDefault();
                if (string.IsNullOrEmpty((string)p["userLoginName"]) || user == null)
                {
                    return Api.Fail("用户不存在。");
                }
                if (Decrypt((string)p["password"], store.Setting("aesKey")) != (string)user["password"])
                {
                    return Api.Fail("密码错误。");
                }
                string token = Guid.NewGuid().ToString("N");
                store.Tokens[token] = user;
                JObject info = (JObject)user.DeepClone();
                info.Remove("password");
                info.Remove("roles");
                JArray roles = new JArray(store.Find("roles").Where(r => user["roles"] != null && user["roles"].Any(c => (string)c == (string)r["roleCode"])));
                return Api.Ok(new JObject { ["TOKEN"] = new JObject { ["access_token"] = token }, ["OBJ"] = info, ["LIST"] = roles });
            });
        }

        private static string Decrypt(string text, string key)
        {
            try
            {
                using Aes aes = Aes.Create();
                aes.Key = Encoding.UTF8.GetBytes(key);
                return Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(text ?? ""), PaddingMode.PKCS7));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
