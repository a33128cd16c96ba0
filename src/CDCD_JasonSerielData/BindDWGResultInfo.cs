/*
 * Records one bind result for each drawing and subitem; success is shown only through errorInfo,
 * with no separate flag.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 绑定下载的结果：errorInfo为空表示成功
    /// </summary>
    public class BindDWGResultInfo
    {
        public string dwgFileName { get; set; }
        public string subitemName { get; set; }
        public string errorInfo { get; set; }
    }
}
