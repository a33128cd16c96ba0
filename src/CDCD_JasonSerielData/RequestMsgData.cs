namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 应答的data：MSG（服务器的信息）
    /// </summary>
    public class RequestMsgData
    {
        public string MSG { get; set; }
    }
}
