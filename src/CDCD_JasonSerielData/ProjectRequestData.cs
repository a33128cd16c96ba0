namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 项目一览的应答
    /// </summary>
    public class ProjectRequestData
    {
        public string code { get; set; }
        public ListData<ProjectData> data { get; set; }
    }
}
