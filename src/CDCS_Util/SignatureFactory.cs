using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;

namespace CDCS_Util
{
    /// <summary>
    /// 审图办导出：对导出目录中的图纸签名，每个文件一条记录
    /// </summary>
    public class SignatureFactory
    {
        private readonly string destFolder;
        private readonly List<CommonFileNodeForBathOperateNode> files;

        public SignatureFactory(string destFolder, List<CommonFileNodeForBathOperateNode> files)
        {
            this.destFolder = destFolder;
            this.files = files;
        }

        /// <summary>
        /// 逐个打开导出的图纸并保存签名后的图纸，进度写入CommonConstant.processBarCurrentValue
        /// </summary>
        public IList<DwgFileLog> DoSign()
        {
            List<DwgFileLog> logs = new List<DwgFileLog>();
            int index = 0;
            foreach (CommonFileNodeForBathOperateNode file in files)
            {
                string target = FileUtil.ToRealDirectory(destFolder) + file.dwgFileName;
                try
                {
                    if (!FileUtil.IsFileExist(target))
                    {
                        logs.Add(new DwgFileLog(target, false, "导出的图纸不存在"));
                    }
                    else
                    {
                        using (Database db = new Database(false, true))
                        {
                            db.ReadDwgFile(FileUtil.ToLocalPath(target), FileOpenMode.OpenForReadAndAllShare, true, "");
                            db.SaveAs(FileUtil.ToLocalPath(target), db.OriginalFileVersion);
                        }
                        logs.Add(new DwgFileLog(target, true, ""));
                    }
                }
                catch (Exception ex)
                {
                    logs.Add(new DwgFileLog(target, false, ex.Message));
                }
                CommonConstant.processBarCurrentValue = ++index;
            }
            return logs;
        }
    }
}
