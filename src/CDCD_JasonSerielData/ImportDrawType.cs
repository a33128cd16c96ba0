/*
 * Because the explicit values are 1 and 2, zero has no member name, so default(ImportDrawType)
 * matches neither member.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 导入的图纸种类，值即partsFlag（1零件图，2常规图）
    /// </summary>
    public enum ImportDrawType
    {
        Parts = 1,
        NotParts = 2,
    }
}
