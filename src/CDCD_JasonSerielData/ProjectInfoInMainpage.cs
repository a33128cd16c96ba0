using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 主界面当前选择的项目、图纸包、子项
    /// </summary>
    public class ProjectInfoInMainpage
    {
        public string Projectid { get; set; }
        public string PhaseName { get; set; }
        public ProjectPacket ProjectPacket { get; set; }
        public ProjectSubitem CurSubitem { get; set; }
        public List<ProjectSubitem> SubItemList { get; } = new List<ProjectSubitem>();
    }
}
