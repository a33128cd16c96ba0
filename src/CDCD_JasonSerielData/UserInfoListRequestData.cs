namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 项目成员一览的应答
    /// </summary>
    public class UserInfoListRequestData
    {
        public string code { get; set; }
        public ListData<UserInfo> data { get; set; }
    }
}
