/*
 * Holds one PDF in the archive list: its ID, source drawing ID, name, URL, drawing MD5, specialty,
 * designer, and optional signed and sealed URLs. It also carries display state such as the folder
 * flag, visibility, color and icon data. It raises no change notifications, so a bound view
 * reflects edits only after a refresh.
 */
using System.Windows;
using System.Windows.Media;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图档区的PDF
    /// </summary>
    public class PDFDrawFileData
    {
        public string pdfFileId { get; set; }
        public string dwgFileId { get; set; }
        public string pdfFileName { get; set; }
        public string pdfFileUrl { get; set; }
        public string drawMd5code { get; set; }
        public string specialtyCode { get; set; }
        public string designerUserId { get; set; }
        /// <summary>
        /// 签名版、盖章版的URL；没有时为null
        /// </summary>
        public string signFileUrl { get; set; }
        public string signSealFileUrl { get; set; }
        public string specialtyName { get; set; }

        // 以下为画面上的状态
        public bool folderFlag { get; set; }
        public bool isOpened { get; set; }
        public Visibility showFileFlag { get; set; }
        public Visibility showFolderFlag { get; set; }
        public Color FgColor { get; set; }
        public string iconPathData { get; set; }
        public string iconPathFill { get; set; }
    }
}
