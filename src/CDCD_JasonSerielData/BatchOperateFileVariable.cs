/*
 * Carries the parameters of one batch operation: the project, package and subitem identifiers, the
 * user, the selected file IDs, and integer codes for the operation and the file type.
 */
using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 批量处理（绑定下载、PDF下载、审图办导出）的参数，主界面设置后发送命令BatchOperateFiles
    /// </summary>
    public class BatchOperateFileVariable
    {
        public string projectName { get; set; }
        public string projectId { get; set; }
        public string packageId { get; set; }
        public string subitemName { get; set; }
        public string curSubitemId { get; set; }
        public string userId { get; set; }
        /// <summary>
        /// Nothing here initializes the list, so it stays null until a caller assigns it.
        /// </summary>
        public List<string> selectFileIds { get; set; }
        /// <summary>
        /// 0：绑定下载 2：PDF下载 3：审图办导出
        /// </summary>
        public int operateType { get; set; }
        /// <summary>
        /// 0：成品文件 1：设计文件
        /// </summary>
        public int fileType { get; set; }
        public int partsFlag { get; set; }
    }
}
