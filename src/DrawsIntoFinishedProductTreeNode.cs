/*
 * A WPF-bindable tree node that wraps one DesignFileListResultData, carries display fields such as
 * icon, tip, name and content, and holds its children in Nodes. Each node gets a fresh GUID string
 * as NodeId and starts not deleted, with an empty child list. Only IsCheck raises PropertyChanged,
 * so a bound view refreshes automatically for check changes alone; changes to other properties
 * appear only when the view rereads them.
 */
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TorraLix
{
    public class DrawsIntoFinishedProductTreeNode : INotifyPropertyChanged
    {
        bool isCheck = false;
        /// <summary>
        /// Sets the defaults before storing data, so a node has an id and a non-null child list
        /// even when data is null.
        /// </summary>
        public DrawsIntoFinishedProductTreeNode(DesignFileListResultData data)
        {
            try
            {
                NodeId = Guid.NewGuid().ToString();
                IsDeleted = false;
                Nodes = new List<DrawsIntoFinishedProductTreeNode>();

                this.Data = data;
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, CDCS_Util.MessageInfoDefined.healthCheck));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Read-only after construction; wrapping a different record needs a new node.
        /// </summary>
        public DesignFileListResultData Data { get; }

        /// <summary>
        /// 节点icon
        /// </summary>
        public string Icon {
            get;
            set;
        }

        /// <summary>
        /// 节点提示
        /// </summary>
        public string Tip {
            get;
            set;
        }

        /// <summary>
        /// 选中状态
        /// </summary>
        public bool IsCheck {
            get {
                return isCheck;
            }
            // Raises the event even when the value is unchanged.
            set {
                isCheck = value;
                OnPropertyChanged("IsCheck");
            }
        }

        /// <summary>
        /// 禁用状态
        /// </summary>
        public bool IsEnable {
            get;
            set;
        }

        /// <summary>
        /// 节点ID为系统生成的UUID
        /// </summary>
        public string NodeId {
            get;
            set;
        }

        /// <summary>
        /// 节点Name,显示在树上的节点内容
        /// </summary>
        public string NodeName {
            get;
            set;
        }

        /// <summary>
        /// 节点内容
        /// </summary>
        public string NodeContent {
            get;
            set;
        }

        /// <summary>
        /// 删除标志
        /// </summary>
        public bool IsDeleted {
            get;
            set;
        }

        public NodeType NodeType {
            get;
            set;
        }

        /// <summary>
        /// 子节点
        /// </summary>
        public List<DrawsIntoFinishedProductTreeNode> Nodes {
            get;
            set;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
