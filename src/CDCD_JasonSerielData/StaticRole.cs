namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 登录时服务器返回的系统角色：角色代码
    /// </summary>
    public class StaticRole
    {
        public string roleCode { get; set; }
    }
}
