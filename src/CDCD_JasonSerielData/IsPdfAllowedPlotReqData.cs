/*
 * Pairs a drawing ID with a PDF file name for a permission query; the constructor does not set
 * printFlag, so it starts false.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图框（PDF）是否允许打印至图档区
    /// </summary>
    public class IsPdfAllowedPlotReqData
    {
        public IsPdfAllowedPlotReqData(string dwgFileId, string pdfFileName)
        {
            this.dwgFileId = dwgFileId;
            this.pdfFileName = pdfFileName;
        }

        public string dwgFileId { get; set; }
        public string pdfFileName { get; set; }
        public bool printFlag { get; set; }
    }
}
