/*
 * Two kinds of opened drawing, stored as 0 and 1.
 */
namespace CDCS_Variable
{
    /// <summary>
    /// 打开文件的种类：成品文件、设计文件
    /// </summary>
    public enum DwgFileTypeEnum
    {
        FormalFile = 0,
        DesignFile = 1
    }
}
