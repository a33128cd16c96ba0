using System.IO;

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
            if (string.IsNullOrEmpty(path) || path.EndsWith("\\") || path.EndsWith("/"))
            {
                return path;
            }
            return path + Path.DirectorySeparatorChar;
        }
    }
}
