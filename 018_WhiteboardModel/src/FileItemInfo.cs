/*
 * Holds one resource-browser entry: the category chosen by FileInfoHelper, a file path, an
 * optional backing object such as a Poem, WordItem or ResourceIndex, a title, a backup path and a
 * source tag. Because it is marked Serializable, binary serialization also requires whatever
 * object FileObject holds to be serializable.
 */
using System;
using Model;
using VirLib.Model;

namespace WhiteboardModel
{
    /// <summary>
    /// 文件条目数据结构
    /// </summary>
    [Serializable]
    public class FileItemInfo
    {
        /// <summary>
        /// 表明是文件还是文件夹
        /// </summary>
        public FileItemType FileItemType
        {
            get { return _FileItemType; }
            set { _FileItemType = value; }
        }

        private FileItemType _FileItemType;

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { set; get; }

        /// <summary>
        /// 对应文件对象
        /// 可以是视频、图片、声音类型
        /// </summary>
        public object FileObject
        {
            get { return _FileObject; }
            set { _FileObject = value; }
        }

        private object _FileObject;

        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileTitle
        {
            get { return _FileTitle; }
            set { _FileTitle = value; }
        }
        /// <summary>
        /// FileTitle starts as an empty string, while FilePath, BakFilePath and FileObject start as
        /// null.
        /// </summary>
        private string _FileTitle = string.Empty;

        /// <summary>
        /// 资源存储备份路径
        /// </summary>
        public string BakFilePath { set; get; }

        /// <summary>
        /// 资源来源
        /// </summary>
        public TagInfo Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        private TagInfo tag;

        public FileItemInfo() 
        {
                   
        }
    }
}
