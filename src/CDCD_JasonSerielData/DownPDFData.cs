/*
 * Three string properties with no defaults, so each one is null until assigned.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸的PDF：图纸名、PDF文件名、下载地址
    /// </summary>
    public class DownPDFData
    {
        public string dwgFileName { get; set; }
        public string pdfFileName { get; set; }
        public string pdfFileUrl { get; set; }
    }
}
