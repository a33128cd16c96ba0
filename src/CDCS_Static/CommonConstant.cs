/*
 * Gathers shared constants for the plugin: configuration file names, workspace folder names, icon
 * file names, attribute codes, and lookup tables for frame scales and DWG save versions. Two
 * server addresses are properties rather than constants, rebuilt from CommonUtil.GetServerUrl on
 * every read so they follow the configured server. A few fields are writable statics, not
 * constants, and act as progress-bar state shared between the code that does work and the code
 * that shows progress.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace CDCS_Static
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class CommonConstant
    {
        public const string AES_KEY = "TorraLixCdcs2026";
        public const string CONFIGFOLD = "config";
        public const string CONFIGNAME = "TorraLix.ini";
        public const string SECRET_INI_NAME = "TorraLixSecret.ini";
        public const string REQ_STATUS_CODE_OK = "1000";
        public const string DWG_FILE_EXTENSION = ".dwg";
        public const string WORK_SPACE_DWG = "DWG";
        public const string WORK_SPACE_AREA_DESIGN = "DESIGN";
        public const string NAS_STANDARD_FOLD = "STANDARD";
        public const string TEMPLATE_SPALL_CODE = "ALL";

        /// <summary>
        /// 进度条：最大值、当前值、强制关闭
        /// </summary>
        public static int PROCESS_BAR_MAX_VALUE = 100;
        public const int PROCESS_BAR_SLEEP_INTERVAL = 100;
        public static int processBarCurrentValue = 0;
        public static bool processBarForceCloseFlag = false;

        /// <summary>
        /// 成品提交画面的图标
        /// </summary>
        public const string IMAGE_NAME_DWG_UN_CHECK = "dwg_un_check.png";
        public const string IMAGE_NAME_DWG_LOCAL_NEW = "dwg_local_new.png";
        public const string IMAGE_NAME_DWG_FINISHED = "dwg_finished.png";
        public const string IMAGE_NAME_DWG_REPEAT_REQUEST = "dwg_repeat_request.png";
        public const string IMAGE_NAME_DWG_ERROR_FLAG = "dwg_error_flag.png";
        public const string UPLOAD_SUCCESS_FLAG = "0";
        /// <summary>
        /// 专业负责人、专业副负责人
        /// </summary>
        public const string ATTR_PROFESSIONAL_MAIN_LEADER_CODE = "RD008";
        public const string ATTR_PROFESSIONAL_MINOR_LEADER_CODE = "RD021";
        /// <summary>
        /// 目录的比例：比例文字 → 插入图框的比例
        /// </summary>
        public static readonly Dictionary<string, Scale3d> ScaleDict = new Dictionary<string, Scale3d>
        {
            { "1:1", new Scale3d(1) }, { "1:20", new Scale3d(20) }, { "1:50", new Scale3d(50) }, { "1:100", new Scale3d(100) },
            { "1:150", new Scale3d(150) }, { "1:200", new Scale3d(200) }, { "1:500", new Scale3d(500) }, { "1:1000", new Scale3d(1000) }
        };

        /// <summary>
        /// 服务器上的文件存储（NAS）的根地址（以/结尾）
        /// </summary>
        public static string NAS_SERVER_PATH
        {
            // Rebuilt on every access, so a change to the server URL takes effect at once; the
            // trailing "files/" lets a folder and file name be appended directly.
            get { return CDCS_Util.CommonUtil.GetServerUrl() + "files/"; }
        }
        /// <summary>
        /// 绑定下载保存的DWG版本：显示文字 → 版本
        /// </summary>
        public static readonly Dictionary<string, Autodesk.AutoCAD.DatabaseServices.DwgVersion> DwgVersionDict = new Dictionary<string, Autodesk.AutoCAD.DatabaseServices.DwgVersion>
        {
            { "AutoCAD 2000 图形文件 （*.dwg）", Autodesk.AutoCAD.DatabaseServices.DwgVersion.AC1015 },
            { "AutoCAD 2004 图形文件 （*.dwg）", Autodesk.AutoCAD.DatabaseServices.DwgVersion.AC1800 },
            { "AutoCAD 2007 图形文件 （*.dwg）", Autodesk.AutoCAD.DatabaseServices.DwgVersion.AC1021 },
            { "AutoCAD 2010 图形文件 （*.dwg）", Autodesk.AutoCAD.DatabaseServices.DwgVersion.AC1024 },
            { "AutoCAD 2013 图形文件 （*.dwg）", Autodesk.AutoCAD.DatabaseServices.DwgVersion.AC1027 },
            { "AutoCAD 2018 图形文件 （*.dwg）", Autodesk.AutoCAD.DatabaseServices.DwgVersion.AC1032 }
        };
        /// <summary>
        /// 成品区的图标、专业文件夹行的图形（打开、关闭）
        /// </summary>
        public const string IMAGE_NAME_ASSEMBLY = "assembly.png";
        public const string IMAGE_NAME_GENERAL_FILE = "general_file.png";
        public const string IMAGE_NAME_PDF_IMAGE = "pdf_image.png";
        public const string IMAGE_NAME_REF_CORRECT = "ref_correct.png";
        public const string IMAGE_NAME_REF_WARNING = "ref_warning.png";
        public const string IMAGE_NAME_REF_ERROR = "ref_error.png";
        /// <summary>
        /// These are path markup: "open" is a triangle 8 wide and 6 tall pointing down, and "close"
        /// is a triangle 6 wide and 8 tall pointing right.
        /// </summary>
        public const string PATH_NAME_DATA_OPEN = "M0,0 L8,0 L4,6 Z";
        public const string PATH_NAME_DATA_CLOSE = "M0,0 L6,4 L0,8 Z";
        /// <summary>
        /// 图框表格：最近使用的图框（ini的节）、正式图框和小图框的名称前缀、手动输入的图幅、标准图框的目录
        /// </summary>
        public const string RECENTDRAWFRAMES_SECTION = "RECENTDRAWFRAMES";
        public const string DRAW_FORMALVIEW_KEY = "正式图";
        public const string DRAW_INFORMAL_LIST_KEY = "C";
        public const string UNKNOWN_DRAW_SIZE_KEY = "未知图幅";
        public const string NAS_STANDARD_DRAWFRAME_FOLD = "DRAWFRAME";
        public const string WORK_SPACE_AREA_FINISHED = "FINISHED";
        public const string WORK_SPACE_PDF = "PDF";
        /// <summary>
        /// 设计区的图标：本人的参照图纸、他人的参照图纸、已校审的图纸；专业文件夹行的图标
        /// </summary>
        public const string IMAGE_NAME_MY_REFERENCE_ASSEMBLY_EXAM = "my_reference_assembly_exam.png";
        public const string IMAGE_NAME_MY_REFERENCE_EXAM = "my_reference_exam.png";
        public const string IMAGE_NAME_MY_REFERENCE_ASSEMBLY = "my_reference_assembly.png";
        public const string IMAGE_NAME_MY_REFERENCE = "my_reference.png";
        public const string IMAGE_NAME_OTHER_REFERENCE_ASSEMBLY = "other_reference_assembly.png";
        public const string IMAGE_NAME_OTHER_REFERENCE = "other_reference.png";
        public const string IMAGE_NAME_ASSEMBLY_EXAM = "assembly_exam.png";
        public const string IMAGE_NAME_GENERAL_EXAM = "general_exam.png";
        public const string IMAGE_NAME_SPECIALTY = "specialty.png";
        /// <summary>
        /// 未选择项目时主画面显示的项目名
        /// </summary>
        public const string TXT_MAINPAGE_INIT_PROJECT = "请选择项目";
        /// <summary>
        /// 服务器上没有该文件时，下载异常中含有的文字
        /// </summary>
        public const string NAS_FILE_NOT_EXIST = "(404)";
        /// <summary>
        /// 在浏览器中显示PDF的页面
        /// </summary>
        public static string SHOW_PDF_URL
        {
            // Computed on each read, like NAS_SERVER_PATH, and it relies on the same trailing
            // slash of the server URL to join "pdf/show".
            get { return CDCS_Util.CommonUtil.GetServerUrl() + "pdf/show"; }
        }
    }
}
