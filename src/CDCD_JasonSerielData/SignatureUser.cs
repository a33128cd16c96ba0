namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 签名人
    /// </summary>
    public class SignatureUser
    {
        public string userId { get; set; }
        public string userDisplayName { get; set; }
    }
}
