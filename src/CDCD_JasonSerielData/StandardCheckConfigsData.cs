namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 标准检查的配置文件（专业的图层、文字等标准）；localPath为下载到本地的文件
    /// </summary>
    public class StandardCheckConfigsData
    {
        public string specialtyCode { get; set; }
        public string configFileName { get; set; }
        public string configContent { get; set; }
        public string localPath { get; set; }
    }
}
