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
    }
}
