using System.IO;
using CDCS_Static;
using CDCS_Util;

namespace CDCS_Model
{
    /// <summary>
    /// 新建图纸、模板
    /// </summary>
    public class CreateDWGModel
    {
        /// <summary>
        /// 下载服务器上的文件（模板、PDF）到本地
        /// </summary>
        public bool DownloadTemplate(string url, string localFile)
        {
            localFile = FileUtil.ToLocalPath(localFile);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localFile)));
            HttpUtil.DownloadFile(url, localFile, ApplicationVariable.tokenInfo.access_token);
            return true;
        }
    }
}
