namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 子项
    /// </summary>
    public class ProjectSubitem
    {
        public string projectSubitemId { get; set; }
        public string projectId { get; set; }
        public string projectPacketId { get; set; }
        public string projectBatchId { get; set; }
        public string subitemType { get; set; }
        public string projectSubitemName { get; set; }
        /// <summary>
        /// 批量处理画面上的选择
        /// </summary>
        public bool isSelected { get; set; }
    }
}
