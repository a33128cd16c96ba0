/*
 * Keeps client settings in INI files through IniUtil. These are the last login name, the workspace
 * and export paths, and per-user choices of project and of packet and subitem in the design,
 * finished and PDF areas. Most values live in the file built by ConfigFile; only saved passwords
 * go to a file the caller names. Per-user values sit in a section built by UserSection, so several
 * users on one machine keep separate choices. Each getter or setter is a single read or write of
 * one section and key.
 */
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
            // Rebuilt on every access from the config folder and CONFIGNAME, so it follows
            // whatever GetConfigFolder returns at the time of the call.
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
            // The key is the login name itself, so each login name has one entry in the PASSWORD
            // section of fileName, apart from ConfigFile.
            return IniUtil.ReadValue("PASSWORD", loginName, fileName);
        }

        public void SetLoginUserPassToSecretINI(string loginName, string aesPassword, string fileName)
        {
            // No encryption is done in this method; aesPassword is handed to IniUtil unchanged.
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

        /// <summary>
        /// 用户上一次选择的项目：ID、名称、阶段（节：USER_用户ID）
        /// </summary>
        public string GetProjectID(string userId)
        {
            // Project ID, name and phase name are three independent keys in the user section;
            // saving one does not update the others.
            return IniUtil.ReadValue(UserSection(userId), "PROJECTID", ConfigFile);
        }

        public void SetProjectID(string userId, string value)
        {
            IniUtil.WriteValue(UserSection(userId), "PROJECTID", value, ConfigFile);
        }

        public string GetProjectName(string userId)
        {
            return IniUtil.ReadValue(UserSection(userId), "PROJECTNAME", ConfigFile);
        }

        public void SetProjectName(string userId, string value)
        {
            IniUtil.WriteValue(UserSection(userId), "PROJECTNAME", value, ConfigFile);
        }

        public string GetProjectPhaseName(string userId)
        {
            return IniUtil.ReadValue(UserSection(userId), "PROJECTPHASENAME", ConfigFile);
        }

        public void SetProjectPhaseName(string userId, string value)
        {
            IniUtil.WriteValue(UserSection(userId), "PROJECTPHASENAME", value, ConfigFile);
        }

        /// <summary>
        /// 用户在设计区、成品区、PDF区选择的图纸包和子项（名称）
        /// </summary>
        public string GetPacketNameOfDesignArea(string userId)
        {
            // Each area has its own packet and subitem keys, so a choice made in one area leaves
            // the other areas unchanged.
            return IniUtil.ReadValue(UserSection(userId), "DESIGNPACKET", ConfigFile);
        }

        public void WritePacketNameOfDesignArea(string userId, string value)
        {
            IniUtil.WriteValue(UserSection(userId), "DESIGNPACKET", value, ConfigFile);
        }

        public string GetSubitemNameOfDesignArea(string userId)
        {
            return IniUtil.ReadValue(UserSection(userId), "DESIGNSUBITEM", ConfigFile);
        }

        public void WriteSubitemNameOfDesignArea(string userId, string value)
        {
            IniUtil.WriteValue(UserSection(userId), "DESIGNSUBITEM", value, ConfigFile);
        }

        public string GetPacketNameOfFinishArea(string userId)
        {
            return IniUtil.ReadValue(UserSection(userId), "FINISHPACKET", ConfigFile);
        }

        public void WritePacketNameOfFinishArea(string userId, string value)
        {
            IniUtil.WriteValue(UserSection(userId), "FINISHPACKET", value, ConfigFile);
        }

        public string GetSubitemNameOfFinishArea(string userId)
        {
            return IniUtil.ReadValue(UserSection(userId), "FINISHSUBITEM", ConfigFile);
        }

        public void WriteSubitemNameOfFinishArea(string userId, string value)
        {
            IniUtil.WriteValue(UserSection(userId), "FINISHSUBITEM", value, ConfigFile);
        }

        public string GetPacketNameOfPdfArea(string userId)
        {
            return IniUtil.ReadValue(UserSection(userId), "PDFPACKET", ConfigFile);
        }

        public void WritePacketNameOfPdfArea(string userId, string value)
        {
            IniUtil.WriteValue(UserSection(userId), "PDFPACKET", value, ConfigFile);
        }

        public string GetSubitemNameOfPdfArea(string userId)
        {
            return IniUtil.ReadValue(UserSection(userId), "PDFSUBITEM", ConfigFile);
        }

        public void WriteSubitemNameOfPdfArea(string userId, string value)
        {
            IniUtil.WriteValue(UserSection(userId), "PDFSUBITEM", value, ConfigFile);
        }

        private static string UserSection(string userId)
        {
            // For userId "u01" the section is "USER_u01". A null userId gives just "USER_", which
            // every such call would share.
            return "USER_" + userId;
        }
    }
}
