namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 子项类型
    /// </summary>
    public class SubitemType
    {
        public string id { get; set; }
        public string subitemTypeName { get; set; }
    }
}
