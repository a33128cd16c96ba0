/*
 * Pairs a drawing's full path with the frames chosen for plotting. The file name is derived from
 * the path once, in the constructor.
 */
using System.Collections.Generic;
using System.IO;

namespace CDCS_Model
{
    /// <summary>
    /// 要打印的图纸和其中勾选的图框
    /// </summary>
    public class PlotDwgFile
    {
        public PlotDwgFile(string dwgFullPath)
        {
            FullName = dwgFullPath;
            FileName = Path.GetFileName(dwgFullPath);
        }

        public string FullName { get; private set; }
        /// <summary>
        /// 文件名（不含目录）
        /// </summary>
        public string FileName { get; private set; }
        /// <summary>
        /// Created empty; callers fill it.
        /// </summary>
        public List<PlotDrawFrame> PlotDrawFrames { get; } = new List<PlotDrawFrame>();
    }
}
