/*
 * Pairs a drawing file ID with its file name; data only.
 */
namespace CDCD_JasonSerielData
{
    public class FileIDandName
    {
        public string dwgFileId { get; set; }
        public string dwgFileName { get; set; }
    }
}
