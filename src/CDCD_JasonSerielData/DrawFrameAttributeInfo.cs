/*
 * Holds what was read from one frame in a drawing: the drawing code and name, the subitem, the
 * names filled in for each signing role, the frame block name, all attribute tag values, and the
 * messages a check produced for that frame. The dictionary and both message lists start empty, so
 * entries can be added right away.
 */
using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸中图框的属性
    /// </summary>
    public class DrawFrameAttributeInfo
    {
        public string drawCode { get; set; }
        public string drawName { get; set; }
        public string subitemName { get; set; }
        public string examineApproveUserName { get; set; }
        public string projectLeaderUserName { get; set; }
        public string professionalLeaderUserName { get; set; }
        public string examineUserName { get; set; }
        public string proofreadUserName { get; set; }
        public string designerUserName { get; set; }
        public string drawingUserName { get; set; }
        public string signatureBuildingUserName { get; set; }
        public string signatureStructureUserName { get; set; }
        public string signatureDrainageUserName { get; set; }
        public string signatureHeatingUserName { get; set; }
        public string signatureElectricalUserName { get; set; }
        /// <summary>
        /// 图框的块名（标准检查用）
        /// </summary>
        public string drawFrameName { get; set; }
        /// <summary>
        /// 图框的全部属性：标记 → 值（标准检查用）
        /// </summary>
        public Dictionary<string, string> attributes { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// 标准检查查出的该图框的错误和警告
        /// </summary>
        public List<string> errorList { get; set; } = new List<string>();
        public List<string> warningList { get; set; } = new List<string>();
    }
}
