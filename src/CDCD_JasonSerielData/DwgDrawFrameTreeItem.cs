/*
 * A bindable tree node with caption, ID, tag and parent/child links, whose check state cascades
 * downward. Setting IsChecked stores the value, raises a notification, then assigns the same value
 * to every child, which recurses through the whole subtree. Nothing propagates upward to Parent,
 * and Parent is not set automatically when a node is added to Children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 图纸图框树的节点；勾选状态传给全部子节点
    /// </summary>
    public class DwgDrawFrameTreeItem : INotifyPropertyChanged
    {
        public string Caption { get; set; }
        public object Id { get; set; }
        public object Tag { get; set; }
        public Type TagType { get; set; }
        public DwgDrawFrameTreeItem Parent { get; set; }
        public IList<DwgDrawFrameTreeItem> Children { get; } = new List<DwgDrawFrameTreeItem>();

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
                foreach (DwgDrawFrameTreeItem child in Children)
                {
                    // Assigning through the property rather than the field is what makes
                    // grandchildren update and each child raise its own notification.
                    child.IsChecked = value;
                }
            }
        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
