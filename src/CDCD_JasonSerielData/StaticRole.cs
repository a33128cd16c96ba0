namespace CDCD_JasonSerielData
{
    public class StaticRole
    {
        public string roleCode { get; set; }
        public string roleName { get; set; }
    }
}
