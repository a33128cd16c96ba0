using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 主图的参照关系
    /// </summary>
    public class RefMainDrawData
    {
        public string dwgFileId { get; set; }
        public string dwgFileDetailId { get; set; }
        public string md5 { get; set; }
        public List<RefDrawData> refList { get; set; }
    }
}
