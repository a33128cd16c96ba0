namespace CDCD_JasonSerielData
{
    public class TokenInfo
    {
        public string access_token { get; set; }
    }
}
