/*
 * AutoCAD command entry points for the plug-in. TorraLix sets up the work space and the login,
 * then builds the single shared palette; the other commands open windows or act on state left in
 * static fields by that palette and by earlier commands. DrawFrame creates the modeless frame
 * window, and both Insert commands read their settings from it, so they do nothing until it has
 * been opened. GetXrefList and BatchOperateFiles read the project selection from
 * ApplicationVariable. The two Insert commands, GetXrefList and BatchOperateFiles report
 * exceptions through ExceptionUtil rather than letting them reach AutoCAD.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TorraLix.Com
{
    /// <summary>
    /// AutoCAD调用的命令
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// 启动：工作路径、登录
        /// </summary>
        [CommandMethod("TorraLix")]
        public void TorraLix()
        {
            IniManageModel ini = new IniManageModel();
            ApplicationVariable.workSpace = ini.GetWorkSpace();
            // With no saved work space, the path window is shown with bMustSetPath set; the
            // command stops unless ApplicationVariable.workSpace is filled afterwards.
            if (string.IsNullOrEmpty(ApplicationVariable.workSpace))
            {
                SetLocalPathWnd pathWnd = new SetLocalPathWnd();
                pathWnd.bMustSetPath = true;
                Application.ShowModalWindow(pathWnd);
                if (string.IsNullOrEmpty(ApplicationVariable.workSpace))
                {
                    return;
                }
            }

            LoginWnd loginWnd = new LoginWnd();
            // Only a true result continues; closing or cancelling the login ends the command
            // before anything is saved or the palette is shown.
            if (Application.ShowModalWindow(loginWnd) != true)
            {
                return;
            }
            if (loginWnd.IsSave)
            {
                ini.SetLoginName(ApplicationVariable.username);
            }
            // 不记住密码时清除保存的密码
            ini.SetLoginUserPassToSecretINI(ApplicationVariable.username, loginWnd.IsSave ? ApplicationVariable.password : "", CommonUtil.GetConfigFolder() + CommonConstant.SECRET_INI_NAME);

            // The palette and page are static and built once per session, so the visibility
            // handler is attached only once; later runs only show the palette again and reload its
            // data.
            if (paletteSet == null)
            {
                mainPage = new MainPage();
                paletteSet = new PaletteSet("TorraLix");
                paletteSet.AddVisual("TorraLix", mainPage);
                // 面板隐藏时保存各区域选择的图纸包和子项，下次启动时选中
                mainPage.IsVisibleChanged += (sender, e) =>
                {
                    if (!mainPage.IsVisible)
                    {
                        mainPage.WritePacketAndSubitemToIni();
                    }
                };
            }
            paletteSet.Visible = true;
            // 选项卡加载时会清空内容，所以在加载之后读取数据
            mainPage.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(mainPage.LoadData));
        }

        /// <summary>
        /// 主画面的面板
        /// </summary>
        private static PaletteSet paletteSet;
        private static MainPage mainPage;

        /// <summary>
        /// 上传图层转换标准（登录后）
        /// </summary>
        [CommandMethod("UploadLaytransStandard")]
        public void UploadLaytransStandard()
        {
            Application.ShowModalWindow(new UploadLaytransStandardWnd());
        }

        /// <summary>
        /// 图框表格窗口（非模态）；插入图框的命令读取它的设置
        /// </summary>
        private static DrawFrameWnd drawFrameWnd;

        /// <summary>
        /// 图框表格：选择图框、填写属性后插入
        /// </summary>
        [CommandMethod("DrawFrame")]
        public void DrawFrame()
        {
            // Only one frame window is used at a time: a visible one is brought to the front,
            // while a hidden or closed one is replaced by a new instance, which then becomes the
            // window the Insert commands read.
            if (drawFrameWnd != null && drawFrameWnd.IsVisible)
            {
                drawFrameWnd.Activate();
                return;
            }
            drawFrameWnd = new DrawFrameWnd();
            ProjectInfoInMainpage projectInfo = new ProjectInfoInMainpage();
            // Project, packet and subitem come from the open-file record for the current drawing's
            // local path; when the drawing has no such record, the window gets an empty
            // ProjectInfoInMainpage.
            OpenFileInfo fileInfo = ApplicationVariable.openFileManage.GetOpenFileInfoByFileName(CADUtil.getCurrentFileLocalPath());
            if (fileInfo != null)
            {
                projectInfo.Projectid = fileInfo.projectId;
                projectInfo.ProjectPacket = new ProjectPacket { projectId = fileInfo.projectId, projectPacketId = fileInfo.packetID };
                projectInfo.CurSubitem = new ProjectSubitem { projectId = fileInfo.projectId, projectPacketId = fileInfo.packetID, projectSubitemId = fileInfo.subitemId };
            }
            drawFrameWnd.ProjectInfo = projectInfo;
            Application.ShowModelessWindow(drawFrameWnd);
        }

        /// <summary>
        /// 在模型空间插入图框表格窗口设置的图框（插入点由用户指定）
        /// </summary>
        [CommandMethod("InsertDrawFrameToModelSpace")]
        public void InsertDrawFrameToModelSpace()
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // Nothing happens before DrawFrame has created the window, or when no drawing is
                // active.
                if (drawFrameWnd == null || doc == null)
                {
                    return;
                }
                CurrentLayoutSettings settings = drawFrameWnd.mCurrentDrawFrameSettings;
                // Any status but OK, for example pressing Esc, ends the command without inserting.
                PromptPointResult ppr = doc.Editor.GetPoint("\n请选择插入点");
                if (ppr.Status != PromptStatus.OK)
                {
                    return;
                }
                CADUtil.InsertingDrawFrame(settings.DramFrameLocalPath, settings.DrawframeBlockName, ppr.Value, settings.Scale, settings.InsertAngel, settings.AttHashtable);
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 在当前布局插入图框表格窗口设置的图框，并按图框的图幅设置打印
        /// </summary>
        [CommandMethod("InsertDrawFrameToPaperSpace")]
        public void InsertDrawFrameToPaperSpace()
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (drawFrameWnd == null || doc == null)
                {
                    return;
                }
                CurrentLayoutSettings settings = drawFrameWnd.mCurrentDrawFrameSettings;
                // The document is locked for both changes. The layout's plot settings are set
                // first, using DWG To PDF.pc3 and the frame's paper size, and then the frame is
                // inserted at the point stored in the settings rather than at one picked by the
                // user.
                using (doc.LockDocument())
                {
                    CADUtil.SetPlot(doc.Database, settings.PaperSizeName, LayoutManager.Current.CurrentLayout, "DWG To PDF.pc3", 0);
                    CADUtil.InsertingDrawFrame(settings.DramFrameLocalPath, settings.DrawframeBlockName, settings.InsertPoint, settings.Scale, settings.InsertAngel, settings.AttHashtable);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 标准图框库：图框的添加、替换、删除
        /// </summary>
        [CommandMethod("StandardDrawFrame")]
        public void StandardDrawFrame()
        {
            Application.ShowModalWindow(new StandradDrawFrameWnd());
        }

        /// <summary>
        /// 外部参照：主画面打开图纸后发送；选择项目的图纸，附着到当前图纸
        /// </summary>
        [CommandMethod("GetXrefList")]
        public void GetXrefList()
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                {
                    return;
                }
                List<XrefData> xrefList = new List<XrefData>();
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    XrefGraph graph = doc.Database.GetHostDwgXrefGraph(true);
                    // Node 0 of the xref graph is the host drawing itself, so the loop starts at 1
                    // and collects only attached references, which are passed to the window.
                    for (int i = 1; i < graph.NumNodes; i++)
                    {
                        XrefGraphNode node = graph.GetXrefNode(i);
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(node.BlockTableRecordId, OpenMode.ForRead);
                        xrefList.Add(new XrefData { xrefName = node.Name, xrefPathName = btr.PathName });
                    }
                    tr.Commit();
                }
                ReferDWGWnd wnd = new ReferDWGWnd();
                wnd.projectID = ApplicationVariable.projectID;
                wnd.projectBatchID = ApplicationVariable.projectBatchID;
                wnd.subitemID = ApplicationVariable.subitemID;
                wnd.packetID = ApplicationVariable.packetID;
                wnd.subitemTypeID = ApplicationVariable.subitemTypeID;
                wnd.selectIdx = ApplicationVariable.selectIdx;
                wnd.currentFileName = ApplicationVariable.currentFileName;
                wnd.xrefDataList = xrefList;
                // Any result but true ends the command before the drawing is locked or changed.
                if (Application.ShowModalWindow(wnd) != true)
                {
                    return;
                }
                // Every selected item must be a DesignAreaFile, or Cast throws an
                // InvalidCastException and the general catch reports it.
                List<DesignAreaFile> files = wnd.selectReferDwgFileList.Cast<DesignAreaFile>().ToList();
                using (doc.LockDocument())
                {
                    new ReferDWGModel().referDwgFiles(wnd.selectSubitemID, ApplicationVariable.mainFileSpcode, files, wnd.attachedType, wnd.angle, wnd.insPt, wnd.scale3D);
                }
            }
            catch (System.Net.WebException ex)
            {
                // Network failures are wrapped with the NetWorkError code before export; other
                // exceptions are exported as they are.
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 批量处理（绑定下载、PDF下载、审图办导出）：主界面设置ApplicationVariable.batchOperateFileVariable后发送本命令
        /// </summary>
        [CommandMethod("BatchOperateFiles")]
        public void BatchOperateFiles()
        {
            try
            {
                BatchOperateFileVariable batchOperate = ApplicationVariable.batchOperateFileVariable;
                // The main page must set this variable before sending the command; without it,
                // nothing happens.
                if (batchOperate == null)
                {
                    return;
                }
                string token = ApplicationVariable.tokenInfo.access_token;
                ProjectModel projectModel = new ProjectModel();
                GetResponsibleSubitemParaRequestData relateSubitemInfo = projectModel.GetResponsibleSubitemInfo(batchOperate.projectId, batchOperate.packageId);
                // 用户参与的子项（批量操作页），当前子项的文件也要取得
                List<ProjectSubitem> subItemList = new List<ProjectSubitem>();
                foreach (RelateSubitemData subitem in projectModel.getRelateSubitemList(batchOperate.projectId, batchOperate.packageId, token))
                {
                    subItemList.Add(new ProjectSubitem { projectSubitemId = subitem.projectSubitemId, projectSubitemName = subitem.projectSubitemName, projectId = batchOperate.projectId, projectPacketId = batchOperate.packageId });
                }
                List<ProjectSpecialty> specialtyList = new List<ProjectSpecialty>();
                foreach (UserSpecialty specialty in ApplicationVariable.userInfo.OBJ.userSpecialtyList)
                {
                    specialtyList.Add(new ProjectSpecialty { specialtyCode = specialty.specialtyCode, specialtyName = specialty.specialtyName });
                }
                // Keyed by subitem id, so a subitem that is both current and related is fetched
                // only once, under the name from the related list.
                Dictionary<string, string> subitemNames = new Dictionary<string, string>();
                subitemNames[batchOperate.curSubitemId] = batchOperate.subitemName;
                foreach (ProjectSubitem subitem in subItemList)
                {
                    subitemNames[subitem.projectSubitemId] = subitem.projectSubitemName;
                }
                List<CommonFileNodeForBathOperateNode> allFileList = new List<CommonFileNodeForBathOperateNode>();
                foreach (KeyValuePair<string, string> subitem in subitemNames)
                {
                    // 成品文件取成品区所列的图纸，即其最新的成品版本
                    List<DesignFileListResultData> dwgList;
                    // fileType 0 selects finished files; any other value lists the subitem's
                    // design drawings.
                    if (batchOperate.fileType != 0)
                    {
                        dwgList = projectModel.getSubitemDwgList(batchOperate.projectId, batchOperate.packageId, subitem.Key, token);
                    }
                    else
                    {
                        // Finished entries are mapped into the design-list shape, with
                        // currentVersion and temVersion as the file versions, so one node builder
                        // serves both kinds.
                        dwgList = projectModel.GetFinishedFileList(subitem.Key, null, 0, token).Select(f => new DesignFileListResultData
                        {
                            dwgFileId = f.dwgFileId,
                            dwgFileName = f.dwgFileName,
                            dwgFileDetailId = f.dwgFileDetailId,
                            specialtyCode = f.specialtyCode,
                            specialtyName = f.specialtyName,
                            projectSubitemId = f.projectSubitemId,
                            designerUserId = f.designerUserId,
                            partsFlag = f.partsFlag,
                            pdfExist = f.pdfExist,
                            dwgFileVer = f.currentVersion,
                            dwgFileTmpVer = f.temVersion,
                            md5History = f.md5History
                        }).ToList();
                    }
                    foreach (DesignFileListResultData dwg in dwgList)
                    {
                        allFileList.Add(CreateBatchOperateNode(batchOperate, dwg, subitem.Value));
                    }
                }
                // global:: is needed because inside this class the name TorraLix resolves to the
                // TorraLix command method, not the namespace.
                global::TorraLix.BatchOperateFiles batchWnd = new global::TorraLix.BatchOperateFiles();
                batchWnd.SetValue(batchOperate, null, subItemList, specialtyList, allFileList, relateSubitemInfo);
                Application.ShowModalWindow(batchWnd);
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
            }
            catch (System.Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// 批量处理的文件节点：服务器的最新版、本地工作文件、绑定用的临时文件。本地文件是最新版时直接使用
        /// </summary>
        private static CommonFileNodeForBathOperateNode CreateBatchOperateNode(BatchOperateFileVariable batchOperate, DesignFileListResultData dwg, string subitemName)
        {
            CommonFileNodeForBathOperateNode node = new CommonFileNodeForBathOperateNode();
            node.dwgFileId = dwg.dwgFileId;
            node.dwgFileName = dwg.dwgFileName;
            node.dwgFileDetailId = dwg.dwgFileDetailId;
            node.projectId = batchOperate.projectId;
            node.specialtyCode = dwg.specialtyCode;
            node.specialtyName = dwg.specialtyName;
            node.subitemId = dwg.projectSubitemId;
            node.subitemName = subitemName;
            node.designerUserId = dwg.designerUserId;
            node.partsFlag = dwg.partsFlag;
            node.pdfExist = dwg.pdfExist;
            // The server URL is the folder for project, packet, subitem and specialty, followed by
            // a file name built from the id, version and temporary version.
            node.serverFileUrl = CommonUtil.GetServerDwgFileUrl(batchOperate.projectId, batchOperate.packageId, dwg.projectSubitemId, dwg.specialtyCode)
                + CommonUtil.GetServerDwgFileName(dwg.dwgFileId, dwg.dwgFileVer, dwg.dwgFileTmpVer);
            // The first md5History entry is the expected hash; an empty history gives an empty
            // hash, and then the local file is never treated as current.
            node.md5Code = dwg.md5History.Count > 0 ? dwg.md5History[0] : "";
            // Finished and design files are kept in different local folders, chosen by the same
            // fileType test as in BatchOperateFiles.
            string localPath = batchOperate.fileType == 0
                ? CommonUtil.GetLocalDwgFinishFilePath(batchOperate.projectId, batchOperate.packageId, dwg.projectSubitemId, dwg.specialtyCode)
                : CommonUtil.GetLocalDwgFilePath(batchOperate.projectId, batchOperate.packageId, dwg.projectSubitemId, dwg.specialtyCode);
            node.localFile = localPath + dwg.dwgFileName;
            // Bind copies go under the system temp folder in TorraLixBind\subitem\specialty\, so
            // files with the same name in different subitems or specialties do not collide.
            node.localTempFile = CommonUtil.GetSystemTempFolder() + "TorraLixBind\\" + dwg.projectSubitemId + "\\" + dwg.specialtyCode + "\\" + dwg.dwgFileName;
            // When the local file's MD5 equals the expected hash, the node is marked downloaded
            // with useFileType 1; otherwise both keep their default values.
            if (node.md5Code.Length > 0 && node.md5Code.Equals(FileUtil.GetFileMD5(node.localFile)))
            {
                node.isDownLoadOK = true;
                node.useFileType = 1;
            }
            return node;
        }
    }
}
