/*
 * Describes one file in a batch operation: its server identity and owner, the local working and
 * temporary paths, the server URL and latest MD5, download flags, the chosen file source and an
 * error message. Every property is a plain auto-property with its type's default, so the booleans
 * start false and useFileType starts at 0, which is neither of the listed values.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 批量处理的文件节点
    /// </summary>
    public class CommonFileNodeForBathOperateNode
    {
        public string dwgFileId { get; set; }
        public string dwgFileName { get; set; }
        public string dwgFileDetailId { get; set; }
        public string projectId { get; set; }
        public string specialtyCode { get; set; }
        public string specialtyName { get; set; }
        public string subitemId { get; set; }
        public string subitemName { get; set; }
        public string designerUserId { get; set; }
        /// <summary>
        /// 1：构件 2：图纸
        /// </summary>
        public int partsFlag { get; set; }
        public bool isSelected { get; set; }
        /// <summary>
        /// 本地工作文件
        /// </summary>
        public string localFile { get; set; }
        /// <summary>
        /// 绑定用的临时文件
        /// </summary>
        public string localTempFile { get; set; }
        public string serverFileUrl { get; set; }
        /// <summary>
        /// 服务器上最新版的MD5
        /// </summary>
        public string md5Code { get; set; }
        /// <summary>
        /// The OK and exception flags are independent, so nothing here prevents both from being set
        /// at once.
        /// </summary>
        public bool isDownLoadOK { get; set; }
        public bool isDownLoadExcept { get; set; }
        /// <summary>
        /// 1：使用本地工作文件 2：临时文件为服务器下载的最新版
        /// </summary>
        public int useFileType { get; set; }
        public string errorInfo { get; set; }
        public bool pdfExist { get; set; }
    }
}
