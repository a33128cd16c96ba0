namespace CDCS_Static
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class CommonConstant
    {
        public const string AES_KEY = "TorraLixCdcs2026";
        public const string CONFIGFOLD = "config";
        public const string CONFIGNAME = "TorraLix.ini";
        public const string SECRET_INI_NAME = "TorraLixSecret.ini";
        public const string REQ_STATUS_CODE_OK = "1000";
    }
}
