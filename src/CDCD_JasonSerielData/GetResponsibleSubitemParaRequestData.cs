/*
 * Wraps a response code string with a ResponsibleSubitemData payload.
 */
namespace CDCD_JasonSerielData
{
    public class GetResponsibleSubitemParaRequestData
    {
        public string code { get; set; }
        public ResponsibleSubitemData data { get; set; }
    }
}
