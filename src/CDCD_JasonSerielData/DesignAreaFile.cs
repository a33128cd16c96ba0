using System;
using System.Collections.Generic;
using System.ComponentModel;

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
        private bool _BSelected;
        public event PropertyChangedEventHandler PropertyChanged;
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
