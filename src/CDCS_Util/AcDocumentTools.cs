/*
 * Compares a DWG file's header against the newest format this AutoCAD opens, and reports whether
 * any document is active. The version check never throws: every failure comes back in the tuple as
 * a null flag with a message naming the file.
 */
using System;
using System.IO;
using System.Text;

namespace CDCS_Util
{
    /// <summary>
    /// AutoCAD文档的辅助处理
    /// </summary>
    public static class AcDocumentTools
    {
        /// <summary>
        /// 当前AutoCAD能打开的最新DWG格式
        /// </summary>
        private const string CURRENT_DWG_VERSION = "AC1032";

        /// <summary>
        /// DWG的版本是否高于当前AutoCAD：Item1为null时无法判断，Item2为提示信息；否则Item2为DWG的版本
        /// </summary>
        public static Tuple<bool?, string> IsDwgVersionHigherThanCurrent(string dwgPath)
        {
            // Any I/O error, such as a missing file or a denied path, is caught below and turned
            // into a null flag with the exception text.
            try
            {
                byte[] head = new byte[6];
                // FileShare.ReadWrite allows the header to be read while AutoCAD or another
                // process holds the file open.
                using (FileStream stream = new FileStream(FileUtil.ToLocalPath(dwgPath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // A file shorter than six bytes cannot carry a version code.
                    if (stream.Read(head, 0, head.Length) < head.Length)
                    {
                        return new Tuple<bool?, string>(null, Path.GetFileName(dwgPath) + " 不是有效的DWG文件。");
                    }
                }
                string version = Encoding.ASCII.GetString(head);
                if (!version.StartsWith("AC"))
                {
                    return new Tuple<bool?, string>(null, Path.GetFileName(dwgPath) + " 不是有效的DWG文件。");
                }
                // Every code is "AC" plus four digits, so ordinal order matches release order:
                // "AC1027" against "AC1032" gives false, and any later code gives true.
                return new Tuple<bool?, string>(string.CompareOrdinal(version, CURRENT_DWG_VERSION) > 0, version);
            }
            catch (Exception ex)
            {
                return new Tuple<bool?, string>(null, Path.GetFileName(dwgPath) + " " + ex.Message);
            }
        }

        /// <summary>
        /// 是否有活动的文档
        /// </summary>
        public static bool HasActiveAcDoc()
        {
            return Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument != null;
        }
    }
}
