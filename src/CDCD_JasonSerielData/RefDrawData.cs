namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 主图参照的一张图纸；pathType 0：设计区域内的图纸
    /// </summary>
    public class RefDrawData
    {
        public string refFileName { get; set; }
        public string refDwgFileId { get; set; }
        public int pathType { get; set; }
        public bool isGetFileId { get; set; }
    }
}
