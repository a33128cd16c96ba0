/*
 * Links one drawing version ID to the ID of a file it references.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸（版本）参照的文件
    /// </summary>
    public class DwgFileExternalRefInfo
    {
        public string dwgFileDetailId { get; set; }
        public string refDwgFileId { get; set; }
    }
}
