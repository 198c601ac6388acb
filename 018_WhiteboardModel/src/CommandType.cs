/*
 * Defines the kinds of completed commands and small EventArgs classes that carry a completion
 * kind, a resource package together with its mount state, or arbitrary card data.
 */
using System;

namespace WhiteboardModel
{
    /// <summary>
    /// 命令完成的类型
    /// </summary>
    public enum CommandCompletedType
    {
        NewFile,
        NewWhiteboard,
        NewDocument,
        NewPage,
        NewTeachingcard,
        OpenFile,
        Toolbar,
        DeletePage,
        IndexTree
    }

    public class CommandCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 命令完成的类型
        /// </summary>
        public CommandCompletedType CommandCompletedType { get; set; }
    }

    /// <summary>
    /// IsAllCardsMounted comes with Package, so a handler knows whether every card slot already
    /// holds a resource.
    /// </summary>
    public class AutoOpenResourcePackageOnPageEventArgs : EventArgs
    {
        /// <summary>
        /// 所有卡槽都已经挂载了资源，处于满载状态
        /// </summary>
        public bool IsAllCardsMounted { get; set; }

        /// <summary>
        /// 资源包对象
        /// </summary>
        public Model.ResourcePackage Package { get; set; }
    }
   
    public class ShowSimpleCardEventArgs : EventArgs
    {
        /// <summary>
        /// 数据
        /// </summary>
        public object Data { get; set; }
    }
}
