/*
 * Maps one drawing ID to a list of strings that starts empty and is ready for appending.
 */
using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸ID与它的出图信息（PDF名）
    /// </summary>
    public class DwgIDWithDrawInfo
    {
        public string DwgId { get; set; }
        public List<string> DrawInfoList { get; set; } = new List<string>();
    }
}
