using System.Collections.Generic;
using CDCD_JasonSerielData;

namespace CDCS_Static
{
    /// <summary>
    /// 运行期间的全局变量
    /// </summary>
    public static class ApplicationVariable
    {
        public static TokenInfo tokenInfo;
        public static List<StaticRole> lstStaticRole;
        public static UserInfoData userInfo;
        public static string username;
        public static string password;
        public static string workSpace;
        /// <summary>
        /// 插件所在目录；为空时取程序集所在目录
        /// </summary>
        public static string applicationPath;
    }
}
