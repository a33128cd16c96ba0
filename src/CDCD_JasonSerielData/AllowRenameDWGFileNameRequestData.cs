/*
 * Wraps a response code string with a single RequestMsgData payload, and has no behavior of its
 * own.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸重命名检查的应答
    /// </summary>
    public class AllowRenameDWGFileNameRequestData
    {
        public string code { get; set; }
        public RequestMsgData data { get; set; }
    }
}
