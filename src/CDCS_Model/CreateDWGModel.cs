using Newtonsoft.Json.Linq;
using CDCD_JasonSerielData;
using System.Collections.Generic;
using System.Collections;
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
            HttpUtil.DownloadFile(url, localFile, ApplicationVariable.tokenInfo.access_token);
            return true;
        }

        /// <summary>
        /// 各专业的模板：专业代码 → List&lt;TemplateInfo&gt;；没有模板的专业没有键
        /// </summary>
        public Hashtable getTemplateListBySPCodes(string[] spCodes, string token)
        {
            JObject reply = HttpUtil.Post("api/template/list", new { specialtyCodes = spCodes }, token);
            Hashtable result = new Hashtable();
            if (CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                foreach (TemplateInfo template in reply["data"]["LIST"].ToObject<List<TemplateInfo>>())
                {
                    if (!result.ContainsKey(template.specialtyCode))
                    {
                        result[template.specialtyCode] = new List<TemplateInfo>();
                    }
                    ((List<TemplateInfo>)result[template.specialtyCode]).Add(template);
                }
            }
            return result;
        }

        /// <summary>
        /// 复制图纸（模板、本地文件）到destDir下的newFileName
        /// </summary>
        public bool CreateDwgFile(string sourceFile, string destDir, string newFileName)
        {
            return FileUtil.IsFileExist(sourceFile) && FileUtil.CopyFile(sourceFile, FileUtil.ToRealDirectory(destDir) + newFileName);
        }

        /// <summary>
        /// 登记新图纸（字段见fields）；成功时dwgFileId为新的图纸ID，relationUUID为参照关系的ID，失败时dwgFileId为""
        /// </summary>
        public void CreateDwgFileToDB(Hashtable fields, string token, ref string dwgFileId, ref string relationUUID)
        {
            JObject reply = HttpUtil.Post("api/design/createDwgFileToDB", fields, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                dwgFileId = "";
                return;
            }
            dwgFileId = CommonUtil.objToStr(reply["data"]["OBJ"]["dwgFileId"]);
            relationUUID = CommonUtil.objToStr(reply["data"]["OBJ"]["relationUUID"]);
        }

        /// <summary>
        /// 取消新图纸的登记（文件未能上传时）
        /// </summary>
        public bool DeleteDwgFileInfoByDwgFileID(string dwgFileId)
        {
            JObject reply = HttpUtil.Post("api/design/deleteDwgFileInfoByDwgFileID", new { dwgFileId = dwgFileId }, ApplicationVariable.tokenInfo.access_token);
            return CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]);
        }
    }
}
