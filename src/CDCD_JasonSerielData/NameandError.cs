/*
 * Pairs a file name with an error text; both strings default to null.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 生成PDF时的文件名与异常信息
    /// </summary>
    public class NameandError
    {
        public string name { get; set; }
        public string error { get; set; }
    }
}
