namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 项目的专业
    /// </summary>
    public class ProjectSpecialty
    {
        public string specialtyCode { get; set; }
        public string specialtyName { get; set; }
    }
}
