/*
 * Describes one drawing to create in a batch: its editable name, extension, operation code, source
 * file, specialty, ID, a DesignAreaFile, template and a used flag. Only drawDwgFileName raises
 * PropertyChanged, so a bound view updates live just for name edits.
 */
using System.ComponentModel;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 批量新建的图纸（operateType 0：基于已有文件，1：空白文件）
    /// </summary>
    public class NewDrawFileInfo : INotifyPropertyChanged
    {
        private string _drawDwgFileName;

        public event PropertyChangedEventHandler PropertyChanged;

        public string drawDwgFileName
        {
            get { return _drawDwgFileName; }
            set
            {
                _drawDwgFileName = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("drawDwgFileName"));
                }
            }
        }
        public string expandName { get; set; }
        public int operateType { get; set; }
        public string sourceFile { get; set; }
        public string specialtyCode { get; set; }
        public string fileID { get; set; }
        public DesignAreaFile data { get; set; }
        public string template { get; set; }
        public bool isUsed { get; set; }
    }
}
