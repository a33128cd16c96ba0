namespace CDCS_Static
{
    /// <summary>
    /// 提示信息
    /// </summary>
    public static class MessageConstant
    {
        public const string MESSAGE_I_002 = "登录失败，服务器没有应答。";
        public const string MESSAGE_I_007 = "请设置本地工作路径。";
        public const string MESSAGE_I_212 = "必须设置本地工作路径。";
        public const string MESSAGE_I_227 = "请选择驱动器。";
        public const string MESSAGE_E_NETWORK = "无法连接服务器：";
    }
}
