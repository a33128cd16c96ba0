namespace CDCS_Static
{
    /// <summary>
    /// 提示信息
    /// </summary>
    public static class MessageConstant
    {
        public const string MESSAGE_I_002 = "登录失败，服务器没有应答。";
        public const string MESSAGE_I_007 = "请设置本地工作路径。";
        public const string MESSAGE_I_212 = "必须设置本地工作路径。";
        public const string MESSAGE_I_227 = "请选择驱动器。";
        public const string MESSAGE_E_NETWORK = "无法连接服务器：";
        public const string MESSAGE_I_220 = "成品提交中……";
        public const string MESSAGE_I_221 = "成品提交成功。";
        public const string MESSAGE_I_222 = "成品标识更新失败。";
        public const string MESSAGE_I_223 = "有图纸上传失败。";
        public const string MESSAGE_I_224 = "数据加载中……";
        public const string MESSAGE_I_225 = "没有可以成品化的图纸。";
        public const string MESSAGE_I_226 = "成品化成功{0}张，失败{1}张。";
        public const string MESSAGE_I_231 = "以下图纸的本地文件与服务器不一致，不能提交：";
        public const string MESSAGE_I_258 = "取得参照图纸的文件ID失败，提交已中止。";
        public const string MESSAGE_I_271 = "请勾选图纸。";
        public const string MESSAGE_E_216 = "（有错误图纸）";
        public const string MESSAGE_E_273 = "取得负责的子项失败。";
        public const string MESSAGE_E_276 = "您不是专业负责人，不能确认成品。";
        public const string MESSAGE_E_258 = "请选择目录图框。";
        public const string MESSAGE_E_259 = "请勾选要列入目录的图纸。";
        public const string MESSAGE_E_260 = "序号必须是正整数。";
        public const string MESSAGE_E_261 = "版本必须是正整数。";
        public const string MESSAGE_I_006 = "文件名不能为空。";
        public const string MESSAGE_I_010 = "请先选择项目、图纸包和子项。";
        public const string MESSAGE_I_012 = "请勾选要提资的图纸。";
        public const string MESSAGE_I_021 = "下载完成。";
        public const string MESSAGE_I_036 = "文件下载失败，无法打开。";
        public const string MESSAGE_I_213 = "检查文件名时与服务器通信失败。";
        public const string MESSAGE_I_219 = "未选择项目。";
        public const string MESSAGE_I_247 = "请选择专业。";
        public const string MESSAGE_I_248 = "请添加要新建的图纸。";
        public const string MESSAGE_I_269 = "提供资料成功。";
        public const string MESSAGE_I_270 = "请输入文件名。";
        public const string MESSAGE_W_001 = "请选择图纸。";
        public const string MESSAGE_C_001 = "本地已有同名文件，是否覆盖？";
        public const string MESSAGE_E_008 = "已存在同名文件。";
        public const string MESSAGE_E_263 = "请输入基线名称。";
        public const string MESSAGE_E_264 = "没有可选的基线。";
        public const string MESSAGE_E_266 = "取得基线失败。";
        public const string MESSAGE_E_269 = "没有选择图纸。";
        public const string MESSAGE_E_270 = "基线设置成功。";
        public const string MESSAGE_E_271 = "基线设置失败。";
        public const string MESSAGE_E_272 = "设计人变更失败。";
        public const string MESSAGE_I_120 = "正在更新图框文件，请稍候……";
        public const string MESSAGE_I_259 = "\n请选择图框（属性块）：";
        public const string MESSAGE_I_260 = "\n选择的对象不是块。";
        public const string MESSAGE_I_037 = "没有拾取到属性。";
        public const string MESSAGE_I_255 = "有图框的图幅无法识别，需要手动输入图幅，不能提交。";
        public const string MESSAGE_I_234 = "标准检查结果提交中……";
        public const string MESSAGE_I_110 = "请选择DWG文件。";
        public const string MESSAGE_I_111 = "确认";
        public const string MESSAGE_I_112 = "已存在同名的图框，是否覆盖？";
        public const string MESSAGE_I_113 = "是否删除图框：";
        public const string MESSAGE_I_114 = "请选择要删除的图框。";
        public const string MESSAGE_I_115 = "图框删除成功。";
        public const string MESSAGE_I_116 = "图框删除失败。";
        public const string MESSAGE_I_117 = "图框上传中……";
        public const string MESSAGE_I_118 = "文件名不正确。";
        public const string MESSAGE_I_119 = "图框上传失败。";
        public const string MESSAGE_W_004 = "请选择要外部参照的简图！";
        public const string MESSAGE_E_275 = "您没有所属专业，不能导入图纸。";
        public const string MESSAGE_I_039 = "图纸的版本高于当前的AutoCAD，不能导入。";
        public const string MESSAGE_E_277 = "不能从工作路径导入图纸。";
        public const string MESSAGE_E_014 = "工作路径中已存在同名文件。";
        public const string MESSAGE_E_012 = "图纸信息登记失败。";
        public const string MESSAGE_I_004 = "图纸上传失败。";
        public const string MESSAGE_I_014 = "请选择Excel文件（*.xls、*.xlsx）。";
        public const string MESSAGE_I_015 = "图层转换标准上传成功。";
        public const string MESSAGE_I_016 = "图层转换标准上传失败。";
        public const string MESSAGE_W_101 = "请输入Sheet名称。";
        public const string MESSAGE_I_028 = "请选择输出目录。";
        public const string MESSAGE_I_033 = "请勾选要打印的图框。";
        public const string MESSAGE_I_040 = "的版本高于当前的AutoCAD，无法读取。";
        public const string MESSAGE_E_279 = " 读取图框失败：";
        public const string MESSAGE_I_034 = "文件已被其他程序打开，请关闭后再选择。";
        public const string MESSAGE_I_035 = "文件名必须是*.dwg。";
    }
}
