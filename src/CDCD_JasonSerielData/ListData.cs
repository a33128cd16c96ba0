/*
 * Generic wrapper with one list property, LIST, which stays null until assigned.
 */
using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 应答的data：LIST
    /// </summary>
    public class ListData<T>
    {
        public List<T> LIST { get; set; }
    }
}
