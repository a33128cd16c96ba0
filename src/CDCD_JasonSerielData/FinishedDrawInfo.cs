/*
 * Carries a single finished flag, which is false by default.
 */
namespace CDCD_JasonSerielData
{
    public class FinishedDrawInfo
    {
        public bool bFinished { get; set; }
    }
}
