/*
 * Reports a drawing's latest formal and temporary version numbers and update time, identified by
 * its file ID.
 */
using System;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸的最新版本
    /// </summary>
    public class NewestDwgFile
    {
        public string dwgFileId { get; set; }
        public int dwgFileVer { get; set; }
        public int dwgFileTmpVer { get; set; }
        public DateTime dwgFileUpdateTime { get; set; }
    }
}
