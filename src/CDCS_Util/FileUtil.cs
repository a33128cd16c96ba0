/*
 * File-system helpers for paths that the rest of the plugin joins with backslashes. Each path goes
 * through ToLocalPath before the disk is touched, and ToRealDirectory keeps directory strings
 * ending in a separator so plain concatenation works. The helpers that change files (CreateFolder,
 * DeleteFile, CopyFile, RemoveFileReadOnly, RenameFileName) catch every exception and report
 * failure as false or a (false, message) tuple. GetFileMD5 supplies the hashes that CommonUtil's
 * version checks compare.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace CDCS_Util
{
    /// <summary>
    /// 文件处理
    /// </summary>
    public static class FileUtil
    {
        /// <summary>
        /// 目录以分隔符结尾
        /// </summary>
        public static string ToRealDirectory(string path)
        {
            // Null or empty input stays as it is, and a path already ending in either slash is not
            // doubled. Any other path gets the platform separator: C:\a becomes C:\a\ on Windows.
            if (string.IsNullOrEmpty(path) || path.EndsWith("\\") || path.EndsWith("/"))
            {
                return path;
            }
            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// 以"\"拼接的路径换成本机的分隔符
        /// </summary>
        public static string ToLocalPath(string path)
        {
            // On Windows the separator is already a backslash, so this changes nothing there.
            return path == null ? null : path.Replace('\\', Path.DirectorySeparatorChar);
        }

        public static bool IsFileExist(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(ToLocalPath(path));
        }

        /// <summary>
        /// 创建目录，失败时返回false
        /// </summary>
        public static bool CreateFolder(string path)
        {
            try
            {
                Directory.CreateDirectory(ToLocalPath(path));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool DeleteFile(string path)
        {
            try
            {
                if (IsFileExist(path))
                {
                    File.Delete(ToLocalPath(path));
                }
                // A file that does not exist counts as deleted successfully.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 复制文件（覆盖），目标目录不存在时创建
        /// </summary>
        public static bool CopyFile(string source, string target)
        {
            try
            {
                target = ToLocalPath(target);
                // GetFullPath resolves a relative target against the current directory so its
                // folder can be created; the copy overwrites an existing target.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
                File.Copy(ToLocalPath(source), target, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 文件的MD5（小写16进制），文件不存在时返回""
        /// </summary>
        public static string GetFileMD5(string path)
        {
            if (!IsFileExist(path))
            {
                // An empty result for a missing file makes CommonUtil.AnalyseFileVerStatus report
                // 2.
                return "";
            }
            using (FileStream stream = File.OpenRead(ToLocalPath(path)))
            using (MD5 md5 = MD5.Create())
            {
                // ToHexString yields upper case, so lowering it gives the case that the ordinal
                // md5 comparisons in CommonUtil must match.
                return Convert.ToHexString(md5.ComputeHash(stream)).ToLower();
            }
        }

        public static DateTime GetFileLastWriteTime(string path)
        {
            // For a missing file, File.GetLastWriteTime returns a fixed default time instead of
            // throwing, so check existence first when that matters.
            return File.GetLastWriteTime(ToLocalPath(path));
        }

        public static string GetFileNameWithoutExtension(string fileName)
        {
            return Path.GetFileNameWithoutExtension(ToLocalPath(fileName));
        }

        /// <summary>
        /// 在扩展名前加上时间："a.dwg" → "a_20260101120000123.dwg"
        /// </summary>
        public static string AddTimeInfoToFileName(string fileName)
        {
            // Only the name survives, because GetFileNameWithoutExtension strips any directory in
            // fileName; the stamp is precise to the millisecond.
            return Path.GetFileNameWithoutExtension(fileName) + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetExtension(fileName);
        }

        /// <summary>
        /// 文件名检查：不能为空，不能含非法字符，不能是系统保留名
        /// </summary>
        public static bool IsValidFileName(string fileName, out string errMsg)
        {
            errMsg = "";
            // The name is trimmed first, so input made only of whitespace is reported as empty.
            string name = fileName == null ? "" : fileName.Trim();
            if (name.Length == 0)
            {
                errMsg = "文件名不能为空。";
                return false;
            }
            if (name.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
            {
                errMsg = "文件名不能包含下列字符：\\ / : * ? \" < > |";
                return false;
            }
            // Reserved names are checked on the upper-cased base name, so "con.txt" and "Nul" are
            // rejected. Only COM1–COM4 and LPT1–LPT3 are on the list.
            string baseName = Path.GetFileNameWithoutExtension(name).ToUpper();
            if (Array.IndexOf(new[] { "CON", "PRN", "AUX", "NUL", "COM1", "COM2", "COM3", "COM4", "LPT1", "LPT2", "LPT3" }, baseName) >= 0)
            {
                errMsg = "文件名不能是系统保留名：" + baseName;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 文件所在的目录（不以分隔符结尾）："D:\a\b.dwg" → "D:\a"
        /// </summary>
        public static string GetDirPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            // Either slash counts as a separator. No separator gives "", and so does a leading
            // one, as in "\a".
            int idx = Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
            return idx < 0 ? "" : path.Substring(0, idx);
        }

        /// <summary>
        /// 本地设计区域中一个子项、专业的目录
        /// </summary>
        public static string GetLocalDesignMajorPath(string projectId, string packetId, string subitemId, string specialtyCode)
        {
            return ToLocalPath(CommonUtil.GetLocalDwgFilePath(projectId, packetId, subitemId, specialtyCode));
        }

        /// <summary>
        /// 文件是否被其他程序占用（无法独占打开）
        /// </summary>
        public static bool IsFileInUse(string path)
        {
            if (!IsFileExist(path))
            {
                return false;
            }
            try
            {
                // Opening with FileShare.None throws IOException while another process holds the
                // file. Other exceptions, such as UnauthorizedAccessException for a read-only
                // file, reach the caller.
                using (File.Open(ToLocalPath(path), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        public static bool IsFileReadOnly(string path)
        {
            // File.GetAttributes throws if the file does not exist.
            return (File.GetAttributes(ToLocalPath(path)) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        }

        /// <summary>
        /// 去掉只读属性：(成功与否, 失败的原因)
        /// </summary>
        public static Tuple<bool, string> RemoveFileReadOnly(string path)
        {
            try
            {
                string local = ToLocalPath(path);
                // Only the ReadOnly bit is cleared; all other attributes are kept.
                File.SetAttributes(local, File.GetAttributes(local) & ~FileAttributes.ReadOnly);
                return new Tuple<bool, string>(true, "");
            }
            catch (Exception ex)
            {
                return new Tuple<bool, string>(false, ex.Message);
            }
        }

        /// <summary>
        /// 文件改名（移动），失败时返回false
        /// </summary>
        public static bool RenameFileName(string oldPath, string newPath)
        {
            try
            {
                // File.Move throws, and this method returns false, when the target already exists
                // or the source is missing.
                File.Move(ToLocalPath(oldPath), ToLocalPath(newPath));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 路径中的文件名："D:\a\b.dwg" → "b.dwg"
        /// </summary>
        public static string GetFileName(string path)
        {
            return Path.GetFileName(ToLocalPath(path));
        }
    }
}
