/*
 * Pairs a drawing file name with a flag; the class holds data only and has no logic.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 文件名是否已被使用（bused为true时已使用）
    /// </summary>
    public class AllowCreateFileNameResultData
    {
        public string dwgFileName { get; set; }
        public bool bused { get; set; }
    }
}
