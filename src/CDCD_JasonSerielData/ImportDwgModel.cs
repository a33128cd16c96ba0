/*
 * Models one row of a drawing import. At construction the source path is split into a directory
 * and an editable new name, and the row then tracks the import result and error text. Every
 * settable property raises PropertyChanged under its own name through OnPropertyChanged, even when
 * the value does not change. SetErrInfo sets the message before the status, so a view that reacts
 * to IsOK already sees the error text.
 */
using System.ComponentModel;
using System.IO;
using CDCS_Util;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 导入图纸的一行：源文件、新文件名、导入结果
    /// </summary>
    public class ImportDwgModel : INotifyPropertyChanged
    {
        private string newName;
        private bool? isOK;
        private string errInfo;
        private ImportDrawType importDrawType;

        public event PropertyChangedEventHandler PropertyChanged;

        public ImportDwgModel(string fullPath, ImportDrawType type)
        {
            OldFullName = fullPath;
            PathName = FileUtil.ToRealDirectory(Path.GetDirectoryName(fullPath));
            // The new name starts as the source file name with its extension; for example,
            // "C:\\in\\a.dwg" gives "a.dwg".
            newName = Path.GetFileName(fullPath);
            importDrawType = type;
        }

        public string OldFullName { get; private set; }

        /// <summary>
        /// 源文件所在目录（以分隔符结尾）
        /// </summary>
        public string PathName { get; private set; }

        public string NewName
        {
            get { return newName; }
            set { newName = value; OnPropertyChanged("NewName"); }
        }

        /// <summary>
        /// null：未导入，true：已上传，false：失败
        /// </summary>
        public bool? IsOK
        {
            get { return isOK; }
            set { isOK = value; OnPropertyChanged("IsOK"); }
        }

        public string ErrInfo
        {
            get { return errInfo; }
            set { errInfo = value; OnPropertyChanged("ErrInfo"); }
        }

        public ImportDrawType ImportDrawType
        {
            get { return importDrawType; }
            set { importDrawType = value; OnPropertyChanged("ImportDrawType"); }
        }

        /// <summary>
        /// 导入失败
        /// </summary>
        public void SetErrInfo(string msg)
        {
            ErrInfo = msg;
            IsOK = false;
        }

        private void OnPropertyChanged(string name)
        {
            // Copying the handler first means a subscriber that detaches between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
