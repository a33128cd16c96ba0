namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 专业
    /// </summary>
    public class Specialty
    {
        public string specialtyCode { get; set; }
        public string specialtyName { get; set; }
    }
}
