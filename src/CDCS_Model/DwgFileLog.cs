/*
 * Plain record of one file's output result: its name, whether it succeeded, and a message, all set
 * by the constructor.
 */
namespace CDCS_Model
{
    /// <summary>
    /// 出图（打印、上传）一个文件的结果
    /// </summary>
    public class DwgFileLog
    {
        public DwgFileLog(string fileName, bool isSuccess, string info)
        {
            FileName = fileName;
            IsSuccess = isSuccess;
            Info = info;
        }

        public string FileName { get; set; }
        public bool IsSuccess { get; set; }
        public string Info { get; set; }
    }
}
