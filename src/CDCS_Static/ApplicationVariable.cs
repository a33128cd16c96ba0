/*
 * Holds process-wide mutable state for the plugin: login data, the selected project context,
 * callbacks the main window supplies, and parameters one screen sets for a command or model to
 * read later. Nothing here is synchronized, and each field stays null until something assigns it.
 * Readers therefore depend on the order of calls; UtilModel, for example, dereferences tokenInfo,
 * so login must have run first.
 */
using System.Collections.Generic;
using CDCD_JasonSerielData;

namespace CDCS_Static
{
    /// <summary>
    /// 运行期间的全局变量
    /// </summary>
    public static class ApplicationVariable
    {
        /// <summary>
        /// Read for its access_token on every transfer in UtilModel; while it is null those calls
        /// throw NullReferenceException.
        /// </summary>
        public static TokenInfo tokenInfo;
        public static List<StaticRole> lstStaticRole;
        public static UserInfoData userInfo;
        public static string username;
        public static string password;
        public static string workSpace;
        /// <summary>
        /// 插件所在目录；为空时取程序集所在目录
        /// </summary>
        public static string applicationPath;
        /// <summary>
        /// 取得、更新本地参照关系的方式
        /// </summary>
        public static StandardCheckCommonValue standardCheckCommonValue;
        /// <summary>
        /// 插件打开的图纸列表
        /// </summary>
        public static CDCS_Util.OpenedFileListManage openFileManage = new CDCS_Util.OpenedFileListManage();
        /// <summary>
        /// 刷新主画面的设计区列表（由主画面指定）
        /// </summary>
        public delegate void FunctionRefreshDesignGrid(string projectId, string packetId, string subitemId);
        /// <summary>
        /// Null until assigned, so callers must check it before invoking, or the call throws.
        /// </summary>
        public static FunctionRefreshDesignGrid RefreshDesignGrid;
        /// <summary>
        /// 最近上传的标准图框名称
        /// </summary>
        public static string lastUploadDrawFrameName = "";
        /// <summary>
        /// 外部参照（GetXrefList）的对象：主画面打开的图纸
        /// </summary>
        public static string projectID;
        /// <summary>
        /// These context fields sit alongside projectID and describe the same drawing opened from
        /// the main window.
        /// </summary>
        public static string projectBatchID;
        public static string subitemID;
        public static string packetID;
        public static string subitemTypeID;
        public static int selectIdx;
        public static string currentFileName;
        public static string mainFileSpcode;
        /// <summary>
        /// 批量处理的参数：主界面设置，命令BatchOperateFiles读取
        /// </summary>
        public static BatchOperateFileVariable batchOperateFileVariable;
        /// <summary>
        /// 上传设计区的图纸（由主画面指定）
        /// </summary>
        public delegate void FunctionEmptyParam(bool bNeedRefreshFileList, string projectId, string packageid, string subitemid, List<DesignAreaFile> uploadFileList);
        /// <summary>
        /// Like RefreshDesignGrid, this is null until set; the list argument carries the files to
        /// upload, and the flag says whether the file list is refreshed afterwards.
        /// </summary>
        public static FunctionEmptyParam UploadDwgFile;
        /// <summary>
        /// 生成PDF的对象（主画面设置，CreatePDFModel读取）
        /// </summary>
        public static CreatePDFInfo createPDFInfo;
    }
}
