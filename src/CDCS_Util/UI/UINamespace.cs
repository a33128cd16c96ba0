namespace CDCS_Util.UI
{
    // 画面用的共通处理的命名空间（BatchPlotPdfResultWnd引用）；目前没有成员
}
