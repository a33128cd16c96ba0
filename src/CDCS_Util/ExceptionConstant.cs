/*
 * Holds one integer communication error code, CANNOT_CONNECT_SERVER.
 */
namespace CDCS_Util
{
    /// <summary>
    /// 异常的错误代码（通信）
    /// </summary>
    public static class ExceptionConstant
    {
        public const int CANNOT_CONNECT_SERVER = 3;
    }
}
