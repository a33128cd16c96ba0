/*
 * Collects the state of one drawing under standard checking: identifiers, versions, local path,
 * the frame attributes found in it, and the messages the check produced. Every list property
 * starts empty, so callers can count and add without null checks unless they assign null
 * themselves. GetImageType derives a category from the path, and the two count methods report the
 * sizes of the drawing-level message lists.
 */
using System;
using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 标准检查的一张图纸：图纸信息、图框属性、检查出的错误和警告
    /// </summary>
    public class CheckData
    {
        public string projectId { get; set; }
        public string projectPacketId { get; set; }
        public string projectSubitemId { get; set; }
        public string specialtyCode { get; set; }
        public string dwgFileId { get; set; }
        public string dwgFileDetailId { get; set; }
        public string dwgFileName { get; set; }
        public int dwgFileVer { get; set; }
        public int dwgFileTmpVer { get; set; }
        public string localPath { get; set; }
        public bool bNeedStandardCheck { get; set; }
        public bool localFileIsLast { get; set; }
        public List<DrawFrameAttributeInfo> drawFrameAttributeInfoList { get; set; } = new List<DrawFrameAttributeInfo>();
        public List<string> errorList { get; set; } = new List<string>();
        public List<string> warningList { get; set; } = new List<string>();
        /// <summary>
        /// 服务器各版本的MD5，最新的在前
        /// </summary>
        public List<string> md5History { get; set; } = new List<string>();
        public DateTime dwgFileUpdateTime { get; set; }
        public bool bDownloadSuceess { get; set; } = true;
        /// <summary>
        /// 图纸中对象所在的图层
        /// </summary>
        public List<string> layerList { get; set; } = new List<string>();

        /// <summary>
        /// 图纸种类：2为OTHER文件夹下的图纸（不查图框），否则为1
        /// </summary>
        public int GetImageType()
        {
            // Upper-casing the path and turning '/' into '\\' make the match ignore case and
            // separator style. For example, "d:/proj/other/a.dwg" becomes "D:\\PROJ\\OTHER\\A.DWG"
            // and yields 2, while a null path yields 1.
            return localPath != null && localPath.ToUpper().Replace('/', '\\').Contains("\\OTHER\\") ? 2 : 1;
        }

        public int ChildrenErrorCount()
        {
            // Counts only this drawing's own list; messages stored on each entry of
            // drawFrameAttributeInfoList are not included.
            return errorList.Count;
        }

        public int ChildrenWarningCount()
        {
            return warningList.Count;
        }
    }
}
