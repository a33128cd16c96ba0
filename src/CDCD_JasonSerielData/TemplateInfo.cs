namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 模板
    /// </summary>
    public class TemplateInfo
    {
        public string specialtyCode { get; set; }
        public string templateFileName { get; set; }
        public string serverPath { get; set; }
    }
}
