namespace CDCD_JasonSerielData
{
    public class UpdateFinishedFlagData
    {
        public string dwgFileDetailId { get; set; }
        public bool successFlag { get; set; }
    }
}
