/*
 * Represents one row of the design-area list, combining server data (IDs, versions, update time,
 * MD5 values, designer, status codes) with display state (folder flag, file and folder Visibility,
 * color, icon data, image keys). Only BSelected raises PropertyChanged, so a bound view updates
 * live only for selection; changes to any other property appear only when the item is refreshed or
 * re-bound. Unlike the other drawing classes here, md5History has no initializer and can be null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 设计区的图纸
    /// </summary>
    public class DesignAreaFile : INotifyPropertyChanged
    {
        public string localPath { get; set; }
        public string projectId { get; set; }
        public string projectPacketId { get; set; }
        public string projectSubitemId { get; set; }
        public string specialtyCode { get; set; }
        public string dwgFileId { get; set; }
        public string dwgFileDetailId { get; set; }
        public string dwgFileName { get; set; }
        public int currentVersion { get; set; }
        public int temVersion { get; set; }
        public DateTime dwgFileUpdateTime { get; set; }
        public List<string> md5History { get; set; }
        public string specialtyName { get; set; }
        public string designerUserId { get; set; }
        public string designerUserName { get; set; }
        /// <summary>
        /// 提资状态：0 未提，1 初转，2 终转1，3 终转2
        /// </summary>
        public int referenceFlag { get; set; }
        public string referenceContent { get; set; }
        public string md5 { get; set; }
        /// <summary>
        /// 1：构件 2：图纸
        /// </summary>
        public int partsFlag { get; set; }
        public int assembleType { get; set; }
        /// <summary>
        /// 1：已校审
        /// </summary>
        public int dwgProofreadFlag { get; set; }
        public bool pdfExist { get; set; }
        public bool standardCheck { get; set; }

        // 以下为画面上的状态
        public bool folderFlag { get; set; }
        public bool isOpened { get; set; }
        public Visibility showFileFlag { get; set; }
        public Visibility showFolderFlag { get; set; }
        public Color FgColor { get; set; }
        public string iconPathData { get; set; }
        public string iconPathFill { get; set; }
        public string imageIndex { get; set; }
        public string pdfImageIndex { get; set; }
        public string standardCheckImageIndex { get; set; }
        private bool _BSelected;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event fires on every set, even when the value is unchanged. The string passed must
        /// match the property name exactly, or WPF bindings will not pick up the change.
        /// </summary>
        public bool BSelected
        {
            get { return _BSelected; }
            set
            {
                _BSelected = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BSelected"));
                }
            }
        }
    }
}
