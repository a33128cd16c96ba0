namespace CDCS_Util
{
    /// <summary>
    /// 异常的错误代码
    /// </summary>
    public enum ERROR_CODE
    {
        NetWorkError = 0
    }
}
