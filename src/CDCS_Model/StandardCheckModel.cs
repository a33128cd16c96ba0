using System.Collections.Generic;
using System.IO;
using System.Text;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;
using Newtonsoft.Json.Linq;

namespace CDCS_Model
{
    /// <summary>
    /// 标准检查
    /// </summary>
    public class StandardCheckModel
    {
        /// <summary>
        /// 图框（取得图幅用）
        /// </summary>
        public List<DrawFrame> GetDrawFrameList()
        {
            return new DrawFrameModel().getDrawFrameAndAttributeList(ApplicationVariable.tokenInfo.access_token, false);
        }

        /// <summary>
        /// 图纸（ID以逗号分隔）的最新版本信息
        /// </summary>
        public List<DesignFileListResultData> GetLatestDwgFileInfoByFileId(string projectId, string dwgFileIds)
        {
            return new ProjectModel().GetLatestDwgFileInfoByFileId(projectId, dwgFileIds, ApplicationVariable.tokenInfo.access_token);
        }

        /// <summary>
        /// 下载标准检查的配置文件到本地（工作路径\STANDARD\CHECK\），返回各配置
        /// </summary>
        public List<StandardCheckConfigsData> DownLoadStandardCheckConfigs()
        {
            JObject reply = HttpUtil.Post("api/standardcheck/configs", new { }, ApplicationVariable.tokenInfo.access_token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return new List<StandardCheckConfigsData>();
            }
            List<StandardCheckConfigsData> configs = reply["data"]["LIST"].ToObject<List<StandardCheckConfigsData>>();
            string folder = FileUtil.ToRealDirectory(ApplicationVariable.workSpace) + CommonConstant.NAS_STANDARD_FOLD + "\\CHECK\\";
            FileUtil.CreateFolder(folder);
            foreach (StandardCheckConfigsData config in configs)
            {
                config.localPath = folder + config.configFileName;
                File.WriteAllText(FileUtil.ToLocalPath(config.localPath), config.configContent ?? "", Encoding.UTF8);
            }
            return configs;
        }
    }
}
