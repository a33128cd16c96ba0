using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CDCS_Static;

namespace CDCS_Util
{
    /// <summary>
    /// 共通处理
    /// </summary>
    public static class CommonUtil
    {
        public static string Trim(string value)
        {
            return value == null ? null : value.Trim();
        }

        public static string objToStr(object value)
        {
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// AES加密（ECB，PKCS7），返回Base64
        /// </summary>
        public static string AesEncrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                byte[] data = Encoding.UTF8.GetBytes(text ?? "");
                return Convert.ToBase64String(aes.EncryptEcb(data, PaddingMode.PKCS7));
            }
        }

        /// <summary>
        /// AES解密
        /// </summary>
        public static string AesDecrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.DecryptEcb(data, PaddingMode.PKCS7));
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key);
            return aes;
        }

        /// <summary>
        /// 插件所在目录（以分隔符结尾）
        /// </summary>
        public static string GetApplicationPath()
        {
            string path = ApplicationVariable.applicationPath;
            if (string.IsNullOrEmpty(path))
            {
                path = Path.GetDirectoryName(typeof(CommonUtil).Assembly.Location);
            }
            return FileUtil.ToRealDirectory(path);
        }

        /// <summary>
        /// 配置文件目录：插件目录的上一级下的config（以分隔符结尾）
        /// </summary>
        public static string GetConfigFolder()
        {
            string parent = Directory.GetParent(FileUtil.ToRealDirectory(GetApplicationPath())).Parent.FullName;
            return FileUtil.ToRealDirectory(parent) + CommonConstant.CONFIGFOLD + "\\";
        }

        /// <summary>
        /// 服务器地址（以/结尾）
        /// </summary>
        public static string GetServerUrl()
        {
            string url = IniUtil.ReadValue("SERVER", "URL", GetConfigFolder() + CommonConstant.CONFIGNAME);
            return url.EndsWith("/") ? url : url + "/";
        }
    }
}
