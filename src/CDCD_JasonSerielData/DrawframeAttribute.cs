/*
 * Wraps a single attribute name string so that lists of them can be carried.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图框的属性（属性定义的标记）
    /// </summary>
    public class DrawframeAttribute
    {
        public string drawframeAttributeName { get; set; }
    }
}
