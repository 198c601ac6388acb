/*
 * Plain data holder for a file entry: a display name, an ID, and an untyped SourceData object
 * whose meaning is left to the code that reads it.
 */
using Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using NewResourceThumbnail.Resources;
using NewResourceThumbnail.ViewModel;


namespace NewResourceThumbnail
{
    internal sealed class VirtualFile
    {
        /// <summary>
        /// 名字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 文件ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 标识，用于表示不同文件的存储路径
        /// </summary>
        public object SourceData { get; set; }
    }


}
