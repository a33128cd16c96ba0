namespace CDCD_JasonSerielData
{
    public class RoleInfoExtend
    {
    }
}
