using System;
using System.Collections.Generic;
using System.IO;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;

namespace CDCS_Model
{
    /// <summary>
    /// 生成PDF：把ApplicationVariable.createPDFInfo中各图纸的图框打印成PDF，上传到图档区并登录
    /// </summary>
    public static class CreatePDFModel
    {
        /// <summary>
        /// 生成PDF。每张图纸的异常记入errorList（文件名和异常信息），有异常时hasWarning为true
        /// </summary>
        public static void CreatePdfFile(ref bool hasWarning, List<NameandError> errorList)
        {
            CreatePDFInfo info = ApplicationVariable.createPDFInfo;
            if (info == null)
            {
                return;
            }
            string targetPath = Path.GetTempPath();
            BatchPlotFactory factory = new BatchPlotFactory();
            factory.TargetPath = targetPath;
            factory.StyleSheetName = info.ctbFilename;
            Dictionary<PlotDwgFile, FinishedDwgFileData> dwgOfPlotFile = new Dictionary<PlotDwgFile, FinishedDwgFileData>();

            foreach (FinishedDwgFileData dwg in GetDwgList(info))
            {
                if (!FileUtil.IsFileExist(dwg.localPath))
                {
                    AddError(errorList, dwg, "本地文件不存在");
                    continue;
                }
                List<PlotDrawFrame> frames;
                try
                {
                    frames = BatchPlotFactory.GetPlotDrawFramesInDwg(dwg.localPath);
                }
                catch (Exception ex)
                {
                    AddError(errorList, dwg, "读取图框失败：" + ex.Message);
                    continue;
                }
                if (frames.Count == 0)
                {
                    AddError(errorList, dwg, "图纸中没有图框");
                    continue;
                }
                PlotDwgFile file = new PlotDwgFile(FileUtil.ToLocalPath(dwg.localPath));
                file.PlotDrawFrames.AddRange(frames);
                factory.PlotDwgFiles.Add(file);
                dwgOfPlotFile[file] = dwg;
            }
            if (factory.PlotDwgFiles.Count > 0)
            {
                RemoveNotAllowedFrames(factory, dwgOfPlotFile, info.projectId, errorList);
                factory.DoBantchPlot();
                UploadAndInsertPdf(factory, dwgOfPlotFile, targetPath, info, errorList);
            }
            hasWarning = errorList.Count > 0;
        }

        /// <summary>
        /// 要打印的图纸（成品或设计图纸）和其本地文件
        /// </summary>
        private static List<FinishedDwgFileData> GetDwgList(CreatePDFInfo info)
        {
            List<FinishedDwgFileData> list = new List<FinishedDwgFileData>();
            if (info.type == 0 && info.finishedFileList != null)
            {
                foreach (FinishedDwgFileData dwg in info.finishedFileList)
                {
                    dwg.localPath = CommonUtil.GetLocalDwgFinishFilePath(info.projectId, info.projectPacketId, info.projectSubitemId, CommonUtil.objToStr(dwg.specialtyCode)) + dwg.dwgFileName;
                    list.Add(dwg);
                }
            }
            else if (info.type == 1 && info.designFileList != null)
            {
                foreach (DesignFileListResultData design in info.designFileList)
                {
                    FinishedDwgFileData dwg = new FinishedDwgFileData();
                    dwg.dwgFileId = design.dwgFileId;
                    dwg.dwgFileName = design.dwgFileName;
                    dwg.projectId = design.projectId;
                    dwg.specialtyCode = design.specialtyCode;
                    dwg.specialtyName = design.specialtyName;
                    dwg.designerUserId = design.designerUserId;
                    dwg.designerUserName = design.designerUserName;
                    dwg.localPath = CommonUtil.GetLocalDwgFilePath(info.projectId, info.projectPacketId, info.projectSubitemId, CommonUtil.objToStr(design.specialtyCode)) + design.dwgFileName;
                    list.Add(dwg);
                }
            }
            return list;
        }

        /// <summary>
        /// 图档区中已有其他图纸的同名PDF的图框不打印
        /// </summary>
        private static void RemoveNotAllowedFrames(BatchPlotFactory factory, Dictionary<PlotDwgFile, FinishedDwgFileData> dwgOfPlotFile, string projectId, List<NameandError> errorList)
        {
            List<IsPdfAllowedPlotReqData> reqDatas = new List<IsPdfAllowedPlotReqData>();
            foreach (PlotDwgFile file in factory.PlotDwgFiles)
            {
                foreach (PlotDrawFrame frame in file.PlotDrawFrames)
                {
                    reqDatas.Add(new IsPdfAllowedPlotReqData(dwgOfPlotFile[file].dwgFileId, frame.TargetFileName));
                }
            }
            IsPdfAllowedPlotedInfo allowed = ProjectModel.IsAllowedPlotDwgToPdfArea(new IsPdfAllowedPlotedInfo(projectId, reqDatas));
            if (allowed == null)
            {
                return;
            }
            foreach (IsPdfAllowedPlotReqData answer in allowed.file)
            {
                if (answer.printFlag)
                {
                    continue;
                }
                foreach (PlotDwgFile file in factory.PlotDwgFiles)
                {
                    FinishedDwgFileData dwg = dwgOfPlotFile[file];
                    if (dwg.dwgFileId == answer.dwgFileId && file.PlotDrawFrames.RemoveAll(f => f.TargetFileName == answer.pdfFileName) > 0)
                    {
                        AddError(errorList, dwg, answer.pdfFileName + "：图档区已有其他图纸的同名PDF，不允许打印");
                    }
                }
            }
        }

        /// <summary>
        /// 打印成功的PDF上传到图档区的目录，再登录到服务器
        /// </summary>
        private static void UploadAndInsertPdf(BatchPlotFactory factory, Dictionary<PlotDwgFile, FinishedDwgFileData> dwgOfPlotFile, string targetPath, CreatePDFInfo info, List<NameandError> errorList)
        {
            UtilModel utilModel = new UtilModel();
            foreach (PlotDwgFile file in factory.PlotDwgFiles)
            {
                FinishedDwgFileData dwg = dwgOfPlotFile[file];
                string nasPdfPath = CommonUtil.GetNasPdfFilePath(info.projectId, info.projectPacketId, info.projectSubitemId, CommonUtil.objToStr(dwg.specialtyCode));
                foreach (PlotDrawFrame frame in file.PlotDrawFrames)
                {
                    if (!frame.IsSuccess)
                    {
                        AddError(errorList, dwg, frame.TargetFileName + "：打印失败 " + frame.ErrorInfo);
                        continue;
                    }
                    string localPdf = targetPath + frame.TargetFileName;
                    string pdfName = new DrawFrameModel().getPrimaryKeyId() + ".pdf";
                    if (!utilModel.UploadDwgFile(nasPdfPath, pdfName, localPdf))
                    {
                        AddError(errorList, dwg, frame.TargetFileName + "：PDF文件上传失败");
                        continue;
                    }
                    DataOfDwgPlotedToPDFArea data = new DataOfDwgPlotedToPDFArea
                    {
                        projectId = info.projectId,
                        dwgFileId = dwg.dwgFileId,
                        pdfFileName = frame.TargetFileName,
                        drawingFrame = frame.DrawFrameName,
                        drawingFrameSize = frame.DrawFrameSizeName,
                        designerUserId = dwg.designerUserId,
                        designerUserName = dwg.designerUserName,
                        specialtyCode = dwg.specialtyCode,
                        specialtyName = dwg.specialtyName,
                        drawCode = frame.DrawCode,
                        drawMd5code = FileUtil.GetFileMD5(localPdf),
                        pdfFileUrl = nasPdfPath.Substring(CommonConstant.NAS_SERVER_PATH.Length) + pdfName
                    };
                    if (!ProjectModel.InsertToDbAfterPlotedToPdfAaea(data))
                    {
                        AddError(errorList, dwg, frame.TargetFileName + "：PDF登录服务器失败");
                    }
                }
            }
        }

        private static void AddError(List<NameandError> errorList, FinishedDwgFileData dwg, string error)
        {
            errorList.Add(new NameandError { name = dwg.dwgFileName, error = error });
        }
    }
}
