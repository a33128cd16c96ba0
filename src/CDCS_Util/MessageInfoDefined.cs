namespace CDCS_Util
{
    /// <summary>
    /// 异常的信息代码
    /// </summary>
    public static class MessageInfoDefined
    {
        public const int healthCheck = 2;
    }
}
