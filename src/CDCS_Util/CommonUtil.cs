/*
 * Static helpers for the plugin. They build Windows-style local paths under the workspace and
 * server URLs under a base URL read from an INI file, encrypt text with AES to Base64, pad
 * strings, compute progress values, sort catalog rows and check file versions against a history
 * list. Local paths are joined with "\" and passed through FileUtil.ToRealDirectory or
 * ToLocalPath. GetServerUrl finds the INI through GetConfigFolder and GetApplicationPath, so every
 * helper that calls it re-reads the file on each call. The version helpers chain:
 * AnalyseFileVerStatus calls IsLastestVerInHistoryList, which calls GetLastestVerFromHistoryList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CDCD_JasonSerielData;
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
            // Null passes through as null instead of throwing, as a direct Trim call would.
            return value == null ? null : value.Trim();
        }

        public static string objToStr(object value)
        {
            // Null becomes an empty string, so SortDrawCodeByKey and ToRealURL can call string
            // methods on the result without a null check.
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// AES加密（ECB，PKCS7），返回Base64
        /// </summary>
        public static string AesEncrypt(string text, string key)
        {
            // The UTF-8 bytes of key become the AES key, so key must encode to 16, 24 or 32 bytes
            // or CreateAes throws; null text is encrypted as an empty string.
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
                // Input must be Base64 produced by AesEncrypt with the same key; invalid Base64
                // raises FormatException, and a wrong key typically fails PKCS7 unpadding with
                // CryptographicException.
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
                // Falls back to the folder of the assembly that contains CommonUtil when
                // ApplicationVariable.applicationPath is unset.
                path = Path.GetDirectoryName(typeof(CommonUtil).Assembly.Location);
            }
            return FileUtil.ToRealDirectory(path);
        }

        /// <summary>
        /// 配置文件目录：插件目录的上一级下的config（以分隔符结尾）
        /// </summary>
        public static string GetConfigFolder()
        {
            // Because the plugin path ends with a separator, Directory.GetParent returns the
            // plugin folder itself, and .Parent then climbs one level: C:\a\plugin\ gives C:\a, so
            // the result is C:\a\ plus CONFIGFOLD plus "\". At a drive root Parent is null and
            // this line throws.
            string parent = Directory.GetParent(FileUtil.ToRealDirectory(GetApplicationPath())).Parent.FullName;
            return FileUtil.ToRealDirectory(parent) + CommonConstant.CONFIGFOLD + "\\";
        }

        /// <summary>
        /// 服务器地址（以/结尾）
        /// </summary>
        public static string GetServerUrl()
        {
            string url = IniUtil.ReadValue("SERVER", "URL", GetConfigFolder() + CommonConstant.CONFIGNAME);
            // A missing file or key yields "", which becomes "/" once the slash is appended.
            return url.EndsWith("/") ? url : url + "/";
        }
    
        /// <summary>
        /// 服务器上设计文件的目录URL（以/结尾）
        /// </summary>
        public static string GetServerDwgFileUrl(string projectId, string packageId, string subitemId, string specialtyCode)
        {
            return GetServerUrl() + "files/dwg/" + projectId + "/" + packageId + "/" + subitemId + "/" + specialtyCode + "/";
        }

        /// <summary>
        /// 服务器上设计文件的文件名：文件ID_版本_临时版本.dwg
        /// </summary>
        public static string GetServerDwgFileName(string dwgFileId, int version, int tempVersion)
        {
            // Example: id "F1", version 2 and temp version 0 give "F1_2_0" followed by
            // DWG_FILE_EXTENSION.
            return dwgFileId + "_" + version + "_" + tempVersion + CommonConstant.DWG_FILE_EXTENSION;
        }

        /// <summary>
        /// 本地设计区域的目录：工作路径\DWG\设计\项目\图集\子项\专业\
        /// </summary>
        public static string GetLocalDwgFilePath(string projectId, string packageId, string subitemId, string specialtyCode)
        {
            // If ApplicationVariable.workSpace is null, ToRealDirectory returns null and the
            // concatenation becomes a relative path that starts at WORK_SPACE_DWG.
            return FileUtil.ToRealDirectory(ApplicationVariable.workSpace) + CommonConstant.WORK_SPACE_DWG + "\\" + CommonConstant.WORK_SPACE_AREA_DESIGN + "\\"
                + projectId + "\\" + packageId + "\\" + subitemId + "\\" + specialtyCode + "\\";
        }

        /// <summary>
        /// 本地标准模板目录
        /// </summary>
        public static string GetLocalStandardTemplatePath()
        {
            return FileUtil.ToRealDirectory(ApplicationVariable.workSpace) + CommonConstant.NAS_STANDARD_FOLD + "\\" + CommonConstant.TEMPLATE_SPALL_CODE + "\\";
        }

        /// <summary>
        /// 系统临时目录（以分隔符结尾）
        /// </summary>
        public static string GetSystemTempFolder()
        {
            return FileUtil.ToRealDirectory(Path.GetTempPath());
        }

        /// <summary>
        /// 两端补空格到指定宽度
        /// </summary>
        public static string FillBlankBothEnds(string value, int width)
        {
            value = value ?? "";
            int blank = width - value.Length;
            if (blank <= 0)
            {
                return value;
            }
            // Odd padding puts the extra space on the right: "ab" at width 7 gives blank 5, so two
            // spaces go left and three go right. Values at or over the width come back unchanged.
            return new string(' ', blank / 2) + value + new string(' ', blank - blank / 2);
        }

        /// <summary>
        /// 左补0到指定宽度："2" → "002"
        /// </summary>
        public static string ConvertStringToWidth(string value, int width)
        {
            // PadLeft never truncates, so longer values come back unchanged; null becomes width
            // zeros.
            return (value ?? "").PadLeft(width, '0');
        }

        /// <summary>
        /// 进度条的当前值
        /// </summary>
        public static int GetCurrentProcessValue(int current, int total, int maxValue)
        {
            // Integer math truncates and the result is capped at maxValue: current 3 of total 4
            // with maxValue 100 gives 75. A total of zero or less reports full progress.
            return total <= 0 ? maxValue : Math.Min(maxValue, current * maxValue / total);
        }

        /// <summary>
        /// 图标文件：插件目录下的images
        /// </summary>
        public static string GetImagePath(string imageName)
        {
            return FileUtil.ToLocalPath(GetApplicationPath() + "images\\" + imageName);
        }

        /// <summary>
        /// 本地标准图框目录
        /// </summary>
        public static string GetLocalStandardDrawFramePath()
        {
            return FileUtil.ToRealDirectory(ApplicationVariable.workSpace) + CommonConstant.NAS_STANDARD_FOLD + "\\" + CommonConstant.NAS_STANDARD_DRAWFRAME_FOLD + "\\";
        }

        /// <summary>
        /// 服务器上标准图框的目录URL（以/结尾）
        /// </summary>
        public static string GetServerStandardDrawFrameUrl()
        {
            return GetServerUrl() + "files/drawframe/";
        }

        /// <summary>
        /// 按专业的key顺序排列目录：图号含排在前面的key的在前，都不含的在最后；同一key内按图号
        /// </summary>
        public static void SortDrawCodeByKey(List<CatalogKeySort> keyList, List<DwgFileWithDrawCode> drawCodeList)
        {
            if (keyList == null || drawCodeList == null)
            {
                return;
            }
            // Keys are ranked by sortNo, so a key's position in this list is its priority.
            List<CatalogKeySort> keys = keyList.OrderBy(k => k.sortNo).ToList();
            Func<DwgFileWithDrawCode, int> keyIndex = row =>
            {
                // A row takes the position of the first key its drawCode contains. Empty keys are
                // skipped, and unmatched rows get keys.Count so they sort after every match.
                int index = keys.FindIndex(k => !string.IsNullOrEmpty(k.key) && objToStr(row.drawCode).Contains(k.key));
                return index < 0 ? keys.Count : index;
            };
            // Example with keys JG (sortNo 1) and JS (sortNo 2): "JS-01" ranks 1, "JG-02" ranks 0
            // and "X-1" ranks 2, giving the order JG-02, JS-01, X-1. Rows with the same rank
            // compare ordinally by drawCode.
            List<DwgFileWithDrawCode> sorted = drawCodeList.OrderBy(keyIndex).ThenBy(row => objToStr(row.drawCode), StringComparer.Ordinal).ToList();
            // The caller's list is refilled in place, so existing references to it see the new
            // order.
            drawCodeList.Clear();
            drawCodeList.AddRange(sorted);
        }

        /// <summary>
        /// 本地成品区域的目录：工作路径\DWG\成品\项目\图纸包\子项\专业\
        /// </summary>
        public static string GetLocalDwgFinishFilePath(string projectId, string packageId, string subitemId, string specialtyCode)
        {
            return FileUtil.ToRealDirectory(ApplicationVariable.workSpace) + CommonConstant.WORK_SPACE_DWG + "\\" + CommonConstant.WORK_SPACE_AREA_FINISHED + "\\"
                + projectId + "\\" + packageId + "\\" + subitemId + "\\" + specialtyCode + "\\";
        }

        /// <summary>
        /// 服务器上图档区PDF的目录URL（以/结尾）：NAS_SERVER_PATH + pdf/项目/图集/子项/专业/
        /// </summary>
        public static string GetNasPdfFilePath(string projectId, string packetId, string subitemId, string specialtyCode)
        {
            // Built from the constant NAS_SERVER_PATH, not from the INI-configured server URL.
            return CommonConstant.NAS_SERVER_PATH + "pdf/" + projectId + "/" + packetId + "/" + subitemId + "/" + specialtyCode + "/";
        }

        /// <summary>
        /// 角度 → 弧度
        /// </summary>
        public static double Degree2Randian(double degree)
        {
            return degree * Math.PI / 180.0;
        }

        /// <summary>
        /// 本地PDF的目录：工作路径\PDF\项目\图纸包\子项\专业\
        /// </summary>
        public static string GetLocalPdfFilePath(string projectId, string packageId, string subitemId, string specialtyCode)
        {
            return FileUtil.ToRealDirectory(ApplicationVariable.workSpace) + CommonConstant.WORK_SPACE_PDF + "\\"
                + projectId + "\\" + packageId + "\\" + subitemId + "\\" + specialtyCode + "\\";
        }

        /// <summary>
        /// 在资源管理器中打开目录；文件存在时选中该文件
        /// </summary>
        public static void OpenFolder(string folder, string fileName)
        {
            // dir ends with a separator, so dir + fileName is the file's full path.
            string dir = FileUtil.ToLocalPath(FileUtil.ToRealDirectory(folder));
            if (!string.IsNullOrEmpty(fileName) && File.Exists(dir + fileName))
            {
                // The /select switch opens the folder with that file highlighted.
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + dir + fileName + "\"");
            }
            else
            {
                System.Diagnostics.Process.Start("explorer.exe", "\"" + dir + "\"");
            }
        }

        /// <summary>
        /// 服务器上标准模板的根目录URL（以/结尾），其下按专业分目录
        /// </summary>
        public static string GetServerStandardTemplateUrl()
        {
            return GetServerUrl() + "files/standard/";
        }

        /// <summary>
        /// URL的目录以/结尾："JG" → "JG/"
        /// </summary>
        public static string ToRealURL(string path)
        {
            path = objToStr(path);
            return path.EndsWith("/") ? path : path + "/";
        }

        /// <summary>
        /// 历史版本中最新的（版本、临时版本最大的）；没有时返回null
        /// </summary>
        public static FileHistoryVer GetLastestVerFromHistoryList(List<FileHistoryVer> verList)
        {
            if (verList == null || verList.Count == 0)
            {
                return null;
            }
            // OrderBy is stable, so when entries tie on both versions the earliest one in the list
            // wins.
            return verList.OrderByDescending(v => v.currentVersion).ThenByDescending(v => v.temVersion).First();
        }

        /// <summary>
        /// md5是否为历史版本中最新的版本
        /// </summary>
        public static bool IsLastestVerInHistoryList(string md5, List<FileHistoryVer> verList)
        {
            FileHistoryVer latest = GetLastestVerFromHistoryList(verList);
            // The md5 comparison is ordinal and case-sensitive, while GetFileMD5 yields lower-case
            // hex, so history entries must use the same case to match.
            return latest != null && !string.IsNullOrEmpty(md5) && md5.Equals(latest.md5);
        }

        /// <summary>
        /// 本地文件（md5）的版本状态：0 旧版本，1 最新版本，2 不是服务器上的版本（本地修改过）
        /// </summary>
        public static int AnalyseFileVerStatus(string md5, List<FileHistoryVer> verList)
        {
            // The latest-version test runs first, so a file matching the newest entry reports 1
            // even if its md5 also appears in older entries.
            if (IsLastestVerInHistoryList(md5, verList))
            {
                return 1;
            }
            if (verList != null && !string.IsNullOrEmpty(md5) && verList.Exists(v => md5.Equals(v.md5)))
            {
                return 0;
            }
            // A null or empty md5, a null list, or an md5 found in no entry all report 2.
            return 2;
        }
    }
}
