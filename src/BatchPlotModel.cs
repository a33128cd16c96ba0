/*
 * Plain holders that group DWG files under a named design stage, each DWG holding the
 * PlotDrawFrame items found in it; BatchPlotPdfWnd fills them and turns them into tree nodes.
 */
using CDCS_Model;
using System.Collections.Generic;
using System.IO;

namespace TorraLix
{
    class SubItemModel
    {
        public string Name;
        public List<DwgFileModel> DwgFiles;
        public SubItemModel(string subItemName)
        {
            Name = subItemName;
            DwgFiles = new List<DwgFileModel>();
        }
    }

    class DwgFileModel
    {
        /// <summary>
        /// Derived from FullName on every read, e.g. "C:\a\b.dwg" gives "b.dwg".
        /// </summary>
        public string Name { get { return Path.GetFileName(FullName); } }
        public string FullName;
        public List<PlotDrawFrame> DrawFrames;
        public DwgFileModel(string fullFileName)
        {
            FullName = fullFileName;
            DrawFrames = new List<PlotDrawFrame>();
        }
    }

}
