/*
 * Holds one row of the finished-file list: server identity, designer, version numbers, update
 * time, MD5 values, finish time, reference status and PDF presence. It also carries display state
 * such as the folder flag, visibility, color, icon data and image keys. It does not implement
 * INotifyPropertyChanged, so a bound view shows changes only after a refresh or re-bind.
 * md5History starts empty, while md5 holds a separate single value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 成品区的图纸（及专业文件夹行）
    /// </summary>
    public class FinishedDwgFileData
    {
        public string dwgFileId { get; set; }
        public string dwgFileName { get; set; }
        public string dwgFileDetailId { get; set; }
        public string projectId { get; set; }
        public string projectPacketId { get; set; }
        public string projectSubitemId { get; set; }
        public string specialtyCode { get; set; }
        public string specialtyName { get; set; }
        public string designerUserId { get; set; }
        public string designerUserName { get; set; }
        public int currentVersion { get; set; }
        public int temVersion { get; set; }
        public int partsFlag { get; set; }
        public DateTime dwgFileUpdateTime { get; set; }
        /// <summary>
        /// 服务器各版本的MD5，最新的在前
        /// </summary>
        public List<string> md5History { get; set; } = new List<string>();
        public string md5 { get; set; }
        /// <summary>
        /// Stored as a string rather than a DateTime, so sorting or comparing it works on the text.
        /// </summary>
        public string finishedTime { get; set; }
        /// <summary>
        /// 参照状态 0：正常 1：警告 2：错误
        /// </summary>
        public int referencePartStatus { get; set; }
        public bool refExist { get; set; }
        public int assembleType { get; set; }
        public bool pdfExist { get; set; }

        // 以下为画面上的状态
        public bool folderFlag { get; set; }
        public bool isOpened { get; set; }
        public Visibility showFileFlag { get; set; }
        public Visibility showFolderFlag { get; set; }
        public Color FgColor { get; set; }
        public string iconPathData { get; set; }
        public string iconPathFill { get; set; }
        public string localPath { get; set; }
        public string imageIndex { get; set; }
        public string refImageIndex { get; set; }
        public string pdfImageIndex { get; set; }
    }
}
