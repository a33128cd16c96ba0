using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// OBJ：角色 OBJ2：专业 LIST：负责的子项
    /// </summary>
    public class ResponsibleSubitemData
    {
        public string OBJ { get; set; }
        public string OBJ2 { get; set; }
        public List<BriefProjectSubitem> LIST { get; set; }
    }
}
