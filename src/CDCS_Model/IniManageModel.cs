using CDCS_Static;
using CDCS_Util;

namespace CDCS_Model
{
    /// <summary>
    /// 配置文件（ini）的读写
    /// </summary>
    public class IniManageModel
    {
        private static string ConfigFile
        {
            get { return CommonUtil.GetConfigFolder() + CommonConstant.CONFIGNAME; }
        }

        /// <summary>
        /// 上一次登录的登录名
        /// </summary>
        public string GetLoginName()
        {
            return IniUtil.ReadValue("LOGIN", "NAME", ConfigFile);
        }

        public void SetLoginName(string loginName)
        {
            IniUtil.WriteValue("LOGIN", "NAME", loginName, ConfigFile);
        }

        /// <summary>
        /// 从密码文件中取得该登录名保存的密码（AES）
        /// </summary>
        public string GetLoginUserPassFromSecretINI(string loginName, string fileName)
        {
            return IniUtil.ReadValue("PASSWORD", loginName, fileName);
        }

        public void SetLoginUserPassToSecretINI(string loginName, string aesPassword, string fileName)
        {
            IniUtil.WriteValue("PASSWORD", loginName, aesPassword, fileName);
        }

        /// <summary>
        /// 本地工作路径
        /// </summary>
        public string GetWorkSpace()
        {
            return IniUtil.ReadValue("WORKSPACE", "PATH", ConfigFile);
        }

        public void SetWorkSpace(string path)
        {
            IniUtil.WriteValue("WORKSPACE", "PATH", path, ConfigFile);
        }

        /// <summary>
        /// 批量处理（绑定下载等）的存储路径
        /// </summary>
        public string GetExportPath()
        {
            return IniUtil.ReadValue("EXPORT", "PATH", ConfigFile);
        }

        public void SaveExportPath(string path)
        {
            IniUtil.WriteValue("EXPORT", "PATH", path, ConfigFile);
        }
    }
}
