/*
 * Groups per-file permission entries under one project ID.
 */
using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 打印至图档区的许可：请求与应答
    /// </summary>
    public class IsPdfAllowedPlotedInfo
    {
        public IsPdfAllowedPlotedInfo(string projectId, List<IsPdfAllowedPlotReqData> file)
        {
            this.projectId = projectId;
            // A null list is replaced with an empty one, so file can be iterated without a null
            // check unless it is reassigned later.
            this.file = file ?? new List<IsPdfAllowedPlotReqData>();
        }

        public string projectId { get; set; }
        public List<IsPdfAllowedPlotReqData> file { get; set; }
    }
}
