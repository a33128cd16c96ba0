/*
 * Holds one sort rule for each specialty code, made of a key string and an integer sort position;
 * data only.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 专业的图号排序：图号含key的按sortNo排
    /// </summary>
    public class CatalogKeySort
    {
        public string specialtyCode { get; set; }
        public string key { get; set; }
        public int sortNo { get; set; }
    }
}
