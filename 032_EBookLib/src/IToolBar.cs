using System;
using System.Windows;
using System.Windows.Controls;

namespace EBookLib
{
    /// <summary>
    /// 工具栏接口，工具条必须实现这个接口。
    /// 当工具条中发生某种需要通知到外层的事件时，使用ToolBarNotify这个事件出去。
    /// </summary>
    public interface IToolBar
    {
        /// <summary>
        /// 触发通知事件
        /// </summary>
        void DoToolBarNotify(Object sender, string key, object value);

        /// <summary>
        /// 当工具条中发生某种需要通知到外层的事件时，使用这个事件出去。
        /// </summary>
        event ToolBarNotifyHandler ToolBarNotify;
    }

    /// <summary>
    /// 定义工具条通知的委托
    /// </summary>
    public delegate void ToolBarNotifyHandler(Object sender, string key, object value);

    /// <summary>
    /// 工具条通知的事件键值.
    /// </summary>
    public enum ToolBarNotifyKey
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,

        /// <summary>
        /// 鼠标点击了
        /// </summary>
        Global_Mouse = 1,

        /// <summary>
        /// 画笔，橡皮点击状态
        /// </summary>
        Global_Pen = 2,

        /// <summary>
        /// 页面锁定点击
        /// </summary>
        ButtonPageLock_Click = 3
    }
}
