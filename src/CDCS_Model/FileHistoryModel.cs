/*
 * Fetches a drawing's version history from three server endpoints: formal versions, temporary
 * versions, and the versions held in a packet's baselines. All three go through the private
 * GetList helper, which posts the parameters and maps data.LIST.
 */
using System.Collections.Generic;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;
using Newtonsoft.Json.Linq;

namespace CDCS_Model
{
    /// <summary>
    /// 图纸的历史版本（新的在前）
    /// </summary>
    public class FileHistoryModel
    {
        /// <summary>
        /// 正式版本
        /// </summary>
        public List<FileHistoryVer> getFileHistoryVerList(string projectId, string dwgFileId, string token)
        {
            return GetList("api/history/formal", new { projectId = projectId, dwgFileId = dwgFileId }, token);
        }

        /// <summary>
        /// 临时版本
        /// </summary>
        public List<FileHistoryVer> getFileTempHistoryVerList(string projectId, string dwgFileId, string token)
        {
            return GetList("api/history/temp", new { projectId = projectId, dwgFileId = dwgFileId }, token);
        }

        /// <summary>
        /// 图纸包的基线中的版本（带基线名称）
        /// </summary>
        public List<FileHistoryVer> getBaseLineFileListByDwgFileId(string projectId, string packageId, string dwgFileId, string token)
        {
            return GetList("api/history/baseline", new { projectId = projectId, projectPacketId = packageId, dwgFileId = dwgFileId }, token);
        }

        private static List<FileHistoryVer> GetList(string api, object param, string token)
        {
            // Every public method returns what this returns. That is null when the code is not
            // REQ_STATUS_CODE_OK, a missing code included; otherwise it is the list as the server
            // sent it, with its order unchanged here.
            JObject reply = HttpUtil.Post(api, param, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<FileHistoryVer>>();
        }
    }
}
