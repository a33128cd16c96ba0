namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸中的外部参照：块名、保存的路径
    /// </summary>
    public class XrefData
    {
        public string xrefName { get; set; }
        public string xrefPathName { get; set; }
    }
}
