/*
 * Holds a project subitem's ID and name as plain settable properties.
 */
namespace CDCD_JasonSerielData
{
    public class BriefProjectSubitem
    {
        public string projectSubitemId { get; set; }
        public string projectSubitemName { get; set; }
    }
}
