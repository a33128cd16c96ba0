/*
 * Holds one integer error code constant with the value 1.
 */
namespace CDCS_Util
{
    /// <summary>
    /// 异常的错误代码
    /// </summary>
    public static class ExceptionEnum
    {
        public const int DataProvider_Exception_GetDataFail = 1;
    }
}
