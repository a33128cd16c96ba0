/*
 * Holds the fields recorded for one plotted PDF: project and drawing IDs, PDF name and URL, frame
 * and frame size, designer, specialty, drawing code and drawing MD5. Every value is a string,
 * including the frame size and the MD5.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 打印至图档区的PDF的登录数据
    /// </summary>
    public class DataOfDwgPlotedToPDFArea
    {
        public string projectId { get; set; }
        public string dwgFileId { get; set; }
        public string pdfFileName { get; set; }
        public string drawingFrame { get; set; }
        public string drawingFrameSize { get; set; }
        public string designerUserId { get; set; }
        public string designerUserName { get; set; }
        public string specialtyCode { get; set; }
        public string specialtyName { get; set; }
        public string drawCode { get; set; }
        public string drawMd5code { get; set; }
        public string pdfFileUrl { get; set; }
    }
}
