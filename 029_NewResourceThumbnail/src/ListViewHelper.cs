using System;
using System.Windows.Controls;
using System.Windows;

namespace NewResourceThumbnail
{
    #region 模块四_数据记录类
    /// <summary>
    /// 排序改变事件（用于记录与反馈）
    /// </summary>
    public class SortDirectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="direction">排序</param>
        public SortDirectionChangedEventArgs(SortDirection direction)
        {
            // Direction is fixed at construction; the private setter keeps it read-only for
            // handlers.
            Direction = direction;
        }

        /// <summary>
        /// 获取排序方向
        /// </summary>
        public SortDirection Direction
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 页码改变事件（用于记录与反馈）
    /// </summary>
    public class PageIndexChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="oldPageIndex">变更前页码</param>
        /// <param name="newPageIndex">变更后页码</param>
        public PageIndexChangedEventArgs(int oldPageIndex, int newPageIndex)
        {
            // Both pages are kept so handlers can tell which way paging went. The values are not
            // checked for range or equality.
            OldPageIndex = oldPageIndex;
            NewPageIndex = newPageIndex;
        }

        /// <summary>
        /// 获取变更前页码
        /// </summary>
        public int OldPageIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取变更后页码
        /// </summary>
        public int NewPageIndex
        {
            get;
            private set;
        }
    }
    #endregion
}
