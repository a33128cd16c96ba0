/*
 * Shows a flat list of records as a tree with checkboxes. SetItemsSourceData takes selector
 * functions for the caption, id and parent id. It makes every record whose parent id is the
 * default value a root, then recursively attaches the records that name each node's id as their
 * parent. The finished root list becomes the inner tree's ItemsSource, which ItemsSourceData
 * returns.
 */
using CDCD_JasonSerielData;
using CDCS_Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TorraLix
{
    /// <summary>
    /// 图纸文件图框树形控件
    /// </summary>
    public partial class DwgDrawFramesTreeView : UserControl
    {
        public DwgDrawFramesTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null until SetItemsSourceData has run; afterwards it is the root list built there.
        /// </summary>
        public IList<DwgDrawFrameTreeItem> ItemsSourceData
        {
            get { return (IList<DwgDrawFrameTreeItem>)innerTree.ItemsSource; }
        }

        /// <summary>
        /// Roots are the items whose parent id equals default(TId), for example null for string ids
        /// or 0 for int ids. itemsArray is scanned again for every node, so a lazy sequence is
        /// re-evaluated each time.
        /// </summary>
        public void SetItemsSourceData<TSource, TId>(IEnumerable<TSource> itemsArray, Func<TSource, string> captionSelector, Func<TSource, TId> idSelector, Func<TSource, TId> parentIdSelector) where TId : IEquatable<TId>
        {
            List<DwgDrawFrameTreeItem> rootItems = new List<DwgDrawFrameTreeItem>();
            //获取微图纸集树图形的第一级目录
            foreach (TSource item in itemsArray.Where(a => object.Equals(default(TId), parentIdSelector(a))))
            {
                DwgDrawFrameTreeItem di = new DwgDrawFrameTreeItem();
                di.Caption = captionSelector(item).ToString();
                di.Id = idSelector(item);
                di.Tag = item;
                di.TagType = item.GetType();
                rootItems.Add(di);
                RecursiveAddChildren<TSource, TId>(di, itemsArray, captionSelector, idSelector, parentIdSelector);
                // Roots are checked and expanded after their subtree is built. Their Parent stays
                // unset, while children get Parent but not IsChecked.
                di.IsChecked = true;
                di.IsExpanded = true;
            }
            innerTree.ItemsSource = rootItems;
        }

        /// <summary>
        /// 添加子项目到父项目
        /// </summary>
        private DwgDrawFrameTreeItem RecursiveAddChildren<TSource, TId>(DwgDrawFrameTreeItem parent, IEnumerable<TSource> itemsArray, Func<TSource, string> captionSelector, Func<TSource, TId> idSelector, Func<TSource, TId> parentIdSelector)
        {
            // Recursion stops only when no item names this id as its parent, so the ids must form
            // a tree without cycles. Each call scans the whole sequence, so the work grows with
            // the square of the item count.
            foreach (TSource item in itemsArray.Where(a => object.Equals(parent.Id, parentIdSelector(a))))
            {
                DwgDrawFrameTreeItem currentItem = new DwgDrawFrameTreeItem();
                currentItem.Caption = captionSelector(item);
                currentItem.Id = idSelector(item);
                currentItem.Tag = item;
                currentItem.TagType = item.GetType();
                currentItem.Parent = parent;
                currentItem.IsExpanded = true;
                parent.Children.Add(currentItem);
                RecursiveAddChildren<TSource, TId>(currentItem, itemsArray, captionSelector, idSelector, parentIdSelector);
            }

            return parent;
        }
    }
}
