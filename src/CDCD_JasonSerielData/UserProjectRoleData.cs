namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 用户在项目中的角色：图纸包、子项、专业
    /// </summary>
    public class UserProjectRoleData
    {
        public string roleCode { get; set; }
        public string projectPacketId { get; set; }
        public string projectSubitemId { get; set; }
        public string specialtyCode { get; set; }
    }
}
