namespace CDCD_JasonSerielData
{
    /// <summary>
    /// A batch belongs to one packet through projectPacketId.
    /// </summary>
    public class ProjectBatch
    {
        public string projectBatchId { get; set; }
        public string projectPacketId { get; set; }
        public string projectBatchName { get; set; }
    }
}
