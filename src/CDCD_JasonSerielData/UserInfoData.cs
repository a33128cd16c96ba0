namespace CDCD_JasonSerielData
{
    public class UserInfoData
    {
        public UserInfo OBJ { get; set; }
    }
}
