/*
 * Request parameters made of a project ID, a packet ID and a list of drawing ID pairs that starts
 * empty.
 */
using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 取得参照关系的请求参数
    /// </summary>
    public class GetDwgRelateFileInfoPara
    {
        public string projectId { get; set; }
        public string projectPacketId { get; set; }
        public List<DwgIdInfo> fileInfo { get; set; } = new List<DwgIdInfo>();
    }
}
