/*
 * Describes one referenced file by its ID, name, current version, an integer status code and a
 * message.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 成品图纸参照的文件及其状态（0 最新版，1 有最新版未进成品，2 未进成品）
    /// </summary>
    public class DwgRefDetailInfoRequestListData
    {
        public string refDwgFileId { get; set; }
        public string dwgFileName { get; set; }
        public int currentVersion { get; set; }
        public int refStatus { get; set; }
        public string msg { get; set; }
    }
}
