/*
 * Reads and maintains drawing-frame templates. Server calls fetch catalog frames, sort keys, frame
 * attributes and attribute values, register or remove a frame, and obtain a new server key.
 * getDrawFrameAttributes opens a local DWG through AutoCAD to list the attribute tags a frame
 * defines. The server calls post, compare the code with REQ_STATUS_CODE_OK, then map data.LIST or
 * data.OBJ, returning null, "" or false on failure. The first three methods take the token from
 * ApplicationVariable.tokenInfo, so they need a completed login.
 */
using System;
using System.Collections.Generic;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;
using Newtonsoft.Json.Linq;

namespace CDCS_Model
{
    public class DrawFrameModel
    {
        /// <summary>
        /// 目录用的图框模板
        /// </summary>
        public List<DrawFrame> GetCatalogDrawFrame()
        {
            // If tokenInfo is still null at this point, reading access_token throws before any
            // request is sent.
            JObject reply = HttpUtil.Post("api/drawframe/getCatalogDrawFrame", new { }, ApplicationVariable.tokenInfo.access_token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<DrawFrame>>();
        }

        /// <summary>
        /// 专业的目录排序key（按sortNo）
        /// </summary>
        public List<CatalogKeySort> GetCatalogKeySortList(string specialtyCode)
        {
            JObject reply = HttpUtil.Post("api/drawframe/getCatalogKeySortList", new { specialtyCode = specialtyCode }, ApplicationVariable.tokenInfo.access_token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<CatalogKeySort>>();
        }

        /// <summary>
        /// 服务器发行的主键；取不到时返回""
        /// </summary>
        public string getPrimaryKeyId()
        {
            JObject reply = HttpUtil.Post("api/key/new", new { }, ApplicationVariable.tokenInfo.access_token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return "";
            }
            return CommonUtil.objToStr(reply["data"]["ID"]);
        }

        /// <summary>
        /// 标准图框及其属性；bWithCatalog为false时不含目录用的图框
        /// </summary>
        public List<DrawFrame> getDrawFrameAndAttributeList(string token, bool bWithCatalog)
        {
            // bWithCatalog is passed on as withCatalog, so the filtering of catalog frames happens
            // on the server.
            JObject reply = HttpUtil.Post("api/drawframe/getDrawFrameAndAttributeList", new { withCatalog = bWithCatalog }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<DrawFrame>>();
        }

        /// <summary>
        /// 图纸包、子项、专业的图框属性值
        /// </summary>
        public List<DrawFrameAttrDataForDwgFile> getDrawFrameAttrData(string packetId, string subitemId, string specialtyCode, string token)
        {
            JObject reply = HttpUtil.Post("api/drawframe/getDrawFrameAttrData", new { projectPacketId = packetId, projectSubitemId = subitemId, specialtyCode = specialtyCode }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<DrawFrameAttrDataForDwgFile>>();
        }

        /// <summary>
        /// 登记图框（同名的图框替换为新的文件和属性），返回登记后的图框
        /// </summary>
        public DrawFrame updateDrawFrameAndAttribute(string drawframeFileId, string drawframeFileName, string folder, string md5, List<DrawframeAttribute> attributeList, string token)
        {
            JObject reply = HttpUtil.Post("api/drawframe/updateDrawFrameAndAttribute", new
            {
                drawframeFileId = drawframeFileId,
                drawframeFileName = drawframeFileName,
                folder = folder,
                md5 = md5,
                attributeList = attributeList
            }, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            // Registration answers with a single frame in data.OBJ rather than a list.
            return reply["data"]["OBJ"].ToObject<DrawFrame>();
        }

        /// <summary>
        /// 按名称删除图框
        /// </summary>
        public bool removeDrawFrame(string drawframeFileName, string token)
        {
            JObject reply = HttpUtil.Post("api/drawframe/removeDrawFrame", new { drawframeFileName = drawframeFileName }, token);
            // Only the status code is read; the reply data is ignored.
            return CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]);
        }

        /// <summary>
        /// 本地图框文件中的属性定义（模型空间的，和名为图框名称的块的）
        /// </summary>
        public List<DrawframeAttribute> getDrawFrameAttributes(string localDwgPath, string drawframeFileName)
        {
            // Tags are collected in order of first appearance, model space first. The list stays
            // empty when neither model space nor the named block holds attribute definitions.
            List<DrawframeAttribute> list = new List<DrawframeAttribute>();
            // A side database built with no default drawing and no document reads the file without
            // opening it in the editor. The using block disposes it on exit.
            using (Autodesk.AutoCAD.DatabaseServices.Database db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true))
            {
                // The path goes through FileUtil.ToLocalPath first. The share mode lets the file
                // be read while others have it open, and true allows code-page conversion.
                db.ReadDwgFile(FileUtil.ToLocalPath(localDwgPath), Autodesk.AutoCAD.DatabaseServices.FileOpenMode.OpenForReadAndAllShare, true, "");
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    // Model space is searched first, then the block whose name equals
                    // drawframeFileName. A name missing from the block table is skipped, so a file
                    // holding only one of them still yields tags.
                    foreach (string blockName in new[] { Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace, drawframeFileName })
                    {
                        if (!bt.Has(blockName))
                        {
                            continue;
                        }
                        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[blockName], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in btr)
                        {
                            // The as cast returns null for entities that are not attribute
                            // definitions, such as lines or text, so those are passed over.
                            Autodesk.AutoCAD.DatabaseServices.AttributeDefinition attDef = tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.AttributeDefinition;
                            // Tags are compared with ==, so duplicates are removed
                            // case-sensitively. A tag defined in both model space and the block
                            // appears once.
                            if (attDef != null && !list.Exists(a => a.drawframeAttributeName == attDef.Tag))
                            {
                                list.Add(new DrawframeAttribute { drawframeAttributeName = attDef.Tag });
                            }
                        }
                    }
                    // Nothing was changed, so committing only closes the transaction.
                    tr.Commit();
                }
            }
            return list;
        }
    }
}
