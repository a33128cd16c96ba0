/*
 * One result row holding a name, an integer row kind, a frame name, an error flag and a message,
 * with CD holding a CheckData.
 */
namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 标准检查结果的一行；NodeFlag 0：图纸，1：图纸中的图框
    /// </summary>
    public class DrawFrameCheckResultInfo
    {
        public string Name { get; set; }
        public int NodeFlag { get; set; }
        public string drawingFrame { get; set; }
        public bool bExistError { get; set; }
        public string Msg { get; set; }
        public CheckData CD { get; set; }
    }
}
