/*
 * Describes one baseline record: its ID and name, creation time, the project, packet and specialty
 * it belongs to, and the creating user's ID and name.
 */
using System;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 基线
    /// </summary>
    public class CreateBaseLineRequestDataList
    {
        public string baseLineId { get; set; }
        public string baseLineName { get; set; }
        public DateTime createTime { get; set; }
        public string projectId { get; set; }
        public string projectPacketId { get; set; }
        public string specialtyCode { get; set; }
        public string createUserId { get; set; }
        public string createUserName { get; set; }
    }
}
