using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 子项中某角色负责的专业的查询条件与结果
    /// </summary>
    public class SubitemSpecialtyDynamicRoleExistRequestData
    {
        public string subitemId { get; set; }
        public string projectId { get; set; }
        public string roleCode { get; set; }
        public string userId { get; set; }
        public string sps { get; set; }
        public List<string> resultList { get; set; }
    }
}
