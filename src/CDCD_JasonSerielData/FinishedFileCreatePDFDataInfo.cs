/*
 * Wraps one FinishedDwgFileData for the plot selection, copying its file name at construction and
 * adding selection, local path, target PDF names and download state. The name is copied only once,
 * so later changes to DwgFileData or to its name leave dwgFileName unchanged. Only BSelected
 * raises PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 打印至图档区时选择的成品图纸
    /// </summary>
    public class FinishedFileCreatePDFDataInfo : INotifyPropertyChanged
    {
        public FinishedFileCreatePDFDataInfo(FinishedDwgFileData dwgFileData)
        {
            DwgFileData = dwgFileData;
            // A null argument is accepted and leaves dwgFileName null instead of throwing.
            dwgFileName = dwgFileData == null ? null : dwgFileData.dwgFileName;
        }

        private bool bSelected;
        public bool BSelected
        {
            get { return bSelected; }
            set
            {
                bSelected = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BSelected"));
                }
            }
        }

        public FinishedDwgFileData DwgFileData { get; set; }
        public string dwgFileName { get; set; }
        /// <summary>
        /// 本地文件的全路径
        /// </summary>
        public string dwgLocalPath { get; set; }
        /// <summary>
        /// 要生成的PDF文件名；为空时生成全部图框
        /// </summary>
        public List<string> createDrawNameList { get; set; } = new List<string>();
        public bool BNeedDown { get; set; }
        public bool VerIsLow { get; set; }
        public bool bDownLoadOK { get; set; }
        public string VerImageIndex { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
