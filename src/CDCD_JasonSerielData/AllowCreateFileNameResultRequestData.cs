/*
 * Wraps a response code string with a list payload of file-name results, nested inside ListData.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 文件名检查的应答
    /// </summary>
    public class AllowCreateFileNameResultRequestData
    {
        public string code { get; set; }
        public ListData<AllowCreateFileNameResultData> data { get; set; }
    }
}
