/*
 * Holds one drawing in a submission or confirmation list: server identity, version numbers, update
 * time, MD5 history and finished-state codes. It also carries view state such as selection,
 * enablement, download and check results, a status text, and extra fields for batch processing and
 * the main view. md5History starts empty and bDownloadSuceess starts true, so a new item counts as
 * downloaded until set otherwise; every other flag starts false.
 */
using System;
using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸列表（成品提交、成品确认）
    /// </summary>
    public class DesignFileListResultData
    {
        public string dwgFileId { get; set; }
        public string dwgFileDetailId { get; set; }
        public string dwgFileName { get; set; }
        public string specialtyCode { get; set; }
        public string projectId { get; set; }
        public string projectPacketId { get; set; }
        public string projectSubitemId { get; set; }
        public string designerUserId { get; set; }
        public string designerUserName { get; set; }
        public int dwgFileVer { get; set; }
        public int dwgFileTmpVer { get; set; }
        public DateTime dwgFileUpdateTime { get; set; }
        /// <summary>
        /// 服务器各版本的MD5，最新的在前
        /// </summary>
        public List<string> md5History { get; set; } = new List<string>();
        /// <summary>
        /// 1：构件 2：图纸
        /// </summary>
        public int partsFlag { get; set; }
        /// <summary>
        /// 0：未提 1：已成品 2：已提交
        /// </summary>
        public int dwgFinishedFlag { get; set; }
        /// <summary>
        /// 之前提交过的版本号，0为没有
        /// </summary>
        public int preDwgFileVerJoin { get; set; }
        public int preDwgFinishedFlag { get; set; }
        public string preDwgFileDetailId { get; set; }
        public bool standardCheck { get; set; }

        // 以下为画面上的状态
        public bool bFinished { get; set; }
        public bool bSelected { get; set; }
        public bool bEnabled { get; set; }
        public bool localFileIsLast { get; set; }
        public bool bDownloadSuceess { get; set; } = true;
        public bool bNeedDownload { get; set; }
        public bool bError { get; set; }
        public bool bWarning { get; set; }
        public bool bCanSubmit { get; set; }
        public string drawStatus { get; set; }
        public string msg { get; set; }
        public string updateFileDetailId { get; set; }
        // 批量处理用：专业名、是否有PDF
        public string specialtyName { get; set; }
        public bool pdfExist { get; set; }
        // 主画面用：版本、临时版本
        public int currentVersion { get; set; }
        public int temVersion { get; set; }
    }
}
