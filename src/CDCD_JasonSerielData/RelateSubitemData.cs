namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 成品确认的子项
    /// </summary>
    public class RelateSubitemData
    {
        public string projectSubitemId { get; set; }
        public string projectSubitemName { get; set; }
        public string showText { get; set; }
        public bool bSelected { get; set; }
        public bool allowSelect { get; set; }
    }
}
