/*
 * Records one opened drawing with its project, packet, subitem, specialty, file ID, local path and
 * user, plus integer parts and type codes; plain data with no defaults.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 插件打开的图纸；type：0成品文件，1设计文件
    /// </summary>
    public class OpenFileInfo
    {
        public string projectId { get; set; }
        public string packetID { get; set; }
        public string subitemId { get; set; }
        public string specialtyCode { get; set; }
        public string dwgFileId { get; set; }
        public string localPath { get; set; }
        public string userId { get; set; }
        public int partsFlag { get; set; }
        public int type { get; set; }
    }
}
