/*
 * One catalog row with a selection flag, a sort key, the drawing code, name and subitem, and the
 * file and detail IDs. sortValue is a string, so ordering by it compares text.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸目录的行
    /// </summary>
    public class DwgFileWithDrawCode
    {
        public bool bSelected { get; set; }
        public string sortValue { get; set; }
        public string drawCode { get; set; }
        public string drawName { get; set; }
        public string subitemName { get; set; }
        public string dwgFileId { get; set; }
        public string dwgFileDetailId { get; set; }
        public string dwgFileName { get; set; }
    }
}
