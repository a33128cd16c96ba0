/*
 * Wraps the project, baseline and PDF-area endpoints. These cover drawing lists, finished flags,
 * reference relations, PDF links, baselines, renaming, deleting and user roles. Every call posts
 * one request through HttpUtil.Post, but the failure contract differs by method. Some throw an
 * Exception carrying the server's MSG, some return null or false, some report through ref or out
 * flags, and a few map the whole reply unchecked. Methods without a token parameter use
 * ApplicationVariable.tokenInfo, so they need a completed login. PDF links come back relative and
 * are prefixed with NAS_SERVER_PATH.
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
    /// Holds no state; IsAllowedPlotDwgToPdfArea and InsertToDbAfterPlotedToPdfAaea are static and
    /// can be called without an instance.
    /// </summary>
    public class ProjectModel
    {
        /// <summary>
        /// 自己设计的子项图纸（成品提交）
        /// </summary>
        public List<DesignFileListResultData> getMyDwgList(string projectId, string packageId, string subitemId, string token)
        {
            // Failure throws with the server message, so callers must catch it rather than test
            // for null.
            JObject reply = HttpUtil.Post("api/project/getMyDwgList", new { projectId = projectId, projectPacketId = packageId, projectSubitemId = subitemId }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            return reply["data"]["LIST"].ToObject<List<DesignFileListResultData>>();
        }

        /// <summary>
        /// 子项的全部图纸（成品确认）
        /// </summary>
        public List<DesignFileListResultData> getSubitemDwgList(string projectId, string packageId, string subitemId, string token)
        {
            // Same request and failure contract as getMyDwgList; only the endpoint, and so the set
            // of drawings returned, differs.
            JObject reply = HttpUtil.Post("api/project/getSubitemDwgList", new { projectId = projectId, projectPacketId = packageId, projectSubitemId = subitemId }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            return reply["data"]["LIST"].ToObject<List<DesignFileListResultData>>();
        }

        /// <summary>
        /// 成品提交：图纸（designDetailIds）为已提交，构件（partDetailIds）为已成品；ID以逗号分隔。失败时抛出异常
        /// </summary>
        public bool updateDrawsFinishedFlag(string projectId, string designDetailIds, string partDetailIds, string token)
        {
            // Both ID strings go to the server without being split. The method returns true or
            // throws; it never returns false.
            JObject reply = HttpUtil.Post("api/project/updateDrawsFinishedFlag", new { projectId = projectId, designDetailIds = designDetailIds, partDetailIds = partDetailIds }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            return true;
        }

        /// <summary>
        /// 图纸（版本）参照的文件和这些文件的信息；先清空两个输出列表，失败时bError为true
        /// </summary>
        public void GetDwgFileExternalRefInfo(GetDwgRelateFileInfoPara para, string token, ref bool bError, List<DwgFileExternalRefInfo> refInfoList, List<DesignFileListResultData> dwgFileList)
        {
            // The lists are emptied before the request, so on failure the caller sees them empty,
            // not holding stale entries.
            refInfoList.Clear();
            dwgFileList.Clear();
            JObject reply = HttpUtil.Post("api/project/getDwgFileExternalRefInfo", para, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                // bError is only ever set to true here and never reset, so the caller must start
                // it at false.
                bError = true;
                return;
            }
            // Both lists come from the same reply: data.LIST holds the reference records and
            // data.FILELIST the files they point to.
            refInfoList.AddRange(reply["data"]["LIST"].ToObject<List<DwgFileExternalRefInfo>>());
            dwgFileList.AddRange(reply["data"]["FILELIST"].ToObject<List<DesignFileListResultData>>());
        }

        /// <summary>
        /// 用户在图纸包中的角色和负责的子项；失败时返回null
        /// </summary>
        public GetResponsibleSubitemParaRequestData GetResponsibleSubitemInfo(string projectId, string packageId)
        {
            // Takes the token from ApplicationVariable rather than a parameter, so tokenInfo must
            // have been set by a completed login.
            JObject reply = HttpUtil.Post("api/project/getResponsibleSubitemInfo", new { projectId = projectId, projectPacketId = packageId }, ApplicationVariable.tokenInfo.access_token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            // Unlike the list readers, this maps the whole reply, code included, onto the result
            // type, not just data.
            return reply.ToObject<GetResponsibleSubitemParaRequestData>();
        }

        /// <summary>
        /// 专业负责人确认成品；每个ID返回是否成功
        /// </summary>
        public List<UpdateFinishedFlagData> updateFinishedFlagByProfessionalLeader(string projectId, string[] detailIds, string token)
        {
            // Failure of the whole request returns null, which is distinct from a list whose
            // entries report individual results.
            JObject reply = HttpUtil.Post("api/project/updateFinishedFlagByProfessionalLeader", new { projectId = projectId, detailIds = detailIds }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<UpdateFinishedFlagData>>();
        }

        /// <summary>
        /// 按文件名取得图纸包中的文件ID；没有的ID为""
        /// </summary>
        public List<FileIDandName> GetFileIDByFileName(string projectId, string packageId, List<string> fileNames, string token)
        {
            // Throws with the server message on failure; all names go in one request as a list.
            JObject reply = HttpUtil.Post("api/project/getFileIDByFileName", new { projectId = projectId, projectPacketId = packageId, fileNames = fileNames }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            return reply["data"]["LIST"].ToObject<List<FileIDandName>>();
        }

        /// <summary>
        /// 服务器保存的参照关系（含服务器文件的MD5）
        /// </summary>
        public List<RefMainDrawData> GetRefRelationList(string projectId, List<string> dwgFileDetailIds, string token)
        {
            JObject reply = HttpUtil.Post("api/project/getRefRelationList", new { projectId = projectId, dwgFileDetailIds = dwgFileDetailIds }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            return reply["data"]["LIST"].ToObject<List<RefMainDrawData>>();
        }

        /// <summary>
        /// 图纸的PDF（普通版）
        /// </summary>
        public List<DownPDFData> getBasePDFInfo(string projectId, string dwgFileId, string dwgFileDetailId, string token)
        {
            return GetPDFInfo("api/batch/basePdfInfo", projectId, dwgFileId, dwgFileDetailId, token);
        }

        /// <summary>
        /// 图纸的PDF（签名版）
        /// </summary>
        public List<DownPDFData> getQMPDFInfo(string projectId, string dwgFileId, string dwgFileDetailId, string token)
        {
            return GetPDFInfo("api/batch/qmPdfInfo", projectId, dwgFileId, dwgFileDetailId, token);
        }

        /// <summary>
        /// 服务器返回文件存储上的相对路径，补全为下载地址
        /// </summary>
        private List<DownPDFData> GetPDFInfo(string api, string projectId, string dwgFileId, string dwgFileDetailId, string token)
        {
            // Shared by the plain and signed variants, which differ only in the endpoint.
            JObject reply = HttpUtil.Post(api, new { projectId = projectId, dwgFileId = dwgFileId, dwgFileDetailId = dwgFileDetailId }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            // The list is mapped first and then updated in place, so the returned objects already
            // hold full URLs.
            List<DownPDFData> list = reply["data"]["LIST"].ToObject<List<DownPDFData>>();
            foreach (DownPDFData pdf in list)
            {
                // For a relative path "p/1/a.pdf" the result is NAS_SERVER_PATH followed directly
                // by "p/1/a.pdf"; no separator is inserted here.
                pdf.pdfFileUrl = CommonConstant.NAS_SERVER_PATH + pdf.pdfFileUrl;
            }
            return list;
        }

        /// <summary>
        /// 项目一览：year为0且cmd为""时不按年份，cmd为"年前"时取year之前的年份；bCollect为false时不含已完成的项目
        /// </summary>
        public ProjectRequestData getProjectList(int year, string cmd, bool bCollect, string search, string token)
        {
            // The reply is not checked here. It is mapped as a whole onto ProjectRequestData, so
            // the caller judges success from the mapped object. The same holds for
            // getProjectUserList, updDWGDesigner, GetAllowCreateFileNames, LogicallyDelDWG and
            // getAllowRenameDWGFile.
            return HttpUtil.Post("api/project/list", new { year = year, cmd = cmd, bCollect = bCollect, search = search }, token).ToObject<ProjectRequestData>();
        }

        /// <summary>
        /// 图纸包中该专业的项目成员
        /// </summary>
        public UserInfoListRequestData getProjectUserList(string projectId, string packageId, string spCode, string token)
        {
            return HttpUtil.Post("api/project/users", new { projectId = projectId, projectPacketId = packageId, specialtyCode = spCode }, token).ToObject<UserInfoListRequestData>();
        }

        /// <summary>
        /// 变更图纸的设计人
        /// </summary>
        public UpdateDWGFileNameRequestData updDWGDesigner(string projectId, string[] dwgFileIds, string userId, string userName, string token)
        {
            // All IDs are sent with one designer in a single request.
            return HttpUtil.Post("api/project/updDesigner", new { projectId = projectId, dwgFileIds = dwgFileIds, designerUserId = userId, designerUserName = userName }, token).ToObject<UpdateDWGFileNameRequestData>();
        }

        /// <summary>
        /// 文件名（不带扩展名）在图纸包中是否已被使用
        /// </summary>
        public AllowCreateFileNameResultRequestData GetAllowCreateFileNames(string projectId, string packageId, List<string> fileNames)
        {
            return HttpUtil.Post("api/project/allowCreateFileNames", new { projectId = projectId, projectPacketId = packageId, dwgFileNames = fileNames },
                ApplicationVariable.tokenInfo.access_token).ToObject<AllowCreateFileNameResultRequestData>();
        }

        /// <summary>
        /// 成品图纸（版本）参照的文件及其状态；失败时返回null
        /// </summary>
        public List<DwgRefDetailInfoRequestListData> GetRefDetailInfo(string projectId, string dwgFileDetailId, string token)
        {
            // Returns null on failure instead of throwing, unlike GetRefRelationList above.
            JObject reply = HttpUtil.Post("api/project/refDetailInfo", new { projectId = projectId, dwgFileDetailId = dwgFileDetailId }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<DwgRefDetailInfoRequestListData>>();
        }

        /// <summary>
        /// 创建基线，返回新的基线；失败时返回null，errMsg为服务器的信息
        /// </summary>
        public List<CreateBaseLineRequestDataList> CreateBaseLine(string projectId, string packageId, string spCode, string baseLineName, string userId, string userName, out string errMsg)
        {
            JObject reply = HttpUtil.Post("api/baseline/create", new { projectId = projectId, projectPacketId = packageId, specialtyCode = spCode, baseLineName = baseLineName,
                createUserId = userId, createUserName = userName }, ApplicationVariable.tokenInfo.access_token);
            // errMsg is cleared before the check, so it is assigned on every path as an out
            // parameter requires, and it is "" on success.
            errMsg = "";
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                errMsg = CommonUtil.objToStr(reply["data"]["MSG"]);
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<CreateBaseLineRequestDataList>>();
        }

        /// <summary>
        /// 图纸包、专业的基线（新的在前）；失败时抛出异常
        /// </summary>
        public List<CreateBaseLineRequestDataList> GetLatestBaseLine(string projectId, string packageId, string spCode)
        {
            // Throws with the server message on failure, unlike CreateBaseLine, which reports
            // through errMsg.
            JObject reply = HttpUtil.Post("api/baseline/latest", new { projectId = projectId, projectPacketId = packageId, specialtyCode = spCode }, ApplicationVariable.tokenInfo.access_token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            return reply["data"]["LIST"].ToObject<List<CreateBaseLineRequestDataList>>();
        }

        /// <summary>
        /// 把图纸（当前版本）放入基线
        /// </summary>
        public bool SetBaseLineDwgs(string baseLineId, string projectId, string packageId, string userId, List<string> dwgFileIds)
        {
            // Only the status code is read, so false stands for any non-OK code.
            JObject reply = HttpUtil.Post("api/baseline/setDwgs", new { baseLineId = baseLineId, projectId = projectId, projectPacketId = packageId, userId = userId, dwgFileIds = dwgFileIds },
                ApplicationVariable.tokenInfo.access_token);
            return CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]);
        }

        /// <summary>
        /// 图框（PDF）是否允许打印至图档区；失败时返回null
        /// </summary>
        public static IsPdfAllowedPlotedInfo IsAllowedPlotDwgToPdfArea(IsPdfAllowedPlotedInfo info)
        {
            // The request and the answer share one type. The answer is read from data itself, not
            // from data.LIST.
            JObject reply = HttpUtil.Post("api/pdfarea/isAllowedPlot", info, ApplicationVariable.tokenInfo.access_token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"].ToObject<IsPdfAllowedPlotedInfo>();
        }

        /// <summary>
        /// 打印至图档区的PDF登录到服务器
        /// </summary>
        public static bool InsertToDbAfterPlotedToPdfAaea(DataOfDwgPlotedToPDFArea data)
        {
            // Returns false on any non-OK code, without the server's message.
            JObject reply = HttpUtil.Post("api/pdfarea/insert", data, ApplicationVariable.tokenInfo.access_token);
            return CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]);
        }

        /// <summary>
        /// 用户在图纸包中参与的子项
        /// </summary>
        public List<RelateSubitemData> getRelateSubitemList(string projectId, string packageId, string token)
        {
            // Throws with the server message on failure.
            JObject reply = HttpUtil.Post("api/project/getRelateSubitemList", new { projectId = projectId, projectPacketId = packageId }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            return reply["data"]["LIST"].ToObject<List<RelateSubitemData>>();
        }

        /// <summary>
        /// 保存标准检查通过的图纸的签名信息
        /// </summary>
        public bool SignatureCheck(List<SignatureFileResultData> dataList, string token)
        {
            // The list is wrapped in an object with a LIST property, so the body is {"LIST":
            // [...]}.
            JObject reply = HttpUtil.Post("api/project/signatureCheck", new { LIST = dataList }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            return true;
        }

        /// <summary>
        /// 图纸（ID以逗号分隔）的最新版本信息
        /// </summary>
        public List<DesignFileListResultData> GetLatestDwgFileInfoByFileId(string projectId, string dwgFileIds, string token)
        {
            // Unlike GetFileIDByFileName, the IDs here are one comma-separated string, and failure
            // gives null.
            JObject reply = HttpUtil.Post("api/project/getLatestDwgFileInfoByFileId", new { projectId = projectId, dwgFileIds = dwgFileIds }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<DesignFileListResultData>>();
        }

        /// <summary>
        /// 删除图档区的PDF（ID以逗号分隔）
        /// </summary>
        public bool BatchRemovePdf(string projectId, string pdfFileIds)
        {
            // Reports only success or failure; the server's message is dropped.
            JObject reply = HttpUtil.Post("api/pdfarea/batchRemove", new { projectId = projectId, pdfFileIds = pdfFileIds }, ApplicationVariable.tokenInfo.access_token);
            return CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]);
        }

        /// <summary>
        /// 保存图纸版本（dwgFileDetailId，新建图纸时为登记时返回的ID）的参照关系
        /// </summary>
        public bool CreateDwgFileExternalReferenceRelation(RefMainDrawData data, string dwgFileDetailId, string projectId, string token)
        {
            // The drawing ID, MD5 and reference list are taken from data, and the version they
            // attach to is dwgFileDetailId. Failure throws, so true is the only value returned.
            JObject reply = HttpUtil.Post("api/project/createDwgFileExternalReferenceRelation", new { projectId = projectId, dwgFileDetailId = dwgFileDetailId, dwgFileId = data.dwgFileId, md5 = data.md5, refList = data.refList }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            return true;
        }

        /// <summary>
        /// 当前用户能否删除图纸：bError为true时图纸不存在，bAllow为是否允许
        /// </summary>
        public void GetAllowLogicalDel(string projectId, string dwgFileId, string userId, out bool bError, out bool bAllow)
        {
            JObject reply = HttpUtil.Post("api/project/getAllowLogicalDel", new { projectId = projectId, dwgFileId = dwgFileId, userId = userId }, ApplicationVariable.tokenInfo.access_token);
            // bError is true for any non-OK code, not only for a missing drawing.
            bError = !CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]);
            // The && keeps data.allowFlag from being read on failure, which leaves bAllow false.
            // On success the reply must contain allowFlag, or the bool cast throws.
            bAllow = !bError && (bool)reply["data"]["allowFlag"];
        }

        /// <summary>
        /// 删除图纸（逻辑删除）
        /// </summary>
        public UpdateDWGFileNameRequestData LogicallyDelDWG(string projectId, string dwgFileId)
        {
            return HttpUtil.Post("api/project/logicallyDelDWG", new { projectId = projectId, dwgFileId = dwgFileId }, ApplicationVariable.tokenInfo.access_token).ToObject<UpdateDWGFileNameRequestData>();
        }

        /// <summary>
        /// 图纸（当前版本dwgFileDetailId）能否改为新的文件名（带扩展名）
        /// </summary>
        public AllowRenameDWGFileNameRequestData getAllowRenameDWGFile(string projectId, string dwgFileDetailId, string newFileName)
        {
            return HttpUtil.Post("api/project/getAllowRenameDWGFile", new { projectId = projectId, dwgFileDetailId = dwgFileDetailId, dwgFileName = newFileName },
                ApplicationVariable.tokenInfo.access_token).ToObject<AllowRenameDWGFileNameRequestData>();
        }

        /// <summary>
        /// 设计区的图纸及其参照的图纸：自己的为当前版本，他人的为最新正式版本；失败时返回null
        /// </summary>
        public List<DesignAreaFile> GetDesignXrefInfoList(string projectId, string userId, List<string> dwgFileIds)
        {
            // Both Xref readers use the session token and return null on failure.
            JObject reply = HttpUtil.Post("api/design/getDesignXrefInfoList", new { projectId = projectId, userId = userId, dwgFileIds = dwgFileIds }, ApplicationVariable.tokenInfo.access_token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<DesignAreaFile>>();
        }

        /// <summary>
        /// 成品图纸及其参照的成品图纸（最新的成品版本）；失败时返回null
        /// </summary>
        public List<FinishedDwgFileData> GetFormalXrefInfoList(string projectId, string userId, List<string> dwgFileIds)
        {
            JObject reply = HttpUtil.Post("api/project/getFormalXrefInfoList", new { projectId = projectId, userId = userId, dwgFileIds = dwgFileIds }, ApplicationVariable.tokenInfo.access_token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<FinishedDwgFileData>>();
        }

        /// <summary>
        /// 子项的成品图纸（最新的成品版本，按专业排列）；partsFlag 2：图纸 1：构件
        /// </summary>
        public List<FinishedDwgFileData> GetFinishedFileList(string subitemId, string[] specialtyCodes, int partsFlag, string token)
        {
            // specialtyCodes is sent as an array here, while GetSubitemSpecialtyDynamicRoleExist
            // takes its specialties as one comma-separated string.
            JObject reply = HttpUtil.Post("api/project/getFinishedFileList", new { projectSubitemId = subitemId, specialtyCodes = specialtyCodes, partsFlag = partsFlag }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<FinishedDwgFileData>>();
        }

        /// <summary>
        /// 子项的图档区PDF放入list（地址补全为下载地址），roleCode为用户在子项中的角色；没有PDF时noPdfDrawFileFlg为true
        /// </summary>
        public void GetFileListForPdfArea(List<PDFDrawFileData> list, string subitemId, string token, ref bool noPdfDrawFileFlg, ref string roleCode)
        {
            // Failure throws before list or either ref parameter is touched.
            JObject reply = HttpUtil.Post("api/pdfarea/list", new { projectSubitemId = subitemId }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            foreach (PDFDrawFileData pdf in reply["data"]["LIST"].ToObject<List<PDFDrawFileData>>())
            {
                // The PDF link is always prefixed, while the two signature links stay null when
                // absent, so callers can test them for null instead of getting a bare
                // NAS_SERVER_PATH.
                pdf.pdfFileUrl = CommonConstant.NAS_SERVER_PATH + pdf.pdfFileUrl;
                pdf.signFileUrl = pdf.signFileUrl == null ? null : CommonConstant.NAS_SERVER_PATH + pdf.signFileUrl;
                pdf.signSealFileUrl = pdf.signSealFileUrl == null ? null : CommonConstant.NAS_SERVER_PATH + pdf.signSealFileUrl;
                list.Add(pdf);
            }
            // list is appended to, not cleared, and the flag comes from its total count. Pass an
            // empty list to learn whether the subitem itself has PDFs.
            noPdfDrawFileFlg = list.Count == 0;
            // The caller's role in the subitem is data.OBJ, read as a string.
            roleCode = CommonUtil.objToStr(reply["data"]["OBJ"]);
        }

        /// <summary>
        /// 专业（data.sps，逗号分隔）中用户在子项担任data.roleCode的专业
        /// </summary>
        public List<string> GetSubitemSpecialtyDynamicRoleExist(SubitemSpecialtyDynamicRoleExistRequestData data, string token)
        {
            // Only these five fields of data are sent; the result is the list of specialty codes
            // in data.LIST.
            JObject reply = HttpUtil.Post("api/project/getSubitemSpecialtyDynamicRoleExist", new { projectId = data.projectId, subitemId = data.subitemId, roleCode = data.roleCode, userId = data.userId, sps = data.sps }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            return reply["data"]["LIST"].ToObject<List<string>>();
        }

        /// <summary>
        /// 用户在项目中的全部角色；失败时返回null
        /// </summary>
        public List<UserProjectRoleData> GetUserProjectRoleList(string projectId, string userId, string token)
        {
            // Returns null on failure, so a failed request can be told apart from an empty list.
            JObject reply = HttpUtil.Post("api/project/getUserProjectRoleList", new { projectId = projectId, userId = userId }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<UserProjectRoleData>>();
        }
    }
}
