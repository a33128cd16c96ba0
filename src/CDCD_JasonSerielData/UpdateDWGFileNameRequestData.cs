namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸信息更新的应答
    /// </summary>
    public class UpdateDWGFileNameRequestData
    {
        public string code { get; set; }
        public RequestMsgData data { get; set; }
    }
}
