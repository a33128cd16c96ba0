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
        public const string DWG_FILE_EXTENSION = ".dwg";
        public const string WORK_SPACE_DWG = "DWG";
        public const string WORK_SPACE_AREA_DESIGN = "DESIGN";
        public const string NAS_STANDARD_FOLD = "STANDARD";
        public const string TEMPLATE_SPALL_CODE = "ALL";

        /// <summary>
        /// 进度条：最大值、当前值、强制关闭
        /// </summary>
        public const int PROCESS_BAR_MAX_VALUE = 100;
        public const int PROCESS_BAR_SLEEP_INTERVAL = 100;
        public static int processBarCurrentValue = 0;
        public static bool processBarForceCloseFlag = false;
    }
}
