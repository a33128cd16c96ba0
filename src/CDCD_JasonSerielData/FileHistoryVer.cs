/*
 * One history entry of a drawing: IDs, name, specialty, formal and temporary version numbers, MD5,
 * user name and baseline name. The update time is stored as a string, not as a DateTime.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸的历史版本（正式、临时、基线）
    /// </summary>
    public class FileHistoryVer
    {
        public string dwgFileId { get; set; }
        public string dwgFileDetailId { get; set; }
        public string dwgFileName { get; set; }
        public string specialtyCode { get; set; }
        public int currentVersion { get; set; }
        public int temVersion { get; set; }
        public string md5 { get; set; }
        public string dwgFileUpdateTime { get; set; }
        public string userName { get; set; }
        public string baseLineName { get; set; }
    }
}
