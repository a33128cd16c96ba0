namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 标准检查通过的图纸的签名信息（每个图框一条）
    /// </summary>
    public class SignatureFileResultData
    {
        public string projectId { get; set; }
        public string projectPacketId { get; set; }
        public string projectSubitemId { get; set; }
        public string specialtyCode { get; set; }
        public string dwgFileId { get; set; }
        public string dwgFileDetailId { get; set; }
        public bool standardCheck { get; set; }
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
        public string drawCode { get; set; }
        public string drawName { get; set; }
    }
}
