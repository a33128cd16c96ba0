/*
 * Pairs a drawing file ID with its detail ID; GetDwgRelateFileInfoPara holds a list of these.
 */
namespace CDCD_JasonSerielData
{
    public class DwgIdInfo
    {
        public string dwgFileId { get; set; }
        public string dwgFileDetailId { get; set; }
    }
}
