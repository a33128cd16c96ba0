/*
 * A key–value entry in which attributeType tells readers how to interpret attributeValue; no
 * parsing happens in this class.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸包、子项、专业的图框属性值；attributeType为0时是文字，否则是签名人列表（JSON）
    /// </summary>
    public class DrawFrameAttrDataForDwgFile
    {
        public string attributeKey { get; set; }
        public int attributeType { get; set; }
        public string attributeValue { get; set; }
    }
}
