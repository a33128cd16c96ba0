/*
 * Pairs a configuration file name with a result text; data only.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 配置文件的处理结果
    /// </summary>
    public class ConfigFileInfo
    {
        public string fileName { get; set; }
        public string result { get; set; }
    }
}
