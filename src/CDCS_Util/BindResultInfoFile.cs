/*
 * Stores bind-download results as indented UTF-8 JSON in a temp-folder file whose name is fixed
 * per instance. The same object must therefore be used both to save the list and to read it back.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using CDCD_JasonSerielData;
using Newtonsoft.Json;

namespace CDCS_Util
{
    /// <summary>
    /// 绑定下载的结果文件（JSON），结果画面和查看日志都读这个文件
    /// </summary>
    public class BindResultInfoFile
    {
        /// <summary>
        /// 结果文件：临时目录下的 绑定下载结果_时间.json
        /// </summary>
        public string FileName { get; private set; }

        public BindResultInfoFile()
        {
            // The name is set once here, so repeated saves from one instance overwrite the same
            // file, while each new instance gets its own name with time information added.
            FileName = CommonUtil.GetSystemTempFolder() + FileUtil.AddTimeInfoToFileName("绑定下载结果.json");
        }

        public void SaveResultToFile(List<BindDWGResultInfo> resultList)
        {
            File.WriteAllText(FileName, JsonConvert.SerializeObject(resultList, Formatting.Indented), Encoding.UTF8);
        }

        /// <summary>
        /// 读回结果文件的内容到dataList（先清空）
        /// </summary>
        public void ReadDataToList(List<BindDWGResultInfo> dataList)
        {
            dataList.Clear();
            // If the file holds JSON null, deserializing gives null and dataList stays empty. If
            // the file is missing, ReadAllText throws after the list has already been cleared.
            List<BindDWGResultInfo> fileList = JsonConvert.DeserializeObject<List<BindDWGResultInfo>>(File.ReadAllText(FileName, Encoding.UTF8));
            if (fileList != null)
            {
                dataList.AddRange(fileList);
            }
        }
    }
}
