namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸中图框的属性
    /// </summary>
    public class DrawFrameAttributeInfo
    {
        public string drawCode { get; set; }
        public string drawName { get; set; }
        public string subitemName { get; set; }
        public string examineApproveUserName { get; set; }
        public string projectLeaderUserName { get; set; }
        public string professionalLeaderUserName { get; set; }
        public string examineUserName { get; set; }
        public string proofreadUserName { get; set; }
        public string designerUserName { get; set; }
        public string drawingUserName { get; set; }
        public string signatureBuildingUserName { get; set; }
        public string signatureStructureUserName { get; set; }
        public string signatureDrainageUserName { get; set; }
        public string signatureHeatingUserName { get; set; }
        public string signatureElectricalUserName { get; set; }
    }
}
