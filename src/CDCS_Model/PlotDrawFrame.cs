/*
 * Holds one drawing frame's plot window, names and plot result, and sorts frames by output file
 * name.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace CDCS_Model
{
    /// <summary>
    /// 图纸中的一个图框：打印范围、属性和打印结果
    /// </summary>
    public class PlotDrawFrame : IComparable<PlotDrawFrame>
    {
        /// <summary>
        /// 打印出的PDF文件名（图号.pdf）
        /// </summary>
        public string TargetFileName { get; set; }
        /// <summary>
        /// 图框的块名
        /// </summary>
        public string DrawFrameName { get; set; }
        /// <summary>
        /// 图幅（A0～A4）
        /// </summary>
        public string DrawFrameSizeName { get; set; }
        public string DrawCode { get; set; }
        /// <summary>
        /// 打印范围（图框的外框）
        /// </summary>
        public Extents2d PlotWindow { get; set; }
        public bool IsSuccess { get; set; }
        public string ErrorInfo { get; set; }

        /// <summary>
        /// 按文件名排列
        /// </summary>
        public int CompareTo(PlotDrawFrame other)
        {
            // Uses ordinal comparison, so "A-10.pdf" sorts before "A-2.pdf" and uppercase letters
            // sort before lowercase. A null file name, or a null other, sorts before any name.
            return string.CompareOrdinal(TargetFileName, other == null ? null : other.TargetFileName);
        }
    }
}
