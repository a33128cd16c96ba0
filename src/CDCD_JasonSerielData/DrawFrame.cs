/*
 * Describes one frame file by its ID, name, local path, size, creation time string, MD5 and
 * attribute tags. attributeList has no initializer, so it may be null.
 */
using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 标准图框
    /// </summary>
    public class DrawFrame
    {
        public string drawframeFileId { get; set; }
        public string drawframeFileName { get; set; }
        public string dramFrameLocalPath { get; set; }
        public string drawSize { get; set; }
        public string createTime { get; set; }
        public string md5 { get; set; }
        public List<DrawframeAttribute> attributeList { get; set; }
    }
}
