namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 项目
    /// </summary>
    public class ProjectData
    {
        public string projectId { get; set; }
        public string projectCode { get; set; }
        public string projectName { get; set; }
        public string phaseName { get; set; }
        /// <summary>
        /// Plain int; 0 when the reply leaves it out.
        /// </summary>
        public int year { get; set; }
    }
}
