namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸包
    /// </summary>
    public class ProjectPacket
    {
        public string projectPacketId { get; set; }
        public string projectId { get; set; }
        public string projectPacketName { get; set; }
    }
}
