/*
 * Downloads server files to local paths and uploads one local file to a server folder, sending the
 * access token from ApplicationVariable.tokenInfo with each HttpUtil call. Both methods return
 * true once the calls come back, so any failure reaches the caller only as whatever HttpUtil
 * throws.
 */
using System;
using System.Globalization;
using System.IO;
using CDCS_Static;
using CDCS_Util;

namespace CDCS_Model
{
    /// <summary>
    /// 文件的上传、下载
    /// </summary>
    public class UtilModel
    {
        /// <summary>
        /// 下载文件（覆盖）；给出更新时间（yyyy-MM-dd HH:mm:ss）时设为文件的修改时间
        /// </summary>
        public bool DownloadDwgFile(string[] urls, string[] localFiles, string[] updateTimes = null)
        {
            // urls and localFiles are paired by index, so localFiles must be at least as long as
            // urls; updateTimes may be null or shorter.
            for (int i = 0; i < urls.Length; i++)
            {
                string localFile = FileUtil.ToLocalPath(localFiles[i]);
                HttpUtil.DownloadFile(urls[i], localFile, ApplicationVariable.tokenInfo.access_token);
                DateTime updateTime;
                // A time is applied only when it matches the exact pattern; a missing entry or
                // another format leaves the write time that the download produced.
                if (updateTimes != null && i < updateTimes.Length
                    && DateTime.TryParseExact(updateTimes[i], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out updateTime))
                {
                    File.SetLastWriteTime(localFile, updateTime);
                }
            }
            return true;
        }

        /// <summary>
        /// 上传文件到服务器目录url下的fileName
        /// </summary>
        public bool UploadDwgFile(string url, string fileName, string localFile)
        {
            // The target is plain concatenation, so url must end with its slash before fileName is
            // appended.
            HttpUtil.UploadFile(url + fileName, FileUtil.ToLocalPath(localFile), ApplicationVariable.tokenInfo.access_token);
            return true;
        }
    }
}
