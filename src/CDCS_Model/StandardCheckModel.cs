/*
 * Runs a drawing standards check in stages that share one list of CheckData objects. InitDataList
 * builds an entry per server drawing, GetNeedDownList compares local MD5s with the server history,
 * DownLoadDrawFiles fetches stale or missing files and stores reference relations, and
 * ReadDwgAttrList opens each local DWG in a side database to collect title-block attributes and
 * layers. ChechDwgList checks these against server attribute settings and the downloaded INI layer
 * configs. MarkDrawsFlagandSetMessage and then SetDrawSize flatten the results into rows. Each
 * stage reads fields the previous one filled, so the stages run in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;
using Newtonsoft.Json;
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
            // A non-OK reply is not thrown here. It yields an empty list, and with no configs
            // CheckLayers skips every drawing.
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return new List<StandardCheckConfigsData>();
            }
            List<StandardCheckConfigsData> configs = reply["data"]["LIST"].ToObject<List<StandardCheckConfigsData>>();
            // Each config's localPath is recorded under the workspace's standard folder, CHECK
            // subfolder, so CheckLayers can read it back as an INI file.
            string folder = FileUtil.ToRealDirectory(ApplicationVariable.workSpace) + CommonConstant.NAS_STANDARD_FOLD + "\\CHECK\\";
            FileUtil.CreateFolder(folder);
            foreach (StandardCheckConfigsData config in configs)
            {
                config.localPath = folder + config.configFileName;
                // Existing files are overwritten, and a null configContent is written as an empty
                // file.
                File.WriteAllText(FileUtil.ToLocalPath(config.localPath), config.configContent ?? "", Encoding.UTF8);
            }
            return configs;
        }

        /// <summary>
        /// 根据服务器上图纸的最新信息，生成每张图纸的检查数据（构件不需要标准检查）
        /// </summary>
        public void InitDataList(List<CheckData> allDwgFileList, List<DesignFileListResultData> dwgFileList)
        {
            // The output list is cleared first, so a null server list leaves it empty instead of
            // holding entries from an earlier run.
            allDwgFileList.Clear();
            if (dwgFileList == null)
            {
                return;
            }
            foreach (DesignFileListResultData dwg in dwgFileList)
            {
                CheckData cd = new CheckData();
                cd.projectId = dwg.projectId;
                cd.projectPacketId = dwg.projectPacketId;
                cd.projectSubitemId = dwg.projectSubitemId;
                cd.specialtyCode = dwg.specialtyCode;
                cd.dwgFileId = dwg.dwgFileId;
                cd.dwgFileDetailId = dwg.dwgFileDetailId;
                cd.dwgFileName = dwg.dwgFileName;
                cd.dwgFileVer = dwg.dwgFileVer;
                cd.dwgFileTmpVer = dwg.dwgFileTmpVer;
                cd.dwgFileUpdateTime = dwg.dwgFileUpdateTime;
                // A null history becomes an empty list so GetNeedDownList can use Count and
                // Contains without null checks.
                cd.md5History = dwg.md5History ?? new List<string>();
                cd.localPath = CommonUtil.GetLocalDwgFilePath(dwg.projectId, dwg.projectPacketId, dwg.projectSubitemId, CommonUtil.objToStr(dwg.specialtyCode)) + dwg.dwgFileName;
                // Only partsFlag 2 marks a drawing for checking. Every other drawing stays in the
                // list, is skipped by later stages and is reported as not needing a check.
                cd.bNeedStandardCheck = dwg.partsFlag == 2;
                allDwgFileList.Add(cd);
            }
        }

        /// <summary>
        /// 需要检查的图纸中，本地没有或是服务器旧版本的放入needDownList；
        /// 本地文件不是服务器上的任何版本（本地有新版）时，localFileIsLast为true
        /// </summary>
        public void GetNeedDownList(List<CheckData> allDwgFileList, List<CheckData> needDownList)
        {
            needDownList.Clear();
            foreach (CheckData cd in allDwgFileList)
            {
                if (!cd.bNeedStandardCheck)
                {
                    continue;
                }
                cd.localFileIsLast = false;
                if (!FileUtil.IsFileExist(cd.localPath))
                {
                    needDownList.Add(cd);
                    continue;
                }
                string localMd5 = FileUtil.GetFileMD5(cd.localPath);
                // md5History[0] is taken as the current server version, so a matching local file
                // is up to date. With history [A, B, C], local A is skipped, local B is queued for
                // download, and local D gets localFileIsLast and is not downloaded.
                if (cd.md5History.Count > 0 && localMd5.Equals(cd.md5History[0]))
                {
                    continue;
                }
                if (cd.md5History.Contains(localMd5))
                {
                    needDownList.Add(cd);
                }
                else
                {
                    // An existing file with an empty history also lands here, since Contains finds
                    // nothing.
                    cd.localFileIsLast = true;
                }
            }
        }

        /// <summary>
        /// 下载图纸的最新版本，并更新本地的参照关系；失败的图纸bDownloadSuceess为false
        /// </summary>
        public void DownLoadDrawFiles(List<CheckData> needDownList)
        {
            UtilModel utilModel = new UtilModel();
            foreach (CheckData cd in needDownList)
            {
                string specialtyCode = CommonUtil.objToStr(cd.specialtyCode);
                string localDir = CommonUtil.GetLocalDwgFilePath(cd.projectId, cd.projectPacketId, cd.projectSubitemId, specialtyCode);
                // If the folder cannot be created, the drawing is marked failed and no download is
                // attempted.
                if (!FileUtil.CreateFolder(localDir))
                {
                    cd.bDownloadSuceess = false;
                    continue;
                }
                // The download and the relation update share one try, so a failure in either marks
                // the drawing failed. This method only ever lowers bDownloadSuceess and never sets
                // it to true.
                try
                {
                    // The server file name comes from the file ID plus the version and temporary
                    // version held in CheckData.
                    string serverFile = CommonUtil.GetServerDwgFileUrl(cd.projectId, cd.projectPacketId, cd.projectSubitemId, specialtyCode)
                        + CommonUtil.GetServerDwgFileName(cd.dwgFileId, cd.dwgFileVer, cd.dwgFileTmpVer);
                    utilModel.DownloadDwgFile(new string[] { serverFile }, new string[] { cd.localPath }, new string[] { cd.dwgFileUpdateTime.ToString("yyyy-MM-dd HH:mm:ss") });

                    string detailId = CommonUtil.objToStr(cd.dwgFileDetailId);
                    // Relations are requested for this one detail ID, and only the entry whose
                    // dwgFileDetailId matches is stored, through a delegate on shared application
                    // state.
                    List<RefMainDrawData> refList = new ProjectModel().GetRefRelationList(cd.projectId, new List<string> { detailId }, ApplicationVariable.tokenInfo.access_token);
                    StandardCheckCommonValue commonValue = ApplicationVariable.standardCheckCommonValue;
                    // If the list, the shared value or its delegate is null, the relation update
                    // is skipped and the download still counts.
                    if (refList != null && commonValue != null && commonValue.InsertOrUpdateRefRelation != null)
                    {
                        foreach (RefMainDrawData refData in refList)
                        {
                            if (detailId.Equals(refData.dwgFileDetailId))
                            {
                                //保存的MD5只能是服务器的文件MD5
                                commonValue.InsertOrUpdateRefRelation(refData, cd.projectId, cd.projectPacketId, new List<RefMainDrawData> { refData });
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    cd.bDownloadSuceess = false;
                }
            }
        }

        /// <summary>
        /// 读取本地图纸：各图框（有"图号"属性的块参照）的属性和签名人，以及对象所在的图层
        /// </summary>
        public void ReadDwgAttrList(List<CheckData> allDwgFileList)
        {
            foreach (CheckData cd in allDwgFileList)
            {
                // Both lists are cleared even for skipped drawings, so frames or layers from an
                // earlier read never reach the checks.
                cd.drawFrameAttributeInfoList.Clear();
                cd.layerList.Clear();
                // Drawings marked failed are not read. ChechDwgList reports them as download
                // failures later.
                if (!cd.bNeedStandardCheck || !cd.bDownloadSuceess)
                {
                    continue;
                }
                try
                {
                    // A side database with no default drawing and no document reads the file
                    // without opening it in the editor. The using blocks dispose it after each
                    // drawing.
                    using (Database db = new Database(false, true))
                    {
                        // OpenForReadAndAllShare lets the read proceed while the file is open
                        // elsewhere. The empty string is the password.
                        db.ReadDwgFile(FileUtil.ToLocalPath(cd.localPath), FileOpenMode.OpenForReadAndAllShare, true, "");
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                            // Only top-level entities of model space and of the paper space block
                            // named by the constant are scanned, so frames nested inside other
                            // blocks are not found.
                            foreach (string space in new[] { BlockTableRecord.ModelSpace, BlockTableRecord.PaperSpace })
                            {
                                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[space], OpenMode.ForRead);
                                foreach (ObjectId id in btr)
                                {
                                    Entity entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                                    // Every entity's layer is recorded once, frame or not, so
                                    // CheckLayers sees each layer in use.
                                    if (entity != null && !cd.layerList.Contains(entity.Layer))
                                    {
                                        cd.layerList.Add(entity.Layer);
                                    }
                                    BlockReference br = entity as BlockReference;
                                    if (br == null)
                                    {
                                        continue;
                                    }
                                    Dictionary<string, string> atts = BlockTools.GetAttributesInBlockReference(id);
                                    // A block reference counts as a frame only when it has a 图号
                                    // attribute. Its block name is kept as the frame name for the
                                    // size lookup in SetDrawSize.
                                    if (atts.ContainsKey(ATTR_DRAW_CODE))
                                    {
                                        cd.drawFrameAttributeInfoList.Add(CreateDrawFrameAttributeInfo(br.Name, atts));
                                    }
                                }
                            }
                            tr.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A read failure becomes an error, which makes ChechDwgList skip the drawing.
                    // Frames and layers collected before the failure stay in the lists.
                    cd.errorList.Add("读取图纸失败：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 检查图纸：图框（图号、图纸名称、属性值与图纸包/子项/专业设定的值是否一致）和图层（专业的标准配置）
        /// </summary>
        public void ChechDwgList(List<CheckData> allDwgFileList, List<StandardCheckConfigsData> configs, string projectId, string packetId, string subitemId)
        {
            // Attribute settings are cached per specialty code for this call, so each specialty is
            // requested once however many drawings share it.
            Dictionary<string, List<DrawFrameAttrDataForDwgFile>> attrDataBySpecialty = new Dictionary<string, List<DrawFrameAttrDataForDwgFile>>();
            foreach (CheckData cd in allDwgFileList)
            {
                if (!cd.bNeedStandardCheck || cd.errorList.Count > 0)
                {
                    continue;
                }
                // A failed download only becomes a visible error here.
                if (!cd.bDownloadSuceess)
                {
                    cd.errorList.Add("图纸下载失败");
                    continue;
                }
                string specialtyCode = CommonUtil.objToStr(cd.specialtyCode);

                //OTHER文件夹下图纸不查图框
                if (cd.GetImageType() != 2)
                {
                    if (!attrDataBySpecialty.ContainsKey(specialtyCode))
                    {
                        // A null reply becomes an empty list, so the frames are then checked only
                        // for empty or duplicate 图号 and empty names.
                        attrDataBySpecialty[specialtyCode] = new DrawFrameModel().getDrawFrameAttrData(packetId, subitemId, specialtyCode, ApplicationVariable.tokenInfo.access_token)
                            ?? new List<DrawFrameAttrDataForDwgFile>();
                    }
                    CheckDrawFrames(cd, attrDataBySpecialty[specialtyCode]);
                }
                // Layer checks run for every checked drawing, including those whose frame check is
                // skipped.
                CheckLayers(cd, configs);
            }
        }

        /// <summary>
        /// 检查结果：每张图纸一行（NodeFlag 0），其后是图纸中每个图框一行（NodeFlag 1，drawingFrame为图框名）
        /// </summary>
        public void MarkDrawsFlagandSetMessage(List<CheckData> allDwgFileList, List<DrawFrameCheckResultInfo> resultInfoList)
        {
            foreach (CheckData cd in allDwgFileList)
            {
                DrawFrameCheckResultInfo dwgInfo = new DrawFrameCheckResultInfo();
                dwgInfo.Name = cd.dwgFileName;
                dwgInfo.NodeFlag = 0;
                dwgInfo.drawingFrame = "";
                dwgInfo.CD = cd;
                // Only errors set bExistError. A drawing with warnings alone is not flagged, but
                // its Msg still shows the warnings.
                dwgInfo.bExistError = cd.errorList.Count > 0;
                if (!cd.bNeedStandardCheck)
                {
                    dwgInfo.Msg = "构件不需要标准检查";
                }
                else if (cd.errorList.Count + cd.warningList.Count == 0)
                {
                    dwgInfo.Msg = "检查通过";
                }
                else
                {
                    // Frame messages were already copied into the drawing's lists with a 图号
                    // prefix, so this row repeats them, for example "图号A-01：图号重复".
                    dwgInfo.Msg = JoinMessage(cd.errorList, cd.warningList);
                }
                resultInfoList.Add(dwgInfo);

                // Frame rows follow their drawing row directly. resultInfoList is appended to, not
                // cleared, so rows from earlier calls remain.
                foreach (DrawFrameAttributeInfo frame in cd.drawFrameAttributeInfoList)
                {
                    DrawFrameCheckResultInfo frameInfo = new DrawFrameCheckResultInfo();
                    frameInfo.Name = frame.drawCode;
                    frameInfo.NodeFlag = 1;
                    frameInfo.drawingFrame = frame.drawFrameName;
                    frameInfo.CD = cd;
                    frameInfo.bExistError = frame.errorList.Count > 0;
                    // A frame with no errors or warnings gets an empty message, because joining
                    // two empty lists gives an empty string.
                    frameInfo.Msg = JoinMessage(frame.errorList, frame.warningList);
                    resultInfoList.Add(frameInfo);
                }
            }
        }

        /// <summary>
        /// 图框行的drawingFrame由图框名换成标准图框的图幅；不是标准图框时为UNKNOWN_DRAW_SIZE_KEY
        /// </summary>
        public void SetDrawSize(List<DrawFrame> drawFrameList, List<DrawFrameCheckResultInfo> resultInfoList)
        {
            foreach (DrawFrameCheckResultInfo info in resultInfoList)
            {
                if (info.NodeFlag != 1)
                {
                    continue;
                }
                string frameName = CommonUtil.objToStr(info.drawingFrame).Trim();
                // Names are trimmed on both sides and compared case-sensitively. The first
                // standard frame whose file name matches is used.
                DrawFrame frame = drawFrameList == null ? null : drawFrameList.Find(f => frameName.Equals(CommonUtil.objToStr(f.drawframeFileName).Trim()));
                // drawingFrame is overwritten with the size, so a second call would look up sizes
                // as frame names and end with the unknown key.
                info.drawingFrame = frame == null || string.IsNullOrEmpty(frame.drawSize) ? CommonConstant.UNKNOWN_DRAW_SIZE_KEY : frame.drawSize;
            }
        }

        /// <summary>
        /// 图框的图号属性
        /// </summary>
        private const string ATTR_DRAW_CODE = "图号";

        /// <summary>
        /// Keeps the full attribute dictionary for CheckDrawFrames and copies known tags into named
        /// fields. A tag the frame lacks becomes an empty string.
        /// </summary>
        private static DrawFrameAttributeInfo CreateDrawFrameAttributeInfo(string frameName, Dictionary<string, string> atts)
        {
            DrawFrameAttributeInfo info = new DrawFrameAttributeInfo();
            info.drawFrameName = frameName;
            info.attributes = atts;
            info.drawCode = GetValue(atts, ATTR_DRAW_CODE);
            info.drawName = GetValue(atts, "图纸名称");
            info.subitemName = GetValue(atts, "子项名");
            info.examineApproveUserName = GetValue(atts, "审定");
            info.projectLeaderUserName = GetValue(atts, "项目负责人");
            info.professionalLeaderUserName = GetValue(atts, "专业负责人");
            info.examineUserName = GetValue(atts, "审核");
            info.proofreadUserName = GetValue(atts, "校对");
            info.designerUserName = GetValue(atts, "设计");
            info.drawingUserName = GetValue(atts, "制图");
            info.signatureBuildingUserName = GetValue(atts, "建筑");
            info.signatureStructureUserName = GetValue(atts, "结构");
            info.signatureDrainageUserName = GetValue(atts, "给排水");
            info.signatureHeatingUserName = GetValue(atts, "暖通");
            info.signatureElectricalUserName = GetValue(atts, "电气");
            return info;
        }

        private static string GetValue(Dictionary<string, string> atts, string tag)
        {
            // Values are trimmed, so a tag holding only spaces counts as empty in the checks.
            return atts.ContainsKey(tag) ? CommonUtil.objToStr(atts[tag]).Trim() : "";
        }

        /// <summary>
        /// 图框检查：没有图框、图号为空或重复为错误；图纸名称为空为警告；
        /// 图框中有的属性，其值须与设定的值一致（文字）或是设定的签名人之一（签名，空为警告）
        /// </summary>
        private static void CheckDrawFrames(CheckData cd, List<DrawFrameAttrDataForDwgFile> attrDataList)
        {
            // A drawing with no frames gets a single error and no per-frame checks.
            if (cd.drawFrameAttributeInfoList.Count == 0)
            {
                cd.errorList.Add("图纸中没有图框");
                return;
            }
            List<string> drawCodes = new List<string>();
            foreach (DrawFrameAttributeInfo frame in cd.drawFrameAttributeInfoList)
            {
                // The empty test comes first, so repeated empty codes each report 图号为空 rather than
                // 图号重复. With codes A1, A1, B1, only the second A1 is flagged.
                if (frame.drawCode.Length == 0)
                {
                    frame.errorList.Add("图号为空");
                }
                else if (drawCodes.Contains(frame.drawCode))
                {
                    frame.errorList.Add("图号重复");
                }
                drawCodes.Add(frame.drawCode);
                if (frame.drawName.Length == 0)
                {
                    frame.warningList.Add("图纸名称为空");
                }
                // Only settings whose key exists on the frame are checked. A frame missing a
                // configured attribute raises nothing.
                foreach (DrawFrameAttrDataForDwgFile attrData in attrDataList)
                {
                    string key = CommonUtil.objToStr(attrData.attributeKey);
                    if (!frame.attributes.ContainsKey(key))
                    {
                        continue;
                    }
                    string value = CommonUtil.objToStr(frame.attributes[key]).Trim();
                    // attributeType 0 means a fixed text that must match exactly after trimming.
                    // Any other type is treated as a signature list.
                    if (attrData.attributeType == 0)
                    {
                        string expected = CommonUtil.objToStr(attrData.attributeValue).Trim();
                        if (!expected.Equals(value))
                        {
                            frame.errorList.Add(key + "应为“" + expected + "”");
                        }
                        continue;
                    }
                    // The setting is parsed as a JSON list of SignatureUser. A null result becomes
                    // an empty list, so any non-empty signature then fails. Malformed JSON throws
                    // out of ChechDwgList, since nothing here catches it.
                    List<SignatureUser> users = JsonConvert.DeserializeObject<List<SignatureUser>>(CommonUtil.objToStr(attrData.attributeValue)) ?? new List<SignatureUser>();
                    if (value.Length == 0)
                    {
                        frame.warningList.Add(key + "未签名");
                    }
                    else if (!users.Exists(u => value.Equals(CommonUtil.objToStr(u.userDisplayName).Trim())))
                    {
                        frame.errorList.Add(key + "“" + value + "”不是指定的人员");
                    }
                }
                // Frame messages are copied into the drawing's lists with 图号 and the code as
                // prefix, so an empty code leaves just "图号：".
                foreach (string error in frame.errorList)
                {
                    cd.errorList.Add(ATTR_DRAW_CODE + frame.drawCode + "：" + error);
                }
                foreach (string warning in frame.warningList)
                {
                    cd.warningList.Add(ATTR_DRAW_CODE + frame.drawCode + "：" + warning);
                }
            }
        }

        /// <summary>
        /// 图层检查：图纸专业有标准配置时，对象所在的图层（0层除外）须是配置[LAYER]中的图层，否则为警告
        /// </summary>
        private static void CheckLayers(CheckData cd, List<StandardCheckConfigsData> configs)
        {
            // Configs are matched by specialty code compared as strings. With no configs or no
            // match, layers are not checked.
            List<StandardCheckConfigsData> spConfigs = configs == null ? new List<StandardCheckConfigsData>()
                : configs.FindAll(c => CommonUtil.objToStr(c.specialtyCode).Equals(CommonUtil.objToStr(cd.specialtyCode)));
            if (spConfigs.Count == 0)
            {
                return;
            }
            foreach (string layer in cd.layerList)
            {
                // Layer 0 is always accepted. Any other layer passes when at least one matching
                // config has a non-empty value for that layer name in its LAYER section. Failures
                // are warnings only, never errors.
                if (layer == "0" || spConfigs.Exists(c => IniUtil.ReadValue("LAYER", layer, c.localPath).Length > 0))
                {
                    continue;
                }
                cd.warningList.Add("图层“" + layer + "”不符合标准");
            }
        }

        /// <summary>
        /// Errors come before warnings, joined by a full-width semicolon.
        /// </summary>
        private static string JoinMessage(List<string> errorList, List<string> warningList)
        {
            List<string> messages = new List<string>();
            messages.AddRange(errorList);
            messages.AddRange(warningList);
            return string.Join("；", messages);
        }
    }
}
