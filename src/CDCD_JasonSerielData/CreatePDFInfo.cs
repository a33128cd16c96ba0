/*
 * Bundles what one PDF-generation request needs: two drawing lists chosen between by type, the
 * project, packet and subitem IDs, and a plot style file name.
 */
using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 生成PDF的对象：type 0为成品图纸（finishedFileList），1为设计图纸（designFileList）
    /// </summary>
    public class CreatePDFInfo
    {
        /// <summary>
        /// Neither list is initialized here, so the list that type does not select may remain null.
        /// </summary>
        public List<FinishedDwgFileData> finishedFileList { get; set; }
        public List<DesignFileListResultData> designFileList { get; set; }
        public int type { get; set; }
        public string projectId { get; set; }
        public string projectPacketId { get; set; }
        public string projectSubitemId { get; set; }
        /// <summary>
        /// 打印样式表（*.ctb）的文件名
        /// </summary>
        public string ctbFilename { get; set; }
    }
}
