/*
 * Talks to the design-area endpoints of the server. It uploads a local drawing as a new version
 * and reads the packets, batches, subitems, specialties, subitem types and drawing lists that the
 * design area shows. Each call posts an anonymous object through HttpUtil.Post with the caller's
 * token, and the reply counts as failed unless its code equals REQ_STATUS_CODE_OK. List results
 * come from data.LIST. On failure most readers return null, getProjectSubitemByProjectBatchId and
 * getNewestDWGFile return an empty list, and uploadDesignFile returns the server's message.
 */
using System;
using System.Collections.Generic;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;
using Newtonsoft.Json.Linq;

namespace CDCS_Model
{
    /// <summary>
    /// Holds no state; each method builds its own request, so an instance can be created per call.
    /// </summary>
    public class DesignAreaModel
    {
        /// <summary>
        /// 上传设计文件为新版本（版本、临时版本取自serverFileName；重命名后的调用方在newVer中给出旧版本），并保存参照关系和文件名；
        /// partsFlag 2：作为成品提交（已提交） 1：构件成品（已成品） 0：不是成品提交；
        /// signatureList不为null时为标准检查通过后的上传。成功时返回UPLOAD_SUCCESS_FLAG，否则返回服务器的信息
        /// </summary>
        public string uploadDesignFile(DesignAreaFile file, int newVer, DateTime lastWriteTime, string serverDirUrl, string serverFileName, bool bUpdateVer, bool bFlag, string comment, string token,
            RefMainDrawData refData, int partsFlag, bool showMessage, List<SignatureFileResultData> signatureList)
        {
            // Sends the local file to serverDirUrl under serverFileName before the version record
            // below is posted. Any return value of this call is ignored, so only an exception from
            // it stops the registration.
            new UtilModel().UploadDwgFile(serverDirUrl, serverFileName, file.localPath);
            // The last two underscore-separated parts of the server name, without extension, are
            // the current and temporary version. For "A-101_3_2.dwg", names is ["A-101","3","2"],
            // which gives currentVersion 3 and temVersion 2. A name with fewer than two such
            // numeric parts throws in the index or int.Parse below, after the file has already
            // been sent.
            string[] names = FileUtil.GetFileNameWithoutExtension(serverFileName).Split('_');
            // The MD5 is taken from the local copy, and the write time is sent in 24-hour
            // "yyyy-MM-dd HH:mm:ss" form. refList is sent as null when no reference data is given.
            JObject reply = HttpUtil.Post("api/design/uploadDesignFile", new
            {
                projectId = file.projectId,
                projectPacketId = file.projectPacketId,
                dwgFileId = file.dwgFileId,
                dwgFileName = file.dwgFileName,
                currentVersion = int.Parse(names[names.Length - 2]),
                temVersion = int.Parse(names[names.Length - 1]),
                md5 = FileUtil.GetFileMD5(file.localPath),
                dwgFileUpdateTime = lastWriteTime.ToString("yyyy-MM-dd HH:mm:ss"),
                refList = refData == null ? null : refData.refList,
                partsFlag = partsFlag,
                signatureList = signatureList
            }, token);
            // A missing code casts to null and so also counts as failure. The server's data.MSG is
            // then returned in place of the success flag, so callers tell the outcomes apart by
            // comparing with UPLOAD_SUCCESS_FLAG.
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return CommonUtil.objToStr(reply["data"]["MSG"]);
            }
            return CommonConstant.UPLOAD_SUCCESS_FLAG;
        }

        /// <summary>
        /// 图纸包的设计批次
        /// </summary>
        public List<ProjectBatch> getProjectBatchByProjectPacketId(string packetId, string token)
        {
            JObject reply = HttpUtil.Post("api/design/getProjectBatchByProjectPacketId", new { projectPacketId = packetId }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            // Assumes a successful reply carries data.LIST; the array is mapped straight onto the
            // result type, in the order the server sent it.
            return reply["data"]["LIST"].ToObject<List<ProjectBatch>>();
        }

        /// <summary>
        /// 批次的子项；subitemType为"0"时不区分子项类型。没有时返回空列表
        /// </summary>
        public List<ProjectSubitem> getProjectSubitemByProjectBatchId(string packetId, string batchId, string subitemType, string token)
        {
            JObject reply = HttpUtil.Post("api/design/getProjectSubitemByProjectBatchId", new { projectPacketId = packetId, projectBatchId = batchId, subitemType = subitemType }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                // Failure yields an empty list rather than null, so callers can iterate without a
                // null check but cannot tell failure from no subitems.
                return new List<ProjectSubitem>();
            }
            return reply["data"]["LIST"].ToObject<List<ProjectSubitem>>();
        }

        /// <summary>
        /// 子项中专业allSpcodes、提资专业tzSpcodes的图纸（两者都为null时为全部专业）；partsFlag为0时不区分图纸、构件
        /// </summary>
        public List<DesignAreaFile> getProjectSubitemFileListNew(string subitemId, string[] allSpcodes, string[] tzSpcodes, int partsFlag, int fileType, string userId, string token)
        {
            JObject reply = HttpUtil.Post("api/design/getProjectSubitemFileListNew", new { projectSubitemId = subitemId, allSpcodes = allSpcodes, tzSpcodes = tzSpcodes, partsFlag = partsFlag, fileType = fileType, userId = userId }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<DesignAreaFile>>();
        }

        /// <summary>
        /// 项目的专业
        /// </summary>
        public List<ProjectSpecialty> getProjectSpecialtyByProjectId(string projectId, string token)
        {
            JObject reply = HttpUtil.Post("api/design/getProjectSpecialtyByProjectId", new { projectId = projectId }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<ProjectSpecialty>>();
        }

        /// <summary>
        /// 项目的图纸包
        /// </summary>
        public List<ProjectPacket> getProjectPacketByProjectID(string projectId, string token)
        {
            JObject reply = HttpUtil.Post("api/design/getProjectPacketByProjectID", new { projectId = projectId }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<ProjectPacket>>();
        }

        /// <summary>
        /// 子项类型
        /// </summary>
        public List<SubitemType> GetSubitemType(string token)
        {
            JObject reply = HttpUtil.Post("api/design/getSubitemType", new { }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<SubitemType>>();
        }

        /// <summary>
        /// 图纸的最新版本；没有时返回空列表
        /// </summary>
        public List<NewestDwgFile> getNewestDWGFile(string projectId, string[] dwgFileIds, string token)
        {
            JObject reply = HttpUtil.Post("api/design/getNewestDWGFile", new { projectId = projectId, dwgFileIds = dwgFileIds }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                // As with subitems above, a failed request and a drawing set with no versions look
                // the same to the caller.
                return new List<NewestDwgFile>();
            }
            return reply["data"]["LIST"].ToObject<List<NewestDwgFile>>();
        }
    }
}
